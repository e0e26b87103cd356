using System;
using System.ComponentModel;
using System.Windows.Forms;
using TorbeRo.Box.TrayApp.Controls.Options;

namespace TorbeRo.Box.TrayApp.Dialogs
{
    /// <summary>
    /// The proxy page in a dialog of its own (account page, licence window). OK applies and saves.
    /// </summary>
    [System.Reflection.Obfuscation]
    public class ProxySettingsDialog : BaseDialog
    {
        private IContainer components = null;
        private ProxyOptions proxyOptions;

        public ProxySettingsDialog()
        {
            InitializeComponent();
            proxyOptions.Init();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            if (!proxyOptions.IsValid)
            {
                proxyOptions.SetFocusToInvalidControl();
                return;
            }
            proxyOptions.Apply();
            DialogResult = DialogResult.OK;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ProxySettingsDialog));
            this.proxyOptions = new ProxyOptions();
            this.ButtonsPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // Mono closes a modal form as soon as DialogResult is set, before the Click handler could refuse: OK is set by the handler.
            this.btnOK.DialogResult = DialogResult.None;
            // 
            // proxyOptions
            // 
            this.proxyOptions.Dock = DockStyle.Fill;
            this.proxyOptions.Name = "proxyOptions";
            // 
            // ProxySettingsDialog
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.proxyOptions);
            this.Name = "ProxySettingsDialog";
            this.Controls.SetChildIndex(this.proxyOptions, 0);
            this.ButtonsPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
