// INTERIM: stand-in for the account page (S3Options.cs, which needs the storage client); removed when it joins the build.
namespace TorbeRo.Box.TrayApp.Controls.Options.Accounts
{
    public class S3Options : BaseOptions
    {
    }
}

