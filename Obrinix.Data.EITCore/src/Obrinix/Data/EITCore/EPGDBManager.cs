/*
 * Keeps a registry of SQLite guide databases, each an integer id mapped to a path and its own open
 * connection, guarded by one lock. The forms without an id forward to currentId, the id most
 * recently opened. SetEPGData parses the whole buffer with EitParser first, then writes all events
 * and descriptions in one transaction through StoreEvent and StoreDescription. Those build
 * parameterized statements through Execute. The set-top box methods write into the same events
 * table: SetSTBEPGDummyData adds placeholder rows, and SetSTBEPGData turns each programme into an
 * EitEvent and passes it to StoreEvent. Exceptions are caught per public method, logged and turned
 * into a DBERRORCODE by Fail, and ExecuteQuery hands its open command and reader to an
 * EPGINFOReader.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using Obrinix.Common;
using Obrinix.Common.Utility;

namespace Obrinix.Data.EITCore
{
    /// <summary>
    /// The guide database on SQLite. Every Open gives its own connection and id, so a reader can
    /// stay open while another id writes. The forms without an id work on the database opened
    /// last. SetEPGData takes the data framed as EitParser describes.
    /// </summary>
    internal class EPGDBManager : IEPGDBManager
    {
        /// <summary>
        /// Broadcasting type the set-top box guide is stored under.
        /// </summary>
        const int StbBroadcastingType = (int)BroadcastingType.TalleLix;

        /// <summary>
        /// Start time of the set-top box placeholder events; Obrinix.Data.DeviceManagement removes those before 2016.
        /// </summary>
        const string StbDummyTime = "2000-01-01 00:00:00";

        /// <summary>
        /// Connect runs these statements in this order in one transaction on every new connection;
        /// IF NOT EXISTS turns them into no-ops on an existing file. Child tables point at events
        /// through eit_id and ldt_extend points at linked_descs through ldt_id, but no foreign keys
        /// are declared, so this class deletes the child rows itself.
        /// </summary>
        static readonly string[] Schema =
        {
            "CREATE TABLE IF NOT EXISTS events (eit_id INTEGER PRIMARY KEY AUTOINCREMENT, broadcasting_type INTEGER, service_id INTEGER, section_number INTEGER, event_id INTEGER, description_id INTEGER, conflict_counter INTEGER, start_time TEXT, end_time TEXT, duration INTEGER, free_ca_mode INTEGER, digital_copy_control_copy_control_type INTEGER, short_event_name TEXT, short_event_text TEXT, video_component_type INTEGER, parental_rating INTEGER, data_component_id INTEGER, short_event_name_fw TEXT, short_event_text_fw TEXT)",
            "CREATE INDEX IF NOT EXISTS events_key ON events (broadcasting_type, service_id, event_id)",
            "CREATE INDEX IF NOT EXISTS events_time ON events (start_time, end_time)",
            "CREATE TABLE IF NOT EXISTS extend (eit_id INTEGER, extended_event_item_description TEXT, extended_event_item_text TEXT, extended_event_item_description_fw TEXT, extended_event_item_text_fw TEXT)",
            "CREATE TABLE IF NOT EXISTS content (eit_id INTEGER, content_nibble_level_1 INTEGER, content_nibble_level_2 INTEGER)",
            "CREATE TABLE IF NOT EXISTS audio (eit_id INTEGER, audio_component_type INTEGER, audio_main_component_flag INTEGER, audio_sampling_rate INTEGER, iso_639_language_code TEXT)",
            "CREATE TABLE IF NOT EXISTS series (eit_id INTEGER, series_id INTEGER, repeate_label INTEGER, program_pattern INTEGER, expire_date_valid_flag INTEGER, expire_date_year INTEGER, episode_number INTEGER, last_episode INTEGER, series_name TEXT)",
            "CREATE INDEX IF NOT EXISTS extend_eit ON extend (eit_id)",
            "CREATE INDEX IF NOT EXISTS content_eit ON content (eit_id)",
            "CREATE INDEX IF NOT EXISTS audio_eit ON audio (eit_id)",
            "CREATE INDEX IF NOT EXISTS series_eit ON series (eit_id)",
            "CREATE TABLE IF NOT EXISTS linked_descs (ldt_id INTEGER PRIMARY KEY AUTOINCREMENT, broadcasting_type INTEGER, service_id INTEGER, isert_time TEXT, description_id INTEGER, conflict_flag INTEGER, transport_stream_id INTEGER, original_network_id INTEGER, short_event_name TEXT, short_event_text TEXT)",
            "CREATE TABLE IF NOT EXISTS ldt_extend (ldt_id INTEGER, description_id INTEGER, extended_event_item_description TEXT, extended_event_item_text TEXT, service_id INTEGER, extended_event_item_description_fw TEXT, extended_event_item_text_fw TEXT)",
            "CREATE TABLE IF NOT EXISTS fresh_nomore_events (broadcasting_type INTEGER, service_id INTEGER, event_id INTEGER, start_time TEXT, search_cond_flag INTEGER)",
        };

        /// <summary>
        /// One open database. Recover swaps Connection in place, so the id stays valid and later
        /// lookups get the new connection.
        /// </summary>
        class Db
        {
            public string Path;
            public SQLiteConnection Connection;
        }

        /// <summary>
        /// Guards dbs, nextId and currentId; connections themselves are used outside it.
        /// </summary>
        readonly object sync = new object();
        readonly Dictionary<int, Db> dbs = new Dictionary<int, Db>();
        /// <summary>
        /// Starts at 1 and only grows, so ids are not reused after Close and 0 never names an open
        /// database; before the first Open, currentId is 0 and every id-less form fails.
        /// </summary>
        int nextId = 1;
        /// <summary>
        /// Set by every successful Open and never cleared by Close, so after the current id is
        /// closed the id-less forms return a failure until another Open.
        /// </summary>
        int currentId;

        #region open / close

        /// <summary>
        /// Connect runs outside the lock, so directory and schema work does not block other
        /// callers; only the id assignment is locked. On failure no entry is added and id is left
        /// as passed. Example: the first Open yields 1, a second yields 2 and makes 2 current.
        /// </summary>
        public DBERRORCODE Open(string dbPath, ref ValueType id)
        {
            try
            {
                var conn = Connect(dbPath);
                lock (sync)
                {
                    int newId = nextId++;
                    dbs[newId] = new Db { Path = dbPath, Connection = conn };
                    currentId = newId;
                    id = newId;
                }
                return DBERRORCODE.ERR_SUCCESS;
            }
            catch (Exception ex)
            {
                return Fail("Open", ex);
            }
        }

        /// <summary>
        /// Opens another connection to the file of the current id; the new id is not handed back
        /// but becomes current, so later id-less calls use it.
        /// </summary>
        public DBERRORCODE Open()
        {
            string path = null;
            if (IdToPath(currentId, ref path) != DBERRORCODE.ERR_SUCCESS)
            {
                return DBERRORCODE.ERR_FAILURE;
            }
            ValueType id = 0;
            return Open(path, ref id);
        }

        /// <summary>
        /// The entry leaves the map under the lock and is disposed after it; an unknown or already
        /// closed id gives ERR_FAILURE.
        /// </summary>
        public DBERRORCODE Close(int id)
        {
            Db db;
            lock (sync)
            {
                if (!dbs.TryGetValue(id, out db))
                {
                    return DBERRORCODE.ERR_FAILURE;
                }
                dbs.Remove(id);
            }
            db.Connection.Dispose();
            return DBERRORCODE.ERR_SUCCESS;
        }

        public DBERRORCODE Close()
        {
            return Close(currentId);
        }

        /// <summary>
        /// Counts ids, not files: two Opens of one path count as 2.
        /// </summary>
        public DBERRORCODE QueryDBCount(ref ValueType iCount)
        {
            lock (sync)
            {
                iCount = dbs.Count;
            }
            return DBERRORCODE.ERR_SUCCESS;
        }

        public DBERRORCODE IdToPath(int id, ref string szPath)
        {
            lock (sync)
            {
                Db db;
                if (!dbs.TryGetValue(id, out db))
                {
                    return DBERRORCODE.ERR_FAILURE;
                }
                szPath = db.Path;
            }
            return DBERRORCODE.ERR_SUCCESS;
        }

        /// <summary>
        /// Compares the path text as given to Open, ignoring case but without normalizing it, so a
        /// relative and a full form of one file do not match. With several ids on one path the
        /// first one the dictionary enumerates is returned.
        /// </summary>
        public DBERRORCODE PathToId(string szPath, ref ValueType id)
        {
            lock (sync)
            {
                foreach (var pair in dbs)
                {
                    if (string.Equals(pair.Value.Path, szPath, StringComparison.OrdinalIgnoreCase))
                    {
                        id = pair.Key;
                        return DBERRORCODE.ERR_SUCCESS;
                    }
                }
            }
            return DBERRORCODE.ERR_FAILURE;
        }

        /// <summary>
        /// GetFullPath comes first so a bare file name still yields a directory; GetDirectoryName
        /// of a plain name would be empty. BusyTimeout makes a statement wait up to 30000 ms for a
        /// lock another connection holds before failing as busy.
        /// </summary>
        static SQLiteConnection Connect(string path)
        {
            string dir = Path.GetDirectoryName(Path.GetFullPath(path));
            Directory.CreateDirectory(dir);
            var builder = new SQLiteConnectionStringBuilder { DataSource = path, BusyTimeout = 30000 };
            var conn = new SQLiteConnection(builder.ToString());
            conn.Open();
            try
            {
                using (var tr = conn.BeginTransaction())
                {
                    foreach (var sql in Schema)
                    {
                        using (var cmd = new SQLiteCommand(sql, conn, tr))
                        {
                            cmd.ExecuteNonQuery();
                        }
                    }
                    tr.Commit();
                }
            }
            catch
            {
                // A failed schema step disposes the connection and rethrows, so the caller's catch
                // maps the error and nothing half-opened is registered.
                conn.Dispose();
                throw;
            }
            return conn;
        }

        /// <summary>
        /// Throws for an unknown id rather than returning null; every caller sits inside a try
        /// whose Fail turns this into ERR_FAILURE.
        /// </summary>
        SQLiteConnection Connection(int id)
        {
            lock (sync)
            {
                Db db;
                if (!dbs.TryGetValue(id, out db))
                {
                    throw new ArgumentException(string.Format("database id {0} is not open", id));
                }
                return db.Connection;
            }
        }

        /// <summary>
        /// Logs the whole exception. A positive SQLite error code keeps only its low 8 bits, giving
        /// the primary result code: 0x105 becomes 0x05, cast straight to DBERRORCODE. Any other
        /// exception, or a code of 0 or less, gives ERR_FAILURE.
        /// </summary>
        static DBERRORCODE Fail(string what, Exception ex)
        {
            LogUtil.WriteInfo(string.Format("[EPGDBManager] {0} failed: {1}", what, ex));
            var sqlEx = ex as SQLiteException;
            if (sqlEx != null && sqlEx.ErrorCode > 0)
            {
                return (DBERRORCODE)(sqlEx.ErrorCode & 0xFF);
            }
            return DBERRORCODE.ERR_FAILURE;
        }

        #endregion

        #region recover

        /// <summary>
        /// Starts the guide over: the file is deleted and made anew, so a damaged database is
        /// replaced too. Other ids open on the same file are left as they are.
        /// </summary>
        public DBERRORCODE Recover(int id)
        {
            Db db;
            lock (sync)
            {
                if (!dbs.TryGetValue(id, out db))
                {
                    return DBERRORCODE.ERR_FAILURE;
                }
            }
            try
            {
                // The connection is disposed and the pools cleared before deleting, so no handle
                // from this manager's pool still holds the file open when File.Delete runs.
                db.Connection.Dispose();
                SQLiteConnection.ClearAllPools();
                File.Delete(db.Path);
                // Connect builds the empty schema in a new file, and the connection is stored on
                // the same Db, so the id keeps working.
                db.Connection = Connect(db.Path);
                return DBERRORCODE.ERR_SUCCESS;
            }
            catch (Exception ex)
            {
                return Fail("Recover", ex);
            }
        }

        /// <summary>
        /// A path that is open under some id is recovered through that id. Otherwise the file is
        /// deleted and created anew with the schema, and the connection is closed at once.
        /// File.Delete does not throw for a missing file, so this also creates a fresh database.
        /// </summary>
        public DBERRORCODE Recover(string strPath)
        {
            ValueType id = 0;
            if (PathToId(strPath, ref id) == DBERRORCODE.ERR_SUCCESS)
            {
                return Recover((int)id);
            }
            try
            {
                File.Delete(strPath);
                Connect(strPath).Dispose();
                return DBERRORCODE.ERR_SUCCESS;
            }
            catch (Exception ex)
            {
                return Fail("Recover", ex);
            }
        }

        public DBERRORCODE Recover()
        {
            return Recover(currentId);
        }

        #endregion

        #region modify / query

        /// <summary>
        /// Runs the text as given with no parameters and no transaction of its own, so each
        /// statement commits by itself.
        /// </summary>
        public DBERRORCODE Modify(int id, string strSql)
        {
            try
            {
                using (var cmd = new SQLiteCommand(strSql, Connection(id)))
                {
                    cmd.ExecuteNonQuery();
                }
                return DBERRORCODE.ERR_SUCCESS;
            }
            catch (Exception ex)
            {
                return Fail("Modify", ex);
            }
        }

        public DBERRORCODE Modify(string strSql)
        {
            return Modify(currentId, strSql);
        }

        public DBERRORCODE ExecuteQuery(int id, string strSql, out IEPGINFOReader epgInfo)
        {
            epgInfo = null;
            try
            {
                // The command must stay alive as long as its reader, so both go to the
                // EPGINFOReader, whose Destroy disposes them. The command is disposed here only
                // when ExecuteReader throws.
                var cmd = new SQLiteCommand(strSql, Connection(id));
                try
                {
                    epgInfo = new EPGINFOReader(cmd, cmd.ExecuteReader());
                }
                catch
                {
                    cmd.Dispose();
                    throw;
                }
                return DBERRORCODE.ERR_SUCCESS;
            }
            catch (Exception ex)
            {
                return Fail("ExecuteQuery", ex);
            }
        }

        public DBERRORCODE ExecuteQuery(string strSql, out IEPGINFOReader epgInfo)
        {
            return ExecuteQuery(currentId, strSql, out epgInfo);
        }

        #endregion

        #region EPG data

        /// <summary>
        /// Stores the events and descriptions in the data. An event already stored under the same
        /// broadcasting type, service and event id is replaced; sections of the extended schedule
        /// tables only add the items of an event.
        /// </summary>
        public DBERRORCODE SetEPGData(int id, MemoryStream inStream, [Optional] bool? isForBDR)
        {
            try
            {
                // The whole buffer is parsed before the transaction opens, so a parse error leaves
                // the database untouched; ToArray takes the stream's full content whatever its
                // Position.
                var parsed = EitParser.Parse(inStream.ToArray());
                var conn = Connection(id);
                // All events and descriptions commit together. An exception skips Commit, and
                // disposing the transaction rolls everything back.
                using (var tr = conn.BeginTransaction())
                {
                    foreach (var ev in parsed.Events)
                    {
                        StoreEvent(conn, tr, parsed.BroadcastingType, ev);
                    }
                    foreach (var desc in parsed.Descriptions)
                    {
                        StoreDescription(conn, tr, parsed.BroadcastingType, desc);
                    }
                    tr.Commit();
                }
                return DBERRORCODE.ERR_SUCCESS;
            }
            catch (Exception ex)
            {
                return Fail("SetEPGData", ex);
            }
        }

        public DBERRORCODE SetEPGData(IntPtr ptrInt, long iLength)
        {
            // Copies iLength bytes from unmanaged memory; the data always goes to the current id.
            var data = new byte[iLength];
            Marshal.Copy(ptrInt, data, 0, data.Length);
            using (var stream = new MemoryStream(data))
            {
                return SetEPGData(currentId, stream, null);
            }
        }

        /// <summary>
        /// An event is keyed by broadcasting type, service id and event id. If it is not yet
        /// stored, a row is inserted with conflict_counter 0. If it is stored and not from an
        /// extended table, every column except the key and conflict_counter is updated. If it is
        /// stored and from an extended table, the row is left alone and only its items may change.
        /// </summary>
        static void StoreEvent(SQLiteConnection conn, SQLiteTransaction tr, int broadcastingType, EitEvent ev)
        {
            long eitId = FindEvent(conn, tr, broadcastingType, ev.ServiceId, ev.EventId);
            // Start.Value throws if Start is null, which aborts the whole batch. The end is start
            // plus Duration seconds: a start at 20:00 with 1800 gives 20:30.
            string start = ev.Start.Value.ToString(EitParser.TimeFormat, CultureInfo.InvariantCulture);
            string end = ev.Start.Value.AddSeconds(ev.Duration).ToString(EitParser.TimeFormat, CultureInfo.InvariantCulture);

            if (eitId == 0 || !ev.FromExtendedTable)
            {
                string sql = eitId == 0
                    ? "INSERT INTO events (broadcasting_type, service_id, section_number, event_id, description_id, conflict_counter, start_time, end_time, duration, free_ca_mode, digital_copy_control_copy_control_type, short_event_name, short_event_text, video_component_type, parental_rating, data_component_id, short_event_name_fw, short_event_text_fw) VALUES (@bt, @sid, @sec, @evid, @desc, 0, @start, @end, @dur, @ca, @copy, @name, @text, @video, @rating, @data, @namefw, @textfw)"
                    : "UPDATE events SET section_number=@sec, description_id=@desc, start_time=@start, end_time=@end, duration=@dur, free_ca_mode=@ca, digital_copy_control_copy_control_type=@copy, short_event_name=@name, short_event_text=@text, video_component_type=@video, parental_rating=@rating, data_component_id=@data, short_event_name_fw=@namefw, short_event_text_fw=@textfw WHERE eit_id=@id";
                // Execute binds only the names found in the statement, so one argument list serves
                // both INSERT and UPDATE; @id is ignored by the INSERT and the key names by the
                // UPDATE.
                object rowId = Execute(conn, tr, sql, eitId == 0,
                    "@bt", broadcastingType, "@sid", ev.ServiceId, "@sec", ev.SectionNumber, "@evid", ev.EventId,
                    "@desc", ev.DescriptionId, "@start", start, "@end", end, "@dur", ev.Duration, "@ca", ev.FreeCaMode,
                    "@copy", ev.CopyControlType, "@name", ev.Name, "@text", ev.Text, "@video", ev.VideoComponentType,
                    "@rating", ev.ParentalRating, "@data", ev.DataComponentId,
                    "@namefw", AribString.ToFullWidth(ev.Name), "@textfw", AribString.ToFullWidth(ev.Text), "@id", eitId);
                if (eitId == 0)
                {
                    // The new eit_id is the key for all child rows written below.
                    eitId = (long)rowId;
                }
            }

            if (!ev.FromExtendedTable)
            {
                foreach (var table in new[] { "content", "audio", "series" })
                {
                    // Delete then insert, so a repeated section replaces content, audio and series
                    // rows instead of adding duplicates. The table names come from this fixed list
                    // only.
                    Execute(conn, tr, "DELETE FROM " + table + " WHERE eit_id=@id", false, "@id", eitId);
                }
                foreach (var c in ev.Contents)
                {
                    // Each content entry is a two-element array: level 1, then level 2.
                    Execute(conn, tr, "INSERT INTO content (eit_id, content_nibble_level_1, content_nibble_level_2) VALUES (@id, @l1, @l2)", false,
                        "@id", eitId, "@l1", c[0], "@l2", c[1]);
                }
                foreach (var a in ev.Audios)
                {
                    Execute(conn, tr, "INSERT INTO audio (eit_id, audio_component_type, audio_main_component_flag, audio_sampling_rate, iso_639_language_code) VALUES (@id, @type, @main, @rate, @lang)", false,
                        "@id", eitId, "@type", a.ComponentType, "@main", a.MainComponentFlag, "@rate", a.SamplingRate, "@lang", a.LanguageCode);
                }
                foreach (var s in ev.Series)
                {
                    Execute(conn, tr, "INSERT INTO series (eit_id, series_id, repeate_label, program_pattern, expire_date_valid_flag, expire_date_year, episode_number, last_episode, series_name) VALUES (@id, @sid, @rep, @pat, @valid, @year, @ep, @last, @name)", false,
                        "@id", eitId, "@sid", s.SeriesId, "@rep", s.RepeatLabel, "@pat", s.ProgramPattern, "@valid", s.ExpireDateValidFlag,
                        "@year", s.ExpireDateYear, "@ep", s.EpisodeNumber, "@last", s.LastEpisodeNumber, "@name", s.Name);
                }
            }

            // Items are replaced only when the event carries some, so a section without items
            // keeps those already stored. A section with items removes every earlier item of the
            // event first.
            if (ev.Items.Count > 0)
            {
                Execute(conn, tr, "DELETE FROM extend WHERE eit_id=@id", false, "@id", eitId);
                foreach (var item in ev.Items)
                {
                    Execute(conn, tr, "INSERT INTO extend (eit_id, extended_event_item_description, extended_event_item_text, extended_event_item_description_fw, extended_event_item_text_fw) VALUES (@id, @desc, @text, @descfw, @textfw)", false,
                        "@id", eitId, "@desc", item.Key, "@text", item.Value,
                        "@descfw", AribString.ToFullWidth(item.Key), "@textfw", AribString.ToFullWidth(item.Value));
                }
            }
        }

        /// <summary>
        /// Replaces the description keyed by broadcasting type, service and description id.
        /// ldt_extend rows are removed by service and description id alone, since that table has no
        /// broadcasting type. Every store gives the description a new ldt_id and stamps isert_time
        /// with the local clock.
        /// </summary>
        static void StoreDescription(SQLiteConnection conn, SQLiteTransaction tr, int broadcastingType, LdtDescription d)
        {
            Execute(conn, tr, "DELETE FROM linked_descs WHERE broadcasting_type=@bt AND service_id=@sid AND description_id=@desc", false,
                "@bt", broadcastingType, "@sid", d.ServiceId, "@desc", d.DescriptionId);
            Execute(conn, tr, "DELETE FROM ldt_extend WHERE service_id=@sid AND description_id=@desc", false,
                "@sid", d.ServiceId, "@desc", d.DescriptionId);
            long ldtId = (long)Execute(conn, tr, "INSERT INTO linked_descs (broadcasting_type, service_id, isert_time, description_id, conflict_flag, transport_stream_id, original_network_id, short_event_name, short_event_text) VALUES (@bt, @sid, @time, @desc, 0, @ts, @on, @name, @text)", true,
                "@bt", broadcastingType, "@sid", d.ServiceId, "@time", DateTime.Now.ToString(EitParser.TimeFormat, CultureInfo.InvariantCulture),
                "@desc", d.DescriptionId, "@ts", d.TransportStreamId, "@on", d.OriginalNetworkId, "@name", d.Name, "@text", d.Text);
            foreach (var item in d.Items)
            {
                Execute(conn, tr, "INSERT INTO ldt_extend (ldt_id, description_id, extended_event_item_description, extended_event_item_text, service_id, extended_event_item_description_fw, extended_event_item_text_fw) VALUES (@ldt, @desc, @idesc, @itext, @sid, @idescfw, @itextfw)", false,
                    "@ldt", ldtId, "@desc", d.DescriptionId, "@idesc", item.Key, "@itext", item.Value, "@sid", d.ServiceId,
                    "@idescfw", AribString.ToFullWidth(item.Key), "@itextfw", AribString.ToFullWidth(item.Value));
            }
        }

        /// <summary>
        /// Returns 0 for no match. AUTOINCREMENT ids start at 1, so 0 cannot be a stored row. The
        /// key index is not unique; with several matches ExecuteScalar yields the first row's id.
        /// </summary>
        static long FindEvent(SQLiteConnection conn, SQLiteTransaction tr, int broadcastingType, int serviceId, int eventId)
        {
            using (var cmd = new SQLiteCommand("SELECT eit_id FROM events WHERE broadcasting_type=@bt AND service_id=@sid AND event_id=@evid", conn, tr))
            {
                cmd.Parameters.AddWithValue("@bt", broadcastingType);
                cmd.Parameters.AddWithValue("@sid", serviceId);
                cmd.Parameters.AddWithValue("@evid", eventId);
                object o = cmd.ExecuteScalar();
                return o == null || o is DBNull ? 0 : Convert.ToInt64(o);
            }
        }

        /// <summary>
        /// Runs one statement with name/value pairs as parameters; with returnRowId the new row's
        /// id comes back.
        /// </summary>
        static object Execute(SQLiteConnection conn, SQLiteTransaction tr, string sql, bool returnRowId, params object[] args)
        {
            using (var cmd = new SQLiteCommand(sql, conn, tr))
            {
                // Arguments are name/value pairs; a trailing name without a value is skipped.
                for (int i = 0; i + 1 < args.Length; i += 2)
                {
                    // This is a substring test, so a name also matches when it is part of a longer
                    // one, as "@text" is part of "@textfw".
                    if (sql.Contains((string)args[i]))
                    {
                        // A null value is bound as DBNull so the column gets SQL NULL.
                        cmd.Parameters.AddWithValue((string)args[i], args[i + 1] ?? DBNull.Value);
                    }
                }
                cmd.ExecuteNonQuery();
                // LastInsertRowId is kept per connection and read right after this statement,
                // inside the caller's transaction.
                return returnRowId ? (object)conn.LastInsertRowId : null;
            }
        }

        #endregion

        #region set-top box

        /// <summary>
        /// Data: the broadcasting type byte, then big-endian 4-byte service ids. Each service gets
        /// one placeholder event (start 2000-01-01) that Obrinix.Data.DeviceManagement then fills per channel and removes
        /// once the box's guide arrives.
        /// </summary>
        public DBERRORCODE SetSTBEPGDummyData(int id, MemoryStream inStream)
        {
            try
            {
                byte[] data = inStream.ToArray();
                // An empty buffer has no broadcasting type byte and is refused.
                if (data.Length < 1)
                {
                    return DBERRORCODE.ERR_FAILURE;
                }
                int bt = data[0];
                var conn = Connection(id);
                using (var tr = conn.BeginTransaction())
                {
                    // Only whole 4-byte groups are read: with 10 bytes, ids come from offsets 1
                    // and 5, and the last byte is ignored.
                    for (int pos = 1; pos + 4 <= data.Length; pos += 4)
                    {
                        // Big-endian: bytes 00 00 04 D2 give service id 1234.
                        int sid = (data[pos] << 24) | (data[pos + 1] << 16) | (data[pos + 2] << 8) | data[pos + 3];
                        // The old placeholder of the service is removed first, so calling again
                        // leaves one placeholder per service. The broadcasting type comes from the
                        // data, not from StbBroadcastingType.
                        Execute(conn, tr, "DELETE FROM events WHERE broadcasting_type=@bt AND service_id=@sid AND start_time=@start", false,
                            "@bt", bt, "@sid", sid, "@start", StbDummyTime);
                        Execute(conn, tr, "INSERT INTO events (broadcasting_type, service_id, section_number, event_id, description_id, conflict_counter, start_time, end_time, duration, free_ca_mode, digital_copy_control_copy_control_type, short_event_name, short_event_text, video_component_type, parental_rating, data_component_id, short_event_name_fw, short_event_text_fw) VALUES (@bt, @sid, 0, 0, 0, 0, @start, @start, 0, 0, 0, '', '', 0, 0, 0, '', '')", false,
                            "@bt", bt, "@sid", sid, "@start", StbDummyTime);
                    }
                    tr.Commit();
                }
                return DBERRORCODE.ERR_SUCCESS;
            }
            catch (Exception ex)
            {
                return Fail("SetSTBEPGDummyData", ex);
            }
        }

        /// <summary>
        /// Stores the box's programmes under its broadcasting type, the channel number as service
        /// id; a programme already stored under the same event id is replaced.
        /// </summary>
        public DBERRORCODE SetSTBEPGData(int id, STBEPG stbEPG)
        {
            try
            {
                var conn = Connection(id);
                using (var tr = conn.BeginTransaction())
                {
                    // A null contents list stores nothing, and the empty transaction is still
                    // committed.
                    foreach (var c in stbEPG.contents ?? new STBEPG.Content[0])
                    {
                        var ev = new EitEvent();
                        ev.ServiceId = (int)c.chno;
                        ev.EventId = c.EventId;
                        ev.Start = c.StartTime;
                        // avail_e is parsed with the current culture; a bad value throws and rolls
                        // back every programme of the call. An end at 19:45 for a 19:00 start
                        // gives 2700 seconds.
                        ev.Duration = (int)(DateTime.Parse(c.avail_e) - c.StartTime).TotalSeconds;
                        ev.Name = c.title;
                        ev.Text = c.synop;
                        int rating;
                        // A missing or non-numeric rating is stored as 0.
                        ev.ParentalRating = int.TryParse(c.r_value, out rating) ? rating : 0;
                        int level1, level2;
                        // Level 1 is the text before the first dot of MainGenre, so "3.1" gives 3.
                        // A sub genre that is not a number becomes 0x0F.
                        if (c.MainGenre != null && int.TryParse(c.MainGenre.Split('.')[0], out level1))
                        {
                            ev.Contents.Add(new[] { level1, int.TryParse(c.SubGenre, out level2) ? level2 : 0x0F });
                        }
                        if (c.LangCode != null)
                        {
                            ev.Audios.Add(new EitAudio { ComponentType = c.CompType, MainComponentFlag = c.MainCompFlag ? 1 : 0, LanguageCode = c.LangCode });
                        }
                        // Every programme goes under StbBroadcastingType, so a later call with the
                        // same channel and event id updates the same row.
                        StoreEvent(conn, tr, StbBroadcastingType, ev);
                    }
                    tr.Commit();
                }
                return DBERRORCODE.ERR_SUCCESS;
            }
            catch (Exception ex)
            {
                return Fail("SetSTBEPGData", ex);
            }
        }

        #endregion
    }
}
