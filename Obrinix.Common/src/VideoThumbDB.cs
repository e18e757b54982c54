/*
 * Keeps recording thumbnails in memory per device and record id, backed by one SQLite file per
 * device, through a single shared instance. Load fills the thumbnails map from a device's file,
 * and DeletedCheckAndDelete then prunes ids missing from a given title list from both memory and
 * file, once per device. Write puts new bytes into thumbnails and into the pending writeThumbnails
 * map, then restarts a one-shot timer whose callback inserts the pending rows and empties that
 * map. Blobs are stored byte-reversed and reversed back on load. Blank device ids and "Local" are
 * never cached or written.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Linq;
using Obrinix.Common.Utility;
using Obrinix.Common.Telemetry;

namespace Obrinix.Common
{
    /// <summary>
    /// 録画サムネイルキャッシュDB
    /// </summary>
    public class VideoThumbDB
    {
        /// <summary>
        /// Every device file holds this one table, keyed by record id.
        /// </summary>
        private const string TableName = "maintbl";
        /// <summary>
        /// Delay of 120 s after the most recent Write before pending thumbnails are flushed to
        /// disk.
        /// </summary>
        private const int WriteTimerTimeoutMs = 120000;

        /// <summary>
        /// One-shot timer: it is created disabled, and only Write arms it.
        /// </summary>
        private Timer dbWriteTimer;
        /// <summary>
        /// Serializes all access to the SQLite files across Load, createDb, DeletedCheckAndDelete
        /// and the flush callback.
        /// </summary>
        private object dblock = new object();
        /// <summary>
        /// deviceId to recordId to thumbnail bytes. This is the read cache that GetThumbnail
        /// serves, filled by Load and Write.
        /// </summary>
        private Dictionary<string, Dictionary<string, byte[]>> thumbnails = new Dictionary<string, Dictionary<string, byte[]>>();
        /// <summary>
        /// Records which devices DeletedCheckAndDelete has already run for; only the key's presence
        /// is checked.
        /// </summary>
        private Dictionary<string, bool> deviceOnetimeflag = new Dictionary<string, bool>();
        /// <summary>
        /// Thumbnails added by Write that are not yet flushed. Entries share the same array as
        /// thumbnails, and the callback empties each device's inner map after a successful flush.
        /// </summary>
        private Dictionary<string, Dictionary<string, byte[]>> writeThumbnails = new Dictionary<string, Dictionary<string, byte[]>>();
        /// <summary>
        /// Running totals of cached entries and bytes, reported to telemetry after every change.
        /// </summary>
        private int thumbnailsCount = 0;
        private int thumbnailsSize = 0;

        private static VideoThumbDB instance = new VideoThumbDB();
        public static VideoThumbDB Instance
        {
            get { return instance; }
        }

        private ITelemetry _telemetry;
        /// <summary>
        /// テレメトリ
        /// </summary>
        public ITelemetry Telemetry
        {
            get
            {
                // Builds the telemetry object on first use, tagged with PluginId "Video", and
                // returns that stored object on later calls.
                return LazyInitializer.EnsureInitialized(ref _telemetry, () =>
                {
                    ITelemetry t = Obrinix.Common.Telemetry.Telemetry.CreateTelemetry();
                    t.Properties.Add("PluginId", "Video");
                    return t;
                });
            }
        }

        private VideoThumbDB()
        {
            // Both due time and period are Infinite, so nothing is flushed until Write calls
            // Change.
            dbWriteTimer = new Timer(dbWriteTimerCb, this, Timeout.Infinite, Timeout.Infinite);
        }

        ~VideoThumbDB()
        {
            using (MethodInOut mio = new MethodInOut("[VideoThumbDB] ~VideoThumbDB()"))
            {
                // Flushes any still-pending thumbnails when the instance is finalized.
                dbWriteTimerCb(null);
                mio.Result("");
            }
        }

        /// <summary>
        /// サムネイルキャッシュ内容を取得
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="recordId"></param>
        /// <returns></returns>
        public byte[] GetThumbnail(string deviceId, string recordId)
        {
            // Returns null for a blank or "Local" device, for a device with no cache entry, and
            // for an unknown record. Thumbnails from Write are visible here at once, before they
            // reach disk.
            if (!string.IsNullOrWhiteSpace(deviceId) && deviceId != "Local")
            {
                lock (thumbnails)
                {
                    if (thumbnails.TryGetValue(deviceId, out Dictionary<string, byte[]> recs)
                        && recs != null
                        && recs.TryGetValue(recordId, out byte[] ret)) return ret;
                }
            }
            return null;
        }

        /// <summary>
        /// DBファイルパスを取得
        /// </summary>
        /// <param name="deviceId"></param>
        /// <returns></returns>
        private string getDBPath(string deviceId)
        {
            // Returns a SQLite connection string, not a bare path. For device "abc" the data
            // source is <DataDirectoryPath>\Devices\abc\thumb.db.
            return string.Format("Data Source={0}\\Devices\\{1}\\thumb.db", ApplicationInformation.DataDirectoryPath, deviceId);
        }

        /// <summary>
        /// DBファイル作成(無ければ)
        /// </summary>
        /// <param name="deviceId"></param>
        private void createDb(string deviceId)
        {
            if (!string.IsNullOrWhiteSpace(deviceId) && deviceId != "Local")
            {
                lock (dblock)
                {
                    using (SQLiteConnection con = new SQLiteConnection(getDBPath(deviceId)))
                    {
                        con.Open();

                        using (SQLiteCommand cmd = con.CreateCommand())
                        {
                            // "if not exists" makes this safe to call before every flush. Ids are
                            // unique because of the primary key.
                            cmd.CommandText = string.Format("create table if not exists {0} (id nvarchar(128) primary key, thumb blob)", TableName);
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// キャッシュの初期化(DB読み出し)
        /// </summary>
        /// <param name="deviceId"></param>
        public void Load(string deviceId)
        {
            using (MethodInOut mio = new MethodInOut("[VideoThumbDB] Load({0})", deviceId))
            {
                // Counts the rows read successfully in this call; it is only logged.
                int loadCount = 0;
                if (!string.IsNullOrWhiteSpace(deviceId) && deviceId != "Local")
                {
                    lock (dblock)
                    {
                        try
                        {
                            using (SQLiteConnection con = new SQLiteConnection(getDBPath(deviceId)))
                            {
                                con.Open();

                                using (SQLiteCommand cmd = con.CreateCommand())
                                {
                                    cmd.CommandText = string.Format("SELECT * from {0}", TableName);
                                    using (SQLiteDataReader dr = cmd.ExecuteReader())
                                    {
                                        while (dr.Read())
                                        {
                                            try
                                            {
                                                string psid = dr["id"].ToString();
                                                // Reading a row whose thumb is not a byte array
                                                // throws here. Only that row is skipped, and it is
                                                // logged as pos1.
                                                byte[] thumb = (byte[])dr["thumb"];
                                                lock (thumbnails)
                                                {
                                                    if (!thumbnails.TryGetValue(deviceId, out Dictionary<string, byte[]> recs))
                                                    {
                                                        recs = new Dictionary<string, byte[]>();
                                                        thumbnails[deviceId] = recs;
                                                    }
                                                    // Reverses the stored order back to the original. A
                                                    // row stored as {3,2,1} is cached as {1,2,3}. An id
                                                    // already in the cache is overwritten, but it is
                                                    // still counted again.
                                                    thumbnails[deviceId][psid] = thumb.Reverse().ToArray();
                                                    thumbnailsCount++;
                                                    thumbnailsSize += thumb.Length;
                                                }
                                                loadCount++;
                                            }
                                            catch (System.Exception e)
                                            {
                                                mio.Error(e, "pos1");
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch (System.Exception e)
                        {
                            // Failures to open the file or run the query, for example when the
                            // table was never created, are logged as pos2. Rows cached before the
                            // failure remain cached.
                            mio.Error(e, "pos2");
                        }
                    }
                }

                // The metrics are published even when the device id was ignored and nothing was
                // read.
                this.Telemetry.SetGloblExceptionMetric(ExceptionMetricType.ThumbnailCacheCount, thumbnailsCount);
                this.Telemetry.SetGloblExceptionMetric(ExceptionMetricType.ThumbnailCacheSize, thumbnailsSize);

                mio.Result(string.Format("loadCount={0}", loadCount));
            }
        }

        /// <summary>
        /// キャッシュ初期化後に削除したデータのキャッシュ削除
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="titleIds"></param>
        public void DeletedCheckAndDelete(string deviceId, List<string> titleIds)
        {
            using (MethodInOut mio = new MethodInOut("[VideoThumbDB] DeletedCheckAndDelete({0}, titleIds.Count={1})", deviceId, titleIds.Count))
            {
                try
                {
                    // 1度だけ実施
                    if (deviceOnetimeflag.ContainsKey(deviceId))
                    {
                        mio.Info("already executed.");
                        mio.Result("");
                        return;
                    }
                    // The flag is set before any work, so the check never runs again for this
                    // device even if the rest throws.
                    deviceOnetimeflag[deviceId] = true;

                    List<string> delRecords = null;
                    lock (thumbnails)
                    {
                        if (thumbnails.TryGetValue(deviceId, out Dictionary<string, byte[]> recs)
                            && recs != null
                            && 0 < recs.Count)
                        {
                            // Collects the cached ids for which FindMatched over titleIds gives
                            // null, that is, ids with no equal entry in titleIds. Cache {A,B,C}
                            // with titleIds {A,C} gives {B}.
                            delRecords = recs.Keys.FindMatchedAll(k =>
                            {
                                return null == titleIds.FindMatched(t => t == k);
                            });
                            mio.Info("delRecords.Count={0}", delRecords != null ? delRecords.Count : 0);

                            if (delRecords != null
                                && 0 < delRecords.Count)
                            {
                                foreach (string r in delRecords)
                                {
                                    if (recs.ContainsKey(r))
                                    {
                                        // Each removal lowers the count by one and the size by
                                        // that blob's length. A null blob subtracts 0.
                                        thumbnailsCount--;
                                        thumbnailsSize -= recs[r] != null ? recs[r].Length : 0;
                                        recs.Remove(r);
                                    }
                                }

                                this.Telemetry.SetGloblExceptionMetric(ExceptionMetricType.ThumbnailCacheCount, thumbnailsCount);
                                this.Telemetry.SetGloblExceptionMetric(ExceptionMetricType.ThumbnailCacheSize, thumbnailsSize);
                            }
                        }
                    }

                    if (delRecords != null
                        && 0 < delRecords.Count)
                    {
                        // The file is touched only after the thumbnails lock is released, and only
                        // ids that were in the cache are deleted. Rows that exist on disk but not
                        // in memory stay on disk.
                        lock (dblock)
                        {
                            try
                            {
                                using (SQLiteConnection con = new SQLiteConnection(getDBPath(deviceId)))
                                {
                                    con.Open();
                                    // All deletes run in one transaction. If any delete throws,
                                    // Commit is skipped, disposing the transaction rolls it back,
                                    // and the in-memory removals still stand.
                                    using (SQLiteTransaction trn = con.BeginTransaction())
                                    {
                                        foreach (string r in delRecords)
                                        {
                                            using (SQLiteCommand cmd = con.CreateCommand())
                                            {
                                                cmd.CommandText = string.Format("delete from {0} where id = @id", TableName);
                                                cmd.Parameters.AddWithValue("@id", r);
                                                cmd.ExecuteNonQuery();
                                            }
                                        }
                                        trn.Commit();
                                    }
                                }
                            }
                            catch (System.Exception e)
                            {
                                mio.Error(e, "[db]");
                            }
                        }
                    }
                }
                catch (System.Exception e)
                {
                    mio.Error(e);
                }
                mio.Result("");
            }
        }
        
        /// <summary>
        /// DBへの書き出しタイマー
        /// </summary>
        /// <param name="state"></param>
        private void dbWriteTimerCb(object state)
        {
            using (MethodInOut mio = new MethodInOut("[VideoThumbDB] dbWriteTimerCb"))
            {
                OBRINIXUtil.SetCurrentThreadCultureInfo();
                // Holds writeThumbnails for the whole flush, so a concurrent Write waits here
                // until every device is written.
                lock (writeThumbnails)
                {
                    foreach (KeyValuePair<string, Dictionary<string, byte[]>> dev in writeThumbnails)
                    {
                        try
                        {
                            string deviceId = dev.Key;
                            Dictionary<string, byte[]> records = dev.Value;
                            // A device whose inner map was already emptied by an earlier flush is
                            // skipped.
                            if (records != null
                                && 0 < records.Values.Count)
                            {
                                // Ensures the table exists before inserting. createDb takes dblock
                                // on its own, and it is released before being taken again below.
                                createDb(deviceId);
                                lock (dblock)
                                {
                                    using (MethodInOut mio2 = new MethodInOut("[VideoThumbDB] dbWriteTimerCb - [{0}] Count={1}", deviceId, records.Count))
                                    {
                                        using (SQLiteConnection con = new SQLiteConnection(getDBPath(deviceId)))
                                        {
                                            con.Open();
                                            using (SQLiteTransaction trn = con.BeginTransaction())
                                            {
                                                foreach (KeyValuePair<string, byte[]> rec in records)
                                                {
                                                    using (SQLiteCommand cmd = con.CreateCommand())
                                                    {
                                                        cmd.CommandText = string.Format("select count(*) from {0} where id = @id", TableName);
                                                        cmd.Parameters.AddWithValue("@id", rec.Key);
                                                        // Inserts only ids with no row yet. An id already in
                                                        // the table keeps its stored blob, and the newer
                                                        // bytes stay only in memory.
                                                        int ret = Convert.ToInt32(cmd.ExecuteScalar());
                                                        if (ret == 0)
                                                        {
                                                            cmd.CommandText = "insert into maintbl (id, thumb) VALUES (@id, @thumb)";
                                                            // Writes the bytes reversed, matching the reversal
                                                            // in Load. The same command is reused, so @id is
                                                            // already bound.
                                                            byte[] thumb = rec.Value.Reverse().ToArray();
                                                            cmd.Parameters.Add("@thumb", DbType.Binary, thumb.Length).Value = thumb;
                                                            cmd.ExecuteNonQuery();
                                                        }
                                                    }
                                                }
                                                trn.Commit();
                                            }
                                        }
                                        mio2.Result("");
                                    }
                                }
                                // Cleared only after the commit succeeds. If the device throws,
                                // its records stay pending and are retried on the next flush,
                                // while the outer map keeps its key.
                                records.Clear();
                            }
                        }
                        catch (System.Exception e)
                        {
                            // An error affects only this device; the loop continues with the next
                            // one.
                            mio.Error(e);
                        }
                    }
                }
                mio.Result("");
            }
        }

        /// <summary>
        /// サムネイルを追加(DBへの書き込みも含む)
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="recordId"></param>
        /// <param name="thumb"></param>
        public void Write(string deviceId, string recordId, byte[] thumb)
        {
            if (!string.IsNullOrWhiteSpace(deviceId) && deviceId != "Local")
            {
                // Disarms the timer for the duration of the update. Together with the re-arm
                // below, this debounces the flush: writes at 0 s and 60 s flush at 180 s.
                dbWriteTimer.Change(Timeout.Infinite, Timeout.Infinite);   // stop
                lock (thumbnails)
                {
                    if (!thumbnails.TryGetValue(deviceId, out Dictionary<string, byte[]> recs))
                    {
                        recs = new Dictionary<string, byte[]>();
                        thumbnails[deviceId] = recs;
                    }
                    try
                    {
                        // Replacing an entry adjusts only the size: 100 bytes replaced by 150 adds
                        // 50 and leaves the count unchanged. A new id adds one to the count. A
                        // null thumb adds 0 bytes.
                        if (thumbnails[deviceId].ContainsKey(recordId))
                        {
                            thumbnailsSize -= thumbnails[deviceId][recordId] != null ? thumbnails[deviceId][recordId].Length : 0;
                        }
                        else
                        {
                            thumbnailsCount++;
                        }
                        thumbnailsSize += thumb != null ? thumb.Length : 0;

                        this.Telemetry.SetGloblExceptionMetric(ExceptionMetricType.ThumbnailCacheCount, thumbnailsCount);
                        this.Telemetry.SetGloblExceptionMetric(ExceptionMetricType.ThumbnailCacheSize, thumbnailsSize);
                    }
                    catch (System.Exception e)
                    {
                        // A telemetry failure is only logged, and the thumbnail is still stored
                        // below.
                        LogUtil.WriteInfo(string.Format("[VideoThumbDB] Write() - Telemetry.SetGloblExceptionMetric() Exception! {0}", e));
                    }
                    // Assigned after the accounting so the old length can be read first.
                    thumbnails[deviceId][recordId] = thumb;
                }
                lock (writeThumbnails)
                {
                    if (!writeThumbnails.TryGetValue(deviceId, out Dictionary<string, byte[]> recs))
                    {
                        recs = new Dictionary<string, byte[]>();
                        writeThumbnails[deviceId] = recs;
                    }
                    // A later Write for the same id before the flush replaces the pending bytes,
                    // so only the newest bytes reach the insert.
                    writeThumbnails[deviceId][recordId] = thumb;
                }
                // Re-arms the one-shot timer for 120 s from now, restarting any earlier countdown.
                dbWriteTimer.Change(WriteTimerTimeoutMs, Timeout.Infinite);
            }
        }

        /// <summary>
        /// DBに書き出される前の未書き出しデータチェック
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="recordId"></param>
        /// <returns></returns>
        public byte[] GetThumbnailCache(string deviceId, string recordId)
        {
            byte[] ret = null;
            if (!string.IsNullOrWhiteSpace(deviceId) && deviceId != "Local")
            {
                lock (writeThumbnails)
                {
                    // Sees only entries not yet flushed. Once the callback clears a device, this
                    // returns null even though GetThumbnail still returns the bytes.
                    if (writeThumbnails.ContainsKey(deviceId) && writeThumbnails[deviceId].ContainsKey(recordId))
                    {
                        ret = writeThumbnails[deviceId][recordId];
                    }
                }
            }
            return ret;
        }
    }
}
