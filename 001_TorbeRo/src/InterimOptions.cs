// INTERIM: stand-ins for the account page (S3Options.cs, which needs the storage client) and the product's Diagnostic
// dialog (which needs OptionsDialog and IssueReporter); each is removed when its real file joins the build.
namespace TorbeRo.Box.TrayApp.Controls.Options.Accounts
{
    public class S3Options : BaseOptions
    {
    }
}

namespace TorbeRo.Box.TrayApp.Dialogs
{
    public class Diagnostic : System.Windows.Forms.Form
    {
        public bool ShowLinkToLog { get; set; }
    }
}
