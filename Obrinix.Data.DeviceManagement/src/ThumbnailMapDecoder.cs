/*
 * Parses a thumbnail map made of a big-endian 4-byte item count followed by one 4-byte entry per
 * item, into a read-only item list tied to the given record.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Collections.ObjectModel;
using Obrinix.Common;


namespace Obrinix.Data.DeviceManagement
{
    internal class ThumbnailMapDecoder : IThumbnailMapDecoder
    {
        public ThumbnailMap Decode(MemoryStream s, Record record)
        {
            byte[] data = s.ToArray();

            if (data.Length < 4)
                throw new FormatException();

            uint itemCount = (uint)(data[0] << 24) | (uint)(data[1] << 16) | (uint)(data[2] << 8) | data[3];

            // The length must match exactly: a count of 2 needs 4 + 2*4 = 12 bytes.
            if (data.Length != 4 + itemCount * 4)
                throw new FormatException();

            List<ThumbnailMap.Item> items = new List<ThumbnailMap.Item>();

            for (int i = 0, idx = 4 ; i < itemCount ; ++i, idx += 4)
            {
                // The entry's first byte is skipped, so bytes 00 01 02 03 give the address
                // 0x010203.
                uint address = (uint)((uint)data[idx + 1] << 16) | (uint)((uint)data[idx + 2] << 8) | data[idx + 3];
                items.Add(new ThumbnailMap.Item(address, i));
            }

            return new ThumbnailMap(record, new ReadOnlyCollection<ThumbnailMap.Item>(items));
        }

    }
}
