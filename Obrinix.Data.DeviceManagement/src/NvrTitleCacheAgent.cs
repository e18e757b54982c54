/*
 * Forwards load, save and path requests for one device and cache type to an inner cache agent, and
 * re-raises its results as this object's own Loaded and Saved events. Before Loaded is raised,
 * each loaded title goes through ApplySakurako for the device; per-item failures are logged, and
 * one of them can become the event's error. After the cached list is delivered, a separate CDS
 * title agent may be asked to fetch data for historical devices.
 */
using System;
using System.Collections.Generic;
using Obrinix.Common;
using Obrinix.Common.Utility;
using TiDef = Obrinix.Common.PlayableInformation;

namespace Obrinix.Data.DeviceManagement
{
    internal sealed partial class NvrTitleCacheAgent<T> : EventRaiserBase, ICacheAgent<T> where T : TiDef, new()
    {
        /// <summary>
        /// Static fields of a generic class exist once per closed type, so each T gets its own
        /// logger.
        /// </summary>
        private static ILogger logger = LoggerManager.Create(LoggerConfig.DeviceManagement);

        private IDevice device;
        /// <summary>
        /// May be null; in that case no CDS fetch follows a load.
        /// </summary>
        private ICdsTitleAgent<T> cdsCacheAgent;
        private CacheType cacheType;

        /// <summary>
        /// Every load, save and path member here delegates to this agent.
        /// </summary>
        private CacheAgent<T> cacheAgent;

        public NvrTitleCacheAgent(IDevice device, ICdsTitleAgent<T> cdsAgent, CacheType cacheType, IReaderWriter readerWriter = null)
        {
            using (var mio = new MethodInOut("[{0}][NvrTitleCacheAgent<{1}>] _ctr", device.Properties.Name, cacheType))
            {
                this.device = device;
                this.cdsCacheAgent = cdsAgent;
                this.cacheType = cacheType;
                // The inner agent is created before Setup is called, so Setup runs with every
                // field already assigned.
                cacheAgent = new CacheAgent<T>(device, cacheType, readerWriter);
                Setup();
                mio.Result();
            }
        }

        public event EventHandler<AsyncEventWithDataArgs<IList<T>>> Loaded;
        public event EventHandler<AsyncEventWithNoDataArgs> Saved;

        /// <summary>
        /// パスを提供します
        /// </summary>
        public string DirectoryPath
        {
            get
            {
                return cacheAgent.DirectoryPath;
            }
        }

        /// <summary>
        /// パスを提供します
        /// </summary>
        public string FilePath
        {
            get
            {
                return cacheAgent.FilePath;
            }
        }

        /// <summary>
        /// ロードの要求をします
        /// </summary>
        public void LoadAsync()
        {
            using (var mio = new MethodInOut("[{0}][NvrTitleCacheAgent<{1}>] LoadAsync()", device.Properties.Name, cacheType))
            {
                // Nothing is returned here; the loaded list is reported later through the Loaded
                // event.
                cacheAgent.LoadAsync();
                mio.Result();
            }
        }

        /// <summary>
        /// セーブの要求をします
        /// </summary>
        /// <param name="data">保存するデータ</param>
        public void SaveAsync(IList<T> data)
        {
            using (var mio = new MethodInOut("[{0}][NvrTitleCacheAgent<{1}>] SaveAsync()", device.Properties.Name, cacheType))
            {
                cacheAgent.SaveAsync(data);
                mio.Result();
            }
        }

        /// <summary>
        /// セーブの要求をします(同期処理)
        /// </summary>
        /// <param name="data">保存するデータ</param>
        public void Save(IList<T> data)
        {
            using (var mio = new MethodInOut("[{0}][NvrTitleCacheAgent<{1}>] Save()", device.Properties.Name, cacheType))
            {
                cacheAgent.Save(data);
                mio.Result();
            }
        }

        /// <summary>
        /// Handles a finished load from the inner agent. It processes a copy of the list, raises
        /// Loaded with it, and only then may start a CDS fetch.
        /// </summary>
        void cacheAgent_Loaded(object sender, AsyncEventWithDataArgs<IList<T>> e)
        {
            using (var mio2 = new MethodInOut("[{0}][NvrTitleCacheAgent<{1}>] cacheAgent.Loaded (e.Data.Count={2})", 
                device.Properties.Name, cacheType, e.Data.Count))
            {
                // Building a new list gives subscribers a list separate from the inner agent's,
                // though the items are the same objects.
                var data = new List<T>(e.Data);

                // Holds the most recent recorded failure. A later failing item overwrites an
                // earlier one, so at most one error is reported.
                Exception excep = null;
                // Without a device Id, items are passed on unprocessed and no error can be
                // recorded.
                if (device?.Properties != null && !string.IsNullOrEmpty(device.Properties.Id))
                {
                    data.ExecuteForEach( // 自身が登録されている場合は年齢制限を適用する
                        playable =>
                        {
                            try
                            {
                                playable.ApplySakurako(device);
                            }
                            catch (ArgumentNullException ex)
                            {
                                // Only a null-argument exception whose ParamName is exactly
                                // "playable.Chapters" is downgraded to a warning and not recorded.
                                // Any other ParamName is treated as an error.
                                if (ex.ParamName == "playable.Chapters") // 仕様
                                {
                                    if (logger.IsWarnEnabled) logger.Warn(ex);
                                }
                                else
                                {
                                    if (logger.IsErrorEnabled) logger.Error(ex);
                                    excep = ex;
                                }
                            }
                            catch (Exception ex)
                            {
                                // Catching everything inside the lambda keeps one bad item from
                                // throwing out of the loop.
                                if (logger.IsErrorEnabled) logger.Error(ex);
                                excep = ex;
                            }
                        });
                }

                using (var mio = new MethodInOut("[{0}][NvrTitleCacheAgent<{1}>] CACHE LOADED", device.Properties.Name, cacheType))
                {
                    // ロードしたID情報を返す
                    if (excep == null)
                    {
                        // No item failed, so the inner agent's own error, possibly null, passes
                        // through.
                        FireEvent(Loaded, 
                            new AsyncEventWithDataArgs<IList<T>>(data, e.Error, e.Cancelled, null, null));
                    }
                    else
                    {
                        // The item failure replaces e.Error, while the full list is still
                        // delivered. Example: 10 cached titles with one throwing gives Loaded with
                        // all 10 titles and that exception.
                        FireEvent(Loaded, 
                            new AsyncEventWithDataArgs<IList<T>>(data, excep, e.Cancelled, null, null));
                    }
                    mio.Result();
                }

                // Requires a CDS agent, a T other than Record, and a Historical device; otherwise
                // handling ends with the cached data.
                if (cdsCacheAgent != null && typeof(T) != typeof(Obrinix.Common.Record) && device.Properties.DeviceType == DeviceType.Historical)
                {
                    // CDSを呼び出す（失敗したら一回リトライ）
                    try
                    {
                        cdsCacheAgent.GetAsync();
                    }
                    catch (Exception)
                    {
                        // Runs only if the first call throws. A second exception leaves this
                        // handler after Loaded has already been raised.
                        cdsCacheAgent.GetAsync();
                    }
                }

                mio2.Result();
            }
        }
        private void cacheAgent_Saved(object sender, AsyncEventWithNoDataArgs e)
        {
            using (var mio = new MethodInOut("[{0}][NvrTitleCacheAgent<{1}>] cacheAgent.Saved", device.Properties.Name, cacheType))
            {
                FireEvent(Saved, e);
                mio.Result();
            }
        }


        /// <summary>
        /// Only traced; CDS updates are neither merged nor re-raised here, and the same holds for
        /// Completed below.
        /// </summary>
        void cdsCacheAgent_Updated(object sender, AsyncEventWithDataArgs<IList<T>> e)
        {
            using (var mio = new MethodInOut("[{0}][NvrTitleCacheAgent<{1}>] cdsCacheAgent.Updated", device.Properties.Name, cacheType))
            {
                mio.Result();
            }
        }

        void cdsCacheAgent_Completed(object sender, AsyncEventWithNoDataArgs e)
        {
            using (var mio = new MethodInOut("[{0}][NvrTitleCacheAgent<{1}>] cdsCacheAgent.Completed", device.Properties.Name, cacheType))
            {
                mio.Result();
            }
        }
    }
}
