// Stand-in for the TV recorder device: its programme guide answers (/status/EPGVersionInfoGet,
// /chEpg/EPGGet, /chEpg/EITPFGet), built from the held events.
//
// What comes from the files: the EPGGet request body (Obrinix.Data.DeviceManagement EpgGetRequestCreater: header 1, 8, type,
// 0, item count u16 BE, 0, 0; then per service 24 bytes: network id, TS id, service id (u16 BE),
// LDT flag, pad, 8 bytes of EIT[schedule basic] table flags, 8 bytes of EIT[schedule extended]
// flags, bit 0x80 of byte 0 = table index 0), and the fields of a version item (Obrinix.Data.DeviceManagement
// EpgVersionInfoDataItem). The parsers of the answers (Obrinix.Data.DeviceManagement EpgVersionInfoParser, Obrinix.Data.EITCore's EIT parser)
// are not in the files, so both answer layouts are this stand-in's own:
//  - EPGVersionInfoGet: header 8 bytes: update date (u32 BE, seconds since 1970 UTC), broadcasting
//    type, 0, item count (u16 BE); per service 136 bytes: network id, TS id, service id (u16 BE),
//    TransmissionParams (0x80 = has EIT[schedule basic]), LDT version (0xFF = none), 64 bytes of
//    EIT[schedule basic] versions (index = table_id - 0x50, 0xFF = table absent), 64 bytes of
//    EIT[schedule extended] versions (all 0xFF).
//  - EPGGet: the broadcasting type byte, then the sections as one block behind a 4-byte big-endian
//    length (the framing Obrinix.Data.EITCore's EitParser reads). EITPFGet: the sections alone. Both: standard EIT sections (ISO 13818-1 / ARIB STD-B10): table 0x50+
//    (schedule basic, 4 days a table, 3-hour segments) or 0x4E (present/following), each event with
//    a short_event_descriptor (0x4D) and a content_descriptor (0x54), CRC-32/MPEG-2; times in JST;
//    text in ARIB 8-unit code as LS1 (0x0E, alphanumeric set) + ASCII (other characters become '?').
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Obrinix.Stubs.Recorder
{
    using Obj = Dictionary<string, object>;

    public sealed partial class RecorderServer
    {
        IEnumerable<Obj> ChannelsOf(int broadcastingType) =>
            List("channels").Cast<Obj>().Where(c => Int(c, "broadcastingType") == broadcastingType);

        IEnumerable<Obj> EventsOf(Obj ch) =>
            List("events").Cast<Obj>().Where(e => Int(e, "serviceId") == Int(ch, "serviceId"))
                .OrderBy(e => ParseTime(Str(e, "startDateTime")));

        /// <summary>Day 0 of the schedule tables: today's midnight in JST.</summary>
        DateTimeOffset ScheduleOrigin()
        {
            var n = Now();
            return new DateTimeOffset(n.Year, n.Month, n.Day, 0, 0, 0, Jst);
        }

        int TableIndex(Obj ev) => (int)Math.Floor((ParseTime(Str(ev, "startDateTime")).ToOffset(Jst) - ScheduleOrigin()).TotalDays) / 4;

        byte[] EpgVersionInfo(int broadcastingType)
        {
            var chs = ChannelsOf(broadcastingType).ToList();
            var ms = new MemoryStream();
            U32(ms, (uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds());
            ms.WriteByte((byte)broadcastingType); ms.WriteByte(0);
            U16(ms, chs.Count);
            byte ver = (byte)(Int(data, "eitVersion") & 0x1F);
            foreach (var ch in chs)
            {
                U16(ms, Int(ch, "networkId")); U16(ms, Int(ch, "transportStreamId")); U16(ms, Int(ch, "serviceId"));
                ms.WriteByte(0x80); ms.WriteByte(0xFF);
                var basic = Enumerable.Repeat((byte)0xFF, 64).ToArray();
                foreach (var ev in EventsOf(ch)) { int t = TableIndex(ev); if (t >= 0 && t < 8) basic[t] = ver; }
                ms.Write(basic, 0, 64);
                ms.Write(Enumerable.Repeat((byte)0xFF, 64).ToArray(), 0, 64);
            }
            return ms.ToArray();
        }

        byte[] EpgGet(byte[] body)
        {
            var ms = new MemoryStream();
            if (body.Length == 1) // the one-byte form: every table of every service of that type
            {
                foreach (var ch in ChannelsOf(body[0])) WriteSchedule(ms, ch, t => true);
                return Framed(body[0], ms);
            }
            if (body.Length < 8) return ms.ToArray();
            int count = body[4] << 8 | body[5];
            for (int i = 0; i < count && 8 + i * 24 + 24 <= body.Length; i++)
            {
                int o = 8 + i * 24;
                int nid = body[o] << 8 | body[o + 1], tsid = body[o + 2] << 8 | body[o + 3], sid = body[o + 4] << 8 | body[o + 5];
                var ch = FindChannel(nid, tsid, sid);
                if (ch == null) continue;
                int f = o + 8;
                WriteSchedule(ms, ch, t => t < 64 && (body[f + t / 8] & (0x80 >> (t % 8))) != 0);
            }
            return Framed(body[2], ms);
        }

        /// <summary>The framing Obrinix.Data.EITCore's EPG store reads: the broadcasting type, then one block of
        /// sections behind its 4-byte big-endian length.</summary>
        static byte[] Framed(byte type, MemoryStream sections)
        {
            long n = sections.Length;
            return new[] { type, (byte)(n >> 24), (byte)(n >> 16), (byte)(n >> 8), (byte)n }.Concat(sections.ToArray()).ToArray();
        }

        void WriteSchedule(Stream s, Obj ch, Func<int, bool> wanted)
        {
            var byTable = EventsOf(ch).GroupBy(TableIndex).Where(g => g.Key >= 0 && g.Key < 8 && wanted(g.Key));
            foreach (var table in byTable)
            {
                var segs = table.GroupBy(e => (int)((ParseTime(Str(e, "startDateTime")).ToOffset(Jst) - ScheduleOrigin()).TotalHours % 96) / 3).ToList();
                int last = segs.Max(g => g.Key) * 8;
                foreach (var seg in segs)
                    WriteEit(s, 0x50 + table.Key, ch, seg.Key * 8, last, seg.Key * 8, seg.ToList());
            }
        }

        byte[] EitPf(int nid, int tsid, int sid)
        {
            var ms = new MemoryStream();
            var ch = FindChannel(nid, tsid, sid);
            if (ch == null) return ms.ToArray();
            var now = Now();
            var evs = EventsOf(ch).Where(e => ParseTime(Str(e, "startDateTime")).AddSeconds(Int(e, "duration")) > now).Take(2).ToList();
            var present = evs.FirstOrDefault(e => ParseTime(Str(e, "startDateTime")) <= now);
            var following = evs.FirstOrDefault(e => e != present);
            WriteEit(ms, 0x4E, ch, 0, 1, 1, present == null ? new List<Obj>() : new List<Obj> { present });
            WriteEit(ms, 0x4E, ch, 1, 1, 1, following == null ? new List<Obj>() : new List<Obj> { following });
            return ms.ToArray();
        }

        void WriteEit(Stream s, int tableId, Obj ch, int sectionNumber, int lastSection, int segmentLast, List<Obj> events)
        {
            var b = new MemoryStream();
            U16(b, Int(ch, "serviceId"));
            b.WriteByte((byte)(0xC0 | (Int(data, "eitVersion") & 0x1F) << 1 | 1));
            b.WriteByte((byte)sectionNumber); b.WriteByte((byte)lastSection);
            U16(b, Int(ch, "transportStreamId")); U16(b, Int(ch, "networkId"));
            b.WriteByte((byte)segmentLast); b.WriteByte((byte)(tableId == 0x4E ? 0x4E : 0x50 + 7));
            foreach (var ev in events)
            {
                var start = ParseTime(Str(ev, "startDateTime")).ToOffset(Jst);
                U16(b, Int(ev, "eventId"));
                U16(b, (int)(start.Date - new DateTime(1858, 11, 17)).TotalDays);
                Bcd(b, start.Hour); Bcd(b, start.Minute); Bcd(b, start.Second);
                var d = TimeSpan.FromSeconds(Int(ev, "duration"));
                Bcd(b, (int)d.TotalHours); Bcd(b, d.Minutes); Bcd(b, d.Seconds);
                var desc = new MemoryStream();
                byte[] name = Arib(Str(ev, "title")), text = Arib(Str(ev, "description"));
                desc.WriteByte(0x4D); desc.WriteByte((byte)(3 + 1 + name.Length + 1 + text.Length));
                desc.Write(Encoding.ASCII.GetBytes("jpn"), 0, 3);
                desc.WriteByte((byte)name.Length); desc.Write(name, 0, name.Length);
                desc.WriteByte((byte)text.Length); desc.Write(text, 0, text.Length);
                var genres = ev.TryGetValue("genre", out var g) && g is List<object> gl ? gl.Cast<Obj>().ToList() : new List<Obj>();
                if (genres.Count > 0)
                {
                    desc.WriteByte(0x54); desc.WriteByte((byte)(2 * genres.Count));
                    foreach (var gen in genres) { int id = Int(gen, "id"); desc.WriteByte((byte)(id >> 8)); desc.WriteByte((byte)id); }
                }
                int running = ParseTime(Str(ev, "startDateTime")) <= Now() ? 4 : 1;
                U16(b, running << 13 | (int)desc.Length);
                desc.WriteTo(b);
            }
            var payload = b.ToArray();
            int sectionLength = payload.Length + 4;
            var sec = new MemoryStream();
            sec.WriteByte((byte)tableId);
            U16(sec, 0xF000 | sectionLength);
            sec.Write(payload, 0, payload.Length);
            U32(sec, Crc32(sec.ToArray()));
            sec.WriteTo(s);
        }

        static byte[] Arib(string s)
        {
            s = (s ?? "").Length > 70 ? s.Substring(0, 70) : (s ?? "");
            if (s.Length == 0) return new byte[0];
            var r = new List<byte> { 0x0E };
            r.AddRange(s.Select(c => c >= 0x20 && c < 0x7F ? (byte)c : (byte)'?'));
            return r.ToArray();
        }

        static uint Crc32(byte[] bytes)
        {
            uint crc = 0xFFFFFFFF;
            foreach (var x in bytes)
            {
                crc ^= (uint)x << 24;
                for (int i = 0; i < 8; i++) crc = (crc & 0x80000000) != 0 ? crc << 1 ^ 0x04C11DB7 : crc << 1;
            }
            return crc;
        }

        static void Bcd(Stream s, int v) => s.WriteByte((byte)((v / 10 % 10) << 4 | v % 10));
        static void U16(Stream s, int v) { s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v); }
        static void U32(Stream s, uint v) { U16(s, (int)(v >> 16)); U16(s, (int)(v & 0xFFFF)); }
    }
}
