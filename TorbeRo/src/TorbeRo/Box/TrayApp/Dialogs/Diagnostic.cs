/*
 * Extends the shared diagnostic dialog with this product's license details and issue reporting.
 * The user name and email are filled in from LicenseSettings. Pressing send writes edited values
 * back, locks the controls and starts an asynchronous IssueReporter send; the ReportCompleted
 * handler then restores the send button and passes any error to submitCompleted. Closing cancels a
 * report in progress, background work also reads and resets request counters, and the logging link
 * opens the options dialog at its Logging page.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using TorbeRo.Box.Engine;
using TorbeRo.Box.TrayApp.Properties;
using TorbeRo.Shared.Dialogs;

namespace TorbeRo.Box.TrayApp.Dialogs
{
    using Resources = TorbeRo.Box.TrayApp.Properties.Resources;

    [System.Reflection.Obfuscation]
    public class Diagnostic : Shared.Dialogs.Diagnostic
    {
        /// <summary>
        /// One reporter per dialog; the constructor subscribes to its ReportCompleted event and the
        /// close button cancels it.
        /// </summary>
        private readonly IssueReporter m_feedbackHelper = new IssueReporter();

        public Diagnostic()
        {
            InitializeComponent();
            ShowLinkToLog = false;
            Icon = Resources.BrileDor;
            strThankYouForFeedback = Resources.strThankYouForFeedback;
            m_feedbackHelper.ReportCompleted += m_feedbackHelper_Completed;
            btnClose.Click += btnClose_Click;
        }

        public static void ShowDiagnostic(IWin32Window owner)
        {
            // The using block disposes the form once the modal loop ends.
            using (var form = new Diagnostic())
                form.ShowDialog(owner);
        }

        protected override void worker_DoWork( object sender, DoWorkEventArgs e )
        {
            base.worker_DoWork(sender, e);
            // When counters are shown, their values are read into settings first and reset
            // afterwards.
            if (showRequestCounters)
            {
                CounterRegistry.Instance.ReadToSettings();
                CounterReset.Reset();
            }
        }

        protected override void FillUserNameEmail()
        {
            textUserName.Text = LicenseSettings.Instance.UserName;
            textUserEmail.Text = LicenseSettings.Instance.UserEmail;
        }
        
        protected override void CallReportIssueService()
        {
            // save license settings
            try
            {
                bool isLicenseSettingsChanged = false;
                // Ordinal comparison, so a change in letter case alone counts as an edit and is
                // saved.
                if (string.CompareOrdinal(LicenseSettings.Instance.UserName, textUserName.Text) != 0)
                {
                    LicenseSettings.Instance.UserName = textUserName.Text;
                    isLicenseSettingsChanged = true;
                }
                // While OEMLockEmail is set, the edited email is not written back to the license.
                if (!LicenseChecker<LicenseInfo>.OEMLockEmail && string.CompareOrdinal(LicenseSettings.Instance.UserEmail, textUserEmail.Text) != 0)
                {
                    LicenseSettings.Instance.UserEmail = textUserEmail.Text;
                    isLicenseSettingsChanged = true;
                }
                // Saves only if a field differs; any failure is logged and rethrown before the
                // controls are locked, so no report is started.
                if (isLicenseSettingsChanged)
                {
                    LicenseSettings.Instance.Save();
                }
            }
            catch
            {
                Log.Error("Error on saving license data");
                throw; 
            }

            LockControls(true);
            btnSend.Image = Resources.process4;
            btnSend.Text = Resources.strSending;

            try
            {
                // The report includes the log file and is sent without contact details.
                m_feedbackHelper.IncludeLogFile = true;
                m_feedbackHelper.UserName = textUserName.Text.Trim();
                m_feedbackHelper.CompanyName = textUserEmail.Text.Trim();
                m_feedbackHelper.ContactEmail = textBox.Text.Trim();
                m_feedbackHelper.SendContactDetails = false;
                // Returns at once; the result arrives in m_feedbackHelper_Completed.
                m_feedbackHelper.SendReportAsync();
            }
            catch (Exception ex)
            {
                Log.Error("Error on sending error log", ex);
                throw;
            }
        }

        private void m_feedbackHelper_Completed(object sender, IssueReporter.ReportCompletedEventArgs e)
        {
            btnSend.Image = null;
            btnSend.Text = Resources.strSendToSupport;
            // Passes e.Error to submitCompleted in the base dialog.
            submitCompleted(e.Error);
        }

        protected override void lnkLoggingOptions_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            OptionsDialog optionsDialog = new OptionsDialog();
            optionsDialog.ShowLinkToLog = false;
            // Opens the options dialog modally at the Logging page, with its log link hidden.
            optionsDialog.SelectPage(OptionsDialog.OptionsPage.Logging);
            optionsDialog.ShowDialog(this);
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            // Cancels a report that may still be running before the dialog closes.
            m_feedbackHelper.CancelReport();
            Close();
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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Diagnostic));
            this.SuspendLayout();
            // 
            // Diagnostic
            // 
            this.Name = "Diagnostic";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private IContainer components;
    }
}
