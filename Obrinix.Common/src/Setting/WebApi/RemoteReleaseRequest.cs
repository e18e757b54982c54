/*
 * Form-encoded POST to /config/remoteRelease that names the account to release by its string id.
 */
using System.Xml.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
    [Request("/config/remoteRelease", PortType.WebApi, HttpMethod.POST, DataType.TextQuery, "application/x-www-form-urlencoded")]
    public class RemoteReleaseRequest
    {
        /// <summary>
        /// The id is stored as given, null included.
        /// </summary>
        public RemoteReleaseRequest(string id)
        {
            this.id = id;
        }

        /// <summary>
        /// アカウント
        /// </summary>
        public string id { get; set; }
    }
}
