/*
 * Form-encoded POST to /schedule/reservedInfoUpdate that changes an existing reservation, chosen
 * by id, in quality, bitrate ID, priority, conflict handling and storage device.
 */
using System.Xml.Serialization;

namespace Obrinix.Common.Setting.WebApi
{
    [Request("/schedule/reservedInfoUpdate", PortType.NvrNonUpnp, HttpMethod.POST, DataType.TextQuery, "application/x-www-form-urlencoded")]
    public class ReservedInfoUpdateRequest
    {
        /// <summary>
        /// The parameter order differs from ReservedInfoCreateRequest: quality comes before
        /// conditionId here, and priorityChange takes the place of priorityFlag. The three ints
        /// after conditionId all compile if swapped, so named arguments help.
        /// </summary>
        public ReservedInfoUpdateRequest(string id, int quality, string conditionId, int priorityChange, int forceFlag, int storageId)
        {
            this.id = id;
            this.quality = quality;
            this.conditionId = conditionId;
            this.priorityChange = priorityChange;
            this.forceFlag = forceFlag;
            this.storageId = storageId;
        }

        /// <summary>
        /// 録画予約ID
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// DTCP有効画質
        /// </summary>
        public int quality { get; set; }

        /// <summary>
        /// ビットレートID
        /// </summary>
        public string conditionId { get; set; }

        /// <summary>
        /// 録画優先度
        /// </summary>
        public int priorityChange { get; set; }

        /// <summary>
        /// 予約フラグ
        /// 0:競合時のケアなし
        /// 1:競合していても予約する
        /// </summary>
        public int forceFlag { get; set; }

        /// <summary>
        /// 保存先デバイスID
        /// </summary>
        public int storageId { get; set; }
    }
}
