// Stand-in for the game's server: a loopback HTTP server serving files/, the server time and the chip balance (kept in a file).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace ServerStub
{
    public static class GameServer
    {
        // seconds added to the server clock
        public static double timeOffset;
        // the file that keeps the chip balance (the host names it in its data folder)
        public static string chipFile;

        // the stored chip balance, 0 until one is stored
        public static long chip
        {
            get { long c; return File.Exists(chipFile) && long.TryParse(File.ReadAllText(chipFile), out c) ? c : 0; }
            set { File.WriteAllText(chipFile, value.ToString()); }
        }

        static HttpListener listener;

        // GET /time: unix seconds; GET /chip: the balance; POST /chip: stores the posted balance; else a file
        public static string Start(int port = 0)
        {
            if (port == 0)
            {
                var free = new TcpListener(IPAddress.Loopback, 0);
                free.Start();
                port = ((IPEndPoint)free.LocalEndpoint).Port;
                free.Stop();
            }
            var url = "http://127.0.0.1:" + port;
            listener = new HttpListener();
            listener.Prefixes.Add(url + "/");
            listener.Start();
            var l = listener;
            Task.Run(async () =>
            {
                while (l.IsListening)
                {
                    HttpListenerContext ctx;
                    try { ctx = await l.GetContextAsync(); } catch { return; }
                    Answer(ctx);
                }
            });
            return url;
        }

        public static void Stop()
        {
            listener.Close();
        }

        static void Answer(HttpListenerContext ctx)
        {
            var path = ctx.Request.Url.AbsolutePath;
            byte[] body = null;
            if (path == "/time")
            {
                body = Encoding.UTF8.GetBytes((DateTimeOffset.UtcNow.ToUnixTimeSeconds() + (long)timeOffset).ToString());
            }
            else if (path == "/chip")
            {
                if (ctx.Request.HttpMethod == "POST")
                {
                    long posted;
                    using (var r = new StreamReader(ctx.Request.InputStream))
                        if (long.TryParse(r.ReadToEnd(), out posted)) chip = posted; else ctx.Response.StatusCode = 400;
                }
                body = Encoding.UTF8.GetBytes(chip.ToString());
            }
            else
            {
                var file = AppContext.BaseDirectory + "/server/files" + Uri.UnescapeDataString(path);
                if (File.Exists(file)) body = File.ReadAllBytes(file);
                else ctx.Response.StatusCode = 404;
            }
            if (body != null && ctx.Response.StatusCode == 200) ctx.Response.OutputStream.Write(body, 0, body.Length);
            ctx.Response.Close();
        }
    }
}
