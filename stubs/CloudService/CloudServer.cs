// Stand-in for the cloud services on the CloudServiceHost setting: a small HTTP server on
// 127.0.0.1:64260 that answers, from state it holds, the future programme ranking of an area
// (/ranking/future.xml?area=, read by Obrinix.Data.DeviceManagement MfAssociateAgent for the popular programmes) and the
// metadata service's providers of a country and channels of a provider
// (/v2/rest/tv/country/{country}/provider.json, /v2/rest/tv/provider/{id}/channel.json).
// The seed matches the stand-in recorder's terrestrial channels and programmes, dated from
// today in Japan.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;

namespace Obrinix.Stubs.CloudService
{
    public sealed class CloudServer : IDisposable
    {
        public const int Port = 64260;
        public static readonly string BaseUrl = "http://127.0.0.1:" + Port;

        sealed class Provider
        {
            public string Id, Name, Country;
            public List<Channel> Channels = new List<Channel>();
        }

        sealed class Channel
        {
            public string Name, Num;
            public int ServiceId, TransportStreamId, OriginalNetworkId;
        }

        sealed class Ranked
        {
            public string Area, StationName, Title, Genre;
            public DateTimeOffset Start, End;
            public int Score;
        }

        static readonly TimeSpan Jst = TimeSpan.FromHours(9);
        readonly object sync = new object();
        readonly List<Provider> providers = new List<Provider>();
        readonly List<Ranked> ranking = new List<Ranked>();
        readonly HttpListener listener = new HttpListener();

        CloudServer() { }

        /// <summary>Seeds the state (one provider, Tokyo, and tomorrow's evening programmes of
        /// the stand-in recorder ranked there) and starts listening on 127.0.0.1:64260.</summary>
        public static CloudServer Start()
        {
            var server = new CloudServer();
            var tokyo = new Provider { Id = "1", Name = "東京", Country = "JPN" };
            tokyo.Channels.Add(new Channel { Name = "Standin One", Num = "11", ServiceId = 1024, TransportStreamId = 32736, OriginalNetworkId = 32736 });
            tokyo.Channels.Add(new Channel { Name = "Standin Two", Num = "21", ServiceId = 1032, TransportStreamId = 32737, OriginalNetworkId = 32736 });
            server.providers.Add(tokyo);
            var tomorrow = new DateTimeOffset(DateTimeOffset.UtcNow.ToOffset(Jst).Date.AddDays(1), Jst);
            server.ranking.Add(new Ranked { Area = "東京", StationName = "Standin Two", Title = "Football Live", Genre = "スポーツ", Start = tomorrow.AddHours(20), End = tomorrow.AddHours(21.5), Score = 92 });
            server.ranking.Add(new Ranked { Area = "東京", StationName = "Standin One", Title = "Mystery Drama", Genre = "ドラマ", Start = tomorrow.AddHours(20), End = tomorrow.AddHours(21), Score = 85 });
            server.ranking.Add(new Ranked { Area = "東京", StationName = "Standin Two", Title = "Quiz Night", Genre = "バラエティ", Start = tomorrow.AddHours(21), End = tomorrow.AddHours(22), Score = 61 });
            server.listener.Prefixes.Add(BaseUrl + "/");
            server.listener.Start();
            new Thread(server.Loop) { IsBackground = true, Name = "CloudServer" }.Start();
            return server;
        }

        public void Dispose()
        {
            try { listener.Close(); } catch (Exception) { }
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
                string type, body;
                lock (sync) body = Answer(ctx.Request.Url.AbsolutePath, ctx.Request.QueryString["area"], out type);
                res.StatusCode = body == null ? 404 : 200;
                var bytes = Encoding.UTF8.GetBytes(body ?? "");
                res.ContentType = type;
                res.ContentLength64 = bytes.Length;
                res.OutputStream.Write(bytes, 0, bytes.Length);
            }
            catch (Exception) { }
            finally
            {
                try { res.Close(); } catch (Exception) { }
            }
        }

        string Answer(string path, string area, out string type)
        {
            var parts = path.Trim('/').Split('/');
            type = "application/json; charset=utf-8";
            if (path == "/ranking/future.xml")
            {
                type = "application/xml; charset=utf-8";
                var xml = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\"?><schedules>");
                foreach (var r in ranking.Where(r => r.Area == area).OrderByDescending(r => r.Score))
                {
                    xml.AppendFormat(CultureInfo.InvariantCulture,
                        "<schedule analogStationName=\"{0}\" startedAt=\"{1:yyyy-MM-ddTHH:mm:sszzz}\" endedAt=\"{2:yyyy-MM-ddTHH:mm:sszzz}\"><program analogGenreName=\"{3}\"><title>{4}</title></program><popularity score=\"{5}\"/></schedule>",
                        SecurityElement.Escape(r.StationName), r.Start, r.End, SecurityElement.Escape(r.Genre), SecurityElement.Escape(r.Title), r.Score);
                }
                return xml.Append("</schedules>").ToString();
            }
            var json = new JavaScriptSerializer();
            if (parts.Length == 6 && path.StartsWith("/v2/rest/tv/country/") && parts[5] == "provider.json")
            {
                return json.Serialize(new { items = providers.Where(p => p.Country == parts[4]).Select(p => new { id = p.Id, name = p.Name, type = "terrestrial" }) });
            }
            var provider = parts.Length == 6 && path.StartsWith("/v2/rest/tv/provider/") && parts[5] == "channel.json" ? providers.Find(p => p.Id == parts[4]) : null;
            if (provider != null)
            {
                return json.Serialize(new { items = provider.Channels.Select(c => new { name = c.Name, num = c.Num, serviceId = c.ServiceId, transportStreamId = c.TransportStreamId, originalNetworkId = c.OriginalNetworkId }) });
            }
            return null;
        }
    }
}
