/*
 * Reads and writes the cache file for one device and one CacheType, choosing the file name and
 * storage format from the static cacheInfo table. Construction strips "uuid:" from the device id
 * and creates the folder chain if the device folder is missing. LoadAsync reads on a background
 * task and raises Loaded on the UI context. A missing file gives an empty list; an unreadable one
 * gives an empty list plus an error, and the file is deleted. SaveAsync and Save serialize JSON
 * types or take the first MemoryStream of image types, then write under a static lock. All file
 * access goes through an IReaderWriter that the constructor can replace.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Threading;
using Obrinix.Common;
using Obrinix.Common.Utility;

namespace Obrinix.Data.DeviceManagement
{
    /// <summary>
    /// Per-device, per-type cache stored as one file under the data folder's Devices\&lt;device
    /// id&gt;. JSON types hold a serialized list of T; image types hold a single raw stream.
    /// </summary>
    internal class CacheAgent<T> : ApplicationIoUtility, ICacheAgent<T> where T : new()
    {
        /// <summary>
        /// Immutable pair of file name and storage format for one entry of cacheInfo.
        /// </summary>
        internal class CacheInformation
        {
            public CacheInformation(string path, DataType format)
            {
                this.Path = path;
                this.Format = format;
            }

            public string Path { get; private set; }
            public DataType Format { get; private set; }
        }

        /// <summary>
        /// Default IReaderWriter, used when the constructor gets none; it reads and writes whole
        /// files as byte arrays.
        /// </summary>
        internal class ReaderWriter : IReaderWriter
        {
            public void Write(string path, MemoryStream mem)
            {
                // Overwrites the whole file in one call; a MemoryStream of null throws here.
                File.WriteAllBytes(path, mem.ToArray());
            }

            public MemoryStream Read(string path)
            {
                // Loads the whole file into memory; LoadAsync calls this only after checking that
                // the file exists.
                return new MemoryStream(File.ReadAllBytes(path));
            }
        }

        #region 定数
        /// <summary>
        /// キャッシュファイル用のディレクトリ名
        /// </summary>
        private const string CacheDirectory = "Devices";
        #endregion

        #region メンバ変数
        static ILogger logger = LoggerManager.Create(LoggerConfig.ForAppLogger);

        private string deviceId;
        private CacheType cacheType;
        /// <summary>
        /// Every CacheType used by an agent must have an entry here, or FilePath and the format
        /// checks throw KeyNotFoundException.
        /// </summary>
        static Dictionary<CacheType, CacheInformation> cacheInfo = new Dictionary<CacheType, CacheInformation>
        {
            { CacheType.Record,                    new CacheInformation("record.dat",           DataType.Json) },
            { CacheType.Schedule,                   new CacheInformation("schedule.dat",           DataType.Json) },
            { CacheType.FailRecord,              new CacheInformation("failrecord.dat",    DataType.Json) },
            { CacheType.EpgVersion,              new CacheInformation("epgversion.dat",    DataType.Json) },
            { CacheType.EpgDb,                     new CacheInformation("epg.dat",                       DataType.Json) },
            { CacheType.TdChannel,                  new CacheInformation("channeltd.dat",                DataType.Json) },
            { CacheType.BsChannel,                  new CacheInformation("channelbs.dat",                DataType.Json) },
            { CacheType.CsChannel,                  new CacheInformation("channelcs.dat",                DataType.Json) },
            { CacheType.TdChannelLogo,              new CacheInformation("channellogotd.dat",       DataType.ImageStream) },
            { CacheType.BsChannelLogo,              new CacheInformation("channellogobs.dat",       DataType.ImageStream) },
            { CacheType.CsChannelLogo,              new CacheInformation("channellogocs.dat",       DataType.ImageStream) },
            { CacheType.PrivateVideoInfo,           new CacheInformation("privatevideoinfo.dat",    DataType.Json) },
            { CacheType.Cs12xChannel,               new CacheInformation("channelcs12x.dat",        DataType.Json) },
            { CacheType.TalleLixChannel,            new CacheInformation("channeltallelix.dat",     DataType.Json) },
            { CacheType.TalleLixChannelLogo,        new CacheInformation("channellogotallelix.dat", DataType.ImageStream) },
        };

        /// <summary>
        /// Computed once per closed generic type from the data directory, giving the "Devices"
        /// folder under it; each instance appends its device id.
        /// </summary>
        private static string directoryBase = ApplicationInformation.DataDirectoryPath + @"\" + CacheDirectory;

        /// <summary>
        /// A static of a generic class exists once per closed type. Agents sharing the same T
        /// therefore serialize their reads, writes and deletes, while agents with different T do
        /// not lock against each other.
        /// </summary>
        private static object lockObject = new object();

        private IReaderWriter readerWriter;

        #endregion

        #region イベント定義
        /// <summary>
        /// Load完了イベントハンドラ
        /// </summary>
        public virtual event EventHandler<AsyncEventWithDataArgs<IList<T>>> Loaded = null;

        /// <summary>
        /// Save完了イベントハンドラ
        /// </summary>
        public virtual event EventHandler<AsyncEventWithNoDataArgs> Saved = null;
        #endregion

        #region プロパティ
        /// <summary>
        /// device.Properties.Id must be non-null; directories are created during construction, so
        /// building an agent touches the disk.
        /// </summary>
        public CacheAgent(IDevice device, CacheType cacheType, IReaderWriter readerWriter = null)
        {
            Initialize(device.Properties.Id, cacheType);

            this.readerWriter = readerWriter ?? new ReaderWriter();
        }
        /// <summary>
        /// キャッシュファイルのディレクトリパスを取得します
        /// </summary>
        public string DirectoryPath { get { return directoryBase + @"\" + this.deviceId; } }

        /// <summary>
        /// キャッシュファイルのフルパスを取得します
        /// </summary>
        public string FilePath { get { return this.DirectoryPath + @"\" + CacheInfo[this.cacheType].Path; } }
        protected static ILogger Logger { get { return logger; } }
        protected static Dictionary<CacheType, CacheInformation> CacheInfo { get { return cacheInfo; } }
        #endregion

        #region パブリック　メソッド

        /// <summary>
        /// 保存データの読込を開始します
        /// </summary>
        public virtual void LoadAsync()
        {
            logger.Info(GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ":[IN]");
            // Reading runs off the calling thread; Loaded is raised back on the UI context at
            // Background priority.
            Task.Factory.ExecuteStartNew(() =>
            {
                logger.Info(GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ":[IN] task begin, FilePath = " + this.FilePath);
                OBRINIXUtil.SetCurrentThreadCultureInfo();

                Exception error = null;
                object cache = null;

                // A missing file is not an error: Loaded gets an empty list and a null error.
                if (!this.IsExistCache())
                {
                    cache = new List<T>();
                }
                else
                {
                    lock (lockObject)
                    {
                        try
                        {
                            // Read exceptions are logged and swallowed; cache then stays null and
                            // falls into the invalid-cache branch below.
                            cache = Read(this.FilePath);
                        }
                        catch (Exception ex)
                        {
                            logger.Err(GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ": Read error FilePath = " + this.FilePath + ", Message = " + ex.Message);
                        }

                        // Null covers both a failed read and a null deserialized result. The
                        // subscriber gets an empty list plus an error, and the file is deleted so
                        // the next load starts as if no cache existed.
                        if (cache == null)
                        {
                            logger.Err(GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ": cache is empty or invalid, Path = " + this.FilePath);
                            cache = new List<T>();

                            error = new Exception("invalid cache");

                            try
                            {
                                logger.Info(string.Format("[148904] File.Delete({0})", this.FilePath));
                                // A failed delete is only logged, so Loaded still fires.
                                File.Delete(this.FilePath);
                            }
                            catch (Exception ex)
                            {
                                logger.Info(string.Format("[148904] File.Delete({0}) Exception! {1}", this.FilePath, ex));
                            }
                        }
                    }
                }

                Task.Factory.ExecuteOnUIContext(() =>
                {
                    logger.Debug(this.GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ":[IN] ui task begin, FilePath = " + this.FilePath);

                    // For image types Read yields a List<MemoryStream>, so this cast succeeds only
                    // when T is MemoryStream.
                    var cacheList = (IList<T>)cache;

                    logger.Warning(this.GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ":Count = "
                                 + cacheList.Count
                                 + " loaded, FilePath = " + this.FilePath);

                    this.FireEvent(this.Loaded,
                                   new AsyncEventWithDataArgs<IList<T>>(cacheList, error));

                    logger.Debug(this.GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ":[OUT] ui task end, FilePath = " + this.FilePath);
                }, DispatcherPriority.Background);

                logger.Info(GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ":[OUT] task end, FilePath = " + this.FilePath);
            });
            logger.Info(GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ":[OUT]");
        }

        /// <summary>
        /// 保存処理を開始します。
        /// </summary>
        /// <param name="data">保存対象データ</param>
        public void SaveAsync(IList<T> data)
        {
            logger.Info(GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ":[IN]");
            Task.Factory.ExecuteStartNew(() =>
            {
                Logger.Info("SaveAsync:" + FilePath);
                OBRINIXUtil.SetCurrentThreadCultureInfo();

                MemoryStream mem = null;

                // JSON types serialize the whole list as UTF-8; image types store only data[0] and
                // ignore any further items.
                if (CacheInfo[cacheType].Format == DataType.Json)
                {
                    mem = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(Serializer.ConvertToJson(data)));
                }
                else if (CacheInfo[cacheType].Format == DataType.ImageStream)
                {
                    // An empty list, or a first item that is not a MemoryStream, leaves mem null,
                    // and Write turns that into deleting the file.
                    if (data.Count > 0)
                    {
                        mem = data[0] as MemoryStream;
                    }
                }

                lock (lockObject)
                {
                    Write(this.FilePath, mem);
                }

                // Saved fires with null args on the UI context; an exception from serializing or
                // writing ends this task first, so no Saved event is raised then.
                Task.Factory.ExecuteOnUIContext(() =>
                {
                    this.FireEvent(this.Saved, null);
                }, DispatcherPriority.Background);
            });
            logger.Info(GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ":[OUT]");
        }

        /// <summary>
        /// Synchronous form of SaveAsync on the caller's thread, following the same format rules;
        /// exceptions from serializing or writing reach the caller, and no Saved event is raised.
        /// </summary>
        public void Save(IList<T> data)
        {
            using (var mio = new MethodInOut("[CacheAgent][{0}] Save()", this.FilePath))
            {
                MemoryStream mem = null;

                if (CacheInfo[cacheType].Format == DataType.Json)
                {
                    mem = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(Serializer.ConvertToJson(data)));
                }
                else if (CacheInfo[cacheType].Format == DataType.ImageStream)
                {
                    if (data.Count > 0)
                    {
                        mem = data[0] as MemoryStream;
                    }
                }

                lock (lockObject)
                {
                    Write(this.FilePath, mem);
                }
                mio.Result("");
            }
        }
        #endregion

        #region プライベート　メソッド

        /// <summary>
        /// 初期化処理
        /// </summary>
        /// <param name="dir">デバイスIdからuuid:を取り除いたもの</param>
        private void Initialize(string dir, CacheType cacheType)
        {
            this.cacheType = cacheType;

            // UDNのuuid:を削除してからファイル名に使用する
            this.deviceId = dir.Replace("uuid:", "");

            // Folders are created in order from the data directory down to the device folder, so
            // each parent exists before its child.
            if (!IsExistCacheDir())
            {
                string directoryBasePath = ApplicationInformation.DataDirectoryPath;

                CreateDirectory(directoryBasePath);
                CreateDirectory(directoryBase);
                CreateDirectory(this.DirectoryPath);
            }
        }

        private void Write(string filePath, MemoryStream mem)
        {
            // An empty image list gives no stream: the file is removed, so the next load reads an
            // empty cache, as it was saved.
            if (mem == null)
            {
                File.Delete(filePath);
                return;
            }
            this.readerWriter.Write(filePath, mem);
        }

        private object Read(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return null;
            }

            object cache = null;

            // The bytes are decoded to a string and re-encoded as UTF-8 before deserializing into
            // IList<T>, which LoadAsync casts back to IList<T>.
            if (CacheInfo[this.cacheType].Format == DataType.Json)
            {
                using (MemoryStream mem = this.readerWriter.Read(filePath))
                {
                    var reader = new DataContractJsonSerializer(typeof(IList<T>));
                    var jsonLog = Encoding.UTF8.GetString(mem.ToArray());

                    using (var memStream = new MemoryStream(Encoding.UTF8.GetBytes(jsonLog)))
                    {
                        cache = reader.ReadObject(memStream);
                    }
                }
            }
            else if (CacheInfo[this.cacheType].Format == DataType.ImageStream)
            {
                // The stream is left open because it becomes the single cached item handed to
                // Loaded subscribers.
                var mem = this.readerWriter.Read(filePath);
                var list = new List<MemoryStream>();
                list.Add(mem);
                cache = list;
            }

            return cache;
        }

        private bool IsExistCacheDir()
        {
            if (!Directory.Exists(this.DirectoryPath))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// In LoadAsync this decides between returning an empty list with no error and actually
        /// reading the file.
        /// </summary>
        private bool IsExistCache()
        {
            if (!File.Exists(this.FilePath))
            {
                return false;
            }
            return true;
        }
        #endregion
    }
}
