// Stand-in for the web exam server that the exam service starts beside itself.
// It serves the files under /_path: on /_port: with HttpListener until it is stopped.
using System;
using System.IO;
using System.Net;

namespace WelrovoWebServer
{
    static class Program
    {
        static void Main(string[] args)
        {
            string port = "80", root = Environment.CurrentDirectory;
            foreach (string arg in args)
            {
                if (arg.StartsWith("/_port:")) port = arg.Substring(7);
                else if (arg.StartsWith("/_path:")) root = arg.Substring(7).Trim('"');
            }

            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://+:" + port + "/");
            listener.Start();
            while (true)
            {
                HttpListenerContext ctx = listener.GetContext();
                try
                {
                    string rel = Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath).TrimStart('/');
                    string file = Path.Combine(root, rel.Replace('/', Path.DirectorySeparatorChar));
                    if (Directory.Exists(file)) file = Path.Combine(file, "index.html");
                    if (File.Exists(file))
                    {
                        byte[] data = File.ReadAllBytes(file);
                        ctx.Response.ContentLength64 = data.Length;
                        ctx.Response.OutputStream.Write(data, 0, data.Length);
                    }
                    else
                    {
                        ctx.Response.StatusCode = 404;
                    }
                }
                catch
                {
                    ctx.Response.StatusCode = 500;
                }
                ctx.Response.Close();
            }
        }
    }
}
