/*
 * Pairs a message text with a MessageBoxIcon so a result dialog can show the text and pick a
 * matching image from the icon.
 */
using System.Windows.Forms;

public class DialogMessage
{
    private MessageBoxIcon _icon;
    private string _message;

    public DialogMessage(string message, MessageBoxIcon icon)
    {
        SetMessage(message);
        SetIcon(icon);
    }

    public MessageBoxIcon GetIcon()
    {
        return _icon;
    }

    public void SetIcon(MessageBoxIcon icon)
    {
        _icon = icon;
    }

    public string GetMessage()
    {
        return _message;
    }

    public void SetMessage(string message)
    {
        _message = message;
    }
}
