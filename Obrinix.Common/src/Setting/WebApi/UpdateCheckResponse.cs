/*
 * Data contract for a JSON response that carries an error code, an existence flag and a
 * new-version string.
 */
namespace Obrinix.Common.Setting.WebApi
{
    using System.Runtime.Serialization;

    [DataContract]
    [Response(DataType.Json)]
    public class UpdateCheckResponse
    {
        [DataMember]
        public int errorcode { get; set; }

        [DataMember]
        public int existFlag { get; set; }

        [DataMember]
        public string newVersion { get; set; }
    }
}
