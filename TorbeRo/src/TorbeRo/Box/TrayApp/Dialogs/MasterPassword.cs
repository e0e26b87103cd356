/*
 * Asks for a master password and checks it by trying to decrypt the given hash with it; the dialog
 * closes with OK only when PasswordCipher.Decrypt does not throw.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using TorbeRo.Base;
using TorbeRo.Box.Engine;
using TorbeRo.Box.TrayApp.Properties;

namespace TorbeRo.Box.TrayApp.Dialogs
{
	using Resources = TorbeRo.Box.TrayApp.Properties.Resources;

	[Obfuscation(Exclude = false, ApplyToMembers = true, StripAfterObfuscation = true)]
	public class MasterPassword : BaseDialog
	{
		private System.ComponentModel.IContainer components;
		private TextBox txtMasterPassword;
		private Label lblDescription;
		private PictureBox pictureBox;
		public string Password
		{
			get { return txtMasterPassword.Text; }
		}
		/// <summary>
		/// Holds the hash passed to the constructor; after a successful check it holds the
		/// decrypted result instead.
		/// </summary>
		private string m_hashCode;
		public string HashCode
		{
			get { return m_hashCode;}
			set { m_hashCode = value;}
		}
		public MasterPassword(string hashCode)
		{
			InitializeComponent();
			m_hashCode = hashCode;
		}

		/// <summary>
		/// Any exception from Decrypt counts as a wrong password: a message is shown and
		/// DialogResult None keeps the dialog open for another try. Password always returns the
		/// typed text.
		/// </summary>
		private void btnOK_Click(object sender, EventArgs e)
		{
			var success = false;
			try
			{
				m_hashCode = PasswordCipher.Decrypt(HashCode, txtMasterPassword.Text);
				success = true;
			}
			catch (Exception)
			{ 
			}
			if (!success)
			{
				MessageBox.Show(this, Resources.strPasswordIsIncorrect, TorbeRo.Box.Engine.ProductSettings.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				DialogResult = DialogResult.None;
			}
			else
			{
				DialogResult = DialogResult.OK;
			}

		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{ 
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MasterPassword));
			txtMasterPassword = new TextBox();
			lblDescription = new Label();
			pictureBox = new PictureBox();
			ButtonsPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(pictureBox)).BeginInit();
			SuspendLayout();
			// 
			// btnCancel
			// 
			resources.ApplyResources(btnCancel, "btnCancel");
			// 
			// btnOK
			// 
			resources.ApplyResources(btnOK, "btnOK");
			btnOK.Click += new EventHandler(btnOK_Click);
			// Mono closes a modal form as soon as DialogResult is set, before the Click handler could refuse: OK is set by the handler.
			btnOK.DialogResult = DialogResult.None;
			// 
			// bottomLine
			// 
			resources.ApplyResources(bottomLine, "bottomLine");
			// 
			// ButtonsPanel
			// 
			resources.ApplyResources(ButtonsPanel, "ButtonsPanel");
			// 
			// txtMasterPassword
			// 
			resources.ApplyResources(txtMasterPassword, "txtMasterPassword");
			txtMasterPassword.Name = "txtMasterPassword";
			// 
			// lblDescription
			// 
			resources.ApplyResources(lblDescription, "lblDescription");
			lblDescription.Name = "lblDescription";
			// 
			// pictureBox
			// 
			pictureBox.Image = Resources.shield;
			resources.ApplyResources(pictureBox, "pictureBox");
			pictureBox.Name = "pictureBox";
			pictureBox.TabStop = false;
			// 
			// MasterPassword
			// 
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(txtMasterPassword);
			Controls.Add(pictureBox);
			Controls.Add(lblDescription);
			Name = "MasterPassword";
			ShowInTaskbar = true;
			Controls.SetChildIndex(ButtonsPanel, 0);
			Controls.SetChildIndex(lblDescription, 0);
			Controls.SetChildIndex(pictureBox, 0);
			Controls.SetChildIndex(txtMasterPassword, 0);
			ButtonsPanel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(pictureBox)).EndInit();
			ResumeLayout(false);
			PerformLayout();
		}
		#endregion
	}
}
