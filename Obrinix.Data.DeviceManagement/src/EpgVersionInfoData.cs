/*
 * Holds per-service EPG version snapshots in DataContract form so they can be serialized and later
 * compared against a newer snapshot. Each item carries network, TS and service ids, 64-entry
 * version arrays for the basic and extended schedule tables, an LDT version, and a parameter byte
 * whose top three bits mark which tables are sent.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obrinix.Data.DeviceManagement
{
    [ DataContract ]
    public sealed class EpgVersionInfoData
    {
        /// <summary>
        /// Defaults to update date 0, broadcasting type CS and an empty item list.
        /// </summary>
        public EpgVersionInfoData()
        {
            this.Initialize(0, Common.BroadcastingType.CS);
        }

        public EpgVersionInfoData(uint updateDate , Common.BroadcastingType broadcastingType)
        {
            Initialize(updateDate, broadcastingType);
        }

        /// <summary>
        /// このバイナリを解析したEPG日時
        /// </summary>
        [ DataMember ]
        public uint UpdateDate { get; set; }

        /// <summary>
        /// 放送波種別
        /// </summary>
        [ DataMember ]
        public Common.BroadcastingType BroadcastingType { get; set; }

        /// <summary>
        /// 各サービスの版数
        /// </summary>
        [ DataMember ]
        public List<EpgVersionInfoDataItem> EpgVersionItems { get; set; }

        /// <summary>
        /// DataContractSerializer does not run constructors on deserialization, so EpgVersionItems
        /// then holds only what was serialized.
        /// </summary>
        private void Initialize(uint updateDate , Common.BroadcastingType broadcastingType)
        {
            this.UpdateDate = updateDate;
            this.BroadcastingType = broadcastingType;
            this.EpgVersionItems = new List<EpgVersionInfoDataItem>();
        }
    }

    [DataContract]
    public sealed class EpgVersionInfoDataItem
    {
        public EpgVersionInfoDataItem()
        {
        }

        /// <summary>
        /// ネットワークID
        /// </summary>
        [DataMember]
        public ushort NetworkId { get; set; }

        /// <summary>
        /// トランスポートストリーム識別
        /// </summary>
        [DataMember]
        public ushort TsId { get; set; }

        /// <summary>
        /// サービスID
        /// </summary>
        [DataMember]
        public ushort ServiceId{ get; set; }

        /// <summary>
        /// EIT[schedule basic]の版数
        /// </summary>
        [DataMember]
        public byte [] EitBasicVersion{ get; set; }

        /// <summary>
        /// EIT[schedule extended]の版数
        /// </summary>
        [DataMember]
        public byte [] EitExtVersion { get; set; }

        /// <summary>
        /// [LDT]の版数
        /// </summary>
        [DataMember]
        public byte LdtVersion{ get; set; }

        /// <summary>
        /// 伝送フォーマットパラメータ
        /// </summary>
        [DataMember]
        public byte TransmissionParams { get; set; }

        /// <summary>
        /// The three Has* flags read bits 0x80, 0x40 and 0x20 of TransmissionParams. For example,
        /// 0xA0 means the schedule and LDT tables are present and the extended table is not. These
        /// flags are not data members and are always derived from TransmissionParams.
        /// </summary>
        public bool HasEitSchTable
        {
            get { return (0x80 & this.TransmissionParams) != 0 ? true : false; }
        }

        public bool HasEitSchExtendedTable
        {
            get { return (0x40 & this.TransmissionParams) != 0 ? true : false; }
        }

        public bool HasLdtTable
        {
            get { return (0x20 & this.TransmissionParams) != 0 ? true : false; }
        }
    }
}
