/*
 * Drives the tray app's Diagnostic dialog end to end. WithDialog writes a log line and saves
 * licence user details, opens the dialog, and checks the report text and prefilled fields. It
 * types a message, hands the dialog to a send step, and then expects it hidden. The first test
 * sends through LicensingTests.WithStandIn and inspects the stored report folder's fields.json and
 * report.zip. The second test uses reflection to point the dialog's issue reporter at a URL. That
 * URL first has nothing listening, then has an HttpListener that answers once with a SOAP failure.
 * In both cases the message box text must not be the thank-you string.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using TorbeRo.Box.Engine;
using TorbeRo.Box.TrayApp.Dialogs;
using TorbeRo.Box.TrayApp.WebServices;
using Xunit;
using Res = TorbeRo.Box.TrayApp.Properties.Resources;

namespace TorbeRo.Tests
{
    public class DiagnosticTests
    {
        /// <summary>
        /// Must appear as a quoted JSON string in fields.json, so the text needs no JSON escaping.
        /// </summary>
        private const string Message = "The folder does not sync.";

        /// <summary>
        /// The tray app's Diagnostic dialog with a logged line, the licence user filled in and a message typed; once the
        /// report is shown, <paramref name="send"/> gets the dialog.
        /// </summary>
        private static void WithDialog(Action<Diagnostic> send)
        {
            // Puts the log under the profile's settings folder so the log file exists and its path
            // can appear in the report.
            Diagnostics.SetLogPath(Path.Combine(ProductSettings.LocalUserSettingsFolder, "Logs"));
            Log.Warn("line of the diagnostic test");
            LicenseSettings.Instance.UserName = "User";
            LicenseSettings.Instance.UserEmail = "user@example.com";
            LicenseSettings.Instance.ActivateKey = "KEY-1";
            // Saved before the dialog is created; the name and email boxes are expected to show
            // these values.
            LicenseSettings.Instance.Save();
            using (var dialog = new Diagnostic())
            {
                dialog.Show();
                var info = Ui.Get<Control>(dialog, "rtxtInfo");
                // Pumps until the info box has been filled with the report text.
                Ui.Run(() => { }, seen => info.Text.Length > 0);
                Assert.Contains(Diagnostics.GetLogFilePath(), info.Text);
                Assert.True(File.Exists(Diagnostics.GetLogFilePath()));
                Assert.Equal(new[] { "User", "user@example.com" }, new[] { Ui.Get<TextBox>(dialog, "textUserName").Text, Ui.Get<TextBox>(dialog, "textUserEmail").Text });
                // Send stays disabled until a message is typed.
                Assert.False(Ui.Get<Button>(dialog, "btnSend").Enabled);
                Ui.Get<TextBox>(dialog, "textBox").Text = Message;
                send(dialog);
                Assert.False(dialog.Visible);
            }
        }

        private static string Send(Diagnostic dialog)
        {
            // Clicks Send and waits until exactly one message box has been seen; Single returns
            // its text for comparison with the resource strings.
            return Ui.Run(Ui.Get<Button>(dialog, "btnSend").PerformClick, seen => seen.Count == 1).Single();
        }

        [Fact]
        public void DiagnosticShowsTheReportAndSendsTheLogsToSupport()
        {
            LicensingTests.WithStandIn(reports => WithDialog(dialog =>
            {
                Assert.Equal(Res.strThankYouForFeedback, Send(dialog));
                string report = Directory.GetDirectories(reports).Single();
                string fields = File.ReadAllText(Path.Combine(report, "fields.json"));
                // Each expected value must appear in fields.json as a quoted string, including the
                // product ID, licence hash and activation key.
                foreach (string value in new[] { ProductSettings.ProductID, "User", "user@example.com", Message, LicenseChecker<LicenseInfo>.GetHash(), "KEY-1" })
                    Assert.Contains("\"" + value + "\"", fields);
                // The log file is packed under its own file name inside report.zip.
                using (var zip = new ZipArchive(File.OpenRead(Path.Combine(report, "report.zip"))))
                    Assert.Contains("line of the diagnostic test", new StreamReader(zip.GetEntry(Path.GetFileName(Diagnostics.GetLogFilePath())).Open()).ReadToEnd());
            }));
        }

        [Fact]
        public void AnUnreachableOrRefusingSupportServiceIsShownAsAFailure()
        {
            LicensingTests.WithStandIn(reports =>
            {
                // Binding to port 0 and stopping at once leaves a port with nothing listening, so
                // the first send is refused at connect time.
                var free = new TcpListener(IPAddress.Loopback, 0);
                free.Start();
                string url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
                free.Stop();
                WithDialog(dialog =>
                {
                    UseService(dialog, url);
                    Assert.NotEqual(Res.strThankYouForFeedback, Send(dialog));
                });

                // The same URL now answers, covering a service that is reachable but rejects the
                // report.
                var service = new HttpListener();
                service.Prefixes.Add(url);
                service.Start();
                // Serves exactly one request, with a SubmitNotRegistered4 response whose result is
                // false and errorStatus is 1; a second request would get no answer.
                ThreadPool.QueueUserWorkItem(state =>
                {
                    HttpListenerContext context = service.GetContext();
                    byte[] answer = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" +
                        "<SubmitNotRegistered4Response xmlns=\"http://tempuri.org/\"><SubmitNotRegistered4Result>false</SubmitNotRegistered4Result>" +
                        "<errorStatus>1</errorStatus></SubmitNotRegistered4Response></soap:Body></soap:Envelope>");
                    context.Response.ContentType = "text/xml; charset=utf-8";
                    context.Response.OutputStream.Write(answer, 0, answer.Length);
                    context.Response.Close();
                });
                try
                {
                    WithDialog(dialog =>
                    {
                        UseService(dialog, url);
                        Assert.Equal(Res.strWeEncounteredAnError, Send(dialog));
                    });
                }
                finally
                {
                    // In finally, so the listener is released even if the assertion or dialog
                    // fails.
                    service.Close();
                }
            });
        }

        private static void UseService(Diagnostic dialog, string url)
        {
            typeof(IssueReporter).GetField("m_webServiceAgent", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .SetValue(Ui.Get<IssueReporter>(dialog, "m_feedbackHelper"), new ReportIssue { Url = url + "ReportIssue.asmx" });
        }
    }
}
