// PLACEHOLDER: replaced by the Options work
namespace TorbeRo.Box.TrayApp.Dialogs
{
    public class ProxySettingsDialog : System.Windows.Forms.Form { }
}
