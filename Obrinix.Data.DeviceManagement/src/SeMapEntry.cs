/*
 * Holds one stream PID's section map record: the counts and start address from its header, plus
 * the coarse and fine rows from its body. The coarse and fine row types are nested. A coarse row
 * points into the fine list by index, which is the only link between the two lists.
 */
using System.Collections.Generic;

namespace Obrinix.Data.DeviceManagement
{
    public sealed class SeMapEntry
    {
        /// <summary>
        /// One coarse row. RefToSeFineId is the index in SeFineMapEntries of the first fine row it
        /// covers, and it alone has a public setter, which the merge step uses to rebase it onto
        /// the combined fine list.
        /// </summary>
        public sealed class SeCoarseMapEntry
        {
            public SeCoarseMapEntry(uint ref_to_SE_fine_id, ushort pts_se_coarse, uint pkn_se_coarse)
            {
                RefToSeFineId = ref_to_SE_fine_id;
                PtsSeCoarse = pts_se_coarse;
                PknSeCoarse = pkn_se_coarse;
            }

            /// <summary>
            /// SeFineMapEntryへの参照情報
            /// </summary>
            public uint RefToSeFineId { set; get; }

            /// <summary>
            /// Coarse PTS value, 14 bits wide as parsed.
            /// </summary>
            public ushort PtsSeCoarse { private set; get; }

            /// <summary>
            /// Full 32-bit coarse PKN, of which the lookup uses only bits 17 and up.
            /// </summary>
            public uint PknSeCoarse { private set; get; }
        }

        /// <summary>
        /// One fine row: an 11-bit fine PTS and a 17-bit PKN that fills the low bits of the
        /// looked-up packet number.
        /// </summary>
        public sealed class SeFineMapEntry
        {
            public SeFineMapEntry(ushort pts_se_fine, uint pkn_se_fine)
            {
                PtsSefine = pts_se_fine;
                PknSefine = pkn_se_fine;
            }

            public ushort PtsSefine { private set; get; }

            public uint PknSefine { private set; get; }
        }

        /// <summary>
        /// Counts come from the header and the lists start empty. The body parser adds exactly that
        /// many rows, so counts and list lengths stay equal for parsed records.
        /// </summary>
        public SeMapEntry(ushort stream_PID, ushort number_of_SE_coarse_entries, uint number_of_SE_fine_entries, uint section_map_for_one_stream_PID_start_address)
        {
            StreamPid = stream_PID;
            NumberOfSeCoarseEntries = number_of_SE_coarse_entries;
            NumberOfSeFineEntries = number_of_SE_fine_entries;
            SeMapForOneStreamPidStartAddress = section_map_for_one_stream_PID_start_address;

            SeCoarseMapEntries = new List<SeCoarseMapEntry>();
            SeFineMapEntries = new List<SeFineMapEntry>();
        }

        /// <summary>
        /// Stream PIDを取得する。
        /// </summary>
        public ushort StreamPid { private set; get; }

        /// <summary>
        /// Stream PID内でのコースエントリ数を取得する
        /// </summary>
        public ushort NumberOfSeCoarseEntries { private set; get; }


        /// <summary>
        /// Stream PID内でのファインエントリ数を取得する
        /// </summary>
        public uint NumberOfSeFineEntries { private set; get; }


        /// <summary>
        /// Per-PID start address from the header; the merged entry stores 0.
        /// </summary>
        public uint SeMapForOneStreamPidStartAddress { private set; get; }


        public List<SeCoarseMapEntry> SeCoarseMapEntries { private set; get; }
        public List<SeFineMapEntry> SeFineMapEntries { private set; get; }
    }
}
