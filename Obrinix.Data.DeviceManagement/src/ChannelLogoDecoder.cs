using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media.Imaging;
using Obrinix.Common;

namespace Obrinix.Data.DeviceManagement
{
    /// <summary>
    /// Channel logo decoder. The station logo layout is the one StbChannelLogoAgent writes: per
    /// channel a little-endian Int32 length, a little-endian Int32 service id and the image bytes,
    /// each XORed with 0x9D. The recorder's logo200/logo400.bdt layout is not in the files, so
    /// those two calls throw NotSupportedException and the fetch ends with that error.
    /// </summary>
    internal sealed class ChannelLogoDecoder : IChannelLogoDecoder
    {
        public List<ChannelLogo> ParseLogoFile(MemoryStream s)
        {
            throw new NotSupportedException("logo200.bdt layout");
        }

        public MemoryStream MergeLogoFile(MemoryStream s1, MemoryStream s2)
        {
            throw new NotSupportedException("logo200.bdt layout");
        }

        public List<ChannelLogo> ParseStbLogoFile(MemoryStream s)
        {
            var logos = new List<ChannelLogo>();
            foreach (var entry in ReadStbEntries(s))
            {
                var image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = new MemoryStream(entry.Value);
                image.EndInit();
                image.Freeze();
                logos.Add(new ChannelLogo(BroadcastingType.NetWork_Channel, (uint)entry.Key, image));
            }
            return logos;
        }

        /// <summary>
        /// Entries of s2 replace those of s1 with the same service id.
        /// </summary>
        public MemoryStream MergeStbLogoFile(MemoryStream s1, MemoryStream s2)
        {
            var merged = new SortedDictionary<int, byte[]>();
            foreach (var e in ReadStbEntries(s1)) merged[e.Key] = e.Value;
            foreach (var e in ReadStbEntries(s2)) merged[e.Key] = e.Value;

            var output = new MemoryStream();
            foreach (var e in merged)
            {
                var bytes = (byte[])e.Value.Clone();
                for (int i = 0; i < bytes.Length; i++) bytes[i] ^= 0x9d;
                output.Write(BitConverter.GetBytes(bytes.Length), 0, 4);
                output.Write(BitConverter.GetBytes(e.Key), 0, 4);
                output.Write(bytes, 0, bytes.Length);
            }
            output.Position = 0;
            return output;
        }

        /// <summary>
        /// Service id and unmasked image bytes of each entry; a short entry ends the list.
        /// </summary>
        private static IEnumerable<KeyValuePair<int, byte[]>> ReadStbEntries(MemoryStream s)
        {
            var list = new List<KeyValuePair<int, byte[]>>();
            if (s == null) return list;
            var data = s.ToArray();
            int pos = 0;
            while (pos + 8 <= data.Length)
            {
                int length = BitConverter.ToInt32(data, pos);
                int serviceId = BitConverter.ToInt32(data, pos + 4);
                pos += 8;
                if (length < 0 || pos + length > data.Length) break;
                var bytes = new byte[length];
                for (int i = 0; i < length; i++) bytes[i] = (byte)(data[pos + i] ^ 0x9d);
                pos += length;
                list.Add(new KeyValuePair<int, byte[]>(serviceId, bytes));
            }
            return list;
        }
    }
}
