/*
 * Stores EPG data into a database file and reads it back through an EPG database engine reached
 * via an IEPGDBManager peer. The peer is created once in the constructor. Every write opens its
 * own short-lived EpgDb handle on the same path inside a lock on syncDb, then closes it when the
 * handle is disposed. Compressed broadcast EPG blobs are unmasked, inflated block by block and
 * reframed with length prefixes before the engine parses them. STB channels must first be
 * registered as dummy rows through SetSTBEPGDummyData, and SetSTBEPGData then normalizes STB
 * content fields and replaces older dummy rows. Queries return an EpgInfoReader that owns its own
 * open handle until disposed.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using EPGDB = Obrinix.Data.EITCore;
using EIT = Obrinix.Data.Extract;
using Obrinix.Common;
using Obrinix.Common.Utility;

namespace Obrinix.Data.DeviceManagement
{
    /// <summary>
    /// Facade over one database path; this instance holds no open handle between calls, only the
    /// path and the engine peer.
    /// </summary>
    internal class EpgDbManager : IEpgDbManager
    {
        /// <summary>
        /// Serializes the write paths (SetEPGData, SetSTBEPGDummyData, the database part of
        /// SetSTBEPGData, Modify, Recover) so that only one of them opens a handle at a time.
        /// ExecuteQuery does not take it.
        /// </summary>
        private object syncDb = new object();

        /// <summary>
        /// Rebuilt by each SetSTBEPGDummyData call that gets a non-empty dictionary, holding only
        /// channels whose per-channel SQL update succeeded.
        /// </summary>
        private List<StbCh> stbChannels = new List<StbCh>();

        /// <summary>
        /// Snapshot of the broadcasting type, service id and title of one registered STB channel;
        /// later changes to the source Channel are not reflected.
        /// </summary>
        private class StbCh
        {
            public StbCh(BroadcastingType bct, Channel ch)
            {
                this.bct = bct;
                this.serviceId = ch.serviceId;
                this.title = ch.title;
            }

            public BroadcastingType bct;
            public int serviceId;
            public string title;
        };

        /// <summary>
        /// Initializes a new instance of the <see cref="EpgDbManager"/> class.
        /// </summary>
        /// <param name="path">The path.</param>
        public EpgDbManager(string path)
        {
            // Scope logger for entry and exit; Result marks normal completion before the scope is
            // disposed.
            using (var a = new MethodInOut("[EpgDbManager] ctor({0})", path))
            {
                this.path = path;
                // The factory hands back the peer through an out parameter, so a null peer is the
                // only failure signal and is turned into a DbException.
                EPGDB.DBManagerFactory.CreateEPGDBManager(out this.peer);
                if (this.peer == null)
                {
                    throw new DbException("can't create IEPGDBManager", DBERRORCODE.ERROR_CODE1, null);
                }
                a.Result("");
            }
        }

        /// <summary>
        /// EPG関連 表示系 API
        /// </summary>
        private EPGDB.IEPGDBManager peer;
        private string path;

        /// <summary>
        /// Sets the EPG data.
        /// </summary>
        /// <param name="inStream">In stream.</param>
        public void SetEPGData(MemoryStream inStream)
        {
            // Forwards the stream unchanged to the engine, with no unmasking or decompression,
            // unlike the overload that takes a type.
            using (var a = new MethodInOut("[EpgDbManager] SetEPGData() - {0}", path))
            {
                lock (syncDb)
                {
                    // Opening and disposing the handle around a single call keeps the database
                    // closed between operations; an open failure throws before any data is
                    // written.
                    using (var db = new EpgDb(this.peer, path))
                    {
                        db.SetEPGData(inStream);
                        inStream = null;
                    }
                }
                a.Result("");
            }
        }

        /// <summary>
        /// EPG圧縮データ処理
        /// 
        /// [調査メモ]
        ///   10000000 3FF0 FFFF
        /// 
        ///   80000001  * TYPE=1
        ///   F0FF    * TYPE=2
        ///   FFF0FF    * TYPE=3
        /// </summary>
        /// <param name="type">EPG圧縮データ種別. (1=地上波, 2=BC-CS1, 3=BC-CS2)</param>
        /// <param name="inStream">EPG圧縮データバイナリ</param>
        public void SetEPGData(Byte type, MemoryStream inStream, bool isForBDR = false)
        {
            using (var a = new MethodInOut("[EpgDbManager] SetEPGData() - {0}", path))
            {
                lock (syncDb)
                {
                    // データのマスクを外す
                    byte[] readData = inStream.ToArray();
                    inStream = null;
                    byte[] data = new byte[readData.Length];
                    readData.CopyTo(data, 0);
                    // Unmasks a copy of the input by XORing every byte with the same fixed byte;
                    // readData itself is left untouched.
                    for (int i = 0; i < data.Length; i++)
                    {
                        data[i] = (Byte)(data[i] ^ (Byte)0x9D);
                    }

                    // パース用データ作成
                    int pos = 0;
                    // The buffer handed to the parser starts with the one-byte type, followed by
                    // one [4-byte length][inflated block] record per compressed block.
                    List<Byte> parse_data = new List<Byte>();
                    parse_data.Insert(0, type);
                    // Each pass inflates one compressed block that starts at pos. GetTotalIn
                    // reports how many input bytes that block consumed, so pos moves to the next
                    // block until all data is used.
                    while (pos < data.Length)
                    {
                        using (EIT.CExtract c = new EIT.CExtract())
                        {
                            MemoryStream pout = null;
                            using (MemoryStream _stream = new MemoryStream(data, pos, data.Length - pos))
                            {
                                c.ExtractStream(_stream, out pout);
                            }
                            int in_length = c.GetTotalIn();

                            if (pos >= 0)
                            {
                                uint length = (uint)pout.Length;
                                // Big-endian length prefix; for example, a 300-byte inflated block
                                // gives 00 00 01 2C.
                                byte[] b = new byte[] { (byte)(length >> 24 & 0xFF), (byte)(length >> 16 & 0xFF), (byte)(length >> 8 & 0xFF), (byte)(length & 0xFF) };
                                List<Byte> write_data = new List<Byte>();
                                write_data.AddRange(b);
                                write_data.AddRange(pout.ToArray());

                                //パースさせる
                                parse_data.AddRange(write_data);
                            }

                            pos += in_length;
                        }
                    }

                    // EPGDBに追加する
                    using (var _stream = new MemoryStream(parse_data.ToArray()))
                    {
                        using (var db = new EpgDb(peer, path))
                        {
                            // isForBDR is passed to the engine, which parses the concatenated
                            // records under the same handle.
                            db.SetEPGData(_stream, isForBDR);
                        }
                    }
                }
                a.Result("");
            }
        }

        /// <summary>
        /// STB登録のEPGデータ(フェイクEPGデータ)を登録する
        /// </summary>
        /// <param name="stbData"></param>
        public void SetSTBEPGDummyData(Dictionary<BroadcastingType, List<Channel>> stbData)
        {
            using (var a = new MethodInOut("[EpgDbManager] SetSTBEPGDummyData() - {0}", path))
            {
                // A null or empty dictionary does nothing, and stbChannels keeps its earlier
                // contents.
                if (stbData != null && 0 < stbData.Count)
                {
                    lock (syncDb)
                    {
                        using (var db = new EpgDb(this.peer, path) )
                        {
                            foreach (var dic in stbData)
                            {
                                if (dic.Value != null && 0 < dic.Value.Count)
                                {
                                    // For each broadcasting type the engine gets the type byte
                                    // followed by a 4-byte big-endian service id per non-null
                                    // channel. An empty list for a type is skipped and never sent.
                                    byte type = (byte)dic.Key;

                                    List<byte> parse_data = new List<byte>();
                                    parse_data.Insert(0, type);
                                    foreach (var it in dic.Value)
                                    {
                                        if (it != null)
                                        {
                                            int service_id = it.serviceId;
                                            // For example, service id 1024 becomes 00 00 04 00.
                                            byte[] b = new byte[] { (byte)(service_id >> 24 & 0xFF), (byte)(service_id >> 16 & 0xFF), (byte)(service_id >> 8 & 0xFF), (byte)(service_id & 0xFF) };
                                            parse_data.AddRange(b);
                                        }
                                    }

                                    using (var stblist = new MemoryStream(parse_data.ToArray()))
                                    {
                                        db.SetSTBEPGDummyData(stblist);
                                    }
                                }
                            }


                            // The dummy data for every type is sent first. The list is then
                            // rebuilt from scratch, so channels from an earlier call disappear
                            // unless they are registered again here.
                            stbChannels.Clear();

                            foreach (var dic in stbData)
                            {
                                if (dic.Value != null)
                                {
                                    foreach (var it in dic.Value)
                                    {
                                        // A null or empty query skips the channel. A query that
                                        // throws is logged and the loop goes on, so one bad
                                        // channel does not stop the rest and is left out of
                                        // stbChannels.
                                        var qry = OBRINIXUtil.ToStbDummyDataModifySql(dic.Key, it);
                                        if (!string.IsNullOrEmpty(qry))
                                        {
                                            LogUtil.WriteInfo(string.Format("[EpgDbManager] SetSTBEPGDummyData - db.Modify({0})", qry));
                                            try
                                            {
                                                db.Modify(qry);
                                                stbChannels.Add(new StbCh(dic.Key, it));
                                            }
                                            catch (Exception ex)
                                            {
                                                LogUtil.WriteInfo(string.Format("[EpgDbManager] SetSTBEPGDummyData - db.Modify({0}) Exception! {1}", qry, ex));
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                a.Result("");
            }
        }

        /// <summary>
        /// STB放送の場合はコンテンツ登録前にIDマッピング用DBの登録が必要
        /// IDマッピング用DBに登録されたもののみ登録可能
        /// 放送局から空のデータが降ってきた場合は空データを登録
        /// STBのEPG登録はこれしかない
        /// 
        /// ※STBのEPGデータはすべて更新対象
        /// </summary>
        /// <param name="stbEPG"></param>
        public void SetSTBEPGData(STBEPG stbEPG)
        {
            using (var a = new MethodInOut("[EpgDbManager] SetSTBEPGData() - {0}", path))
            {
                // Fields of stbEPG.contents are rewritten in place before the lock is taken, so
                // the caller's objects are changed even if the later database write fails.
                foreach (var c in stbEPG.contents)
                {
                    // A crid with exactly three '/'-separated parts gets EventId from its last
                    // part read as hex. For example, "x/y/1F" gives 31; a value that is not hex or
                    // that exceeds 0xFFFF throws.
                    string[] value = c.crid.Split('/');
                    if (value.Length == 3)
                    {
                        c.EventId = ushort.Parse(value[2], NumberStyles.HexNumber);
                    }

                    int main_genre;
                    // A genre without a '.' leaves MainGenre and SubGenre unchanged, and a
                    // non-numeric first part makes int.Parse throw.
                    string[] genre = c.main_genre.Split('.');
                    if (1 < genre.Length)
                    {
                        main_genre = int.Parse(genre[0]);
                        if (14 <= main_genre)
                        {
                            if (3 < genre.Length)
                            {
                                c.MainGenre = string.Format("{0}.{1}.{2}", genre[0], genre[1], genre[2]);
                                c.SubGenre = c.main_genre;
                            }
                            else
                            {
                                c.MainGenre = c.main_genre;
                                c.SubGenre = "15";
                            }
                        }
                        else
                        {
                            c.MainGenre = genre[0];
                            c.SubGenre = genre[1];
                        }
                    }

                    // Only the first adinfo entry is used, and it must exist or indexing throws.
                    // It is read as main-flag|component-type|language, and any other part count
                    // leaves the fields as they were.
                    var adinfo = c.adinfo[0].Split('|');
                    if (adinfo.Length == 3)
                    {
                        if (adinfo[0] == "main")
                        {
                            c.MainCompFlag = true;
                        }
                        else
                        {
                            c.MainCompFlag = false;
                        }

                        ushort s;
                        if (ushort.TryParse(adinfo[1], out s))
                        {
                            c.CompType = s;
                        }
                        var lang = "jpn";
                        // Two-letter codes missing from StbLanguageCodeTbl fall back to "jpn".
                        if (StbLanguageCodeTbl.ContainsKey(adinfo[2]))
                        {
                            lang = StbLanguageCodeTbl[adinfo[2]];
                        }
                        c.LangCode = lang;
                    }
                }
                
                lock (syncDb)
                {
                    try
                    {
                        using (var db = new EpgDb(this.peer, path))
                        {
                            try
                            {
                                //ダミーのSTBデータを削除する
                                string qry = "delete from extend where eit_id in (select eit_id from events where start_time < datetime('2016-01-01 00:00:00') and broadcasting_type = 9);";
                                // The child tables are cleared before events because each subquery
                                // selects from events. Deleting events first would leave those
                                // subqueries matching nothing and leave orphaned child rows.
                                qry += "delete from content where eit_id in (select eit_id from events where start_time < datetime('2016-01-01 00:00:00') and broadcasting_type = 9);";
                                qry += "delete from audio where eit_id in (select eit_id from events where start_time < datetime('2016-01-01 00:00:00') and broadcasting_type = 9);";
                                qry += "delete from series where eit_id in (select eit_id from events where start_time < datetime('2016-01-01 00:00:00') and broadcasting_type = 9);";
                                qry += "delete from linked_descs where description_id in (select description_id from events where start_time < datetime('2016-01-01 00:00:00') and broadcasting_type = 9);";
                                qry += "delete from ldt_extend where description_id in (select description_id from events where start_time < datetime('2016-01-01 00:00:00') and broadcasting_type = 9);";
                                qry += "delete from events where eit_id in (select eit_id from events where start_time < datetime('2016-01-01 00:00:00') and broadcasting_type = 9);";
                                db.Modify(qry);
                            }
                            catch (Exception ex)
                            {
                                // A failed cleanup is only logged, and the STB content is still
                                // written.
                                a.Error(ex, "delete dummy data");
                            }

                           // Engine errors here come back as SystemException from
                           // EpgDb.SetSTBEPGData.
                           db.SetSTBEPGData(stbEPG);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Open and write failures are logged and rethrown to the caller, unlike
                        // the cleanup failure above.
                        a.Error(ex, "EpgDb.SetSTBEPGData");
                        throw;
                    }
                }
                a.Result("");
            }
        }


        /// <summary>
        /// Runs caller-supplied SQL as is, under the lock, on a fresh handle; engine errors surface
        /// as DbException.
        /// </summary>
        public void Modify(string strSql)
        {
            using (var a = new MethodInOut("[EpgDbManager] Modify() - {0}", path))
            {
                lock (syncDb)
                {
                    using (var db = new EpgDb(this.peer, path))
                    {
                        db.Modify(strSql);
                    }
                }
                a.Result("");
            }
        }

        /// <summary>
        /// Hands recovery of the database file to the engine while no other write holds a handle.
        /// </summary>
        public void Recover()
        {
            using (var a = new MethodInOut("[EpgDbManager] Recover() - {0}", path))
            {
                lock (syncDb)
                {
                    using (var db = new EpgDb(this.peer, path))
                    {
                        db.Recover();
                    }
                }
                a.Result("");
            }
        }

        /// <summary>
        /// Not locked. The returned reader keeps its own handle open until Dispose or Destroy is
        /// called, so callers must dispose it.
        /// </summary>
        public IEpgInfoReader ExecuteQuery(string strSql)
        {
            return new EpgInfoReader(this.peer, path, strSql);
        }

        /// <summary>
        /// Maps two-letter language codes from STB adinfo to three-letter codes.
        /// </summary>
        private static Dictionary<string, string> StbLanguageCodeTbl = new Dictionary<string, string>()
        {
            {"ja", "jpn"},
            {"en", "eng"},
            {"de", "deu"},
            {"fr", "fra"},
            {"it", "ita"},
            {"ru", "rus"},
            {"zh", "zho"},
            {"ko", "kor"},
            {"es", "spa"},
            {"xx", "etc"},
        };

        #region class EpgDb
        /// <summary>
        /// Wraps one engine handle: the constructor opens it, the methods map non-success codes to
        /// exceptions, and Dispose closes it.
        /// </summary>
        internal class EpgDb : IDisposable
        {
            /// <summary>
            /// 初期化
            /// </summary>
            /// <param name="manager"></param>
            /// <param name="path"></param>
            public EpgDb(EPGDB.IEPGDBManager manager, string path)
            {
                {
                    this.path = path;
                    this.manager = manager;
                    // Open writes the handle into id by reference; id is declared as ValueType, so
                    // it holds the boxed handle.
                    var errorCode = this.manager.Open(this.path, ref id);
                    if (errorCode != DBERRORCODE.ERROR_CODE_NONE)
                    {
                        // The constructor throws after resetting id, so the caller gets no object
                        // and no using block will dispose it.
                        id = 0;
                        throw new DbException(string.Format("fail to open {0} (ErrorCode={1})", path, errorCode), errorCode, null);
                    }
                }
            }

            /// <summary>
            /// EPG関連 表示系 API
            /// </summary>
            private EPGDB.IEPGDBManager manager;

            /// <summary>
            /// Boxed engine handle; a value of 0 means nothing needs closing, and it is unboxed to
            /// int for every engine call.
            /// </summary>
            ValueType id;

            private string path;

            public void Dispose()
            {
                {
                    // Close errors are ignored, so disposal never throws for a failed close.
                    if ((int)id != 0)
                    {
                        var errorCode = this.manager.Close((int) id);
                        // ignore error code in dispose, see https://msdn.microsoft.com/ja-jp/library/system.idisposable.dispose(v=vs.110).aspx
                    }
                }
            }

            /// <summary>
            /// イベント情報を登録する
            /// </summary>
            /// <param name="inStream"></param>
            public void SetEPGData(MemoryStream inStream, bool isForBDR = false)
            {
                // Used for the reframed data built by the typed SetEPGData overload.
                var errorCode = this.manager.SetEPGData((int)id, inStream, isForBDR);
                if (errorCode != DBERRORCODE.ERROR_CODE_NONE)
                {
                    throw new DbException(string.Format("fail to SetEPGData (ErrorCode={0})", errorCode), errorCode, null);
                }
            }

            /// <summary>
            /// EIT[p/f]、L-EIT[p/f]、部分TS付EIT[p/f]情報を登録する
            /// EPG圧縮データ連結バイナリ (地上波・BS・CS) 
            /// </summary>
            /// <param name="inStream"></param>
            public void SetEPGData(MemoryStream inStream)
            {
                var errorCode = this.manager.SetEPGData((int)id, inStream);
                if (errorCode != DBERRORCODE.ERROR_CODE_NONE)
                {
                    throw new DbException(string.Format("fail to SetEPGData (ErrorCode={0})", errorCode), errorCode, null);
                }
            }

            /// <summary>
            /// STBについて
            /// 放送局から空のデータが降ってくる前に登録しておく必要がある
            /// ダミーデータを作成する
            /// </summary>
            /// <param name="inStream"></param>
            public void SetSTBEPGDummyData(MemoryStream inStream)
            {
                // Failures throw SystemException rather than DbException, so callers that catch
                // only DbException will not catch them.
                var errorCode = this.manager.SetSTBEPGDummyData((int)id, inStream);
                if (errorCode != DBERRORCODE.ERROR_CODE_NONE)
                {
                    throw new SystemException(
                        string.Format("fail to SetSTBEPGDummyData"));
                }
            }

            /// <summary>
            /// STBのコンテンツを登録する
            /// </summary>
            /// <param name="stbEPG">登録する値</param>
            public void SetSTBEPGData(STBEPG stbEPG)
            {
                // The log line includes status, error number and count/total from stbEPG, or
                // "null".
                using (var a = new MethodInOut("[EpgDb] SetSTBEPGData(stbEPG[{0}])"
                    , stbEPG == null ? "null" : 
                        string.Format("{0}, errono={1}, count=({2}/{3}), "
                        , stbEPG.status, stbEPG.errorno, stbEPG.count, stbEPG.total)))
                {
                    var errorCode = this.manager.SetSTBEPGData((int)id, stbEPG);
                    if (errorCode != DBERRORCODE.ERROR_CODE_NONE)
                    {
                        a.Info("fail! {0}", errorCode);
                        throw new SystemException(
                            string.Format("fail to SetSTBEPGData"));
                    }
                    a.Result("");
                }
            }

            public EPGDB.IEPGINFOReader ExecuteQuery(string strSql)
            {
                // The reader created here may be replaced by the one the engine returns through
                // the out parameter.
                EPGDB.IEPGINFOReader reader = new EPGDB.EPGINFOReader();
                var errorCode = this.manager.ExecuteQuery((int)id, strSql, out reader);
                if (errorCode != DBERRORCODE.ERROR_CODE_NONE)
                {
                    throw new DbException(string.Format("fail to ExecuteQuery (ErrorCode={0})", errorCode), errorCode, null);
                }
                return reader;
            }

            public void Modify(string strSql)
            {
                var errorCode = this.manager.Modify((int)id, strSql);
                if (errorCode != DBERRORCODE.ERROR_CODE_NONE)
                {
                    throw new DbException(string.Format("fail to Modify (ErrorCode={0})", errorCode), errorCode, null);
                }
            }

            public void Recover()
            {
                var errorCode = this.manager.Recover((int)id);
                if (errorCode != DBERRORCODE.ERROR_CODE_NONE)
                {
                    throw new DbException(string.Format("fail to Recover (ErrorCode={0})", errorCode), errorCode, null);
                }
            }

        }
        #endregion //class EpgDb

        #region class EpgInfoReader
        /// <summary>
        /// Owns both an EpgDb handle and an engine reader for one query; both stay open until
        /// Destroy.
        /// </summary>
        internal class EpgInfoReader : IEpgInfoReader, IDisposable
        {
            private EpgDb db;

            private EPGDB.IEPGINFOReader reader;

            /// <summary>
            /// 初期化
            /// </summary>
            /// <param name="manager"></param>
            /// <param name="path"></param>
            /// <param name="query"></param>
            public EpgInfoReader(EPGDB.IEPGDBManager manager, string path, string query)
            {
                // If the query fails, the EpgDb opened here is left undisposed because the
                // constructor throws before Destroy can run.
                db = new EpgDb(manager, path);
                reader = db.ExecuteQuery(query);
            }

            /// <summary>
            /// Releases the reader before the handle it depends on, and nulls both fields so a
            /// second call does nothing.
            /// </summary>
            public void Destroy()
            {
                if (reader != null)
                {
                    reader.Destroy();
                    reader = null;
                }
                if (db != null)
                {
                    db.Dispose();
                    db = null;
                }
            }

            public void Dispose()
            {
                Destroy();
            }

            /// <summary>
            /// もっているdataをひとつ読み出して、次のデータを読み込む
            /// ERRORCODE.ERROR_CODE_NONE以外が返ってきたらデータなし
            /// </summary>
            /// <returns></returns>
            public bool Read()
            {
                // Any code other than ERROR_CODE_NONE, including the end of data, ends iteration
                // as false.
                return reader.Read() == ERRORCODE.ERROR_CODE_NONE;
            }

            /// <summary>
            /// 値取得
            /// </summary>
            /// <typeparam name="T"></typeparam>
            /// <param name="property"></param>
            /// <returns></returns>
            public T GetPropertyValue<T>(DBProperty property)
            {
                // The cast is a plain unbox, so T must match the stored type exactly. For example,
                // a boxed int read as long throws InvalidCastException, which is wrapped in a
                // DbException.
                object obj = new object();
                var errorCode = reader.GetPropertyValue(property, out obj);
                if (errorCode != ERRORCODE.ERROR_CODE_NONE)
                {
                    throw new DbException(property.ToString(), DBERRORCODE.ERROR_CODE1, null);
                }
                try
                {
                    return (T)obj;
                }
                catch (InvalidCastException ex)
                {
                    throw new DbException("invalid cast", DBERRORCODE.ERROR_CODE1, ex);
                }
            }
        }
        #endregion //class EpgInfoReader
    }
}
