/*
 * Turns a raw chapter stream into a Chapter whose items carry only a byte Position, read from
 * consecutive 16-byte records. Only the first eight bytes of each record contribute to the
 * position.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.IO;

using Obrinix.Common;

namespace Obrinix.Data.DeviceManagement
{
    public class NvrChapterDecoder : INvrChapterDecoder
    {
        #region INvrChapterDecoder メンバー

        public Chapter Decode(MemoryStream ms, Record record)
        {
            byte[] rawData = ms.ToArray();

            var chapterItems = new List<Chapter.Item>();
            // An empty stream gives an empty item list; a length that is not a multiple of 16
            // makes Array.Copy throw on the last partial record.
            for (int i = 0; i < rawData.Length; i += 16)
            {
                byte[] posBinary = new byte[8];
                byte[] Unused = new byte[4];
                byte[] ReqFrameNum = new byte[4];
                Array.Copy(rawData, i, posBinary, 0, 8);
                Array.Copy(rawData, i + 8, Unused, 0, 4);
                Array.Copy(rawData, i + 12, ReqFrameNum, 0, 4);

                ulong pos = 0;
                Chapter.Item item = new Chapter.Item();
                // Bytes are accumulated from index 7 down to 0, so posBinary[0] ends up as the
                // least significant byte.
                for (int j = 7; j >= 0; j--)
                {
                    pos = pos + posBinary[j];
                    pos <<= 8;
                }
                pos >>= 8;
                pos >>= 11;
                item.Position = pos;

                chapterItems.Add(item);
            }

            return new Chapter(record, new ReadOnlyCollection<Chapter.Item>(chapterItems));
        }

        #endregion
    }
}
