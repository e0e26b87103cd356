/*
 * Checks how HTTPS connections to a local server with an untrusted certificate are handled. With
 * no handler registered, the connection fails. With a handler, a dialog asks the user: Cancel
 * refuses the connection and writes nothing, while OK accepts it and stores the host in the
 * certificate-exceptions file. Later connections are then accepted without asking. StartSslMoto
 * starts the server, and Connect runs each request on a worker thread while the UI thread pumps
 * messages for the dialog. The CertificateWatcher singleton, its handlers and its static
 * IgnoreListLoader are shared process-wide state, so the test resets them in finally.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using TorbeRo.Base.Options.Certificates;
using TorbeRo.Box.Engine;
using TorbeRo.Box.TrayApp.Dialogs;
using TorbeRo.Client.Certificates;
using Xunit;

namespace TorbeRo.Tests
{
    public class CertificateTests
    {
        /// <summary>
        /// Picks a free loopback port by binding to port 0 and reading the assigned port. It then
        /// releases the port so the moto server can bind it, which leaves a short window where
        /// another process could take it. It starts the server with --ssl and polls for about 10
        /// seconds (100 tries, 100 ms apart) until it accepts a TCP connection.
        /// </summary>
        internal static Process StartSslMoto(out int port)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var process = Process.Start(new ProcessStartInfo("moto_server", "-H 127.0.0.1 -p " + port + " --ssl")
                { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            // Empty handlers with BeginOutputReadLine/BeginErrorReadLine keep draining the
            // redirected pipes, so the child never blocks on a full output buffer.
            process.OutputDataReceived += (s, e) => { };
            process.ErrorDataReceived += (s, e) => { };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            for (int i = 0; i < 100; i++)
            {
                try { using (new TcpClient("127.0.0.1", port)) return process; }
                catch (SocketException) { Thread.Sleep(100); }
            }
            // Reached after every try fails; the process is returned anyway, so the caller's
            // connection attempts fail instead of this method throwing.
            return process;
        }

        /// <summary>
        /// A fresh HTTPS connection to the server, made on a worker thread as the connection check is, while the UI thread
        /// pumps messages so that a handler can show its dialog there.
        /// </summary>
        private static bool Connect(int port)
        {
            var task = Task.Run(() =>
            {
                var request = (HttpWebRequest)WebRequest.Create("https://127.0.0.1:" + port + "/");
                // Without keep-alive, each call makes a new TLS handshake, so the certificate is
                // validated again rather than reusing a connection already accepted.
                request.KeepAlive = false;
                request.Proxy = null;
                request.Timeout = 15000;
                // Any WebException, whether a rejected certificate or the 15-second timeout, is
                // reported as false.
                try { using (request.GetResponse()) return true; }
                catch (WebException) { return false; }
            });
            // A blocking Wait here would deadlock: the handler's owner.Invoke needs this thread to
            // process messages, which DoEvents does.
            while (!task.IsCompleted)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return task.Result;
        }

        [Fact]
        public void UntrustedCertificateIsAskedAboutRememberedAndAcceptedNextTime()
        {
            int port;
            using (new TestProfile())
            using (var owner = new Form())
            using (Process moto = StartSslMoto(out port))
            {
                // Reads the exceptions file from disk on each call, so the assertion after OK sees
                // what the dialog saved.
                Func<SslIgnoreListInOptions> loader = () => SslIgnoreListInOptions.Load(ProductSettings.CertificateExceptionsFullPath);
                int asked = 0;
                EventHandler<CertificateErrorEventArgs> handler = (s, e) =>
                {
                    asked++;
                    owner.Invoke(new MethodInvoker(() => SSLCertificateActionDialog.ShowCertificateDialog(owner.Text, owner, e)));
                };
                owner.Show();
                try
                {
                    CertificateWatcher.GetInstance().SetEnabled(true);
                    CertificateWatcher.IgnoreListLoader = loader;
                    // The watcher is enabled but no handler is registered yet, so the untrusted
                    // certificate is refused without any prompt.
                    Assert.False(Connect(port));

                    CertificateWatcher.GetInstance().AddCertificateErrorHandler(handler);
                    using (new UiScript().On<SSLCertificateActionDialog>(d => UiScript.Field<Button>(d, "btnCancel").PerformClick()))
                        Assert.False(Connect(port));
                    // Cancel must leave no exceptions file behind.
                    Assert.False(File.Exists(ProductSettings.CertificateExceptionsFullPath));
                    using (var script = new UiScript().On<SSLCertificateActionDialog>(d => UiScript.Field<Button>(d, "btnOK").PerformClick()))
                    {
                        Assert.True(Connect(port));
                        // Done confirms the scripted dialog actually appeared before OK was
                        // clicked.
                        Assert.True(script.Done);
                    }
                    // One prompt per handled connection: Cancel and OK.
                    Assert.Equal(2, asked);
                    Assert.Equal("127.0.0.1", loader().Items.Single().Host);

                    CertificateWatcher.GetInstance().RemoveCertificateErrorHandler(handler);
                    CertificateWatcher.IgnoreListLoader = loader;
                    Assert.True(Connect(port));
                    // The handler is gone and asked stays at 2, so this success comes from the
                    // stored exception, not from a prompt.
                    Assert.Equal(2, asked);
                }
                finally
                {
                    // Restores the singleton to disabled, with no handler and no loader, even when
                    // an assertion fails; removing the handler a second time on the success path
                    // is harmless here.
                    CertificateWatcher.GetInstance().RemoveCertificateErrorHandler(handler);
                    CertificateWatcher.GetInstance().SetEnabled(false);
                    CertificateWatcher.IgnoreListLoader = null;
                    moto.Kill();
                }
            }
        }
    }
}
