/*
 * Drives a disc-writing device from an external SDK behind the IDiscMoveAgent interface.
 * Initialize creates the device and keeps its id and writing handle, and every drive, disc, key
 * and writing call then uses that handle until Uninitialize drops it. Drive enumeration and drive
 * selection run as background tasks and report through DriveEnumerated and DriveStatusChanged,
 * handed to ExecuteOnUIContext at Background priority. StartWriting parses and unprotects the
 * content, builds writing parameters, starts the device and sets isWriting. Progress, completion
 * and errors then arrive as SDK events for this device id, and ReceiveEvent turns them into
 * WritingEventRaised or KeyStatusUpdated. The time and size estimators only read the record and do
 * not touch the device.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using Obrinix.Common;
using Obrinix.Common.Exception;
using Obrinix.Common.Move;
using Obrinix.Common.Player;
using Obrinix.Common.Utility;

namespace Obrinix.Data.Agent
{
    /// <summary>
    /// Pixelaデバイスを使ってディスクへの書き込みを行うクラス。
    /// </summary>
    class PxDiscMoveAgent : ApplicationIoUtility, IDiscMoveAgent
    {
        private const int MegaBpsByByte = 128 * 1024;
        /// <summary>
        /// Multiplier applied to the kbps argument in the DVD fallback of CalculateWritingSize; for
        /// 9300 kbps it gives 9300 * 128 = 1,190,400 before that fallback's 1.25 factor.
        /// </summary>
        private const int KiloBpsByByte = 128;
        /// <summary>
        /// Supplied by the constructor and used only to create the writing device in Initialize and
        /// delete it in Uninitialize.
        /// </summary>
        private Pixela.DMx.IDeviceControl deviceControl;
        /// <summary>
        /// Writing handle returned by CreateWritingDevice; null before Initialize and after
        /// Uninitialize. EnumerateDrivesAsync checks it for null and initializes on demand, but the
        /// other methods call it directly, so Initialize must have run first.
        /// </summary>
        private Pixela.DMx.IWritingControl writingControl;
        /// <summary>
        /// Id of the device created in Initialize. The constructor's SDK event handler compares
        /// each event's AppData with it, so only events for this device reach ReceiveEvent.
        /// Uninitialize resets it to 0.
        /// </summary>
        private uint deviceId;
        /// <summary>
        /// Non-null from the moment an enumeration starts until its result is handed back or the
        /// enumeration is cancelled. It doubles as the IsEnumerating flag and as the cancellation
        /// signal the result callback checks.
        /// </summary>
        private CancellationTokenSource enumToken;
        private CancellationTokenSource selectToken;

        /// <summary>
        /// Set to true only at the end of a StartWriting call whose prepare and start calls both
        /// succeeded. Initialize and Uninitialize reset it, and so do the ReceiveEvent branches for
        /// completion and error events, from the callbacks they hand to ExecuteOnUIContext.
        /// </summary>
        private bool isWriting;

        /// <summary>
        /// ロガー。
        /// </summary>
        private static ILogger logger = LoggerManager.Create(LoggerConfig.Agent);

        /// <summary>
        /// ドライブ列挙完了イベント。
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<IList<Drive>>> DriveEnumerated;

        /// <summary>
        /// ドライブ状態変更イベント。
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<DiscStatus>> DriveStatusChanged;

        /// <summary>
        /// 書き込み更新イベント。
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<WritingEventData>> WritingEventRaised;

        /// <summary>
        /// キーステータス取得イベント。
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<DiscKeyStatus>> KeyStatusLoaded;

        /// <summary>
        /// キーステータス更新イベント。
        /// </summary>
        public event EventHandler<AsyncEventWithNoDataArgs> KeyStatusUpdated;

        /// <summary>
        /// 書き込み中かどうか。
        /// </summary>
        public bool IsWriting
        {
            // StartWriting reads this and throws ERR_IN_EXECUTION while it is true.
            get { return isWriting; }
        }

        /// <summary>
        /// ドライブ列挙中かどうか。
        /// </summary>
        private bool IsEnumerating
        {
            // True exactly while enumToken holds a source, which both EnumerateDrivesAsync's
            // result callback and CancelEnumerateDrivesAsync clear.
            get { return !(this.enumToken == null); }
        }

        #region Methods.

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PxDiscMoveAgent(Pixela.DMx.IDeviceControl deviceControl, IFireEvent fireEvent)
        {
            // The subscription below lasts as long as the fireEvent source. It runs on whatever
            // thread raises SdkEvent, and ReceiveEvent is called on that same thread.
            this.deviceControl = deviceControl;
            fireEvent.SdkEvent += (s, e) =>
            {
                // Events whose AppData differs from this agent's device id are ignored. The cast
                // unboxes AppData, so it must hold a boxed uint for the comparison to succeed.
                if (this.deviceId == (uint)e.AppData)
                {
                    logger.Info(GetType().ToString() + ":"
                        + System.Reflection.MethodBase.GetCurrentMethod().Name
                        + ":deviceId = " + this.deviceId.ToString()
                        + ", event occured. : " + e.Data.ToString());
                    this.ReceiveEvent(e.Data);
                }
            };
        }

        /// <summary>
        /// Pixelaデバイスを初期化する。
        /// </summary>
        public void Initialize(Proxy proxy = null)
        {
            // enter log.
            using (MethodInOut mlog = new MethodInOut("[223039][PxDiscMoveAgent] Initialize()"))
            {
                // Creates the device through deviceControl and receives both the device id and the
                // writing handle as out parameters. PxUtility.GetProxy converts the optional proxy
                // first. Every later call to the handle depends on these two fields.
                logger.Info(GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + "[IN]");

                // デバイスを生成し、ハンドラを得る。
                this.deviceControl.CreateWritingDevice(out this.deviceId, PxUtility.GetProxy(proxy), out this.writingControl);
                // A freshly created device has nothing in progress, so the flag is cleared to let
                // StartWriting run.
                this.isWriting = false;
                logger.Info(GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + "[OUT]");
                mlog.Result("");
                // leave log.
            }
        }

        /// <summary>
        /// Pixelaデバイスを破棄する。
        /// </summary>
        public void Uninitialize()
        {
            // enter log.
            using (MethodInOut mlog = new MethodInOut("[223039][PxDiscMoveAgent] Uninitialize()"))
            {
                logger.Info(GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + "[IN]");

                // デバイスを破棄し、ハンドラを消す。
                this.deviceControl.DeleteDevice(this.deviceId);
                // With the handle null, the next EnumerateDrivesAsync creates a new device before
                // enumerating. With the id at 0, events that carry the old device id no longer
                // match in the constructor's handler.
                this.writingControl = null;
                this.deviceId = 0;

                this.isWriting = false;
                logger.Info(GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + "[OUT]");
                mlog.Result("");
                // leave log.
            }
        }

        /// <summary>
        /// ドライブを列挙する。
        /// </summary>
        public void EnumerateDrivesAsync()
        {
            logger.Info(GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + "[IN]");


            // Lazy setup: if no handle exists yet, a device is created without a proxy before
            // enumerating.
            if (this.writingControl == null)
            {
                this.Initialize(null);
            }

            // Only one enumeration runs at a time. A second call while one is pending returns at
            // once and gets no event of its own; the pending one's DriveEnumerated serves both
            // callers.
            if (this.IsEnumerating)
            {
                logger.Info(GetType().ToString() + ":"
                    + System.Reflection.MethodBase.GetCurrentMethod().Name
                    + ": already executed.");
                return;
            }

            // task.
            this.enumToken = new CancellationTokenSource();
            // enumToken was created just before this call, so IsEnumerating is already true when
            // this returns. Its token is also passed to ExecuteStartNew, and the result callback
            // below checks the same source to discard a cancelled result.
            Task.Factory.ExecuteStartNew(() =>
            {
                logger.Info(GetType().ToString() + ":"
                    + System.Reflection.MethodBase.GetCurrentMethod().Name
                    + ":[Task-IN]");

                // The worker thread's culture is set before any logging or SDK work runs on it.
                OBRINIXUtil.SetCurrentThreadCultureInfo();

                #region Reset Temporay Path

                // Makes sure a fixed temporary folder exists, then sets the handle's temporary
                // path to the application's temporary data directory. An exception in either step
                // is logged and enumeration continues without it.
                try
                {
                    var temp = "C:\\OBRINIXApp\\Data\\Temp";

                    if (!System.IO.Directory.Exists(temp))
                    {
                        CreateDirectory(temp);
                    }

                    writingControl.SetTemporaryPath(ApplicationInformation.DataDirectoryPathForTemporary);
                }
                catch (Exception e)
                {
                    logger.Err(GetType().ToString() + ":"
                      + System.Reflection.MethodBase.GetCurrentMethod().Name
                      + ":Error at creating temp folder, message = " + e.Message);
                }


                #endregion
                // ドライブを列挙する。
                IList<Drive> driveList = null;
                // err stays null on success. It carries the failure to DriveEnumerated instead of
                // throwing from the task.
                Exception err = null;
                // Only InvalidOperationException is converted into ERR_NOT_FOUND_DRIVE; any other
                // exception from EnumDrive is not caught here.
                try
                {
                    driveList = this.EnumDrive();
                }
                catch (InvalidOperationException e) // ERR
                {
                    logger.Info(GetType().ToString() + ":"
                    + System.Reflection.MethodBase.GetCurrentMethod().Name
                    + ": error occured at this.EnumDrive(), Message = "
                    + e.Message);
                    err = new WritingException(WritingEvent.ERR_NOT_FOUND_DRIVE);
                }

                logger.Info(GetType().ToString() + ":"
                    + System.Reflection.MethodBase.GetCurrentMethod().Name
                    + ":[Task-OUT]");
                // The result is delivered through a second callback at Background dispatcher
                // priority, so DriveEnumerated handlers do not run on the worker thread.
                Task.Factory.ExecuteOnUIContext(() =>
                {
                    logger.Info(this.GetType().ToString() + ":"
                        + System.Reflection.MethodBase.GetCurrentMethod().Name
                        + ":[Notify-Task-IN]");

                    // CancelEnumerateDrivesAsync both cancels the source and sets the field to
                    // null, so either condition means the result is unwanted. No DriveEnumerated
                    // event fires in that case.
                    if (this.enumToken == null || this.enumToken.IsCancellationRequested) // Cancelled
                    {
                        this.enumToken = null;

                        logger.Info(this.GetType().ToString() + ":"
                            + System.Reflection.MethodBase.GetCurrentMethod().Name
                            + ":[Notify-Task-Cancelled]");
                        return;// Nofity無し
                    }

                    // The field is cleared before the event fires, so a handler that calls
                    // EnumerateDrivesAsync again starts a new enumeration instead of being turned
                    // away as "already executed".
                    this.enumToken = null;

                    // Listeners always get a non-null list. After an enumeration failure it is
                    // empty, and err is set.
                    if (driveList == null)
                    {
                        driveList = new List<Drive>();
                    }


                    FireEvent(DriveEnumerated,
                        new AsyncEventWithDataArgs<IList<Drive>>(driveList, err));
                    logger.Info(this.GetType().ToString() + ":"
                        + System.Reflection.MethodBase.GetCurrentMethod().Name
                        + ":[Notify-Task-OUT]");
                    return;
                }, DispatcherPriority.Background);
            }, this.enumToken.Token);
            logger.Info(GetType().ToString() + ":"
                    + System.Reflection.MethodBase.GetCurrentMethod().Name
                    + "[OUT]");
            // jump foward DriveEnumerated.
        }

        /// <summary>
        /// ドライブの検出処理を中止する。
        /// </summary>
        public void CancelEnumerateDrivesAsync()
        {
            logger.Info(GetType().ToString() + ":"
                    + System.Reflection.MethodBase.GetCurrentMethod().Name
                    + "[IN]");

            // Cancel signals the token passed to the task, and clearing the field ends
            // IsEnumerating at once. When the pending result callback runs, it finds the field
            // null and drops the result.
            if (this.IsEnumerating)
            {
                this.enumToken.Cancel();
                this.enumToken = null;
            }

            logger.Info(GetType().ToString() + ":"
                        + System.Reflection.MethodBase.GetCurrentMethod().Name
                        + "[OUT]");
        }

        /// <summary>
        /// ドライブを選択する。
        /// </summary>
        /// <param name="drive"></param>
        public void SelectDriveAsync(Drive drive)
        {
            logger.Info(GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ":[IN]");

            if (selectToken != null)
            {
                logger.Info(GetType().ToString() + ":"
                    + System.Reflection.MethodBase.GetCurrentMethod().Name
                    + ": already executed.");
                return;
            }

            // task.
            Task.Factory.ExecuteStartNew(() =>
            {
                logger.Info(this.GetType().ToString() + ":"
                               + System.Reflection.MethodBase.GetCurrentMethod().Name
                               + ":[Task-IN]");

                OBRINIXUtil.SetCurrentThreadCultureInfo();

                Exception err = null;
                // The status starts as IDLE, and TranslateDiscStatus maps IDLE to Free. It stays
                // IDLE only if SelectDrive throws on the first attempt, so that failure is
                // reported as Free together with err.
                Pixela.DMx.Type.DriveStatus status = Pixela.DMx.Type.DriveStatus.IDLE;
                try
                {
                    // BD判定
                    if (drive.BdId != -1)
                    {
                        // BD is tried first, and a BdId of -1 counts as no BD support. Missing
                        // support is recorded as NoDevice so that the DVD check below runs.
                        status = this.writingControl.SelectDrive(Pixela.DMx.Type.MediumFormatType.BDAV, (uint)drive.BdId);

                        logger.Info("Select BD mode, status" + status.ToString());

                    }
                    else
                    {
                        logger.Info(drive.Name + ", does not support BD ");
                        status = Pixela.DMx.Type.DriveStatus.NoDevice;
                    }

                    // DVD対応判定
                    if (status == Pixela.DMx.Type.DriveStatus.NoDevice)
                    {
                        if (drive.DvdId != -1)
                        {
                            status = this.writingControl.SelectDrive(Pixela.DMx.Type.MediumFormatType.DVDVR, (uint)drive.DvdId);

                            logger.Info("Select DVD mode, status" + status.ToString());

                        }
                        else
                        {
                            logger.Info(drive.Name + ", does not supported.");

                        }

                    }

                }
                catch (InvalidOperationException e)
                {
                    // Only InvalidOperationException is captured. It goes to DriveStatusChanged
                    // together with whatever status had been reached, and other exceptions are not
                    // caught in this task.
                    logger.Info(this.GetType().ToString() + ":"
                        + System.Reflection.MethodBase.GetCurrentMethod().Name
                        + ":Error occured while selecting drive. Error = "
                        + e.Message);
                    err = e;
                }
                logger.Info(this.GetType().ToString() + ":"
                    + System.Reflection.MethodBase.GetCurrentMethod().Name
                    + ":[Task-OUT]");

                Task.Factory.ExecuteOnUIContext(() =>
                {
                    logger.Info(this.GetType().ToString() + ":"
                        + System.Reflection.MethodBase.GetCurrentMethod().Name
                        + ":[Notify-Task-IN]");
                    // DriveStatusChanged fires once per call that reaches here, with the device
                    // status mapped by TranslateDiscStatus.
                    FireEvent(DriveStatusChanged,
                        new AsyncEventWithDataArgs<DiscStatus>(TranslateDiscStatus(status), err));
                    logger.Info(this.GetType().ToString() + ":"
                        + System.Reflection.MethodBase.GetCurrentMethod().Name
                        + ":[Notify-Task-OUT]");

                }, DispatcherPriority.Background);
            });
            logger.Info(GetType().ToString() + ":"
                    + System.Reflection.MethodBase.GetCurrentMethod().Name
                    + ":[OUT]");
            // jump -> DriveStatusChanged async.
        }

        /// <summary>
        /// ドライブ情報を取得する。
        /// </summary>
        /// <returns></returns>
        public DiscInfo GetDiscInfo()
        {
            logger.Info(GetType().ToString() + ":"
                    + System.Reflection.MethodBase.GetCurrentMethod().Name);
            // Reads the medium info and the AV-format info in two calls on the calling thread and
            // merges them into one DiscInfo. The medium type and status go through the
            // translators, so types without a mapping become UNKNOWN, and the last constructor
            // argument is null.
            Pixela.DMx.MediumInfo mInfo = this.writingControl.GetMediumInfo();

            Pixela.DMx.AVFormatInfo avInfo = this.writingControl.GetAVFormatInfo();

            DiscInfo discInfo = new DiscInfo(TranslateDiscType(mInfo.MediumType),
                TranslateStatus(mInfo.MediumStatus),
                mInfo.UdfVersion,
                mInfo.NeedFormat,
                mInfo.CanFormat,
                mInfo.FreeDiscSpace,
                mInfo.DiscCapacity,
                mInfo.WriteSpeed,
                mInfo.MediumSize,
                mInfo.LayerNumber,
                avInfo.OriginalChapterNumber,
                avInfo.OriginalPlayItemNumber,
                avInfo.OriginalPlaylistNumber,
                avInfo.UserDefinedChapterNumber,
                avInfo.UserDefinedPlayItemNumber,
                avInfo.UserDefinedPlaylistNumber,
                null);
            logger.Info(GetType().ToString() + ":"
                    + System.Reflection.MethodBase.GetCurrentMethod().Name
                + ":DiscType = " + discInfo.DiscType.ToString()
                + "LayerNumber = " + discInfo.LayerNumber.ToString()
                + "MediumSize = " + discInfo.MediumSize.ToString()
                + "WriteSpeed = " + discInfo.WriteSpeed.ToString()
                + "FreeDiscSpace = " + discInfo.FreeDiscSpace.ToString()
                + "DiscCapacity = " + discInfo.DiscCapacity.ToString()
                + "NeedFormat = " + discInfo.NeedFormat.ToString()
                + "UdfVersion = " + discInfo.UdfVersion.ToString()
                + "OriginalChapterNumber = " + discInfo.OriginalChapterNumber.ToString()
                + "OriginalPlayItemNumber = " + discInfo.OriginalPlayItemNumber.ToString()
                + "OriginalPlaylistNumber = " + discInfo.OriginalPlaylistNumber.ToString()
                + "UserDefinedChapterNumber = " + discInfo.UserDefinedChapterNumber.ToString()
                + "UserDefinedPlayItemNumber = " + discInfo.UserDefinedPlayItemNumber.ToString()
                + "UserDefinedPlaylistNumber = " + discInfo.UserDefinedPlaylistNumber.ToString());

            return discInfo;
        }

        /// <summary>
        /// コンテンツを解析する。
        /// </summary>
        public void SetupContents(IList<Record> records)
        {
            // Each record's PlayItem must be a CdsObject, or the cast throws. Content that is
            // already parsed is skipped. A parse failure is logged and the loop moves on, so the
            // remaining records are still parsed. The second argument to ParseLocalContent is
            // false here and true in StartWriting.
            foreach (var r in records)
            {
                Pixela.DMx.Contents.CdsObject cdsObj =
                        (Pixela.DMx.Contents.CdsObject)r.PlayObject.PlayItem;
                if (!Pixela.DMx.LocalContentsControl.Instance.HasParsedLocalContentInfo(cdsObj))
                {
                    try
                    {
                        logger.Info(cdsObj.Dc_title + " is under parsing..");
                        Pixela.DMx.LocalContentsControl.Instance.ParseLocalContent(cdsObj, false);
                        logger.Info(cdsObj.Dc_title + " is under parsed..");
                    }
                    catch (Pixela.DMx.DMxInternalException e)
                    {
                        logger.Info("ParseLocalContent error = " + e.Message);
                    }
                }
                else
                {
                    logger.Info(cdsObj.Dc_title + " is already parsed.");
                }
            }
        }

        /// <summary>
        /// 書き込みを開始する。
        /// </summary>
        public void StartWriting(Record targets, ulong[] chapters, bool isFormat = false, ContentQuality quality = ContentQuality.Auto, int videoBitrate = 9300, EncodeType encodeType = EncodeType.Avc)
        {
            // The bracket logs its arguments, with null chapters shown as "null", and logs the
            // result when it completes normally.
            using (var met = new MethodInOut(
                "[221818][PxDiscMoveAgent] StartWriting({0}, {1}, {2}, {3}, {4}, {5})",
                new object[] { targets.id, chapters == null ? "null" : chapters.Length.ToString(), isFormat, quality, videoBitrate, encodeType }))
            {

                met.Info("targets={0}, {1}, {2}, {3}", targets.id, targets.quality, targets.contentQuality, targets.title);

                // A write already in progress makes this call throw ERR_IN_EXECUTION from the else
                // branch without touching the device.
                if (!this.IsWriting)
                {
                    met.Info("root (!this.IsWriting)");
                    Pixela.DMx.Contents.CdsObject cdsObj =
                          (Pixela.DMx.Contents.CdsObject)targets.PlayObject.PlayItem;

                    // The content is parsed only if needed. A parse failure becomes
                    // InvalidOperationException("parse error."), so isWriting stays false and
                    // nothing is prepared.
                    if (!Pixela.DMx.LocalContentsControl.Instance.HasParsedLocalContentInfo(cdsObj))
                    {
                        try
                        {
                            met.Info(cdsObj.Dc_title + " is under parsing..");
                            Pixela.DMx.LocalContentsControl.Instance.ParseLocalContent(cdsObj, true);
                            met.Info(cdsObj.Dc_title + " is under parsed..");
                        }
                        catch (Pixela.DMx.DMxInternalException e)
                        {
                            met.Error(e, "ParseLocalContent error");
                            throw new InvalidOperationException("parse error.");
                        }
                    }

                    // Protected content has its protection cleared before PrepareWriting. A
                    // failure there throws the same "parse error." message as a parse failure.
                    if (Pixela.DMx.LocalContentsControl.Instance.IsProtectedContetnt(cdsObj))
                    {
                        try
                        {
                            met.Info(GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name +
                                targets.title + " is protected.");
                            Pixela.DMx.LocalContentsControl.Instance.SetProtectInformation(cdsObj, false);// Unprotected
                            met.Info(GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name +
                                targets.title + " is unprotected.");
                        }
                        catch (Pixela.DMx.DMxInternalException e)
                        {
                            met.Error(e, "SetProtectInformation error");
                            throw new InvalidOperationException("parse error.");
                        }
                    }


                    // A new parameter object gets empty audio and video parameters. The video
                    // encode type and bitrate are filled in below, and the audio parameters stay
                    // at their defaults.
                    Pixela.DMx.WritingParameter param = new Pixela.DMx.WritingParameter();
                    param.AudioParameter = new Pixela.DMx.AudioParameter();
                    param.VideoParameter = new Pixela.DMx.VideoParameter();
                    // A playlist is created only for a non-empty chapter array, and the chapters
                    // are added in array order. With null or empty chapters, OriginalPlaylist is
                    // left unset.
                    if (null != chapters && 0 < chapters.Length)
                    {
                        param.OriginalPlaylist = new Pixela.DMx.Playlist();
                        foreach (var c in chapters)
                        {
                            param.OriginalPlaylist.Chapters.Add(c);
                        }
                    }

                    // EncodeType.Originが選択されている場合
                    if (targets.quality == 100 && encodeType == EncodeType.Origin)
                    {
                        // キャプチャファイルを流用してビットレート指定なし ORIG
                        param.VideoParameter.VideoEncodeType = Pixela.DMx.Type.VideoEncodeType.BypassVideoStream;
                        // The bypass stream is written without a bitrate; the HD bitrate is passed
                        // as 0.
                        param.VideoParameter.VideoBitrateHD = 0;
                    }
                    else
                    {
                        // ビットレート指定あり
                        param.VideoParameter.VideoEncodeType = Pixela.DMx.Type.VideoEncodeType.SpecBitrateReencoding;
                        // Any other pair of quality and encodeType re-encodes at videoBitrate. For
                        // example, quality 210 with Origin, or quality 100 with Avc, both land
                        // here and use the default 9300 unless a bitrate is passed.
                        param.VideoParameter.VideoBitrateHD = (uint)videoBitrate;
                    }
                    met.Info("[param.VideoParameter] VideoBitrateHD={0}, VideoEncodeType={1}",
                        param.VideoParameter.VideoBitrateHD,
                        param.VideoParameter.VideoEncodeType);
                    LogUtil.WriteInfo(string.Format("[check.media][disc][PrepareWriting] {0}, {1}",
                        param.VideoParameter.VideoEncodeType,
                        param.VideoParameter.VideoBitrateHD));

                    // A description is attached only when it is non-empty and not the " - "
                    // placeholder. It is stored as UTF-16 little-endian bytes, one byte at a time;
                    // "AB" becomes the four bytes 0x41 0x00 0x42 0x00.
                    if (!string.IsNullOrEmpty(targets.description) && targets.description != " - ")
                    {
                        try
                        {
                            param.OriginalPlaylistDetail = new Pixela.DMx.TitleText();
                            param.OriginalPlaylistDetail.CharCode = Pixela.DMx.Type.CharCode.Unicode;
                            byte[] des = Encoding.Unicode.GetBytes(targets.description);
                            foreach (var b in des)
                            {
                                param.OriginalPlaylistDetail.LocalizedTitle.Add(b);
                            }
                        }
                        catch (Exception e)
                        {
                            // A failure while building the detail is logged and the detail is
                            // dropped, and writing continues without it.
                            met.Error(e, "OriginalPlaylistDetail");
                            param.OriginalPlaylistDetail = null;
                        }
                    }

                    // Title ... PixDisc=targets.title, PreviewWindow=cdsObj.Dc_title
                    LogUtil.WriteInfo(string.Format("[check.disc.title.before] cdsObj.Dc_title={0}",
                        ((Pixela.DMx.Contents.CdsObject)targets.PlayObject.PlayItem).Dc_title));
                    ((Pixela.DMx.Contents.CdsObject)targets.PlayObject.PlayItem).Dc_title =
                        targets.title;
                    // The content object's Dc_title was just replaced with targets.title, so
                    // PrepareWriting sees the record title. The change is made on the shared
                    // CdsObject and stays on it after this method returns.
                    LogUtil.WriteInfo(string.Format("[check.disc.title.after] cdsObj.Dc_title={0}",
                        ((Pixela.DMx.Contents.CdsObject)targets.PlayObject.PlayItem).Dc_title));

                    // Only the first resource is passed to PrepareWriting. An empty Res collection
                    // fails here, outside the try below.
                    Pixela.DMx.Contents.Res r = cdsObj.Res[0];
                    try
                    {
                        met.Info("writingControl.PrepareWriting()");
                        // PrepareWriting failures become WritingException codes.
                        // KeyServerException is mapped by ErrorType, and any error type not listed
                        // falls through to plain ERR.
                        this.writingControl.PrepareWriting(
                            (Pixela.DMx.Contents.CdsObject)targets.PlayObject.PlayItem,
                            r,
                            param);
                    }
                    catch (Pixela.DMx.KeyServerException e)
                    {
                        met.Error(e, "PrepareWriting()");
                        if (e.ErrorType == Pixela.DMx.KeyServerErrorType.IllegalRequest)
                        {
                            throw new WritingException(WritingEvent.ERR_ECREQ);
                        }
                        //その他のエラー対応
                        else if (e.ErrorType == Pixela.DMx.KeyServerErrorType.TransactionTokenIsAlreadyUsed)
                        {
                            throw new WritingException(WritingEvent.ERR_TOKEN_USED);
                        }
                        else if (e.ErrorType == Pixela.DMx.KeyServerErrorType.InvalidTransactionToken)
                        {
                            throw new WritingException(WritingEvent.ERR_TOKEN_INVALID);
                        }
                        else if (e.ErrorType == Pixela.DMx.KeyServerErrorType.UnknownError)
                        {
                            throw new WritingException(WritingEvent.ERR_UNKNOWN);
                        }
                        else if (e.ErrorType == Pixela.DMx.KeyServerErrorType.NIAgentInterfaceError)
                        {
                            throw new WritingException(WritingEvent.ERR_NIAGENT);
                        }
                        //その他のエラー対応
                        throw new WritingException(WritingEvent.ERR);
                    }
                    catch (InvalidOperationException e)
                    {
                        met.Error(e, "PrepareWriting()");
                        // The match is on exact message text. Only "Invalid order." and "Protected
                        // Content." get their own codes, and any other wording becomes ERR.
                        switch (e.Message)
                        {
                            case "Invalid order.":
                                throw new WritingException(WritingEvent.ERR_INVALID_TYPE);
                            case "Protected Content.":
                                throw new WritingException(WritingEvent.ERR_PROTECTED_CONTENT);
                        }
                        throw new WritingException(WritingEvent.ERR);
                    }
                    catch (ArgumentNullException e)
                    {
                        // ArgumentNullException derives from ArgumentException, so it must be
                        // caught first to be logged separately. Both argument exceptions are
                        // rethrown unchanged, not converted.
                        met.Error(e, "PrepareWriting()");
                        throw;
                    }
                    catch (ArgumentException e)
                    {
                        met.Error(e, "PrepareWriting()");
                        throw;
                    }

                    try
                    {
                        met.Info("writingControl.StartWriting({0})", isFormat);
                        // The device starts only after PrepareWriting succeeded, and isFormat is
                        // passed through. "Invalid status." is reported as ERR_NO_DISC.
                        this.writingControl.StartWriting(isFormat);
                    }
                    catch (InvalidOperationException e)
                    {
                        met.Error(e, "StartWriting()");
                        switch (e.Message)
                        {
                            case "Invalid order.":
                                throw new WritingException(WritingEvent.ERR_INVALID_TYPE);
                            case "Invalid status.":
                                throw new WritingException(WritingEvent.ERR_NO_DISC);
                        }
                        throw new WritingException(WritingEvent.ERR);
                    }

                    // The flag is set only when both device calls succeeded. Any throw above
                    // leaves it false, so StartWriting can be retried.
                    this.isWriting = true;
                }
                else
                {
                    met.Info("root (this.IsWriting)");
                    throw new WritingException(WritingEvent.ERR_IN_EXECUTION);
                }

                met.Result("");
            }
        }

        /// <summary>
        /// 「キャンセル」（「中止」）ボタンをクリックしたときの処理。
        /// </summary>
        public void CancelWriting()
        {
            logger.Info(GetType().ToString() + ":"
                    + System.Reflection.MethodBase.GetCurrentMethod().Name + "[IN]");
            try
            {
                // The abort request's error is logged and rethrown to the caller. isWriting is not
                // changed here.
                this.writingControl.AbortWriting();
            }
            catch (InvalidOperationException e)
            {
                logger.Info(GetType().ToString() + ":"
                    + System.Reflection.MethodBase.GetCurrentMethod().Name + ":"
                    + "Error occurred, Message = " + e.Message);
                throw;
            }
            logger.Info(GetType().ToString() + ":"
                    + System.Reflection.MethodBase.GetCurrentMethod().Name + "[OUT]");
        }

        /// <summary>
        /// ディスクをクローズする。
        /// </summary>
        public bool CloseDisc()
        {
            logger.Info(GetType().ToString() + ":"
                    + System.Reflection.MethodBase.GetCurrentMethod().Name + "[IN]");
            Boolean returnStatus = true;
            // The return value is false only when CloseDisc throws InvalidOperationException.
            // Other exceptions propagate to the caller.
            try
            {
                this.writingControl.CloseDisc();
            }
            catch (InvalidOperationException e)
            {
                returnStatus = false;
                logger.Info(GetType().ToString() + ":"
                    + System.Reflection.MethodBase.GetCurrentMethod().Name + ":"
                    + "Error occurred, Message = " + e.Message);
            }
            logger.Info(GetType().ToString() + ":"
                    + System.Reflection.MethodBase.GetCurrentMethod().Name + "[OUT] return="
                    + returnStatus.ToString());
            return returnStatus;
        }

        /// <summary>
        /// ディスクをイジェクトする。
        /// </summary>
        public void EjectDisc()
        {
            logger.Info(GetType().ToString() + ":"
                    + System.Reflection.MethodBase.GetCurrentMethod().Name + "[IN]");
            // Every exception is logged and swallowed, including those caught by the final
            // catch-all, so callers cannot tell whether the eject happened.
            try
            {
                this.writingControl.LoadEjectDisc(true);//isEjectがtrueの場合、イジェクト動作となる。
            }
            catch (InvalidOperationException e)
            {
                logger.Info(GetType().ToString() + ":"
                    + System.Reflection.MethodBase.GetCurrentMethod().Name + ":"
                    + "Error occurred, Message = " + e.Message);
            }
            catch (NullReferenceException e)
            {
                logger.Info(GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ":" + "Error occurred, Message = " + e.Message);
            }
            catch (Exception e)
            {
                logger.Info(GetType().ToString() + ":"
                    + System.Reflection.MethodBase.GetCurrentMethod().Name + ":"
                    + "Unexpected error occurred, Message = " + e.Message);
            }
            logger.Info(GetType().ToString() + ":"
                    + System.Reflection.MethodBase.GetCurrentMethod().Name + "[OUT]");
        }

        /// <summary>
        /// キーステータスを取得する。
        /// </summary>
        /// <param name="type"></param>
        /// <param name="bypass"></param>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        public void GetKeyStatusAsync(DiscKeyType type, bool bypass = false, byte[] p1 = null, byte[] p2 = null)
        {
            DateTime? requestTime, startTime;
            TimeSpan? expiration;
            // The status query runs synchronously on the calling thread, and only the
            // KeyStatusLoaded notification goes through FireEventOnUIContext. The time values
            // returned through the out parameters are discarded.
            Pixela.DMx.Type.WritingErrorCode status = this.GetKeyStatus(type, bypass, p1, p2,
                out requestTime, out startTime, out expiration);

            FireEventOnUIContext(KeyStatusLoaded, new AsyncEventWithDataArgs<DiscKeyStatus>(TranslateStatus(status)));
        }

        /// <summary>
        /// download keys.
        /// </summary>
        /// <param name="type"></param>
        public void DownloadKeyAsync(DiscKeyType type)
        {
            // Manage selects the DRMControl key and every other type selects DTCP_IP; the same
            // mapping is used by the activate, deactivate and key status calls. ReceiveEvent
            // handles the SDK's OnDownloadKeyPatchComplete event and raises KeyStatusUpdated with
            // its outcome.
            if (type == DiscKeyType.Manage)
            {
                this.writingControl.DownloadKeyPatch(
                     Pixela.DMx.Type.WritingKeyType.DRMControl);
            }
            else
            {
                this.writingControl.DownloadKeyPatch(
                     Pixela.DMx.Type.WritingKeyType.DTCP_IP);
            }
        }

        /// <summary>
        /// Activate key request.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        public void ActivateKeyAsync(DiscKeyType type, byte[] p1, byte[] p2)
        {
            // p1 and p2 are passed to the handle unchanged. This call fires no event of its own.
            this.writingControl.ActivateKey(
                type == DiscKeyType.Manage
                    ? Pixela.DMx.Type.WritingKeyType.DRMControl
                    : Pixela.DMx.Type.WritingKeyType.DTCP_IP,
                p1,
                p2);
        }

        /// <summary>
        /// DeActivate key request.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        public void DeActivateKeyAsync(DiscKeyType type, byte[] p1, byte[] p2)
        {
            // Same key type mapping and pass-through as ActivateKeyAsync, sent as a deactivate
            // request.
            this.writingControl.DeActivateKey(
                type == DiscKeyType.Manage
                    ? Pixela.DMx.Type.WritingKeyType.DRMControl
                    : Pixela.DMx.Type.WritingKeyType.DTCP_IP,
                p1,
                p2);
        }

        /// <summary>
        /// DeActivate all keys request.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        public void DeActivateKeyAllAsync(DiscKeyType type, byte[] p1, byte[] p2)
        {
            // Same key type mapping and pass-through, sent as a request to deactivate all keys of
            // that type.
            this.writingControl.DeActivateKeyAll(
                type == DiscKeyType.Manage
                    ? Pixela.DMx.Type.WritingKeyType.DRMControl
                    : Pixela.DMx.Type.WritingKeyType.DTCP_IP,
                p1,
                p2);
        }

        /// <summary>
        /// 書き込みにかかる推定時間を計算する。
        /// </summary>
        /// <param name="record"></param>
        /// <param name="discType"></param>
        /// <param name="kbps"></param>
        /// <returns></returns>
        public int EstimateTime(Record record, DiscType discType, int kbps = 9300, EncodeType encodeType = EncodeType.Avc)
        {
            using (var met = new MethodInOut("[PxDiscMoveAgent] EstimateTime({0}, {1}, {2}, {3})",
                new object[] { record.title, discType, kbps, encodeType }))
            {


                // The estimate depends only on duration, disc type, quality and encode type; kbps
                // is only logged. Disc types with no case, UNKNOWN among them, throw
                // InvalidOperationException.
                int time = 0;

                switch (discType)
                {
                    case DiscType.BD_SL:
                    case DiscType.BD_DL:

                        // On BD the raw path is chosen only for Origin encoding with quality 100,
                        // or with quality 210 or 220 when the first resource is not local content.
                        // This is the same rule that CalculateWritingSize uses.
                        bool isRawData = false;

                        // フラグが立っている → 画質からファイル生のものを利用するか判断。
                        if (encodeType == EncodeType.Origin)
                        {
                            switch (record.quality)
                            {
                                case 100:
                                    isRawData = true;
                                    break;
                                case 210:
                                case 220:
                                    var cdsObj = (Pixela.DMx.Contents.CdsObject)record.PlayObject.PlayItem;
                                    var resArray = cdsObj.Res;
                                    isRawData = !resArray[0].IsLocalContent; // ローカルでなければ生データを利用する
                                    break;
                            }
                        }

                        // For a duration of 60, the raw path gives 60 * 1.2 = 72, and the other
                        // path gives 60 / 3 = 20.
                        time = isRawData
                            ? (int)(record.duration * 1.2) // Raw Data : *1.2minute
                            : (int)(record.duration / 3);  // ESR to MPEG-2 : (behind) /3 minute 

                        break;

                    case DiscType.DVD_SL:
                    case DiscType.DVD_DL:


                        // DVD-R: a duration of 60 gives 60 * 0.5 + 100 = 130.
                        time = (int)(record.duration * 0.5) + 100;

                        break;

                    case DiscType.DVD_RW_SL:
                    case DiscType.DVD_RW_DL:


                        // DVD-RW: a duration of 60 gives 60 * 0.6 + 230 = 266.
                        time = (int)(record.duration * 0.6) + 230;

                        break;
                    default:
                        logger.Info(GetType().ToString() + ":"
                            + System.Reflection.MethodBase.GetCurrentMethod().Name + ":"
                            + " can not calculate size, because unknown disc.");
                        throw new InvalidOperationException();
                }

                met.Result(time.ToString());
                return time;
            }
        }

        /// <summary>
        /// 書き込みに必要なローカル領域のサイズを計算する。
        /// </summary>
        /// <param name="record"></param>
        /// <param name="discType"></param>
        /// <returns></returns>
        public ulong CalculateWritingNeedLocalSize(Record record, DiscType discType, int kbps = 9300, EncodeType encodeType = EncodeType.Avc)
        {
            logger.Info(GetType().ToString() + ":"
               + System.Reflection.MethodBase.GetCurrentMethod().Name);

            // BD needs only the record's main container size locally. The four DVD types add the
            // disc size from CalculateWritingSize on top of it, and any other type throws.
            if (discType == DiscType.BD_SL || discType == DiscType.BD_DL)
            {
                return record.containerSize.main;
            }
            else if (discType == DiscType.DVD_SL
                   || discType == DiscType.DVD_RW_SL
                   || discType == DiscType.DVD_DL
                   || discType == DiscType.DVD_RW_DL)
            {
                return record.containerSize.main + CalculateWritingSize(record, discType, kbps, encodeType);
            }
            logger.Info(GetType().ToString() + ":"
                + System.Reflection.MethodBase.GetCurrentMethod().Name
                   + ": can not calculate size, because unknown disc.");
            throw new InvalidOperationException();
        }

        /// <summary>
        /// 書き込みに必要なディスク領域のサイズを計算する。
        /// </summary>
        /// <param name="record"></param>
        /// <param name="discType"></param>
        /// <returns></returns>
        public ulong CalculateWritingSize(Record record, DiscType discType, int kbps = 9300, EncodeType encodeType = EncodeType.Avc)
        {
            using (var met = new MethodInOut(
                "[PxDiscMoveAgent] CalculateWritingSize({0}, {1}, {2}, {3}) : componentType=0x{4:x}, duration({5})",
                new object[] { record.title, discType, kbps, encodeType, record.componentType, record.duration }))
            {
                // The size comes from the record and its content object only. Disc types with no
                // case, UNKNOWN among them, throw InvalidOperationException.
                ulong size = 0;

                switch (discType)
                {
                    case DiscType.BD_SL:
                    case DiscType.BD_DL:
                        // Same raw-data rule as in EstimateTime: Origin encoding with quality 100,
                        // or quality 210 or 220 with a non-local first resource.
                        bool isRawData = false;
                        // フラグが立っている → 画質からファイル生のものを利用するか判断。
                        if (encodeType == EncodeType.Origin)
                        {
                            switch (record.quality)
                            {
                                case 100:
                                    isRawData = true;
                                    break;
                                case 210:
                                case 220:
                                    var cdsObj = (Pixela.DMx.Contents.CdsObject)record.PlayObject.PlayItem;
                                    var resArray = cdsObj.Res;
                                    isRawData = !resArray[0].IsLocalContent; // ローカルでなければ生データを利用する
                                    break;
                            }
                        }

                        if (isRawData)
                        {
                            // The raw-path estimate uses an assumed video bitrate of 8,000,000 for
                            // HD components and 3,000,000 otherwise. For HD, 8,000,000 * 0.13 +
                            // 260,000 = 1,300,000 per duration unit, so a duration of 60 gives
                            // 78,000,000; for SD it is 650,000 per unit and 39,000,000.
                            int videoEstimatedBitrate = OBRINIXUtil.IsHD(record.componentType) ? 8000000 : 3000000;
                            size = (ulong)(record.duration * ((double)videoEstimatedBitrate * 0.13 + 260000)); 
                        }
                        else
                        {
                            // The non-raw BD path uses the container's main size directly.
                            size = record.containerSize.main;
                        }
                        break;

                    case DiscType.DVD_SL:
                    case DiscType.DVD_DL:
                    case DiscType.DVD_RW_SL:
                    case DiscType.DVD_RW_DL:


                        {
                            try
                            {
                                // If PlayItem is not a CdsObject, the as-cast yields null and the
                                // next line throws; an empty audio component list also throws.
                                // Both cases drop to the fallback in the catch.
                                var cdsObj = record.PlayObject.PlayItem as Pixela.DMx.Contents.CdsObject;
                                var byUsage = cdsObj.Arib_audioComponentType[0].Value;
                                var isSqHq = 100 != record.quality;
                                var audioEstimatedBitrate = byUsage == 0x09 ? 385000 : 192000;
                                // Example with kbps 9300, audio 192,000 and quality 100: 9,179,100
                                // + 218,880 + 84 = 9,398,064, divided by 8 gives 1,174,758 per
                                // unit, so 70,485,480 for a duration of 60. Any quality other than
                                // 100 adds the 1.07 factor, giving 75,419,463. kbps * 1000 is
                                // computed in int, so it is exact only up to a kbps of 2,147,483.
                                size = (ulong)(record.duration 
                                    * (((kbps * 1000) * 0.987 + audioEstimatedBitrate * 1.140 + 84) // 84bytpes for ts divided to dvd Packet. 0.987 includes error treatment about Video ts => ps compression. ref. http://makemkv.com/forum2/viewtopic.php?t=21520
                                    / 8 * (isSqHq ? 1.07 : 1)) );
                            }
                            catch (Exception)
                            {
                                // Fallback estimate: 9300 kbps gives 9300 * 128 * 1.25 = 1,488,000
                                // per duration unit, so a duration of 60 gives 89,280,000. The
                                // duration is cast to ulong before the multiplication.
                                size = (ulong)record.duration * (ulong)(kbps * KiloBpsByByte * 1.25);
                            }
                        }

                        break;
                    default:
                        logger.Info(GetType().ToString() + ":"
                            + System.Reflection.MethodBase.GetCurrentMethod().Name + ":"
                            + " can not calculate size, because unknown disc.");
                        throw new InvalidOperationException();
                }

                met.Result(size.ToString());
                return size;
            }
        }

        #endregion

        #region Translators.

        /// <summary>
        /// 媒体種別をアプリケーション内の媒体種別に変換する。
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        private static DiscType TranslateDiscType(Pixela.DMx.Type.MediumType t)
        {
            // DVD-R DL and DVD+R DL both map to DVD_DL. Every medium type not listed becomes
            // UNKNOWN, which makes EstimateTime and both size calculations throw.
            if (t == Pixela.DMx.Type.MediumType.BD_R_SL)
            {
                return DiscType.BD_SL;
            }
            else if (t == Pixela.DMx.Type.MediumType.BD_R_DL)
            {
                return DiscType.BD_DL;
            }
            else if (t == Pixela.DMx.Type.MediumType.DVD_R_SL)
            {
                return DiscType.DVD_SL;
            }
            else if (t == Pixela.DMx.Type.MediumType.DVD_R_DL
                || t == Pixela.DMx.Type.MediumType.DVD_PLUS_R_DL)
            {
                return DiscType.DVD_DL;
            }
            else if (t == Pixela.DMx.Type.MediumType.DVD_RW_SL)
            {
                return DiscType.DVD_RW_SL;
            }
            else if (t == Pixela.DMx.Type.MediumType.DVD_RW_DL)
            {
                return DiscType.DVD_RW_DL;
            }
            return DiscType.UNKNOWN;
        }

        /// <summary>
        /// 媒体状態変換.
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        private static DiscInfo.MediumStatus TranslateStatus(Pixela.DMx.Type.MediumStatus s)
        {
            // Only Blank, NotSupported and NotBlank have a mapping; every other medium status
            // becomes UNKNOWN.
            if (s == Pixela.DMx.Type.MediumStatus.Blank)
            {
                return DiscInfo.MediumStatus.BLANK;
            }
            else if (s == Pixela.DMx.Type.MediumStatus.NotSupported)
            {
                return DiscInfo.MediumStatus.NOT_SUPPORT;
            }
            else if (s == Pixela.DMx.Type.MediumStatus.NotBlank)
            {
                return DiscInfo.MediumStatus.NOT_BLANK;
            }
            return DiscInfo.MediumStatus.UNKNOWN;
        }

        /// <summary>
        /// キーステータス変換.
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        private static DiscKeyStatus TranslateStatus(Pixela.DMx.Type.WritingErrorCode code)
        {
            // Key update counts as success. Codes not listed, including every writing failure
            // code, are reported as Other.
            switch (code)
            {
                case Pixela.DMx.Type.WritingErrorCode.WET_SUCCESS:
                case Pixela.DMx.Type.WritingErrorCode.WET_KEYUPDATE:
                    return DiscKeyStatus.NoError;

                case Pixela.DMx.Type.WritingErrorCode.WET_KEYNOTREADY:        // 指定した種類のキーが存在していない
                case Pixela.DMx.Type.WritingErrorCode.WET_NOT_DOWNLOAD_KEY:   // キーがダウンロードされていない
                    return DiscKeyStatus.NotReady;

                case Pixela.DMx.Type.WritingErrorCode.WET_KEYNOTFOUND:
                case Pixela.DMx.Type.WritingErrorCode.WET_KEYNOTVALID:
                case Pixela.DMx.Type.WritingErrorCode.WET_DB_NOT_READY:
                case Pixela.DMx.Type.WritingErrorCode.WET_NOLICENSESESSION:
                    return DiscKeyStatus.NotFound;

                case Pixela.DMx.Type.WritingErrorCode.WET_TIMEOUT:
                    return DiscKeyStatus.Timeout;

                case Pixela.DMx.Type.WritingErrorCode.WET_LIC_DL_ACT_OR_DECT:
                    return DiscKeyStatus.ValidForDownload;

                case Pixela.DMx.Type.WritingErrorCode.WET_LIC_603_DISABLE:
                    return DiscKeyStatus.ActivateError;

                case Pixela.DMx.Type.WritingErrorCode.WET_NO_USABLESTATUS:
                    return DiscKeyStatus.NotUsable;

                case Pixela.DMx.Type.WritingErrorCode.WET_LIC_NOREBOUND:
                    return DiscKeyStatus.NoRebound;

                case Pixela.DMx.Type.WritingErrorCode.WET_LIC_NORMALERROR:
                    return DiscKeyStatus.LicenseError;

                case Pixela.DMx.Type.WritingErrorCode.WET_LIC_AUTH_FAILE:
                    return DiscKeyStatus.AuthFailed;

                default:
                    return DiscKeyStatus.Other;
            }
        }

        /// <summary>
        /// translate drive status.
        /// </summary>
        /// <param name="st"></param>
        /// <returns></returns>
        private static DiscStatus TranslateDiscStatus(
            Pixela.DMx.Type.DriveStatus st)
        {
            // IDLE shares the default branch, so any drive status without a case is reported as
            // Free.
            switch (st)
            {
                case Pixela.DMx.Type.DriveStatus.WritingDisc:
                    return DiscStatus.BusyWritingDisc;

                case Pixela.DMx.Type.DriveStatus.WritableWithOutDisc:
                    return DiscStatus.WritableWithOutDisc;

                case Pixela.DMx.Type.DriveStatus.NoDevice:
                    return DiscStatus.NoDevice;

                case Pixela.DMx.Type.DriveStatus.FinalizeWriting:
                    return DiscStatus.BusyFinalizingDisc;

                case Pixela.DMx.Type.DriveStatus.FORMATTING:
                    return DiscStatus.BusyFormatting;

                case Pixela.DMx.Type.DriveStatus.IDLE:
                default:
                    return DiscStatus.Free;

            }

        }

        /// <summary>
        /// 全イベントコードをWPFに送れるようにする。
        /// </summary>
        /// <param name="eve"></param>
        /// <returns></returns>
        private static WritingEvent TranslateWritingEvent(
             Pixela.DMx.DtvEvent eve)
        {
            // Used by ReceiveEvent for every branch except write errors. Events with no case
            // become ERR, so an unlisted SDK event that reaches ReceiveEvent's default branch is
            // reported as ERR.
            switch (eve)
            {
                case Pixela.DMx.DtvEvent.NotifyRecordProgressStatus:
                    return WritingEvent.PROGRESS_RECORDING;

                case Pixela.DMx.DtvEvent.NotifyEncodeProgressStatus:
                    return WritingEvent.PROGRESS_ENCODING;

                case Pixela.DMx.DtvEvent.NotifyAudioRecordProgressStatus:
                    return WritingEvent.PROGRESS_AUDIO_RECORDING;

                case Pixela.DMx.DtvEvent.NotifyFormatProgressStatus:
                    return WritingEvent.PROGRESS_FORMATTING;

                case Pixela.DMx.DtvEvent.NotifyIndexingProgressStatus:
                    return WritingEvent.PROGRESS_INDEXING;

                case Pixela.DMx.DtvEvent.NotifyFinalizerProgressStatus:
                    return WritingEvent.PROGRESS_FINALIZING;

                case Pixela.DMx.DtvEvent.OnFormatStart:
                    return WritingEvent.START_FORMATTING;

                case Pixela.DMx.DtvEvent.OnWriteError:
                    return WritingEvent.ERR_WRITINGFAILED;

                case Pixela.DMx.DtvEvent.OnFormatComplete:
                    return WritingEvent.COMPLETED_FORMATTING;

                case Pixela.DMx.DtvEvent.OnRecordStart:
                    return WritingEvent.START_RECORDING;

                case Pixela.DMx.DtvEvent.OnEncodeStart:
                    return WritingEvent.START_ENCODING;

                case Pixela.DMx.DtvEvent.OnWriteCheckStart:
                    return WritingEvent.START_WRITECHECKING;

                case Pixela.DMx.DtvEvent.OnEncodeComplete:
                    return WritingEvent.COMPLETED_ENCODING;

                case Pixela.DMx.DtvEvent.OnWriteCheckComplete:
                    return WritingEvent.COMPLETED_WRITECHECKING;

                case Pixela.DMx.DtvEvent.OnFinalizeStart:
                    return WritingEvent.START_FINALIZING;

                case Pixela.DMx.DtvEvent.NotifyQuantityOfErrors:
                    return WritingEvent.CHANGED_QUANTITYOFERRORS;

                case Pixela.DMx.DtvEvent.NotifyErrorRatio:
                    return WritingEvent.CHANGED_ERRORRATIO;

                case Pixela.DMx.DtvEvent.OnMediumChanged:
                    return WritingEvent.CHANGED_MEDIUM;

                case Pixela.DMx.DtvEvent.OnFormatError:
                    return WritingEvent.ERR_FORMATFAILED;

                case Pixela.DMx.DtvEvent.OnWriteCheckError:
                    return WritingEvent.ERR_CHECKFAILED;

                case Pixela.DMx.DtvEvent.OnFinalizeError:
                    return WritingEvent.ERR_FINALIZEFAILED;

                case Pixela.DMx.DtvEvent.OnEncodeError:
                    return WritingEvent.ERR_ENCODEFAILED;

                case Pixela.DMx.DtvEvent.OnRecordError:
                    return WritingEvent.ERR_RECORDFAILED;

                case Pixela.DMx.DtvEvent.OnFinalizeComplete:
                    return WritingEvent.COMPLETED_FINALIZING;

                case Pixela.DMx.DtvEvent.OnRecordComplete:
                    return WritingEvent.COMPLETED_RECORDING;

                case Pixela.DMx.DtvEvent.OnContentVerificationError:
                    return WritingEvent.ERR_CONTENTVERIFICATION;

                case Pixela.DMx.DtvEvent.OnWriteStart:
                    return WritingEvent.START_WRITING;

                default:
                    return WritingEvent.ERR;
            }
        }

        /// <summary>
        /// 書き込みエラーコードをイベントに変換する。
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        private static WritingEvent TranslateWritingEvent(Pixela.DMx.Type.WritingErrorCode code)
        {
            // Used only for OnWriteError, with the error code taken from the event arguments.
            // Codes not listed are reported as ERR_WRITINGFAILED.
            switch (code)
            {
                case Pixela.DMx.Type.WritingErrorCode.WET_WRITECHECKFAILURE:
                    return WritingEvent.ERR_CHECKFAILED;

                case Pixela.DMx.Type.WritingErrorCode.WET_KEYNOTFOUND:
                    return WritingEvent.NOT_FOUND;

                case Pixela.DMx.Type.WritingErrorCode.WET_KEYNOTVALID:
                    return WritingEvent.NOT_VALID;

                case Pixela.DMx.Type.WritingErrorCode.WET_LIC_DL_ACT_OR_DECT:
                    return WritingEvent.ERR_TOKEN_USED;

                case Pixela.DMx.Type.WritingErrorCode.WET_LIC_603_DISABLE:
                    return WritingEvent.ERR_TOKEN_INVALID;

                case Pixela.DMx.Type.WritingErrorCode.WET_NO_USABLESTATUS:
                    return WritingEvent.ERR_NO_USABLE;

                case Pixela.DMx.Type.WritingErrorCode.WET_LIC_NOREBOUND:
                    return WritingEvent.ERR_NIAGENT;

                case Pixela.DMx.Type.WritingErrorCode.WET_LIC_NORMALERROR:
                    return WritingEvent.ERR_LICENSE;

                case Pixela.DMx.Type.WritingErrorCode.WET_LIC_AUTH_FAILE:
                    return WritingEvent.ERR_UNKNOWN;

                case Pixela.DMx.Type.WritingErrorCode.WET_NOOPERATION:
                case Pixela.DMx.Type.WritingErrorCode.WET_NOBEGINSESSION:
                case Pixela.DMx.Type.WritingErrorCode.WET_DISCNOTGOOD2GAL:
                case Pixela.DMx.Type.WritingErrorCode.WET_INVALIDSESION:
                case Pixela.DMx.Type.WritingErrorCode.WET_NOACTIVATEREQ:
                case Pixela.DMx.Type.WritingErrorCode.WET_NODESTRUCTION_LICENSE:
                    return WritingEvent.ERR_SESSION;

                case Pixela.DMx.Type.WritingErrorCode.WET_OUTOFDISCSPACE:
                    return WritingEvent.NO_SPACE;

                case Pixela.DMx.Type.WritingErrorCode.WET_WRITEFAILURE:
                    return WritingEvent.LOG_ERROR_WRITEFAILED;

                case Pixela.DMx.Type.WritingErrorCode.WET_DISCWRITEPROTECT:
                    return WritingEvent.ERR_WRITEPROTECT;

                default:
                    return WritingEvent.ERR_WRITINGFAILED;
            }
        }

        #endregion

        #region Privates.

        /// <summary>
        /// ドライブ一覧を返す。
        /// </summary>
        /// <returns>ドライブ一覧。</returns>
        private IList<Drive> EnumDrive() // Internal use only.
        {
            logger.Info(GetType().ToString() + ":"
                    + System.Reflection.MethodBase.GetCurrentMethod().Name + ":[IN]");

            // Drives are keyed by display name, so entries that share a name collapse into the
            // first one seen. A later duplicate's BD and DVD numbers are ignored.
            Dictionary<string, Drive> dic = new Dictionary<string, Drive>();
            // 画面に表示するためのドライブを検索する。
            IList<Pixela.DMx.DriveInfo> infos = this.writingControl.GetDriveInformation();

            foreach (Pixela.DMx.DriveInfo info in infos)
            {
                string driveName = string.Empty;
                // The name lookup always uses the DVD-VR drive number. InvalidOperationException
                // falls back to the drive letter, and access violations or unlisted exceptions
                // skip the drive. ArgumentOutOfRangeException leaves the name empty, so that drive
                // is still listed under an empty name.
                try
                {
                    driveName =
                        this.writingControl.GetDriveName(
                            Pixela.DMx.Type.MediumFormatType.DVDVR, info.DriveNumberForDVDVR);
                }
                catch (InvalidOperationException e)
                {
                    logger.Err(GetType().ToString() + ":"
                        + System.Reflection.MethodBase.GetCurrentMethod().Name + ":"
                        + "GetDriveName failed, Erorr = " + e.Message);
                    driveName = info.DriveLetter; // これで行こう。
                }
                catch (AccessViolationException e)
                {
                    logger.Err(GetType().ToString() + ":"
                      + System.Reflection.MethodBase.GetCurrentMethod().Name + ":"
                      + "GetDriveName failed, Erorr = " + e.Message);
                    continue;
                }
                catch (ArgumentOutOfRangeException e)
                {
                    logger.Err(GetType().ToString() + ":"
                      + System.Reflection.MethodBase.GetCurrentMethod().Name + ":"
                      + "GetDriveName failed, Erorr = " + e.Message);
                }
                catch (Exception e)
                {
                    logger.Err(GetType().ToString() + ":"
                      + System.Reflection.MethodBase.GetCurrentMethod().Name + ":"
                      + "GetDriveName failed, Erorr = " + e.Message);
                    continue;
                }
                logger.Err(GetType().ToString() + ":"
                    + System.Reflection.MethodBase.GetCurrentMethod().Name + ":"
                    + driveName + " found.");
                Drive drive;
                if (!dic.TryGetValue(driveName, out drive))
                {
                    drive = new Drive();
                    drive.Name = driveName;
                    drive.DriveLetter = info.DriveLetter;
                    // BdId and DvdId are set only for the matching capability. Otherwise they keep
                    // Drive's initial values, which SelectDriveAsync compares with -1.
                    if (info.CanWriteBDAV)
                    {
                        drive.BdId = (int)info.DriveNumberForBDAV;
                        drive.CanWriteBD = true;
                    }
                    if (info.CanWriteDVDVR)
                    {
                        drive.DvdId = (int)info.DriveNumberForDVDVR;
                        drive.CanWriteDVD = true;
                    }
                    dic.Add(driveName, drive);
                }
            }
            // The result is a fresh list of the dictionary's values, empty when the device reports
            // no drives or every drive was skipped.
            List<Drive> driveList = new List<Drive>();
            foreach (KeyValuePair<string, Drive> pair in dic)
            {
                driveList.Add(pair.Value);
            }
            logger.Info(GetType().ToString() + ":"
                    + System.Reflection.MethodBase.GetCurrentMethod().Name + ":[OUT]");
            return driveList;

        }

        /// <summary>
        /// Finalizes the disc with both flags false. ReceiveEvent calls it on the SDK event thread
        /// for OnWriteCheckComplete and OnRecordComplete, before any notification for those events,
        /// so an exception here prevents that notification.
        /// </summary>
        private void FinalizeDisc()
        {
            logger.Info(GetType().ToString() + ":"
                    + System.Reflection.MethodBase.GetCurrentMethod().Name + ":[IN]");
            this.writingControl.Finalize(false, false);
            logger.Info(GetType().ToString() + ":"
                    + System.Reflection.MethodBase.GetCurrentMethod().Name + ":[OUT]");
        }

        /// <summary>
        /// GetKeyStatus
        /// </summary>
        /// <param name="type"></param>
        /// <param name="bypass"></param>
        /// <returns></returns>
        private Pixela.DMx.Type.WritingErrorCode GetKeyStatus(DiscKeyType type, bool bypass,
            byte[] p1, byte[] p2,
            out DateTime? p3, out DateTime? p4, out TimeSpan? p5)
        {
            // The time outputs are always null; only the status returned by the handle carries
            // information.
            p3 = p4 = null;
            p5 = null;
            Pixela.DMx.Type.WritingErrorCode status;
            if (type == DiscKeyType.Manage)
            {
                status = this.writingControl.GetKeyStatus(
                    Pixela.DMx.Type.WritingKeyType.DRMControl, bypass);
            }
            else
            {
                status = this.writingControl.GetKeyStatus(
                        Pixela.DMx.Type.WritingKeyType.DTCP_IP, bypass);
            }

            return status;
        }

        /// <summary>
        /// SDKから通知されたイベントを処理する。
        /// </summary>
        /// <param name="dtvEventArgs"></param>
        private void ReceiveEvent(Pixela.DMx.DtvEventArgs dtvEventArgs)
        {
            // Runs on the thread that raised the SDK event. Each branch decides whether to
            // finalize, whether to clear isWriting and what to fire, and event firing goes through
            // ExecuteOnUIContext or FireEventOnUIContext.
            logger.Info(GetType().ToString() + ":"
                    + System.Reflection.MethodBase.GetCurrentMethod().Name + ":[IN]");
            Pixela.DMx.DtvEvent dtvEvent = dtvEventArgs.DtvEvent;
            logger.Info(GetType().ToString() + ":"
                    + System.Reflection.MethodBase.GetCurrentMethod().Name + ":dtvEvent = " + dtvEvent.ToString());
            switch (dtvEvent)
            {
                // Finalize completion and encode completion both end the write, so isWriting is
                // cleared in the same callback that fires the event.
                case Pixela.DMx.DtvEvent.OnFinalizeComplete:
                case Pixela.DMx.DtvEvent.OnEncodeComplete:
                    logger.Info(GetType().ToString() + ":"
                        + System.Reflection.MethodBase.GetCurrentMethod().Name + ":" + dtvEvent.ToString());
                    Task.Factory.ExecuteOnUIContext(() =>
                    {
                        this.isWriting = false;
                        FireEvent(WritingEventRaised,
                            new AsyncEventWithDataArgs<WritingEventData>(new WritingEventData(TranslateWritingEvent(dtvEvent), null)));
                    }, DispatcherPriority.Background);
                    break;

                // After the write check, the disc is finalized synchronously before the completion
                // is reported. If FinalizeDisc throws, neither the flag change nor the event
                // happens.
                case Pixela.DMx.DtvEvent.OnWriteCheckComplete:
                    logger.Info(GetType().ToString() + ":"
                        + System.Reflection.MethodBase.GetCurrentMethod().Name + ":" + dtvEvent.ToString());
                    this.FinalizeDisc();
                    Task.Factory.ExecuteOnUIContext(() =>
                    {
                        this.isWriting = false;
                        FireEvent(WritingEventRaised,
                            new AsyncEventWithDataArgs<WritingEventData>(new WritingEventData(TranslateWritingEvent(dtvEvent), null)));
                    }, DispatcherPriority.Background);
                    break;

                // Recording completion starts finalization but fires no event and leaves isWriting
                // set.
                case Pixela.DMx.DtvEvent.OnRecordComplete:
                    this.FinalizeDisc();
                    logger.Info(GetType().ToString() + ":"
                        + System.Reflection.MethodBase.GetCurrentMethod().Name + ":" + dtvEvent.ToString());
                    break;

                case Pixela.DMx.DtvEvent.NotifyFinalizerProgressStatus:
                case Pixela.DMx.DtvEvent.NotifyRecordProgressStatus:
                case Pixela.DMx.DtvEvent.NotifyEncodeProgressStatus:
                case Pixela.DMx.DtvEvent.NotifyAudioRecordProgressStatus:
                case Pixela.DMx.DtvEvent.NotifyFormatProgressStatus:
                case Pixela.DMx.DtvEvent.NotifyIndexingProgressStatus:
                    // A progress event is handled only when it has exactly two arguments: Args[0]
                    // is logged, and Args[1]'s text is parsed as the progress value. Any other
                    // count drops the event silently, and non-numeric text makes int.Parse throw.
                    if (dtvEventArgs.Args.Count == 2)
                    {
                        int progress = int.Parse(dtvEventArgs.Args[1].ToString());
                        logger.Info(GetType().ToString() + ":"
                            + System.Reflection.MethodBase.GetCurrentMethod().Name + ":"
                            + dtvEvent.ToString() + "[progress](" + dtvEventArgs.Args[0].ToString() + ") :"
                            + progress + "/100. \n");
                        FireEventOnUIContext(WritingEventRaised,
                            new AsyncEventWithDataArgs<WritingEventData>(new WritingEventData(TranslateWritingEvent(dtvEvent), progress)));
                    }
                    break;

                // Start and intermediate events are forwarded as-is and do not change isWriting.
                case Pixela.DMx.DtvEvent.OnWriteCheckStart:
                case Pixela.DMx.DtvEvent.OnFormatComplete:
                case Pixela.DMx.DtvEvent.OnRecordStart:
                case Pixela.DMx.DtvEvent.OnFinalizeStart:
                case Pixela.DMx.DtvEvent.NotifyQuantityOfErrors:
                case Pixela.DMx.DtvEvent.OnFormatStart:
                case Pixela.DMx.DtvEvent.NotifyErrorRatio:
                case Pixela.DMx.DtvEvent.OnMediumChanged:
                case Pixela.DMx.DtvEvent.OnWriteStart:
                case Pixela.DMx.DtvEvent.OnEncodeStart:
                    logger.Info(GetType().ToString() + ":"
                        + System.Reflection.MethodBase.GetCurrentMethod().Name + ":" + dtvEvent.ToString());
                    Task.Factory.ExecuteOnUIContext(() =>
                    {
                        FireEvent(WritingEventRaised,
                            new AsyncEventWithDataArgs<WritingEventData>(new WritingEventData(TranslateWritingEvent(dtvEvent), null)));
                    }, DispatcherPriority.Background);
                    break;

                case Pixela.DMx.DtvEvent.OnContentVerificationError:
                    // With at least four arguments, the URL, HTTP status and verification code are
                    // unpacked for the log only; the casts throw if the arguments have other
                    // types. In every case, ERR_CONTENTVERIFICATION is fired afterwards and
                    // isWriting is cleared.
                    if (dtvEventArgs.Args.Count >= 4)
                    {
                        string contentUrl = (string)dtvEventArgs.Args[1];
                        uint httpStatus = (uint)dtvEventArgs.Args[2];
                        Pixela.DMx.Type.ContentVerificationErrorCode verificationError =
                            (Pixela.DMx.Type.ContentVerificationErrorCode)dtvEventArgs.Args[3];
                        logger.Info(GetType().ToString() + ":"
                            + System.Reflection.MethodBase.GetCurrentMethod().Name
                            + ":ContentVerificationError occured, contentUrl = " + contentUrl
                            + ", HTTP Status = " + httpStatus.ToString()
                            + ", ContentVerificationErrorCode = " + verificationError.ToString());
                    }
                    else
                    {
                        logger.Info(GetType().ToString() + ":"
                            + System.Reflection.MethodBase.GetCurrentMethod().Name
                            + ":ContentVerificationError occured, args is not 4.");
                    }
                    logger.Info(GetType().ToString() + ":"
                        + System.Reflection.MethodBase.GetCurrentMethod().Name + ":" + dtvEvent.ToString());
                    Task.Factory.ExecuteOnUIContext(() =>
                    {
                        this.isWriting = false;
                        FireEvent(WritingEventRaised,
                            new AsyncEventWithDataArgs<WritingEventData>(new WritingEventData(TranslateWritingEvent(dtvEvent), null)));
                    }, DispatcherPriority.Background);
                    break;

                case Pixela.DMx.DtvEvent.OnWriteError:
                    // Only an OnWriteError with exactly two arguments is handled. Args[1] is
                    // translated through the error-code overload, so WET_OUTOFDISCSPACE becomes
                    // NO_SPACE. With any other count, nothing fires and isWriting stays set.
                    if (dtvEventArgs.Args.Count == 2)
                    {
                        Pixela.DMx.Type.WritingErrorCode errorCode = (Pixela.DMx.Type.WritingErrorCode)dtvEventArgs.Args[1];
                        logger.Info(GetType().ToString() + ":"
                            + System.Reflection.MethodBase.GetCurrentMethod().Name + ":"
                            + dtvEvent.ToString() + "(" + dtvEventArgs.Args[0].ToString() + ") :"
                            + errorCode.ToString() + "\n");
                        Task.Factory.ExecuteOnUIContext(() =>
                        {
                            this.isWriting = false;
                            FireEvent(WritingEventRaised,
                                new AsyncEventWithDataArgs<WritingEventData>(new WritingEventData(TranslateWritingEvent(errorCode), null)));
                        }, DispatcherPriority.Background);
                    }
                    break;

                case Pixela.DMx.DtvEvent.OnDownloadKeyPatchComplete:
                    // A key patch download result is handled only with exactly two arguments.
                    // Success leaves err null, each listed code gets its own WritingException, and
                    // user count exceeded or any unlisted code becomes ERR; WET_TIMEOUT, for
                    // example, becomes ERR_ECREQ. KeyStatusUpdated fires in every handled case.
                    if (dtvEventArgs.Args.Count == 2)
                    {
                        Exception err = null;
                        Pixela.DMx.Type.WritingErrorCode keyCode = (Pixela.DMx.Type.WritingErrorCode)dtvEventArgs.Args[1];
                        logger.Info(GetType().ToString() + ":"
                            + System.Reflection.MethodBase.GetCurrentMethod().Name
                            + ":DownloadKeyPatchComplete, " + dtvEvent.ToString()
                            + "(" + dtvEventArgs.Args[0].ToString() + ") :" + keyCode.ToString() + "\n");
                        switch (keyCode)
                        {
                            case Pixela.DMx.Type.WritingErrorCode.WET_PATCH_KEY_DL_DENY:
                                err = new WritingException(WritingEvent.PATCH_KEY_DL_DENY);
                                break;
                            case Pixela.DMx.Type.WritingErrorCode.WET_PATCH_KEY_BREAK:
                                err = new WritingException(WritingEvent.PATCH_KEY_BREAK);
                                break;
                            case Pixela.DMx.Type.WritingErrorCode.WET_PATCH_KEY_SERVER_PROCESS_DENY:
                                err = new WritingException(WritingEvent.PATCH_KEY_SERVER_PROCESS_DENY);
                                break;
                            case Pixela.DMx.Type.WritingErrorCode.WET_PATCH_KEY_DL_DENY_URLSTR_ERR:
                                err = new WritingException(WritingEvent.PATCH_KEY_DL_DENY_URLSTR_ERR);
                                break;
                            case Pixela.DMx.Type.WritingErrorCode.WET_PATCH_KEY_DL_DENY_SSL_ERR:
                                err = new WritingException(WritingEvent.PATCH_KEY_DL_DENY_SSL_ERR);
                                break;
                            case Pixela.DMx.Type.WritingErrorCode.WET_TIMEOUT:
                                err = new WritingException(WritingEvent.ERR_ECREQ);
                                break;
                            case Pixela.DMx.Type.WritingErrorCode.WET_LIC_DL_ACT_OR_DECT:
                                err = new WritingException(WritingEvent.ERR_TOKEN_USED);
                                break;
                            case Pixela.DMx.Type.WritingErrorCode.WET_LIC_AUTH_FAILE:
                                err = new WritingException(WritingEvent.ERR_UNKNOWN);
                                break;
                            case Pixela.DMx.Type.WritingErrorCode.WET_LIC_NORMALERROR:
                                err = new WritingException(WritingEvent.ERR_LICENSE);
                                break;
                            case Pixela.DMx.Type.WritingErrorCode.WET_LIC_NOREBOUND:
                                err = new WritingException(WritingEvent.ERR_NIAGENT);
                                break;
                            case Pixela.DMx.Type.WritingErrorCode.WET_LIC_603_DISABLE:
                                err = new WritingException(WritingEvent.ERR_TOKEN_INVALID);
                                break;
                            case Pixela.DMx.Type.WritingErrorCode.WET_NO_USABLESTATUS:
                                err = new WritingException(WritingEvent.ERR_NO_USABLE);
                                break;
                            case Pixela.DMx.Type.WritingErrorCode.WET_SUCCESS:
                                break;
                            case Pixela.DMx.Type.WritingErrorCode.WET_PATCH_KEY_USER_COUNT_EXCEED:
                            default:
                                err = new WritingException(WritingEvent.ERR);
                                break;
                        }
                        FireEventOnUIContext<AsyncEventWithNoDataArgs>(KeyStatusUpdated,
                            new AsyncEventWithNoDataArgs(err, false, null));
                    }
                    break;

                // Every event without its own case lands here. The error events OnWriteCheckError,
                // OnFormatError, OnFinalizeError, OnEncodeError and OnRecordError reach their ERR_
                // codes through this branch; events TranslateWritingEvent does not list become
                // ERR. All of them clear isWriting.
                default:
                    logger.Info(GetType().ToString() + ":"
                        + System.Reflection.MethodBase.GetCurrentMethod().Name + ":" + dtvEvent.ToString());
                    Task.Factory.ExecuteOnUIContext(() =>
                    {
                        this.isWriting = false;
                        FireEvent(WritingEventRaised,
                            new AsyncEventWithDataArgs<WritingEventData>(new WritingEventData(TranslateWritingEvent(dtvEvent), null)));
                    }, DispatcherPriority.Background);
                    break;
            }
            logger.Info(GetType().ToString() + ":"
                    + System.Reflection.MethodBase.GetCurrentMethod().Name + ":[OUT]");
        }

        #endregion
    }
}
