/*
 * Drop-down for choosing an existing sync folder of an account, loaded in the background the first
 * time the list opens. Init stores the settings and resets the list to the prompt. DropDown starts
 * a BackgroundWorker that asks SyncController for the account's cloud folders. The completion
 * handler then fills the list and reopens it, or clears it and shows the error. Selection handling
 * keeps the prompt on top while nothing real is chosen and raises Changed for each new choice.
 * m_init and m_loading decide whether opening the list reuses the items, waits for a load, or
 * starts one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using TorbeRo.Box.Engine;

namespace TorbeRo.Box.TrayApp.Controls
{
    [System.Reflection.Obfuscation(Exclude = false, Feature = "-rename")] 
    public partial class SelectCloudFolder : UserControl
    {
        /// <summary>
        /// Exposed through ErrorMessage; IsValid resets it to empty on each check.
        /// </summary>
        private string m_errorMessage;
        private SolleToAccountSettings m_accountSettings;
        private bool m_allowCreateNew = false;
        private readonly object m_comboLock = new object();
        /// <summary>
        /// Text of the last selected item; an equal selection raises no Changed, and each new load
        /// resets it.
        /// </summary>
        private string m_prevSelectedItem = null;
        private bool m_init = false; //selection list is populated

        private bool m_loading = false; //request to Item Directory service is sent
        private SolleToAccountSettings m_loadingAccountSettings; //account whose folders are being loaded

        private string m_specifyItemString;
        private string m_createItemString;

        public event EventHandler Changed;

        public bool AllowCreateNew
        {
            get { return m_allowCreateNew; }
            set
            {                
                m_allowCreateNew = value;                
            }
        }

        public string ErrorMessage
        {
            get { return m_errorMessage; }
        }


        /// <summary>
        /// Valid when the whole control is enabled and SyncName gives a real folder name.
        /// </summary>
        public bool IsValid
        {
            get
            {
                m_errorMessage = string.Empty;

                if (!this.Enabled)
                    return false;

                if (string.IsNullOrEmpty(SyncName))
                    return false;

                return true;
            }
        }


        /// <summary>
        /// Maps the prompt, the create entry and the retrieving message to empty, so none of them
        /// passes as a folder name.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string SyncName
        {
            get
            {
                lock (m_comboLock)
                {
                    if (comboBox.Text.Equals(m_specifyItemString))
                        return string.Empty;
                    if (comboBox.Text.Equals(m_createItemString))
                        return string.Empty;
                    if (comboBox.Text.Equals(Properties.Resources.strRetrievingData))
                        return string.Empty;

                    return comboBox.Text;
                }
            }
            set
            {
                // An unloaded list holds only the prompt, and a real name replaces it so the
                // DropDownList can select it. Example: items [prompt] with value "Work" becomes
                // items [Work], text Work.
                lock (m_comboLock)
                {

                    //in non-UI mode
                    if (value != m_specifyItemString && comboBox.Items.Count < 2)
                    {
                        //without timer lock we are clearing items when loading in other thread
                        comboBox.Items.Clear();
                        comboBox.Items.Add(value);
                    }

                    // A loaded list keeps its entries: a value it does not hold, such as the
                    // prompt, is put first, as selection handling does.
                    if (!comboBox.Items.Contains(value))
                        comboBox.Items.Insert(0, value);
                    comboBox.Text = value;
                }
            }
        }

        [Localizable(true)]
        public string SpecifyItemString
        {
            get { return m_specifyItemString; }
            set
            {
                // Empty values are ignored, keeping the resource default set in the constructor.
                if (string.IsNullOrEmpty(value))
                    return;

                m_specifyItemString = value;
            }
        }

        [Localizable(true)]
        public string CreateItemString
        {
            get { return m_createItemString; }
            set
            {
                if (string.IsNullOrEmpty(value))
                    return;

                m_createItemString = value;
            }
        }

        
        /// <summary>
        /// Shows the prompt again, so SyncName reads empty.
        /// </summary>
        public virtual void ClearItem()
        {
            SyncName = m_specifyItemString;
        }

        public SelectCloudFolder()
        {
            InitializeComponent();
            m_specifyItemString = Properties.Resources.strSelectSync;
            m_createItemString = Properties.Resources.strCreateNewSync;
            // Skipped at design time; at run time this creates the single prompt entry the
            // selection handling indexes.
            if (System.ComponentModel.LicenseManager.CurrentContext.UsageMode != LicenseUsageMode.Designtime)
                ClearItems();
        }


        /// <summary>
        /// Only drops loaded folders; the enabled state is left as it is.
        /// </summary>
        public void OnConnectionChanged()
        {

            ClearItems();            
        }

        /// <summary>
        /// No saved folder name is shown, so the list restarts at the prompt. Removing the handler
        /// before re-adding it keeps one TextChanged subscription however often Init runs.
        /// </summary>
        public void Init(SolleToAccountSettings accountSettings)
        {
            comboBox.TextChanged -= new EventHandler(comboBox_TextChanged);
            m_accountSettings = accountSettings;
            OnConnectionChanged();

            //bind after really to avoid taking "spectify a bucket" as changed
            comboBox.TextChanged += new EventHandler(comboBox_TextChanged);

        }

        
       
        /// <summary>
        /// Leaves a single prompt entry, and clearing m_init makes the next drop-down reload.
        /// </summary>
        private void ClearItems()
        {
            lock (m_comboLock)
            {
                comboBox.Items.Clear();
                comboBox.Items.Add(m_specifyItemString);
            }
            m_init = false;
        }


        private void OnChanged()
        {
            if (Changed != null)
                Changed(this, EventArgs.Empty);
        }


        /// <summary>
        /// Nested calls caused by setting Text re-enter the lock on the same thread without
        /// blocking.
        /// </summary>
        private void comboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            lock (m_comboLock)
            {

                // Moves inside the open list are skipped, as are changes while the loader replaces
                // items.
                if (comboBox.DroppedDown)
                    return;

                if (m_loading)
                    return;



                // Nothing selected: restore the prompt at the top and show it, without raising
                // Changed.
                if (comboBox.SelectedItem == null)
                {
                    if (comboBox.Items[0].ToString() != m_specifyItemString)
                        comboBox.Items.Insert(0, m_specifyItemString);
                    comboBox.Text = m_specifyItemString;
                    return;
                }

                if (m_prevSelectedItem == comboBox.SelectedItem.ToString())
                    return;

                // The create entry exists only if AllowCreateNew was true when the list loaded.
                if (m_allowCreateNew && m_accountSettings != null && comboBox.SelectedItem.ToString() == m_createItemString)
                {
                    IAccountEditor dlg = GetCreateNewDialog(m_accountSettings);
                    if (dlg != null && dlg.ShowDialog(this.FindForm()) == DialogResult.OK)
                    {
                        // Authorized: select the entry whose text equals AccountId exactly,
                        // searching from 1, past the create entry at 0.
                        if (dlg.IsAuthorized)
                        {
                            //override text selection							
                            for (int i = 1; i < comboBox.Items.Count; i++)
                                if (string.CompareOrdinal(comboBox.Items[i].ToString(), dlg.AccountId) == 0)
                                {
                                    comboBox.SelectedIndex = i;
                                    break;
                                }
                        }
                        else
                        {
                            // Not authorized: the id is appended as a new entry and selected.
                            string value = dlg.AccountId;
                            comboBox.Items.Add(value);
                            comboBox.SelectedItem = value;
                        }
                    }
                    else
                    {
                        // Cancelled or no dialog: return to the prompt when the previous choice
                        // was empty, a special entry or no longer listed; otherwise restore it.
                        if(string.IsNullOrEmpty(m_prevSelectedItem) 
                            || m_prevSelectedItem == m_createItemString
                            || m_prevSelectedItem == Properties.Resources.strRetrievingData
                            || m_prevSelectedItem == m_specifyItemString
                            || !comboBox.Items.Contains(m_prevSelectedItem))
                        {
                            if (comboBox.Items[0].ToString() != m_specifyItemString)
                                comboBox.Items.Insert(0, m_specifyItemString);
                            comboBox.Text = m_specifyItemString;
                        }
                        else
                            comboBox.Text = m_prevSelectedItem;

                    }

                    // Record the entry and return early, so choosing the create entry raises no
                    // Changed.
                    m_prevSelectedItem = comboBox.SelectedItem.ToString();

                    return;
                }
                //update anyways with text specified
                m_prevSelectedItem = comboBox.SelectedItem.ToString();
            }//end lock
            // Raised after the lock is released, once per new real selection.
            OnChanged();
        }

        private static IAccountEditor GetCreateNewDialog(SolleToAccountSettings connection)
        {
            return null;
        }

        /// <summary>
        /// The first open swaps the prompt for the retrieving message and starts a load; later
        /// opens only hide the prompt.
        /// </summary>
        private void comboBox_DropDown(object sender, EventArgs e)
        {
            lock (m_comboLock)
            {
                if (m_init || m_loading)
                {
                    if (comboBox.Items.Count > 0 && comboBox.Items[0].ToString() == m_specifyItemString)
                        comboBox.Items.RemoveAt(0);
                    return;
                }

                // Set under the lock before the worker starts, so repeat drop-downs do not start a
                // second load.
                m_loading = true;
                m_loadingAccountSettings = m_accountSettings;
                m_prevSelectedItem = string.Empty;

                if (comboBox.Items.Count > 0)
                    comboBox.Items[0] = Properties.Resources.strRetrievingData;
                else
                    comboBox.Items.Add(Properties.Resources.strRetrievingData);
            }

            // DoWork runs on a pool thread; RunWorkerCompleted comes back on the UI thread that
            // called RunWorkerAsync.
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
            worker.RunWorkerAsync();
        }

        private void comboBox_DropDownClosed(object sender, EventArgs e)
        {          
        }

        /// <summary>
        /// Runs off the UI thread; a failure is logged and returned as the result so the completion
        /// handler can branch on its type.
        /// </summary>
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            ImageHelpers.Initialize();
            try
            {
                e.Result = SyncManager.ListBucketFolders(m_loadingAccountSettings).ToArray();

            }
            catch (Exception ex)
            {
                Log.Error("Error of listing an existing syncronizations", ex);
                e.Result = ex;
            }
        }

        /// <summary>
        /// Any result that is not an exception is cast to string[] below.
        /// </summary>
        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Result is Exception)
            {
                // Resets to the prompt and clears m_init so the next drop-down retries; the error
                // is shown only while the control is on a visible form.
                ClearItems();
                // Cleared before the returns below, so a hidden control loads again too.
                m_loading = false;
                if (this.FindForm() == null)
                    return;
                if (!this.Visible)
                    return;
                //hint to check account
                MessageBox.Show(this, ((Exception)e.Result).Message, ProductSettings.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);                
            }
            else if (m_loadingAccountSettings != m_accountSettings)
            {
                // Init switched the account during the load: its folders are dropped and the next
                // drop-down loads the new account's.
                ClearItems();
            }
            else
            {
                lock (m_comboLock)
                {
                    // Rebuilds the list with the create entry first when allowed, then the
                    // folders, e.g. [create, Photos, Work]. Reopening the list shows them in place
                    // of the retrieving message.
                    m_init = true;
                    comboBox.Items.Clear();
                    if(m_allowCreateNew)
                        comboBox.Items.Add(m_createItemString);

                    comboBox.Items.AddRange((string[])e.Result);
                    comboBox.DroppedDown = true;
                }
            }
            // Allows selection handling and the next drop-down again.
            m_loading = false;
        }        

        private void comboBox_TextChanged(object sender, EventArgs e)
        {
        }

        private void comboBox_EnabledChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Wired to the control's Enter event, so focus entering the user control moves straight to
        /// the combo box.
        /// </summary>
        private void SelectCloudFolder_Enter(object sender, EventArgs e)
        {
            comboBox.Select();
        }            

        
    }
}
