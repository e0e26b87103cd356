using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Amazon.Runtime;
using Amazon.S3;
using TorbeRo.Client.Options;

namespace TorbeRo.Tests
{
    /// <summary>
    /// moto_server, the S3 host of the tests, on a free port of 127.0.0.1; Dispose ends it by its process id.
    /// It takes any key pair until RefuseKeys() is called.
    /// </summary>
    public sealed class MotoServer : IDisposable
    {
        private readonly Process m_process;

        public MotoServer()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            m_process = Process.Start(new ProcessStartInfo("moto_server", "-H 127.0.0.1 -p " + Port)
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            m_process.BeginOutputReadLine();
            m_process.BeginErrorReadLine();
            for (int i = 0; ; i++)
            {
                try { using (new TcpClient("127.0.0.1", Port)) return; }
                catch (SocketException) when (i < 300) { Thread.Sleep(100); }
            }
        }

        public int Port { get; }

        public string ServicePoint => "http://127.0.0.1:" + Port;

        /// <summary>
        /// An account on this server (ServicePoint http://127.0.0.1:PORT, UseSSL false).
        /// </summary>
        public S3Settings Account(string key = "test-key", string secret = "test-secret")
        {
            return new S3Settings { Name = "moto", AWSKey = key, AWSSecret = secret, ServicePoint = ServicePoint, UseSSL = false };
        }

        public void CreateBucket(string name)
        {
            var config = new AmazonS3Config { ServiceURL = ServicePoint, ForcePathStyle = true, UseHttp = true };
            using (var client = new AmazonS3Client(new BasicAWSCredentials("test-key", "test-secret"), config))
                client.PutBucket(name);
        }

        /// <summary>
        /// From now on the server refuses every key pair as unknown. (It cannot be made to accept one chosen pair
        /// for the .NET SDK: it checks signatures without the User-Agent header, which this SDK signs.)
        /// </summary>
        public void RefuseKeys()
        {
            using (var web = new WebClient())
            {
                web.Headers[HttpRequestHeader.ContentType] = "text/plain";
                web.UploadString(ServicePoint + "/moto-api/reset-auth", "0");
            }
        }

        public void Dispose()
        {
            try { m_process.Kill(); } catch (InvalidOperationException) { }
            m_process.WaitForExit();
        }
    }
}
