using System.IO;

namespace Obrinix.Data.DeviceManagement
{
    /// <summary>
    /// Parses the answer of /status/EPGVersionInfoGet. Layout (big-endian): update date (UInt32),
    /// broadcasting type (byte), a reserved byte, item count (UInt16); then per service network id,
    /// TS id, service id (UInt16 each), transmission parameters (byte), LDT version (byte), 64
    /// bytes of EIT[schedule basic] versions and 64 bytes of EIT[schedule extended] versions (one
    /// per table, 0xFF = table absent).
    /// </summary>
    internal sealed class EpgVersionInfoParser : IEpgVersionInfoParser
    {
        private const int VersionTableCount = 64;

        public EpgVersionInfoData Parse(Stream s)
        {
            var ns = new NetworkByteStream(s);
            uint updateDate = ns.ReadUInt32();
            var broadcastingType = (Common.BroadcastingType)ns.ReadUint8();
            ns.ReadUint8();
            int count = ns.ReadUInt16();

            var data = new EpgVersionInfoData(updateDate, broadcastingType);
            for (int i = 0; i < count; i++)
            {
                var item = new EpgVersionInfoDataItem();
                item.NetworkId = ns.ReadUInt16();
                item.TsId = ns.ReadUInt16();
                item.ServiceId = ns.ReadUInt16();
                item.TransmissionParams = ns.ReadUint8();
                item.LdtVersion = ns.ReadUint8();
                item.EitBasicVersion = ReadBytes(ns, VersionTableCount);
                item.EitExtVersion = ReadBytes(ns, VersionTableCount);
                data.EpgVersionItems.Add(item);
            }
            return data;
        }

        private static byte[] ReadBytes(NetworkByteStream ns, int count)
        {
            var bytes = new byte[count];
            for (int i = 0; i < count; i++)
            {
                bytes[i] = ns.ReadUint8();
            }
            return bytes;
        }
    }
}
