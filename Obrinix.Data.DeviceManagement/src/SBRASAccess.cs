/*
 * Builds a JSON-RPC body as text, posts it, and reads the answer with DataContractJsonSerializer
 * into whatever type the caller names. The three public calls differ only in the method name and
 * the one parameter they put into params. Call is shared with XSRSAccess, which passes its own
 * path. Quote is the only escaping done to string values, so every string parameter goes through
 * it before it is joined into the body.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using Obrinix.Common.Utility;

namespace Obrinix.Data.DeviceManagement
{
    /// <summary>
    /// Client of the BD recorder's SBRAS service (media, live channels, title details). The files
    /// hold only the callers and the answer fields they read (result.mount, result.channelList,
    /// result.summary ...); the wire form used here is JSON-RPC over HTTP POST to the recorder's
    /// port 60151 (the port DoGet uses), path /sbras, answer {"result": {...}}. A failed call
    /// gives null.
    /// </summary>
    internal static class SBRASAccess
    {
        /// <summary>
        /// DataMember has no Name here, so the member names are the JSON field names; renaming a
        /// member changes which field is read.
        /// </summary>
        [DataContract]
        public class MediaInfoResponse
        {
            [DataMember] public MediaInfo result { get; set; }
        }

        [DataContract]
        public class MediaInfo
        {
            [DataMember] public string name { get; set; }
            [DataMember] public string mount { get; set; }
            /// <summary>
            /// Sizes stay as text; nothing here parses them.
            /// </summary>
            [DataMember] public string total { get; set; }
            [DataMember] public string remain { get; set; }
            [DataMember] public string recordableRemain { get; set; }
        }

        [DataContract]
        public class LiveChListResponse
        {
            [DataMember] public LiveChList result { get; set; }
        }

        [DataContract]
        public class LiveChList
        {
            /// <summary>
            /// If the answer has no channelList, the serializer leaves this null.
            /// </summary>
            [DataMember] public List<int> channelList { get; set; }
        }

        [DataContract]
        public class TitleDetailResponse
        {
            [DataMember] public TitleDetail result { get; set; }
        }

        [DataContract]
        public class TitleDetail
        {
            [DataMember] public string summary { get; set; }
            [DataMember] public string[] detail { get; set; }
        }

        public static MediaInfoResponse GetMediaInfo(string ipAddress, string recordDestinationID)
        {
            return Call<MediaInfoResponse>(ipAddress, "/sbras", "getMediaInfo", "\"recordDestinationID\":" + Quote(recordDestinationID));
        }

        public static LiveChListResponse GetLiveChList(string ipAddress, int broadcastingType)
        {
            // The number is written bare, so it needs no Quote.
            return Call<LiveChListResponse>(ipAddress, "/sbras", "getLiveChList", "\"broadcastingType\":" + broadcastingType);
        }

        public static TitleDetailResponse GetTitleDetail(string ipAddress, string xsrsId)
        {
            return Call<TitleDetailResponse>(ipAddress, "/sbras", "getTitleDetail", "\"xsrsId\":" + Quote(xsrsId));
        }

        /// <summary>
        /// One JSON-RPC call; params is the inside of the params object. Null on any failure.
        /// </summary>
        internal static T Call<T>(string ipAddress, string path, string method, string parameters) where T : class
        {
            // Result is called on both paths, after Error when the call failed, and before the
            // scope is disposed.
            using (var pfc = new PfCheckInOut("[SBRASAccess] {0}({1})", method, ipAddress))
            {
                T result = null;
                try
                {
                    // Doubled braces are literal braces in string.Format. For example, method
                    // getLiveChList with parameters "broadcastingType":1 gives
                    // {"method":"getLiveChList","params":{"broadcastingType":1},"id":1}.
                    var body = Encoding.UTF8.GetBytes(string.Format("{{\"method\":{0},\"params\":{{{1}}},\"id\":1}}", Quote(method), parameters));
                    var request = (HttpWebRequest)WebRequest.Create(string.Format("http://{0}:60151{1}", ipAddress, path));
                    request.Method = "POST";
                    request.ContentType = "application/json";
                    // With no proxy, the request goes straight to the recorder's address.
                    request.Proxy = null;
                    // Milliseconds; this covers both GetRequestStream and GetResponse.
                    request.Timeout = 10000;
                    // Must be set before the request stream is opened.
                    request.ContentLength = body.Length;
                    using (var s = request.GetRequestStream())
                    {
                        s.Write(body, 0, body.Length);
                    }
                    using (var response = (HttpWebResponse)request.GetResponse())
                    using (var s = response.GetResponseStream())
                    {
                        result = new DataContractJsonSerializer(typeof(T)).ReadObject(s) as T;
                    }
                }
                catch (Exception e)
                {
                    // HTTP errors, timeouts and deserialization errors all end here and are
                    // logged, so callers see only null.
                    pfc.Error(e);
                }
                pfc.Result();
                return result;
            }
        }

        internal static string Quote(string text)
        {
            // Null becomes the JSON literal null, not an empty string.
            if (text == null) return "null";
            var sb = new StringBuilder("\"");
            foreach (char c in text)
            {
                if (c == '"' || c == '\\') sb.Append('\\').Append(c);
                else if (c < 0x20) sb.AppendFormat("\\u{0:x4}", (int)c);
                else sb.Append(c);
            }
            return sb.Append('"').ToString();
        }
    }
}
