/*
 * JSON reply to logListGet made of an errorcode and an array of LogList entries.
 */
using System.Runtime.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
    [Response(DataType.Json)]
    [DataContract]
    public class LogListGetResponse
    {
        [DataMember]
        public int errorcode { get; set; }

        [DataMember]
        public LogList[] logList { get; set; }

        /// <summary>
        /// Each entry wraps a single logName, which is typed int here.
        /// </summary>
        [DataContract]
        public class LogList
        {
            [DataMember]
            public int logName { get; set; }
        }
    }
}
