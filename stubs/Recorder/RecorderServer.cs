// Stand-in for the TV recorder device: a small HTTP server on 127.0.0.1 that answers the recorder's
// Web API (ports 64210 and 64220, UPnP on 64230; paths as Obrinix.Common's WebApi request classes name them) and a UPnP
// MediaServer (device description and ContentDirectory Browse) from state it holds, seeded from
// recorder-data.json (also the CS notices, which boardListGet and boardMessageGet answer). POSTs change the held state.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;

namespace Obrinix.Stubs.Recorder
{
    using Obj = Dictionary<string, object>;

    public sealed partial class RecorderServer : IDisposable
    {
        public const int WebApiPort = 64210;
        public const int NvrPort = 64220;
        public const int UpnpPort = 64230;

        static readonly JavaScriptSerializer Json = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };
        static readonly TimeSpan Jst = TimeSpan.FromHours(9);

        readonly object sync = new object();
        readonly List<HttpListener> listeners = new List<HttpListener>();
        readonly Obj data;
        readonly Dictionary<string, int[]> jobs = new Dictionary<string, int[]>(); // progress key -> {step}
        TimeSpan clockOffset = TimeSpan.Zero;
        uint genTimer, genRec, genNg, systemUpdateId = 1;
        int nextId = 6000;
        readonly Dictionary<string, int> raised = new Dictionary<string, int>(); // reservation id -> when its priority was raised

        // Each stand-in starts its list generations above those of every earlier one in this process
        // (a recorder's counters only go up), so a client that polled an earlier stand-in never takes
        // a list of this one for the one it saw.
        static int generationBase;

        RecorderServer(Obj data) { this.data = data; genTimer = genRec = genNg = (uint)Interlocked.Add(ref generationBase, 1000); }

        /// <summary>Loads the seed (the given file, else the shipped recorder-data.json) and starts
        /// listening on 127.0.0.1:64210 and 127.0.0.1:64220 (Web API), 127.0.0.1:64230 (UPnP).</summary>
        public static RecorderServer Start(string dataFile = null)
        {
            var server = new RecorderServer(LoadData(dataFile));
            server.RecomputeConflicts();
            foreach (var port in new[] { WebApiPort, NvrPort, UpnpPort })
            {
                var l = new HttpListener();
                l.Prefixes.Add("http://127.0.0.1:" + port + "/");
                l.Start();
                server.listeners.Add(l);
                var t = new Thread(() => server.Loop(l, port)) { IsBackground = true, Name = "recorder:" + port };
                t.Start();
            }
            return server;
        }

        public void Dispose()
        {
            foreach (var l in listeners) { try { l.Stop(); l.Close(); } catch (ObjectDisposedException) { } }
            listeners.Clear();
        }

        // ---- state accessors for tests (copies, as JSON-shaped dictionaries) ----
        public IList<Obj> Titles { get { lock (sync) return List("titles").Cast<Obj>().ToList(); } }
        public IList<Obj> Reservations { get { lock (sync) return List("reservations").Cast<Obj>().ToList(); } }
        public IList<Obj> FailedRecordings { get { lock (sync) return List("failed").Cast<Obj>().ToList(); } }
        /// <summary>A status section by its Get path name, e.g. "boxNameGet".</summary>
        public Obj Status(string name) { lock (sync) return new Obj(Section(name)); }

        static Obj LoadData(string dataFile)
        {
            string text;
            if (dataFile != null) text = File.ReadAllText(dataFile, Encoding.UTF8);
            else
            {
                var beside = Path.Combine(Path.GetDirectoryName(typeof(RecorderServer).Assembly.Location) ?? ".", "recorder-data.json");
                if (File.Exists(beside)) text = File.ReadAllText(beside, Encoding.UTF8);
                else using (var s = typeof(RecorderServer).Assembly.GetManifestResourceStream("recorder-data.json"))
                using (var r = new StreamReader(s, Encoding.UTF8)) text = r.ReadToEnd();
            }
            var d = (Obj)Mutable(Json.DeserializeObject(text));
            // Moves every seeded date by whole days so the seed is "today" (in the recorder's time,
            // JST) whenever it is loaded.
            int shift = (int)(DateTimeOffset.UtcNow.ToOffset(Jst).Date - DateTime.Parse((string)d["baseDate"], CultureInfo.InvariantCulture)).TotalDays;
            foreach (var key in new[] { "events", "titles", "reservations", "failed" })
                foreach (Obj o in (List<object>)d[key])
                    foreach (var f in new[] { "startDateTime", "scheduledStartDateTime" })
                        if (o.ContainsKey(f)) o[f] = Iso(ParseTime((string)o[f]).AddDays(shift));
            return d;
        }

        static object Mutable(object o)
        {
            if (o is Dictionary<string, object> d) return d.ToDictionary(p => p.Key, p => Mutable(p.Value));
            if (o is object[] a) return a.Select(Mutable).ToList();
            if (o is System.Collections.ArrayList al) return al.Cast<object>().Select(Mutable).ToList();
            return o;
        }

        // ---- HTTP plumbing ----
        void Loop(HttpListener l, int port)
        {
            while (l.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = l.GetContext(); } catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Serve(ctx, port));
            }
        }

        sealed class Reply
        {
            public int Code = 200;
            public string Type = "application/json; charset=utf-8";
            public byte[] Body = new byte[0];
            public static Reply JsonOf(object o) => new Reply { Body = Encoding.UTF8.GetBytes(Json.Serialize(o)) };
            public static Reply Bin(byte[] b) => new Reply { Type = "application/binary", Body = b };
            public static Reply Xml(string x) => new Reply { Type = "text/xml; charset=\"utf-8\"", Body = Encoding.UTF8.GetBytes(x) };
            public static Reply Status(int code) => new Reply { Code = code, Type = "text/plain", Body = Encoding.UTF8.GetBytes(code.ToString()) };
        }

        void Serve(HttpListenerContext ctx, int port)
        {
            Reply reply;
            try
            {
                var req = ctx.Request;
                byte[] body;
                using (var ms = new MemoryStream()) { req.InputStream.CopyTo(ms); body = ms.ToArray(); }
                var q = ParseForm(req.Url.Query.TrimStart('?'));
                if (req.HttpMethod == "POST" && (req.ContentType ?? "").StartsWith("application/x-www-form-urlencoded"))
                    foreach (var p in ParseForm(Encoding.UTF8.GetString(body))) q[p.Key] = p.Value;
                var path = req.Url.AbsolutePath;
                if (path.StartsWith("/upnp/") != (port == UpnpPort) || (port != UpnpPort && IsNvrPortPath(path) != (port == NvrPort))) reply = Reply.Status(404);
                else lock (sync) reply = Route(req.HttpMethod, path, q, body) ?? Reply.Status(404);
            }
            catch (Exception ex)
            {
                reply = new Reply { Code = 500, Body = Encoding.UTF8.GetBytes(Json.Serialize(new Obj { { "errorcode", 1 }, { "message", ex.Message } })) };
            }
            try
            {
                ctx.Response.StatusCode = reply.Code;
                ctx.Response.ContentType = reply.Type;
                ctx.Response.ContentLength64 = reply.Body.Length;
                ctx.Response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
                ctx.Response.Close();
            }
            catch (Exception) { }
        }

        static bool IsNvrPortPath(string path) =>
            path.StartsWith("/schedule/")
            || path == "/recorded/titleListGet" || path == "/recorded/titleUpdate" || path == "/recorded/titleDelete"
            || path == "/recorded/recordedContentResumePositionSet" || path.StartsWith("/recorded/recordedContentChp");

        static Dictionary<string, string> ParseForm(string s)
        {
            var d = new Dictionary<string, string>();
            foreach (var part in s.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int i = part.IndexOf('=');
                string k = i < 0 ? part : part.Substring(0, i), v = i < 0 ? "" : part.Substring(i + 1);
                d[Uri.UnescapeDataString(k.Replace('+', ' '))] = Uri.UnescapeDataString(v.Replace('+', ' '));
            }
            return d;
        }

        // ---- routing ----
        Reply Route(string method, string path, Dictionary<string, string> q, byte[] body)
        {
            if (path.StartsWith("/upnp/")) return Upnp(method, path, body);
            if (method == "POST" && path == "/chEpg/EPGGet") return Reply.Bin(EpgGet(body));
            if (method == "GET" && path == "/status/EPGVersionInfoGet") return Reply.Bin(EpgVersionInfo(Int(q, "broadcastingType")));
            if (method == "GET" && path == "/chEpg/EITPFGet") return Reply.Bin(EitPf(Int(q, "networkId"), Int(q, "transportStreamId"), Int(q, "serviceId")));
            var r = (method == "GET" ? Get(path, q) : Post(path, q));
            return r == null ? null : Reply.JsonOf(r);
        }

        Obj Ok(params object[] kv)
        {
            var o = new Obj { { "errorcode", 0 } };
            for (int i = 0; i + 1 < kv.Length; i += 2) o[(string)kv[i]] = kv[i + 1];
            return o;
        }
        static Obj Fail(int code = 1) => new Obj { { "errorcode", code } };

        Obj Get(string path, Dictionary<string, string> q)
        {
            string name = path.Substring(path.LastIndexOf('/') + 1);
            switch (path)
            {
                case "/status/boxStatusListGet": return BoxStatus();
                case "/status/currDateGet": return Ok("currDate", Now().ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture), "type", 1);
                case "/status/channelListGet":
                    {
                        var chs = List("channels").Cast<Obj>().Where(c => Int(c, "broadcastingType") == Int(q, "broadcastingType")).ToList();
                        return Ok("number", chs.Count, "channel", chs);
                    }
                case "/status/channelInfoGet":
                    {
                        var c = FindChannel(Int(q, "networkId"), Int(q, "transportStreamId"), Int(q, "serviceId"));
                        if (c == null) return Fail();
                        return Ok("channel", new Obj {
                            { "networkId", c["networkId"] }, { "transportStreamId", c["transportStreamId"] }, { "serviceId", c["serviceId"] },
                            { "networkName", "" }, { "remoteControlKeyId", c["remoteControlKeyId"] }, { "tsName", c["serviceName"] },
                            { "EITFlag", 1 }, { "EITScheduleFlag", 1 }, { "EITPresentFollowingFlag", 1 }, { "freeCAMode", c["freeCAMode"] },
                            { "channelNumber", c["channelNumber"] }, { "branchNumber", c["branchNumber"] },
                            { "service", new Obj { { "serviceType", c["serviceType"] }, { "servceProviderName", "" }, { "serviceName", c["serviceName"] } } } });
                    }
                case "/status/channelContractInfoGet":
                    {
                        var c = FindChannel(Int(q, "networkId"), Int(q, "transportStreamId"), Int(q, "serviceId"));
                        return c == null ? Fail() : Ok("contract", c["contract"]);
                    }
                case "/status/boardListGet":
                    {
                        // The CS notices of the network asked for, without their text.
                        var l = Boards(q).Select(b => new Obj { { "networkId", b["networkId"] }, { "informationId", b["informationId"] },
                            { "informationType", b["informationType"] }, { "title", b["title"] } }).ToList();
                        return Ok("number", l.Count, "board", l);
                    }
                case "/status/boardMessageGet":
                    {
                        var b = Boards(q).FirstOrDefault(x => Int(x, "informationId") == Int(q, "informationId"));
                        return b == null ? Fail() : Ok("board", new Obj { { "networkId", b["networkId"] }, { "informationId", b["informationId"] },
                            { "informationType", b["informationType"] }, { "text", b["text"] } });
                    }
                case "/status/recNgListGet": return Ok("number", List("failed").Count, "item", List("failed"));
                case "/status/HDDListGet":
                    {
                        var l = Hdds().Select(h => new Obj { { "id", h["id"] }, { "internalFlag", h["internalFlag"] }, { "mountStatus", h["mountStatus"] }, { "registerFlag", h["registerFlag"] } }).ToList();
                        return Ok("number", l.Count, "HDD", l);
                    }
                case "/status/HDDInfoGet":
                    {
                        var h = Hdds().FirstOrDefault(x => Int(x, "id") == Int(q, "id"));
                        return h == null ? Fail() : Ok("HDD", h);
                    }
                case "/status/HDDInfoListGetForBdr": { var l = Hdds(); return Ok("number", l.Count, "HDD", l); }
                case "/status/DMPInfoGet":
                    {
                        var m = Items("DMPListGet", "dmp").FirstOrDefault(x => Str(x, "macAddr") == Str(q, "macAddr"));
                        return m == null ? Fail() : Ok("dmp", m);
                    }
                case "/status/mailInfoGet":
                    {
                        var m = FindMail(q);
                        return m == null ? Fail() : Ok("mail", m);
                    }
                case "/recorded/titleListGet": return TitleList(q);
                case "/schedule/reservedListGet": return ReservedList(q);
                case "/schedule/conflictListGet":
                    {
                        var s = ParseTime(Str(q, "startDateTime"));
                        var hits = Overlapping(s, s.AddSeconds(Int(q, "duration")), null);
                        var items = hits.Count >= Int(data, "tuners") ? hits.Select(r => new Obj {
                            { "id", r["id"] }, { "title", r["title"] }, { "startDateTime", r["startDateTime"] }, { "duration", r["duration"] },
                            { "broadcastingType", r["broadcastingType"] }, { "serviceId", r["serviceId"] }, { "eventId", r["eventId"] } }).ToList() : new List<Obj>();
                        return Ok("item", items);
                    }
                case "/schedule/reservedInfoBitrateGet":
                    return Ok("DTTBbitrateDRHD", 2176, "DTTBbitrateDRSD", 1280, "DTTBbitrateSRHD", 768, "DTTBbitrateSRSD", 256,
                              "BSbitrateDRHD", 3072, "BSbitrateDRSD", 1536, "BSbitrateSRHD", 1024, "BSbitrateSRSD", 384,
                              "CSbitrateDRHD", 3072, "CSbitrateDRSD", 1536, "CSbitrateSRHD", 768, "CSbitrateSRSD", 384,
                              "mobileBitrate", 256, "thumbnailBitrate", 168);
                case "/config/channelScanProgressGet": return Progress("channelScan");
                case "/config/initializeProgressGet": return Progress("initialize");
                case "/config/internalHDDInitializeProgressGet": return Progress("internalHDDInitialize");
                case "/config/HDDRegisterProgressGet": return Progress("HDDRegister");
                case "/config/updateProgressGet": { var p = Progress("update"); p["reason"] = 0; return p; }
                case "/config/completelyInitialize":
                case "/config/LEDControl":
                    return Ok();
            }
            // Plain status reads: the held section named after the path, with errorcode and counts.
            if (path.StartsWith("/status/") && Sections().ContainsKey(name))
            {
                var o = Ok();
                foreach (var p in Section(name)) o[p.Key] = p.Value;
                var arr = Section(name).Values.OfType<List<object>>().FirstOrDefault();
                if (arr != null) o["number"] = arr.Count;
                return o;
            }
            return null;
        }

        // Config sets that write fields of one held status section: set path name -> section name.
        static readonly Dictionary<string, string> SetTargets = new Dictionary<string, string>
        {
            { "boxNameSet", "boxNameGet" }, { "networkIfInfoSet", "networkIfInfoGet" }, { "parentalRatingInfoSet", "parentalRatingInfoGet" },
            { "areaInfoSet", "areaInfoGet" }, { "bsPowerSupplySet", "bsPowerSupplyGet" }, { "downloadingPermissionSet", "downloadingPermissionGet" },
            { "eventRelayInfoSet", "eventRelayInfoGet" }, { "HDDPowerSavingModeSet", "HDDPowerSavingModeGet" },
            { "DMPAutoRegisterInfoSet", "DMPAutoRegisterInfoGet" }, { "NASNameSet", "NASInfoGet" }, { "NASEnableSet", "NASInfoGet" },
            { "NASWorkgroupSet", "NASInfoGet" },
        };

        // POSTs that the device only acknowledges (they start or stop something the stand-in does not model).
        static readonly HashSet<string> Acks = new HashSet<string>
        {
            "/chEpg/EPGStoreStart", "/chEpg/EPGStoreStop", "/config/PINVerify", "/config/remoteRegister",
            "/status/channelPhysicalInfoGetStart", "/status/channelPhysicalInfoGetStop",
            "/status/boardListGetStart", "/status/boardListGetStop", "/status/boardMessageGetStart", "/status/boardMessageGetStop",
            "/config/DLNAMediaServerIconSet", "/config/additionalInfoSet", "/log/logFileClear",
        };

        Obj Post(string path, Dictionary<string, string> q)
        {
            string name = path.Substring(path.LastIndexOf('/') + 1);
            if (path.StartsWith("/config/") && SetTargets.TryGetValue(name, out var target))
            {
                var sec = Section(target);
                foreach (var p in q) if (sec.ContainsKey(p.Key)) sec[p.Key] = Typed(sec[p.Key], p.Value);
                return Ok();
            }
            if (Acks.Contains(path)) return Ok();
            switch (path)
            {
                case "/recorded/titleUpdate":
                    {
                        var t = Find("titles", Str(q, "id"));
                        if (t == null) return Fail();
                        if (q.ContainsKey("title")) t["title"] = q["title"];
                        if (q.ContainsKey("protectFlag")) t["protectFlag"] = Int(q, "protectFlag");
                        if (q.ContainsKey("newFlag")) t["newFlag"] = Int(q, "newFlag");
                        genRec++; systemUpdateId++;
                        return Ok("id", t["id"]);
                    }
                case "/recorded/titleDelete":
                    {
                        var t = Find("titles", Str(q, "id"));
                        if (t == null || Int(t, "protectFlag") != 0) return Fail();
                        List("titles").Remove(t);
                        genRec++; systemUpdateId++;
                        return Ok("id", t["id"]);
                    }
                case "/recorded/recordedContentResumePositionSet":
                    {
                        var t = Find("titles", Str(q, "id"));
                        if (t == null) return Fail();
                        t["resumePosition"] = long.Parse(Str(q, "position"), CultureInfo.InvariantCulture);
                        return Ok();
                    }
                case "/schedule/reservedInfoCreate": return CreateReservation(q);
                case "/schedule/reservedInfoUpdate":
                    {
                        var r = Find("reservations", Str(q, "id"));
                        if (r == null) return Fail();
                        if (q.ContainsKey("quality")) r["quality"] = Int(q, "quality");
                        if (q.ContainsKey("conditionId")) r["conditionId"] = q["conditionId"];
                        if (q.ContainsKey("storageId")) r["storageId"] = Int(q, "storageId");
                        if (Int(q, "priorityChange") == 1) raised[Str(r, "id")] = raised.Count + 1;
                        genTimer++; RecomputeConflicts();
                        return Ok("mediaRemainAlertID", 0, "priority", r["priority"], "id", r["id"]);
                    }
                case "/schedule/reservedInfoDelete":
                    {
                        var r = Find("reservations", Str(q, "id"));
                        if (r == null) return Fail();
                        List("reservations").Remove(r);
                        genTimer++; RecomputeConflicts();
                        return Ok("id", r["id"]);
                    }
                case "/config/recNgListDelete":
                    {
                        var f = Find("failed", Str(q, "id"));
                        if (f == null) return Fail();
                        List("failed").Remove(f);
                        genNg++;
                        return Ok("id", f["id"]);
                    }
                case "/config/parentalRatingPasswordSet":
                    {
                        var sec = Section("parentalRatingPasswordGet");
                        if (Str(sec, "password") != Str(q, "oldPassword")) return Fail();
                        sec["password"] = Str(q, "newPassword");
                        return Ok();
                    }
                case "/config/finishSetup": Section("isFinishSetup")["finishSetUpFlag"] = 1; return Ok();
                case "/config/currDateSet":
                    clockOffset = DateTime.ParseExact(Str(q, "currDate"), "yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture) - DateTime.Now;
                    return Ok();
                case "/config/NASSharedNameSet":
                    {
                        var s = Items("NASInfoGet", "shared").FirstOrDefault(x => Int(x, "id") == Int(q, "id"));
                        if (s == null) return Fail();
                        s["sharedName"] = Str(q, "sharedName");
                        return Ok();
                    }
                case "/config/DMPRegister":
                case "/config/DMPRelease":
                    {
                        var list = (List<object>)Section("DMPListGet")["dmp"];
                        var m = list.Cast<Obj>().FirstOrDefault(x => Str(x, "macAddr") == Str(q, "macAddr"));
                        if (m == null && name == "DMPRelease") return Fail();
                        if (m == null) list.Add(m = new Obj { { "macAddr", Str(q, "macAddr") }, { "name", "" } });
                        m["registerFlag"] = name == "DMPRegister" ? 1 : 0;
                        return Ok();
                    }
                case "/config/dtcpipClientStop": return RemoveItem("dtcpipClientListGet", "client", x => Int(x, "id") == Int(q, "id"));
                case "/config/remoteRelease": return RemoveItem("remoteListGet", "remote", x => Str(x, "id") == Str(q, "id"));
                case "/config/mailDelete": { var m = FindMail(q); return m == null ? Fail() : RemoveItem("mailListGet", "mail", x => x == m); }
                case "/config/mailReadFlagSet": { var m = FindMail(q); if (m == null) return Fail(); m["readFlag"] = 1; return Ok(); }
                case "/status/remoteInfoGet":
                    {
                        var m = Items("remoteListGet", "remote").FirstOrDefault(x => Str(x, "id") == Str(q, "id"));
                        return m == null ? Fail() : Ok("remote", m);
                    }
                case "/config/channelScanStart": StartJob("channelScan"); return Ok();
                case "/config/channelScanCancel": jobs.Remove("channelScan"); return Ok();
                case "/config/initialize": StartJob("initialize"); return Ok();
                case "/config/updateFileDownload": StartJob("update"); return Ok();
                case "/config/internalHDDInitialize":
                    List("titles").Clear(); genRec++; systemUpdateId++;
                    StartJob("internalHDDInitialize"); return Ok();
                case "/config/HDDRegister":
                case "/config/HDDRelease":
                    {
                        var h = Hdds().FirstOrDefault(x => Int(x, "id") == Int(q, "id"));
                        if (h == null) return Fail();
                        h["registerFlag"] = name == "HDDRegister" ? 1 : 0;
                        if (q.ContainsKey("name")) h["name"] = q["name"];
                        if (name == "HDDRegister") StartJob("HDDRegister");
                        return Ok();
                    }
            }
            return null;
        }

        // ---- recorded titles and reservations ----
        Obj TitleList(Dictionary<string, string> q)
        {
            var all = List("titles").Cast<Obj>().Where(t => Int(t, "storageId") == Int(q, "searchCriteria"))
                .OrderByDescending(t => ParseTime(Str(t, "startDateTime"))).ToList();
            var page = Page(all, q).Select(t => Shaped(t, q)).ToList();
            return Ok("totalMatches", all.Count, "numberReturned", page.Count, "item", page);
        }

        Obj ReservedList(Dictionary<string, string> q)
        {
            var all = List("reservations").Cast<Obj>().OrderBy(r => ParseTime(Str(r, "startDateTime"))).ToList();
            var page = Page(all, q).Select(r => Shaped(r, q)).ToList();
            return Ok("totalMatches", all.Count, "numberReturned", page.Count, "item", page);
        }

        static IEnumerable<Obj> Page(List<Obj> all, Dictionary<string, string> q)
        {
            long start = Int(q, "startingIndex"), count = q.ContainsKey("requestedCount") ? long.Parse(q["requestedCount"], CultureInfo.InvariantCulture) : 0;
            return all.Skip((int)start).Take(count <= 0 || count > int.MaxValue ? int.MaxValue : (int)count);
        }

        static Obj Shaped(Obj item, Dictionary<string, string> q)
        {
            var o = new Obj(item);
            if (Int(q, "withDescriptionLong") == 0) o.Remove("descriptionLong");
            if (Int(q, "withUserData") == 0) o.Remove("userData");
            return o;
        }

        Obj CreateReservation(Dictionary<string, string> q)
        {
            int sid = Int(q, "serviceId"), eid = Int(q, "eventId");
            var ch = List("channels").Cast<Obj>().FirstOrDefault(c => Int(c, "serviceId") == sid && Int(c, "broadcastingType") == Int(q, "broadcastingType"));
            if (ch == null || !q.ContainsKey("startDateTime")) return Fail();
            var ev = List("events").Cast<Obj>().FirstOrDefault(e => Int(e, "serviceId") == sid && Int(e, "eventId") == eid);
            var r = new Obj
            {
                { "id", (nextId++).ToString(CultureInfo.InvariantCulture) }, { "title", Str(q, "title") ?? (ev == null ? "" : Str(ev, "title")) },
                { "description", ev == null ? "" : Str(ev, "description") }, { "descriptionLong", "" },
                { "startDateTime", Iso(ParseTime(q["startDateTime"])) }, { "duration", Int(q, "duration") }, { "conditionId", Str(q, "conditionId") ?? "" },
                { "estimatedSize", Int(q, "duration") * 2176 / 8 }, { "quality", Int(q, "quality") }, { "channelName", ch["serviceName"] },
                { "channelNumber", ch["channelNumber"] }, { "broadcastingType", Int(q, "broadcastingType") }, { "serviceId", sid }, { "eventId", eid },
                { "genre", ev != null && ev.ContainsKey("genre") ? ev["genre"] : new List<object>() }, { "captionInfo", 0 }, { "componentType", 179 },
                { "conflictId", 0 }, { "mediaRemainAlertId", 0 }, { "creatorId", Int(q, "creatorId") }, { "storageId", Int(q, "storageId") },
                { "recordingFlag", 0 }, { "priority", "" }, { "userData", "" }, { "parentalRate", Int(q, "parentalId") },
            };
            List("reservations").Add(r);
            genTimer++; RecomputeConflicts();
            return Ok("id", r["id"], "mediaRemainAlertId", 0, "priority", r["priority"]);
        }

        /// <summary>Numbers reservations by start time (priority; at the same start, the one raised
        /// last comes first) and marks those that find every tuner taken by earlier overlapping
        /// ones with conflictId 2.</summary>
        void RecomputeConflicts()
        {
            var list = List("reservations").Cast<Obj>().OrderBy(r => ParseTime(Str(r, "startDateTime")))
                .ThenByDescending(r => raised.TryGetValue(Str(r, "id"), out var n) ? n : 0).ThenBy(r => Str(r, "id")).ToList();
            for (int i = 0; i < list.Count; i++)
            {
                var s = ParseTime(Str(list[i], "startDateTime"));
                int busy = list.Take(i).Count(o => Int(o, "conflictId") < 2 && Overlaps(o, s, s.AddSeconds(Int(list[i], "duration"))));
                list[i]["conflictId"] = busy >= Int(data, "tuners") ? 2 : 0;
                list[i]["priority"] = (i + 1).ToString(CultureInfo.InvariantCulture);
            }
        }

        List<Obj> Overlapping(DateTimeOffset s, DateTimeOffset e, Obj except) =>
            List("reservations").Cast<Obj>().Where(r => r != except && Overlaps(r, s, e)).ToList();

        static bool Overlaps(Obj r, DateTimeOffset s, DateTimeOffset e)
        {
            var rs = ParseTime(Str(r, "startDateTime"));
            return rs < e && s < rs.AddSeconds(Int(r, "duration"));
        }

        Obj BoxStatus()
        {
            var o = Ok();
            foreach (var p in (Obj)data["boxStatus"]) o[p.Key] = p.Value;
            var now = Now();
            var upcoming = List("reservations").Cast<Obj>().Where(r => ParseTime(Str(r, "startDateTime")).AddSeconds(Int(r, "duration")) > now)
                .OrderBy(r => ParseTime(Str(r, "startDateTime"))).ToList();
            var cur = upcoming.FirstOrDefault(r => ParseTime(Str(r, "startDateTime")) <= now);
            var next = upcoming.FirstOrDefault(r => ParseTime(Str(r, "startDateTime")) > now);
            o["tvTimerInfoStatus"] = new Obj { { "nowId", cur == null ? "" : cur["id"] }, { "nextId", next == null ? "" : next["id"] } };
            Func<uint, Obj> g = n => new Obj { { "generation", n } };
            foreach (var k in new[] { "dtvChannelList", "bsChannelList", "csChannelList", "EMMMail", "boardListCS1", "boardListCS2",
                                      "boardMessageCS1", "boardMessageCS2", "dtvChannelLogo", "bsChannelLogo", "csChannelLogo" })
                o[k] = g(1);
            o["tvTimerList"] = g(genTimer); o["recContentsList"] = g(genRec); o["recNgList"] = g(genNg);
            return o;
        }

        // ---- small helpers ----
        List<Obj> Hdds()
        {
            var hdds = List("hdd").Cast<Obj>().ToList();
            foreach (var h in hdds)
            {
                long used = List("titles").Cast<Obj>().Where(t => Int(t, "storageId") == Int(h, "id"))
                    .Sum(t => Convert.ToInt64(((Obj)t["containerSize"])["main"], CultureInfo.InvariantCulture));
                long total = Convert.ToInt64(h["totalVolumeSize"], CultureInfo.InvariantCulture);
                h["usedVolumeSize"] = used; h["freeVolumeSize"] = total - used;
            }
            return hdds;
        }

        void StartJob(string key) => jobs[key] = new[] { 0 };

        Obj Progress(string key)
        {
            var p = (Obj)data["progress"];
            if (!jobs.TryGetValue(key, out var step)) return Ok("status", p["complete"], "completePercent", 100);
            int steps = Int(p, "steps");
            step[0] = Math.Min(step[0] + 1, steps);
            return Ok("status", step[0] >= steps ? p["complete"] : p["executing"], "completePercent", 100 * step[0] / steps);
        }

        Obj FindMail(Dictionary<string, string> q) => Items("mailListGet", "mail").FirstOrDefault(m =>
            Int(m, "cardId") == Int(q, "cardId") && Int(m, "caBroadcasterGroupId") == Int(q, "caBroadcasterGroupId") && Int(m, "messageId") == Int(q, "messageId"));

        Obj RemoveItem(string section, string key, Func<Obj, bool> match)
        {
            var list = (List<object>)Section(section)[key];
            var hit = list.Cast<Obj>().FirstOrDefault(match);
            if (hit == null) return Fail();
            list.Remove(hit);
            return Ok();
        }

        IEnumerable<Obj> Boards(Dictionary<string, string> q) => List("boards").Cast<Obj>().Where(b => Int(b, "networkId") == Int(q, "networkId"));

        Obj FindChannel(int nid, int tsid, int sid) => List("channels").Cast<Obj>().FirstOrDefault(c =>
            Int(c, "networkId") == nid && Int(c, "transportStreamId") == tsid && Int(c, "serviceId") == sid);

        Obj Find(string list, string id) => List(list).Cast<Obj>().FirstOrDefault(o => Str(o, "id") == id);
        List<object> List(string key) => (List<object>)data[key];
        Obj Sections() => (Obj)data["status"];
        Obj Section(string name) => (Obj)Sections()[name];
        IEnumerable<Obj> Items(string section, string key) => ((List<object>)Section(section)[key]).Cast<Obj>();
        DateTimeOffset Now() => new DateTimeOffset(DateTime.Now + clockOffset).ToOffset(Jst);

        static object Typed(object old, string v)
        {
            if (old is string || old == null) return v;
            long n;
            return long.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out n) ? (object)n : v;
        }

        static string Str(IDictionary<string, object> o, string k) => o.TryGetValue(k, out var v) && v != null ? Convert.ToString(v, CultureInfo.InvariantCulture) : null;
        static string Str(Dictionary<string, string> q, string k) => q.TryGetValue(k, out var v) ? v : null;
        static int Int(IDictionary<string, object> o, string k) => o.TryGetValue(k, out var v) && v != null ? Convert.ToInt32(v, CultureInfo.InvariantCulture) : 0;
        static int Int(Dictionary<string, string> q, string k) => q.TryGetValue(k, out var v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out var n) ? n : 0;
        static DateTimeOffset ParseTime(string s) => DateTimeOffset.Parse(s, CultureInfo.InvariantCulture);
        static string Iso(DateTimeOffset t) => t.ToString("yyyy-MM-dd'T'HH:mm:sszzz", CultureInfo.InvariantCulture);
    }
}
