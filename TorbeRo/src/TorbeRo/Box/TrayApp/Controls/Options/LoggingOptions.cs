/*
 * Lets the user pick a logging level and a log folder, and applies both to ProductSettings and the
 * running Diagnostics. Init fills the level list and the path from ProductSettings with Changed
 * suppressed, and the combo box handler enables or disables the path controls to match the level.
 * Apply writes the selection back, passes it to Diagnostics and saves. LoggingLevelItem wraps each
 * level so the list shows readable text and can match a saved level that has no item of its own.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using TorbeRo;

using TorbeRo.Base;
using TorbeRo.Box.Engine;
using TorbeRo.Box.TrayApp.Dialogs;
using TorbeRo.Box.TrayApp.Properties;

namespace TorbeRo.Box.TrayApp.Controls.Options
{
	public class LoggingOptions : BaseOptions
	{
        public LoggingOptions()
        {
            InitializeComponent();
        }

        public void SetDiagnosticLinkVisible(bool visible)
        {
            lnkViewLog.Visible = visible;
        }

        public override bool IsValid
        {
            get
            {
                // A path is required only while the path box is enabled, that is, while a level
                // other than NoLog is selected; text made only of spaces counts as missing. On
                // failure the message and control are kept for SetFocusToInvalidControl.
                m_isValid = true;
                if (!txtPath.Enabled) return true;
                if (!string.IsNullOrEmpty(txtPath.Text.Trim())) return true;

                m_isValid = false;
                m_errorMessage = Properties.Resources.strLogFileIsNotSpecified;
                m_invalidControl = txtPath;

                return m_isValid;
            }
        }

        public override void Init()
        {
            m_skipOnChanged = true;

            Log.Debug(Resources.StringTable.GetString0());
            var logLevels = new List<LoggingLevelItem>();
            logLevels.Add(new LoggingLevelItem(LoggingLevel.NoLog));
            logLevels.Add(new LoggingLevelItem(LoggingLevel.Warning));
            logLevels.Add(new LoggingLevelItem(LoggingLevel.Info));

            // Debug is offered only when it is already the saved level, so the list cannot switch
            // Debug on but keeps a saved Debug selectable.
            if (ProductSettings.Instance.LoggingOptions.LoggingLevel == LoggingLevel.Debug)
                logLevels.Add(new LoggingLevelItem(LoggingLevel.Debug));

            // Binding the list and selecting an item can raise SelectedValueChanged; the handler
            // still sets the enabled state of the path controls, but m_skipOnChanged swallows its
            // OnChanged call.
            cbxLogLevel.DataSource = logLevels;
            // Finds the item equivalent to the saved level. A saved Error has no item of its own:
            // it fails against NoLog and matches Warning, because both are in the
            // Fatal/Error/Warning group, so Warning is shown. If nothing matches, Find returns
            // null.
            cbxLogLevel.SelectedItem = logLevels.Find(new LoggingLevelItem(ProductSettings.Instance.LoggingOptions.LoggingLevel).IsEquivalentTo);
            txtPath.Text = ProductSettings.Instance.LoggingOptions.Path;

            m_skipOnChanged = false;
        }

        public override bool Apply()
        {
            // Stores the level of the item shown, so a saved Error or Fatal becomes Warning once
            // the page is applied.
            ProductSettings.Instance.LoggingOptions.LoggingLevel = ((LoggingLevelItem)cbxLogLevel.SelectedItem).Level;
            ProductSettings.Instance.LoggingOptions.Path = txtPath.Text;
            Diagnostics.SetLogPath(ProductSettings.Instance.LoggingOptions.Path);
            Diagnostics.SetLogLevel(ProductSettings.Instance.LoggingOptions.LoggingLevel);
            ProductSettings.Save();
            return true;
        }

        private void cbxLogLevel_SelectedValueChanged(object sender, EventArgs e)
        {
            // Choosing NoLog disables the path box and browse button, which also takes the path
            // out of the IsValid check.
            bool isLoggingEnabled = ((LoggingLevelItem)cbxLogLevel.SelectedValue).Level != LoggingLevel.NoLog;
            txtPath.Enabled = isLoggingEnabled;
            btnPath.Enabled = isLoggingEnabled;
            OnChanged();
        }

        private void txtPath_TextChanged(object sender, EventArgs e)
        {
            OnChanged();
        }

        private void btnPath_Click(object sender, EventArgs e)
        {
            folderBrowserDialog.SelectedPath = txtPath.Text;

            if (folderBrowserDialog.ShowDialog(this) == DialogResult.OK)
            {
                // Setting the text raises TextChanged, which marks the page changed; a cancelled
                // dialog leaves everything as it was.
                txtPath.Text = folderBrowserDialog.SelectedPath;
            }
        }

        private void lnkViewLog_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Opens the diagnostic dialog modally with its own log link hidden, and disposes it
            // when it closes.
            var diagnosticDlg = new Diagnostic();
            diagnosticDlg.ShowLinkToLog = false;
            diagnosticDlg.ShowDialog(this);
            diagnosticDlg.Dispose();
        }

        #region Component Designer generated code

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button btnPath;
        private System.Windows.Forms.Label lblLogLevel;
        private System.Windows.Forms.ComboBox cbxLogLevel;
        private System.Windows.Forms.TextBox txtPath;
        private System.Windows.Forms.Label lblPath;
        private System.Windows.Forms.LinkLabel lnkViewLog;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LoggingOptions));
            this.btnPath = new System.Windows.Forms.Button();
            this.lnkViewLog = new System.Windows.Forms.LinkLabel();
            this.lblPath = new System.Windows.Forms.Label();
            this.txtPath = new System.Windows.Forms.TextBox();
            this.cbxLogLevel = new System.Windows.Forms.ComboBox();
            this.lblLogLevel = new System.Windows.Forms.Label();
            this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            this.panel.SuspendLayout();
            this.topPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblDescription
            // 
            resources.ApplyResources(this.lblDescription, Resources.StringTable.GetString1());
            // 
            // line
            // 
            resources.ApplyResources(this.line, Resources.StringTable.GetString2());
            // 
            // panel
            // 
            this.panel.Controls.Add(this.lblLogLevel);
            this.panel.Controls.Add(this.cbxLogLevel);
            this.panel.Controls.Add(this.txtPath);
            this.panel.Controls.Add(this.lblPath);
            this.panel.Controls.Add(this.lnkViewLog);
            this.panel.Controls.Add(this.btnPath);
            resources.ApplyResources(this.panel, Resources.StringTable.GetString3());
            // 
            // topPanel
            // 
            resources.ApplyResources(this.topPanel, Resources.StringTable.GetString4());
            // 
            // btnPath
            // 
            resources.ApplyResources(this.btnPath, Resources.StringTable.GetString5());
            this.btnPath.Name = Resources.StringTable.GetString5();
            this.btnPath.UseVisualStyleBackColor = true;
            this.btnPath.Click += new System.EventHandler(this.btnPath_Click);
            // 
            // lnkViewLog
            // 
            resources.ApplyResources(this.lnkViewLog, Resources.StringTable.GetString6());
            this.lnkViewLog.Name = Resources.StringTable.GetString6();
            this.lnkViewLog.TabStop = true;
            this.lnkViewLog.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkViewLog_LinkClicked);
            // 
            // lblPath
            // 
            resources.ApplyResources(this.lblPath, Resources.StringTable.GetString7());
            this.lblPath.Name = Resources.StringTable.GetString7();
            // 
            // txtPath
            // 
            resources.ApplyResources(this.txtPath, Resources.StringTable.GetString8());
            this.txtPath.Name = Resources.StringTable.GetString8();
            this.txtPath.TextChanged += new System.EventHandler(this.txtPath_TextChanged);
            // 
            // cbxLogLevel
            // 
            resources.ApplyResources(this.cbxLogLevel, Resources.StringTable.GetString9());
            this.cbxLogLevel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbxLogLevel.FormattingEnabled = true;
            this.cbxLogLevel.Name = Resources.StringTable.GetString9();
            this.cbxLogLevel.SelectedValueChanged += new System.EventHandler(this.cbxLogLevel_SelectedValueChanged);
            // 
            // lblLogLevel
            // 
            resources.ApplyResources(this.lblLogLevel, Resources.StringTable.GetString10());
            this.lblLogLevel.Name = Resources.StringTable.GetString10();
            // 
            // folderBrowserDialog
            // 
            resources.ApplyResources(this.folderBrowserDialog, Resources.StringTable.GetString11());
            // 
            // LoggingOptions
            // 
            this.Name = Resources.StringTable.GetString12();
            resources.ApplyResources(this, Resources.StringTable.GetString13());
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.panel.ResumeLayout(false);
            this.panel.PerformLayout();
            this.topPanel.ResumeLayout(false);
            this.topPanel.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// Pairs a level with its display text from ImageHelpers; ToString returns that text, which
        /// the combo box shows for the item.
        /// </summary>
        public class LoggingLevelItem
        {
            readonly LoggingLevel m_loggingLevel;
            readonly string m_displayText;

            public LoggingLevel Level { get { return m_loggingLevel; } }

            public LoggingLevelItem(LoggingLevel logLevel)
            {
                m_displayText = ImageHelpers.GetLoggingLevelText(logLevel);
                m_loggingLevel = logLevel;
            }

            public bool IsEquivalentTo(LoggingLevelItem item)
            {
                // Equal levels match; apart from that, Fatal, Error and Warning all count as one
                // level, so Fatal against Warning is true while Info against Debug is false.
                if (Level == item.Level) return true;
                if (Level == LoggingLevel.Fatal ||
                    Level == LoggingLevel.Error ||
                    Level == LoggingLevel.Warning)
                {
                    if (item.Level == LoggingLevel.Fatal ||
                        item.Level == LoggingLevel.Error ||
                        item.Level == LoggingLevel.Warning)
                        return true;
                }

                return false;
            }

            public override string ToString()
            {
                return m_displayText;
            }
        }
	}
}
