// Stands in for the outside services' web hosts: a small HTTP router on 127.0.0.1 (HttpListener).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace LocalServers
{
    public delegate void RouteHandler(HttpListenerContext context, string rest);

    public class LocalServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly List<Route> routes = new List<Route>();
        private Thread loop;

        private class Route
        {
            public string Method;
            public string Prefix;
            public RouteHandler Handler;
        }

        public LocalServer(int port)
        {
            Port = port;
            // The stub serves plain HTTP on the loopback address. Xero and Reckon One are reached
            // over HTTPS on their own hosts, so a client pointed here needs this base address
            // instead.
            BaseAddress = string.Format("http://127.0.0.1:{0}/", port);
            listener.Prefixes.Add(BaseAddress);
        }

        public int Port { get; private set; }

        public string BaseAddress { get; private set; }

        /// <summary>Routes requests whose path starts with prefix (e.g. "/sheets2026/"); the handler gets the rest of the path.</summary>
        public void Map(string method, string prefix, RouteHandler handler)
        {
            routes.Add(new Route { Method = method, Prefix = prefix, Handler = handler });
        }

        public void Start()
        {
            listener.Start();
            loop = new Thread(Listen) { IsBackground = true, Name = "LocalServer" };
            loop.Start();
        }

        public void Stop()
        {
            if (listener.IsListening)
                listener.Stop();
        }

        public void Dispose()
        {
            Stop();
            listener.Close();
        }

        private void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (HttpListenerException) { return; }
                catch (ObjectDisposedException) { return; }
                catch (InvalidOperationException) { return; }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string path = request.Url.AbsolutePath;
            try
            {
                Route route = routes.Find(r => r.Method == request.HttpMethod && path.StartsWith(r.Prefix, StringComparison.Ordinal));
                if (route == null)
                    WriteText(context, 404, "not found");
                else
                    route.Handler(context, Uri.UnescapeDataString(path.Substring(route.Prefix.Length)));
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
                try { WriteText(context, 500, ex.Message); } catch { }
            }
            Console.WriteLine("{0} {1} {2}", request.HttpMethod, request.Url.PathAndQuery, context.Response.StatusCode);
            try { context.Response.Close(); } catch { }
        }

        public static void WriteText(HttpListenerContext context, int status, string text, string contentType = "text/plain; charset=utf-8")
        {
            WriteBytes(context, status, Encoding.UTF8.GetBytes(text), contentType);
        }

        public static void WriteBytes(HttpListenerContext context, int status, byte[] body, string contentType)
        {
            HttpListenerResponse response = context.Response;
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = body.Length;
            using (Stream output = response.OutputStream)
                output.Write(body, 0, body.Length);
        }
    }
}
