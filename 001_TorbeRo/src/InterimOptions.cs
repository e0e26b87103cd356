// INTERIM: stand-in for the product's Diagnostic dialog (which needs OptionsDialog and IssueReporter); it is removed
// when its real file joins the build.
namespace TorbeRo.Box.TrayApp.Dialogs
{
    public class Diagnostic : System.Windows.Forms.Form
    {
        public bool ShowLinkToLog { get; set; }
    }
}
