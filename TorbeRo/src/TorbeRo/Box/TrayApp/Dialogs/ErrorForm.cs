using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TorbeRo.Box.Engine;
using TorbeRo.Box.TrayApp.Utils;
using TorbeRo.Shared;

// ReSharper disable CheckNamespace
namespace TorbeRo.Box.TrayApp.Dialogs // ReSharper restore CheckNamespace
{
    using Resources = TorbeRo.Box.TrayApp.Properties.Resources;

    ///<summary>
    /// Summary description for ErrorForm.
    ///</summary>
    public partial class ErrorForm : Form
    {
        private static readonly string _detailsOpen = Resources.strDetailsOpen;
        private static readonly string _detailsClose = Resources.strDetailsClose;

        private bool _ignoreMode = false;

        /// <summary>
        /// Flags that we should additionally show Abort button and show Ignore text on OK button;
        /// </summary>
        public void SetIgnoreMode(bool value)
        {
            _ignoreMode = value;
            bCancel.Visible = value;
            bOk.Text = value ? Resources.strIgnore : Resources.strOk;
        }

        public bool IsIgnoreMode()
        {
            return _ignoreMode;
        }
        private bool _opened = false;
        private string _connectionFailedCheckCredentials = Resources.strConnectionFailedCheckCredentials;

        /// <summary>
        /// Flag that we should have progressbar
        /// </summary>
        public void SetProgressVisible(bool visible)
        {
            progressBar.Visible = visible;
        }

        /// <summary>
        /// Flag that we should have button for showing details
        /// </summary>
        [DefaultValue(true)]
        public bool DetailsButtonVisible
        {
            set { bOpenDetails.Visible = value; }
        }

        /// <summary>
        /// Flag that we should have OK button
        /// </summary>
        public void SetOkButtonVisible(bool visible)
        {
            bOk.Visible = visible;
        }

        /// <summary>
        /// Flag that we should have Abort button
        /// </summary>
        public void SetAbortButtonVisible(bool visible)
        {
            bCancel.Visible = visible;
        }

        /// <summary>
        /// Abort button text.
        /// </summary>
        public void SetAbortButtonText(string text)
        {
            bCancel.Text = text;
        }

        /// <summary>
        /// OK button text.
        /// </summary>
        public void SetOkButtonText(string text)
        {
            bOk.Text = text;
        }

        /// <summary>
        /// Error message to be displayed in dialog.
        /// </summary>
        public void SetMessageText(string text)
        {
            lblDescr.Text = text;
        }

        /// <summary>
        /// Image to be displayed on dialog.
        /// </summary>
        public void SetIcon(Image image)
        {
            pbImage.Image = image;
        }

        public ErrorForm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            InitThisForm();
        }

        /// <summary>
        /// Sets dialog text with details
        /// </summary>
        public void ShowMessageAndDetails(string message, string details)
        {
            lblDescr.Text = message;

            tbDetails.Text = details + Environment.NewLine + Environment.NewLine;
            tbDetails.AppendLink(Resources.strViewDiagnosticInfo);
        }

        public void ShowMessageAndException(string message, Exception ex)
        {
            _exception = ex;

            ShowMessageAndDetails(message, ex.Message);
        }

        /// <summary>
        /// Sets dialog text with stack strace visible
        /// </summary>
        public void ShowException(Exception ex)
        {
            _exception = ex;

            ShowMessageAndDetails(ex.Message, ex.StackTrace);
        }

        /// <summary>
        /// Sets dialog text as "connection fail"
        /// </summary>
        public void SetDefaultErrorText(string message)
        {
            _connectionFailedCheckCredentials = message;
        }

        /// <summary>
        /// Centers the abort button
        /// </summary>
        public void CenterAbortButton()
        {
            bCancel.Location = new Point((Width - bCancel.Width) / 2, bCancel.Location.Y);
        }

        public static DialogResult ShowErrorDialog(Exception ex)
        {
            KillModalForms();

            ErrorForm errorDlg = new ErrorForm();
            errorDlg.SetIgnoreMode(true);
            errorDlg.ShowException(ex);
            return errorDlg.ShowDialog();
        }
        /// <summary>
        /// Shows dialog with given text and exception.
        /// </summary>
        /// <param name="owner">The owner</param>
        /// <param name="message">Short error message</param>
        /// <param name="exception">Detailed exception</param>
        public static DialogResult ShowErrorDialogOnOwner(IWin32Window owner, string message, Exception exception)
        {
            KillModalForms();

            if (owner is Control &&((Control) owner).InvokeRequired)
            {
                DialogResult result = DialogResult.None;
                ((Control) owner).Invoke(new MethodInvoker(delegate
                    {
                        result = ShowDialogInternal(owner, message, exception);
                    }));
                return result;
            }

            return ShowDialogInternal(owner, message, exception);
        }

        /// <summary>
        /// Shows dialog with given text and exception.
        /// </summary>
        /// <param name="owner">The owner</param>
        /// <param name="message">Short error message</param>
        /// <param name="exception">Detailed exception</param>
        private static DialogResult ShowDialogInternal(IWin32Window owner, string message, Exception exception)
        {
            ErrorForm form = new ErrorForm();
            form.SetIgnoreMode(false);
            form.ShowMessageAndException(message, exception);
            if (owner == null)
            {
                form.StartPosition = FormStartPosition.CenterScreen;
                form.ShowInTaskbar = true;
            }
            return form.ShowDialog(owner);
        }

        private static void KillModalForms()
        {
                
        }

        /// <summary>
        /// Shows the outcome of an operation in the dialog.
        /// </summary>
        public void ShowResult(object result)
        {
            progressBar.Visible = false;
            bOk.Text = Resources.strClose;

            if (result is Exception)
            {
                ShowMessageAndDetails(_connectionFailedCheckCredentials, ((Exception)result).Message);
                pbImage.Image = Resources.error32;
                bOpenDetails.Visible = true;
            }
            else if (result is DialogMessage)
            {
                DialogMessage dialogMessage = (DialogMessage) result;
                lblDescr.Text = dialogMessage.GetMessage();
                switch (dialogMessage.GetIcon())
                {
                    case MessageBoxIcon.Error:
                        pbImage.Image = Resources.error32;
                        break;
                    case MessageBoxIcon.Warning:
                        pbImage.Image = Resources.warning32;
                        break;
                    default:
                        pbImage.Image = Resources.success32;
                        break;
                }
            } else
            {
                lblDescr.Text = Resources.strConnectionSuccess;
                pbImage.Image = Resources.success32;
            }
        }

        private void InitThisForm()
        {
            Text = ProductSettings.ProductName;
            Icon = Resources.BrileDor;
            tbDetails.LinkClicked += new LinkClickedEventHandler(tbDetails_LinkClicked);
        }

        /// <summary>
        /// Handles clicking on show/hide details
        /// </summary>
        private void bOpenDetails_Click(object sender, EventArgs e)
        {
            Graphics g = CreateGraphics();

            float factor = g.DpiY / 96;

            Height = _opened ? (int)(132 * factor) : (int)(300 * factor);

            tbDetails.Height = ClientSize.Height - tbDetails.Top - (int)(11 * factor);

            _opened = !_opened;

            tbDetails.Visible = _opened;
            bOpenDetails.Text = _opened ? _detailsClose : _detailsOpen;

            // force graphics redraw
            OnPaint(new PaintEventArgs(g, ClientRectangle));

            g.Dispose();
        }

        private void bCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Abort;
        }

        private void bOk_Click(object sender, EventArgs e)
        {
            if(_ignoreMode)
            {
                DialogResult = DialogResult.Ignore;
            } else
            {
                DialogResult = DialogResult.OK;
            }
        }
        private Exception _exception;
        private void tbDetails_LinkClicked(object sender, System.Windows.Forms.LinkClickedEventArgs e)
        {
        }
    }
}
