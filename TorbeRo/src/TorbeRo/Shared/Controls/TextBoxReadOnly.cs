/*
 * Read-only rich text box that records each appended link as a start index paired with the link's
 * text. AppendLink writes the text at the end, colors it blue and underlines it, then records its
 * range. A plain left click maps the mouse position to a character index and raises LinkClicked
 * with the text of the link whose range contains it. Assigning Text clears the recorded ranges,
 * because their offsets no longer match the new content.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace TorbeRo.Shared.Controls
{
    /// <summary>
    /// Read-only rich text with links appended by the program; a click on one raises LinkClicked with its text.
    /// </summary>
    public class TextBoxReadOnly : RichTextBox
    {
        private readonly List<KeyValuePair<int, string>> m_links = new List<KeyValuePair<int, string>>();

        public TextBoxReadOnly()
        {
            ReadOnly = true;
            BackColor = SystemColors.Window;
            // With URL detection off, only ranges added by AppendLink behave as links.
            DetectUrls = false;
        }

        public override string Text
        {
            get { return base.Text; }
            set
            {
                m_links.Clear();
                base.Text = value;
            }
        }

        public void AppendLink(string text)
        {
            int start = TextLength;
            AppendText(text);
            Select(start, text.Length);
            SelectionColor = Color.Blue;
            SelectionFont = new Font(Font, FontStyle.Underline);
            // Collapses the selection at the end so the new link is not left highlighted.
            Select(TextLength, 0);
            m_links.Add(new KeyValuePair<int, string>(start, text));
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // A release that ends a drag selection is not treated as a click.
            if (e.Button != MouseButtons.Left || SelectionLength > 0) return;
            int index = GetCharIndexFromPosition(e.Location);
            foreach (var link in m_links)
            {
                // A link starting at 10 with text "log" covers indexes 10 to 12; index 13 falls
                // outside it.
                if (index >= link.Key && index < link.Key + link.Value.Length)
                {
                    OnLinkClicked(new LinkClickedEventArgs(link.Value));
                    return;
                }
            }
        }
    }
}
