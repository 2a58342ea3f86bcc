// Stand-in for the licence server (activation, validation, floating seats under <root>license/).
// The program seals each request for the real server's RSA key, which is not here, so this server
// cannot open a request nor seal an answer to it: it answers every request with 403 Forbidden.
// Start: mono LicenseServer.exe [root], default http://127.0.0.1:8085/ (the program's "ServerUrl").
using System;
using System.IO;
using System.Net;
using System.Threading;

namespace LicenseServer
{
    public sealed class RefusingLicenseServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private int _requests;

        public RefusingLicenseServer(string root)
        {
            Root = root.EndsWith("/") ? root : root + "/";
            _listener.Prefixes.Add(Root + "license/");
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public string Root { get; }

        /// <summary>Requests received so far.</summary>
        public int Requests => _requests;

        /// <summary>A server on a free port of 127.0.0.1.</summary>
        public static RefusingLicenseServer OnFreePort()
        {
            var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return new RefusingLicenseServer("http://127.0.0.1:" + port + "/");
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch (HttpListenerException) { return; }
                catch (ObjectDisposedException) { return; }

                using (var reader = new StreamReader(context.Request.InputStream)) reader.ReadToEnd();
                Interlocked.Increment(ref _requests);
                context.Response.StatusCode = (int)HttpStatusCode.Forbidden;
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }

        public static void Main(string[] args)
        {
            using (var server = new RefusingLicenseServer(args.Length > 0 ? args[0] : "http://127.0.0.1:8085/"))
            {
                Console.WriteLine("Licence server stand-in at " + server.Root + "license/ (refuses every request). Enter stops it.");
                // Without a console (stdin closed) it runs until the process is ended.
                if (Console.ReadLine() == null) Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
