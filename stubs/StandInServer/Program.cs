// STAND-IN, not the real servers: a small HTTP server on this machine that takes the place of
// (a) the vendor's licence activation API, which always refuses here, and (b) the central server
// of Connected mode (catalogue served from a JSON file of its data folder, journals stored as sent).
// Usage: dotnet run --project stubs/StandInServer -- http://127.0.0.1:5080/ [dataFolder]
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace StandInServer
{
    public delegate (int Status, string Body) RouteHandler(HttpListenerRequest request, string body, string dataDir);

    public static class Server
    {
        /// <summary>"METHOD /path" → handler.</summary>
        public static Dictionary<string, RouteHandler> Routes()
        {
            var routes = new Dictionary<string, RouteHandler>(StringComparer.OrdinalIgnoreCase);
            ActivationRoutes.Register(routes);
            SyncRoutes.Register(routes);
            return routes;
        }

        /// <summary>Starts listening on the prefix (e.g. http://127.0.0.1:5080/) and serves until stopped.</summary>
        public static HttpListener Start(string prefix, string dataDir)
        {
            Directory.CreateDirectory(dataDir);
            var routes = Routes();
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix.EndsWith("/") ? prefix : prefix + "/");
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext ctx;
                    try { ctx = listener.GetContext(); } catch { return; }
                    ThreadPool.QueueUserWorkItem(_ => Serve(ctx, routes, dataDir));
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        private static void Serve(HttpListenerContext ctx, Dictionary<string, RouteHandler> routes, string dataDir)
        {
            int status; string answer;
            try
            {
                string body;
                using (var r = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) body = r.ReadToEnd();
                RouteHandler h;
                if (routes.TryGetValue(ctx.Request.HttpMethod + " " + ctx.Request.Url.AbsolutePath.TrimEnd('/'), out h))
                    (status, answer) = h(ctx.Request, body, dataDir);
                else
                    (status, answer) = (404, "{\"error\":\"not_found\"}");
            }
            catch (Exception ex) { (status, answer) = (500, "{\"error\":\"" + ex.GetType().Name + "\"}"); }
            var bytes = Encoding.UTF8.GetBytes(answer ?? "");
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "application/json; charset=utf-8";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }

        public static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:5080/";
            string dataDir = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "data");
            Start(prefix, dataDir);
            Console.WriteLine("Stand-in server on " + prefix + " (data: " + dataDir + "). Ctrl+C to stop.");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
