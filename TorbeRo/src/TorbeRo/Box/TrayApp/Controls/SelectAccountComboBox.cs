using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Reflection;
using TorbeRo.Base;
using TorbeRo.Box.TrayApp.Dialogs;
using TorbeRo.Box.TrayApp.Utils;
using TorbeRo.Box.Engine;

namespace TorbeRo.Box.TrayApp.Controls
{
	/// <summary>
	/// Select storage account combobox
	/// </summary>
	[Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
	public class SelectAccountComboBox: ComboBoxBase
	{
		#region Inner variables
		CloudType m_accountType;
		int m_prevSelectedIndex = 0;
		AccountComboBoxItem m_selectStringItem;
		AccountComboBoxItem m_createNewStringItem;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Item prompting to select an account
		/// </summary>
		protected AccountComboBoxItem SelectStringItem
		{
			get
			{
				if (m_selectStringItem == null)
					m_selectStringItem = new AccountComboBoxItem(SelectString);

				return m_selectStringItem;
			}
		}
		/// <summary>
		/// Allows to create new account
		/// </summary>
		protected AccountComboBoxItem CreateNewStringItem
		{
			get
			{
				if (m_createNewStringItem == null)
					m_createNewStringItem = new AccountComboBoxItem(CreateNewString);
	  
				return m_createNewStringItem;
			}
		}

		#endregion

		#region Bindable accessors
		/// <summary>
		/// Type of cloud accounts allowed to select
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Browsable(false)]
		public CloudType AccountType
		{
			set
			{
				m_accountType = value;
			}
		}
		/// <summary>
		/// String used as value to select account
		/// </summary>
		[Localizable(true)]
		public string SelectString { get; set; }
		/// <summary>
		/// String used to select new account
		/// </summary>
		[Localizable(true)]
		public string CreateNewString { get; set; }
		/// <summary>
		/// Selected account
		/// </summary>
		[Browsable(false),
		 DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public SolleToAccountSettings SelectedConnection
		{
			get
			{
				return DesignModeDetector.IsInDesignMode(this) ?
					null :
					((AccountComboBoxItem)SelectedItem).AccountSettings;
			}

			set
			{
				//just to prevent wrong selection
				if (value == null)
					return;

				foreach (AccountComboBoxItem item in Items)
				{
					if (value.Settings.ID == item.AccountID) 
						this.SelectedItem = item;
				}
			}
		}

		/// <summary>
		/// Shows the select item instead of the create account item
		/// </summary>
		[DefaultValue(false)]
		public bool AllowAllAccounts { get; set; }

		/// <summary>
		/// Account is selected or not
		/// </summary>
		public bool AccountIsSelected
		{
			get
			{
				if (SelectedItem == null)
					return false;
				if (SelectedItem == SelectStringItem)
					return false;
				if (SelectedItem == CreateNewStringItem)
					return false;

				return true;
			}
		}
		#endregion
		/// <summary>
		/// Default constructor
		/// </summary>
		public SelectAccountComboBox()
		{
			InitializeComponent();    
		}

		/// <summary>
		/// Fills with available vallues
		/// </summary>
		public void Init()
		{
			BeginUpdate();

			SetImageList(CloudStorageHelper.ImageList16);

			ClearItems();

			if (AllowAllAccounts)
				AddItem(SelectStringItem, -1);
			else
				AddItem(CreateNewStringItem, -1);
			
			int accountsCount = 0;

			foreach (SolleToAccountSettings accSettings in ProductSettings.RegisteredAccounts.CBSettingsCollection)
			{
				if (accSettings.Settings.CloudType == m_accountType 
					|| m_accountType == CloudType.Any)
				{
					AddItem(new AccountComboBoxItem(accSettings),
						CloudStorageHelper.ImageList16.Images.IndexOfKey(accSettings.Settings.CloudType.ToString()));
					accountsCount ++;
				}
			}

			if (Items.Count == 2)
				SelectedIndex = 1;

			SelectedIndex = (accountsCount > 0) ? 1 : 0;

			EndUpdate();
		}
		#region Events
		/// <summary>
		/// Removes the select item while the list is open
		/// </summary>
		/// <param name="e"></param>
		protected override void OnDropDown(EventArgs e)
		{
			if ((this.Items.Count > 0) && (this.Items[0] == SelectStringItem))
				RemoveItemAt(0);

			base.OnDropDown(e);
		}
		/// <summary>
		/// Restores the select item if nothing was chosen
		/// </summary>
		/// <param name="e"></param>
		protected override void OnDropDownClosed(EventArgs e)
		{
			if (SelectedIndex < 0)
			{
				BeginUpdate();
				if (Items[0] != SelectStringItem)
					InsertItem(0, SelectStringItem, -1);

				SelectedIndex = 0;

				EndUpdate();
			}
			else
			{
				OnSelectedIndexChanged(EventArgs.Empty);
			}

			base.OnDropDownClosed(e);
		}

		/// <summary>
		/// Shows "create new account" dialog if creating is needed
		/// </summary>
		/// <param name="e"></param>
		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			//do not raise event while the list is open
			if (DroppedDown)
				return;

			if (SelectedItem == CreateNewStringItem)
			{
				var dlg = new AddStorageAccount();
				if (dlg.ShowDialog(this.FindForm()) == DialogResult.OK)
				{
					SolleToAccountSettings accountSettings = dlg.AccountSettings;
		
					var item = new AccountComboBoxItem(accountSettings);
					BeginUpdate();

					AddItem(item,
						CloudStorageHelper.ImageList16.Images.IndexOfKey(accountSettings.Settings.CloudType.ToString()));

					SelectedIndex = Items.Count - 1;

					EndUpdate();
				}
				else
				{
					BeginUpdate();

					if (Items[0] != SelectStringItem)
						InsertItem(0, SelectStringItem, -1);

					SelectedIndex = 0;

					EndUpdate();
				}
				dlg.Dispose();

				m_prevSelectedIndex = SelectedIndex;

				base.OnSelectedIndexChanged(e);
				return;
			}

			if (m_prevSelectedIndex == SelectedIndex)
				return;

			m_prevSelectedIndex = SelectedIndex;
			
			base.OnSelectedIndexChanged(e);
		}


		#endregion
		#region IDisposable
		/// <summary>
		/// Releases used resources
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#endregion
		#region InitializeComponent
		private void InitializeComponent()
		{

			this.SuspendLayout();
			// 
			// SelectAccountComboBox
			// 
			this.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ResumeLayout(false);

		}
		#endregion //InitializeComponent
	}
}
