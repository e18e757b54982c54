/*
 * Helpers for talking to networked recorders over UPnP. Two builders turn a channel or matching
 * identifier into an XSRSAccess.XSRSProp with attributes. MSearch sends one SSDP discovery request
 * for media servers and prints each reply to the console until a timeout. GetDescription downloads
 * a device's description XML over HTTP and hands it to parseDeviceDescription, which fills a
 * BDRecorderDD with the standard device fields, the service list with lookups by service ID, and
 * two groups of extra-namespace fields. Failures in fetching or parsing reach the caller as a null
 * BDRecorderDD rather than as an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Xml.Linq;
using System.IO;
using System.Xml.XPath;
using System.Xml;
using Obrinix.Data;
using Obrinix.Data.DescAnalyzer;
using Obrinix.Data.Calc;
using Obrinix.Common.Utility;

namespace Obrinix.Data.DeviceManagement
{
    /// <summary>
    /// Holds no state; every member is static or a nested type.
    /// </summary>
    public class XSRSHelper
    {
        /// <summary>
        /// SSDP search request for the standard multicast address and port. ST limits answers to
        /// MediaServer:1 devices, MX:5 lets responders delay up to 5 seconds, and the trailing
        /// empty line ends the HTTP-style header block.
        /// </summary>
        const string MSearchCommand = "M-SEARCH * HTTP/1.1\r\nHOST:239.255.255.250:1900\r\nMAN:\"ssdp:discover\"\r\nST:urn:schemas-upnp-org:device:MediaServer:1\r\nMX:5\r\n\r\n";

        /// <summary>
        /// チャンネル指定のXSRSProp生成
        /// </summary>
        /// <param name="id"> チャンネルID</param>
        /// <param name="type"> チャンネルタイプ request の TypeConst.CH_TYPE_*</param>
        /// <param name="bct"> 放送サブタイプ request の TypeConst.BCT_*</param>
        public static XSRSAccess.XSRSProp toXSRSPropChannelID(string name, int id, int type, int bct, int branchNum = 0)
        {
            // The ID is written as lowercase hex with a 0x prefix, e.g. id 1024 becomes "0x400";
            // the attribute list always starts fresh.
            XSRSAccess.XSRSProp p = new XSRSAccess.XSRSProp(name, "0x" + id.ToString("x"), null);
            p.attr = new List<XSRSAccess.XSRSAttr>();
            p.attr.Add(new XSRSAccess.XSRSAttr("channelType", type));
            p.attr.Add(new XSRSAccess.XSRSAttr("broadcastingType", bct));
            // branchNum is sent only when positive; the default 0 or a negative value leaves the
            // attribute out.
            if (0 < branchNum)
                p.attr.Add(new XSRSAccess.XSRSAttr("branchNum", branchNum));
            return p;
        }

        /// <summary>
        /// マッチングID指定のXSRSProp生成
        /// </summary>
        /// <param name="matchingID"> マッチングID</param>
        public static XSRSAccess.XSRSProp toXSRSPropMatchingID(string name, XSRSAccess.XsrsRecordSchedule.desiredMatching matchingID)
        {
            // The value is the four IDs joined by commas in network, transport, service, id order,
            // e.g. 4, 16, 1024 and 7 give "4,16,1024,7".
            XSRSAccess.XSRSProp p = new XSRSAccess.XSRSProp(name, string.Format("{0},{1},{2},{3}", matchingID.network_id, matchingID.transport_id, matchingID.service_id, matchingID.id), null);
            p.attr = new List<XSRSAccess.XSRSAttr>();
            p.attr.Add(new XSRSAccess.XSRSAttr("type", matchingID.type));
            return p;
        }

        /// <summary>
        /// SSDP(MSearch)を行う
        /// </summary>
        /// <param name="timeoutMilliseconds">タイムアウト</param>
        public static void MSearch(int timeoutMilliseconds = 30 * 1000)
        {
            // The socket listens on the SSDP port itself on every local address, and the request
            // goes to the SSDP multicast group.
            var localEP = new IPEndPoint(IPAddress.Any, 1900);
            var groupEP = new IPEndPoint(IPAddress.Parse("239.255.255.250"), 1900);

            using (var udpSoc = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            {
                // Joining the multicast group after binding, on any local interface, lets group
                // traffic reach this socket.
                udpSoc.Bind(localEP);
                udpSoc.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership, new MulticastOption(groupEP.Address, IPAddress.Any));
                Console.WriteLine("UDP-Socket setup done...\r\n");

                // The request is sent once; there is no resend during the wait.
                udpSoc.SendTo(Encoding.UTF8.GetBytes(MSearchCommand), SocketFlags.None, groupEP);
                Console.WriteLine("M-Search sent...\r\n");

                // Each reply is read into this 4096-byte buffer and printed from it; len holds how
                // much of the buffer the latest datagram filled.
                byte[] buf = new byte[4096];
                int len = 0;
                // This loop ends once timeoutMilliseconds has passed since the request was sent.
                DateTime deadline = DateTime.Now.AddMilliseconds(timeoutMilliseconds);
                for (; ; )
                {
                    // The cast truncates, e.g. 0.7 ms left gives 0 and ends the loop. Breaking at
                    // zero matters because a ReceiveTimeout of 0 would let Receive wait with no
                    // limit.
                    int remaining = (int)(deadline - DateTime.Now).TotalMilliseconds;
                    if (remaining <= 0)
                        break;
                    // Recomputed for every reply, so a steady stream of answers cannot stretch the
                    // wait: with 30000 ms and a reply at 12000 ms, the next receive waits at most
                    // about 18000 ms.
                    udpSoc.ReceiveTimeout = remaining;
                    try
                    {
                        len = udpSoc.Receive(buf, SocketFlags.None);
                    }
                    catch (SocketException ex)
                    {
                        // A timeout is the normal end of the search; any other socket error
                        // propagates to the caller.
                        if (ex.SocketErrorCode == SocketError.TimedOut)
                            break;
                        throw;
                    }
                    Console.WriteLine("M-Search received...\r\n");

                    // An empty datagram still counts as received, but nothing is printed for it.
                    if (len > 0)
                    {
                        Console.WriteLine(Encoding.UTF8.GetString(buf, 0, len));
                    }
                }	// for (;;)
            }
        }

        /// <summary>
        /// description記載情報
        /// </summary>
        public class BDRecorderDD
        {
            /// <summary>
            /// サービス情報
            /// </summary>
            public class service
            {
                /// <summary>
                /// Last colon-separated segment of serviceType, e.g.
                /// "urn:schemas-upnp-org:service:ContentDirectory:1" gives "1". It is empty when
                /// serviceType is null or empty, and the whole string when serviceType has no
                /// colon.
                /// </summary>
                public string serviceTypeVersion
                {
                    get
                    {
                        string ret = "";
                        if (!string.IsNullOrEmpty(this.serviceType))
                        {
                            var tmp = this.serviceType.Split(':');
                            ret = tmp[tmp.Length - 1];
                        }
                        return ret;
                    }
                }
                public string serviceType { get; set; }
                public string serviceId { get; set; }
                public string SCPDURL { get; set; }
                public string controlURL { get; set; }
                public string eventSubURL { get; set; }
            }

            public string friendlyName { get; set; }
            public string manufacturer { get; set; }
            public string modelDescription { get; set; }
            public string modelName { get; set; }
            public string UDN { get; set; }
            /// <summary>
            /// Null when the description has no serviceList element; every service lookup below
            /// then returns null.
            /// </summary>
            public List<service> serviceList { get; set; }
            /// <summary>
            /// Each lookup scans serviceList for the first entry whose serviceId matches exactly,
            /// and returns null when none does. Results are not cached, so every access scans
            /// again.
            /// </summary>
            public service DMSContentDirectory
            {
                get
                {
                    if (serviceList != null)
                        return serviceList.FirstOrDefault(s => s.serviceId == "urn:upnp-org:serviceId:ContentDirectory");
                    return null;
                }
            }
            /// <summary>
            /// Same lookup, for the ConnectionManager service ID.
            /// </summary>
            public service CMS
            {
                get
                {
                    if (serviceList != null)
                        return serviceList.FirstOrDefault(s => s.serviceId == "urn:upnp-org:serviceId:ConnectionManager");
                    return null;
                }
            }

            /// <summary>
            /// XSRS and XSRSExt differ only in the serviceId they match, so a device can expose
            /// either, both or neither.
            /// </summary>
            public service XSRS
            {
                get
                {
                    if (serviceList != null)
                        return serviceList.FirstOrDefault(s => s.serviceId == "urn:xsrs-org:serviceId:X_ScheduledRecording");
                    return null;
                }
            }
            public service XSRSExt
            {
                get
                {
                    if (serviceList != null)
                        return serviceList.FirstOrDefault(s => s.serviceId == "urn:xsrs-org:serviceId:X_ScheduledRecordingExt");
                    return null;
                }
            }
            //【X_PvrControl】
            public service X_PvrControl
            {
                get
                {
                    if (serviceList != null)
                        return serviceList.FirstOrDefault(s => s.serviceId == "urn:s-bras-org:serviceId:X_PvrControl");
                    return null;
                }
            }
            /// <summary>
            /// Set, possibly with all-null fields, whenever parsing found a device element; left
            /// null otherwise.
            /// </summary>
            public sbrasInfo sbras { get; set; }
            public avInfo av { get; set; }

            public class sbrasInfo
            {
                public string EPG_CAP { get; set; }
                public string AvStreamSeekErrata { get; set; }
                public string productName { get; set; }
                public string recordingPathDisability { get; set; }
            }

            public class avInfo
            {
                public string X_WakeupOnLAN { get; set; }
                public string videoLiveTunerContainer { get; set; }
                public string removableMediaRoot { get; set; }
                public string NEncThumbnail { get; set; }
                public string videoAutoSyncContainer { get; set; }
            }

            /// <summary>
            /// Multi-line dump with one name=value pair per line. A missing service or group prints
            /// "... is null" instead of its fields, and a null field prints as empty text.
            /// </summary>
            public override string ToString()
            {
                StringBuilder sb = new StringBuilder();

                sb.AppendFormat("friendlyName={0}\n", this.friendlyName);
                sb.AppendFormat("manufacturer={0}\n", this.manufacturer);
                sb.AppendFormat("modelDescription={0}\n", this.modelDescription);
                sb.AppendFormat("modelName={0}\n", this.modelName);
                sb.AppendFormat("UDN={0}\n", this.UDN);

                if (this.DMSContentDirectory == null)
                    sb.Append("DMSContentDirectory is null\n");
                else
                {
                    sb.AppendFormat("DMSContentDirectory.serviceType={0}\n", this.DMSContentDirectory.serviceType);
                    sb.AppendFormat("DMSContentDirectory.serviceId={0}\n", this.DMSContentDirectory.serviceId);
                    sb.AppendFormat("DMSContentDirectory.SCPDURL={0}\n", this.DMSContentDirectory.SCPDURL);
                    sb.AppendFormat("DMSContentDirectory.controlURL={0}\n", this.DMSContentDirectory.controlURL);
                    sb.AppendFormat("DMSContentDirectory.eventSubURL={0}\n", this.DMSContentDirectory.eventSubURL);
                }

                if (this.CMS == null)
                    sb.Append("CMS is null\n");
                else
                {
                    sb.AppendFormat("CMS.serviceType={0}\n", this.CMS.serviceType);
                    sb.AppendFormat("CMS.serviceId={0}\n", this.CMS.serviceId);
                    sb.AppendFormat("CMS.SCPDURL={0}\n", this.CMS.SCPDURL);
                    sb.AppendFormat("CMS.controlURL={0}\n", this.CMS.controlURL);
                    sb.AppendFormat("CMS.eventSubURL={0}\n", this.CMS.eventSubURL);
                }

                if (this.XSRS == null)
                    sb.Append("XSRS is null\n");
                else
                {
                    sb.AppendFormat("XSRS.serviceType={0}\n", this.XSRS.serviceType);
                    sb.AppendFormat("XSRS.serviceId={0}\n", this.XSRS.serviceId);
                    sb.AppendFormat("XSRS.SCPDURL={0}\n", this.XSRS.SCPDURL);
                    sb.AppendFormat("XSRS.controlURL={0}\n", this.XSRS.controlURL);
                    sb.AppendFormat("XSRS.eventSubURL={0}\n", this.XSRS.eventSubURL);
                }

                if (this.XSRSExt == null)
                    sb.Append("XSRSExt is null\n");
                else
                {
                    sb.AppendFormat("XSRSExt.serviceType={0}\n", this.XSRSExt.serviceType);
                    sb.AppendFormat("XSRSExt.serviceId={0}\n", this.XSRSExt.serviceId);
                    sb.AppendFormat("XSRSExt.SCPDURL={0}\n", this.XSRSExt.SCPDURL);
                    sb.AppendFormat("XSRSExt.controlURL={0}\n", this.XSRSExt.controlURL);
                    sb.AppendFormat("XSRSExt.eventSubURL={0}\n", this.XSRSExt.eventSubURL);
                }

                if (this.X_PvrControl == null)
                    sb.Append("X_PvrControl is null\n");
                else
                {
                    sb.AppendFormat("X_PvrControl.serviceType={0}\n", this.X_PvrControl.serviceType);
                    sb.AppendFormat("X_PvrControl.serviceId={0}\n", this.X_PvrControl.serviceId);
                    sb.AppendFormat("X_PvrControl.SCPDURL={0}\n", this.X_PvrControl.SCPDURL);
                    sb.AppendFormat("X_PvrControl.controlURL={0}\n", this.X_PvrControl.controlURL);
                    sb.AppendFormat("X_PvrControl.eventSubURL={0}\n", this.X_PvrControl.eventSubURL);
                }

                if (this.sbras == null)
                    sb.Append("sbras is null\n");
                else
                {
                    sb.AppendFormat("sbras.EPG_CAP={0}\n", this.sbras.EPG_CAP);
                    sb.AppendFormat("sbras.AvStreamSeekErrata={0}\n", this.sbras.AvStreamSeekErrata);
                    sb.AppendFormat("sbras.productName={0}\n", this.sbras.productName);
                    sb.AppendFormat("sbras.recordingPathDisability={0}\n", this.sbras.recordingPathDisability);
                }

                if (this.av == null)
                    sb.Append("av is null\n");
                else
                {
                    sb.AppendFormat("av.X_WakeupOnLAN={0}\n", this.av.X_WakeupOnLAN);
                    sb.AppendFormat("av.videoLiveTunerContainer={0}\n", this.av.videoLiveTunerContainer);
                    sb.AppendFormat("av.removableMediaRoot={0}\n", this.av.removableMediaRoot);
                    sb.AppendFormat("av.NEncThumbnail={0}\n", this.av.NEncThumbnail);
                    sb.AppendFormat("av.videoAutoSyncContainer={0}\n", this.av.videoAutoSyncContainer);
                }

                return sb.ToString();
            }
        }

        // デバイスの状態を取得する
        public static BDRecorderDD GetDescription(string ip)
        {
            // Any exception from the request or parsing is passed to pfc.Error, and pfc.Result is
            // called before returning either way.
            using (PfCheckInOut pfc = new PfCheckInOut("[XSRSAccess] GetDescription({0})", ip))
            {
                BDRecorderDD info = null;
                try
                {
                    // The description is always fetched from port 64220 at /description.xml on the
                    // given host.
                    string url = string.Format(@"http://{0}:64220/description.xml", ip);

                    HttpWebRequest req = WebRequest.Create(url) as HttpWebRequest;
                    req.ProtocolVersion = new Version(1, 1);
                    req.Method = WebRequestMethods.Http.Get;
                    // 5-second timeout; a timeout or connection failure throws, is caught below,
                    // and the method returns null.
                    req.Timeout = 5000;
                    using (HttpWebResponse res = req.GetResponse() as HttpWebResponse)
                    {
                        // Any other status leaves info null. HttpWebRequest also throws
                        // WebException for error statuses, which takes the catch path instead.
                        if (res.StatusCode == HttpStatusCode.OK)
                        {
                            using (Stream st = res.GetResponseStream())
                            {
                                using (var ms = new MemoryStream())
                                {
                                    // The body is buffered fully in memory and rewound, so the
                                    // XmlReader starts at the first byte.
                                    st.CopyTo(ms);
                                    ms.Position = 0;

                                    // DTDs are skipped and no resolver is set, so no external
                                    // entities or documents are loaded while the description is
                                    // read.
                                    var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
                                    using (var reader = XmlReader.Create(ms, settings))
                                    {
                                        var xdoc = XDocument.Load(reader);
                                        info = parseDeviceDescription(xdoc);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (System.Exception e)
                {
                    // The exception stops here; callers see only the null result.
                    pfc.Error(e);
                }
                pfc.Result();
                return info;
            }
        }

        /// <summary>
        /// デバイス情報の解析
        /// </summary>
        /// <param name="xdoc"></param>
        /// <returns></returns>
        static BDRecorderDD parseDeviceDescription(XDocument xdoc)
        {
            BDRecorderDD bdinfo = null;
            try
            {
                // Created before the device check, so a document without a device element yields a
                // BDRecorderDD with every field null, not null itself.
                bdinfo = new BDRecorderDD();

                // Prefixes for the XPath queries below. XPath matches by namespace URI, so these
                // URIs must equal the ones in the description, whatever prefixes the document
                // uses.
                XmlNamespaceManager xmlnsManager = new XmlNamespaceManager(new NameTable());
                xmlnsManager.AddNamespace("av", "urn:schemas-sony-com:av");
                xmlnsManager.AddNamespace("s-bras", "urn:s-bras-org:s-bras");

                // Standard UPnP device namespace; every XName lookup needs it, or the element is
                // not found.
                XNamespace xname = @"urn:schemas-upnp-org:device-1-0";

                var elem = xdoc.Root.Element(xname + "device");
                if (elem != null)
                {
                    bdinfo = new BDRecorderDD();

                    // These five elements are treated as required: a missing one makes Element
                    // return null, .Value throws, and the catch turns the whole result into null.
                    bdinfo.friendlyName = elem.Element(xname + "friendlyName").Value;
                    bdinfo.manufacturer = elem.Element(xname + "manufacturer").Value;
                    bdinfo.modelDescription = elem.Element(xname + "modelDescription").Value;
                    bdinfo.modelName = elem.Element(xname + "modelName").Value;
                    bdinfo.UDN = elem.Element(xname + "UDN").Value;

                    XElement eServiceList = elem.Element(xname + "serviceList");
                    if (eServiceList != null)
                    {
                        bdinfo.serviceList = new List<BDRecorderDD.service>();
                        // For the same reason, each service needs all five children; one
                        // incomplete entry discards the whole description.
                        foreach (var e in eServiceList.Elements(xname + "service"))
                        {
                            var sv = new BDRecorderDD.service();
                            sv.serviceType = e.Element(xname + "serviceType").Value;
                            sv.serviceId = e.Element(xname + "serviceId").Value;
                            sv.SCPDURL = e.Element(xname + "SCPDURL").Value;
                            sv.controlURL = e.Element(xname + "controlURL").Value;
                            sv.eventSubURL = e.Element(xname + "eventSubURL").Value;
                            bdinfo.serviceList.Add(sv);
                        }
                    }

                    // Both extra groups are always created; a field whose element is absent stays
                    // null.
                    bdinfo.sbras = new BDRecorderDD.sbrasInfo();
                    {
                        // An XPath starting with // searches the whole document from the root, not
                        // just under elem, and the first match in document order wins.
                        var e = elem.XPathSelectElement(@"//s-bras:EPG_CAP", xmlnsManager);
                        if (e != null)
                            bdinfo.sbras.EPG_CAP = e.Value;
                    }
                    {
                        var e = elem.XPathSelectElement(@"//s-bras:AvStreamSeekErrata", xmlnsManager);
                        if (e != null)
                            bdinfo.sbras.AvStreamSeekErrata = e.Value;
                    }
                    {
                        var e = elem.XPathSelectElement(@"//s-bras:productName", xmlnsManager);
                        if (e != null)
                            bdinfo.sbras.productName = e.Value;
                    }
                    {
                        var e = elem.XPathSelectElement(@"//s-bras:recordingPathDisability", xmlnsManager);
                        if (e != null)
                            bdinfo.sbras.recordingPathDisability = e.Value;
                    }

                    bdinfo.av = new BDRecorderDD.avInfo();
                    {
                        var e = elem.XPathSelectElement(@"//av:X_WakeupOnLAN", xmlnsManager);
                        if (e != null)
                            bdinfo.av.X_WakeupOnLAN = e.Value;
                    }
                    {
                        var e = elem.XPathSelectElement(@"//av:videoLiveTunerContainer", xmlnsManager);
                        if (e != null)
                            bdinfo.av.videoLiveTunerContainer = e.Value;
                    }
                    {
                        var e = elem.XPathSelectElement(@"//av:removableMediaRoot", xmlnsManager);
                        if (e != null)
                            bdinfo.av.removableMediaRoot = e.Value;
                    }
                    {
                        var e = elem.XPathSelectElement(@"//av:NEncThumbnail", xmlnsManager);
                        if (e != null)
                            bdinfo.av.NEncThumbnail = e.Value;
                    }
                    {
                        var e = elem.XPathSelectElement(@"//av:videoAutoSyncContainer", xmlnsManager);
                        if (e != null)
                            bdinfo.av.videoAutoSyncContainer = e.Value;
                    }
                }
            }
            catch (System.Exception)
            {
                // Any parse failure, including a missing required element, gives null instead of a
                // partly filled object.
                bdinfo = null;
            }
            return bdinfo;
        }
    }
}
