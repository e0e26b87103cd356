/*
 * Feedback form that builds a diagnostic report on a background worker when it loads and shows the
 * report in rtxtInfo. Send is enabled only while the name, message and email fields pass simple
 * checks. A click calls the virtual CallReportIssueService. LockControls and submitCompleted are
 * the protected hooks for sending: while locked, an overlay covers the form, keystrokes are
 * swallowed and closing is refused. submitCompleted unlocks the form, reports the outcome, removes
 * the temporary ZIP and closes. The log links flush the log, then open the log file or its folder.
 */
using System;
using System.Diagnostics;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using TorbeRo.Base;
using TorbeRo.Shared.Controls;

namespace TorbeRo.Shared.Dialogs
{
    [System.Reflection.Obfuscation]
    public class Diagnostic : Form
    {
        /// <summary>
        /// Report worker; a close while it is still busy cancels it.
        /// </summary>
        private BackgroundWorker m_worker;
        /// <summary>
        /// True while a send is in progress; it gates key handling and form closing.
        /// </summary>
        private bool m_isLocked;
        /// <summary>
        /// Set together with m_isLocked; it makes Send ignore clicks while a send runs.
        /// </summary>
        private bool m_processed;
        /// <summary>
        /// Temporary archive path; submitCompleted deletes it when it is set and the file exists.
        /// </summary>
        protected string zipname;
        protected string strThankYouForFeedback;
        protected bool showRequestCounters;

        public bool ShowLinkToLog
        {
            set { lnkLoggingOptions.Visible = value; }
        }

        public Diagnostic()
        {
            InitializeComponent();
            // In the designer, only the generated layout is built; runtime setup is skipped.
            if (System.ComponentModel.LicenseManager.UsageMode == LicenseUsageMode.Designtime)
            {
                return;
            }
            // Brought to the front so that, when shown, the overlay covers every other control.
            blockControl.BringToFront();
            splitContainer.Panel1MinSize = 230;
            splitContainer.Panel2MinSize = 190;
            
            FillUserNameEmail();
            MyInitializeComponent();

            // Fits the report box above the logging link with a 3-pixel gap.
            rtxtInfo.Height = lnkLoggingOptions.Top - rtxtInfo.Top - 3;

            // init the state of controls
            textBox_TextChanged( null, null );
        }

        /// <summary>
        /// Hooks previewKeyDown only on direct child controls, not on controls nested in the split
        /// container.
        /// </summary>
        protected virtual void MyInitializeComponent()
        {
            foreach (Control ctrl in Controls)
            {
                ctrl.PreviewKeyDown += previewKeyDown;
            }
        }

        /// <summary>
        /// Empty hook that runs before MyInitializeComponent and the initial Send-button check.
        /// </summary>
        protected virtual void FillUserNameEmail()
        {
            
        }


        protected void LockControls(bool isLock)
        {
            SuspendLayout();
            blockControl.Visible = isLock;

            // m_isLocked and m_processed always take the same value here.
            m_isLocked = isLock;
            rtxtInfo.TabStop = !isLock;
            lnkLoggingOptions.TabStop = !isLock;
            textUserName.TabStop = !isLock;
            textUserEmail.TabStop = !isLock;
            textBox.TabStop = !isLock;
            lnkShowLog.TabStop = !isLock;
            lnkOpenInFolder.TabStop = !isLock;
            btnSend.TabStop = !isLock;
            btnClose.TabStop = !isLock;
            m_processed = isLock;
            ResumeLayout();
        }

        protected virtual void CallReportIssueService()
        {
        }

        /// <summary>
        /// A null e means success and shows strThankYouForFeedback. An OperationCanceledException
        /// shows nothing, and any other exception shows its message.
        /// </summary>
        protected void submitCompleted(Exception e)
        {
            // Unlocking must come before Close, because FormClosing cancels the close while the
            // form is locked.
            LockControls(false);
            
            if (!(e is OperationCanceledException))
            {
                string msg;
                if( e == null )
                    msg = strThankYouForFeedback;
                else
                    msg = e.Message;
                MessageBox.Show( this, msg, Text, MessageBoxButtons.OK, e == null ? MessageBoxIcon.Information : MessageBoxIcon.Error );
            }

            try
            {
                // delete temporary ZIP
                if (!string.IsNullOrEmpty(zipname) && File.Exists(zipname))
                {
                    // Failure to delete is ignored so that the form still closes.
                    File.Delete(zipname);
                }
            }
            catch (System.Exception)
            {
                // ignore error
            }
            Close();
        }


        private void UpdateSendButton()
        {
            // The button starts disabled, and each failed check returns early, leaving it
            // disabled.
            btnSend.Enabled = false;

            // check name
            if (textUserName.Visible && string.Equals(textUserName.Text.Trim(), string.Empty))
            {
                return;
            }
            // check message
            if (string.IsNullOrEmpty(textBox.Text.Trim()))
            {
                return;
            }

            // check email
            if (textUserEmail.Text.Trim().Length < 3
                || !textUserEmail.Text.Contains( "@" )
                || !textUserEmail.Text.Contains( "." ) )
            {
                return;
            }

            // ok
            btnSend.Enabled = true;
        }

        private void previewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (m_isLocked)
            {
                // Marking the key as input keeps Tab and arrow keys from moving focus, so they
                // reach the key events that KeyPreview routes to the form.
                e.IsInputKey = true;
            }
        }

        /// <summary>
        /// KeyPreview is set, so the form sees each key before the focused control and can swallow
        /// it while locked.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (m_isLocked)
            {
                e.SuppressKeyPress = true;
                e.Handled = true;
                return;
            }

            base.OnKeyDown(e);
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            if (m_isLocked)
            {
                e.Handled = true;
                return;
            }

            base.OnKeyPress(e);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            if (m_isLocked)
            {
                e.SuppressKeyPress = true;
                e.Handled = true;
                return;
            }
            base.OnKeyUp(e);
        }

        private void Diagnostic_Load(object sender, EventArgs e)
        {
            if (System.ComponentModel.LicenseManager.UsageMode == LicenseUsageMode.Designtime)
            {
                return;
            }

            m_worker = new System.ComponentModel.BackgroundWorker {WorkerSupportsCancellation = true};
            m_worker.DoWork += worker_DoWork;
            m_worker.RunWorkerCompleted += worker_RunWorkerCompleted;
            m_worker.RunWorkerAsync();
        }

        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The cancelled check comes first, because reading Result on a cancelled run throws.
            if (e.Cancelled)
            {
                return;
            }
            if (e.Result is Exception)
            {
                MessageBox.Show(((Exception)e.Result).Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            if (e.Result is string)
            {
                rtxtInfo.Text = (string)e.Result;
                UpdateSendButton();
            }
        }

        /// <summary>
        /// Exceptions are returned as the Result rather than raised, so the completed handler
        /// checks Result rather than Error. Cancellation is checked only after GetReport returns.
        /// </summary>
        protected virtual void worker_DoWork( object sender, DoWorkEventArgs e )
        {
            try
            {
                var worker = (BackgroundWorker)sender;
                e.Result = Diagnostics.GetReport( showRequestCounters );
                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                }
            }
            catch (Exception exception)
            {
                e.Result = exception;
            }
        }

        private void Diagnostic_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (System.ComponentModel.LicenseManager.UsageMode == LicenseUsageMode.Designtime)
            {
                return;
            }
            // While locked, the close is refused and the worker is left running.
            e.Cancel = m_isLocked;
            if (m_isLocked)
            {
                return;
            }

            if (m_worker != null && m_worker.IsBusy)
            {
                m_worker.CancelAsync();
            }
        }

        private void lnkShowLog_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Cursor = Cursors.WaitCursor;

            // Flushing first ensures the opened file contains the latest entries.
            Diagnostics.FlushLog(LoggingLevel.NoLog);
        
            var logInfo = new FileInfo( Diagnostics.GetLogFilePath() );
            // A missing log file makes the click do nothing apart from the cursor change.
            if (logInfo.Exists)
            {
                var startInfo = new ProcessStartInfo( logInfo.FullName );
                try
                {
                    // open file in associated application for txt files 
                    Process.Start(startInfo);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Cursor = Cursors.Default;
                }
            }
            Cursor = Cursors.Default;
        }

        private void lnkOpenInFolder_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Cursor = Cursors.WaitCursor;

            Diagnostics.FlushLog(LoggingLevel.NoLog);

            var logInfo = new FileInfo(Diagnostics.GetLogFilePath());
            // The folder is opened only when the log file exists and has a parent directory.
            if (logInfo.Exists && (logInfo.Directory != null))
            {
                var startInfo = new ProcessStartInfo(logInfo.Directory.FullName);
                try
                {
                    // open containign folder in explorer 
                    Process.Start(startInfo);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Cursor = Cursors.Default;
                }
            }
            Cursor = Cursors.Default;
        }

        /// <summary>
        /// Empty hook; the link does nothing unless a derived form overrides this.
        /// </summary>
        protected virtual void lnkLoggingOptions_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
        }

        protected virtual void textBox_TextChanged(object sender, EventArgs e)
        {
            UpdateSendButton();
        }

        private void btnSend_Click(object sender, EventArgs e)
        {
            // The guard prevents a second send while one is running, including one started with
            // Enter, since btnSend is the AcceptButton.
            if (!m_processed)
            {
                CallReportIssueService();
            }
            // keep the dialog open; it is closed when sending completes
            DialogResult = DialogResult.None;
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
            this.btnSend = new Button();
            this.bottomLine = new Label();
            this.lblDescription = new Label();
            this.line = new Label();
            this.pictureBox = new PictureBox();
            this.lblSummary = new Label();
            this.lnkLoggingOptions = new LinkLabel();
            this.btnClose = new Button();
            this.textUserEmail = new TextBox();
            this.textUserName = new TextBox();
            this.lblEmail = new Label();
            this.lblName = new Label();
            this.textBox = new TextBox();
            this.lblMessage = new Label();
            this.lblLogDescription = new Label();
            this.splitContainer = new SplitContainer();
            this.splitLine1 = new Label();
            this.rtxtInfo = new TextBoxReadOnly();
            this.tableLayoutDescription = new TableLayoutPanel();
            this.panel1 = new Panel();
            this.lnkShowLog = new LinkLabel();
            this.lnkOpenInFolder = new LinkLabel();
            this.splitLine2 = new Label();
            this.blockControl = new TransparentLabel();
            ((ISupportInitialize)(this.pictureBox)).BeginInit();
            ((ISupportInitialize)(this.splitContainer)).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.tableLayoutDescription.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnSend
            // 
            resources.ApplyResources(this.btnSend, "btnSend");
            this.btnSend.Name = "btnSend";
            this.btnSend.UseVisualStyleBackColor = true;
            this.btnSend.Click += new EventHandler(this.btnSend_Click);
            // 
            // bottomLine
            // 
            resources.ApplyResources(this.bottomLine, "bottomLine");
            this.bottomLine.BorderStyle = BorderStyle.Fixed3D;
            this.bottomLine.Name = "bottomLine";
            // 
            // lblDescription
            // 
            resources.ApplyResources(this.lblDescription, "lblDescription");
            this.lblDescription.Name = "lblDescription";
            // 
            // line
            // 
            resources.ApplyResources(this.line, "line");
            this.line.BorderStyle = BorderStyle.Fixed3D;
            this.line.Name = "line";
            // 
            // pictureBox
            // 
            resources.ApplyResources(this.pictureBox, "pictureBox");
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.TabStop = false;
            // 
            // lblSummary
            // 
            resources.ApplyResources(this.lblSummary, "lblSummary");
            this.lblSummary.Name = "lblSummary";
            // 
            // lnkLoggingOptions
            // 
            resources.ApplyResources(this.lnkLoggingOptions, "lnkLoggingOptions");
            this.lnkLoggingOptions.Name = "lnkLoggingOptions";
            this.lnkLoggingOptions.TabStop = true;
            this.lnkLoggingOptions.UseCompatibleTextRendering = true;
            this.lnkLoggingOptions.LinkClicked += new LinkLabelLinkClickedEventHandler(this.lnkLoggingOptions_LinkClicked);
            // 
            // btnClose
            // 
            resources.ApplyResources(this.btnClose, "btnClose");
            this.btnClose.DialogResult = DialogResult.OK;
            this.btnClose.Name = "btnClose";
            this.btnClose.UseVisualStyleBackColor = true;
            // 
            // textUserEmail
            // 
            resources.ApplyResources(this.textUserEmail, "textUserEmail");
            this.textUserEmail.Name = "textUserEmail";
            this.textUserEmail.TextChanged += new EventHandler(this.textBox_TextChanged);
            // 
            // textUserName
            // 
            resources.ApplyResources(this.textUserName, "textUserName");
            this.textUserName.Name = "textUserName";
            this.textUserName.TextChanged += new EventHandler(this.textBox_TextChanged);
            // 
            // lblEmail
            // 
            resources.ApplyResources(this.lblEmail, "lblEmail");
            this.lblEmail.Name = "lblEmail";
            // 
            // lblName
            // 
            resources.ApplyResources(this.lblName, "lblName");
            this.lblName.Name = "lblName";
            // 
            // textBox
            // 
            this.textBox.AcceptsReturn = true;
            resources.ApplyResources(this.textBox, "textBox");
            this.textBox.Name = "textBox";
            this.textBox.TextChanged += new EventHandler(this.textBox_TextChanged);
            // 
            // lblMessage
            // 
            resources.ApplyResources(this.lblMessage, "lblMessage");
            this.lblMessage.Name = "lblMessage";
            // 
            // lblLogDescription
            // 
            resources.ApplyResources(this.lblLogDescription, "lblLogDescription");
            this.lblLogDescription.Name = "lblLogDescription";
            // 
            // splitContainer
            // 
            resources.ApplyResources(this.splitContainer, "splitContainer");
            this.splitContainer.Name = "splitContainer";
            // 
            // splitContainer.Panel1
            // 
            this.splitContainer.Panel1.Controls.Add(this.splitLine1);
            this.splitContainer.Panel1.Controls.Add(this.lblSummary);
            this.splitContainer.Panel1.Controls.Add(this.rtxtInfo);
            this.splitContainer.Panel1.Controls.Add(this.lnkLoggingOptions);
            this.splitContainer.Panel1.Controls.Add(this.lblName);
            this.splitContainer.Panel1.Controls.Add(this.textUserEmail);
            this.splitContainer.Panel1.Controls.Add(this.lblEmail);
            this.splitContainer.Panel1.Controls.Add(this.textUserName);
            // 
            // splitContainer.Panel2
            // 
            this.splitContainer.Panel2.Controls.Add(this.tableLayoutDescription);
            this.splitContainer.Panel2.Controls.Add(this.splitLine2);
            // 
            // splitLine1
            // 
            resources.ApplyResources(this.splitLine1, "splitLine1");
            this.splitLine1.BorderStyle = BorderStyle.Fixed3D;
            this.splitLine1.Name = "splitLine1";
            // 
            // rtxtInfo
            // 
            resources.ApplyResources(this.rtxtInfo, "rtxtInfo");
            this.rtxtInfo.Name = "rtxtInfo";
            // 
            // tableLayoutDescription
            // 
            resources.ApplyResources(this.tableLayoutDescription, "tableLayoutDescription");
            this.tableLayoutDescription.Controls.Add(this.panel1, 0, 3);
            this.tableLayoutDescription.Controls.Add(this.lblMessage, 0, 0);
            this.tableLayoutDescription.Controls.Add(this.textBox, 0, 1);
            this.tableLayoutDescription.Controls.Add(this.lblLogDescription, 0, 2);
            this.tableLayoutDescription.Name = "tableLayoutDescription";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.lnkShowLog);
            this.panel1.Controls.Add(this.lnkOpenInFolder);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // lnkShowLog
            // 
            resources.ApplyResources(this.lnkShowLog, "lnkShowLog");
            this.lnkShowLog.Name = "lnkShowLog";
            this.lnkShowLog.TabStop = true;
            this.lnkShowLog.LinkClicked += new LinkLabelLinkClickedEventHandler(this.lnkShowLog_LinkClicked);
            // 
            // lnkOpenInFolder
            // 
            resources.ApplyResources(this.lnkOpenInFolder, "lnkOpenInFolder");
            this.lnkOpenInFolder.Name = "lnkOpenInFolder";
            this.lnkOpenInFolder.TabStop = true;
            this.lnkOpenInFolder.LinkClicked += new LinkLabelLinkClickedEventHandler(this.lnkOpenInFolder_LinkClicked);
            // 
            // splitLine2
            // 
            this.splitLine2.BorderStyle = BorderStyle.Fixed3D;
            resources.ApplyResources(this.splitLine2, "splitLine2");
            this.splitLine2.Name = "splitLine2";
            // 
            // blockControl
            // 
            resources.ApplyResources(this.blockControl, "blockControl");
            this.blockControl.BackColor = SystemColors.Control;
            this.blockControl.Cursor = Cursors.WaitCursor;
            this.blockControl.Name = "blockControl";
            this.blockControl.TabStop = false;
            this.blockControl.SetTextAlignment(ContentAlignment.TopLeft);
            // 
            // Diagnostic
            // 
            this.AcceptButton = this.btnSend;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnClose;
            this.Controls.Add(this.splitContainer);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.lblDescription);
            this.Controls.Add(this.line);
            this.Controls.Add(this.pictureBox);
            this.Controls.Add(this.bottomLine);
            this.Controls.Add(this.btnSend);
            this.Controls.Add(this.blockControl);
            this.KeyPreview = true;
            this.MinimizeBox = false;
            this.Name = "Diagnostic";
            this.ShowInTaskbar = false;
            this.FormClosing += new FormClosingEventHandler(this.Diagnostic_FormClosing);
            this.Load += new EventHandler(this.Diagnostic_Load);
            ((ISupportInitialize)(this.pictureBox)).EndInit();
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel1.PerformLayout();
            this.splitContainer.Panel2.ResumeLayout(false);
            ((ISupportInitialize)(this.splitContainer)).EndInit();
            this.splitContainer.ResumeLayout(false);
            this.tableLayoutDescription.ResumeLayout(false);
            this.tableLayoutDescription.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private IContainer components;
        protected Label splitLine1;
        private Label bottomLine;
        private Label lblDescription;
        private Label line;
        private PictureBox pictureBox;
        private Label lblSummary;
        private LinkLabel lnkLoggingOptions;
        private TextBoxReadOnly rtxtInfo;
        protected TextBox textUserEmail;
        protected TextBox textUserName;
        private Label lblLogDescription;
        protected SplitContainer splitContainer;
        protected LinkLabel lnkShowLog;
        protected LinkLabel lnkOpenInFolder;
        protected Label splitLine2;
        protected Label lblEmail;
        protected Label lblName;
        protected TextBox textBox;
        protected Label lblMessage;
        /// <summary>
        /// Overlay shown while locked; it shows a wait cursor and takes no tab stop.
        /// </summary>
        private TransparentLabel blockControl;
        protected Button btnSend;
        protected Button btnClose;
        private TableLayoutPanel tableLayoutDescription;
        protected Panel panel1;
    }
}
