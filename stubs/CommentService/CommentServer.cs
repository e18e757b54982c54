// Stand-in for the live-comment service: a small HTTP server on 127.0.0.1:64240 answering the channel
// list (/v1/jikkyo-channels.json), a channel's filters (/v1/jikkyo-channels/{id}/filters.json) and its
// current thread (/v1/jikkyo-channels/{id}/current-thread.json) as JSON {"meta":{"status":..},"data":..},
// and its message server on 127.0.0.1:64241 (TCP) that answers a NUL-terminated
// <thread thread=".." version=".." res_from=".."/> request with the thread's comments, each message an
// XML element followed by a NUL byte. Everything is answered from the channels it holds.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;
using System.Xml.Linq;

namespace Obrinix.Stubs.CommentService
{
    using Obj = Dictionary<string, object>;

    public sealed class CommentServer : IDisposable
    {
        public const int HttpPort = 64240;
        public const int MessagePort = 64241;
        public const int ProtocolVersion = 20061206;

        static readonly JavaScriptSerializer Json = new JavaScriptSerializer();
        static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        sealed class Comment
        {
            public int No, Vpos;
            public string UserId, Text;
        }

        sealed class ChannelState
        {
            public string Type, Id, Title, Number;
            public int Force, ThreadId;
            public DateTime ThreadStart;
            public List<Comment> Comments = new List<Comment>();
            public List<string[]> Filters = new List<string[]>(); // {type, source, isRegex or destination}

            public ChannelState Say(int vpos, string userId, string text)
            {
                Comments.Add(new Comment { No = Comments.Count + 1, Vpos = vpos, UserId = userId, Text = text });
                return this;
            }
        }

        readonly object sync = new object();
        readonly List<ChannelState> channels = new List<ChannelState>();
        HttpListener http;
        TcpListener tcp;

        CommentServer()
        {
            DateTime start = DateTime.UtcNow.AddMinutes(-5);
            // A TV channel's title is one the NicoNico settings sheet lists (it leaves out others), and
            // the sheet's entries stand for fixed numbers: its first, "NHK 総合", for channel 1.
            ChannelState one = new ChannelState { Type = "tv", Id = "jk1", Title = "NHK 総合", Number = "1", Force = 12, ThreadId = 1001, ThreadStart = start }
                .Say(150, "u-aoi", "good evening").Say(420, "u-ken", "it starts").Say(610, "u-mio", "no spoiler please").Say(980, "u-aoi", "what a goal");
            one.Filters.Add(new[] { "word", "spoiler", "false" });
            one.Filters.Add(new[] { "word", "^[0-9]+$", "true" });
            one.Filters.Add(new[] { "replace", "goal", "GOAL" });
            ChannelState two = new ChannelState { Type = "tv", Id = "jk4", Title = "Standin Four", Number = "4", Force = 3, ThreadId = 1004, ThreadStart = start }
                .Say(300, "u-ren", "weather looks fine").Say(700, "u-sho", "rain tomorrow");
            ChannelState bs = new ChannelState { Type = "bs", Id = "jk101", Title = "Standin BS", Number = "101", Force = 1, ThreadId = 1101, ThreadStart = start }
                .Say(200, "u-yui", "quiet tonight");
            ChannelState radio = new ChannelState { Type = "radio", Id = "jk200", Title = "Standin Radio", Number = "200", Force = 0, ThreadId = 1200, ThreadStart = start };
            channels.AddRange(new[] { one, two, bs, radio });
        }

        /// <summary>Starts listening on 127.0.0.1:64240 (HTTP) and 127.0.0.1:64241 (message server).</summary>
        public static CommentServer Start()
        {
            CommentServer server = new CommentServer();
            server.http = new HttpListener();
            server.http.Prefixes.Add("http://127.0.0.1:" + HttpPort + "/");
            server.http.Start();
            server.tcp = new TcpListener(IPAddress.Loopback, MessagePort);
            server.tcp.Start();
            new Thread(server.HttpLoop) { IsBackground = true, Name = "comments:http" }.Start();
            new Thread(server.AcceptLoop) { IsBackground = true, Name = "comments:msg" }.Start();
            return server;
        }

        /// <summary>Adds a comment to the thread of the channel with the id given (e.g. "jk4").</summary>
        public void Say(string channelId, int vpos, string userId, string text)
        {
            lock (sync) channels.First(c => c.Id == channelId).Say(vpos, userId, text);
        }

        /// <summary>Stops the message server alone: a connection to 127.0.0.1:64241 is then refused.</summary>
        public void StopMessageServer()
        {
            tcp.Stop();
        }

        public void Dispose()
        {
            try { http.Stop(); http.Close(); } catch (ObjectDisposedException) { }
            tcp.Stop();
        }

        // ---- HTTP ----

        void HttpLoop()
        {
            while (true)
            {
                HttpListenerContext ctx;
                try { ctx = http.GetContext(); }
                catch (Exception) { return; } // stopped
                ThreadPool.QueueUserWorkItem(_ => Serve(ctx));
            }
        }

        void Serve(HttpListenerContext ctx)
        {
            int status;
            object data = Answer(ctx.Request.HttpMethod, ctx.Request.Url.AbsolutePath, out status);
            Obj body = new Obj { { "meta", new Obj { { "status", status } } } };
            if (status == 200) body["data"] = data;
            else ((Obj)body["meta"])["errorCode"] = status == 404 ? "NOT_FOUND" : "METHOD_NOT_ALLOWED";
            byte[] bytes = Encoding.UTF8.GetBytes(Json.Serialize(body));
            try
            {
                ctx.Response.StatusCode = status;
                ctx.Response.ContentType = "application/json; charset=utf-8";
                ctx.Response.ContentLength64 = bytes.Length;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
            catch (Exception) { } // the client went away
        }

        object Answer(string method, string path, out int status)
        {
            status = 404;
            string[] parts = path.Trim('/').Split('/');
            if (parts.Length < 2 || parts[0] != "v1") return null;
            if (method != "GET") { status = 405; return null; }
            lock (sync)
            {
                if (parts.Length == 2 && parts[1] == "jikkyo-channels.json")
                {
                    status = 200;
                    return channels.Select(c => new Obj {
                        { "type", c.Type }, { "id", c.Id }, { "title", c.Title }, { "channelNumber", c.Number },
                        { "recentComment", c.Comments.Count > 0 ? c.Comments[c.Comments.Count - 1].Text : "" },
                        { "force", c.Force } }).ToArray();
                }
                if (parts.Length != 4 || parts[1] != "jikkyo-channels") return null;
                ChannelState ch = channels.FirstOrDefault(c => c.Id == parts[2]);
                if (ch == null) return null;
                if (parts[3] == "filters.json")
                {
                    status = 200;
                    return ch.Filters.Select(f => f[0] == "replace"
                        ? new Obj { { "type", f[0] }, { "source", f[1] }, { "destination", f[2] } }
                        : new Obj { { "type", f[0] }, { "source", f[1] }, { "isRegex", f[2] } }).ToArray();
                }
                if (parts[3] == "current-thread.json")
                {
                    status = 200;
                    return new Obj {
                        { "messageServer", new Obj {
                            { "url", new Obj { { "protocol", "xmlsocket" }, { "host", "127.0.0.1" }, { "port", MessagePort } } },
                            { "threadId", ch.ThreadId }, { "protocolVersion", ProtocolVersion } } },
                        { "messageServerAdditionals", new Obj { { "since", ch.ThreadStart.AddHours(9).ToString("yyyy-MM-ddTHH:mm:ss") + "+09:00" } } } };
                }
                return null;
            }
        }

        // ---- message server ----

        void AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try { client = tcp.AcceptTcpClient(); }
                catch (Exception) { return; } // stopped
                new Thread(() => Talk(client)) { IsBackground = true, Name = "comments:client" }.Start();
            }
        }

        /// <summary>Reads NUL-terminated requests until the client closes and answers each one.</summary>
        void Talk(TcpClient client)
        {
            using (client)
            {
                try
                {
                    NetworkStream stream = client.GetStream();
                    MemoryStream request = new MemoryStream();
                    byte[] buffer = new byte[1024];
                    int read;
                    while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        for (int i = 0; i < read; i++)
                        {
                            if (buffer[i] != 0) { request.WriteByte(buffer[i]); continue; }
                            byte[] reply = Encoding.UTF8.GetBytes(Reply(Encoding.UTF8.GetString(request.ToArray())));
                            request.SetLength(0);
                            stream.Write(reply, 0, reply.Length);
                        }
                    }
                }
                catch (IOException) { } // the client went away
                catch (ObjectDisposedException) { }
            }
        }

        /// <summary>The answer to one request: the thread header and its chats, each ending in NUL.</summary>
        string Reply(string request)
        {
            XElement req;
            try { req = XElement.Parse(request); }
            catch (Exception) { return "<thread resultcode=\"1\"/>\0"; }
            string threadAttr = (string)req.Attribute("thread");
            int resFrom;
            int.TryParse((string)req.Attribute("res_from"), out resFrom);
            StringBuilder sb = new StringBuilder();
            lock (sync)
            {
                ChannelState ch = channels.FirstOrDefault(c => req.Name.LocalName == "thread" && c.ThreadId.ToString() == threadAttr);
                if (ch == null)
                {
                    return string.Format("<thread resultcode=\"1\" thread=\"{0}\"/>\0", SecurityElement.Escape(threadAttr ?? ""));
                }
                // res_from below zero asks for the last |res_from| comments, otherwise those numbered from it on.
                IEnumerable<Comment> sent = resFrom < 0 ? ch.Comments.Skip(Math.Max(0, ch.Comments.Count + resFrom))
                                                        : ch.Comments.Where(c => c.No >= resFrom);
                long start = (long)(ch.ThreadStart - Epoch).TotalSeconds;
                sb.AppendFormat("<thread resultcode=\"0\" thread=\"{0}\" last_res=\"{1}\" server_time=\"{2}\"/>\0",
                    ch.ThreadId, ch.Comments.Count, (long)(DateTime.UtcNow - Epoch).TotalSeconds);
                foreach (Comment c in sent)
                {
                    sb.AppendFormat("<chat thread=\"{0}\" no=\"{1}\" vpos=\"{2}\" date=\"{3}\" user_id=\"{4}\">{5}</chat>\0",
                        ch.ThreadId, c.No, c.Vpos, start + c.Vpos / 100, c.UserId, SecurityElement.Escape(c.Text));
                }
            }
            return sb.ToString();
        }
    }
}
