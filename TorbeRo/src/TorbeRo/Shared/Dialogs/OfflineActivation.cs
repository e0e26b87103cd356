/*
 * Runs offline activation as a two-tab dialog. On the first tab the email and license key are
 * saved to the shared LicenseSettings and exchanged through LicenseActivation for a read-only
 * service key, which the user can copy or send by mail. On the second tab the pasted activation
 * key and optional dates are parsed, stored and passed to LicenseActivation.Activate, and success
 * closes the dialog with DialogResult.Yes. The static Logger, LicenseActivation and
 * LicenseSettings, and BaseName, must be set before the handlers run, because they use them
 * without null checks.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;

namespace TorbeRo.Shared.Dialogs
{
    [System.Reflection.Obfuscation]
    public partial class OfflineActivation : Form
    {
        /// <summary>
        /// Assigned only through BaseName; TryParseDate and btnActivate_Click read localized
        /// messages from it.
        /// </summary>
        ResourceManager m_resourceManager;

        /// <summary>
        /// Backing value for ShowCreateDate; btnActivate_Click reads the create date box only when
        /// it is true.
        /// </summary>
        bool m_showCreateDate;

        /// <summary>
        /// Shared by every instance of the dialog.
        /// </summary>
        public static log4net.ILog Logger { get; set; }

        /// <summary>
        /// The constructor skips the link setup when this is null, but the click handlers call it
        /// directly.
        /// </summary>
        public static LicenseActivator LicenseActivation { get; set; }
        public static LicenseSettingsStore LicenseSettings { get; set; }

        /// <summary>
        /// Write-only: each assignment builds a new manager that looks up resources in the
        /// executing assembly.
        /// </summary>
        public string BaseName { set { m_resourceManager = new ResourceManager(value, Assembly.GetExecutingAssembly()); } }

        public string Email
        {
            private get { return txtEmail.Text.Trim(); }
            // A non-empty value moves focus on to the license key box; an empty one only clears
            // the box.
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    txtEmail.Text = string.Empty;
                    return;
                }

                txtEmail.Text = value;
                txtLicenseKey.Select();
            }
        }

        public string LicenseKey
        {
            private get { return txtLicenseKey.Text.Trim(); }
            // A non-empty value moves focus to the generate button, the next step.
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    txtLicenseKey.Text = string.Empty;
                    return;
                }

                txtLicenseKey.Text = value;
                btnGenerateServiceKey.Select();
            }
        }

        public bool ShowCreateDate
        {
            get { return m_showCreateDate; }
            set
            {
                // The chained assignment keeps the flag and both controls' visibility equal.
                m_showCreateDate = 
                    lblCreateDate.Visible = 
                    txtCreateDate.Visible = value;
            }
        }

        private string ExpireDate { get { return txtExpireDate.Text.Trim(); } }

        private string CreateDate { get { return txtCreateDate.Text.Trim(); } }

        private string ActivationKey { get { return txtActivationKey.Text.Trim(); } }
        
        public OfflineActivation()
        {
            InitializeComponent();

            txtEmail.Select();

            if (LicenseActivation != null)
            {
                // The resource text is a format string; the saved start is reused so the link
                // spans exactly the substituted address's length.
                int linkAreaStart = lnkSupportEmail.LinkArea.Start;
                lnkSupportEmail.Text = string.Format(lnkSupportEmail.Text, LicenseActivation.GetFromEmail());
                lnkSupportEmail.LinkArea = new LinkArea(linkAreaStart, LicenseActivation.GetFromEmail().Length);
            }
        }

        /// <summary>
        /// Raised by both the email and the license key boxes; the values are trimmed, so
        /// whitespace-only input keeps the button disabled.
        /// </summary>
        private void txtLicenseKey_TextChanged(object sender, EventArgs e)
        {
            btnGenerateServiceKey.Enabled = !string.IsNullOrEmpty(Email) && !string.IsNullOrEmpty(LicenseKey);
        }

        private void btnGenerateServiceKey_Click(object sender, EventArgs e)
        {
            // Settings are saved before the service key is generated, and the expire date is reset
            // to null so no earlier expiry is kept.
            LicenseSettings.UserEmail = Email;
            LicenseSettings.ActivateKey = LicenseKey;
            LicenseSettings.LicenseExpireDate = null;
            LicenseSettings.Save();

            txtServiceKey.Text = LicenseActivation.GenerateServiceKey(Email, LicenseKey);
        }

        private void lnkSupportEmail_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The current service key becomes the mail body; Process.Start hands the mailto URI to
            // the system's mail handler, and failures are logged and shown rather than thrown.
            string uriString = string.Format("mailto:{0}?subject=Offline Activation&body={1}", LicenseActivation.GetFromEmail(), txtServiceKey.Text);

            Logger.InfoFormat("SupportEmail_click parameters: {0}", uriString);

            try
            {
                Process.Start(uriString);
            }
            catch (Exception ex)
            {
                Logger.Error("SupportEmail_click error.", ex);

                MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void txtServiceKey_TextChanged(object sender, EventArgs e)
        {
            // The box is read-only, so only btnGenerateServiceKey_Click changes it and enables
            // copying.
            btnCopyToClipboard.Enabled = !string.IsNullOrEmpty(txtServiceKey.Text);
        }

        private void btnCopyToClipboard_Click(object sender, EventArgs e)
        {
            try
            {
                // Clipboard failures are only logged; the user sees no message.
                Clipboard.SetText(txtServiceKey.Text);
            }
            catch (Exception ex)
            {
                Logger.Error("Error copy a service key to clipboard.", ex);
            }
        }

        /// <summary>
        /// The designer also wires the expire date box to this handler; only the trimmed activation
        /// key decides the button state.
        /// </summary>
        private void txtActivationKey_TextChanged(object sender, EventArgs e)
        {
            btnActivate.Enabled = !string.IsNullOrEmpty(ActivationKey);
        }
        
        private bool TryParseDate(string stringValue, TextBox textBox, out DateTime date)
        {
            // The invariant yyyy-MM-dd format is tried first, then a parse in the current culture;
            // if both fail, the offending box is selected and fully highlighted for correction.
            if (!DateTime.TryParseExact(stringValue, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date) &&
                !DateTime.TryParse(stringValue, out date))
            {
                Logger.ErrorFormat("Failed to parse date from value: {0}", stringValue);

                MessageBox.Show(
                    this,
                    string.Format(m_resourceManager.GetString("strFailedParseDate", CultureInfo.CurrentUICulture), stringValue),
                    Text,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);

                textBox.Select();
                textBox.SelectAll();

                return false;
            }

            return true;
        }

        private void btnActivate_Click(object sender, EventArgs e)
        {
            // DateTime.MinValue marks "no date entered" and becomes null in the Activate call; an
            // empty box leaves the stored date unchanged.
            DateTime expireDate = DateTime.MinValue; 
            if (!string.IsNullOrEmpty(ExpireDate))
            {
                if (TryParseDate(ExpireDate, txtExpireDate, out expireDate))
                {
                    LicenseSettings.LicenseExpireDate = expireDate;
                }
                else
                {
                    // A parse failure stops before activation; the message has already been shown
                    // by TryParseDate.
                    return;
                }
            }

            DateTime createDate = DateTime.MinValue;
            // The create date is ignored while its controls are hidden.
            if (ShowCreateDate && !string.IsNullOrEmpty(CreateDate))
            {
                if (TryParseDate(CreateDate, txtCreateDate, out createDate))
                {
                    LicenseSettings.LicenseCreateDate = createDate;
                }
                else
                {
                    return;
                }
            }
            
            // Email and LicenseKey are read from the first tab's boxes as they stand now.
            if (LicenseActivation.Activate(Email, LicenseKey, ActivationKey,
                        expireDate == DateTime.MinValue ? (DateTime?)null : expireDate,
                        createDate == DateTime.MinValue ? (DateTime?)null: createDate))
            {
                MessageBox.Show(
                    this,
                    m_resourceManager.GetString("strProductActivated", CultureInfo.CurrentUICulture),
                    Text,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);

                // Yes distinguishes a successful activation from btnClose, whose DialogResult is
                // OK; setting it closes a modal dialog.
                DialogResult = DialogResult.Yes;
            }
            else
            {
                Logger.ErrorFormat(
                    "Offline activation failed. Email: {0}, ExpireDate: {1}", 
                    Email, ExpireDate);

                MessageBox.Show(
                    this,                    
                    string.Format(m_resourceManager.GetString("strActivationFailed", CultureInfo.CurrentUICulture), LicenseActivation.GetFromEmail()),
                    Text,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }
    }
}
