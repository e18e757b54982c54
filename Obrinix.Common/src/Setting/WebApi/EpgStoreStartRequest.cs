/*
 * Form-encoded POST to /chEpg/EPGStoreStart that starts EPG storing for one broadcasting type.
 */
using System.Xml.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
    [Request("/chEpg/EPGStoreStart", PortType.WebApi, HttpMethod.POST, DataType.TextQuery, "application/x-www-form-urlencoded")]
    public class EpgStoreStartRequest
    {
        /// <summary>
        /// withClear is an int rather than a bool, so values other than 0 and 1 are not stopped
        /// here.
        /// </summary>
        public EpgStoreStartRequest(int broadcastingType, int withClear)
        {
            this.broadcastingType = broadcastingType;
            this.withClear = withClear;
        }

        /// <summary>
        /// 取得したいEPG情報の放送種別
        /// </summary>
        public int broadcastingType { get; set; }

        /// <summary>
        /// EPG保持領域
        /// 0:クリア無
        /// 1:クリア有
        /// </summary>
        public int withClear { get; set; }
    }
}
