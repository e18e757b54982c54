using System.Collections.Generic;
using System.Net;
using System.Runtime.Serialization;
using Obrinix.Common;

namespace Obrinix.Data.DeviceManagement
{
    /// <summary>
    /// Client of the BD recorder's XSRS service (title list and record schedules). As with
    /// SBRASAccess, only the callers are in the files; the calls go as JSON-RPC to the recorder's
    /// port 60151, path /xsrs, answer {"TotalMatches": n, "Result": [...]}.
    /// </summary>
    public static class XSRSAccess
    {
        /// <summary>
        /// A named property of a request, with its value and its attributes.
        /// </summary>
        public class XSRSProp
        {
            public XSRSProp(string name, string value, List<XSRSAttr> attr)
            {
                this.name = name;
                this.value = value;
                this.attr = attr;
            }

            public string name;
            public string value;
            public List<XSRSAttr> attr;
        }

        public class XSRSAttr
        {
            public XSRSAttr(string name, object value)
            {
                this.name = name;
                this.value = value;
            }

            public string name;
            public object value;
        }

        public class XsrsRecordSchedule
        {
            /// <summary>
            /// The event a schedule is matched to.
            /// </summary>
            public class desiredMatching
            {
                public int network_id;
                public int transport_id;
                public int service_id;
                public int id;
                public int type;
            }
        }

        [DataContract]
        public class XsrsGetTitleListResponse
        {
            [DataMember] public int TotalMatches { get; set; }
            [DataMember] public List<Record> Result { get; set; }
        }

        [DataContract]
        public class XsrsGetRecordScheduleListResponse
        {
            [DataMember] public int TotalMatches { get; set; }
            [DataMember] public List<RecordingSchedule> Result { get; set; }
        }

        /// <summary>
        /// Titles of one recording destination (recDestinationId is the filter text, empty for
        /// the internal HDD), from startIndex, at most requestedCount. Null on failure.
        /// </summary>
        public static XsrsGetTitleListResponse GetTitleList(string clientName, string ipAddress, string recDestinationId, int startIndex, int requestedCount, int bdrGenerations)
        {
            return SBRASAccess.Call<XsrsGetTitleListResponse>(ipAddress, "/xsrs", "getTitleList", string.Format(
                "\"clientName\":{0},\"filter\":{1},\"startingIndex\":{2},\"requestedCount\":{3},\"generation\":{4}",
                SBRASAccess.Quote(clientName), SBRASAccess.Quote(recDestinationId), startIndex, requestedCount, bdrGenerations));
        }

        /// <summary>
        /// Record schedules, at most requestedCount. retryFlg tells the caller that the recorder
        /// could not be reached and the call may be repeated.
        /// </summary>
        public static XsrsGetRecordScheduleListResponse GetRecordScheduleList(string clientName, string ipAddress, string recDestinationId, int requestedCount, out bool retryFlg)
        {
            var result = SBRASAccess.Call<XsrsGetRecordScheduleListResponse>(ipAddress, "/xsrs", "getRecordScheduleList", string.Format(
                "\"clientName\":{0},\"filter\":{1},\"requestedCount\":{2}",
                SBRASAccess.Quote(clientName), SBRASAccess.Quote(recDestinationId), requestedCount));
            retryFlg = result == null;
            return result;
        }
    }
}
