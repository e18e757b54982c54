/*
 * Form-encoded POST to /schedule/reservedInfoDelete that removes the reservation named by id.
 */
using System.Xml.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
    [Request("/schedule/reservedInfoDelete", PortType.NvrNonUpnp, HttpMethod.POST, DataType.TextQuery, "application/x-www-form-urlencoded")]
    public class ReservedInfoDeleteRequest
    {
        /// <summary>
        /// forceFlag is an int, so values other than 0 and 1 are not rejected here. tokenForStb is
        /// stored as given, null included, and nothing checks that id is non-empty.
        /// </summary>
        public ReservedInfoDeleteRequest(string id, int forceFlag, string tokenForStb)
        {
            this.id = id;
            this.forceFlag = forceFlag;
            this.tokenForStb = tokenForStb;
        }

        /// <summary>
        /// 録画予約ID
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// 削除フラグ
        /// 0: 録画中は削除できない
        /// 1: 録画中も削除する
        /// </summary>
        public int forceFlag { get; set; }

        /// <summary>
        /// stbトークン
        /// </summary>
        public string tokenForStb { get; set; }
    }
}
