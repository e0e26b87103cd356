/*
 * Runs a tabbed options dialog where each tab hosts an IOptionsPage control, and treats all the
 * pages as one unit. On Load, Init hooks every page, and a Changed event from any page enables
 * Apply. OK applies the pages through Apply(true) and keeps the dialog open if that fails, while
 * Cancel reverts the pages that changed. Cancel and Apply only see a page when it is its tab's
 * first control.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

namespace TorbeRo.Box.TrayApp.Dialogs
{
    [Obfuscation]
    public class BaseTabForm : BaseDialog
    {
        protected TabPage m_prevSelectedTabControl;

        private System.ComponentModel.IContainer components;
        protected TabControl tabControl;
        protected TabPage tabGeneral;
        protected Button btnApply;

        public BaseTabForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only the direct children of each tab are scanned, so a page nested in a panel is not
        /// found; each match learns its own tab, is initialized, and is then subscribed so that
        /// later edits enable Apply.
        /// </summary>
        protected virtual void Init()
        {
            foreach (TabPage tab in tabControl.TabPages)
            {
                foreach (Control control in tab.Controls)
                {
                    if (control is IOptionsPage)
                    {
                        var currentControl = (IOptionsPage) control;
                        currentControl.TabPage = tab;
                        currentControl.Init();

                        currentControl.Changed += currentControl_Changed;
                    }
                }
            }
        }

        /// <summary>
        /// Unlike Init, this checks only Controls[0] of each tab, and pages whose IsChanged is
        /// false are left untouched.
        /// </summary>
        protected virtual void Cancel()
        {
            foreach (TabPage tab in tabControl.TabPages)
            {
                if (tab.Controls.Count <= 0 || !(tab.Controls[0] is IOptionsPage)) continue;

                var currentControl = (IOptionsPage)tab.Controls[0];
                if (!currentControl.IsChanged) continue;

                currentControl.Cancel();
            }
        }

        /// <summary>
        /// Example: tabs A, B and C, with B selected and A invalid. B is validated and applied
        /// first; then, with showErrorForAllPages true, A is selected and focused and false is
        /// returned, with B already applied. With the flag false, A is skipped. The selected tab is
        /// applied even when unchanged, and its first control must be an IOptionsPage.
        /// </summary>
        protected virtual bool Apply(bool showErrorForAllPages)
        {
            bool isRestartService = false;

            {
                var currentControl = (IOptionsPage)tabControl.SelectedTab.Controls[0];
                if (!currentControl.IsValid)
                {
                    currentControl.SetFocusToInvalidControl();
                    return false;
                }

                if (!currentControl.Apply())
                    return false;
                isRestartService = currentControl.IsRestartService;
            }

            foreach (TabPage tab in tabControl.TabPages)
            {
                if (tab.Controls.Count < 1 || !(tab.Controls[0] is IOptionsPage) || tab == tabControl.SelectedTab)
                    continue;
                var currentControl = (IOptionsPage)tab.Controls[0];

                bool isValidControl = currentControl.IsValid;
                if (!isValidControl && showErrorForAllPages)
                {
                    tabControl.SelectedTab = tab;
                    currentControl.SetFocusToInvalidControl();
                    return false;
                }

                if (!currentControl.IsChanged || !isValidControl)
                    continue;

                if (!currentControl.Apply())
                    return false;
                isRestartService |= currentControl.IsRestartService;
            }

            return true;
        }

        protected virtual void TabChanged()
        {
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // DialogResult.None keeps the modal dialog open after a failed Apply, with focus left
            // on the invalid control.
            DialogResult = Apply(true) ? DialogResult.OK : DialogResult.None;
        }

        private void btnApply_Click(object sender, EventArgs e)
        {
        }

        private void BaseTabForm_Load(object sender, EventArgs e)
        {
            // TabChanged runs after Init so the first tab shown gets the same handling as later
            // tab switches.
            Init();
            TabChanged();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Cancel();
        }

        private void tabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            TabChanged();
        }

        private void currentControl_Changed(object sender, EventArgs e)
        {
            btnApply.Enabled = true;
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
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(BaseTabForm));
            tabControl = new TabControl();
            tabGeneral = new TabPage();
            btnApply = new Button();
            ButtonsPanel.SuspendLayout();
            tabControl.SuspendLayout();
            SuspendLayout();
            // 
            // btnCancel
            // 
            resources.ApplyResources(btnCancel, "btnCancel");
            btnCancel.Click += btnCancel_Click;
            // 
            // btnOK
            // 
            resources.ApplyResources(btnOK, "btnOK");
            btnOK.Click += btnOk_Click;
            // Mono closes a modal form as soon as DialogResult is set, before the Click handler could refuse: OK is set by the handler.
            btnOK.DialogResult = DialogResult.None;
            // 
            // bottomLine
            // 
            resources.ApplyResources(bottomLine, "bottomLine");
            // 
            // ButtonsPanel
            // 
            ButtonsPanel.Controls.Add(btnApply);
            resources.ApplyResources(ButtonsPanel, "ButtonsPanel");
            ButtonsPanel.Controls.SetChildIndex(btnOK, 0);
            ButtonsPanel.Controls.SetChildIndex(btnApply, 0);
            ButtonsPanel.Controls.SetChildIndex(btnCancel, 0);
            ButtonsPanel.Controls.SetChildIndex(bottomLine, 0);
            // 
            // tabControl
            // 
            tabControl.Controls.Add(tabGeneral);
            resources.ApplyResources(tabControl, "tabControl");
            tabControl.Name = "tabControl";
            tabControl.SelectedIndex = 0;
            tabControl.SelectedIndexChanged += tabControl_SelectedIndexChanged;
            // 
            // tabGeneral
            // 
            resources.ApplyResources(tabGeneral, "tabGeneral");
            tabGeneral.Name = "tabGeneral";
            tabGeneral.UseVisualStyleBackColor = true;
            // 
            // btnApply
            // 
            resources.ApplyResources(btnApply, "btnApply");
            btnApply.Name = "btnApply";
            btnApply.UseVisualStyleBackColor = true;
            btnApply.Click += btnApply_Click;
            // 
            // BaseTabForm
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(tabControl);
            Name = "BaseTabForm";
            Load += BaseTabForm_Load;
            Controls.SetChildIndex(ButtonsPanel, 0);
            Controls.SetChildIndex(tabControl, 0);
            ButtonsPanel.ResumeLayout(false);
            tabControl.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
