/*
 * Runs the licensing dialog, where the user starts or continues a trial, activates with an email
 * and key, opens offline activation, buys, changes proxy settings or reports an issue. The
 * constructor fills the fields from the saved license settings and sets up the trial button from
 * the current license state. Trial and activation requests run on a background task. Their
 * continuations run on the UI thread, where they restore the button, show the outcome, and either
 * close the form or unlock it. While m_isLocked is set, blockControl covers the form, keystrokes
 * are swallowed and closing is cancelled. The dialog closes with Yes for a trial and with OK for
 * an online or offline activation.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using TorbeRo.Box.Engine;
using TorbeRo.Box.TrayApp.Properties;
using TorbeRo.Shared.Dialogs;

namespace TorbeRo.Box.TrayApp.Dialogs
{
	using Resources = TorbeRo.Box.TrayApp.Properties.Resources;

	[System.Reflection.Obfuscation]
	public partial class UnregisteredForm : BaseBannerDialog
	{
		/// <summary>
		/// True while a trial or activation request is pending. The success paths clear it directly
		/// before Close so that FormClosing does not cancel the close.
		/// </summary>
		private bool m_isLocked;
		private Exception m_exception;

		/// <summary>
		/// Set by the caller before showing the form; UnregisteredForm_Load displays its message.
		/// </summary>
		public Exception Exception
		{
			get { return m_exception; }
			set { m_exception = value; }
		}

		public UnregisteredForm()
		{
			InitializeComponent();

			// Only the form's direct children get this handler.
			foreach (Control control in Controls)
			{
				control.PreviewKeyDown += previewKeyDown;
			}

			// Raised above its siblings so that, once LockControls makes it visible, it covers
			// them and takes their clicks under a wait cursor.
			blockControl.BringToFront();

			if (!String.IsNullOrEmpty(LicenseSettings.Instance.UserEmail))
			{
				txtUserEmail.Text = LicenseSettings.Instance.UserEmail;
			}
			if (!String.IsNullOrEmpty(LicenseSettings.Instance.ActivateKey))
			{
				txtLicenseKey.Text = LicenseSettings.Instance.ActivateKey;
			}

			btnTrial.Text = Resources.strStartTrial;

			// For example, an active trial with 5 days left shows strContinueTrialDaysLeft
			// formatted with 5 and stays enabled. Error shows a message box, then falls through to
			// the TrialExpired handling, which disables the trial button and shows the expired
			// label and the report link.
			switch (LicenseChecker<LicenseInfo>.GetLicenseStatus())
			{
				case LicenseState.ActiveTrial:
					btnTrial.Text = string.Format(Resources.strContinueTrialDaysLeft,
						LicenseChecker<LicenseInfo>.TrialDaysLeft());

					Log.Info("License OK");
					break;

				case LicenseState.ErrorExpired:
					Log.Error("License check failed");
					btnTrial.Enabled = false;
					break;

				case LicenseState.TrialExpired:
					Log.Error("License expired");
					btnTrial.Text = string.Format(Resources.strContinueTrialDaysLeft, 0);
					btnTrial.Enabled = false;
					lblTrialHasExpired.Visible = true;
					lnkReportIssue.Visible = true;
					break;

				case LicenseState.Error:
					Log.InfoFormat("An error occurred on getting license. Please, contact us at {0}", ProductSettings.SupportEmail);
					MessageBox.Show(string.Format(Resources.strErrorOccurredOnGettingLicense, ProductSettings.SupportEmail));
					goto case LicenseState.TrialExpired;
			}

			// TextChanged only fires when the constructor assigns non-empty saved values, so this
			// call also sets Activate's initial state when the fields stay blank.
			IsValid(null, EventArgs.Empty);
		}

		private void previewKeyDown(object sender, PreviewKeyDownEventArgs e)
		{
			if (m_isLocked)
			{
				// Treating every key as an input key keeps keys such as Tab from moving focus, so
				// they reach the key overrides below, which discard them.
				e.IsInputKey = true;
			}
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (m_isLocked)
			{
				// KeyPreview is on, so the form sees keys before the focused control, and
				// suppressing them here blocks typing while a request runs.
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

		private void LockControls(Boolean isLock)
		{
			blockControl.Visible = isLock;
			m_isLocked = isLock;

			// Removing tab stops keeps focus from moving onto controls that sit under
			// blockControl.
			txtUserEmail.TabStop = !m_isLocked;
			txtLicenseKey.TabStop = !m_isLocked;
			btnActivate.TabStop = !m_isLocked;
			lnkReportIssue.TabStop = !m_isLocked;
			lnkProxySetting.TabStop = !m_isLocked;
			btnTrial.TabStop = !m_isLocked;
			btnBuy.TabStop = !m_isLocked;
			btnOK.TabStop = !m_isLocked;
			btnCancel.TabStop = !m_isLocked;
		}

		void IsValid(Object sender, EventArgs e)
		{
            // For example, an email of spaces or a blank key leaves Activate disabled, and so does
            // an email that fails ValidateEmailAddress.
            btnActivate.Enabled =
                txtUserEmail.Text.Trim().Length > 0 
                && LicenseChecker<LicenseInfo>.ValidateEmailAddress(txtUserEmail.Text.Trim())
                && txtLicenseKey.Text.Trim().Length > 0;
		}

		void UnregisteredForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			e.Cancel = m_isLocked;
		}

        void UnregisteredForm_Load(object sender, EventArgs e)
		{
			// Brings the dialog to the foreground before any error box opens over it.
			Activate();
			if (m_exception != null)
			{
				MessageBox.Show(this, m_exception.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void lnkReportIssue_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			Diagnostic dialog = new Diagnostic();
			dialog.ShowDialog(this);
		}
        // ReSharper disable InconsistentNaming
        private void lnkProxySetting_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        // ReSharper restore InconsistentNaming
		{
			ProxySettingsDialog proxySettingsDialog = new ProxySettingsDialog();
			proxySettingsDialog.ShowDialog(this);
		}

		private void btnTrial_Click(object sender, EventArgs e)
		{
			// Ordinal comparison, so a change in letter case alone is also saved.
			if (String.CompareOrdinal(LicenseSettings.Instance.UserEmail, txtUserEmail.Text.Trim()) != 0)
			{
				LicenseSettings.Instance.UserEmail = txtUserEmail.Text.Trim();
				LicenseSettings.Instance.Save();
			}

			// An already running trial needs no server request, so the dialog closes with Yes at
			// once.
			if (LicenseChecker<LicenseInfo>.GetLicenseStatus() == LicenseState.ActiveTrial)
			{
                DialogResult = DialogResult.Yes;
                Close();
				return;
			}

			if ( !LicenseChecker<LicenseInfo>.InitializeEnvironmentVars() )
			{
				Log.Warn("An error occurred on getting environment details.");
				MessageBox.Show(this, string.Format(Resources.strErrorOnGettingEnvironmentDetails, ProductSettings.SupportEmail),
								 Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			if (String.IsNullOrEmpty(txtUserEmail.Text.Trim()) || !LicenseChecker<LicenseInfo>.ValidateEmailAddress(txtUserEmail.Text.Trim()))
			{
				MessageBox.Show(this, Resources.strEnterValidEmailAddress, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				txtUserEmail.Focus();
				txtUserEmail.SelectAll();
				return;
			}

			btnTrial.Image = Resources.process4;
			btnTrial.Text = Resources.strRequestingTrial;

			LockControls(true);

			// Clears any result so the form stays open until a continuation sets one.
			DialogResult = DialogResult.None;

			TaskScheduler uiScheduler = TaskScheduler.FromCurrentSynchronizationContext();

			// The request runs off the UI thread and returns its success flag with the server
			// message as a tuple.
			var trialTask = Task.Factory.StartNew(() =>
			{
				string msg;
				bool result = LicenseChecker<LicenseInfo>.GetTrialLicense(txtUserEmail.Text.Trim(), string.Empty, out msg);

				return new Tuple<bool,string>( result,  msg );
			});

			// Only one of the two continuations runs. The NotOnFaulted one handles a completed
			// request, granted or refused, and the OnlyOnFaulted one handles an exception. Both
			// use uiScheduler so they can touch controls.
			trialTask.ContinueWith(t =>
			{
			    btnTrial.Image = null;
			    btnTrial.Text = Resources.strStartTrial;

				if (t.Result.Item1)
				{
					// blockControl is not hidden because the form closes at once.
					m_isLocked = false;
					DialogResult = DialogResult.Yes;
					Close();
					return;
				}

				MessageBox.Show(this, t.Result.Item2, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				LockControls(false);
			}, CancellationToken.None, TaskContinuationOptions.NotOnFaulted, uiScheduler);

			trialTask.ContinueWith(t =>
			{
				btnTrial.Image = null;
				btnTrial.Text = Resources.strStartTrial;

			    var msg = "Failed to activate trial";
				if (t.Exception != null)
				{
					// The fault arrives wrapped, so the inner exception's message is preferred. It
					// is only logged; the user sees the support message.
					msg = t.Exception.InnerException == null ? t.Exception.Message : t.Exception.InnerException.Message;
				}

				Log.InfoFormat("Error on getting trial license: {0}", msg);
				
				MessageBox.Show(this, String.Format(Resources.strTrialRequestFailed, ProductSettings.SupportEmail), 
					Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				LockControls(false);
			}, CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, uiScheduler);
		}

		// ReSharper disable InconsistentNaming
        private void activate_Click(object sender, EventArgs e)
        // ReSharper restore InconsistentNaming
		{
			if ( !LicenseChecker<LicenseInfo>.InitializeEnvironmentVars() )
			{
				MessageBox.Show(this, string.Format(Resources.strErrorOnGettingEnvironmentDetails, ProductSettings.SupportEmail),
								 Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			// A click while a request is pending does nothing.
			if ( m_isLocked )
				return;

			LicenseSettings.Instance.UserEmail = txtUserEmail.Text.Trim();
			LicenseSettings.Instance.ActivateKey = txtLicenseKey.Text.Trim();

			LockControls(true);

			btnActivate.Image = Resources.process4;
			btnActivate.Text = Resources.strActivating;

			TaskScheduler uiScheduler = TaskScheduler.FromCurrentSynchronizationContext();

			var activateTask = Task.Factory.StartNew(() =>
			{
				string msg;
				bool result = LicenseChecker<LicenseInfo>.Activate(txtUserEmail.Text.Trim(), txtLicenseKey.Text.Trim(), out msg);

				return new Tuple<bool,string>( result, msg );
			});

			// On success, the server message is shown as information and the form closes with OK.
			// On refusal, the message is shown as an error and the controls are unlocked for
			// another try.
			activateTask.ContinueWith(t =>
			{
			    btnActivate.Image = null;
			    btnActivate.Text = Resources.strActivate;

				if (t.Result.Item1)
				{
					Log.Info("License activated");
					MessageBox.Show(this, t.Result.Item2, Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
					m_isLocked = false;
					DialogResult = DialogResult.OK;
					Close();
				}
				else
				{
					Log.InfoFormat("Failed to activate license: {0}", t.Result.Item2);
					
					MessageBox.Show(this, t.Result.Item2, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
					LockControls(false);
				}
			}, CancellationToken.None, TaskContinuationOptions.NotOnFaulted, uiScheduler);

			activateTask.ContinueWith(t =>
			{
				btnActivate.Image = null;
				btnActivate.Text = Resources.strActivate;

			    var msg = "Failed to activate license";
				if (t.Exception != null)
				{
					msg = t.Exception.InnerException == null ? t.Exception.Message : t.Exception.InnerException.Message;
				}

				// Unlike the trial path, this shows the exception text itself to the user.
				MessageBox.Show(this, msg, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				LockControls(false);
			}, CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, uiScheduler);
		}

		// ReSharper disable InconsistentNaming
		private void buy_Click(object sender, EventArgs e)
		// ReSharper restore InconsistentNaming
		{
			// Opens the buy page without locking the dialog or changing its result.
			ImageHelpers.OpenPathAsync(ProductSettings.BuyPage);
		}

		// ReSharper disable InconsistentNaming
		private void blockControl_Click(object sender, EventArgs e)
		// ReSharper restore InconsistentNaming
		{

		}

		// ReSharper disable InconsistentNaming
		private void lnkOfflineActivation_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		// ReSharper restore InconsistentNaming
		{
			// These static properties are set before the instance is created, and they carry the
			// logger, activation and settings into the offline dialog.
			OfflineActivation.Logger = Log.GetLogger();
			OfflineActivation.LicenseActivation = LicenseChecker<LicenseInfo>.GetLicenseActivation();
			OfflineActivation.LicenseSettings = LicenseSettings.Instance;

			OfflineActivation dialog = new OfflineActivation
				{
					BaseName = "TorbeRo.Box.TrayApp.Shared.Dialogs.OfflineActivationResources"
				};

			// Only non-blank values are passed, so the offline dialog keeps its own defaults for
			// empty fields.
			if (!string.IsNullOrEmpty(txtUserEmail.Text.Trim()))
			{
				dialog.Email = txtUserEmail.Text.Trim();
			}
			if (!string.IsNullOrEmpty(txtLicenseKey.Text.Trim()))
			{
				dialog.LicenseKey = txtLicenseKey.Text.Trim();
			}

			dialog.Icon = Resources.BrileDor;
			DialogResult dlgRes = dialog.ShowDialog(this);

			// A Yes from the offline dialog is reported as OK, the same result as an online
			// activation.
			if (dlgRes == DialogResult.Yes)
			{
			    DialogResult = DialogResult.OK;
                Close();
			}
		}
	}
}
