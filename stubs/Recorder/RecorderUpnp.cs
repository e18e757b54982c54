// Stand-in for the TV recorder device: its UPnP MediaServer side on port 64230 — the device
// description (/upnp/device.xml, with the recorder's MAC address), the ContentDirectory service description
// (/upnp/ContentDirectory.xml) and the standard ContentDirectory:1 SOAP control
// (/upnp/control/ContentDirectory: Browse, GetSystemUpdateID, GetSearchCapabilities,
// GetSortCapabilities), answering DIDL-Lite built from the held titles and channels.
// Tree (containers found by dc:title): "0" root > "video" ビデオ > "video/all" すべて (the recordings,
// "rec/id=<title id>", the form Obrinix.Data.Agent reads a record's id from), "video/genre" ジャンル, "live" ライブチューナ > "live/td" 地上デジタル, "live/bs"
// ＢＳデジタル, "live/cs" １１０度ＣＳ (the channels, "ch/svid=<service id, hexadecimal>"). Items carry arib:objectType and a
// DTCP-IP protocolInfo with DLNA.ORG_PN (a recording's res seekable, with an allowedUse naming MOVE and its copy
// count; a channel's a live stream's); a channel's upnp:channelNr is remote key * 10000 + channel number * 10 + branch number.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security;
using System.Text;
using System.Xml.Linq;

namespace Obrinix.Stubs.Recorder
{
    using Obj = Dictionary<string, object>;

    public sealed partial class RecorderServer
    {
        const string CdsType = "urn:schemas-upnp-org:service:ContentDirectory:1";
        static readonly string Base = "http://127.0.0.1:" + UpnpPort;

        Reply Upnp(string method, string path, byte[] body)
        {
            if (method == "GET" && path == "/upnp/device.xml") return Reply.Xml(DeviceXml());
            if (method == "GET" && path == "/upnp/ContentDirectory.xml") return Reply.Xml(Scpd);
            if (method == "POST" && path == "/upnp/control/ContentDirectory") return Control(body);
            return null;
        }

        // The model name that Obrinix.Data.Agent takes for a network recorder: its own constant, read from the program beside this stand-in.
        static string ModelName => (string)Type.GetType("Obrinix.Data.Agent.PxDevice, Obrinix.Data.Agent", true)
            .GetField("NvrDeviceModelName", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetRawConstantValue();

        /// <summary>
        /// Only ContentDirectory is listed in serviceList, unlike a MediaServer:1 device, whose
        /// device template also requires a ConnectionManager service.
        /// </summary>
        string DeviceXml() =>
            "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" +
            "<root xmlns=\"urn:schemas-upnp-org:device-1-0\"><specVersion><major>1</major><minor>0</minor></specVersion>" +
            "<URLBase>" + Base + "/</URLBase><device>" +
            "<deviceType>urn:schemas-upnp-org:device:MediaServer:1</deviceType>" +
            "<friendlyName>" + Esc(Str(Section("boxNameGet"), "name") ?? Str(data, "friendlyName")) + "</friendlyName>" +
            "<manufacturer>" + Esc(Str(data, "manufacturer")) + "</manufacturer>" +
            "<modelName>" + Esc(ModelName) + "</modelName>" +
            "<UDN>" + Esc(Str(data, "udn")) + "</UDN>" +
            "<macAddress>" + Esc(Str(Section("networkIfInfoGet"), "macAddr")) + "</macAddress>" +
            "<serviceList><service><serviceType>" + CdsType + "</serviceType>" +
            "<serviceId>urn:upnp-org:serviceId:ContentDirectory</serviceId>" +
            "<SCPDURL>/upnp/ContentDirectory.xml</SCPDURL><controlURL>/upnp/control/ContentDirectory</controlURL>" +
            "<eventSubURL>/upnp/event/ContentDirectory</eventSubURL></service></serviceList></device></root>";

        static string Arg(string name, string dir, string state) =>
            "<argument><name>" + name + "</name><direction>" + dir + "</direction><relatedStateVariable>" + state + "</relatedStateVariable></argument>";

        static readonly string Scpd =
            "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<scpd xmlns=\"urn:schemas-upnp-org:service-1-0\"><specVersion><major>1</major><minor>0</minor></specVersion><actionList>" +
            "<action><name>Browse</name><argumentList>" + Arg("ObjectID", "in", "A_ARG_TYPE_ObjectID") + Arg("BrowseFlag", "in", "A_ARG_TYPE_BrowseFlag") +
            Arg("Filter", "in", "A_ARG_TYPE_Filter") + Arg("StartingIndex", "in", "A_ARG_TYPE_Index") + Arg("RequestedCount", "in", "A_ARG_TYPE_Count") +
            Arg("SortCriteria", "in", "A_ARG_TYPE_SortCriteria") + Arg("Result", "out", "A_ARG_TYPE_Result") + Arg("NumberReturned", "out", "A_ARG_TYPE_Count") +
            Arg("TotalMatches", "out", "A_ARG_TYPE_Count") + Arg("UpdateID", "out", "A_ARG_TYPE_UpdateID") + "</argumentList></action>" +
            "<action><name>GetSystemUpdateID</name><argumentList>" + Arg("Id", "out", "SystemUpdateID") + "</argumentList></action>" +
            "<action><name>GetSearchCapabilities</name><argumentList>" + Arg("SearchCaps", "out", "SearchCapabilities") + "</argumentList></action>" +
            "<action><name>GetSortCapabilities</name><argumentList>" + Arg("SortCaps", "out", "SortCapabilities") + "</argumentList></action>" +
            "</actionList><serviceStateTable>" +
            string.Concat(new[] { "A_ARG_TYPE_ObjectID", "A_ARG_TYPE_Filter", "A_ARG_TYPE_SortCriteria", "A_ARG_TYPE_Result", "SearchCapabilities", "SortCapabilities" }
                .Select(v => "<stateVariable sendEvents=\"no\"><name>" + v + "</name><dataType>string</dataType></stateVariable>")) +
            "<stateVariable sendEvents=\"no\"><name>A_ARG_TYPE_BrowseFlag</name><dataType>string</dataType><allowedValueList>" +
            "<allowedValue>BrowseMetadata</allowedValue><allowedValue>BrowseDirectChildren</allowedValue></allowedValueList></stateVariable>" +
            "<stateVariable sendEvents=\"no\"><name>A_ARG_TYPE_Index</name><dataType>ui4</dataType></stateVariable>" +
            "<stateVariable sendEvents=\"no\"><name>A_ARG_TYPE_Count</name><dataType>ui4</dataType></stateVariable>" +
            "<stateVariable sendEvents=\"no\"><name>A_ARG_TYPE_UpdateID</name><dataType>ui4</dataType></stateVariable>" +
            "<stateVariable sendEvents=\"yes\"><name>SystemUpdateID</name><dataType>ui4</dataType></stateVariable>" +
            "</serviceStateTable></scpd>";

        Reply Control(byte[] body)
        {
            var action = XDocument.Parse(Encoding.UTF8.GetString(body)).Descendants()
                .FirstOrDefault(e => e.Parent != null && e.Parent.Name.LocalName == "Body");
            if (action == null) return SoapFault(401, "Invalid Action");
            Func<string, string> arg = n => action.Elements().FirstOrDefault(e => e.Name.LocalName == n)?.Value ?? "";
            switch (action.Name.LocalName)
            {
                case "GetSystemUpdateID": return SoapOk("GetSystemUpdateID", "<Id>" + systemUpdateId + "</Id>");
                case "GetSearchCapabilities": return SoapOk("GetSearchCapabilities", "<SearchCaps></SearchCaps>");
                case "GetSortCapabilities": return SoapOk("GetSortCapabilities", "<SortCaps></SortCaps>");
                case "Browse": break;
                default: return SoapFault(401, "Invalid Action");
            }
            // The Filter and SortCriteria arguments are never read, so every item carries all of
            // its properties and children keep their list order, unlike a ContentDirectory:1
            // device, which limits the optional properties it returns to those the Filter names.
            string id = arg("ObjectID"), flag = arg("BrowseFlag");
            int.TryParse(arg("StartingIndex"), out int start);
            int.TryParse(arg("RequestedCount"), out int count);
            List<string> entries;
            int total;
            if (flag == "BrowseMetadata")
            {
                var one = Entry(id, true);
                if (one == null) return SoapFault(701, "No such object");
                entries = new List<string> { one }; total = 1;
            }
            else if (flag == "BrowseDirectChildren")
            {
                var kids = Children(id);
                if (kids == null) return SoapFault(701, "No such object");
                total = kids.Count;
                entries = kids.Skip(start).Take(count == 0 ? int.MaxValue : count).Select(k => Entry(k, false)).ToList();
            }
            else return SoapFault(402, "Invalid Args");
            var didl = "<DIDL-Lite xmlns=\"urn:schemas-upnp-org:metadata-1-0/DIDL-Lite/\" xmlns:dc=\"http://purl.org/dc/elements/1.1/\" " +
                       "xmlns:upnp=\"urn:schemas-upnp-org:metadata-1-0/upnp/\" xmlns:arib=\"urn:schemas-arib-or-jp:elements-1-0/\">" + string.Concat(entries) + "</DIDL-Lite>";
            return SoapOk("Browse", "<Result>" + Esc(didl) + "</Result><NumberReturned>" + entries.Count + "</NumberReturned><TotalMatches>" + total +
                                    "</TotalMatches><UpdateID>" + systemUpdateId + "</UpdateID>");
        }

        // A recording's object id: Obrinix.Data.Agent takes the digits after "id=" as the record's id, the id the Web API lists it by.
        const string RecPrefix = "rec/id=";

        static readonly string[][] Tuners =
        {
            // object id, dc:title, broadcastingType, arib:objectType
            new[] { "live/td", "地上デジタル", "2", "ARIB_TB" },
            new[] { "live/bs", "ＢＳデジタル", "3", "ARIB_BS" },
            new[] { "live/cs", "１１０度ＣＳ", "4", "ARIB_CS" },
        };

        static string ObjectType(int broadcastingType) =>
            Tuners.FirstOrDefault(t => t[2] == broadcastingType.ToString(CultureInfo.InvariantCulture))?[3] ?? "";

        // A finished recording seeks by time and byte and neither end grows; a live stream has no time seek and grows at both ends.
        static string ProtocolInfo(string pn, bool live) =>
            "http-get:*:application/x-dtcp1;CONTENTFORMAT=video/mpeg:DLNA.ORG_PN=" + pn +
            (live ? ";DLNA.ORG_OP=01;DLNA.ORG_FLAGS=0d100000000000000000000000000000" : ";DLNA.ORG_OP=11;DLNA.ORG_FLAGS=01100000000000000000000000000000");

        // A channel's object id: Obrinix.Data.Agent takes its id and service id from the hexadecimal after "svid=".
        static string ChannelId(Obj c) => "ch/svid=" + Int(c, "serviceId").ToString("x", CultureInfo.InvariantCulture);

        IEnumerable<Obj> TunerChannels(string tunerId)
        {
            var tuner = Tuners.First(t => t[0] == tunerId);
            return List("channels").Cast<Obj>().Where(c => Int(c, "broadcastingType").ToString(CultureInfo.InvariantCulture) == tuner[2]);
        }

        List<string> Children(string id)
        {
            switch (id)
            {
                case "0": return new List<string> { "video" };
                case "video": return new List<string> { "video/all", "video/genre", "live" };
                case "video/all": return List("titles").Cast<Obj>().Select(t => RecPrefix + Str(t, "id")).ToList();
                case "video/genre": return new List<string>();
                case "live": return Tuners.Select(t => t[0]).ToList();
            }
            if (Tuners.Any(t => t[0] == id)) return TunerChannels(id).Select(ChannelId).ToList();
            return Entry(id, true) == null ? null : new List<string>();
        }

        string Entry(string id, bool metadata)
        {
            switch (id)
            {
                case "0": return Container("0", "-1", "Root", 1);
                case "video": return Container("video", "0", "ビデオ", 3);
                case "video/all": return Container("video/all", "video", "すべて", List("titles").Count);
                case "video/genre": return Container("video/genre", "video", "ジャンル", 0);
                case "live": return Container("live", "video", "ライブチューナ", Tuners.Length);
            }
            var tuner = Tuners.FirstOrDefault(t => t[0] == id);
            if (tuner != null) return Container(tuner[0], "live", tuner[1], TunerChannels(id).Count());
            if (id.StartsWith(RecPrefix))
            {
                var t = Find("titles", id.Substring(RecPrefix.Length));
                if (t == null) return null;
                long size = Convert.ToInt64(((Obj)t["containerSize"])["main"], CultureInfo.InvariantCulture);
                // ARIB component_type: 0xB?, 0xC?, 0xE? are HD.
                int hi = Int(t, "componentType") >> 4;
                string pn = hi == 0xB || hi == 0xC || hi == 0xE ? "MPEG_TS_HD_NA_ISO" : "MPEG_TS_SD_NA_ISO";
                return "<item id=\"" + Esc(id) + "\" parentID=\"video/all\" restricted=\"1\"><dc:title>" + Esc(Str(t, "title")) + "</dc:title>" +
                       "<upnp:class>object.item.videoItem</upnp:class><dc:date>" + Esc(Str(t, "startDateTime")) + "</dc:date>" +
                       "<dc:description>" + Esc(Str(t, "description")) + "</dc:description>" +
                       "<arib:objectType>" + ObjectType(Int(t, "broadcastingType")) + "</arib:objectType>" +
                       "<upnp:channelName>" + Esc(Str(t, "channelName")) + "</upnp:channelName><upnp:channelNr>" + Int(t, "channelNumber") + "</upnp:channelNr>" +
                       "<res protocolInfo=\"" + ProtocolInfo(pn, false) + "\" size=\"" + size + "\" duration=\"" + Duration(Int(t, "duration")) + "\"" +
                       // A recording may be moved (DTCP-IP); the last field is its copy count.
                       " allowedUse=\"MOVE:1:" + Int(t, "copyCount") + "\">" +
                       Base + "/upnp/content/" + Esc(Str(t, "id")) + "</res></item>";
            }
            if (id.StartsWith("ch/"))
            {
                var c = List("channels").Cast<Obj>().FirstOrDefault(x => ChannelId(x) == id);
                if (c == null) return null;
                string parent = Tuners.FirstOrDefault(x => x[2] == Int(c, "broadcastingType").ToString(CultureInfo.InvariantCulture))?[0] ?? "live";
                return "<item id=\"" + Esc(id) + "\" parentID=\"" + parent + "\" restricted=\"1\"><dc:title>" + Esc(Str(c, "serviceName")) + "</dc:title>" +
                       "<upnp:class>object.item.videoItem.videoBroadcast</upnp:class>" +
                       "<arib:objectType>" + ObjectType(Int(c, "broadcastingType")) + "</arib:objectType>" +
                       "<upnp:channelName>" + Esc(Str(c, "serviceName")) + "</upnp:channelName><upnp:channelNr>" +
                       (Int(c, "remoteControlKeyId") * 10000 + Int(c, "channelNumber") * 10 + Int(c, "branchNumber")) + "</upnp:channelNr>" +
                       "<res protocolInfo=\"" + ProtocolInfo("MPEG_TS_HD_NA_ISO", true) + "\">" + Base + "/upnp/live/" + Int(c, "serviceId") + "</res></item>";
            }
            return null;
        }

        static string Container(string id, string parent, string title, int children) =>
            "<container id=\"" + id + "\" parentID=\"" + parent + "\" restricted=\"1\" childCount=\"" + children + "\"><dc:title>" + title +
            "</dc:title><upnp:class>object.container</upnp:class></container>";

        static string Duration(int seconds) => string.Format(CultureInfo.InvariantCulture, "{0}:{1:00}:{2:00}.000", seconds / 3600, seconds / 60 % 60, seconds % 60);

        static Reply SoapOk(string action, string inner) => Reply.Xml(
            "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\" s:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\">" +
            "<s:Body><u:" + action + "Response xmlns:u=\"" + CdsType + "\">" + inner + "</u:" + action + "Response></s:Body></s:Envelope>");

        static Reply SoapFault(int code, string text)
        {
            var r = Reply.Xml("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\" s:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\">" +
                "<s:Body><s:Fault><faultcode>s:Client</faultcode><faultstring>UPnPError</faultstring><detail><UPnPError xmlns=\"urn:schemas-upnp-org:control-1-0\">" +
                "<errorCode>" + code + "</errorCode><errorDescription>" + text + "</errorDescription></UPnPError></detail></s:Fault></s:Body></s:Envelope>");
            r.Code = 500;
            return r;
        }

        static string Esc(string s) => SecurityElement.Escape(s ?? "");
    }
}
