/*
 * Edits the sync interval and the recycle-bin option and shows the local sync folder read-only.
 * Init loads values from ProductSettings with change notifications suppressed. Apply writes only
 * the interval and the recycle-bin choice back into CommonOptions. Typing in the interval box is
 * filtered by the KeyDown and KeyPress pair, and text that is still not a positive number is
 * corrected when SyncPeriod is read.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TorbeRo.Box.Engine;
using System.ComponentModel;

namespace TorbeRo.Box.TrayApp.Controls.Options
{
    [System.Reflection.Obfuscation]
    public partial class SyncOptions : BaseOptions
    {
        /// <summary>
        /// Decided in KeyDown and read by the KeyPress that follows for the same key; true means
        /// the typed character is swallowed.
        /// </summary>
        bool m_ignoreSymbol;

        /// <summary>
        /// Fallback interval used when the box text is not a number.
        /// </summary>
        private long m_defaultSyncPeriod = 30;

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Localizable(false)]
        private string LocalSyncFolder
        {
            // Trimmed, so a folder made only of spaces counts as empty for the Explore button.
            get { return txtLocalSyncFolder.Text.Trim(); }
            set { txtLocalSyncFolder.Text = value; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Localizable(false)]
        public long SyncPeriod
        {
            // The getter also corrects the box text. "0" or "-5" becomes 1, and text that does not
            // parse, such as "" or "abc", becomes 30. Writing Text raises TextChanged and so
            // OnChanged.
            get
            {
                long syncPeriod;
                if (Int64.TryParse(cmbPeriod.Text, out syncPeriod))
                {
                    if (syncPeriod <= 0)
                    {
                        syncPeriod = 1;
                        cmbPeriod.Text = syncPeriod.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    }
                    return syncPeriod;
                }
                else
                {
                    cmbPeriod.Text = m_defaultSyncPeriod.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    return m_defaultSyncPeriod;
                }
            }
            set
            {
                // Items are taken out while Text is assigned, so the value is set as plain text
                // rather than by matching an item. They are then put back in their original order.
                object[] items = new object[cmbPeriod.Items.Count];
                cmbPeriod.Items.CopyTo(items, 0);
                cmbPeriod.Items.Clear();
                cmbPeriod.Text = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                foreach (Object item in items)
                    cmbPeriod.Items.Add(item);
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Localizable(false)]
        public bool RemoveToRecycleBin
        {
            get { return chkRemoveToRecycleBin.Checked; }
            set { chkRemoveToRecycleBin.Checked = value; }
        }

        public SyncOptions()
        {
            InitializeComponent();
        }

        public override void Init()
        {
            m_skipOnChanged = true;
            base.Init();
            // The folder shown is that of the first pair, or the default path when no pair exists.
            if (ProductSettings.Instance.PairSettings.Count > 0)
                LocalSyncFolder = ProductSettings.Instance.PairSettings[0].LocalFolder;
            else
                LocalSyncFolder = ProductSettings.DefaultSyncFolderFullPath;
            SyncPeriod = ProductSettings.Instance.CommonOptions.SyncPeriod;
            RemoveToRecycleBin = ProductSettings.Instance.CommonOptions.DeleteToTrash == YesNo.yes;
            m_skipOnChanged = false;
        }

        public override bool Apply()
        {
            // Reading SyncPeriod here may rewrite the box text as described above.
            ProductSettings.Instance.CommonOptions.SyncPeriod = this.SyncPeriod;
            ProductSettings.Instance.CommonOptions.DeleteToTrash = RemoveToRecycleBin ? YesNo.yes : YesNo.no;
            return base.Apply();
        }

        private void cmbPeriod_KeyDown(object sender, KeyEventArgs e)
        {
            m_ignoreSymbol = true;
            // Allowed: digits from the main row without Shift, keypad digits, Backspace, Delete,
            // Escape and Enter. Every other key, including Shift with a digit, sets the flag.
            if ((e.KeyCode >= Keys.D0 && e.KeyCode <= Keys.D9 && !e.Shift) ||
              (e.KeyCode >= Keys.NumPad0 && e.KeyCode <= Keys.NumPad9 && !e.Shift) ||
              e.KeyCode == Keys.Back ||
              e.KeyCode == Keys.Delete ||
              e.KeyCode == Keys.Escape ||
              e.KeyCode == Keys.Enter)
            {
                m_ignoreSymbol = false;
            }
        }

        private void cmbPeriod_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (m_ignoreSymbol)
                e.Handled = true;
        }

        private void cmbPeriod_TextChanged(object sender, EventArgs e)
        {
            OnChanged();
        }

        private void chkRemoveToRecycleBin_CheckedChanged(object sender, EventArgs e)
        {
            OnChanged();
        }

        private void txtLocalSyncFolder_TextChanged(object sender, EventArgs e)
        {
            btnExplore.Enabled = !String.IsNullOrEmpty(LocalSyncFolder);
        }

        private void btnExplore_Click(object sender, EventArgs e)
        {
            ImageHelpers.OpenPathAsync(LocalSyncFolder);
        }
    }
}
