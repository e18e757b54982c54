using System.IO;
using System.Net;
using System.Runtime.Serialization.Json;

namespace Obrinix.Data.Agent
{
    /// <summary>
    /// Reads the comment service's JSON answers (channel list, filters, current thread) into their
    /// response classes. An error answer still carries its meta.status, so its body is read too.
    /// </summary>
    internal static class NicoJsonSerialize
    {
        public static NicoChannelResponse GetChannelsResponse(string url)
        {
            return Get<NicoChannelResponse>(url);
        }

        public static NicoFiltersResponse GetFiltersResponse(string url)
        {
            return Get<NicoFiltersResponse>(url);
        }

        public static NicoCurrentThreadResponse GetCurrentThreadResponse(string url)
        {
            return Get<NicoCurrentThreadResponse>(url);
        }

        private static T Get<T>(string url)
        {
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            req.Method = "GET";
            WebResponse res;
            try
            {
                res = req.GetResponse();
            }
            catch (WebException e)
            {
                if (e.Response == null)
                {
                    throw;
                }
                res = e.Response;
            }
            using (res)
            using (Stream stream = res.GetResponseStream())
            {
                return (T)new DataContractJsonSerializer(typeof(T)).ReadObject(stream);
            }
        }
    }
}
