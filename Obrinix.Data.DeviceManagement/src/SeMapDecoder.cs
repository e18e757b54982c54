/*
 * Turns a binary section map into coarse and fine lookup tables, then uses them to convert a PTS
 * value into a packet number. Decode wraps the stream in a NetworkByteStream and runs three passes
 * in order. ParseHeader reads one record per stream PID, ParseBody fills each record's coarse and
 * fine lists from the blocks that follow, and Optimization merges several PID records into one.
 * PtsToPkn searches only the first entry of the list, so it expects the single merged entry that
 * Decode produces. Both public methods rethrow any failure as a FormatException with the original
 * error as inner exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Obrinix.Data.DeviceManagement
{
    internal sealed class SeMapDecoder : ISeMapDecoder
    {
        public IList<SeMapEntry> Decode(MemoryStream s)
        {
            try
            {
                // The returned list always holds exactly one entry: a single PID record is passed
                // through, and zero or several records are merged into one.
                return Parse(new NetworkByteStream(s));
            }
            catch (Exception e)
            {
                throw new FormatException("can't decode SEMap Data", e);
            }
        }

        /// <summary>
        /// Only entries[0] is consulted. Each of these ends in an index error that is rethrown as
        /// FormatException: an empty list, a PTS whose coarse part matches no coarse entry, or
        /// references pointing outside the fine list.
        /// </summary>
        public uint PtsToPkn(IList<SeMapEntry> entries, uint pts)
        {
            try
            {
                return PtsToPkn(entries[0], pts);
            }
            catch (Exception e)
            {
                throw new FormatException("can't fail to PtsToPkn", e);
            }
        }

        /// <summary>
        /// Works in two stages. It first finds the run of consecutive coarse entries sharing the
        /// PTS's coarse value and the slice of fine entries that run covers. It then picks the
        /// first fine entry in that slice at or above the requested fine value, and the coarse
        /// entry whose range holds it. Example: pts 0x1805 gives fine 5 and coarse 3. With coarse
        /// refs [0, 2, 4, 6] and values [2, 3, 3, 4], the run is entries 1..2 and the fine slice is
        /// 2..5. If fine entry 5 is first to reach 5, entry 2 (ref 4) supplies the coarse part.
        /// </summary>
        private uint PtsToPkn(SeMapEntry sectionMapEntry, uint pts)
        {
            //送出するパケットのPTS上位26bits（seconds）と下位11bits（1/2047秒）
            ushort pts_se_fine = (ushort)(pts & 0x000007FF); //pts[10:0]（0x7FF --→ 0000 0000 0000 0000 0000 0111 1111 1111） eit_se_fine
            ushort pts_se_coarse = (ushort)((pts & 0xFFFFF800) >> 11); //pts[37:11] 先頭2ビットは0埋め eit_se_coarse

            // Stays -1 when no coarse entry matches, which makes the indexing below throw.
            int pts_se_coarse_index = -1; //同じpts_se_coarseを取りうる
            // Index of the first entry after the run with a different coarse value; -1 means the
            // run reaches the end of the list.
            int pts_se_coarse_next_index = -1;
            for (int i = 0; i < sectionMapEntry.SeCoarseMapEntries.Count; i++)
            {
                SeMapEntry.SeCoarseMapEntry seCoarseMapEntry = sectionMapEntry.SeCoarseMapEntries[i];

                if (pts_se_coarse_index == -1 && pts_se_coarse == seCoarseMapEntry.PtsSeCoarse)
                {
                    pts_se_coarse_index = i;
                }

                // The scan stops at the first differing value after the match, so a later entry
                // with the same value is not joined to the run; runs must be contiguous.
                if (pts_se_coarse_index != -1 && pts_se_coarse != seCoarseMapEntry.PtsSeCoarse)
                {
                    pts_se_coarse_next_index = i;
                    break;
                }
            }

            // The fine slice starts where the run's first coarse entry points and ends, exclusive,
            // where the next run points, or at the end of the fine list.
            int refToSeFineId = (int)sectionMapEntry.SeCoarseMapEntries[pts_se_coarse_index].RefToSeFineId;
            int sefine_end_index = sectionMapEntry.SeFineMapEntries.Count;
            if (-1 != pts_se_coarse_next_index)
            {
                sefine_end_index = (int)sectionMapEntry.SeCoarseMapEntries[pts_se_coarse_next_index].RefToSeFineId;
            }
            else
            {
                // With no following run, the owner search below covers every coarse entry up to
                // the end of the list.
                pts_se_coarse_next_index = sectionMapEntry.SeCoarseMapEntries.Count;
            }

            // If no fine entry in the slice reaches the requested fine value, the slice's last
            // entry is used.
            int pts_se_fine_index = sefine_end_index - 1;
            for (int i = refToSeFineId; i < sefine_end_index; i++)
            {
                ushort pts_Se_fine = sectionMapEntry.SeFineMapEntries[i].PtsSefine;
                // Taking the first entry at or above the requested value finds the nearest one
                // only if fine values ascend within the slice.
                if (pts_se_fine <= pts_Se_fine)
                {
                    pts_se_fine_index = i;
                    break;
                }
            }

            // The owning coarse entry is the last one in the run whose RefToSeFineId is at or
            // below the chosen fine index. The loop stops at the first entry starting after that
            // index and steps back one, defaulting to the run's last entry.
            int MapEntryindex = pts_se_coarse_next_index - 1;
            for (int i = pts_se_coarse_index + 1; i < pts_se_coarse_next_index; i++)
            {
                if (pts_se_fine_index < (long)sectionMapEntry.SeCoarseMapEntries[i].RefToSeFineId)
                {
                    MapEntryindex = i - 1;
                    break;
                }
            }

            uint seCoarsePkn = sectionMapEntry.SeCoarseMapEntries[MapEntryindex].PknSeCoarse;
            uint seFinePkn = sectionMapEntry.SeFineMapEntries[pts_se_fine_index].PknSefine;

            // Only bits 17 and up of the coarse PKN are kept, and the 17-bit fine PKN fills the
            // low bits. For example, coarse 0x00034567 and fine 0x1ABCD give 0x00020000 + 0x1ABCD
            // = 0x0003ABCD.
            return (seCoarsePkn & 0xFFFE0000) + seFinePkn;
        }

        private IList<SeMapEntry> Parse(NetworkByteStream s)
        {
            // Order matters: ParseBody reads the bytes directly after the header using the counts
            // ParseHeader stored, and Optimization needs the filled lists.
            IList<SeMapEntry> entrys = ParseHeader(s);
            entrys = ParseBody(s, entrys);
            return Optimization(entrys);
        }


        /// <summary>
        /// Section Map Headerを解析する。
        /// </summary>
        private IList<SeMapEntry> ParseHeader(NetworkByteStream s)
        {
            byte section_map_table_id = s.ReadUint8();
            // The PID count is one byte, so at most 255 per-PID records of 12 bytes each follow.
            byte number_of_stream_PIDs = s.ReadUint8();

            List<SeMapEntry> section_Map_Entrys = new List<SeMapEntry>();
            for (int i = 0; i < number_of_stream_PIDs; i++)
            {
                ushort stream_PID = s.ReadUInt16();
                ushort temp_number_of_SE_coarse_entries = s.ReadUInt16();

                uint temp_number_of_SE_fine_entries = s.ReadUInt32();
                uint reserved = (uint)(temp_number_of_SE_coarse_entries & 0xFFFC);

                // The coarse count is split across two words: the low 2 bits of the first word
                // become bits 14..15 and the top 14 bits of the second word give the rest. The low
                // 18 bits of the second word are the fine count.
                uint number_of_SE_fine_temp = (uint)((3 & temp_number_of_SE_coarse_entries) << 14);
                // Example: first word 0x0001 and second word 0x00040005 give 16384 + 1 = 16385
                // coarse entries and 5 fine entries.
                uint temp = (temp_number_of_SE_fine_entries & 0xFFFC0000) >> 18;
                ushort number_of_SE_coarse_entries = (ushort)(number_of_SE_fine_temp + temp);
                uint number_of_SE_fine_entries = (temp_number_of_SE_fine_entries & 0x0003FFFF);

                uint section_map_for_one_stream_PID_start_address = s.ReadUInt32();
                section_Map_Entrys.Add(new SeMapEntry(stream_PID, number_of_SE_coarse_entries, number_of_SE_fine_entries, section_map_for_one_stream_PID_start_address));
            }

            // Two more bytes are consumed after the records so that the body starts at the next
            // word.
            ushort CRC_32 = s.ReadUInt16();

            return section_Map_Entrys;
        }

        /// <summary>
        /// Section MapのBodyを解析する
        /// </summary>
        private IList<SeMapEntry> ParseBody(NetworkByteStream s, IList<SeMapEntry> entries)
        {

            // Blocks are read back to back in header order, each sized by the counts ParseHeader
            // stored.
            foreach (SeMapEntry seMapEntry in entries)
            {
                s.ReadUInt32(); // Skip

                for (int i = 0; i < seMapEntry.NumberOfSeCoarseEntries; i++)
                {
                    // Each coarse entry is two words. The first holds the fine-entry reference in
                    // its top 18 bits and the coarse PTS in its low 14; for example, 0x00024003
                    // gives reference 9 and PTS 3. The second word is the coarse PKN.
                    uint temporaray_pts_se_coarse = s.ReadUInt32();
                    uint ref_to_SE_fine_id = (temporaray_pts_se_coarse & 0xFFFFC000) >> 14;
                    ushort pts_se_coarse = (ushort)(temporaray_pts_se_coarse & 0x00003FFF);
                    uint pkn_se_coarse = s.ReadUInt32();
                    seMapEntry.SeCoarseMapEntries.Add(new SeMapEntry.SeCoarseMapEntry(ref_to_SE_fine_id, pts_se_coarse, pkn_se_coarse));
                }

                for (int i = 0; i < seMapEntry.NumberOfSeFineEntries; i++)
                {
                    // Each fine entry is one word: 4 reserved bits, an 11-bit fine PTS in bits
                    // 17..27 and a 17-bit PKN in bits 0..16.
                    uint temporaray_pts_pkn_se_fine = s.ReadUInt32();
                    uint reserved = temporaray_pts_pkn_se_fine & 0xF0000000; // not Used
                    ushort pts_se_fine = (ushort)((temporaray_pts_pkn_se_fine & 0x0FFE0000) >> 17);
                    uint pkn_seFine = temporaray_pts_pkn_se_fine & 0x0001FFFF;
                    seMapEntry.SeFineMapEntries.Add(new SeMapEntry.SeFineMapEntry(pts_se_fine, pkn_seFine));
                }
            }
            return entries;
        }

        /// <summary>
        /// Merges all PID records into one entry with PID 0 and start address 0, concatenating the
        /// coarse and fine lists in order. Because the fine lists are concatenated, each PID's
        /// coarse references shift by the fine-entry count of the PIDs before it. If the first PID
        /// has 3 fine entries, a second-PID reference of 2 becomes 5.
        /// </summary>
        private IList<SeMapEntry> Optimization(IList<SeMapEntry> entries)
        {
            // ServiceDataLocationStreamId毎に処理する。
            if (1 == entries.Count) { return entries; }

            // With an empty input the loop does not run, and an entry with zero counts and empty
            // lists is returned.
            ushort number_of_SE_coarse_entries = 0;
            uint number_of_SE_fine_entries = 0;
            List<SeMapEntry.SeCoarseMapEntry> seCoarseMapEntries = new List<SeMapEntry.SeCoarseMapEntry>();
            List<SeMapEntry.SeFineMapEntry> seFineMapEntries = new List<SeMapEntry.SeFineMapEntry>();
            for (int id = 0; id < entries.Count; id++)
            {
                seCoarseMapEntries.AddRange(entries[id].SeCoarseMapEntries);
                // The coarse entries are the same objects the input records hold, so the shift
                // also shows through entries. The loop bound is NumberOfSeCoarseEntries, which
                // ParseBody keeps equal to each list's length.
                for (int n = number_of_SE_coarse_entries; n < number_of_SE_coarse_entries + entries[id].NumberOfSeCoarseEntries; n++)
                {
                    seCoarseMapEntries[n].RefToSeFineId += number_of_SE_fine_entries;
                }
                number_of_SE_coarse_entries += entries[id].NumberOfSeCoarseEntries;
                number_of_SE_fine_entries += entries[id].NumberOfSeFineEntries;
                seFineMapEntries.AddRange(entries[id].SeFineMapEntries);
            }

            SeMapEntry seMapEntry = new SeMapEntry(0, number_of_SE_coarse_entries, number_of_SE_fine_entries, 0);
            seMapEntry.SeCoarseMapEntries.AddRange(seCoarseMapEntries);
            seMapEntry.SeFineMapEntries.AddRange(seFineMapEntries);
            return new List<SeMapEntry>() { seMapEntry };
        }
    }
}
