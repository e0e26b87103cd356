/*
 * Supplies what every options page shares: a header strip (picture, description, separator line)
 * docked above a fill panel that subclasses populate, plus change tracking and the validation
 * hooks of IOptionsPage. Subclasses call OnChanged from their control handlers, which sets
 * IsChanged to true; Init, Apply and Cancel set it back to false. While m_skipOnChanged is set,
 * edits that code makes during loading are not counted. When a host finds IsValid false, it can
 * call SetFocusToInvalidControl, which uses the m_errorMessage and m_invalidControl left by the
 * subclass's IsValid getter.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;

namespace TorbeRo.Box.TrayApp.Controls.Options
{
	/// <summary>
	/// Base of every options page: the IOptionsPage contract, the Changed event and the header
	/// (picture, description, line) above the page's own panel.
	/// </summary>
	[Obfuscation]
	public class BaseOptions : UserControl, IOptionsPage
	{
		protected bool m_isValid = true;
		protected bool m_skipOnChanged;
		protected bool m_isRestartService;
		protected string m_errorMessage;
		protected Control m_invalidControl;

		public event EventHandler Changed;

		public BaseOptions()
		{
			InitializeComponent();
		}

		protected virtual void OnChanged()
		{
			// Returns before IsChanged is touched, so a page filling its controls from saved
			// values stays unchanged and raises no Changed.
			if (m_skipOnChanged) return;
			IsChanged = true;
			if (Changed != null)
				Changed(this, EventArgs.Empty);
		}

		/// <summary>
		/// Sets the page up with the saved values: what is loaded here is no change, only a later edit is.
		/// </summary>
		public virtual void Init()
		{
			IsInit = true;
			IsChanged = false;
		}

		public virtual bool Apply()
		{
			IsChanged = false;
			return true;
		}

		public virtual void Cancel()
		{
			IsChanged = false;
		}

		public virtual bool IsValid
		{
			get { return true; }
		}

		public string ErrorMessage
		{
			get { return m_errorMessage; }
		}

		/// <summary>
		/// Shows the error in a message box titled with the owning form's caption, or an empty
		/// title if the control is on no form yet, then moves focus there; each step is skipped
		/// when its field is null or empty.
		/// </summary>
		public virtual void SetFocusToInvalidControl()
		{
			if (!string.IsNullOrEmpty(m_errorMessage))
			{
				Form owner = FindForm();
				MessageBox.Show(owner, m_errorMessage, owner != null ? owner.Text : string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			if (m_invalidControl != null)
				m_invalidControl.Focus();
		}

		public bool IsTopPanelVisible
		{
			get { return topPanel.Visible; }
			set { topPanel.Visible = value; }
		}

		public TabPage TabPage { get; set; }
		public bool IsChanged { get; protected set; }
		public bool IsInit { get; protected set; }
		public virtual bool IsSaveInBackground { get { return false; } }
		public bool IsRestartService { get { return m_isRestartService; } }

		public virtual void InitDoWork(object sender, DoWorkEventArgs e)
		{
		}

		public virtual void InitCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
		}

		#region Component Designer generated code

		protected Panel topPanel;
		protected PictureBox pictureBox;
		protected Label lblDescription;
		protected Label line;
		protected Panel panel;

		private void InitializeComponent()
		{
			this.topPanel = new Panel();
			this.pictureBox = new PictureBox();
			this.lblDescription = new Label();
			this.line = new Label();
			this.panel = new Panel();
			((ISupportInitialize)(this.pictureBox)).BeginInit();
			this.topPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// topPanel
			// 
			this.topPanel.Controls.Add(this.lblDescription);
			this.topPanel.Controls.Add(this.pictureBox);
			this.topPanel.Controls.Add(this.line);
			this.topPanel.Dock = DockStyle.Top;
			this.topPanel.Height = 56;
			this.topPanel.Name = "topPanel";
			// 
			// pictureBox
			// 
			this.pictureBox.Location = new System.Drawing.Point(12, 12);
			this.pictureBox.Size = new System.Drawing.Size(32, 32);
			this.pictureBox.SizeMode = PictureBoxSizeMode.CenterImage;
			this.pictureBox.Name = "pictureBox";
			this.pictureBox.TabStop = false;
			// 
			// lblDescription
			// 
			this.lblDescription.Location = new System.Drawing.Point(56, 12);
			this.lblDescription.Size = new System.Drawing.Size(380, 34);
			this.lblDescription.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.lblDescription.Name = "lblDescription";
			// 
			// line
			// 
			this.line.BorderStyle = BorderStyle.Fixed3D;
			this.line.Dock = DockStyle.Bottom;
			this.line.Height = 2;
			this.line.Name = "line";
			// 
			// panel
			// 
			this.panel.Dock = DockStyle.Fill;
			this.panel.Name = "panel";
			// 
			// BaseOptions
			// 
			this.Controls.Add(this.panel);
			this.Controls.Add(this.topPanel);
			this.Name = "BaseOptions";
			this.Size = new System.Drawing.Size(450, 400);
			((ISupportInitialize)(this.pictureBox)).EndInit();
			this.topPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
