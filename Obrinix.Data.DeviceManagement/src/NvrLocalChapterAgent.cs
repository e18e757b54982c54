/*
 * Stores chapter data for recordings in a local SQLite table, keyed by an id string, with each
 * Chapter serialized to JSON text. Construction makes sure the table exists, and deletes the
 * database file and retries if SQLite reports it corrupt. Get and save hand their database work to
 * a task-factory helper and raise GetChapterCompleted or SaveChapterCompleted from its follow-up
 * action. Delete runs directly on the caller's thread and raises no event. Every database access
 * opens its own connection inside a lock on a per-instance object. This keeps calls through one
 * instance from overlapping, but separate instances are not serialized against each other on the
 * shared file.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading.Tasks;
using Obrinix.Common;
using Obrinix.Common.Utility;
using Obrinix.Data.Agent;

namespace Obrinix.Data.DeviceManagement
{
    internal class NvrLocalChapterAgent : EventRaiserBase, IChapterAgent
    {
        /// <summary>
        /// These names are concatenated straight into the SQL text, and only the key and value use
        /// parameters.
        /// </summary>
        private const string TableName = "LocalChapter";
        private const string PrimaryKey = "Key";
        private const string ValueKey = "Value";

        private static ILogger logger = LoggerManager.Create(LoggerConfig.DeviceManagement);
        /// <summary>
        /// Setup strips the "Data Source=" prefix from this string to get the file path it deletes
        /// on corruption.
        /// </summary>
        private static string dbpath = "Data Source=" + ApplicationInformation.DataDirectoryPath + @"\Devices\Local\chapter.db";

        public event EventHandler<AsyncEventWithDataArgs<Chapter>> GetChapterCompleted;
        public event EventHandler<AsyncEventWithNoDataArgs> SaveChapterCompleted;

        // ReSharper disable once InconsistentNaming
        private object lockObj = new object();

        public NvrLocalChapterAgent()
        {
            // The table check and creation run synchronously, so building an agent touches the
            // database file right away.
            Setup();
        }

        /// <summary>
        /// DB作成
        /// </summary>
        private void Setup()
        {
            try
            {
                lock (lockObj)
                {
                    // Each call opens and disposes its own connection, so there is no connection
                    // state to manage across calls.
                    using (var con = new SQLiteConnection(dbpath))
                    using (var cmd = con.CreateCommand())
                    {
                        con.Open();

                        var exists = true;

                        //Tableが存在するかをsqlite_masterに問い合わせて確認する
                        cmd.CommandText =
                             "SELECT * FROM sqlite_master " +
                            "WHERE type='table' AND name='"
                                + TableName + "';";

                        // Any row returned from sqlite_master means the table already exists.
                        using (var reader = cmd.ExecuteReader())
                        {
                            if (!reader.Read())
                            {
                                exists = false;
                            }
                        }

                        if (!exists)
                        {
                            // Key is the primary key, so a second insert with the same key fails;
                            // SaveDBAsync deletes before it inserts.
                            cmd.CommandText = @"CREATE TABLE " + TableName +
                                " (" + PrimaryKey +
                                " nvarchar(256) PRIMARY KEY, " + ValueKey + " NTEXT)";

                            cmd.ExecuteNonQuery();
                            logger.Info("DB:" + dbpath + ", Table:LocalChapter created.");
                        }
                    }
                }
            }
            catch (SQLiteException se)
            {
                if (se.ResultCode == SQLiteErrorCode.Corrupt)
                {
                    try
                    {
                        // Removing the prefix leaves the file path. Setup then runs again to
                        // create a fresh file and table, and any failure in this recovery is
                        // ignored.
                        File.Delete(dbpath.Remove(0, ("Data Source=").Length));
                        Setup();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Err(ex.Message);
            }

            // This also logs once for each recursive Setup call made during corruption recovery.
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[OUT]");
        }

        /// <summary>
        ///  取得
        /// </summary>
        /// <param name="record"></param>
        public void GetChapterAsync(Record record)
        {
            Task.Factory.ExecutenFirstActionOnWorkerThreadSecondActionOnUIContext(
                           () =>
                           {
                               // Sets the culture on the thread that runs the database work,
                               // before the lookup.
                               OBRINIXUtil.SetCurrentThreadCultureInfo();
                               return GetDBAsync(record);
                           },
                           (t) =>
                           {
                               // t.Result is null only when the record had an empty id. Every
                               // other lookup yields a Chapter, even when nothing was stored.
                               FireEvent(GetChapterCompleted, new AsyncEventWithDataArgs<Chapter>(t.Result, null));
                           });
        }

        private Chapter GetDBAsync(Record record)
        {
            // An empty id returns null without touching the database.
            if( string.IsNullOrEmpty(record.id))
            {
                return null;
            }


            Chapter chp = null;
            logger.Debug(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[IN]");
            try
            {
                lock (lockObj)
                {
                    using (var con = new SQLiteConnection(dbpath))
                    using (var cmd = con.CreateCommand())
                    {
                        con.Open();
                        cmd.CommandText =
                        "SELECT * FROM " + TableName + " WHERE " + PrimaryKey + " IN (@key)";
                        // IN with a single parameter matches exactly like equality, so at most one
                        // row is found because Key is unique.
                        cmd.Parameters.AddWithValue("@key", record.id.ToString());

                        using (var reader = cmd.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                // The stored NTEXT is re-encoded as UTF-16 bytes for the
                                // serializer to read.
                                var jsonObj = (string)reader[ValueKey];
                                var ser = new DataContractJsonSerializer(typeof(Chapter));
                                using (var stream = new MemoryStream(Encoding.Unicode.GetBytes(jsonObj)))
                                {
                                    object ret = ser.ReadObject(stream);
                                    chp = ret as Chapter;
                                    if (chp != null)
                                    {
                                        // The stored JSON does not supply the Record; it is always
                                        // set to the caller's record.
                                        chp.Record = record;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Err(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + "Exception:" + ex.Message);
            }
            finally
            {
                // No row, a failed deserialization or any exception all end here, and each gives a
                // new Chapter built from the record and null.
                if (chp == null)
                {
                    chp = new Chapter(record, null);
                }
            }

            logger.Debug(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[OUT]");
            return chp;
        }

        /// <summary>
        ///  保存
        /// </summary>
        /// <param name="moveObjId"></param>
        /// <param name="chp"></param>
        public void SaveChapterAsync(string moveObjId, Chapter chp)
        {
            // Logs the chapter's collection count, or "null" when the chapter or its collection is
            // missing.
            using (var inout = new MethodInOut("[NvrLocalChapterAgent] SaveChapterAsync({0}, {1})", moveObjId, chp != null && chp.Collection != null ? chp.Collection.Count.ToString() : "null"))
            {
                Task.Factory.ExecutenFirstActionOnWorkerThreadSecondActionOnUIContext(
                               () =>
                               {
                                   OBRINIXUtil.SetCurrentThreadCultureInfo();
                                   SaveDBAsync(chp, moveObjId);
                               },
                               (t) =>
                               {
                                   // The event carries no error, and it is raised even when
                                   // SaveDBAsync skipped a null chapter or only logged a failure.
                                   FireEvent(SaveChapterCompleted, new AsyncEventWithNoDataArgs());
                               }
                               );

                // The result is logged as soon as the work is handed off, before the save has run.
                inout.Result("");
            }
        }

        /// <summary>
        /// delete
        /// </summary>
        /// <param name="record"></param>
        public void DeleteChapterAsync(Record record)
        {
            // Unlike get and save, the delete is done inline on the caller's thread and raises no
            // completion event.
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[IN]");
            try
            {
                lock (lockObj)
                {
                    using (var con = new SQLiteConnection(dbpath))
                    using (var cmd = con.CreateCommand())
                    {
                        con.Open();

                        cmd.CommandText =
                        "DELETE FROM " + TableName + " WHERE " + PrimaryKey + " = @key;";
                        // Deleting a key that has no row affects nothing and raises no error.
                        cmd.Parameters.AddWithValue("@key", record.id);

                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Err(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + "Exception=" + ex.Message);
            }
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[OUT]");
        }

        /// <summary>
        /// Replaces any stored row for moveObjId. A null chapter leaves the table untouched.
        /// </summary>
        private void SaveDBAsync(Chapter chp, string moveObjId)
        {
            if (chp == null)
            {
                return;
            }

            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[IN]");
            try
            {
                lock (lockObj)
                {
                    using (var con = new SQLiteConnection(dbpath))
                    using (var cmd = con.CreateCommand())
                    {
                        con.Open();
                        cmd.CommandText =
                        "DELETE FROM " + TableName + " WHERE " + PrimaryKey + " = @key;";
                        cmd.Parameters.AddWithValue("@key", moveObjId);
                        cmd.ExecuteNonQuery();
                        // Clearing the parameters lets the same command bind @key again for the
                        // insert.
                        cmd.Parameters.Clear();

                        cmd.CommandText =
                            "INSERT INTO " + TableName + " values(@key, @value)";

                        cmd.Parameters.AddWithValue("@key", moveObjId);
                        // If serialization fails, ConvertToJson returns an empty string and that
                        // is what gets stored. A later read then fails to deserialize it and falls
                        // back to an empty Chapter.
                        cmd.Parameters.AddWithValue("@value", ConvertToJson(chp.GetType(), chp));

                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Err(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + "Exception=" + ex.Message);
            }
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[OUT]");
        }

        /// <summary>
        /// Returns the JSON text, or an empty string when the serializer throws
        /// SerializationException.
        /// </summary>
        private static string ConvertToJson(Type type, object o)
        {
            logger.Debug(MethodBase.GetCurrentMethod().Name + ":[IN]");
            var serializer = new DataContractJsonSerializer(type);

            var result = string.Empty;
            try
            {
                using (var stream = new MemoryStream())
                {
                    serializer.WriteObject(stream, o);
                    // DataContractJsonSerializer writes UTF-8 by default, so the bytes are decoded
                    // as UTF-8.
                    result = Encoding.UTF8.GetString(stream.ToArray());
                }
            }
            catch (System.Runtime.Serialization.SerializationException e)
            {
                logger.Err("Serialization error, " + e.Message);
            }
            logger.Debug(MethodBase.GetCurrentMethod().Name + ":[OUT]");
            return result;
        }
    }
}
