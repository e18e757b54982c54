/*
 * Builds binary EPG fetch requests by comparing two snapshots of per-service version data. Each
 * service in the current snapshot is matched by network, TS and service id against the previous
 * snapshot, and 64-bit update masks plus an LDT flag are computed for it; services with nothing to
 * fetch are dropped. The remaining items are batched ten per request and serialized into a
 * MemoryStream as a fixed header followed by one fixed-size record per item.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Json;
using Obrinix.Common;
using Obrinix.Common.Setting.WebApi;

namespace Obrinix.Data.DeviceManagement
{
    /// <summary>
    /// Create is the only public entry point; the private methods run in the order items, batches,
    /// then bytes.
    /// </summary>
    internal sealed class EpgGetRequestCreater : IEpgGetRequestCreater
    {
        /// <summary>
        /// WebApi用のEPG取得リクエストを作成する
        /// </summary>
        /// <param name="prev">前回のデータ版数</param>
        /// <param name="now">今回のデータ版数</param>
        /// <returns>WebApi用のEPG取得リクエストのリスト</returns>
        public List<EpgGetRequest> Create(EpgVersionInfoData prev, EpgVersionInfoData now)
        {
            List<EpgGetRequest> result = new List<EpgGetRequest>();

            // Each request holds at most 10 items. For example, 23 changed services give 3
            // requests carrying 10, 10 and 3 items, and no changes give an empty list.
            foreach (var data in this.CreateEpgGetRequestDatas(prev, now))
            {
                var request = new EpgGetRequest();
                request.Data = new MemoryStream();
                WriteEpgGetRequestData(data, request.Data);
                result.Add(request);
            }
            return result;
        }

        /// <summary>
        /// EPG取得用バイナリデータを作成する
        /// </summary>
        /// <param name="d"></param>
        /// <param name="s"></param>
        private void WriteEpgGetRequestData(EpgGetRequestData d, MemoryStream s)
        {
            // The 8-byte header is 1, 8, the broadcasting type, 0, a 16-bit item count written by
            // NetworkByteStream, then 0, 0.
            var ns = new NetworkByteStream(s);
            ns.Stream.WriteByte(1);
            ns.Stream.WriteByte(8);

            ns.Stream.WriteByte((byte)d.BroadcastingType);
            ns.Stream.WriteByte(0);
            ns.WriteUInt16((ushort)d.EpgGetRequestDataItems.Count);
            ns.Stream.WriteByte(0);
            ns.Stream.WriteByte(0);

            foreach (var item in d.EpgGetRequestDataItems)
            {
                this.WriteEpgGetRequestDataItem(item, ns);
            }
        }

        /// <summary>
        /// EPG取得用バイナリのアイテムデータを作成する
        /// </summary>
        /// <param name="d"></param>
        /// <param name="ns"></param>
        private void WriteEpgGetRequestDataItem(EpgGetRequestDataItem d, NetworkByteStream ns)
        {
            // Each record is 24 bytes: three 16-bit ids, an LDT byte, a zero byte, then the 8-byte
            // basic and 8-byte extended masks. A 3-item request is therefore 8 + 72 = 80 bytes.
            ns.WriteUInt16((ushort)d.NetworkId);
            ns.WriteUInt16((ushort)d.TsId);
            ns.WriteUInt16((ushort)d.ServiceId);
            ns.Stream.WriteByte(d.Ldt ? (byte)1 : (byte)0);
            ns.Stream.WriteByte(0);
            ns.Stream.Write(d.SchBasicUpdateFlags, 0, d.SchBasicUpdateFlags.Length);
            ns.Stream.Write(d.SchExtUpdateedFlags, 0, d.SchExtUpdateedFlags.Length);
        }

        private List<EpgGetRequestData> CreateEpgGetRequestDatas(EpgVersionInfoData prev, EpgVersionInfoData now)
        {
            List<EpgGetRequestData> result = new List<EpgGetRequestData>();
            var datas = this.CreateGetRequestDataItems(prev, now);
            for (int i = 0; i < datas.Count; i += 10)
            {
                // Every batch takes its broadcasting type from the current snapshot; prev's type
                // is never checked.
                var d = new EpgGetRequestData(now.BroadcastingType);
                for (int j = 0; j < 10 && i + j < datas.Count; j++)
                {
                    var item = datas[i + j];
                    d.EpgGetRequestDataItems.Add(item);
                }
                result.Add(d);
            }
            return result;
        }

        private List<EpgGetRequestDataItem> CreateGetRequestDataItems(EpgVersionInfoData prev, EpgVersionInfoData now)
        {
            var result = new List<EpgGetRequestDataItem>();
            // A null prev makes every service count as new. Services present only in prev are
            // ignored.
            foreach (var v in now.EpgVersionItems)
            {
                EpgVersionInfoDataItem prevVerItem = null;
                if (prev != null)
                {
                    // 同じサービスを探す
                    prevVerItem = this.Find(prev.EpgVersionItems, v.NetworkId, v.TsId, v.ServiceId);
                }
                var item = this.CreateGetRequestDataItem(v, prevVerItem);
                if (item != null)
                {
                    result.Add(item);
                }
            }
            return result;
        }

        /// <summary>
        /// Linear scan that returns the first match on all three ids, or null.
        /// </summary>
        private EpgVersionInfoDataItem Find(List<EpgVersionInfoDataItem> items, ushort networkId, ushort tsid, ushort serviceId)
        {
            foreach (var item in items)
            {
                if (item.NetworkId == networkId
                    && item.TsId == tsid
                    && item.ServiceId == serviceId)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// 差分取得用の値を作成する
        /// </summary>
        /// <param name="s1"></param>
        /// <param name="s2"></param>
        /// <returns></returns>
        private EpgGetRequestDataItem CreateGetRequestDataItem(EpgVersionInfoDataItem s1, EpgVersionInfoDataItem s2)
        {
            // s1 is the current version data and s2 is the previous one or null.
            EpgGetRequestDataItem result = new EpgGetRequestDataItem(s1.NetworkId, s1.TsId, s1.ServiceId);
            if (s2 != null)
            {
                // With a previous entry, versions are compared directly, without checking the Has*
                // flags.
                result.SchBasicUpdateFlags = this.CreateEitReceiveBit(s1.EitBasicVersion, s2.EitBasicVersion);
                result.SchExtUpdateedFlags = this.CreateEitReceiveBit(s1.EitExtVersion, s2.EitExtVersion);
                result.Ldt = s1.LdtVersion != s2.LdtVersion ? true : false;
            }
            else
            {
                if (s1.HasEitSchTable)
                {
                    result.SchBasicUpdateFlags = this.CreateEitReceiveBit(s1.EitBasicVersion, null);
                }

                if (s1.HasEitSchExtendedTable)
                {
                    result.SchExtUpdateedFlags = this.CreateEitReceiveBit(s1.EitExtVersion, null);
                }

                // Without a previous entry, only tables marked present in TransmissionParams are
                // requested, and LDT also requires a version other than 0xFF.
                result.Ldt = (s1.HasLdtTable && 0xFF != s1.LdtVersion) ? true : false;
            }

            // フラグが存在しなければ差分なし.
            if (false == this.ExistUpdateBit(result.SchBasicUpdateFlags)
                && false == this.ExistUpdateBit(result.SchExtUpdateedFlags)
                && false == result.Ldt)
            {
                // EPG更新なしのために差分なし
                return null;
            }
            return result;
        }

        /// <summary>
        /// どのEIT[schedule basic]が更新されたかを、
        /// 前回の情報と今回の情報から、64bitの更新フラグを作成する
        /// </summary>
        /// <param name="newVersion">今回の版数</param>
        /// <param name="oldVersion">前回の版数</param>
        /// <returns>更新フラグ</returns>
        private byte[] CreateEitReceiveBit(byte[] newVersion, byte[] oldVersion)
        {
            // Table n maps to byte n/8, bit 0x80 >> (n%8); for example, table 9 sets 0x40 in byte
            // 1. Both arrays must hold at least 64 entries or indexing throws.
            byte[] result = new byte[8];

            for (int i = 0; i < 8; i++)
            {
                byte flags = 0x00000080;
                for (int j = 0; j < 8; j++)
                {
                    int table = (i * 8) + j;
                    // A version of 0xFF never sets a bit. Otherwise the bit is set when there is
                    // no old array or the old version differs.
                    if (newVersion[table] != 0xFF)
                    {
                        if (oldVersion == null || oldVersion[table] != newVersion[table])
                        {
                            result[i] |= flags;
                        }
                    }
                    flags >>= 1;
                }
            }
            return result;
        }

        /// <summary>
        /// 更新のbitフラグが存在するか調べる
        /// </summary>
        /// <param name="bitFlags"></param>
        /// <returns></returns>
        private bool ExistUpdateBit(byte[] bitFlags)
        {
            // Checks only the first 8 bytes, matching the mask size built above.
            for (int i = 0; i < 8; i++)
            {
                if (bitFlags[i] != 0x00)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// One request's worth of items; Items is created empty and filled by the batching loop.
    /// </summary>
    internal sealed class EpgGetRequestData
    {
        public EpgGetRequestData(BroadcastingType broadcastingType)
        {
            this.BroadcastingType = broadcastingType;
            this.EpgGetRequestDataItems = new List<EpgGetRequestDataItem>();
        }

        public BroadcastingType BroadcastingType { get; private set; }
        public List<EpgGetRequestDataItem> EpgGetRequestDataItems { get; private set; }
    }

    /// <summary>
    /// Per-service request entry; both masks start as 8 zero bytes, meaning nothing to fetch.
    /// </summary>
    internal sealed class EpgGetRequestDataItem
    {
        /// <summary>
        /// EPG取得情報の初期化
        /// </summary>
        /// <param name="networkId"></param>
        /// <param name="tsid"></param>
        /// <param name="serviceId"></param>
        public EpgGetRequestDataItem(ushort networkId, ushort tsid, ushort serviceId)
        {
            this.NetworkId = networkId;
            this.TsId = tsid;
            this.ServiceId = serviceId;
            this.SchBasicUpdateFlags = new byte[8];
            this.SchExtUpdateedFlags = new byte[8];
        }

        /// <summary>
        /// ネットワークID
        /// </summary>
        public ushort NetworkId { get; set; }

        /// <summary>
        /// トランスポートストリーム識別
        /// </summary>
        public ushort TsId { get; set; }

        /// <summary>
        /// サービスID
        /// </summary>
        public ushort ServiceId { get; set; }

        /// <summary>
        /// True:あり　False:なし
        /// </summary>
        public bool Ldt { get; set; }

        /// <summary>
        /// EIT[schedule basic 情報]の更新フラグ
        /// </summary>
        public byte[] SchBasicUpdateFlags { get; set; }

        /// <summary>
        /// EIT[schedule extended 情報]の更新フラグ
        /// </summary>
        public byte[] SchExtUpdateedFlags { get; set; }
    }
}
