/*
 * Form-encoded POST to /config/remoteRegister that sends a remote-access password.
 */
using System.Xml.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
    [Request("/config/remoteRegister", PortType.WebApi, HttpMethod.POST, DataType.TextQuery, "application/x-www-form-urlencoded")]
    public class RemoteRegisterRequest
    {
        /// <summary>
        /// The password is held as a plain public string property and is not checked here.
        /// </summary>
        public RemoteRegisterRequest(string password)
        {
            this.password = password;
        }

        /// <summary>
        /// リモートアクセス用パスワード
        /// </summary>
        public string password { get; set; }
    }
}
