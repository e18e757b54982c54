/*
 * Turns a byte buffer of EPG blocks into flat lists of events and LDT descriptions. Parse reads
 * the leading type byte, then walks each length-prefixed block and hands it to ParseSections.
 * ParseSections steps from section to section and sends EIT and LDT bodies, without their trailing
 * CRC, to ParseEit or ParseLdt. Both read their fixed headers and pass each descriptor loop to
 * ParseEventDescriptors, which fills one EitEvent; ParseLdt keeps only its name, text and items. A
 * block or section that overruns throws InvalidDataException, while an overrunning descriptor only
 * ends its loop.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Obrinix.Data.EITCore
{
    /// <summary>
    /// Reads the EPG data given to IEPGDBManager.SetEPGData.
    ///
    /// Framing (the files show it for the BD recorder path, where Obrinix.Data.DeviceManagement's EpgDbManager builds it
    /// from the unpacked /chEpg/EPGGet blocks; the NVR path hands the /chEpg/EPGGet response over
    /// unchanged and is read with the same framing):
    ///   byte 0          broadcasting type (BroadcastingType value), stored as broadcasting_type
    ///   then, to the end of the data, blocks of
    ///     4 bytes       big-endian length N
    ///     N bytes       service information sections, one after the other, each framed by its
    ///                   own section_length; 0xFF stuffing ends a block
    ///
    /// Sections read: EIT (table_id 0x4E-0x6F: p/f and schedule; 0x58-0x5F and 0x68-0x6F are the
    /// extended schedule tables) and LDT (table_id 0xC7). Other tables are stepped over. Event
    /// fields: event_id, start_time (MJD + BCD, JST), duration (BCD), free_CA_mode and the
    /// descriptors short event 0x4D, extended event 0x4E, component 0x50, content 0x54, parental
    /// rating 0x55, digital copy control 0xC1, audio component 0xC4, series 0xD5, LDT linkage
    /// 0xDC and data content 0xFD. The CRC is not checked.
    /// </summary>
    internal class EitParser
    {
        public const string TimeFormat = "yyyy-MM-dd HH:mm:ss";

        /// <summary>
        /// The first byte of the data, stored as read.
        /// </summary>
        public int BroadcastingType;
        /// <summary>
        /// Each EIT event with a defined start time, in the order met; the same event from p/f and
        /// schedule tables is not merged here.
        /// </summary>
        public List<EitEvent> Events = new List<EitEvent>();
        /// <summary>
        /// One entry per LDT description, in the order met.
        /// </summary>
        public List<LdtDescription> Descriptions = new List<LdtDescription>();

        public static EitParser Parse(byte[] data)
        {
            var p = new EitParser();
            // An empty array throws; a one-byte array is valid and yields empty lists.
            if (data == null || data.Length < 1)
            {
                throw new InvalidDataException("no EPG data");
            }
            p.BroadcastingType = data[0];
            int pos = 1;
            while (pos + 4 <= data.Length)
            {
                // Big-endian 32-bit length, so 00 00 01 2C gives 300; a first byte of 0x80 or more
                // makes the int negative, which the next check rejects.
                int len = (data[pos] << 24) | (data[pos + 1] << 16) | (data[pos + 2] << 8) | data[pos + 3];
                pos += 4;
                if (len < 0 || pos + len > data.Length)
                {
                    throw new InvalidDataException("EPG block runs past the end of the data");
                }
                p.ParseSections(data, pos, pos + len);
                pos += len;
            }
            // The loop stops when fewer than four bytes remain, so one to three leftover bytes
            // mean a cut-off length field.
            if (pos != data.Length)
            {
                throw new InvalidDataException("EPG data ends inside a block length");
            }
            return p;
        }

        void ParseSections(byte[] d, int pos, int end)
        {
            // A 0xFF where a table_id would stand is stuffing and ends the block; fewer than three
            // bytes left also end it, without error.
            while (pos + 3 <= end && d[pos] != 0xFF)
            {
                int tableId = d[pos];
                // section_length is the low 12 bits of bytes 1-2 and counts the bytes after
                // itself, so the section spans 3 + sectionLength bytes.
                int sectionLength = ((d[pos + 1] & 0x0F) << 8) | d[pos + 2];
                int next = pos + 3 + sectionLength;
                if (next > end)
                {
                    throw new InvalidDataException(string.Format("section 0x{0:X2} runs past its block", tableId));
                }
                // 15 is the EIT header after section_length (11 bytes) plus the 4-byte CRC;
                // shorter EIT sections and all other tables are skipped but still stepped over.
                // Passing next - 4 keeps the CRC from being read as event data.
                if (tableId >= 0x4E && tableId <= 0x6F && sectionLength >= 15)
                {
                    ParseEit(d, pos, next - 4);
                }
                else if (tableId == 0xC7 && sectionLength >= 13)
                {
                    // 13 is the LDT header after section_length (9 bytes) plus the CRC.
                    ParseLdt(d, pos, next - 4);
                }
                pos = next;
            }
        }

        void ParseEit(byte[] d, int s, int end)
        {
            int tableId = d[s];
            int serviceId = (d[s + 3] << 8) | d[s + 4];
            int sectionNumber = d[s + 6];
            bool extendedTable = (tableId >= 0x58 && tableId <= 0x5F) || (tableId >= 0x68 && tableId <= 0x6F);
            // Offset 14 skips the fixed header through last_table_id; the event loop starts there.
            int pos = s + 14;
            // Each event needs its 12-byte fixed part; a shorter tail before the CRC ends the
            // loop.
            while (pos + 12 <= end)
            {
                var ev = new EitEvent();
                ev.ServiceId = serviceId;
                ev.SectionNumber = sectionNumber;
                ev.FromExtendedTable = extendedTable;
                ev.EventId = (d[pos] << 8) | d[pos + 1];
                ev.Start = ToDateTime(d, pos + 2);
                // Three BCD bytes hh mm ss turned into seconds: 01 30 00 gives 3600 + 1800 + 0 =
                // 5400.
                ev.Duration = Bcd(d[pos + 7]) * 3600 + Bcd(d[pos + 8]) * 60 + Bcd(d[pos + 9]);
                // Bcd reads 0xFF as 165, so the all-ones undefined duration is set to 0 instead of
                // a huge value.
                if (d[pos + 7] == 0xFF && d[pos + 8] == 0xFF && d[pos + 9] == 0xFF)
                {
                    ev.Duration = 0;
                }
                // Byte 10 holds running_status (3 bits), free_CA_mode (1 bit) and the top 4 bits
                // of the 12-bit descriptor loop length.
                ev.FreeCaMode = (d[pos + 10] >> 4) & 1;
                int loop = ((d[pos + 10] & 0x0F) << 8) | d[pos + 11];
                pos += 12;
                // The loop length is clamped to the section end, and the next event starts where
                // the clamped loop stops.
                int dend = Math.Min(pos + loop, end);
                ParseEventDescriptors(d, pos, dend, ev);
                pos = dend;
                // Events with an undefined start are parsed but dropped; the position has already
                // moved past them.
                if (ev.Start.HasValue)
                {
                    Events.Add(ev);
                }
            }
        }

        void ParseLdt(byte[] d, int s, int end)
        {
            // LDT header: original service id at 3, transport_stream_id at 8, original_network_id
            // at 10; descriptions start at 12.
            int serviceId = (d[s + 3] << 8) | d[s + 4];
            int tsId = (d[s + 8] << 8) | d[s + 9];
            int onId = (d[s + 10] << 8) | d[s + 11];
            int pos = s + 12;
            while (pos + 5 <= end)
            {
                var desc = new LdtDescription();
                desc.ServiceId = serviceId;
                desc.TransportStreamId = tsId;
                desc.OriginalNetworkId = onId;
                desc.DescriptionId = (d[pos] << 8) | d[pos + 1];
                // Each description is description_id (2 bytes), 12 reserved bits and a 12-bit
                // descriptor loop length, 5 bytes in all.
                int loop = ((d[pos + 3] & 0x0F) << 8) | d[pos + 4];
                pos += 5;
                int dend = Math.Min(pos + loop, end);
                // A temporary EitEvent collects the descriptors so one parser serves both tables;
                // only name, text and items are kept.
                var ev = new EitEvent();
                ParseEventDescriptors(d, pos, dend, ev);
                desc.Name = ev.Name;
                desc.Text = ev.Text;
                desc.Items = ev.Items;
                Descriptions.Add(desc);
                pos = dend;
            }
        }

        void ParseEventDescriptors(byte[] d, int pos, int end, EitEvent ev)
        {
            // Extended event items may run over several descriptors: an item with an empty
            // description continues the previous item's text, so the bytes are joined first.
            var itemDescs = new List<byte[]>();
            var itemTexts = new List<List<byte>>();
            // Each descriptor is tag, 8-bit length, body; one whose length runs past the end stops
            // the pass, keeping what was already read.
            while (pos + 2 <= end)
            {
                int tag = d[pos];
                int len = d[pos + 1];
                int p = pos + 2;
                int dend = p + len;
                if (dend > end)
                {
                    break;
                }
                switch (tag)
                {
                    case 0x4D: // short event
                        // Body: 3-byte language code, name length, name, text length, text; 5
                        // bytes is the least that holds both lengths.
                        if (len >= 5)
                        {
                            int nl = d[p + 3];
                            // The text length byte must lie inside the body, else neither name nor
                            // text is set; the text is cut to the bytes left.
                            if (p + 4 + nl < dend)
                            {
                                ev.Name = AribString.Decode(d, p + 4, nl);
                                int tl = d[p + 4 + nl];
                                ev.Text = AribString.Decode(d, p + 5 + nl, Math.Min(tl, dend - (p + 5 + nl)));
                            }
                        }
                        break;
                    case 0x4E: // extended event
                        if (len >= 5)
                        {
                            // After descriptor_number and a 3-byte language code comes
                            // length_of_items at offset 4; items are read up to that length or the
                            // body end, whichever comes first.
                            int itemsEnd = Math.Min(p + 5 + d[p + 4], dend);
                            int q = p + 5;
                            while (q + 1 <= itemsEnd)
                            {
                                int dl = d[q];
                                // The item_length byte must fall before itemsEnd, else the rest of
                                // this descriptor is skipped.
                                if (q + 1 + dl >= itemsEnd)
                                {
                                    break;
                                }
                                int il = d[q + 1 + dl];
                                int ip = q + 2 + dl;
                                il = Math.Min(il, itemsEnd - ip);
                                // A new item starts on a non-empty description or when none exists
                                // yet. Example: an item with 10 text bytes followed by one with
                                // description length 0 and 6 bytes gives one item of 16 bytes.
                                if (dl > 0 || itemTexts.Count == 0)
                                {
                                    var desc = new byte[dl];
                                    Array.Copy(d, q + 1, desc, 0, dl);
                                    itemDescs.Add(desc);
                                    itemTexts.Add(new List<byte>());
                                }
                                for (int k = 0; k < il; k++)
                                {
                                    itemTexts[itemTexts.Count - 1].Add(d[ip + k]);
                                }
                                q = ip + il;
                            }
                        }
                        break;
                    case 0x50: // component (video)
                        if (len >= 6)
                        {
                            // Byte 0 carries stream_content, byte 1 component_type; a later
                            // component descriptor overwrites an earlier one.
                            ev.VideoComponentType = d[p + 1];
                        }
                        break;
                    case 0x54: // content
                        // Each 2-byte entry gives the two nibbles of its first byte, skipping the
                        // user byte: 0x31 0xFF gives [3, 1]. A trailing odd byte is ignored.
                        for (int q = p; q + 2 <= dend; q += 2)
                        {
                            ev.Contents.Add(new[] { d[q] >> 4, d[q] & 0x0F });
                        }
                        break;
                    case 0x55: // parental rating
                        if (len >= 4)
                        {
                            // The first 3 bytes are a country code; only the first country's
                            // rating byte is kept.
                            ev.ParentalRating = d[p + 3];
                        }
                        break;
                    case 0xC1: // digital copy control
                        if (len >= 1)
                        {
                            // copy_control_type is bits 3-2 of the first byte.
                            ev.CopyControlType = (d[p] >> 2) & 0x03;
                        }
                        break;
                    case 0xC4: // audio component
                        if (len >= 9)
                        {
                            var a = new EitAudio();
                            a.ComponentType = d[p + 1];
                            // Byte 5 holds main_component_flag at bit 6 and sampling_rate in bits
                            // 3-1; the language code is the 3 ASCII bytes after it. Each audio
                            // descriptor adds one entry.
                            a.MainComponentFlag = (d[p + 5] >> 6) & 1;
                            a.SamplingRate = (d[p + 5] >> 1) & 0x07;
                            a.LanguageCode = System.Text.Encoding.ASCII.GetString(d, p + 6, 3);
                            ev.Audios.Add(a);
                        }
                        break;
                    case 0xD5: // series
                        if (len >= 8)
                        {
                            var s = new EitSeries();
                            s.SeriesId = (d[p] << 8) | d[p + 1];
                            s.RepeatLabel = d[p + 2] >> 4;
                            s.ProgramPattern = (d[p + 2] >> 1) & 0x07;
                            s.ExpireDateValidFlag = d[p + 2] & 1;
                            int mjd = (d[p + 3] << 8) | d[p + 4];
                            // Only the year of the MJD expiry date is kept, and 0 when the valid
                            // flag is clear.
                            s.ExpireDateYear = s.ExpireDateValidFlag == 1 ? FromMjd(mjd).Year : 0;
                            // Episode and last episode numbers are two 12-bit values packed into
                            // bytes 5-7; the series name fills the rest of the body.
                            s.EpisodeNumber = (d[p + 5] << 4) | (d[p + 6] >> 4);
                            s.LastEpisodeNumber = ((d[p + 6] & 0x0F) << 8) | d[p + 7];
                            s.Name = AribString.Decode(d, p + 8, len - 8);
                            ev.Series.Add(s);
                        }
                        break;
                    case 0xDC: // LDT linkage: the first description this event points at
                        if (len >= 8 && ev.DescriptionId == 0)
                        {
                            // Bytes 0-5 are service, transport stream and network ids, and the
                            // first description_id follows at 6. Once non-zero, later linkage
                            // descriptors don't replace it.
                            ev.DescriptionId = (d[p + 6] << 8) | d[p + 7];
                        }
                        break;
                    case 0xFD: // data component
                        if (len >= 2)
                        {
                            ev.DataComponentId = (d[p] << 8) | d[p + 1];
                        }
                        break;
                }
                pos = dend;
            }
            // Items are decoded only here, once per joined item, so text continued across
            // descriptors reaches AribString.Decode as one byte run.
            for (int k = 0; k < itemDescs.Count; k++)
            {
                byte[] t = itemTexts[k].ToArray();
                ev.Items.Add(new KeyValuePair<string, string>(
                    AribString.Decode(itemDescs[k], 0, itemDescs[k].Length), AribString.Decode(t, 0, t.Length)));
            }
        }

        static int Bcd(byte b)
        {
            // Packed BCD: 0x23 gives 2 * 10 + 3 = 23. Nibbles above 9 are used as they stand, so
            // 0xFF gives 165.
            return (b >> 4) * 10 + (b & 0x0F);
        }

        /// <summary>
        /// MJD (16 bits) and BCD hh mm ss; all ones means undefined.
        /// </summary>
        static DateTime? ToDateTime(byte[] d, int p)
        {
            // Only all five bytes 0xFF count as undefined.
            if (d[p] == 0xFF && d[p + 1] == 0xFF && d[p + 2] == 0xFF && d[p + 3] == 0xFF && d[p + 4] == 0xFF)
            {
                return null;
            }
            int mjd = (d[p] << 8) | d[p + 1];
            // Example: C0 79 12 45 00 is MJD 49273, 1993-10-13, plus 12:45:00. No zone conversion
            // is applied, and the DateTime has Kind Unspecified.
            return FromMjd(mjd).AddHours(Bcd(d[p + 2])).AddMinutes(Bcd(d[p + 3])).AddSeconds(Bcd(d[p + 4]));
        }

        /// <summary>
        /// Shared by event start times and the series expiry year.
        /// </summary>
        static DateTime FromMjd(int mjd)
        {
            // MJD 0 is 1858-11-17
            return new DateTime(1858, 11, 17).AddDays(mjd);
        }
    }

    /// <summary>
    /// One event as ParseEventDescriptors fills it; fields whose descriptor is absent keep their
    /// default of 0, null or an empty list.
    /// </summary>
    internal class EitEvent
    {
        public int ServiceId;
        public int SectionNumber;
        public bool FromExtendedTable;
        public int EventId;
        public DateTime? Start;
        /// <summary>
        /// Seconds; 0 when the broadcast value is undefined.
        /// </summary>
        public int Duration;
        public int FreeCaMode;
        /// <summary>
        /// Taken from the first LDT linkage descriptor; 0 when the event has none.
        /// </summary>
        public int DescriptionId;
        public int CopyControlType;
        public string Name;
        public string Text;
        public int VideoComponentType;
        public int ParentalRating;
        public int DataComponentId;
        public List<KeyValuePair<string, string>> Items = new List<KeyValuePair<string, string>>();
        /// <summary>
        /// Pairs of content level-1 and level-2 nibbles, one per content entry.
        /// </summary>
        public List<int[]> Contents = new List<int[]>();
        public List<EitAudio> Audios = new List<EitAudio>();
        public List<EitSeries> Series = new List<EitSeries>();
    }

    internal class EitAudio
    {
        public int ComponentType;
        public int MainComponentFlag;
        public int SamplingRate;
        public string LanguageCode;
    }

    internal class EitSeries
    {
        public int SeriesId;
        public int RepeatLabel;
        public int ProgramPattern;
        public int ExpireDateValidFlag;
        public int ExpireDateYear;
        public int EpisodeNumber;
        public int LastEpisodeNumber;
        public string Name;
    }

    internal class LdtDescription
    {
        public int ServiceId;
        public int TransportStreamId;
        public int OriginalNetworkId;
        public int DescriptionId;
        public string Name;
        public string Text;
        /// <summary>
        /// The Items list object of the temporary EitEvent built in ParseLdt, so it is never null
        /// after parsing.
        /// </summary>
        public List<KeyValuePair<string, string>> Items;
    }
}
