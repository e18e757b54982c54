/*
 * Parameters of a GET to /status/EPGVersionInfoGet on the WebApi port, sent as a text query that
 * carries the broadcasting type given to the constructor.
 */
namespace Obrinix.Common.Setting.WebApi
{
    /// <summary>
    /// EPG更新時刻ファイル(ADF)取得要求パラメータ
    /// </summary>
    [Request("/status/EPGVersionInfoGet", PortType.WebApi, HttpMethod.GET, DataType.TextQuery)]
    public class EpgVersionInfoGetRequest
    {
        public EpgVersionInfoGetRequest(int broadcastingType)
        {
            this.broadcastingType = broadcastingType;
        }

        /// <summary>
        /// 放送種別
        /// </summary>
        public int broadcastingType { get; set; }
    }
}
