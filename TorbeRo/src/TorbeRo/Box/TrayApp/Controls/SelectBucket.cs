/*
 * Drop-down for choosing one of an account's top-level cloud folders, loaded the first time the
 * list is opened. Init stores the account settings and shows either the saved bucket or the
 * placeholder prompt. Opening the list starts a BackgroundWorker that lists root folders off the
 * UI thread. Its completion handler then either refills the items and reopens the list, or clears
 * them and shows the error. Selection handling keeps the prompt at the top while nothing real is
 * chosen and raises Changed for each new choice, while text changes flow back into the settings'
 * BucketName. m_init and m_loading together decide whether opening the list reuses the items,
 * waits, or starts a new load.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using TorbeRo.Box.Engine;
using TorbeRo.Client;


namespace TorbeRo.Box.TrayApp.Controls
{
    [System.Reflection.Obfuscation(Exclude = false, Feature = "-rename")] 
    public partial class SelectBucket : UserControl
    {
        
        /// <summary>
        /// Account whose root folders are listed and whose BucketName receives text changes; null
        /// until Init.
        /// </summary>
        private SolleToAccountSettings m_accountSettings;
        private bool m_allowCreateBucket = false;
        private readonly object m_comboLock = new object();
        /// <summary>
        /// Text of the last selected item; a selection equal to it raises no Changed, and each new
        /// load resets it to empty.
        /// </summary>
        private string m_prevSelectedBucket = null;
        /// <summary>
        /// True once the items hold loaded folder names; ClearBuckets resets it so the next
        /// drop-down loads again.
        /// </summary>
        private bool m_init = false;
        /// <summary>
        /// True while a background load runs; selection changes are ignored and further drop-downs
        /// start no second load.
        /// </summary>
        private bool m_loading = false;

        private string m_specifyBucketString;
        private string m_createBucketString;
        

        public event EventHandler Changed;

        public bool AllowCreateBucket
        {
            get { return m_allowCreateBucket; }
            set
            {                
                m_allowCreateBucket = value;
            }
        }


        /// <summary>
        /// Valid only when the combo is enabled and BucketName yields real text, not the prompt or
        /// the retrieving message.
        /// </summary>
        public bool IsValid
        {
            get
            {
                if (!cmbBuckets.Enabled)
                    return false;
                if (string.IsNullOrEmpty(BucketName))
                    return false;
                
                return true;
            }
        }


        /// <summary>
        /// Reads the shown text, mapping the prompt and the retrieving message to an empty string
        /// so neither is saved as a bucket name.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string BucketName
        {
            get 
            {
                lock (m_comboLock)
                {
                    if (cmbBuckets.Text.Equals(m_specifyBucketString))
                        return string.Empty;
                    
                    if (cmbBuckets.Text.Equals(Properties.Resources.strRetrievingData))
                        return string.Empty;
                    
                    return cmbBuckets.Text;
                }
            }
            set 
            {
                // An unloaded list holds only one entry, and a real name replaces it so the
                // DropDownList, which selects by matching item text, can show it. Example: items
                // [prompt] with value "photos" becomes items [photos], text photos.
                lock (m_comboLock)
                {
                    //in non-UI mode
                    if (value != m_specifyBucketString && cmbBuckets.Items.Count < 2)
                    {
                        //without timer lock we are clearing items when loading in other thread
                        cmbBuckets.Items.Clear();
                        cmbBuckets.Items.Add(value);
                    }

                    // A loaded list keeps its entries: a value it does not hold, such as the
                    // prompt, is put first, as selection handling does.
                    if (!cmbBuckets.Items.Contains(value))
                        cmbBuckets.Items.Insert(0, value);
                    cmbBuckets.Text = value;
                }
            }
        }

        [Localizable(true)]
        public string SpecifyBucketString
        {
            get { return m_specifyBucketString; }
            set
            {
                // Empty values are ignored, keeping the resource default set in the constructor.
                if (string.IsNullOrEmpty(value))
                    return;

                m_specifyBucketString = value;
            }
        }

        [Localizable(true)]
        public string CreateBucketString
        {
            get { return m_createBucketString; }
            set
            {
                if (string.IsNullOrEmpty(value))
                    return;

                m_createBucketString = value;
            }
        }

        [Localizable(true)]
        public string BucketNameLabel
        {
            get { return lblBucketName.Text; }
            set
            {
                if(string.IsNullOrEmpty(value))
                    return;

                lblBucketName.Text = value; 
            }
        }

        public virtual void ClearBucket()
        {
            // Shows the prompt again, which BucketName then reports as empty.
            BucketName = m_specifyBucketString;
        }

        public SelectBucket()
        {
            InitializeComponent();
            m_specifyBucketString = Properties.Resources.strSpecifyBucket;
            m_createBucketString = Properties.Resources.strCreateNewBucket;
            // Skipped in the designer; at run time this creates the single prompt entry that the
            // selection handling indexes.
            if(System.ComponentModel.LicenseManager.CurrentContext.UsageMode != LicenseUsageMode.Designtime)
                ClearBuckets();
        }

        /// <summary>
        /// Drops any loaded folders and enables the list only when account settings exist.
        /// </summary>
        public void OnConnectionChanged()
        {
            ClearBuckets();            
            if (m_accountSettings != null)
            {
                cmbBuckets.Enabled = true;
            }
            else
            {
                cmbBuckets.Enabled = false;
            }

        }

        /// <summary>
        /// accountSettings must not be null, since its BucketName is read below.
        /// </summary>
        public void Init(SolleToAccountSettings accountSettings)
        {   
            
            // The designer attaches this handler once; removing it before the re-add keeps exactly
            // one subscription however often Init runs.
            cmbBuckets.TextChanged -= new EventHandler(cmbBuckets_TextChanged);
            m_accountSettings = accountSettings;
            OnConnectionChanged();

            // A saved name becomes the only entry; with none, the prompt shows and BucketName
            // reads empty.
            BucketName = string.IsNullOrEmpty(accountSettings.BucketName) ? m_specifyBucketString : accountSettings.BucketName;

            //bind after really to avoid taking "spectify a bucket" as changed
            cmbBuckets.TextChanged += new EventHandler(cmbBuckets_TextChanged);
            
        }



        public void SetBucketNameFocus()
        {
            cmbBuckets.Focus();
        }


        /// <summary>
        /// Restores the single prompt entry, and clearing m_init forces the next drop-down to fetch
        /// folders again.
        /// </summary>
        private void ClearBuckets()
        {
            lock (m_comboLock)
            {
                cmbBuckets.Items.Clear();
                cmbBuckets.Items.Add(m_specifyBucketString);
            }
            m_init = false;
        }

        private void OnChanged()
        {
            if (Changed != null)
                Changed(this, EventArgs.Empty);
        }


        /// <summary>
        /// Also fires when code sets Text. The lock is reentrant on the same thread, so these
        /// nested calls do not block.
        /// </summary>
        private void cmbBuckets_SelectedIndexChanged(object sender, EventArgs e)
        {
            lock (m_comboLock)
            {

                // Moves while the list is open are ignored; DropDownClosed raises Changed when it
                // shuts.
                if (cmbBuckets.DroppedDown)
                    return;

                // While the loader replaces items, the retrieving message is not a real choice.
                if (m_loading)
                    return;

                // Nothing selected: put the prompt first and show it, without raising Changed.
                if (cmbBuckets.SelectedItem == null)
                {
                    if (cmbBuckets.Items[0].ToString() != m_specifyBucketString)
                        cmbBuckets.Items.Insert(0, m_specifyBucketString);
                    cmbBuckets.Text = m_specifyBucketString;
                    return;
                }

                // Reselecting the same entry is not a change.
                if (m_prevSelectedBucket == cmbBuckets.SelectedItem.ToString())
                    return;

                // The create entry is only listed if AllowCreateBucket was true when the folders
                // loaded.
                if (m_allowCreateBucket && m_accountSettings != null && cmbBuckets.SelectedItem.ToString() == m_createBucketString)
                {
                    IOptionsEditor dlg = GetCreateBucketDialog(m_accountSettings);
                    if (dlg != null && dlg.ShowDialog(this.FindForm()) == DialogResult.OK)
                    {
                        if (dlg.IsEnabled)
                        {
                            //override text selection							
                            for (int i = 1; i < cmbBuckets.Items.Count; i++)
                                if (string.Compare(cmbBuckets.Items[i].ToString(), dlg.Title, false) == 0)
                                {
                                    // The search starts at 1 because index 0 holds the create
                                    // entry; the comparison is case-sensitive.
                                    cmbBuckets.SelectedIndex = i;
                                    break;
                                }
                        }

                    }
                    else
                    {
                        // Cancelled or no dialog: fall back to the prompt when the previous choice
                        // was empty, a special entry or no longer listed; otherwise restore it.
                        if(string.IsNullOrEmpty(m_prevSelectedBucket) 
                            || m_prevSelectedBucket == m_createBucketString
                            || m_prevSelectedBucket == Properties.Resources.strRetrievingData
                            || m_prevSelectedBucket == m_specifyBucketString
                            || !cmbBuckets.Items.Contains(m_prevSelectedBucket))                        
                        {
                            if (cmbBuckets.Items[0].ToString() != m_specifyBucketString)
                                cmbBuckets.Items.Insert(0, m_specifyBucketString);
                            cmbBuckets.Text = m_specifyBucketString;
                        }
                        else
                            cmbBuckets.Text = m_prevSelectedBucket;
                    }
                    // Record the resulting entry and return, so picking the create entry never
                    // raises Changed.
                    m_prevSelectedBucket = cmbBuckets.SelectedItem.ToString();

                    return;
                }
                //update anyways with text specified
                m_prevSelectedBucket = cmbBuckets.SelectedItem.ToString();
            }//end lock
            // Raised after the lock is released, only for a new real selection.
            OnChanged();
        }

        private static IOptionsEditor GetCreateBucketDialog(SolleToAccountSettings connection)
        {
            return null;
        }

        /// <summary>
        /// The first open swaps the prompt for the retrieving message and starts a load; later
        /// opens only hide the prompt so the list shows real folders.
        /// </summary>
        private void cmbBuckets_DropDown(object sender, EventArgs e)
        {
            lock (m_comboLock)
            {
                if (m_init || m_loading)
                {
                    if (cmbBuckets.Items.Count > 0 && cmbBuckets.Items[0].ToString() == m_specifyBucketString)
                        cmbBuckets.Items.RemoveAt(0);
                    return;
                }

                // Set under the lock before the worker starts, so a second drop-down before
                // completion starts no second load.
                m_loading = true;
                m_prevSelectedBucket = string.Empty;

                if (cmbBuckets.Items.Count > 0)
                    cmbBuckets.Items[0] = Properties.Resources.strRetrievingData;
                else
                    cmbBuckets.Items.Add(Properties.Resources.strRetrievingData);
            }

            // A new worker per load; DoWork runs on a pool thread and RunWorkerCompleted returns
            // to the UI thread that started it.
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
            worker.RunWorkerAsync();
        }

        private void cmbBuckets_DropDownClosed(object sender, EventArgs e)
        {

            // Reports selections made while the list was open, whether or not the value changed.
            OnChanged();

        }

        /// <summary>
        /// Runs off the UI thread and touches no controls; failures are passed back as the result,
        /// and the completion handler tells them apart by type.
        /// </summary>
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            ImageHelpers.Initialize();
            try
            {
                List<string> directories = new List<string>();
                StorageClient provider = StoreFactory.CreateStore(m_accountSettings.Settings);

                foreach (StorageFolder folder in provider.GetRoot().List("", null).OfType<StorageFolder>())
                {
                    directories.Add(folder.Name);
                }
                // Sorted with the default string comparer, so the list is alphabetical whatever
                // order the provider returns.
                directories.Sort();
                e.Result = directories.ToArray();
            }
            catch (Exception ex)
            {
                Log.Error("Error on listing root folders", ex);
                e.Result = ex;
            }
        }

        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Result is string[])
            {
                lock (m_comboLock)
                {
                    // Rebuilds the list with the create entry first when allowed, then the sorted
                    // names, e.g. [create, docs, photos]. Reopening the list shows them in place
                    // of the retrieving message.
                    m_init = true;
                    cmbBuckets.Items.Clear();
                    if(m_allowCreateBucket)
                        cmbBuckets.Items.Add(m_createBucketString);

                    cmbBuckets.Items.AddRange((string[])e.Result);
                    cmbBuckets.DroppedDown = true;
                }
            }
            else if (e.Result is Exception)
            {
                //this will clear items - no lock is needed
                ClearBuckets();
                // Cleared before the returns below, so a hidden control loads again too.
                m_loading = false;
                // ClearBuckets resets m_init so the next drop-down retries; the message box
                // appears only while the control sits on a visible form.
                if (this.FindForm() == null)
                    return;
                if (!this.Visible)
                    return;
                //hint to check account
                MessageBox.Show(this, ((Exception)e.Result).Message, ProductSettings.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // Lets selection handling and the next drop-down act again.
            m_loading = false;
        }

        private void cmbBuckets_TextChanged(object sender, EventArgs e)
        {
            // Copies the shown text into the settings, with the prompt stored as empty.
            m_accountSettings.BucketName = BucketName;
        }

        [Browsable(true), Localizable(true)]
        public int ComboBoxLocation
        {
            get
            {
                return cmbBuckets.Left;
            }
            set
            {
                // Moves the left edge while keeping the right edge fixed. Example: Left 100, Right
                // 300 and value 150 gives Width 150, with the right edge still at 300.
                int right = cmbBuckets.Right;
                cmbBuckets.Left = value;
                cmbBuckets.Width = right - value;
                this.Invalidate();
            }
        }

        private void cmbBuckets_EnabledChanged(object sender, EventArgs e)
        {
        }

        
    }
}
