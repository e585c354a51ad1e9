// Stand-in for the licence web service (LicenseChecker.svc). It is NOT the real server:
// it answers every request with HTTP 403 and a refusal body, so no licence check ever passes.
// Start: mono LicenseServerStandIn.exe [prefix]   (default http://127.0.0.1:8765/LicenseChecker/)
using System;
using System.Net;
using System.Text;
using System.Threading;

namespace LicenseServerStandIn
{
    public class RefusingLicenseServer : IDisposable
    {
        public const string DefaultPrefix = "http://127.0.0.1:8765/LicenseChecker/";
        private readonly HttpListener m_Listener = new HttpListener();

        public RefusingLicenseServer(string prefix = DefaultPrefix)
        {
            m_Listener.Prefixes.Add(prefix);
            m_Listener.Start();
            m_Listener.BeginGetContext(OnRequest, null);
        }

        private void OnRequest(IAsyncResult ar)
        {
            HttpListenerContext ctx;
            try { ctx = m_Listener.EndGetContext(ar); m_Listener.BeginGetContext(OnRequest, null); }
            catch (Exception) { return; }
            byte[] body = Encoding.UTF8.GetBytes("{\"Code\":403,\"Message\":\"Licenza rifiutata\",\"id\":0}");
            ctx.Response.StatusCode = 403;
            ctx.Response.ContentType = "application/json";
            ctx.Response.OutputStream.Write(body, 0, body.Length);
            ctx.Response.Close();
        }

        public void Dispose() { m_Listener.Close(); }

        public static void Main(string[] args)
        {
            using (new RefusingLicenseServer(args.Length > 0 ? args[0] : DefaultPrefix))
            {
                Console.WriteLine("Licence server stand-in: refusing every request. Ctrl+C to stop.");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
