// Stand-in for the update and notice web servers: a small HTTP server on 127.0.0.1:64250 that
// answers, from state it holds, the program's update information (/app/updateinfo.dat, read by
// Obrinix.Presentation.UISharedControl CheckUpdateForSell), the self-update list (/vu5/updatelist.txt and its files, Obrinix.Presentation.UISharedControl
// VUSelfupdateControl), the notice (/NOCTURN/information.dat, Obrinix.Presentation CheckNotification) and the
// recorder firmware information (/device/updateInfo.txt and its message, Obrinix.Business.Factory UpdateFirmwareService;
// the same at /peripheral/device/updateInfo.js, Obrinix.Presentation.DeviceSettingPlugin UpdateSheet).
// Each document carries a Last-Modified date; a request whose If-Modified-Since is not older gets 304.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;

namespace Obrinix.Stubs.UpdateServer
{
    public sealed class UpdateServer : IDisposable
    {
        public const int Port = 64250;
        public static readonly string BaseUrl = "http://127.0.0.1:" + Port;

        sealed class Doc
        {
            public string Type;
            public byte[] Body;
            public DateTime Modified; // UTC, whole seconds
        }

        readonly object sync = new object();
        readonly Dictionary<string, Doc> docs = new Dictionary<string, Doc>(StringComparer.OrdinalIgnoreCase);
        readonly HttpListener listener = new HttpListener();

        UpdateServer() { }

        /// <summary>Seeds the state (nothing newer than 1.0.0.0, no notice) and starts listening on
        /// 127.0.0.1:64250.</summary>
        public static UpdateServer Start()
        {
            var server = new UpdateServer();
            server.Put("/app/setup.exe", "application/octet-stream", Encoding.ASCII.GetBytes("stand-in installer"));
            server.SetAppUpdate("1.0.0.0", BaseUrl + "/app/setup.exe");
            server.Put("/vu5/index.html", "text/html; charset=utf-8", Encoding.UTF8.GetBytes("<html><body>Update</body></html>"));
            server.SetSelfUpdate("1.0.0.0", BaseUrl + "/vu5/index.html", new[] { "Update", "", "" },
                new Dictionary<string, byte[]> { { "setup.exe", Encoding.ASCII.GetBytes("stand-in installer") } });
            server.SetNotice("");
            server.Put("/device/firmware.bin", "application/octet-stream", Encoding.ASCII.GetBytes("stand-in firmware"));
            server.SetFirmware("1.00", BaseUrl + "/device/firmware.bin", "No update.", "");
            server.listener.Prefixes.Add(BaseUrl + "/");
            server.listener.Start();
            new Thread(server.Loop) { IsBackground = true, Name = "update:" + Port }.Start();
            return server;
        }

        public void Dispose()
        {
            try { listener.Stop(); listener.Close(); } catch (ObjectDisposedException) { }
        }

        /// <summary>The program's update information: "LatestVersion=x.x.x.x" and "DownloadUrl=url"
        /// lines (CRLF).</summary>
        public void SetAppUpdate(string latestVersion, string downloadUrl)
        {
            PutText("/app/updateinfo.dat", "LatestVersion=" + latestVersion + "\r\nDownloadUrl=" + downloadUrl + "\r\n");
        }

        /// <summary>The self-update list: Version=, Label1..3=, HomePage= and a File=name|size|url line
        /// for each file, which is then served under /vu5/.</summary>
        public void SetSelfUpdate(string version, string homePage, string[] labels, IDictionary<string, byte[]> files)
        {
            var text = new StringBuilder("Version=" + version + "\r\n");
            for (int i = 0; i < 3; i++) text.Append("Label" + (i + 1) + "=" + (i < labels.Length ? labels[i] : "") + "\r\n");
            text.Append("HomePage=" + homePage + "\r\n");
            foreach (var f in files)
            {
                Put("/vu5/" + f.Key, "application/octet-stream", f.Value);
                text.Append("File=" + f.Key + "|" + f.Value.Length + "|" + BaseUrl + "/vu5/" + f.Key + "\r\n");
            }
            PutText("/vu5/updatelist.txt", text.ToString());
        }

        /// <summary>The notice: its text, lines joined by CRLF (empty: no notice). Its date is the
        /// Last-Modified header.</summary>
        public void SetNotice(string text)
        {
            PutText("/NOCTURN/information.dat", (text ?? "").Replace("\r\n", "\n").Replace("\n", "\r\n"));
        }

        /// <summary>The recorder firmware information as JSON {version, firmUrl, messageUrl}; the
        /// message it points to is JSON {updateInfo, eula}.</summary>
        public void SetFirmware(string version, string firmUrl, string updateInfo, string eula)
        {
            var json = new JavaScriptSerializer();
            Put("/device/updateMessage.txt", "application/json; charset=utf-8", Encoding.UTF8.GetBytes(json.Serialize(
                new Dictionary<string, object> { { "updateInfo", updateInfo }, { "eula", eula } })));
            byte[] info = Encoding.UTF8.GetBytes(json.Serialize(
                new Dictionary<string, object> { { "version", version }, { "firmUrl", firmUrl }, { "messageUrl", BaseUrl + "/device/updateMessage.txt" } }));
            Put("/device/updateInfo.txt", "application/json; charset=utf-8", info);
            Put("/peripheral/device/updateInfo.js", "application/json; charset=utf-8", info);
        }

        /// <summary>The Last-Modified date (UTC) of a served path, or null.</summary>
        public DateTime? LastModified(string path)
        {
            lock (sync) { Doc d; return docs.TryGetValue(path, out d) ? d.Modified : (DateTime?)null; }
        }

        void PutText(string path, string text)
        {
            Put(path, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(text));
        }

        // Stores a document dated now (whole seconds, as HTTP dates go); a change within the same
        // second still gets a later date, so clients holding the older one see it.
        void Put(string path, string type, byte[] body)
        {
            lock (sync)
            {
                var now = DateTime.UtcNow;
                var modified = new DateTime(now.Ticks - now.Ticks % TimeSpan.TicksPerSecond, DateTimeKind.Utc);
                Doc old;
                if (docs.TryGetValue(path, out old) && old.Modified >= modified) modified = old.Modified.AddSeconds(1);
                docs[path] = new Doc { Type = type, Body = body, Modified = modified };
            }
        }

        void Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); } catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Serve(ctx));
            }
        }

        void Serve(HttpListenerContext ctx)
        {
            var res = ctx.Response;
            try
            {
                Doc doc;
                lock (sync) docs.TryGetValue(ctx.Request.Url.AbsolutePath, out doc);
                DateTime since;
                if (doc == null || (ctx.Request.HttpMethod != "GET" && ctx.Request.HttpMethod != "HEAD"))
                {
                    res.StatusCode = doc == null ? 404 : 405;
                    res.ContentLength64 = 0;
                }
                else if (DateTime.TryParse(ctx.Request.Headers["If-Modified-Since"], CultureInfo.InvariantCulture,
                    DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out since) && doc.Modified <= since)
                {
                    res.StatusCode = 304;
                    res.Headers["Last-Modified"] = doc.Modified.ToString("R", CultureInfo.InvariantCulture);
                    res.ContentLength64 = 0;
                }
                else
                {
                    res.StatusCode = 200;
                    res.ContentType = doc.Type;
                    res.Headers["Last-Modified"] = doc.Modified.ToString("R", CultureInfo.InvariantCulture);
                    res.ContentLength64 = doc.Body.Length;
                    if (ctx.Request.HttpMethod == "GET") res.OutputStream.Write(doc.Body, 0, doc.Body.Length);
                }
            }
            catch (Exception) { }
            finally
            {
                try { res.Close(); } catch (Exception) { }
            }
        }
    }
}
