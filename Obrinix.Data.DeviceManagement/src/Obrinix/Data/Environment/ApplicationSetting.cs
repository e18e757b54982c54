/*
 * Stores settings objects in a SQLite table as JSON, one row per .NET type keyed by the type's
 * full-name string, with an in-memory cache keyed by the Type itself. Load tries the cache first
 * and, if any requested type is missing, reads the whole key set from the database and refreshes
 * the cache. Save, Delete and DeleteAll change the table and the cache together, all under one
 * ReaderWriterLockSlim. The async wrappers run these through a task helper and report the outcome
 * via the Loaded, Saved, Deleted and AllDeleted events. Setup runs from the constructor and after
 * the data directory is wiped, so the folder and table exist before any query.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Obrinix.Common;
using Obrinix.Common.Setting;
using Obrinix.Common.Utility;
using Obrinix.Data.Agent;

namespace Obrinix.Data.Environment
{   
    /// <summary>
    /// Provides an access to application setting. 
    /// </summary>
    public class ApplicationSetting : ApplicationIoUtility, IApplicationSetting
    {
        private static Common.Utility.ILogger logger = Common.Utility.LoggerManager.Create(Common.Utility.LoggerConfig.DX_CONFIG_FILE);

        private const string TableName = "Setting";
        private const string PrimaryKey = "Key";
        private const string ValueKey = "Value";
        /// <summary>
        /// Guards cacheItems and every database access here; a ReaderWriterLockSlim created this
        /// way is non-recursive, so no code holding it may call another method that takes it.
        /// </summary>
        private readonly ReaderWriterLockSlim rwlock = new ReaderWriterLockSlim();
        /// <summary>
        /// Values can be null: a type with no row, or one whose row failed to load, is cached as
        /// null.
        /// </summary>
        private Dictionary<Type, Object> cacheItems = new Dictionary<Type, object>();

        /// <summary>
        /// Computed once at type initialization; the database file sits directly inside the data
        /// directory.
        /// </summary>
        private static string dbpath = "Data Source=" + ApplicationInformation.DataDirectoryPath + @"\ObrinixSetting.db";

        public event System.EventHandler<AsyncEventWithDataArgs<Dictionary<Type, object>>> Loaded;
        public event System.EventHandler<AsyncEventWithNoDataArgs> Saved;
        public event System.EventHandler<AsyncEventWithDataArgs<List<Type>>> Deleted;
        public event System.EventHandler<AsyncEventWithNoDataArgs> AllDeleted;

        /// <summary>
        /// Root folder that BackupLocalFiles moves the local device folder into and back out of.
        /// </summary>
        private const string backupPath = @"C:\OBRINIXApp\";

        /// <summary>
        /// The Constructor
        /// </summary>
        public ApplicationSetting()
            : base()
        {
            // Ensures the directory and table exist before any Load, Save or Delete opens the
            // database.
            this.Setup();
        }
        public void LoadAsync(List<Type> keys)
        {         
            logger.Debug(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[IN]");

            // The helper gets two lambdas: the first does the synchronous Load, and the second
            // receives the finished task t for notification.
            Task.Factory.ExecutenFirstActionOnWorkerThreadSecondActionOnUIContext(() =>
            {
                // The culture is set on the worker thread before any serialization runs there.
                OBRINIXUtil.SetCurrentThreadCultureInfo();
                return this.Load(keys);
            },
            t =>
            {
                // The Loaded event carries data, so the task is passed with the event straight to
                // NotifyResult rather than through a callback.
                this.NotifyResult(t, this.Loaded);
            });

            logger.Debug(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[OUT]");
        }
        public void SaveAsync(List<Object> objects)
        {
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[IN]");

            Task.Factory.ExecutenFirstActionOnWorkerThreadSecondActionOnUIContext(() =>
            {
                OBRINIXUtil.SetCurrentThreadCultureInfo();
                this.Save(objects);
            },
            t =>
            {
                // Save returns nothing, so the outcome goes through OnSavedRaised, which raises
                // the Saved event.
                EventRaiserBase.NotifyResult(t, this.OnSavedRaised);
            });

            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[OUT]");
        }
        public void DeleteAsync(List<Type> keys)
        {
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[IN]");

            Task.Factory.ExecutenFirstActionOnWorkerThreadSecondActionOnUIContext(() =>
            {
                OBRINIXUtil.SetCurrentThreadCultureInfo();
                return this.Delete(keys);
            },
            t =>
            {
                // Deleted receives the list that Delete returns, which holds every requested key.
                this.NotifyResult(t, this.Deleted);

            });

            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[OUT]");
        }
        public void DeleteAllAsync()
        {
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[IN]");

            Task.Factory.ExecutenFirstActionOnWorkerThreadSecondActionOnUIContext(() =>
            {
                OBRINIXUtil.SetCurrentThreadCultureInfo();
                // Runs DeleteAll, which empties the table but leaves the data directory and
                // database file in place.
                this.DeleteAll();
            },
            t =>
            {
                EventRaiserBase.NotifyResult(t, this.OnAllDeletedRaised); 
            });

            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[OUT]");
        }

        public void DeleteAllSetting()
        {
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[IN]");

            // Clear Directory - Delete, Recreate
            ApplicationIoUtility.DeleteDirectory(ApplicationInformation.DataDirectoryPath);
            // The wiped directory has no database file, so Setup creates a new table and also
            // clears cacheItems, stopping Load from serving values from the deleted database.
            Setup();

            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[OUT]");
        }

        public void BackupLocalFiles(bool isBackup)
        {
            string src = System.IO.Path.Combine(ApplicationInformation.DataDirectoryPath, @"Devices\Local");
            string local = System.IO.Path.Combine(backupPath, @"Local");

            if(isBackup == true)
            {
                // Directory.Move throws if the destination already exists, so a second backup
                // without a restore fails.
                Directory.Move(src, local);
            }
            else
            {
                // Directory.Move needs the destination's parent folder, so Devices is created
                // first when the data directory was wiped.
                if (System.IO.Directory.Exists(System.IO.Path.Combine(ApplicationInformation.DataDirectoryPath, @"Devices")) == false)
                {
                    System.IO.Directory.CreateDirectory(System.IO.Path.Combine(ApplicationInformation.DataDirectoryPath, @"Devices"));
                }
                Directory.Move(local, src);
            }
        }

        public void DeleteDeviceSetting(string deviceId)
        {
            MethodInOut info = new MethodInOut("[ApplicationSetting] DeleteDeviceSetting({0})", deviceId);
            try
            {
                // Without this guard an empty id would give the path "<data>\Devices\" and delete
                // every device's folder.
                if (string.IsNullOrEmpty(deviceId))
                {
                    info.Info("skip! (deviceId is null or empty)");
                }
                else
                {
                    // For example, deviceId "D1" gives "<data>\Devices\D1", which is removed with
                    // everything in it.
                    string path = string.Format("{0}\\Devices\\{1}", ApplicationInformation.DataDirectoryPath, deviceId);
                    DeleteDirectory(path);
                }

                info.Result("");
            }
            finally
            {
                if (info != null)
                    info.Dispose();
            }
        }

        public void DeleteAllSettingAndData(Proxy proxy = null)
        {
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[IN]");

            // Runs before the local directory is deleted, so a failure there leaves local settings
            // untouched.
            PxSetting.ResetAllData(proxy);

            // Clear Directory - Delete, Recreate
            DeleteAllSetting();

            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[OUT]");
        }

        public Dictionary<Type, object> Load(List<Type> keys)
        {
            using (var info = new PfCheckInOut("[ApplicationSetting] Load()"))
            {
                logger.Debug(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[IN]");

                var settingDictionary = new Dictionary<Type, object>();

                // try read cache 1/3
                rwlock.EnterReadLock();
                try
                {
                    // All-or-nothing: with keys [A, B] and only A cached, the partial result is
                    // cleared and both types are read from the database. An empty key list also
                    // leaves the dictionary empty and falls through to the database step.
                    foreach (var key in keys)
                    {
                        if (cacheItems.ContainsKey(key))
                        {
                            settingDictionary[key] = cacheItems[key];
                        }
                        else
                        {
                            settingDictionary.Clear();
                            break;
                        }
                    }
                }
                finally
                {
                    // The read lock must be released before the write lock is taken, because this
                    // lock cannot be upgraded.
                    rwlock.ExitReadLock();
                }

                // try read DB 2/3
                if (settingDictionary.Count == 0)
                {
                    // Another thread may have filled the cache since the read lock was released;
                    // the database is read again anyway.
                    rwlock.EnterWriteLock();
                    try
                    {
                        using (var conn = new SQLiteConnection(dbpath))
                        using (var cmd = conn.CreateCommand())
                        {
                            conn.Open();
                            keys.ForEach(t =>
                            {
                                try
                                {
                                    LogUtil.WriteInfo(string.Format("[223391][ApplicationSetting] Load() - keys.ForEach({0})", t.ToString()));
                                    // The one command object is reused for every key, so the old
                                    // parameter is removed before the new one is added.
                                    cmd.Parameters.Clear();
                                    // The table name comes from a constant; the type name goes in
                                    // as a parameter, and IN with a single value acts as equality.
                                    cmd.CommandText = "SELECT * FROM " + TableName + " WHERE " + PrimaryKey + " IN (@key)";
                                    cmd.Parameters.AddWithValue("@key", t.ToString());
                                    using (var dataReader = cmd.ExecuteReader())
                                    {
                                        // Key is the primary key, so at most one row can match.
                                        if (dataReader.Read())
                                        {
                                            var type = t as Type;
                                            var json = dataReader[ValueKey] as string;
                                            var sr = new DataContractJsonSerializer(type);
                                            // The stored string is turned into UTF-16 bytes before
                                            // the serializer reads it.
                                            using (var ms = new MemoryStream(Encoding.Unicode.GetBytes(json)))
                                            {
                                                var o = sr.ReadObject(ms);
                                                settingDictionary.Add(t, o);
                                            }
                                        }
                                        else
                                        {
                                            // Missing rows give null entries, which the finally
                                            // block caches, so later loads of that type return
                                            // null from the cache until it is saved.
                                            settingDictionary.Add(t, null);
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // A failure on one key records null for it and lets the
                                    // remaining keys load.
                                    LogUtil.WriteInfo(String.Format("[crush][w/a][ApplicationSetting] Load() Exception! {0}", ex));
                                    settingDictionary.Add(t, null);
                                }
                            });
                        }
                    }
                    finally
                    {
                        // write cache 3/3
                        foreach (var o in settingDictionary)
                        {
                            // Runs in finally, so keys read before an exception are still cached
                            // before the write lock is released.
                            cacheItems[o.Key] = o.Value;
                        }
                        rwlock.ExitWriteLock();
                    }

                }
                logger.Debug(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[OUT]");

                info.Result("");
                return settingDictionary;
            }
        }

        public void Save(List<Object> objects)
        {
            using (var info = new PfCheckInOut("[ApplicationSetting] Save()"))
            {
                logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[IN]");

                rwlock.EnterWriteLock();
                try
                {
                    using (var conn = new SQLiteConnection(dbpath))
                    using (var cmd = conn.CreateCommand())
                    {
                        conn.Open();

                        {
                            // Each object is stored under its runtime type, so two objects of the
                            // same type in one list leave only the last one stored.
                            foreach (var o in objects)
                            {
                                var type = o.GetType();

                                LogUtil.WriteInfo(String.Format("[223391][ApplicationSetting] Save() - keys.ForEach({0})", type.ToString()));

                                // Clear
                                cmd.Parameters.Clear();
                                // Delete-then-insert acts as an upsert, since a plain INSERT would
                                // break the primary key for an existing type.
                                cmd.CommandText = "DELETE FROM " + TableName + " WHERE " +
                                                   PrimaryKey + " = @key;";
                                cmd.Parameters.AddWithValue("@key", type.ToString());
                                cmd.ExecuteNonQuery();

                                // Insert
                                cmd.Parameters.Clear();
                                cmd.CommandText = "INSERT INTO " + TableName + " values(@key, @value)";
                                cmd.Parameters.AddWithValue("@key", type.ToString());
                                // On a serialization failure ConvertToJson returns an empty
                                // string, and that value is what gets inserted.
                                cmd.Parameters.AddWithValue("@value", ConvertToJson(type, o));
                                cmd.ExecuteNonQuery();

                                // The cache keeps the caller's own instance, not a copy, so Load
                                // later returns that same object.
                                cacheItems[type] = o; // cache
                            }
                        }
                    }
                }
                finally
                {
                    rwlock.ExitWriteLock();
                }

                logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[OUT]");

                info.Result("");
            }
        }

        public List<Type> Delete(List<Type> keys)
        {
            using (var info = new PfCheckInOut("[ApplicationSetting] Delete()"))
            {
                logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[IN]");

                var deletedTypes = new List<Type>();
                rwlock.EnterWriteLock();
                try
                {
                    using (var conn = new SQLiteConnection(dbpath))
                    using (var cmd = conn.CreateCommand())
                    {
                        conn.Open();
                        keys.ForEach(t =>
                        {
                            cmd.Parameters.Clear();
                            cmd.CommandText = "DELETE FROM " + TableName + " WHERE " +
                                              PrimaryKey + " = @key;";
                            cmd.Parameters.AddWithValue("@key", t.ToString());
                            cmd.ExecuteNonQuery();
                            // Every key is reported as deleted, whether or not a row existed for
                            // it.
                            deletedTypes.Add(t);

                            logger.Info("DeleteAsync " + t.ToString());
                            // Removing the entry, rather than setting it to null, makes the next
                            // Load of this type read the database.
                            cacheItems.Remove(t);
                        });
                    }
                }
                finally
                {
                    rwlock.ExitWriteLock();
                }

                logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[OUT]");

                info.Result("");
                return deletedTypes;
            }
        }

        public void DeleteAll()
        {
            using (var info = new PfCheckInOut("[ApplicationSetting] DeleteAll()"))
            {
                logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[IN]");

                rwlock.EnterWriteLock();
                try
                {
                    using (var conn = new SQLiteConnection(dbpath))
                    using (var cmd = conn.CreateCommand())
                    {
                        conn.Open();

                        cmd.CommandText = "DELETE FROM " + TableName + ";";
                        cmd.ExecuteNonQuery();

                        logger.Info("DeleteAll Setting");
                    }
                    // The cache is cleared only after the table is emptied; if the DELETE throws,
                    // the cached values stay.
                    cacheItems.Clear();
                }
                finally
                {
                    rwlock.ExitWriteLock();
                }

                logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[OUT]");

                info.Result("");
            }
        }

        private static string ConvertToJson(Type type, Object o)
        {
            logger.Debug(MethodBase.GetCurrentMethod().Name + ":[IN]");
            // The serializer is built for the given type, which Save takes from the object's
            // runtime type.
            var dataContractJsonSerializer = new DataContractJsonSerializer(type);
            string result = string.Empty;
            try
            {
                using (var ms = new MemoryStream())
                {
                    dataContractJsonSerializer.WriteObject(ms, o);
                    // The JSON is read back from the stream's bytes as UTF-8 into the string that
                    // is stored.
                    result = Encoding.UTF8.GetString(ms.ToArray());
                }
            }
            catch (SerializationException e)
            {
                // The error is logged and swallowed, so the caller receives string.Empty instead
                // of an exception.
                LoggerManager.Create(LoggerConfig.DX_CONFIG_FILE).Err("Serialization error, " + e.Message);
            }
            logger.Debug(MethodBase.GetCurrentMethod().Name + ":[OUT]");
            return result;
        }

        /// <summary>
        /// ObrinixSetting폴더가 존재하는지 유무 확인
        /// </summary>
        private bool IsExistDataDir()
        {
            if (Directory.Exists(ApplicationInformation.DataDirectoryPath) == false)
                return false;
            return true;
        }


        /// <summary>
        /// Setting Path 설정 초기화
        /// </summary>
        private void Setup()
        {
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[IN]");

            // If the data directory is missing, the data folder is created before the
            // database connection opens the file inside it.
            if (!IsExistDataDir())
            {

                string dataPath = ApplicationInformation.DataDirectoryPath;

                // CreateDirectory is inherited from ApplicationIoUtility.
                CreateDirectory(dataPath);
            }
            try
            {
                rwlock.EnterWriteLock();
                try
                {
                    using (var conn = new SQLiteConnection(dbpath))
                    using (var cmd = conn.CreateCommand())
                    {
                        conn.Open();

                        var isNewDB = true;
                        // sqlite_master lists the database's tables, so a row here means the
                        // Setting table already exists.
                        cmd.CommandText = "SELECT * FROM sqlite_master WHERE type='table' AND name='" + TableName + "';";
                        using (var dataReader = cmd.ExecuteReader())
                        {
                            // Despite its name, isNewDB ends up false when no table row is found,
                            // and that case creates the table below.
                            if (!dataReader.Read())
                                isNewDB = false;
                        }

                        if (!isNewDB)
                        {
                            // Key holds the type's full name and Value the JSON text written by
                            // Save.
                            cmd.CommandText = "CREATE TABLE " + TableName + " (Key nvarchar(256) PRIMARY KEY, Value NTEXT)";
                            cmd.ExecuteNonQuery();
                            logger.Info("DB:" + dbpath + ", Table:" + TableName + " created.");
                            // A freshly created table holds no rows, so any cached values are
                            // dropped to match it.
                            cacheItems.Clear();
                        }
                    }
                }
                finally
                {
                    rwlock.ExitWriteLock();
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged and swallowed, so the constructor and DeleteAllSetting
                // finish even if the database cannot be opened.
                logger.Err(e.Message);
            }

            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[OUT]");
        }

        private void OnSavedRaised(AsyncEventWithNoDataArgs e)
        {
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[IN]");
            // Passed as a callback to EventRaiserBase.NotifyResult by SaveAsync; it forwards the
            // arguments to the Saved event.
            this.FireEvent(Saved, e);
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[OUT]");
        }

        private void OnAllDeletedRaised(AsyncEventWithNoDataArgs e)
        {
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[IN]");
            // DeleteAllAsync's callback; it raises AllDeleted with the arguments built from the
            // finished task.
            this.FireEvent(AllDeleted, e);
            logger.Info(this.GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[OUT]");
        }
    }
}
