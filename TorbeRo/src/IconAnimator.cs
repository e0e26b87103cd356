/*
 * Swaps a tray icon between a stored base icon and four animation frames; a WinForms timer
 * advances one frame every 250 ms while animating, and stopping puts the base icon back.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Turns the tray icon through the animation frames while the program is busy, and back to its base icon.
/// </summary>
public class IconAnimator
{
    private const int FrameInterval = 250;
    private readonly NotifyIcon m_trayIcon;
    private readonly Icon[] m_frames;
    private readonly Timer m_timer;
    private Icon m_baseIcon;
    private int m_frame;

    public IconAnimator(NotifyIcon trayIcon)
    {
        m_trayIcon = trayIcon;
        m_frames = new[]
        {
            TorbeRo.Box.TrayApp.Properties.Resources.animation_1,
            TorbeRo.Box.TrayApp.Properties.Resources.animation_2,
            TorbeRo.Box.TrayApp.Properties.Resources.animation_3,
            TorbeRo.Box.TrayApp.Properties.Resources.animation_4
        };
        m_timer = new Timer { Interval = FrameInterval };
        m_timer.Tick += OnTick;
    }

    public bool IsAnimating
    {
        get { return m_timer.Enabled; }
    }

    /// <summary>
    /// While animating, the new icon is only stored, and it is shown when SetAnimating(false) stops
    /// the timer.
    /// </summary>
    public void SetBaseIcon(Icon icon)
    {
        m_baseIcon = icon;
        if (!m_timer.Enabled)
            m_trayIcon.Icon = icon;
    }

    public void SetAnimating(bool animating)
    {
        // Repeated calls with the same state return early, so a running animation doesn't restart
        // at frame 0.
        if (animating == m_timer.Enabled) return;
        m_frame = 0;
        m_timer.Enabled = animating;
        if (!animating && m_baseIcon != null)
            m_trayIcon.Icon = m_baseIcon;
    }

    private void OnTick(object sender, EventArgs e)
    {
        m_trayIcon.Icon = m_frames[m_frame];
        // Wraps over the four frames as 0, 1, 2, 3, 0; the first frame appears one interval after
        // starting.
        m_frame = (m_frame + 1) % m_frames.Length;
    }
}
