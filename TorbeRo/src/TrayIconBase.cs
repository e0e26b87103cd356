/*
 * Defines the states the tray icon can be in, each built on TrayIconBase and sharing the host's
 * NotifyIcon, menu and animator. The host switches states by asking the current one to TryLeave,
 * then calling Enter and OnStart on the new one; Enter sets the icon from the sync type and
 * rebuilds the tooltip. SetTooltip joins the state's own text with a status line, shortens the
 * result below 128 characters and writes it into the NotifyIcon by reflection. The window and
 * disabled states drop the menu and refuse to be left until the licence window closes or the
 * release ends; the trial state shows the days left and starts syncing.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;


using System.Xml.Serialization;
using System.Security.Cryptography;
using System.Resources;
using System.Runtime.Versioning;
using TorbeRo.Box.Engine;

//######################################


public abstract class TrayIconBase
{
    protected TrayApplicationContext Host;
    protected IconAnimator Animator;

    protected NotifyIcon TrayIcon;
    protected ContextMenuStrip TrayMenu;

    /// <summary>
    /// The first line formats the product name and version; in manual sync mode a second line from
    /// the string table follows, so the tooltip has two lines before any status text.
    /// </summary>
    protected virtual string BuildTooltip()
    {
        string text = string.Format(Resources.StringTable.GetString27(), ProductSettings.ProductName, ProductSettings.Version);
        if (ProductSettings.Instance.CommonOptions.SyncType == ManualAuto.manual)
        {
            text = text + Environment.NewLine + Resources.StringTable.GetString28();
        }

        return text;
    }

    protected TrayIconBase(TrayApplicationContext host)
    {
        Host = host;
        Animator = host.Animator;
        TrayIcon = host.TrayIcon;
        TrayMenu = host.TrayMenu;
    }

    public virtual void Enter()
    {
        UpdateIcon();
        this.SetTooltip(null);
    }

    /// <summary>
    /// Closes the tray menu if it is open, so it does not stay on screen over a state that may
    /// remove or change it; the base never refuses a switch.
    /// </summary>
    public virtual bool TryLeave()
    {
        if (TrayIcon != null && TrayIcon.ContextMenuStrip != null && TrayIcon.ContextMenuStrip.IsDropDown)
        {
            TrayIcon.ContextMenuStrip.Close();
        }

        return true;
    }

    /// <summary>
    /// Auto sync shows the normal icon and manual sync the disabled one, so a left click, which
    /// toggles the type, visibly flips it.
    /// </summary>
    public virtual void UpdateIcon()
    {
        TrayIcon.Icon = ProductSettings.Instance.CommonOptions.SyncType == ManualAuto.auto ? TorbeRo.Box.TrayApp.Properties.Resources.BoxTrayIcon : TorbeRo.Box.TrayApp.Properties.Resources.BoxTrayIconDisabled;
        Animator.SetBaseIcon(TrayIcon.Icon);
    }

    public virtual void SetTooltip(string statusText = null)
    {
        string text = this.BuildTooltip();
        if (!string.IsNullOrEmpty(statusText))
        {
            text = text + Environment.NewLine + statusText;
        }

        int textLength = text.Length;

        // Only text of 128 characters or more is shortened, and a single line is simply cut to
        // 127. Otherwise only the last line shrinks: with 150 characters whose last line has 100,
        // everything before it takes 50, so the last line keeps 126 - 50 - 3 = 73 characters
        // before the string-table suffix is appended.
        if (textLength >= 128)
        {
            var lines = text.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
            if (lines.Length == 1)
            {
                text = text.Substring(0, 127);
            }
            else
            {
                // The message is the last line; the lines before it (one more in manual mode) stay whole.
                int last = lines.Length - 1;
                int lenLastLine = lines[last].Length;
                int lenIntro = textLength - lenLastLine;

                // 126 = 128 -1 -1
                // 126 - text length before message - 3 symbols for ellipsis
                lenLastLine = 126 - lenIntro - 3;
                lines[last] = lines[last].Substring(0, lenLastLine) + Resources.StringTable.GetString29();

                text = string.Join(Environment.NewLine, lines);
            }
        }

        SetNotifyText(TrayIcon, text);
    }

    /// <summary>
    /// Cuts the text to 127 characters, then writes it into a non-public NotifyIcon field named by
    /// the string table instead of going through the Text property. The update method is invoked
    /// with true, or UpdateSystray with no arguments when that method is absent, only when the
    /// field named next, or systray_active, reads true.
    /// </summary>
    protected static void SetNotifyText(NotifyIcon notifyIcon, string text)
    {
        if (text.Length >= 128) text = text.Substring(0, 127);
        Type notifyIconType = typeof(NotifyIcon);
        BindingFlags bindingFlags = BindingFlags.Instance | BindingFlags.NonPublic;
        FieldInfo field = notifyIconType.GetField(Resources.StringTable.GetString30(), bindingFlags);
        field.SetValue(notifyIcon, text);
        // Mono's NotifyIcon keeps its shown state in "systray_active" and refreshes with UpdateSystray().
        FieldInfo shownField = notifyIconType.GetField(Resources.StringTable.GetString31(), bindingFlags) ?? notifyIconType.GetField("systray_active", bindingFlags);
        if ((bool)shownField.GetValue(notifyIcon))
        {
            MethodInfo method = notifyIconType.GetMethod(Resources.StringTable.GetString32(), bindingFlags);
            if (method == null)
                notifyIconType.GetMethod("UpdateSystray", bindingFlags).Invoke(notifyIcon, null);
            else
            method.Invoke(notifyIcon, new object[]
                       {
                            true
                       });
        }
    }

    /// <summary>
    /// Left clicks switch between auto and manual sync through the host; right clicks are left to
    /// the NotifyIcon, which shows its ContextMenuStrip when one is set.
    /// </summary>
    public virtual void OnTrayClick(object sender, MouseEventArgs e)
    {
        if (e.Button == MouseButtons.Left)
        {
            Host.ToggleSyncType(this, EventArgs.Empty);
        }
    }

    public virtual void OnStart()
    {
    }
}


//######################################

public class WindowTrayIcon : TrayIconBase
{

    public bool WindowOpen;

    public WindowTrayIcon(TrayApplicationContext host)
        : base(host)
    {
    }

    /// <summary>
    /// With no menu and no animation, the icon offers nothing but bringing the licence window
    /// forward.
    /// </summary>
    public override void Enter()
    {
        base.Enter();
        Animator.SetAnimating(false);
        TrayIcon.ContextMenuStrip = null;
    }

    /// <summary>
    /// Blocks every switch while the licence window is open; the host clears UnregisteredWindow
    /// when that window closes. The base's open-menu check is not run here.
    /// </summary>
    public override bool TryLeave()
    {
        return Host.UnregisteredWindow == null;
    }

    public override void OnTrayClick(object sender, MouseEventArgs e)
    {
        if (Host.UnregisteredWindow != null)
        {
            Host.UnregisteredWindow.Activate();
        }
    }
}

//######################################


public class DisabledTrayIcon : TrayIconBase
{
    protected override string BuildTooltip()
    {
        return Resources.StringTable.GetString33();
    }

    public DisabledTrayIcon(TrayApplicationContext host)
        : base(host)
    {
    }

    public override void Enter()
    {
        base.Enter();
        Animator.SetAnimating(false);
        TrayIcon.ContextMenuStrip = null;
    }

    /// <summary>
    /// The host sets LicenseReleaseCancelled to false before entering this state and to true once
    /// the release has ended either way, so until then no other state can take over.
    /// </summary>
    public override bool TryLeave()
    {
        return Host.LicenseReleaseCancelled;
    }

    public override void OnTrayClick(object sender, MouseEventArgs e)
    {
    }

    /// <summary>
    /// Any status text is dropped, so sync progress never shows while the icon is disabled.
    /// </summary>
    public override void SetTooltip(string statusText = null)
    {
        base.SetTooltip(null);
    }
}



//######################################

public class StatusTrayIcon : TrayIconBase
{
    protected override string BuildTooltip()
    {
        string text;

        // A beta deadline other than DateTime.MaxValue shows whole days up to it, rounded up and
        // never below zero: 2.3 days left shows 3, and a passed deadline shows 0. Otherwise the
        // trial days left are shown.
        if (LicenseInfo.GetBetaDeadline() < DateTime.MaxValue)
        {
            text = string.Format(TorbeRo.Box.TrayApp.Properties.Resources.strBetaVersionTooltip, Math.Max(0, (int)Math.Ceiling((LicenseInfo.GetBetaDeadline() - DateTime.Now).TotalDays)));
        }
        else
        {
            text = string.Format(TorbeRo.Box.TrayApp.Properties.Resources.strTrialVersionTooltip, LicenseChecker<LicenseInfo>.TrialDaysLeft());
        }

        if (ProductSettings.Instance.CommonOptions.SyncType == ManualAuto.manual)
        {
            text = text + Environment.NewLine + Resources.StringTable.GetString28();
        }

        return text;
    }

    public StatusTrayIcon(TrayApplicationContext host)
        : base(host)
    {
    }

    /// <summary>
    /// Shows the menu with its Activation item and starts the animation. It shows the first-run
    /// balloon when this is the first run and starts the sync engine, or restarts its stopped
    /// timer. When no account is registered, it opens the Accounts page modally before Enter
    /// returns.
    /// </summary>
    public override void Enter()
    {
        base.Enter();
        TrayIcon.ContextMenuStrip = TrayMenu;
        Animator.SetAnimating(true);
        Host.ActivationItem.Visible = true;
        if (Host.IsFirstRun)
        {
            Host.BeginNotifications(true);
        }

        Host.StartSync(false);
        if (Host.NoAccountsRegistered)
        {
            Host.ShowOptionsFirstRun();
        }
    }

    /// <summary>
    /// Stops the animation and hides the Activation item, then lets the base close an open menu;
    /// the switch is always allowed.
    /// </summary>
    public override bool TryLeave()
    {
        Host.Animator.SetAnimating(false);
        Host.ActivationItem.Visible = false;
        return base.TryLeave();
    }
}
