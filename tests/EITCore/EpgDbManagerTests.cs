/*
 * Builds EIT sections byte by byte and frames them the way SetEPGData reads its stream. It feeds
 * them to an EPG database opened under the test folder, then reads the stored rows back with SQL
 * through ExecuteQuery. Descriptors go into the single event of a section, and sections go into a
 * framed stream that starts with the broadcast type. OpenManager returns the database id that
 * every later call needs, and each test closes that id at its end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Obrinix.Common;
using Obrinix.Data.EITCore;
using Xunit;

namespace Obrinix.Tests.EITCore
{
    public class EpgDbManagerTests
    {
        // 番組 (kanji, G0), LS1 then "A1" (alphanumerics, G1)
        static readonly byte[] Name = { 0x48, 0x56, 0x41, 0x48, 0x0E, 0x41, 0x31 };

        /// <summary>
        /// One EIT section (table_id 0x50 or 0x58) of service 1024 holding event 0x1234 on
        /// 2024-03-05 21:00 JST for 54 minutes, with the given descriptors.
        /// </summary>
        static byte[] Section(byte tableId, params byte[][] descriptors)
        {
            var loop = new List<byte>();
            foreach (var d in descriptors)
            {
                loop.AddRange(d);
            }
            // The event's last two bytes hold the descriptor loop length, with its upper bits
            // under the 0x80 flag. For example, a 40-byte loop gives 0x80 then 0x28.
            var ev = new List<byte> { 0x12, 0x34, 0xEB, 0xD6, 0x21, 0x00, 0x00, 0x00, 0x54, 0x00, (byte)(0x80 | (loop.Count >> 8)), (byte)loop.Count };
            ev.AddRange(loop);
            // The section length counts the 11 header bytes after the length field, the event, and
            // the 4 CRC bytes. For example, an 18-byte event gives 33.
            int sectionLength = 11 + ev.Count + 4;
            var s = new List<byte> { tableId, (byte)(0xF0 | (sectionLength >> 8)), (byte)sectionLength, 0x04, 0x00, 0xC1, 0x00, 0x00, 0x7F, 0xE0, 0x7F, 0xE0, 0x00, tableId };
            s.AddRange(ev);
            s.AddRange(new byte[4]); // CRC, not checked
            return s.ToArray();
        }

        static MemoryStream Framed(byte broadcastingType, params byte[][] blocks)
        {
            var data = new List<byte> { broadcastingType };
            foreach (var b in blocks)
            {
                // Each block is preceded by its length as four big-endian bytes. For example, a
                // 30-byte section gets 00 00 00 1E.
                data.AddRange(new[] { (byte)(b.Length >> 24), (byte)(b.Length >> 16), (byte)(b.Length >> 8), (byte)b.Length });
                data.AddRange(b);
            }
            return new MemoryStream(data.ToArray());
        }

        static byte[] ShortEvent(byte[] name, byte[] text)
        {
            // Besides the name and text, the length byte counts the three language bytes and the
            // two length bytes. For example, a 7-byte name and a 2-byte text give 14.
            var d = new List<byte> { 0x4D, (byte)(5 + name.Length + text.Length), (byte)'j', (byte)'p', (byte)'n', (byte)name.Length };
            d.AddRange(name);
            d.Add((byte)text.Length);
            d.AddRange(text);
            return d.ToArray();
        }

        static IEPGDBManager OpenManager(out int id)
        {
            string root = TestFolders.Use();
            IEPGDBManager manager;
            DBManagerFactory.CreateEPGDBManager(out manager);
            // Open returns the database id through the boxed ValueType, which is then unboxed into
            // id.
            ValueType boxed = 0;
            Assert.Equal(DBERRORCODE.ERROR_CODE_NONE, manager.Open(Path.Combine(root, "Data", "epg.db"), ref boxed));
            id = (int)boxed;
            return manager;
        }

        static List<object[]> Query(IEPGDBManager manager, int id, string sql, params DBProperty[] properties)
        {
            IEPGINFOReader reader;
            Assert.Equal(DBERRORCODE.ERROR_CODE_NONE, manager.ExecuteQuery(id, sql, out reader));
            var rows = new List<object[]>();
            // Rows are read until Read reports anything other than ERROR_CODE_NONE. Each row holds
            // the requested properties in the order given, and a property that fails to read fails
            // the test.
            while (reader.Read() == ERRORCODE.ERROR_CODE_NONE)
            {
                var row = new object[properties.Length];
                for (int i = 0; i < properties.Length; i++)
                {
                    Assert.Equal(ERRORCODE.ERROR_CODE_NONE, reader.GetPropertyValue(properties[i], out row[i]));
                }
                rows.Add(row);
            }
            reader.Destroy();
            return rows;
        }

        [Fact]
        public void SetEPGData_StoresTheEventAndItsDescriptors_AndExecuteQueryFindsThem()
        {
            int id;
            var manager = OpenManager(out id);
            // hiragana あい through GR; content: news (0, 0); extended item 出演 / "X"
            var section = Section(0x50,
                ShortEvent(Name, new byte[] { 0xA2, 0xA4 }),
                new byte[] { 0x54, 2, 0x00, 0xFF },
                new byte[] { 0x4E, 14, 0x00, (byte)'j', (byte)'p', (byte)'n', 8, 4, 0x3D, 0x50, 0x31, 0x69, 2, 0x0E, 0x58, 0 });

            Assert.Equal(DBERRORCODE.ERROR_CODE_NONE, manager.SetEPGData(id, Framed((byte)BroadcastingType.BS, section), false));

            var events = Query(manager, id,
                "select events.*,fresh_nomore_events.search_cond_flag from events left join fresh_nomore_events on events.event_id=fresh_nomore_events.event_id where datetime('2024-03-05 21:30:00') < end_time and events.service_id = 1024",
                DBProperty.EVENTS_EIT_ID, DBProperty.EVENTS_BROADCASTING_TYPE, DBProperty.EVENTS_EVENT_ID, DBProperty.EVENTS_START_TIME,
                DBProperty.EVENTS_END_TIME, DBProperty.EVENTS_SHORT_EVENT_NAME, DBProperty.EVENTS_SHORT_EVENT_TEXT, DBProperty.IS_VIEWED_BEFORE);
            var ev = Assert.Single(events);
            // The database assigns the eit_id when it stores the event, so the expected row takes
            // that value from the result. The query keeps the event because its end, 21:54, is
            // after 21:30. The test expects -1 for the viewed flag when the left join finds no
            // row.
            Assert.Equal(new object[] { ev[0], 3L, 0x1234L, "2024-03-05 21:00:00", "2024-03-05 21:54:00", "番組A1", "あい", -1L }, ev);

            // The content and extend rows are matched to the event by the eit_id read above.
            var content = Query(manager, id, "select * from content where eit_id == " + ev[0],
                DBProperty.CONTENT_CONTENT_NIBBLE_LEVEL_1, DBProperty.CONTENT_CONTENT_NIBBLE_LEVEL_2);
            Assert.Equal(new object[] { 0L, 0L }, Assert.Single(content));
            var extend = Query(manager, id, "select * from extend where eit_id == " + ev[0],
                DBProperty.EXTEND_EXTENDED_EVENT_ITEM_DESCRIPTION, DBProperty.EXTEND_EXTENDED_EVENT_ITEM_TEXT);
            Assert.Equal(new object[] { "出演", "X" }, Assert.Single(extend));
            manager.Close(id);
        }

        [Fact]
        public void SetEPGData_ReplacesAStoredEvent_AndAnExtendedTableKeepsItsName()
        {
            int id;
            var manager = OpenManager(out id);
            // Both sections carry event 0x1234 of service 1024, so the second replaces the stored
            // event instead of adding another.
            manager.SetEPGData(id, Framed(3, Section(0x50, ShortEvent(new byte[] { 0x0E, 0x41 }, new byte[0]))), false);
            manager.SetEPGData(id, Framed(3, Section(0x50, ShortEvent(Name, new byte[0]))), false);
            // the extended schedule table carries only the items of the event
            manager.SetEPGData(id, Framed(3, Section(0x58,
                new byte[] { 0x4E, 14, 0x00, (byte)'j', (byte)'p', (byte)'n', 8, 4, 0x3D, 0x50, 0x31, 0x69, 2, 0x0E, 0x58, 0 })), false);

            // There is still one event, with the second name. The 0x58 section has no short event
            // descriptor, so it leaves the stored name in place, and its extended item is stored
            // once.
            var events = Query(manager, id, "select * from events", DBProperty.EVENTS_SHORT_EVENT_NAME);
            Assert.Equal("番組A1", Assert.Single(events)[0]);
            Assert.Single(Query(manager, id, "select * from extend", DBProperty.EXTEND_EIT_ID));
            manager.Close(id);
        }
    }
}
