/*
 * Presents the PC's own recording store as a device: fixed capability flags and identity values, a
 * title list built from the local contents control singleton, and title edits, deletion,
 * viewing-period renewal and thumbnail creation passed on to that same singleton. Each
 * asynchronous operation calls a Begin method whose callback runs the matching End method, turns
 * the outcome into an event args object and hands it to the caller's completion action, while a
 * handler on the returned monitor forwards progress. Delete hands back a CancellationTokenSource,
 * while viewing-period renewal and thumbnail creation hand back the library monitor; the matching
 * Cancel methods take these handles as plain object. Move, channel listing and thumbnail-map
 * members throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using Obrinix.Common;
using Obrinix.Common.Move;
using Obrinix.Common.Player;
using Obrinix.Common.Setting.WebApi;
using Obrinix.Common.Utility;

namespace Obrinix.Data.Agent
{
    /// <summary>
    /// (internal専用)
    /// Local対応のPxDeviceを実装しているクラス
    /// </summary>
    internal sealed class PxLocalDevice : EventRaiserBase, IPxDevice, IPcMoveAgent
    {
        /// <summary>
        /// One logger shared by every instance, created from the Util logger configuration and used
        /// by the static GetSize as well as the instance methods.
        /// </summary>
        private static ILogger logger = LoggerManager.Create(LoggerConfig.Util);
        public event EventHandler<AsyncEventWithDataArgs<int>> Updated;
        public event EventHandler<AsyncEventWithDataArgs<Record>> Completed;
        #region 機能サポート有無
        /// <summary>
        /// The capability flags are plain auto-properties with public setters; the constructor
        /// gives their starting values, and any caller may overwrite them afterwards.
        /// </summary>
        public bool IsLiveSupport
        {
            get;
            set;
        }

        public bool IsUpdateTitleSupport
        {
            get;
            set;
        }

        public bool IsScheduleSupport
        {
            get;
            set;
        }

        public bool IsMediaInfoSupport
        {
            get;
            set;
        }

        public bool IsThumbnailSupport
        {
            get;
            set;
        }

        public bool IsChapterSupport
        {
            get;
            set;
        }

        public bool IsMoveSupport
        {
            get;
            set;
        }

        public bool IsEpgSupport
        {
            get;
            set;
        }

        /// <summary>
        /// 世代管理バージョン対応
        /// </summary>
        public int BdrGenerations
        {
            get;
            set;
        }
        #endregion


        #region DeviceInformation

        /// <summary>
        /// Fixed display name; unlike a network recorder, nothing here is read from a device
        /// description.
        /// </summary>
        public string FriendlyName
        {
            get
            {
                return "PC";
            }
        }

        /// <summary>
        /// The local store is never reported as a renderer, a server or a home-network compliant
        /// device; manufacturer, model name and model description are empty strings.
        /// </summary>
        public bool IsDMR
        {
            get
            {
                return false;
            }
        }

        public bool IsDMS
        {
            get
            {
                return false;
            }
        }

        public bool IsSonyHomeNetworkCompliantDevice
        {
            get
            {
                return false;
            }
        }

        public string Manufacturer
        {
            get
            {
                return string.Empty;
            }
        }

        public string ModelName
        {
            get
            {
                return string.Empty;
            }
        }

        public string ModelDescription
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// ローカルはDeviceType = 0
        /// </summary>
        public Obrinix.Common.DeviceType ObrinixDeviceType
        {
            get
            {
                return Obrinix.Common.DeviceType.Local;
            }
        }

        /// <summary>
        /// Udn, IPAddress and PxIPAddress all return the same local device id, so the PC is
        /// identified by that id wherever an address or UDN is expected.
        /// </summary>
        public string Udn { get { return Common.ApplicationInformation.LocalDeviceId; } }

        public string IPAddress
        {
            get
            {
                return Common.ApplicationInformation.LocalDeviceId;
            }
            // The setter discards the value, so a read after any assignment still returns the
            // local device id.
            set { ; }
        }

        public string MacAddress
        {
            get
            {
                return string.Empty;
            }
            set { ; }
        }

        /// <summary>
        /// Always reported as registered; assignments are ignored.
        /// </summary>
        public bool IsRegistered { get { return true; } set { ; } }
        #endregion

        public PxDeviceType DeviceType
        {
            get
            {
                return PxDeviceType.Local;
            }
        }

        /// <summary>
        /// Always false; this class never tracks a running move.
        /// </summary>
        public bool IsMoving
        {
            get { return false; }
        }

        /// <summary>
        /// Reads the storage folder from the library on every access and turns its
        /// DMxInternalException into DirectoryNotFoundException, so callers catch a standard IO
        /// exception; the library exception is not kept as the inner exception.
        /// </summary>
        public string LocalStorageDir
        {
            get 
            {
                try
                {   
                    return Pixela.DMx.LocalContentsControl.Instance.LocalStorageDir;
                }
                catch (Pixela.DMx.DMxInternalException)
                {
                    throw new DirectoryNotFoundException();
                } 
            }
        }

        /// <summary>
        /// Asks the library for the total size of all local contents on each read, with the same
        /// DMxInternalException to DirectoryNotFoundException mapping as LocalStorageDir.
        /// </summary>
        public ulong OccupiedSize 
        {
            get
            {
                try
                {   
                    return (ulong)Pixela.DMx.LocalContentsControl.Instance.GetLocalContentsTotalSize();
                }
                catch (Pixela.DMx.DMxInternalException)
                {
                    throw new DirectoryNotFoundException();
                } 
            }
        }

        public string IconUrl { get { return string.Empty; } }

        /// <summary>
        /// Private-video count is fixed at 0 and the setter discards assignments.
        /// </summary>
        public int PrivateVideoInfo
        {
            get
            {
                return 0; // not supported on local
            }
            set
            {
                ;
            }
        }

        /// <summary>
        /// Fixed at 100; assignments are discarded.
        /// </summary>
        public int ThresholdPrivateVideoNum
        {
            get
            {
                return 100;
            }
            set
            {
                ;
            }
        }

        /// <summary>
        /// IPアドレスは本体の値をとる
        /// </summary>
        public string PxIPAddress
        {
            get
            {
                return ApplicationInformation.LocalDeviceId;
            }
        }

        public bool IsExistsChPathFile { get { return false; } }

        /// <summary>
        /// Quality comparison of play resources is not available for local titles.
        /// </summary>
        public int CompareQuailtyOfCanPlayRes(IPlayItem item1, IPlayItem item2)
        {
            throw new NotSupportedException();
        }

        public DeviceTypeFlags DeviceTypeFlags { get { return DeviceTypeFlags.None; } }

        public void UpdateProperties(DeviceInformation deviceInformation) { }

        /// <summary>
        /// Title update, thumbnails, chapters and move start enabled; live, schedule, media info
        /// and EPG start disabled.
        /// </summary>
        public PxLocalDevice()
        {
            this.IsLiveSupport = false;
            this.IsUpdateTitleSupport = true;
            this.IsScheduleSupport = false;
            this.IsMediaInfoSupport = false;
            this.IsThumbnailSupport = true;
            this.IsChapterSupport = true;
            this.IsMoveSupport = true;
            this.IsEpgSupport = false;
            this.BdrGenerations = -1; 
        }

        /// <summary>
        /// Lists the direct children of container "17" and builds one Record per content object;
        /// child containers are counted in the log and otherwise ignored. loadCache is only logged,
        /// so every call reads the library again. A GetChildren failure is logged and rethrown
        /// unchanged.
        /// </summary>
        public List<Record> GetTitleList(bool loadCache)
        {
            using (var mio = new MethodInOut(
                "[PxLocalDevice] GetTitleList({0})",
                loadCache
                ))
            {
                var lcc = Pixela.DMx.LocalContentsControl.Instance;

                ReadOnlyCollection<Pixela.DMx.Contents.CdsContainer> cdsContainers = null;
                ReadOnlyCollection<Pixela.DMx.Contents.CdsObject> cdsObjects = null;

                try
                {
                    // GetChildren fills both collections through out parameters; either may come
                    // back null, which the log line below shows as "null".
                    lcc.GetChildren("17", out cdsContainers, out cdsObjects);
                }
                catch (Exception ex)
                {
                    mio.Error(ex, "lcc.GetChildren");
                    throw;
                }
                mio.Info("containers.Count={0}, objects.Count={1}",
                    (cdsContainers != null) ? cdsContainers.Count.ToString() : "null",
                    (cdsObjects != null) ? cdsObjects.Count.ToString() : "null");

                // cdsObjectsからビルドする
                var titles = new List<Record>();

                // With no objects the method returns an empty list, never null.
                if (cdsObjects != null && 0 < cdsObjects.Count())
                {
                    foreach (var cdsObj in cdsObjects)
                    {
                        var title = new Record();

                        // PlayObject must be set before GetValidPeriod, because that method reads
                        // the CdsObject back through record.PlayObject.PlayItem; a
                        // DMxInternalException there yields DateTime.MinValue instead of failing
                        // the listing.
                        title.PlayObject = new PxTitle(cdsObj);
                        title.ValidPeriod = GetValidPeriod(title); //看過有効期限
                        // Every local title is given a copy count of 1.
                        title.copyCount = 1;
                        logger.Debug(string.Format("[PxLocalDevice] ValidPeriod {0}, {1}", title.title, title.ValidPeriod));

                        title.title = cdsObj.Dc_title;
                        if (cdsObj.Upnp_scheduledStartTime != null)
                        {
                            // The start time prefers the scheduled start, then Dc_date, then the
                            // current time, formatted as local time with a zzz offset such as
                            // +09:00. A title with neither date shows the moment of listing, so
                            // its value changes on each call.
                            title.startDateTime = cdsObj.Upnp_scheduledStartTime.Value.ToString("yyyy-MM-ddTHH:mm:sszzz");
                        }
                        else if (cdsObj.Dc_date != null)
                        {
                            title.startDateTime = cdsObj.Dc_date.Value.ToString("yyyy-MM-ddTHH:mm:sszzz");
                        }
                        else
                        {
                            title.startDateTime = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:sszzz");
                        }
                        title.id = cdsObj.At_objectId;
                        title.description = cdsObj.Dc_description;
                        title.descriptionLong = cdsObj.Arib_longDescription;
                        // Watch-later, protection and play count come from the library rather than
                        // the object's own fields; protection is stored as 1 or 0.
                        title.IsWatchLater = lcc.IsWatchLaterContent(cdsObj);
                        title.protectFlag = lcc.IsProtectedContetnt(cdsObj) ? 1 : 0;
                        title.playCount = lcc.GetWatchCount(cdsObj);
                        title.channelName = cdsObj.Upnp_channelName;
                        try
                        {
                            // int.Parse throws on a null or non-numeric channel number; the catch
                            // only logs it, and channelNumber keeps whatever value the new Record
                            // already had.
                            title.channelNumber = int.Parse(cdsObj.Upnp_channelNr);
                        }
                        catch (Exception)
                        {
                            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ": cdsObj.Upnp_channelNr = " + cdsObj.Upnp_channelNr);
                        }

                        // Resume position, quality and duration are read from the first resource.
                        // A recording with no resources gets position 0, BDROLD and a zero duration.
                        var firstRes = (cdsObj.Res != null && 0 < cdsObj.Res.Count) ? cdsObj.Res[0] : null;
                        // The resume marker is cut to whole milliseconds, so a marker of 90.5
                        // seconds gives 90500; no resource or no marker gives 0.
                        title.resumePosition = (firstRes != null && firstRes.ResumeMarker != null) ? (long)firstRes.ResumeMarker.Value.TotalMilliseconds : 0;
                        // Size comes straight from the library with no catch here, so a failure
                        // for one object ends the whole listing with that exception. The other two
                        // size parts are passed as 0.
                        title.containerSize = new Record.ContainerSize((ulong)lcc.GetLocalContentSize(cdsObj), 0, 0);

                        // quality
                        // PCMoveされたBDRタイトル
                        title.quality = (firstRes != null && firstRes.DlnaMediaFormat == Pixela.DMx.Contents.DlnaMediaFormat.Video_HDM_MPEG4_P10_TS)
                            ? ItemQuality.BDRIP : ItemQuality.BDROLD;

                        // 追加情報
                        title.DeviceId = Common.ApplicationInformation.LocalDeviceId;
                        // Marks the record as belonging to the local device, matching the DeviceId
                        // set just above.
                        title.deviceType = Obrinix.Common.DeviceType.Local;

                        // Duration stays zero unless the first resource carries one; it is stored
                        // below in whole seconds, so 1 h 2 min 3.9 s gives 3723.
                        TimeSpan duration = new TimeSpan(0, 0, 0);
                        if (firstRes != null && firstRes.Duration != null)
                        {
                            duration = firstRes.Duration.Value;
                        }

                        // Each audio component value is cast to int; a null list gives an empty
                        // array, so audioComponentTypes is never null.
                        if (cdsObj.Arib_audioComponentType != null)
                        {
                            var actList = new List<int>();
                            foreach (var item in cdsObj.Arib_audioComponentType)
                            {
                                actList.Add((int)item.Value);
                            }
                            title.audioComponentTypes = actList.ToArray();
                        }
                        else
                        {
                            title.audioComponentTypes = new int[0];
                        }

                        // Only the first video component is used. A null list gives 0, but a
                        // present, empty list leaves componentType as the new Record had it.
                        if (cdsObj.Arib_videoComponentType != null)
                        {
                            if (cdsObj.Arib_videoComponentType.Count > 0)
                            {
                                title.componentType = (int)cdsObj.Arib_videoComponentType[0];
                            }
                        }
                        else
                        {
                            title.componentType = 0;
                        }

                        title.duration = (int)duration.TotalSeconds;
                        // BS and CS map to their own types; every other object type, including an
                        // unset one, is treated as terrestrial.
                        title.broadcastingType = (cdsObj.Arib_objectType == Pixela.DMx.Contents.AribObjecttype.BS) ? (int)BroadcastingType.BS
                                     : (cdsObj.Arib_objectType == Pixela.DMx.Contents.AribObjecttype.CS) ? (int)BroadcastingType.CS
                                     : (int)BroadcastingType.Terrestrial;

                        // ジャンルを文字列の配列でセットする
                        if (cdsObj.Upnp_genre != null && 0 < cdsObj.Upnp_genre.Count)
                        {
                            // Genres are copied into a new array of the same length; with no
                            // genres the field is not assigned at all.
                            title.genreNameFoRepairLocalVideo = new string[cdsObj.Upnp_genre.Count];
                            cdsObj.Upnp_genre.CopyTo(title.genreNameFoRepairLocalVideo, 0);
                        }

                        titles.Add(title);

                    }
                }

                mio.Result(string.Format("titles.Count={0}", titles.Count));
                return titles;
            }
        }

        /// <summary>
        /// Throws NotImplementedException; only the synchronous GetTitleList(bool) returns titles
        /// from this class.
        /// </summary>
        public void GetTitleList(bool loadCache, Action<List<Record>> updatedAction)
        {
            throw new NotImplementedException("PxLocalDevice.GetTitleList * split *");
        }

        public void GetTitleListEx(bool loadCache, List<string> noCdsRecords, Action<List<Record>> updatedAction)
        {
            throw new NotImplementedException("PxLocalDevice.GetTitleList * split 3.2 *");
        }

        /// <summary>
        /// The local store has no channels, so the channel list is not supported.
        /// </summary>
        public List<Channel> GetChannelList(bool loadCache, BroadcastingType bct)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// MoveAsync and CancelMoveAsync both throw NotSupportedException.
        /// </summary>
        public void MoveAsync(bool forMediaWrite, Record record, ContentQuality quality = ContentQuality.Default, EncodeType encode = EncodeType.Connected,Obrinix.Common.Proxy proxy = null)
        {
            throw new NotSupportedException();
        }

        public void CancelMoveAsync()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Always 0, whatever record, quality, encoding or bit rate is given.
        /// </summary>
        public int EstimateTime(Record record, ContentQuality quality, EncodeType encodeType = EncodeType.Connected, int kbps = 0)
        {
            return 0;
        }

        /// <summary>
        /// Writes protection, watch-later, title and watch count to the library in that order, then
        /// copies the same values onto the record. The request's record must hold a PxTitle
        /// wrapping a CdsObject, or the casts throw InvalidCastException. Only protectFlag == 1
        /// protects; any other value unprotects.
        /// </summary>
        public void ModifySync(Obrinix.Common.TitleModifyRequest request)
        {
            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ":[IN]");
            Pixela.DMx.LocalContentsControl lcc = Pixela.DMx.LocalContentsControl.Instance;
            PxTitle pxTitle = (PxTitle)request.record.PlayObject;
            Pixela.DMx.Contents.CdsObject cdsObj = (Pixela.DMx.Contents.CdsObject)pxTitle.PlayItem;

            // 保護状態更新
            lcc.SetProtectInformation(cdsObj, (request.protectFlag == 1 ? true : false));
            // 後で見る状態更新
            lcc.SetWatchLaterInformation(cdsObj, request.isWatchLater);
            // タイトル更新
            lcc.SetNewTitleName(cdsObj, request.title);
            // 視聴回数更新
            lcc.SetWatchCount(cdsObj, (request.newFlag != 0) ? 0 : 1);
            // newFlag nonzero means "new": newFlag 1 gives a watch count and localPlayCount of 0,
            // newFlag 0 gives 1. These record fields change only after all four library calls
            // return, so a library exception leaves the record untouched while earlier library
            // writes remain.
            request.record.localPlayCount = (request.newFlag != 0) ? 0 : 1;
            request.record.localNewFlag = request.newFlag;
            request.record.localProtectFlag = request.protectFlag;
            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ":[OUT]");

        }

        /// <summary>
        /// Deletes one local title and returns a CancellationTokenSource as the handle. The token
        /// is never passed to the library, so cancelling does not stop a deletion; it only stops
        /// the completion and progress actions from being called afterwards.
        /// </summary>
        public object DeleteAsync(Obrinix.Common.Record record, Obrinix.Common.Proxy proxy, Action<AsyncEventWithDataArgs<TitleDeleteResponse>> completedAction, Action<ProgressChangedEventArgs> progressAction)
        {
            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ":[IN]");
            // Converts the common proxy setting into the library's proxy form for the deletion
            // request.
            var px_proxy = PxUtility.GetProxy(proxy);
            Pixela.DMx.LocalContentsControl lcc = Pixela.DMx.LocalContentsControl.Instance;
            PxTitle pxTitle = (PxTitle)record.PlayObject;
            Pixela.DMx.Contents.CdsObject cdsObj = (Pixela.DMx.Contents.CdsObject)pxTitle.PlayItem;
            // BeginDeleteCdsObjects takes a list of ids, so the single object id is wrapped in a
            // one-item list.
            List<string> deleteIdList = new List<string>();
            deleteIdList.Add(cdsObj.At_objectId);
            var cts = new CancellationTokenSource();
            Pixela.DMx.IAsyncMonitor progressMonitor = null;

            // A protected title is never sent to the library; it is answered with DeleteProtected,
            // the same result a local server gives.
            if (lcc.IsProtectedContetnt(cdsObj))
            {
                // 保護中はエラー(DMSローカルと同様)
                Task.Factory.ExecuteStartNew(() =>
                {
                    // The worker thread gets the application's culture before building the
                    // response.
                    Obrinix.Common.Utility.OBRINIXUtil.SetCurrentThreadCultureInfo();
                    var titleDeleteResponse = new TitleDeleteResponse();
                    titleDeleteResponse.id = record.id;
                    titleDeleteResponse.errorcode = (int)ErrorCode.DeleteProtected;
                    // completedActionをUI依存に依頼する
                    Task.Factory.ExecuteOnUIContext(() =>
                    {
                        // Cancellation is checked when the UI dispatcher runs the action at
                        // Background priority, so a cancel issued before then suppresses the
                        // completion.
                        if (!cts.IsCancellationRequested)
                        {
                            completedAction(new AsyncEventWithDataArgs<TitleDeleteResponse>(
                                titleDeleteResponse, null, false, null, null));
                        }
                    }, DispatcherPriority.Background);
                });
                // On this path progressAction is never called; completion is the only
                // notification.
                return cts;
            }
            else
            {
                // Unlike the protected path, completedAction here runs on whatever thread the
                // library uses for its callback, not on the UI context.
                lcc.BeginDeleteCdsObjects(
                    deleteIdList,
                    px_proxy,
                    (ar) =>
                    {
                        Obrinix.Common.Utility.OBRINIXUtil.SetCurrentThreadCultureInfo();
                        var titleDeleteResponse = new TitleDeleteResponse();
                        titleDeleteResponse.id = record.id;
                        try
                        {
                            // EndDeleteCdsObjects rethrows the operation's failure. The error code
                            // is chosen by exact type, so a subclass falls to DeleteDMSError; a
                            // TaskCanceledException, for example, gets DeleteDMSError rather than
                            // the no-code cancel case.
                            lcc.EndDeleteCdsObjects(ar);
                        }
                        catch (Exception e)
                        {
                            var exceptionType = e.GetType();
                            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name +
                                ":DMxInternalExceptiontype = " + exceptionType.ToString() + ", message = " + e.Message);
                            // A cancelled deletion keeps the response's default error code, so the
                            // caller still receives a completion for it unless the handle was
                            // cancelled.
                            if (exceptionType == typeof(OperationCanceledException))
                            {
                                // キャンセル時はエラーコードを設定しない
                            }
                            else if (exceptionType == typeof(TimeoutException))
                            {
                                titleDeleteResponse.errorcode = (int)ErrorCode.DeleteTimeOut;
                            }
                            else if (exceptionType == typeof(Pixela.DMx.KeyServerException))
                            {
                                Pixela.DMx.KeyServerException kse = e as Pixela.DMx.KeyServerException;
                                // A key server failure is split by its ErrorType: Clock gives
                                // DeleteClock, every other type gives DeleteKeyServer.
                                if (kse.ErrorType == Pixela.DMx.KeyServerErrorType.Clock)
                                {
                                    titleDeleteResponse.errorcode = (int)ErrorCode.DeleteClock;
                                }
                                else
                                {
                                    titleDeleteResponse.errorcode = (int)ErrorCode.DeleteKeyServer;
                                }
                            }
                            else if (exceptionType == typeof(Pixela.DMx.DMxInternalException))
                            {
                                titleDeleteResponse.errorcode = (int)ErrorCode.DeleteDMx;
                            }
                            else
                            {
                                titleDeleteResponse.errorcode = (int)ErrorCode.DeleteDMSError;
                            }
                        }
                        // Completion is reported for success and for every mapped error; only a
                        // cancelled handle skips it.
                        if (!cts.IsCancellationRequested)
                        {
                            completedAction(new AsyncEventWithDataArgs<TitleDeleteResponse>(
                                titleDeleteResponse, null, false, null, null));
                        }
                    }, null, out progressMonitor);

                // 進捗通知
                progressMonitor.ProgressChanced += (o, e) =>
                {
                    // progressMonitor is filled through the Begin call's out parameter, so this
                    // handler can only be attached after Begin returns; progress is passed on with
                    // the record as its state.
                    if (!cts.IsCancellationRequested)
                    {
                        progressAction(new ProgressChangedEventArgs(
                            progressMonitor.Progress, record));
                    }
                };
            }
            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ":[OUT]");
            // The same token source serves as the handle for CancelDeleteAsync.
            return cts;
        }

        /// <summary>
        /// Any handle that is not a CancellationTokenSource, including null or a library monitor,
        /// is ignored without error.
        /// </summary>
        public void CancelDeleteAsync(object handle)
        {
            var cts = handle as CancellationTokenSource;
            if (cts != null)
            {
                cts.Cancel();
            }
        }

        /// <summary>
        /// Takes the CdsObject from the record's play object and hands it to the retry helper; the
        /// returned handle is the library monitor, or null when both attempts failed to start.
        /// </summary>
        public object UpdateValidPeriodAsync(Record record, Obrinix.Common.Proxy proxy,
            Action<AsyncEventWithNoDataArgs> completedAction, Action<ProgressChangedEventArgs> progressAction)
        {
            using (var mio = new MethodInOut(
                "[223507][PxLocalDevice] UpdateValidPeriodAsync(record={0})",
                (record == null) ? "null" : string.Format("{0}", record.id)))
            {
                var result = retryUpdateValidPeriodAsync(
                    (Pixela.DMx.Contents.CdsObject)record.PlayObject.PlayItem, proxy, completedAction, progressAction);
                mio.Result("");
                return result;
            }
        }

        /// <summary>
        /// Takes a raw CdsObject, such as the items returned by GetNearEexpirationContents; any
        /// other non-null type fails the cast with InvalidCastException. For logging, a
        /// non-CdsObject is shown as "null".
        /// </summary>
        public object UpdateValidPeriodAsync(object obj, Obrinix.Common.Proxy proxy,
            Action<AsyncEventWithNoDataArgs> completedAction, Action<ProgressChangedEventArgs> progressAction)
        {
            using (var mio = new MethodInOut(
                "[223507][PxLocalDevice] UpdateValidPeriodAsync({0})",
                (obj == null) ? "null" :
                    obj is Pixela.DMx.Contents.CdsObject ? string.Format("obj={0}", ((Pixela.DMx.Contents.CdsObject)obj).At_objectId) :
                    "null"))
            {
                var result = retryUpdateValidPeriodAsync(
                    (Pixela.DMx.Contents.CdsObject)obj, proxy, completedAction, progressAction);
                mio.Result("");
                return result;
            }
        }

        /// <summary>
        /// Starts the viewing-period update and, when starting fails, retries once after one
        /// second, but only for a DMxInternalException whose message contains "DMX_Err:0x17.". Any
        /// other start failure, or a failed retry, is reported through completedAction on the
        /// calling thread before this method returns, and the method then returns null.
        /// </summary>
        private Pixela.DMx.IAsyncMonitor retryUpdateValidPeriodAsync(Pixela.DMx.Contents.CdsObject cdsObj, Obrinix.Common.Proxy proxy,
            Action<AsyncEventWithNoDataArgs> completedAction, Action<ProgressChangedEventArgs> progressAction)
        {
            using (var mio = new MethodInOut(
                "[223507][PxLocalDevice] retryUpdateValidPeriodAsync(cdsObj={0})", cdsObj.At_objectId))
            {
                Pixela.DMx.IAsyncMonitor monitor = null;
                try
                {
                    monitor = updateValidPeriodAsync(cdsObj, proxy, completedAction, progressAction);
                }
                catch (Exception e1)
                {
                    mio.Error(e1, "e1");

                    // The `is` test also accepts subclasses of DMxInternalException; the match on
                    // the message is an exact substring test.
                    if (e1 is Pixela.DMx.DMxInternalException && e1.Message.Contains("DMX_Err:0x17."))
                    {
                        // 1.5.15 [WIN] 視聴データ転送完了時にエラー(DMX_Err:0x17.) [193716]
                        // (暫定) (DMX_Err:0x17.)が発生した場合でも再度処理することでタイトルのダウンロードが正常に完了される
                        mio.Info("sleep 1000ms and retry updateValidPeriodAsync()");
                        // Thread.Sleep blocks the calling thread for the full second before the
                        // retry.
                        System.Threading.Thread.Sleep(1000);
                        try
                        {
                            monitor = updateValidPeriodAsync(cdsObj, proxy, completedAction, progressAction);
                        }
                        catch (Exception e2)
                        {
                            mio.Error(e2, "e2");
                            mio.Info("completedAction(e2)");
                            completedAction(new AsyncEventWithNoDataArgs(e2, false, null));
                        }
                    }
                    else
                    {
                        mio.Info("completedAction(e1)");
                        completedAction(new AsyncEventWithNoDataArgs(e1, false, null));
                    }
                }
                mio.Result("");
                // A null monitor here means no operation is running; CancelUpdateValidPeriodAsync
                // ignores a null handle.
                return monitor;
            }
        }

        /// <summary>
        /// Starts the library's viewing-period renewal for one object. Exceptions from the Begin
        /// call itself reach the retry helper; failures reported in the callback go to
        /// completedAction instead and are never retried.
        /// </summary>
        private Pixela.DMx.IAsyncMonitor updateValidPeriodAsync(Pixela.DMx.Contents.CdsObject cdsObj, Obrinix.Common.Proxy proxy,
            Action<AsyncEventWithNoDataArgs> completedAction, Action<ProgressChangedEventArgs> progressAction)
        {
            using (var mio = new MethodInOut(
                "[223507][PxLocalDevice] updateValidPeriodAsync(cdsObj={0})", cdsObj.At_objectId))
            {
                Pixela.DMx.IAsyncMonitor monitor = null;
                var px_proxy = PxUtility.GetProxy(proxy);
                Pixela.DMx.LocalContentsControl lcc = Pixela.DMx.LocalContentsControl.Instance;
                lcc.BeginUpdateValidPeriod(cdsObj, px_proxy,
                    (ar) =>
                    {
                        using (var mio2 = new MethodInOut("[223507][PxLocalDevice] updateValidPeriodAsync() - callback"))
                        {
                            Obrinix.Common.Utility.OBRINIXUtil.SetCurrentThreadCultureInfo();
                            try
                            {
                                lcc.EndUpdateValidPeriod(ar);
                                // The new period is read only for the log; the caller must read it
                                // again through GetValidPeriod.
                                var validPeriod = Pixela.DMx.LocalContentsControl.Instance.GetValidPeriod(cdsObj);
                                mio2.Info("ValidPeriod={0}", validPeriod);
                                mio2.Info("completedAction(success)");
                                completedAction(new AsyncEventWithNoDataArgs(null, false, null));
                            }
                            catch (Pixela.DMx.KeyServerException e)
                            {
                                mio2.Error(e, null);
                                mio2.Info("completedAction(InvalidTimeZoneException)");
                                // A key server failure is reported as a new
                                // InvalidTimeZoneException without the original attached; every
                                // other exception is passed on as it is.
                                completedAction(new AsyncEventWithNoDataArgs(new InvalidTimeZoneException(), false, null));
                            }
                            catch (Exception e)
                            {
                                mio2.Error(e, null);
                                mio2.Info("completedAction(e)");
                                completedAction(new AsyncEventWithNoDataArgs(e, false, null));
                            }
                            mio2.Result("");
                        }
                    }, null, out monitor);

                // Progress is forwarded with the CdsObject as its state and, unlike deletion,
                // without any cancellation check.
                monitor.ProgressChanced += (o, e) =>
                {
                    using (var mio2 = new PfCheckInOut("[223507][PxLocalDevice] updateValidPeriodAsync() - ProgressChanced"))
                    {
                        progressAction(new ProgressChangedEventArgs(
                            monitor.Progress, cdsObj));
                        mio2.Result("");
                    }
                };

                mio.Result("");
                return monitor;
            }
        }

        /// <summary>
        /// Copies the library's near-expiry objects into a Collection&lt;object&gt;; a null or
        /// empty result gives an empty collection. The items stay raw CdsObjects, which the object
        /// overload of UpdateValidPeriodAsync accepts.
        /// </summary>
        public Collection<object> GetNearEexpirationContents(TimeSpan life)
        {
            using (var mio = new MethodInOut(
                "[223507][PxLocalDevice] GetNearEexpirationContents({0})", life))
            {
                var cachedRecords = new Collection<object>();
                var cdsObjects = Pixela.DMx.LocalContentsControl.Instance.GetNearEexpirationContents(life);
                if (cdsObjects != null && cdsObjects.Count > 0)
                {
                    foreach (var cdsObj in cdsObjects)
                    {
                        cachedRecords.Add(cdsObj);
                    }
                }
                mio.Result("");
                return cachedRecords;
            }
        }

        /// <summary>
        /// Cancels through the library monitor returned by UpdateValidPeriodAsync; other handle
        /// types and null are ignored.
        /// </summary>
        public void CancelUpdateValidPeriodAsync(object handle)
        {
            var monitor = handle as Pixela.DMx.IAsyncMonitor;
            if (monitor != null)
            {
                monitor.Cancel();
            }
        }

        /// <summary>
        /// A play item that is not a CdsObject becomes null before the library call. A
        /// DMxInternalException gives DateTime.MinValue; any other exception reaches the caller.
        /// </summary>
        public DateTime GetValidPeriod(Record record)
        {
            var cdsObj = record.PlayObject.PlayItem as Pixela.DMx.Contents.CdsObject;
            try
            {
                return Pixela.DMx.LocalContentsControl.Instance.GetValidPeriod(cdsObj);
            }
            catch (Pixela.DMx.DMxInternalException ex)
            {
                logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ":ex = " + ex.Message);
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Reports whether the library has finished creating thumbnails, not whether the object's
        /// Thumbnails list has entries; a non-local record gives false.
        /// </summary>
        public bool HasThumbnail(Record record)
        {
            bool result = false;
            var cdsObj = record.PlayObject.PlayItem as Pixela.DMx.Contents.CdsObject;
            if (cdsObj != null)
            {
                var lcc = Pixela.DMx.LocalContentsControl.Instance;
                result = lcc.HasCompletedCreateThumbnails(cdsObj);
            }
            return result;
        }

        /// <summary>
        /// Index must lie in 0..Count-1: with 5 thumbnails, index 4 returns a stream and index 5
        /// returns null, as does a record without a CdsObject or thumbnail list.
        /// </summary>
        public Stream GetThumbnail(Record record, int index)
        {
            var cdsObj = record.PlayObject.PlayItem as Pixela.DMx.Contents.CdsObject;
            if (cdsObj != null && cdsObj.Thumbnails != null
                && 0 <= index && index < cdsObj.Thumbnails.Count)
            {
                return cdsObj.Thumbnails[index].Data;
            }
            return null;
        }

        /// <summary>
        /// 0 when the record has no CdsObject or the object has no thumbnail list.
        /// </summary>
        public int GetThumbnailCount(Record record)
        {
            var cdsObj = record.PlayObject.PlayItem as Pixela.DMx.Contents.CdsObject;
            if (cdsObj != null && cdsObj.Thumbnails != null)
            {
                return cdsObj.Thumbnails.Count;
            }
            return 0;
        }

        /// <summary>
        /// Returns the thumbnail's position in milliseconds, or -1 for an index out of range or a
        /// record with no thumbnails, using the same bounds as GetThumbnail.
        /// </summary>
        public double GetThumbnailTotalMilliseconds(Record record, int index)
        {
            var cdsObj = record.PlayObject.PlayItem as Pixela.DMx.Contents.CdsObject;
            if (cdsObj != null && cdsObj.Thumbnails != null
                && 0 <= index && index < cdsObj.Thumbnails.Count)
            {
                return cdsObj.Thumbnails[index].Time.TotalMilliseconds;
            }
            return -1;
        }

        /// <summary>
        /// Starts thumbnail creation at the given spacing and returns the library monitor as the
        /// handle. intervalSec is widened to long before multiplying, so 10 seconds gives
        /// 100,000,000 ticks without int overflow.
        /// </summary>
        public object CreateThumbnailsAsync(Record record, int intervalSec,
            Action<AsyncEventWithNoDataArgs> completedAction, Action<ProgressChangedEventArgs> progressAction)
        {

            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ":[IN]");
            Pixela.DMx.Contents.CdsObject cdsObj = (Pixela.DMx.Contents.CdsObject)record.PlayObject.PlayItem;
            TimeSpan interval = new TimeSpan(intervalSec * TimeSpan.TicksPerSecond);
            Pixela.DMx.LocalContentsControl lcc = Pixela.DMx.LocalContentsControl.Instance;

            Pixela.DMx.IAsyncMonitor monitor = null;

            lcc.BeginCreateThumbnail(cdsObj, interval,
                (ar) =>
                {
                    Obrinix.Common.Utility.OBRINIXUtil.SetCurrentThreadCultureInfo();
                    // The callback always calls completedAction once: with null on success or with
                    // the caught exception on failure.
                    try
                    {
                        logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ":call back [IN]");
                        lcc.EndCreateThumbnail(ar);
                        completedAction(new AsyncEventWithNoDataArgs(null, false, null));
                    }
                    catch (Exception e)
                    {
                        completedAction(new AsyncEventWithNoDataArgs(e, false, null));
                        logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ":call back error = " + e.Message);

                    }
                    logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ":call back [OUT]");
                }, null, out monitor);

            // Progress is forwarded with the record as its state, with no cancellation check.
            monitor.ProgressChanced += (o, e) =>
            {
                progressAction(new ProgressChangedEventArgs(monitor.Progress,
                    record));
            };

            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ":[OUT]");
            return monitor;
        }

        /// <summary>
        /// Only a library monitor handle is cancelled; anything else is ignored.
        /// </summary>
        public void CancelCreateThumbnailsAsync(object handle)
        {
            var monitor = handle as Pixela.DMx.IAsyncMonitor;
            if (monitor != null)
            {
                monitor.Cancel();
            }
        }

        /// <summary>
        /// Thumbnail-map and single-thumbnail requests by id are not supported for local titles,
        /// nor are their cancels.
        /// </summary>
        public object GetThumbnailMapAsync(Record record)
        {
            throw new NotSupportedException();
        }

        public void CancelGetThumbnailMapAsync(object handle)
        {
            throw new NotSupportedException();
        }

        public object GetThumbnailAsync(Record record, string thumbnailId)
        {
            throw new NotSupportedException();
        }

        public void CancelGetThumbnailAsync(object handle)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns the local size of one object, giving 0 instead of an exception when the library
        /// raises DMxInternalException; other exceptions reach the caller.
        /// </summary>
        private static ulong GetSize(Pixela.DMx.Contents.CdsObject obj)
        {
            try
            {
                return (ulong)Pixela.DMx.LocalContentsControl.Instance.GetLocalContentSize(obj);
            }
            catch (Pixela.DMx.DMxInternalException ex)
            {
                logger.Info(System.Reflection.MethodBase.GetCurrentMethod().Name + ": Error occuered, Message = " + ex.Message);
                return 0;
            }
        }


    }

}
