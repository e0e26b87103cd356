/*
 * Edits one storage account's settings by hosting a cloud-specific options control inside
 * optionsPanel. SetCloudType looks up the control type for a CloudType, replaces any previous
 * control and keeps OK enabled only while the control is valid. OK then applies the control's
 * edits and saves the product settings.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using TorbeRo.Base;
using TorbeRo.Box.Engine;
using TorbeRo.Box.TrayApp.Controls.Options.Accounts;
using TorbeRo.Box.TrayApp.Utils;

namespace TorbeRo.Box.TrayApp.Dialogs
{
    [Obfuscation]
    public class EditStorageAccount : BaseDialog
    {
        protected BaseAccountOptions m_accountOptionsControl;

        protected
            SolleToAccountSettings m_accountSettings;

        private System.ComponentModel.IContainer components;
        protected Panel optionsPanel;

        public SolleToAccountSettings AccountSettings
        {
            get { return m_accountSettings; }
            set
            {
                m_accountSettings = value;
                // The control for the account's cloud type must exist before the settings are
                // handed over, because SetCloudType disposes the previous control; value and
                // value.Settings must not be null.
                SetCloudType(value.Settings.CloudType);
                m_accountOptionsControl.AccountSettings = m_accountSettings;
            }
        }

        public EditStorageAccount()
        {
            InitializeComponent();
        }

        public void SetCloudType(CloudType cloudType, bool showTopPanel = true)
        {
            Type newOptionsControlType = CloudStorageHelper.StoragesResources[cloudType].SettingsControlType;

            SuspendLayout();

            // Unsubscribing before Dispose stops the old control from updating btnOK after it has
            // been replaced.
            if (m_accountOptionsControl != null)
            {
                m_accountOptionsControl.Changed -= m_accountOptionsControl_Changed;
                m_accountOptionsControl.Dispose();
            }
            // The looked-up type must derive from BaseAccountOptions and have a public
            // parameterless constructor, or this line throws.
            m_accountOptionsControl = (BaseAccountOptions) Activator.CreateInstance(newOptionsControlType);
            m_accountOptionsControl.AccountCloudType = cloudType;
            m_accountOptionsControl.IsTopPanelVisible = showTopPanel;
            m_accountOptionsControl.Changed += m_accountOptionsControl_Changed;

            optionsPanel.Controls.Clear();
            optionsPanel.Controls.Add(m_accountOptionsControl);

            m_accountOptionsControl.Dock = DockStyle.Fill;

            ResumeLayout();
            // The handler is called directly so that OK reflects the new control's validity at
            // once, instead of waiting for its first change.
            m_accountOptionsControl_Changed(this, EventArgs.Empty);
        }

        protected void m_accountOptionsControl_Changed(object sender, EventArgs e)
        {
            btnOK.Enabled = m_accountOptionsControl.IsValid;
        }

        protected virtual void btnOK_Click(object sender, EventArgs e)
        {
            m_accountOptionsControl.Apply();
            ProductSettings.Save();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(EditStorageAccount));
            optionsPanel = new Panel();
            ButtonsPanel.SuspendLayout();
            SuspendLayout();
            // 
            // btnCancel
            // 
            resources.ApplyResources(btnCancel, "btnCancel");
            // 
            // btnOK
            // 
            resources.ApplyResources(btnOK, "btnOK");
            btnOK.Click += btnOK_Click;
            // 
            // bottomLine
            // 
            resources.ApplyResources(bottomLine, "bottomLine");
            // 
            // ButtonsPanel
            // 
            resources.ApplyResources(ButtonsPanel, "ButtonsPanel");
            // 
            // optionsPanel
            // 
            resources.ApplyResources(optionsPanel, "optionsPanel");
            optionsPanel.Name = "optionsPanel";
            // 
            // EditStorageAccount
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(optionsPanel);
            Name = "EditStorageAccount";
            Controls.SetChildIndex(ButtonsPanel, 0);
            Controls.SetChildIndex(optionsPanel, 0);
            ButtonsPanel.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
