// Stand-in for the web server that the program embeds. HttpListener does the work, one request at a
// time (the code keeps per-request state in statics): a registered path goes to its handler, a
// multipart POST is first saved as <web root>/upload/<name> and that path is the handler's body, any
// other path is a file under the web root.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;

namespace System.Net
{
    delegate string wServerHandler(string url, string body, string querystring, string cookie);

    class wServerAPI
    {
        //本次应答要加的 header
        internal static List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();

        static Dictionary<string, wServerHandler> handlers = new Dictionary<string, wServerHandler>();
        static HttpListener listener;
        static string webRoot = "";

        public static void ServerClearHeader()
        {
            headers.Clear();
        }

        public static void ServerAddHeader(string name, string value)
        {
            headers.Add(new KeyValuePair<string, string>(name, value));
        }

        public static void ServerAddHandler(string path, wServerHandler handler)
        {
            handlers[path] = handler;
        }

        //在所有地址的 port 端口上启动，失败时抛出异常
        public static void ServerStart(int port, string root)
        {
            webRoot = root;
            listener = new HttpListener();
            listener.Prefixes.Add("http://*:" + port + "/");
            listener.Start();
            Thread thread = new Thread(Run);
            thread.IsBackground = true;
            thread.Start(listener);
        }

        public static void ServerStop()
        {
            if (listener != null)
            {
                listener.Close();
                listener = null;
            }
        }

        static void Run(object state)
        {
            HttpListener l = (HttpListener)state;
            while (l.IsListening)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = l.GetContext();
                }
                catch
                {
                    break;
                }
                try
                {
                    Process(ctx);
                }
                catch (Exception ex)
                {
                    SysMsg.AddMsg(ex.Message);
                }
                try
                {
                    ctx.Response.Close();
                }
                catch
                {
                }
            }
        }

        static void Process(HttpListenerContext ctx)
        {
            HttpListenerRequest req = ctx.Request;
            HttpListenerResponse res = ctx.Response;
            string path = req.Url.AbsolutePath;
            wServerHandler handler;
            if (handlers.TryGetValue(path, out handler))
            {
                string body;
                if (req.HttpMethod == "POST" && (req.ContentType ?? "").StartsWith("multipart/form-data"))
                {
                    body = SaveUpload(req);
                }
                else
                {
                    using (StreamReader sr = new StreamReader(req.InputStream, Encoding.UTF8))
                    {
                        body = sr.ReadToEnd();
                    }
                }
                string text = handler(path, body, req.Url.Query.TrimStart('?'), req.Headers["Cookie"] ?? "");
                foreach (KeyValuePair<string, string> h in headers)
                {
                    res.AppendHeader(h.Key, h.Value);
                }
                headers.Clear();
                res.ContentType = "text/plain; charset=utf-8";
                Write(res, Encoding.UTF8.GetBytes(text ?? ""));
                return;
            }

            //网站根目录下的文件
            string name = Uri.UnescapeDataString(path);
            if (name == "/")
            {
                name = "/index.html";
            }
            string file = webRoot + name.Replace('/', '\\');
            if (name.Contains("..") || !File.Exists(file))
            {
                res.StatusCode = 404;
                return;
            }
            res.ContentType = System.Web.MimeMapping.GetMimeMapping(file);
            Write(res, File.ReadAllBytes(file));
        }

        static void Write(HttpListenerResponse res, byte[] data)
        {
            res.ContentLength64 = data.Length;
            res.OutputStream.Write(data, 0, data.Length);
        }

        //把 multipart 中的文件存为 <web root>/upload/<name>，返回该路径；没有文件时为 ""
        static string SaveUpload(HttpListenerRequest req)
        {
            byte[] data;
            using (MemoryStream ms = new MemoryStream())
            {
                req.InputStream.CopyTo(ms);
                data = ms.ToArray();
            }
            //单字节编码，字符位置即字节位置
            string text = Encoding.GetEncoding(28591).GetString(data);
            string boundary = "--" + req.ContentType.Substring(req.ContentType.IndexOf("boundary=") + 9).Split(';')[0].Trim('"');
            int pos = text.IndexOf(boundary);
            while (pos >= 0)
            {
                int head = pos + boundary.Length + 2;
                int start = text.IndexOf("\r\n\r\n", head);
                int end = start < 0 ? -1 : text.IndexOf("\r\n" + boundary, start + 4);
                if (end < 0)
                {
                    break;
                }
                string header = Encoding.UTF8.GetString(data, head, start - head);
                int f = header.IndexOf("filename=\"");
                if (f >= 0)
                {
                    string name = header.Substring(f + 10, header.IndexOf('"', f + 10) - f - 10);
                    name = name.Substring(name.LastIndexOfAny(new char[] { '/', '\\' }) + 1);
                    if (name != "")
                    {
                        string dir = webRoot + "\\upload";
                        Directory.CreateDirectory(dir);
                        string file = dir + "\\" + name;
                        using (FileStream fs = File.Create(file))
                        {
                            fs.Write(data, start + 4, end - start - 4);
                        }
                        return file;
                    }
                }
                pos = end + 2;
            }
            return "";
        }
    }
}
