/*
 * Base forms: BaseDialog is a fixed dialog with the product icon and an OK/Cancel panel acting as
 * its accept and cancel buttons. BaseBannerDialog builds on it and adds a banner panel.
 */
using System.Drawing;
using System.Windows.Forms;

namespace TorbeRo.Box.TrayApp.Dialogs
{
    [System.Reflection.Obfuscation(Exclude = false, Feature = "-rename")] 
    public partial class BaseDialog : Form
    {
        public BaseDialog()
        {
            InitializeComponent();
            this.Icon = TorbeRo.Box.TrayApp.Properties.Resources.BrileDor;
        }
    }

    [System.Reflection.Obfuscation(Exclude = false, Feature = "-rename")] 
    public partial class BaseBannerDialog : BaseDialog
    {
        public BaseBannerDialog()
        {
            InitializeComponent();
        }
    }
}
