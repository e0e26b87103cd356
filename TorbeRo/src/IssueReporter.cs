/*
 * Sends an issue report to a web service on a BackgroundWorker and reports the outcome through
 * ReportCompleted. SendReportAsync optionally zips the logs into a temp file and Base64-encodes
 * it, then submits contact details, version, license hash and key; every failure is caught and
 * stored as an exception in the worker's Result, which the completion handler turns into
 * ReportCompletedEventArgs. CancelReport only sets a flag that the worker checks after zipping and
 * before submitting.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using TorbeRo.Base;
using TorbeRo.Box.Engine;
using TorbeRo.Box.TrayApp.WebServices;
using Resources;

public class IssueReporter
{
	public class ReportCompletedEventArgs : EventArgs
	{
		private Exception m_error;
		private bool m_succeeded;
		private bool m_cancelled;
		public Exception Error
		{
			get
			{
				return this.m_error;
			}
			private set
			{
				this.m_error = value;
			}
		}
		public bool Succeeded
		{
			get
			{
				return this.m_succeeded;
			}
			private set
			{
				this.m_succeeded = value;
			}
		}
		public bool Cancelled
		{
			get
			{
				return this.m_cancelled;
			}
			private set
			{
				this.m_cancelled = value;
			}
		}
		/// <summary>
		/// Any exception leaves Succeeded false; only an OperationCanceledException also sets
		/// Cancelled.
		/// </summary>
		public ReportCompletedEventArgs(Exception exception)
		{
			this.Error = exception;
			if (exception is OperationCanceledException)
			{
				this.Cancelled = true;
			}
		}
		/// <summary>
		/// Used when the worker's Result holds no exception, including a null Result.
		/// </summary>
		public ReportCompletedEventArgs()
		{
			this.Error = null;
			this.Succeeded = true;
		}
	}
	private ReportIssue m_webServiceAgent;
	private bool m_isCancelled;
	private bool m_includeLogFile;
	private string m_userName;
	private string m_companyName;
	private string m_contactEmail;
	private bool m_sendContactDetails;
	public event EventHandler<IssueReporter.ReportCompletedEventArgs> ReportCompleted;
	public bool IncludeLogFile
	{
		get
		{
			return this.m_includeLogFile;
		}
		set
		{
			this.m_includeLogFile = value;
		}
	}
	public string UserName
	{
		get
		{
			return this.m_userName;
		}
		set
		{
			this.m_userName = value;
		}
	}
	public string CompanyName
	{
		get
		{
			return this.m_companyName;
		}
		set
		{
			this.m_companyName = value;
		}
	}
	public string ContactEmail
	{
		get
		{
			return this.m_contactEmail;
		}
		set
		{
			this.m_contactEmail = value;
		}
	}
	public bool SendContactDetails
	{
		get
		{
			return this.m_sendContactDetails;
		}
		set
		{
			this.m_sendContactDetails = value;
		}
	}
	public void SendReportAsync()
	{
	    // The flag is reset for each report, so a CancelReport from an earlier report doesn't
	    // carry over.
	    this.m_isCancelled = false;
	    BackgroundWorker worker = new BackgroundWorker();
	    worker.DoWork += delegate(object s, DoWorkEventArgs e)
	    {
	        string tmpFileName = string.Empty;
	        try
	        {
	            // The service agent is created on first use and kept for later reports.
	            if (this.m_webServiceAgent == null)
	            {
	                this.m_webServiceAgent = new ReportIssue();
	            }
	            string base64EncodedZip = null;
	            if (this.IncludeLogFile)
	            {
	                tmpFileName = LogPaths.CreateTempFile(LogPaths.CreateSendLogsFolder(), StringTable.GetString115());
	                Diagnostics.SetLogLevel(LoggingLevel.Debug);
	                Diagnostics.ZipLogFiles(tmpFileName);
	                // Cancellation can't stop zipping or a service call in progress; it is only
	                // seen at these checks.
	                if (this.m_isCancelled)
	                {
	                    e.Result = new OperationCanceledException();
	                    return;
	                }
	                byte[] buffer = FileHelper.ReadAllBytes(tmpFileName);
	                base64EncodedZip = Convert.ToBase64String(buffer);
	            }
	            if (this.m_isCancelled)
	            {
	                e.Result = new OperationCanceledException();
	            }
	            else
	            {
	                int errorStatus;
	                bool success = this.m_webServiceAgent.SubmitNotRegistered4(ProductSettings.ProductID,
	                    Assembly.GetExecutingAssembly().GetName().Version.ToString(),
	                    this.UserName, this.CompanyName, this.ContactEmail,
	                    this.SendContactDetails, base64EncodedZip, LicenseChecker<LicenseInfo>.GetHash(),
	                    LicenseSettings.Instance.ActivateKey, out errorStatus);
	                // A false return becomes a generic exception so the caller sees a failure, not
	                // a success.
	                if (!success)
	                {
	                    Log.WarnFormat(StringTable.GetString116(), this.ContactEmail);
	                    e.Result = new Exception(TorbeRo.Box.TrayApp.Properties.Resources.strWeEncounteredAnError);
	                }
	            }
	        }
	        catch (Exception exc)
	        {
	            // Exceptions are stored in Result instead of thrown, so RunWorkerCompleted finds
	            // them there rather than in its Error property.
	            e.Result = exc;
	            Log.Warn(StringTable.GetString117() + exc.Message);
	        }
	        finally
	        {
	            // The temp zip is deleted whether the report succeeded, failed or was cancelled; a
	            // failed delete is only logged.
	            if (!string.IsNullOrEmpty(tmpFileName))
	            {
	                try
	                {
	                    if (FileHelper.FileExists(tmpFileName))
	                    {
	                        FileHelper.DeleteFile(tmpFileName);
	                    }
	                }
	                catch (Exception exc2)
	                {
	                    Log.Warn(StringTable.GetString118(), exc2);
	                }
	            }
	        }
	    };
	    worker.RunWorkerCompleted += delegate(object s, RunWorkerCompletedEventArgs e)
	    {
	        // Runs on the thread that started the worker when it has a synchronization context,
	        // such as the UI thread; with no subscribers nothing is raised.
	        if (this.ReportCompleted != null)
	        {
	            IssueReporter.ReportCompletedEventArgs eventArgs;
	            if (e.Result is Exception)
	            {
	                eventArgs = new IssueReporter.ReportCompletedEventArgs((Exception)e.Result);
	            }
	            else
	            {
	                eventArgs = new IssueReporter.ReportCompletedEventArgs();
	            }
	            this.ReportCompleted(this, eventArgs);
	        }
	    };
	    worker.RunWorkerAsync();
	}
	public void CancelReport()
	{
		this.m_isCancelled = true;
	}
}
