/*
 * Shows a modal prompt for a certificate error and writes the user's answer back into the event
 * args. ShowCertificateDialog builds the dialog from the error and optionally replaces its
 * caption. It then shows the dialog modally, stores whether the result was OK in e.IsTrusted, and
 * disposes the dialog. The constructor fills the details label with the host, the certificate
 * subject and one line for each recognized policy error. The view link opens the stored
 * certificate in a viewer titled with the dialog's caption.
 */
using System;
using System.ComponentModel;
using System.Net.Security;
using System.Text;
using System.Windows.Forms;
using TorbeRo.Client.Certificates;

namespace TorbeRo.Box.TrayApp.Dialogs
{
    using Resources = TorbeRo.Box.TrayApp.Properties.Resources;

    /// <summary>
    /// Asks whether to trust a server certificate that failed validation; OK trusts it (and CertificateWatcher
    /// remembers it), Cancel refuses the connection.
    /// </summary>
    [System.Reflection.Obfuscation]
    public class SSLCertificateActionDialog : BaseDialog
    {
        private readonly CertificateErrorEventArgs m_certificateError;

        public static void ShowCertificateDialog(string caption, IWin32Window owner, CertificateErrorEventArgs e)
        {
            using (var dialog = new SSLCertificateActionDialog(e))
            {
                // A null or empty caption keeps the title loaded from resources.
                if (!String.IsNullOrEmpty(caption))
                    dialog.Text = caption;
                // Any result other than OK, including closing the window, leaves IsTrusted false.
                e.IsTrusted = dialog.ShowDialog(owner) == DialogResult.OK;
            }
        }

        public SSLCertificateActionDialog(CertificateErrorEventArgs e)
        {
            InitializeComponent();
            m_certificateError = e;

            var details = new StringBuilder();
            details.AppendLine(e.Host);
            details.AppendLine(e.Certificate.Subject);
            // PolicyErrors is a flags value, so each flag is tested on its own. With both chain
            // and name-mismatch errors set, two lines follow the subject. A
            // RemoteCertificateNotAvailable error adds no line.
            if ((e.PolicyErrors & SslPolicyErrors.RemoteCertificateChainErrors) != 0)
                details.AppendLine(Resources.strNotATrustedCertificateAuthority);
            if ((e.PolicyErrors & SslPolicyErrors.RemoteCertificateNameMismatch) != 0)
                details.AppendLine(Resources.strDifferentAddressCertificate);
            lblDetails.Text = details.ToString();
        }

        private void lnkViewCertificate_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Text is the current caption, which ShowCertificateDialog may have replaced.
            CertificateViewer.ShowCertificate(m_certificateError.Certificate, Text);
        }

        #region Windows Form Designer generated code

        private IContainer components = null;
        private PictureBox pictureBox;
        private Label lblDescription;
        private Label lblDetails;
        private LinkLabel lnkViewCertificate;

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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SSLCertificateActionDialog));
            this.pictureBox = new PictureBox();
            this.lblDescription = new Label();
            this.lblDetails = new Label();
            this.lnkViewCertificate = new LinkLabel();
            this.ButtonsPanel.SuspendLayout();
            ((ISupportInitialize)(this.pictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            // 
            // pictureBox
            // 
            this.pictureBox.Image = Resources.warning32;
            resources.ApplyResources(this.pictureBox, "pictureBox");
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.TabStop = false;
            // 
            // lblDescription
            // 
            resources.ApplyResources(this.lblDescription, "lblDescription");
            this.lblDescription.Name = "lblDescription";
            // 
            // lblDetails
            // 
            resources.ApplyResources(this.lblDetails, "lblDetails");
            this.lblDetails.Name = "lblDetails";
            // 
            // lnkViewCertificate
            // 
            resources.ApplyResources(this.lnkViewCertificate, "lnkViewCertificate");
            this.lnkViewCertificate.Name = "lnkViewCertificate";
            this.lnkViewCertificate.TabStop = true;
            this.lnkViewCertificate.LinkClicked += new LinkLabelLinkClickedEventHandler(this.lnkViewCertificate_LinkClicked);
            // 
            // SSLCertificateActionDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.pictureBox);
            this.Controls.Add(this.lblDescription);
            this.Controls.Add(this.lblDetails);
            this.Controls.Add(this.lnkViewCertificate);
            this.Name = "SSLCertificateActionDialog";
            this.ButtonsPanel.ResumeLayout(false);
            ((ISupportInitialize)(this.pictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
