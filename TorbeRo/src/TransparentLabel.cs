/*
 * Draws word-wrapped text over whatever lies under its bounds and paints no background of its own,
 * so the window below stays visible through it. The constructor and CreateParams turn off the
 * usual background fill and buffering, and OnPaint maps the chosen ContentAlignment onto
 * TextRenderer flags.
 */
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// A see-through control laid over a dialog while it is busy: it takes the clicks and shows its cursor,
/// and draws only its text.
/// </summary>
public class TransparentLabel : Control
{
    /// <summary>
    /// Win32 extended window style WS_EX_TRANSPARENT, OR'd into ExStyle so that sibling windows
    /// beneath are painted before this one.
    /// </summary>
    private const int WsExTransparent = 0x20;
    private ContentAlignment m_textAlign = ContentAlignment.MiddleCenter;

    public TransparentLabel()
    {
        SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.Opaque, true);
        // With double buffering on, the control would be drawn off-screen and copied over as a
        // whole, covering what lies beneath.
        SetStyle(ControlStyles.OptimizedDoubleBuffer, false);
    }

    protected override CreateParams CreateParams
    {
        get
        {
            CreateParams cp = base.CreateParams;
            cp.ExStyle |= WsExTransparent;
            return cp;
        }
    }

    public void SetTextAlignment(ContentAlignment alignment)
    {
        m_textAlign = alignment;
        Invalidate();
    }

    protected override void OnPaintBackground(PaintEventArgs e)
    {
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        if (string.IsNullOrEmpty(Text)) return;
        // TopLeft, and any value not listed, keeps only WordBreak, which TextRenderer draws at the
        // top left.
        TextFormatFlags flags = TextFormatFlags.WordBreak;
        switch (m_textAlign)
        {
            case ContentAlignment.TopCenter: flags |= TextFormatFlags.HorizontalCenter; break;
            case ContentAlignment.TopRight: flags |= TextFormatFlags.Right; break;
            case ContentAlignment.MiddleLeft: flags |= TextFormatFlags.VerticalCenter; break;
            case ContentAlignment.MiddleCenter: flags |= TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter; break;
            case ContentAlignment.MiddleRight: flags |= TextFormatFlags.VerticalCenter | TextFormatFlags.Right; break;
            case ContentAlignment.BottomLeft: flags |= TextFormatFlags.Bottom; break;
            case ContentAlignment.BottomCenter: flags |= TextFormatFlags.Bottom | TextFormatFlags.HorizontalCenter; break;
            case ContentAlignment.BottomRight: flags |= TextFormatFlags.Bottom | TextFormatFlags.Right; break;
        }
        TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, ForeColor, flags);
    }
}
