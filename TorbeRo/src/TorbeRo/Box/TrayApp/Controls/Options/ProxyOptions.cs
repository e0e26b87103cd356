/*
 * Edits the proxy settings held in ProductSettings.RegisteredAccounts: proxy on or off, the system
 * default or a manual address and port, and optional credentials. UpdateControls enables each
 * field to match the check boxes and radio buttons, and IsValid checks only fields that are
 * enabled. Init loads the values with Changed suppressed. Every editable control shares
 * control_Changed, which reapplies the enable rules and marks the page changed.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using TorbeRo.Box.Engine;

namespace TorbeRo.Box.TrayApp.Controls.Options
{
    /// <summary>
    /// Edits the proxy settings kept in Accounts.xml. Apply makes them current (ProxySettings.Apply) and saves.
    /// </summary>
    [System.Reflection.Obfuscation]
    public class ProxyOptions : BaseOptions
    {
        public ProxyOptions()
        {
            InitializeComponent();
        }

        public override bool IsValid
        {
            get
            {
                // Checks run in order and stop at the first failure, whose message and control are
                // kept for SetFocusToInvalidControl. Disabled fields are skipped, so an address is
                // required only while the proxy is on and Manual is selected.
                m_isValid = false;
                int port;
                if (txtAddress.Enabled && String.IsNullOrEmpty(txtAddress.Text.Trim()))
                {
                    m_errorMessage = Properties.Resources.strProxyAddressIsNotSpecified;
                    m_invalidControl = txtAddress;
                }
                else if (txtPort.Enabled && String.IsNullOrEmpty(txtPort.Text.Trim()))
                {
                    m_errorMessage = Properties.Resources.strProxyPortIsNotSpecified;
                    m_invalidControl = txtPort;
                }
                else if (txtPort.Enabled && (!Int32.TryParse(txtPort.Text.Trim(), out port) || port <= 0 || port > System.Net.IPEndPoint.MaxPort))
                {
                    m_errorMessage = Properties.Resources.strProxyPortHasInvalidFormat;
                    m_invalidControl = txtPort;
                }
                else if (txtUser.Enabled && String.IsNullOrEmpty(txtUser.Text.Trim()))
                {
                    m_errorMessage = Properties.Resources.strUserIsNotSpecified;
                    m_invalidControl = txtUser;
                }
                else
                {
                    // The base rule decides only after every check of this page has passed.
                    m_isValid = base.IsValid;
                }
                return m_isValid;
            }
        }

        public override void Init()
        {
            // Each assignment below fires control_Changed, so m_skipOnChanged must be set first
            // and cleared last; base.Init marks the page initialised and unchanged.
            m_skipOnChanged = true;
            base.Init();
            ProxySettings proxy = ProductSettings.RegisteredAccounts.ProxySettings;
            chkUseProxy.Checked = proxy.UseProxy;
            // Both radio buttons are set explicitly, so exactly one is checked whatever their
            // earlier state.
            rbUseDefault.Checked = proxy.UseDefault;
            rbManual.Checked = !proxy.UseDefault;
            txtAddress.Text = proxy.Address;
            txtPort.Text = proxy.Port.ToString(System.Globalization.CultureInfo.InvariantCulture);
            chkUseAuthentication.Checked = proxy.UseAuthentication;
            txtUser.Text = proxy.User;
            txtPassword.Text = proxy.Password;
            txtDomain.Text = proxy.Domain;
            // Needed because CheckedChanged and TextChanged fire only when a value actually
            // changes, so loading values equal to the current ones would leave the enabled state
            // unset.
            UpdateControls();
            m_skipOnChanged = false;
        }

        public override bool Apply()
        {
            ProxySettings proxy = ProductSettings.RegisteredAccounts.ProxySettings;
            proxy.UseProxy = chkUseProxy.Checked;
            proxy.UseDefault = rbUseDefault.Checked;
            proxy.Address = txtAddress.Text.Trim();
            int port;
            // A port that does not parse leaves the stored port as it was; IsValid rejects such
            // text only while the port box is enabled.
            if (Int32.TryParse(txtPort.Text.Trim(), out port))
                proxy.Port = port;
            proxy.UseAuthentication = chkUseAuthentication.Checked;
            proxy.User = txtUser.Text.Trim();
            // The password is stored untrimmed, while the other text fields are trimmed.
            proxy.Password = txtPassword.Text;
            proxy.Domain = txtDomain.Text.Trim();
            // proxy.Apply runs before the save, and base.Apply then clears IsChanged.
            proxy.Apply();
            ProductSettings.Save();
            return base.Apply();
        }

        private void UpdateControls()
        {
            // Example: with the proxy on, Default selected and authentication off, both radio
            // buttons and the authentication box are enabled, while address, port and the
            // credential boxes are disabled. The credential boxes depend only on the
            // authentication box, not on Manual.
            rbUseDefault.Enabled = rbManual.Enabled = chkUseAuthentication.Enabled = chkUseProxy.Checked;
            txtAddress.Enabled = txtPort.Enabled = chkUseProxy.Checked && rbManual.Checked;
            txtUser.Enabled = txtPassword.Enabled = txtDomain.Enabled = chkUseProxy.Checked && chkUseAuthentication.Checked;
        }

        private void control_Changed(object sender, EventArgs e)
        {
            UpdateControls();
            OnChanged();
        }

        #region Component Designer generated code

        private IContainer components = null;
        private CheckBox chkUseProxy;
        private RadioButton rbUseDefault;
        private RadioButton rbManual;
        private Label lblAddress;
        private TextBox txtAddress;
        private Label lblPort;
        private TextBox txtPort;
        private CheckBox chkUseAuthentication;
        private Label lblUser;
        private TextBox txtUser;
        private Label lblPassword;
        private TextBox txtPassword;
        private Label lblDomain;
        private TextBox txtDomain;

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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ProxyOptions));
            this.chkUseProxy = new CheckBox();
            this.rbUseDefault = new RadioButton();
            this.rbManual = new RadioButton();
            this.lblAddress = new Label();
            this.txtAddress = new TextBox();
            this.lblPort = new Label();
            this.txtPort = new TextBox();
            this.chkUseAuthentication = new CheckBox();
            this.lblUser = new Label();
            this.txtUser = new TextBox();
            this.lblPassword = new Label();
            this.txtPassword = new TextBox();
            this.lblDomain = new Label();
            this.txtDomain = new TextBox();
            ((ISupportInitialize)(this.pictureBox)).BeginInit();
            this.panel.SuspendLayout();
            this.topPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblDescription
            // 
            resources.ApplyResources(this.lblDescription, "lblDescription");
            // 
            // panel
            // 
            this.panel.Controls.Add(this.chkUseProxy);
            this.panel.Controls.Add(this.rbUseDefault);
            this.panel.Controls.Add(this.rbManual);
            this.panel.Controls.Add(this.lblAddress);
            this.panel.Controls.Add(this.txtAddress);
            this.panel.Controls.Add(this.lblPort);
            this.panel.Controls.Add(this.txtPort);
            this.panel.Controls.Add(this.chkUseAuthentication);
            this.panel.Controls.Add(this.lblUser);
            this.panel.Controls.Add(this.txtUser);
            this.panel.Controls.Add(this.lblPassword);
            this.panel.Controls.Add(this.txtPassword);
            this.panel.Controls.Add(this.lblDomain);
            this.panel.Controls.Add(this.txtDomain);
            // 
            // chkUseProxy
            // 
            resources.ApplyResources(this.chkUseProxy, "chkUseProxy");
            this.chkUseProxy.Name = "chkUseProxy";
            this.chkUseProxy.CheckedChanged += new EventHandler(this.control_Changed);
            // 
            // rbUseDefault
            // 
            resources.ApplyResources(this.rbUseDefault, "rbUseDefault");
            this.rbUseDefault.Name = "rbUseDefault";
            this.rbUseDefault.CheckedChanged += new EventHandler(this.control_Changed);
            // 
            // rbManual
            // 
            resources.ApplyResources(this.rbManual, "rbManual");
            this.rbManual.Name = "rbManual";
            this.rbManual.CheckedChanged += new EventHandler(this.control_Changed);
            // 
            // lblAddress
            // 
            resources.ApplyResources(this.lblAddress, "lblAddress");
            this.lblAddress.Name = "lblAddress";
            // 
            // txtAddress
            // 
            resources.ApplyResources(this.txtAddress, "txtAddress");
            this.txtAddress.Name = "txtAddress";
            this.txtAddress.TextChanged += new EventHandler(this.control_Changed);
            // 
            // lblPort
            // 
            resources.ApplyResources(this.lblPort, "lblPort");
            this.lblPort.Name = "lblPort";
            // 
            // txtPort
            // 
            resources.ApplyResources(this.txtPort, "txtPort");
            this.txtPort.Name = "txtPort";
            this.txtPort.TextChanged += new EventHandler(this.control_Changed);
            // 
            // chkUseAuthentication
            // 
            resources.ApplyResources(this.chkUseAuthentication, "chkUseAuthentication");
            this.chkUseAuthentication.Name = "chkUseAuthentication";
            this.chkUseAuthentication.CheckedChanged += new EventHandler(this.control_Changed);
            // 
            // lblUser
            // 
            resources.ApplyResources(this.lblUser, "lblUser");
            this.lblUser.Name = "lblUser";
            // 
            // txtUser
            // 
            resources.ApplyResources(this.txtUser, "txtUser");
            this.txtUser.Name = "txtUser";
            this.txtUser.TextChanged += new EventHandler(this.control_Changed);
            // 
            // lblPassword
            // 
            resources.ApplyResources(this.lblPassword, "lblPassword");
            this.lblPassword.Name = "lblPassword";
            // 
            // txtPassword
            // 
            resources.ApplyResources(this.txtPassword, "txtPassword");
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.UseSystemPasswordChar = true;
            this.txtPassword.TextChanged += new EventHandler(this.control_Changed);
            // 
            // lblDomain
            // 
            resources.ApplyResources(this.lblDomain, "lblDomain");
            this.lblDomain.Name = "lblDomain";
            // 
            // txtDomain
            // 
            resources.ApplyResources(this.txtDomain, "txtDomain");
            this.txtDomain.Name = "txtDomain";
            this.txtDomain.TextChanged += new EventHandler(this.control_Changed);
            // 
            // ProxyOptions
            // 
            this.Name = "ProxyOptions";
            ((ISupportInitialize)(this.pictureBox)).EndInit();
            this.panel.ResumeLayout(false);
            this.panel.PerformLayout();
            this.topPanel.ResumeLayout(false);
            this.topPanel.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
