/*
 * Writes recorded content to NSM storage devices (SD cards and USB storage) through an SDK
 * device-control interface, and passes key-management calls to PxNsmKeyHelper. Initialize creates
 * an SDK device and keeps its id and control interface in fields. EnumerateDrivesAsync and
 * SelectDriveAsync list and select devices on a background task and report back through events on
 * the UI context. GetDiscInfo reads the selected device's capacity, file system and media type and
 * caches the result, which CalculateWritingSize and EstimateTime use. StartWriting parses and
 * protects the content, builds parameters in prepareWriting and starts the SDK write; SDK events
 * then reach ReceiveEvent and are raised as WritingEvent values. The writing flag, the cached
 * device list and the selected drive are shared by these paths, so GetDiscInfo needs a drive
 * chosen by SelectDriveAsync, and writing needs an initialized device.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Management;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using Obrinix.Common;
using Obrinix.Common.Exception;
using Obrinix.Common.Move;
using Obrinix.Common.Player;
using Obrinix.Common.Utility;
using Pixela.DMx;
using Pixela.DMx.Contents;
using Rt = Pixela.DMx.Type.DriveStatus;
using Nfo = Obrinix.Common.Move.SeeQVaultMediaInfo.FileSystemFormat;
using Nmft = Obrinix.Common.Move.SeeQVaultMediaInfo.NsmMediaType;
using NsmMediaType = Pixela.DMx.Type.NsmMediaType;
using MediumStatus = Pixela.DMx.Type.MediumStatus;
using NsmErrorCode = Pixela.DMx.Type.NsmErrorCode;
using WritingErrorCode = Pixela.DMx.Type.WritingErrorCode;
using ContentVerificationErrorCode = Pixela.DMx.Type.ContentVerificationErrorCode;

namespace Obrinix.Data.Agent
{
    /// <summary>
    /// SeeQVault (NSM) device writing agent.
    /// </summary>
    class PxSqvMoveAgent : ApplicationIoUtility, IDiscMoveAgent
    {
        private static ILogger logger = LoggerManager.Create(LoggerConfig.VndataagentLogger);

        /// <summary>
        /// 1Mbps (byte)  131,072
        /// </summary>
        private const int MegaBpsByByte = 1024 * 1024 / 8;

        /// <summary>
        /// 1Kbps (byte)  128
        /// </summary>
        private const int KiloBpsByByte = 1024 / 8;

        /// <summary>
        /// MiB
        /// </summary>
        private const ulong MiB = 1024 * 1024;

        /// <summary>
        /// GiB
        /// </summary>
        private const ulong GiB = 1024 * MiB;

        /// <summary>
        /// TiB
        /// </summary>
        private const ulong TiB = 1024 * GiB;

        /// <summary>
        /// WriteRator to SeeQVault HDD (320Mbps/8 byte)  41,943,040
        /// </summary>
        private const int WriteRateToSeeQVaultHDD = 320 * 1024 * 1024 / 8;

        /// <summary>
        /// WriteRator to SeeQVault SD (160Mbps/8 byte)   20,971,520
        /// </summary>
        private const int WriteRateToSeeQVaultSD = 160 * 1024 * 1024 / 8;
        /// <summary>
        /// NSM keypair helper.
        /// </summary>
        private PxNsmKeyHelper pxNsmKeyHelper = null;

        /// <summary>
        /// Device control interface.
        /// </summary>
        IDeviceControl iDeviceControl = null;

        /// <summary>
        /// NSM control interface.
        /// </summary>
        private INsmControl iNsmControl = null;

        /// <summary>
        /// Device id.
        /// </summary>
        private uint deviceId = 0;

        /// <summary>
        /// Cancellation token for enumeration.
        /// </summary>
        private CancellationTokenSource enumToken = null;

        /// <summary>
        /// Cancellation token for select drive.
        /// </summary>
        private CancellationTokenSource selectToken = null;

        /// <summary>
        /// Writing flug.
        /// </summary>
        private bool isWriting = false;

        /// <summary>
        /// Obtained device information list.
        /// </summary>
        private ReadOnlyCollection<NsmDeviceInfo> nsmDeviceInfoList = null;

        /// <summary>
        /// Target drive.
        /// blu-ray or SeeQVault
        /// </summary>
        private Drive selectedDrive = null;

        /// <summary>
        /// Raised on the UI context once for each enumeration that finishes without being
        /// cancelled. When enumeration failed, it carries an empty list rather than null, together
        /// with a WritingException(DriveNotFound).
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<IList<Drive>>> DriveEnumerated;

        /// <summary>
        /// Raised by SelectDriveAsync on the UI context after SelectNsmDevice. Any exception that
        /// call threw is attached to the event args instead of being thrown to the caller.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<DiscStatus>> DriveStatusChanged;

        /// <summary>
        /// Carries every writing outcome: progress, warnings and terminal events from ReceiveEvent,
        /// the Canceled/Completed pair from CancelWriting's failure path, and Done from CloseDisc.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<WritingEventData>> WritingEventRaised;

        /// <summary>
        /// Relayed unchanged from PxNsmKeyHelper onto the UI context by the handler attached in the
        /// constructor.
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<DiscKeyStatus>> KeyStatusLoaded;

        /// <summary>
        /// Relayed from the key helper's KeyStatusUpdated in the same way as KeyStatusLoaded.
        /// </summary>
        public event EventHandler<AsyncEventWithNoDataArgs> KeyStatusUpdated;

        /// <summary>
        /// Set to true once iNsmControl.StartWriting returns. It is cleared by a terminal SDK
        /// event, by a failed abort in CancelWriting, or by Initialize and Uninitialize.
        /// StartWriting refuses to start while it is true.
        /// </summary>
        public bool IsWriting { get { return this.isWriting; } }

        /// <summary>
        /// An enumeration counts as running while enumToken is non-null. Both
        /// CancelEnumerateDrivesAsync and the UI-side completion in EnumerateDrivesAsync set it
        /// back to null.
        /// </summary>
        private bool IsEnumerating { get { return null != this.enumToken; } }

        // WAのパラメータ。
        private Proxy waProxy = null;

        /// <summary>
        /// Selected disc information.
        /// </summary>
        private DiscInfo selectedDiscInfo = null; 

        /// <summary>
        /// Create an instance.
        /// </summary>
        /// <param name="deviceControl">IDeviceControl interface.</param>
        /// <param name="fireEvent">(using for asynchronous event firing.)</param>
        public PxSqvMoveAgent(IDeviceControl deviceControl, IFireEvent fireEvent)
            : base()
        {
            // The SDK event handler compares each event's AppData with deviceId when the event
            // arrives, not when the handler is attached. After Initialize, or after
            // SelectDriveAsync re-creates the device, only events for the current id reach
            // ReceiveEvent. Before Initialize, deviceId is 0.
            using (MethodInOut mio = new MethodInOut("[PxSqvMoveAgent] ctor"))
            {
                this.iDeviceControl = deviceControl;
                fireEvent.SdkEvent += (s, e) =>
                {
                    if (this.deviceId == (uint)e.AppData)
                    {
                        this.ReceiveEvent(e.Data);
                    }
                };
                // The key helper is created once per agent and kept for its lifetime. Its two key
                // events are forwarded to this agent's events of the same name through
                // FireEventOnUIContext.
                this.pxNsmKeyHelper = new PxNsmKeyHelper();
                this.pxNsmKeyHelper.KeyStatusLoaded +=
                    (s, e) => base.FireEventOnUIContext(this.KeyStatusLoaded, e);
                this.pxNsmKeyHelper.KeyStatusUpdated += 
                    (s, e) => base.FireEventOnUIContext(this.KeyStatusUpdated, e);

                mio.Result();
            }
        }
        /// <summary>
        /// Initialize process.
        /// </summary>
        /// <param name="proxy">Proxy settings.</param>
        public void Initialize(Proxy proxy = null)
        {
            // Stores the proxy so SelectDriveAsync can reuse it when it re-creates the device.
            // Then asks the SDK for a new NSM device, which fills both deviceId and iNsmControl.
            // Called without an argument, as EnumerateDrivesAsync does, it sets waProxy to null.
            using (MethodInOut mio = new MethodInOut("[PxSqvMoveAgent] Initialize"))
            {
                this.waProxy = proxy;

                using (MethodInOut m = new MethodInOut("[PxSqvMoveAgent] Initialize : [sdk] deviceControl.CreateNsmDevice()"))
                {
                    this.iDeviceControl.CreateNsmDevice(
                        out this.deviceId,
                        PxUtility.GetProxy(proxy),
                        out this.iNsmControl);
                    m.Result(this.deviceId.ToString());
                }

                // A newly created device starts with the writing flag cleared, whatever state the
                // previous device was in.
                this.isWriting = false;

                mio.Result();
            }
        }
        /// <summary>
        /// Uninitialize process.
        /// </summary>
        public void Uninitialize()
        {
            // Deletes the SDK device by its current id, then drops the control interface and
            // resets the id to 0. A later EnumerateDrivesAsync sees iNsmControl as null and
            // initializes again.
            using (MethodInOut mio = new MethodInOut("[223039][PxSqvMoveAgent] Uninitialize()"))
            {
                using (MethodInOut m = new MethodInOut("[223039][PxSqvMoveAgent] Uninitialize() : [sdk] deviceControl.DeleteDevice({0})", this.deviceId))
                {
                    this.iDeviceControl.DeleteDevice(this.deviceId);
                    m.Result();
                }

                this.iNsmControl = null;
                this.deviceId = 0;
                this.isWriting = false;

                mio.Result();
            }
        }
        /// <summary>
        /// Enumerates the drive asynchronously.
        /// Should switch BG/UI thread by self.
        /// </summary>
        public void EnumerateDrivesAsync()
        {
            // Creates the device on first use, then runs EnumDrive on a background task and raises
            // DriveEnumerated on the UI context. A call made while an earlier run is still pending
            // returns without starting another.
            using (MethodInOut mio = new MethodInOut("[PxSqvMoveAgent] EnumerateDrivesAsync"))
            {
                if (null == this.iNsmControl)
                {
                    this.Initialize();
                }

                if (this.IsEnumerating)
                {
                    mio.Result("already executed.");
                    return;
                }

                this.enumToken = new CancellationTokenSource();
                // 所持情報の更新は、時間がかかる場合がある為、BGで処理する。
                Task.Factory.ExecuteStartNew(
                    () =>
                    {
                        using (MethodInOut m = new MethodInOut("[PxSqvMoveAgent] EnumerateDrivesAsync : ExecuteStartNew"))
                        {
                            OBRINIXUtil.SetCurrentThreadCultureInfo();
                            Exception exception = null;
                            IList<Drive> drives = null;
                            // Only InvalidOperationException from EnumDrive is turned into a
                            // DriveNotFound error. In that case the list stays null and is
                            // replaced by an empty list before the event is raised.
                            try
                            {
                                drives = this.EnumDrive();
                            }
                            catch (InvalidOperationException ex)
                            {
                                m.Error(ex, "error occured at this.EnumDrive()");
                                exception = new WritingException(WritingEvent.DriveNotFound);
                            }

                            Task.Factory.ExecuteOnUIContext(
                                () =>
                                {
                                    using (MethodInOut inm = new MethodInOut("[PxSqvMoveAgent] EnumerateDrivesAsync : ExecuteOnUIContext"))
                                    {
                                        // Reads the field rather than a captured copy.
                                        // CancelEnumerateDrivesAsync sets enumToken to null, so a
                                        // cancelled run arrives here with null and raises no
                                        // event. Both branches clear the field, so the next call
                                        // can start a new enumeration.
                                        if (null == enumToken || enumToken.IsCancellationRequested)
                                        {
                                            this.enumToken = null;
                                            inm.Info("cancel");
                                        }
                                        else
                                        {
                                            this.enumToken = null;
                                            if (null == drives)
                                                drives = new List<Drive>();
                                            this.FireEvent(this.DriveEnumerated, new AsyncEventWithDataArgs<IList<Drive>>(drives, exception, false, "NSM", null));
                                        }

                                        inm.Result();
                                    }
                                },
                                DispatcherPriority.Background);

                            m.Result();
                        }
                    },
                    this.enumToken.Token);

                mio.Result();
            }
        }

        /// <summary>
        /// Cancels the process of the device enumeration asynchronously.
        /// </summary>
        public void CancelEnumerateDrivesAsync()
        {
            // Signals cancellation and clears the field at once. IsEnumerating turns false
            // immediately, and the pending UI callback sees null and stays silent.
            using (MethodInOut mio = new MethodInOut("[PxSqvMoveAgent] CancelEnumerateDrivesAsync"))
            {
                // cancel token
                if (this.IsEnumerating)
                {
                    this.enumToken.Cancel();
                    this.enumToken = null;
                }

                mio.Result();
            }
        }

        /// <summary>
        /// Selects the drive asynchronously.
        /// </summary>
        /// <param name="drive">Target drive.</param>
        public void SelectDriveAsync(Drive drive)
        {
            // drive must be non-null, since its fields are read for the log before anything else.
            // Selection runs on a background task and reports through DriveStatusChanged. The
            // passed Drive object is updated in place with the matching device's UniqueId and kept
            // as selectedDrive for GetDiscInfo.
            using (MethodInOut mio = new MethodInOut("[PxSqvMoveAgent] SelectDriveAsync(Drive=[DriveLetter={0}, SeeQVaultDeviceId={1}, Name={2}])",
                drive.DriveLetter, drive.SeeQVaultDeviceId, drive.Name))
            {
                if (null != this.selectToken)
                {
                    mio.Result("already executed.");
                    return;
                }

                Task.Factory.ExecuteStartNew(
                    () =>
                    {
                        using (MethodInOut m = new MethodInOut("[PxSqvMoveAgent] SelectDriveAsync - ExecuteStartNew"))
                        {
                            OBRINIXUtil.SetCurrentThreadCultureInfo();

                            // BD-Driveの場合は、一度削除して再生成する。
                            if (0 == drive.SeeQVaultDeviceId &&
                                null != this.nsmDeviceInfoList &&
                                0 < this.nsmDeviceInfoList.Count &&
                                0 == this.nsmDeviceInfoList[0].UniqueId)
                            {
                                // Runs only when the drive's SeeQVaultDeviceId is 0 and the first
                                // cached device also has UniqueId 0. The current device is deleted
                                // and a new one created with the stored waProxy. This gives a new
                                // deviceId and iNsmControl, so later SDK events are matched
                                // against the new id.
                                using (MethodInOut m1 = new MethodInOut("[PxSqvMoveAgent] SelectDriveAsync - ExecuteStartNew : [sdk] iDeviceControl.DeleteDevice({0})", this.deviceId))
                                {
                                    // DeleteDeviceを行うことで、SelectDeviceを行う事が出来る。
                                    this.iDeviceControl.DeleteDevice(this.deviceId);
                                    m1.Result();
                                }

                                using (MethodInOut m1 = new MethodInOut("[PxSqvMoveAgent] SelectDriveAsync - ExecuteStartNew : [sdk] iDeviceControl.CreateNsmDevice()"))
                                {
                                    this.iDeviceControl.CreateNsmDevice(
                                    out this.deviceId,
                                    PxUtility.GetProxy(this.waProxy),
                                    out this.iNsmControl);

                                    m1.Result(this.deviceId.ToString());
                                }
                            }

                            using (MethodInOut inm = new MethodInOut("PxSqvMoveAgent] SelectDriveAsync - ExecuteStartNew : [sdk] iNsmControl.GetAllDevicesInfo()"))
                            {
                                // Refreshes the cached device list from the control interface,
                                // which may have just been re-created. GetDiscInfo and EnumDrive
                                // also replace this cache.
                                this.nsmDeviceInfoList = iNsmControl.GetAllDevicesInfo();
                                inm.Result(string.Format("nsmDeviceInfoList.Count={0}", this.nsmDeviceInfoList == null ? "null" : this.nsmDeviceInfoList.Count.ToString()));
                            }

                            if (null != this.nsmDeviceInfoList)
                            {
                                foreach (NsmDeviceInfo info in this.nsmDeviceInfoList)
                                {
                                    m.Info("[nsmDeviceInfoList][item] FileSystem={0}, UniqueId={1}, DriveLetter={2}",
                                            info.FileSystem, info.UniqueId, info.DriveLetter);

                                    // A device matches when its drive letter or its UniqueId, as
                                    // text, equals drive.DriveLetter; EnumDrive stores the
                                    // UniqueId there for XFS, ext4 and UFS2 devices. Example: such
                                    // a device with UniqueId 7 was listed with DriveLetter "7" and
                                    // matches here. The first match wins; if none matches,
                                    // SeeQVaultDeviceId keeps its old value.
                                    if (info.DriveLetter.ToString() != drive.DriveLetter &&
                                        info.UniqueId.ToString() != drive.DriveLetter)
                                        continue;

                                    // SeeQVaultの場合は、削除/再作成するため、デバイスIdは一致しない。
                                    // そのため、取得したデバイスから探して置き換える必要が有る。
                                    drive.SeeQVaultDeviceId = info.UniqueId;
                                    m.Info("set drive.SeeQVaultDeviceId={0}", drive.SeeQVaultDeviceId);
                                    break;
                                }
                            }

                            // Kept even when no device matched, so GetDiscInfo later searches the
                            // list by this drive's DriveLetter.
                            this.selectedDrive = drive;

                            // ドライブの選択
                            Exception error = null;
                            Rt status = 0;
                            // Any exception from SelectNsmDevice is logged and handed to
                            // DriveStatusChanged instead of being thrown. Callers learn of a
                            // failed selection only through the event's error.
                            try
                            {
                                using (MethodInOut inm = new MethodInOut("[PxSqvMoveAgent][sdk] this.iNsmControl.SelectNsmDevice({0})", this.selectedDrive.SeeQVaultDeviceId))
                                {
                                    this.iNsmControl.SelectNsmDevice(this.selectedDrive.SeeQVaultDeviceId);
                                    inm.Result();
                                }
                            }
                            catch (Exception ex)
                            {
                                mio.Error(ex);
                                error = ex;
                            }

                            Task.Factory.ExecuteOnUIContext(
                                () =>
                                {
                                    using (MethodInOut inm = new MethodInOut("[PxSqvMoveAgent] SelectDriveAsync - ExecuteOnUIContext : {0}, {1}",
                                        status,
                                        error == null ? "no error" : "error"))
                                    {
                                        this.FireEvent(
                                            this.DriveStatusChanged,
                                            new AsyncEventWithDataArgs<DiscStatus>(TranslateDiscStatus(status), error, false, "NSM", null));
                                        inm.Result();
                                    }
                                },
                                DispatcherPriority.Background);

                            m.Result();
                        }
                    });

                mio.Result();
            }
        }

        /// <summary>
        /// Disc情報を取得する。
        /// </summary>
        /// <returns>DiscInfo情報</returns>
        public DiscInfo GetDiscInfo()
        {
            // Refreshes the device list on the calling thread and finds the entry for
            // selectedDrive. Builds a DiscInfo whose SeeQVault part holds capacity, free space,
            // file system, media type, write protection, display name and the space used under the
            // SQV folder. Any exception leaves the result null. The result, null or not, replaces
            // selectedDiscInfo, which CalculateWritingSize reads.
            using (MethodInOut mio = new MethodInOut("[PxSqvMoveAgent] GetDiscInfo"))
            {
                DiscInfo info = null;

                try
                {
                    using (MethodInOut m = new MethodInOut("[PxSqvMoveAgent] GetDiscInfo : [sdk] iNsmControl.GetAllDevicesInfo()"))
                    {
                        this.nsmDeviceInfoList = iNsmControl.GetAllDevicesInfo();
                        m.Result(string.Format("nsmDeviceInfoList.Count={0}", this.nsmDeviceInfoList == null ? "null" : this.nsmDeviceInfoList.Count.ToString()));
                    }

                    if (null != this.nsmDeviceInfoList)
                    {
                        // Uses the same rule as SelectDriveAsync, letter or UniqueId text. Devices
                        // without a Windows drive letter were listed under their UniqueId.
                        var target = this.nsmDeviceInfoList.FindMatched(
                            item => item.DriveLetter.ToString() == this.selectedDrive.DriveLetter ||
                                    item.UniqueId.ToString() == this.selectedDrive.DriveLetter);

                        // File systems outside the six handled cases stay Unknown. With Unknown,
                        // CalculateWritingSize keeps its exFAT allocation unit.
                        Nfo fsFormat = Nfo.Unknown;
                        switch (target.FileSystem)
                        {
                            case Pixela.DMx.Type.FilesystemFormat.FAT32:
                                fsFormat = Nfo.Fat32;
                                break;
                            case Pixela.DMx.Type.FilesystemFormat.NTFS:
                                fsFormat = Nfo.Ntfs;
                                break;
                            case Pixela.DMx.Type.FilesystemFormat.ExFAT:
                                fsFormat = Nfo.ExFat;
                                break;
                            case Pixela.DMx.Type.FilesystemFormat.XFS:
                                fsFormat = Nfo.Xfs;
                                break;
                            case Pixela.DMx.Type.FilesystemFormat.Ext4:
                                fsFormat = Nfo.Ext4;
                                break;
                            case Pixela.DMx.Type.FilesystemFormat.UFS2:
                                fsFormat = Nfo.UnixFileSystem2;
                                break;
                        }

                        // Only SD and USB media get a disc type: SD maps to SeeQVaultSd and USB to
                        // SeeQVaultHdd. Any other media type leaves DiscType.Unknown and media
                        // type None.
                        DiscType discType = DiscType.Unknown;
                        Nmft nmType = Nmft.None;
                        switch (target.MediaType)
                        {
                            case Pixela.DMx.Type.NsmMediaType.SD:
                                nmType = Nmft.Sd;
                                discType = DiscType.SeeQVaultSd;
                                break;
                            case Pixela.DMx.Type.NsmMediaType.USB:
                                nmType = Nmft.Usb;
                                discType = DiscType.SeeQVaultHdd;
                                break;
                        }

                        // 全体サイズをもとめる。
                        ulong allSize = 0;
                        // Measures the space used under the SQV folder at the device's drive
                        // letter, rounded per file to the allocation unit. A missing folder or any
                        // failure here is only logged, leaves the size at 0 and does not fail
                        // GetDiscInfo.
                        try
                        {
                            var path = string.Format("{0}:\\SQV", target.DriveLetter);
                            if (Directory.Exists(path))
                            {
                                long allocationUnit = this.getAllocationUnitSize(target);
                                allSize = getFolderSize(new DirectoryInfo(path), allocationUnit);
                            }
                        }
                        catch (Exception e)
                        {
                            mio.Error(e, "getFolderSize");
                        }

                        var sqvInfo = new SeeQVaultMediaInfo(
                            target.DriveLetter,
                            target.UniqueId,
                            target.TotalByteSize,
                            target.FreeByteSize,
                            fsFormat,
                            nmType,
                            target.IsWriteProtected,
                            this.getMediumName(target),
                            allSize);

                        // Only free space, capacity and the SeeQVault info carry device data; the
                        // medium status is NoInformation and the numeric fields are zero.
                        // Consumers must read device details from the SeeQVault part of this
                        // DiscInfo.
                        info = new DiscInfo(
                            discType,
                            DiscInfo.MediumStatus.NoInformation,
                            0,
                            false,
                            true,
                            sqvInfo.FreeSpace,
                            sqvInfo.Capacity,
                            0,
                            0,
                            0,
                            0,
                            0,
                            0,
                            0,
                            0,
                            0,
                            sqvInfo);
                    }
                }
                catch (Exception ex)
                {
                    mio.Error(ex);
                }

                this.selectedDiscInfo = info;

                mio.Result();
                return info;
            }
        }

        /// <summary>
        /// Recursively sums the on-disk size of every file under di, rounding each file length up
        /// to whole allocation units. With a 4096-byte unit, a 10,000-byte file counts as
        /// (10000/4096+1)*4096 = 12,288 bytes, an 8,192-byte file stays 8,192 and an empty file
        /// counts 0. A failure on one file, including the divide-by-zero a zero unit raises, skips
        /// only that file. A failure listing a directory keeps what was already summed.
        /// </summary>
        private ulong getFolderSize(DirectoryInfo di, long allocationUnitSize)
        {
            using (MethodInOut mio = new MethodInOut("[220925]getFolderSize({0})", di.FullName))
            {
                ulong ret = 0;
                try
                {
                    // ファイルを列挙
                    foreach (var f in di.GetFiles())
                    {
                        try
                        {
                            ret += (ulong)((f.Length % allocationUnitSize == 0) ? f.Length : ((f.Length / allocationUnitSize) + 1) * allocationUnitSize);
                        }
                        catch (Exception e)
                        {
                            mio.Error(e, "file");
                        }
                    }
                    // ディレクトリ列挙
                    foreach (var d in di.GetDirectories())
                    {
                        ret += this.getFolderSize(d, allocationUnitSize);
                    }
                }
                catch (Exception e)
                {
                    mio.Error(e);
                }
                mio.Result(ret.ToString());
                return ret;
            }
        }

        /// <summary>
        /// Picks the cluster size getFolderSize rounds to. It is 4096 when no device info is given;
        /// otherwise it is the volume's BlockSize from WMI, or the file-system default from
        /// getDefaultAllocationUnitSize when WMI returns a negative value. The log shows the result
        /// in KiB, so 65536 appears as 64KiB.
        /// </summary>
        private long getAllocationUnitSize(NsmDeviceInfo deviceInfo)
        {
            using (MethodInOut mio = new MethodInOut("getAllocationUnitSize()"))
            {
                long unit = (deviceInfo == null) ? 4096 : this.getAllocationUnitSizeByWMI(deviceInfo);
                if (unit < 0)
                {   // 取得に失敗。
                    unit = this.getDefaultAllocationUnitSize(deviceInfo);
                }

                mio.Result(string.Format("{0}KiB", unit / 1024));
                return unit;
            }
        }

        /// <summary>
        /// Queries Win32_Volume for the volume mounted at the device's drive letter and returns the
        /// BlockSize of the first matching object. Returns -1 when the letter is not a single
        /// letter, when no volume matches, or when the query or the parse throws.
        /// </summary>
        private long getAllocationUnitSizeByWMI(NsmDeviceInfo deviceInfo)
        {
            using (MethodInOut mio = new MethodInOut("getAllocationUnitSizeByWMI({0})", deviceInfo.DriveLetter))
            {
                long allocationUnit = -1;
                try
                {
                    var letter = deviceInfo.DriveLetter.ToString();
                    // The single-letter check means only a value such as E is placed into the WQL
                    // string, with a colon appended.
                    if (1 == letter.Length && char.IsLetter(letter[0]))
                    {
                        var query = "SELECT * FROM Win32_Volume Where DriveLetter = '" + letter + ":'";
                        using (var mos = new ManagementObjectSearcher("root\\CIMV2", query))
                        using (var moc = mos.Get())
                        {
                            foreach (ManagementObject mo in moc)
                            {
                                // BlockSize is parsed as an int and then widened to long; the
                                // break keeps only the first volume's value.
                                allocationUnit = int.Parse(mo.GetPropertyValue("BlockSize").ToString());
                                mo.Dispose();
                                break;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    mio.Error(e);
                }

                mio.Result(allocationUnit.ToString());
                return allocationUnit;
            }
        }

        /// <summary>
        /// アロケーションユニットのデフォルト値を取得する。
        /// </summary>
        /// <param name="deviceInfo">デバイス情報</param>
        /// <returns>アロケーションユニット情報</returns>
        private long getDefaultAllocationUnitSize(NsmDeviceInfo deviceInfo)
        {
            // Estimates the cluster size from file system and total size, using multiples of the
            // 4096-byte Ext4 constant. The starting value of 4096 is kept for Ext4, UFS2, any
            // unlisted file system, and for size ranges below the first threshold of each case.
            using (MethodInOut mio = new MethodInOut("getAllocationUnitSizeByWMI([{0}:, {1}, {2}])",
                deviceInfo.DriveLetter, deviceInfo.FileSystem, deviceInfo.TotalByteSize))
            {
                long allocationUnit = (long)AllocationUnitSize.Ext4;
                switch (deviceInfo.FileSystem)
                {
                    // FAT32
                    // - 8GB～16GB : 8KB
                    // - 16GB～32GB : 16KB
                    case Pixela.DMx.Type.FilesystemFormat.FAT32:
                        // Example: a 20 GiB FAT32 card is at least 16 GiB and gets 4096*4 =
                        // 16,384. A 10 GiB card gets 8,192, and anything under 8 GiB keeps 4,096.
                        if (16 * GiB <= deviceInfo.TotalByteSize)
                        {
                            allocationUnit = (long)AllocationUnitSize.Ext4 * 4;
                        }
                        else if (8 * GiB <= deviceInfo.TotalByteSize)
                        {
                            allocationUnit = (long)AllocationUnitSize.Ext4 * 2;
                        }
                        break;
                    // NTFS
                    // - 4,096 バイト + 512 バイト
                    //      <= サイズ < 16 TB - 64 KB
                    case Pixela.DMx.Type.FilesystemFormat.NTFS:
                        // Thresholds are checked from the largest down, so the first match is the
                        // biggest applicable unit. 20 TiB gives 4096*2 = 8,192, 100 TiB gives
                        // 4096*8 = 32,768, and 128 TiB or more gives 65,536. Volumes under 16 TiB
                        // keep 4,096.
                        if (128 * TiB <= deviceInfo.TotalByteSize)
                        {
                            allocationUnit = (long)AllocationUnitSize.Ext4 * 16;
                        }
                        else if (64 * TiB <= deviceInfo.TotalByteSize)
                        {
                            allocationUnit = (long)AllocationUnitSize.Ext4 * 8;
                        }
                        else if (32 * TiB <= deviceInfo.TotalByteSize)
                        {
                            allocationUnit = (long)AllocationUnitSize.Ext4 * 4;
                        }
                        else if (16 * TiB <= deviceInfo.TotalByteSize)
                        {
                            allocationUnit = (long)AllocationUnitSize.Ext4 * 2;
                        }
                        break;
                    // exFAT
                    // - 256MB～32GB : 32KB
                    // - 32GB～ : 128KB
                    case Pixela.DMx.Type.FilesystemFormat.ExFAT:
                        // From 32 GiB the exFAT constant 131,072 is used. Between 256 MiB and 32
                        // GiB the unit is 4096*8 = 32,768, and below 256 MiB it stays 4,096.
                        if (32 * GiB <= deviceInfo.TotalByteSize)
                        {
                            allocationUnit = (long)AllocationUnitSize.ExFat;
                        }
                        else if (256 * MiB <= deviceInfo.TotalByteSize)
                        {
                            allocationUnit = (long)AllocationUnitSize.Ext4 * 8;
                        }
                        break;
                    // XFS
                    // ブロックサイズ : 512 b から 64 KiB
                    case Pixela.DMx.Type.FilesystemFormat.XFS:
                        // XFS takes the fixed 65,536 constant regardless of size.
                        allocationUnit = (long)AllocationUnitSize.Xfs;
                        break;
                    // EXT4
                    // - 4,096 バイト (デフォルト)
                    case Pixela.DMx.Type.FilesystemFormat.Ext4:
                        allocationUnit = (long)AllocationUnitSize.Ext4;
                        break;
                }

                mio.Result(allocationUnit.ToString());
                return allocationUnit;
            }
        }

        /// <summary>
        /// WB毎のAPI
        /// </summary>
        /// <param name="records"></param>
        public void SetupContents(IList<Record> records)
        {
            // Parses each record's content ahead of writing and skips records already parsed. A
            // DMxInternalException for one record is logged and the loop continues. records must
            // be non-null, since only the log message handles null. Each PlayItem must be a
            // CdsObject or the cast throws.
            using (MethodInOut mio = new MethodInOut("[PxSqvMoveAgent] SetupContents : records.Count={0}", records == null ? "(null)" : records.Count.ToString()))
            {
                foreach (var r in records)
                {
                    var cds = (CdsObject)r.PlayObject.PlayItem;

                    if (!LocalContentsControl.Instance.HasParsedLocalContentInfo(cds))
                    {
                        try
                        {
                            using (MethodInOut inm = new MethodInOut("[PxSqvMoveAgent] SetupContents : [sdk] LocalContentsControl.Instance.ParseLocalContent({0}, false)", cds.Dc_title))
                            {
                                // Passes false as the second argument, whereas StartWriting passes
                                // true for the same call.
                                LocalContentsControl.Instance.ParseLocalContent(cds, false);
                                inm.Result();
                            }
                        }
                        catch (DMxInternalException ex)
                        {
                            mio.Error(ex, "ParseLocalContent()");
                        }
                    }
                    else
                    {
                        mio.Info(cds.Dc_title + " is already parsed.");
                    }
                }
                mio.Result();
            }
        }

        /// <summary>
        /// サムネイルをスクランブルする。
        /// </summary>
        /// <param name="src">Byte型データ</param>
        /// <returns>Stream型データ</returns>
        private Stream convertThumb(byte[] src)
        {
            // Builds the thumbnail stream for the writing parameters. The source image is scaled
            // to 416x240 with bicubic interpolation and encoded as JPEG at quality 30, then 20,
            // then 10. The first encoding of at most 16,380 bytes is scrambled and returned. Null
            // input, no JPEG encoder, an image still too large at quality 10, or any exception
            // gives null; exceptions are only logged.
            using (MethodInOut mio = new MethodInOut("[PxSqvMoveAgent] convertThumb()"))
            {
                Stream dst = null;
                if (null != src)
                {
                    try
                    {
                        var encoder = GetEncoderInfo("image/jpeg");
                        if (null != encoder)
                        {
                            Bitmap bmp = new Bitmap(416, 240); //w416h240(DLNA スペック)
                            Graphics g = Graphics.FromImage(bmp);
                            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                            g.DrawImage(System.Drawing.Image.FromStream(new MemoryStream(src)), 0, 0, bmp.Width, bmp.Height);
                            for (var quality = 30L; 0 < quality; quality -= 10L)
                            {
                                // Save the bitmap as a JPEG file with quality level.
                                EncoderParameters encParams = new EncoderParameters(1);
                                EncoderParameter encParam = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, quality);
                                encParams.Param[0] = encParam;
                                // メモリストリームにbmp画像を保存。
                                MemoryStream ms = new MemoryStream();
                                bmp.Save(ms, encoder, encParams);
                                // バイト配列にストリームデータを挿入。
                                byte[] ary = ms.ToArray();
                                // The 16,380-byte limit decides the quality. If quality 30 gives
                                // 18,000 bytes and quality 20 gives 12,000, the loop stops at 20.
                                // CalculateWritingSize adds the same 16,380 to its estimate.
                                if (null != ary && 0 < ary.Length && ary.Length <= 16380)
                                {
                                    mio.Info("Encoder.Quality={0} data.Length={1}", quality, ary.Length);
                                    // Initialize.
                                    AesCryptoServiceProvider aes = new AesCryptoServiceProvider()
                                    {
                                        BlockSize = 128,
                                        KeySize = 128,
                                        Mode = CipherMode.CBC,
                                        IV = new byte[]
                                        {
                                        0x07, 0x93, 0x04, 0x9e,
                                        0xe7, 0x8a, 0x4c, 0x4b,
                                        0xb3, 0x46, 0x77, 0x68,
                                        0xfc, 0xe2, 0x31, 0x44,
                                        },
                                        Padding = PaddingMode.Zeros,
                                        Key = new byte[]
                                        {
                                        0x00, 0x00, 0x00, 0x00,
                                        0x00, 0x00, 0x00, 0x00,
                                        0x00, 0x00, 0x00, 0x00,
                                        0x00, 0x00, 0x00, 0x00,
                                        },
                                    };
                                    // Only whole 16-byte blocks are encrypted, with AES-128 in CBC
                                    // mode under the fixed IV and key set above. Trailing bytes
                                    // that do not fill a block are copied unchanged. Example:
                                    // 10,005 bytes gives finalBlockSize 10,000, so 10,000 bytes
                                    // are encrypted and the last 5 stay plain, and the output
                                    // keeps the JPEG's length.
                                    ICryptoTransform encryptor = aes.CreateEncryptor();
                                    try
                                    {
                                        // Transform.
                                        var finalBlockSize = ary.Length / 16 * 16;
                                        byte[] enc = encryptor.TransformFinalBlock(ary, 0, finalBlockSize);
                                        if (ary.Length == finalBlockSize)
                                        {
                                            dst = new MemoryStream(enc);
                                        }
                                        else
                                        {
                                            byte[] data = new byte[ary.Length];
                                            enc.CopyTo(data, 0);
                                            for (int i = finalBlockSize; i < data.Length; ++i)
                                            {
                                                data[i] = ary[i];
                                            }
                                            dst = new MemoryStream(data);
                                        }
                                        // Leaves the quality loop after the first size that fits,
                                        // so lower qualities are tried only when a higher one was
                                        // too large.
                                        break;
                                    }
                                    finally
                                    {
                                        encryptor.Dispose();
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        LogUtil.WriteInfo(string.Format("[PxSqvMoveAgent] convertThumb {0}", e));
                    }
                }
                mio.Result(dst == null ? "dst is null" : string.Empty);
                return dst;
            }
        }

        /// <summary>
        /// 拡張子毎にエンコードの情報の取得
        /// </summary>
        /// <param name="mimeType"></param>
        /// <returns>エンコード情報</returns>
        private static ImageCodecInfo GetEncoderInfo(string mimeType)
        {
            // Returns the first installed image encoder whose MIME type equals mimeType exactly.
            // Returns null when none matches or when listing encoders throws; convertThumb then
            // produces no thumbnail.
            ImageCodecInfo ret = null;

            try
            {
                foreach (ImageCodecInfo encoder in ImageCodecInfo.GetImageEncoders())
                {
                    if (encoder.MimeType == mimeType)
                    {
                        ret = encoder;
                        break;
                    }
                }
            }
            catch (Exception)
            {

            }
            return ret;
        }

        /// <summary>
        /// Starts the recording asynchronously.
        /// </summary>
        /// <param name="targets">Target Record.</param>
        /// <param name="chapters">Chapters for chapter information.</param>
        /// <exception cref="WritingException">情報取得失敗等で再生不可能な状態</exception>
        /// <exception cref="WritingException">途中キャンセルでストップした場合</exception>
        /// <exception cref="WritingException">アンマウント・データストレージの接続解除でストップした場合</exception>
        public void StartWriting(
            Record targets,
            ulong[] chapters,
            bool isFormat = false,
            ContentQuality quality = ContentQuality.Auto,
            int videoBitrate = 9300,
            EncodeType encodeType = EncodeType.Uncompressed)
        {
            // Runs the whole start sequence on the caller's thread: optional format, content
            // parse, protection setup, parameter preparation, then the SDK start. Progress and the
            // end of the write arrive later through ReceiveEvent. The writing flag is set only
            // after iNsmControl.StartWriting returns, so any exception on the way leaves the agent
            // not writing.
            using (MethodInOut mio = new MethodInOut("[PxSqvMoveAgent] StartWriting : {0}, {1}, {2}, {3}, {4}",
                targets.id,
                null == chapters ? "chapters is null" : string.Format("chapters.Length={0}", chapters.Length),
                isFormat,
                quality,
                encodeType))
            {
                // A second start while a write is in progress is rejected with AlreadyStarted
                // before anything touches the device.
                if (this.IsWriting)
                {
                    mio.Info("this.IsWriting is true. (WritingEvent.AlreadyStarted)");
                    throw new WritingException(WritingEvent.AlreadyStarted);
                }

                // フォーマット。
                if (isFormat)
                {
                    // Format failures are logged and not rethrown, so the start sequence continues
                    // regardless of the format result.
                    using (MethodInOut m = new MethodInOut("[PxSqvMoveAgent] StartWriting : [sdk] iNsmControl.FormatNsm()"))
                    {
                        try
                        {
                            this.iNsmControl.FormatNsm();
                        }
                        catch (Exception ex)
                        {
                            m.Error(ex, "iNsmControl.FormatNsm()");
                        }

                        m.Result();
                    }
                }

                // コンテンツの解析。
                CdsObject cds = (CdsObject)targets.PlayObject.PlayItem;
                // A parse failure is rethrown as InvalidOperationException, not WritingException.
                // Callers must handle both types.
                if (!LocalContentsControl.Instance.HasParsedLocalContentInfo(cds))
                {   // IsProtectedContent() よりも先にしないと、Resが0件で、コンテンツを解析つかむ前提条件が
                    // 崩壊して、Invalid Order が出るため。
                    try
                    {
                        using (MethodInOut m = new MethodInOut("[PxSqvMoveAgent] StartWriting : [sdk] LocalContentsControl.Instance.ParseLocalContent({0}, true)", cds.Dc_title))
                        {
                            LocalContentsControl.Instance.ParseLocalContent(cds, true);
                            m.Result();
                        }
                    }
                    catch (DMxInternalException ex)
                    {
                        mio.Error(ex, "ParseLocalContent()");
                        throw new InvalidOperationException("parse error.");
                    }
                }

                // 保護コンテンツの設定。
                if (LocalContentsControl.Instance.IsProtectedContetnt(cds))
                {
                    // Protected content gets its protection information set before PrepareWriting.
                    // A DMxInternalException here aborts the start with the same
                    // InvalidOperationException as a parse failure.
                    try
                    {
                        using (MethodInOut m = new MethodInOut("[PxSqvMoveAgent] StartWriting : [sdk] LocalContentsControl.Instance.SetProtectInformation({0}, true)", targets.title))
                        {
                            LocalContentsControl.Instance.SetProtectInformation(cds, false);
                            m.Result();
                        }
                    }
                    catch (DMxInternalException ex)
                    {
                        mio.Error(ex, "SetProtectInformation()");
                        throw new InvalidOperationException("parse error.");
                    }
                }

                // 書き込み前準備
                this.prepareWriting(targets, cds, chapters, quality, videoBitrate, encodeType);

                // 書き込み実行
                using (MethodInOut m = new MethodInOut("[PxSqvMoveAgent] StartWriting : [sdk] iNsmControl.StartWriting()"))
                {
                    // InvalidOperationException messages from the SDK are mapped by exact text:
                    // "Invalid order." becomes WrongDisc and "Invalid status." becomes
                    // DiscNotInitialized. Any other text becomes UnknownError.
                    try
                    {
                        this.iNsmControl.StartWriting();
                    }
                    catch (InvalidOperationException ex)
                    {
                        mio.Error(ex);

                        // 過去の経緯がわからない為、そのまま利用。
                        switch (ex.Message)
                        {
                            case "Invalid order.":
                                throw new WritingException(WritingEvent.WrongDisc);
                            case "Invalid status.":
                                throw new WritingException(WritingEvent.DiscNotInitialized);
                            default:
                                throw new WritingException(WritingEvent.UnknownError);
                        }
                    }

                    m.Result();
                }

                // Set here on the caller's thread. Terminal events clear it inside UI-context
                // callbacks.
                this.isWriting = true;

                mio.Result();
            }
        }

        /// <summary>
        /// 外部再生用の準備実行。
        /// PrepareWriting()を実行する。
        /// </summary>
        private void prepareWriting(
            Record targets,
            CdsObject cds,
            ulong[] chapters,
            ContentQuality quality,
            int videoBitrate,
            EncodeType encodeType)
        {
            // Builds the NsmWritingParameter for the record and passes it, with the content object
            // and its first Res entry, to iNsmControl.PrepareWriting, turning SDK failures into
            // WritingException. Before the call it overwrites the content object's Dc_title with
            // the record's title. The shared object keeps that change afterwards.
            using (MethodInOut mio = new MethodInOut("[PxSqvMoveAgent] prepareWriting : {0}, {1}, {2}, {3}",
                targets.id,
                null == chapters ? "chapters is null" : string.Format("chapters.Length={0}", chapters.Length),
                quality,
                encodeType))
            {
                NsmWritingParameter wp = new NsmWritingParameter();
                wp.VideoParameter = new VideoParameter();
                // RepOffset is 0 for records shorter than 45 and 45 otherwise. Duration 30 gives
                // 0; duration 3600 gives 45.
                wp.RepOffset = (uint)((targets.duration < 45) ? 0 : 45);
                wp.ThumbnailRatio = Pixela.DMx.Type.AspectRatio.Aspect16_9;
                // convertThumb may return null; the parameter then carries no thumbnail stream.
                wp.Thumbnail = convertThumb(targets.thumbnail);
                // Each chapter position is narrowed from ulong to uint before it is added.
                if (null != chapters && 0 < chapters.Length)
                {
                    foreach (var s in chapters)
                        wp.Chapters.Add((uint)s);
                }
                var res = new ResInfo(targets);
                mio.Info(res.ToString());

                // Both bitrates are set to 0 for every encode type; only VideoEncodeType varies.
                wp.VideoParameter.VideoBitrateHD = 0;
                wp.VideoParameter.VideoBitrateSD = 0;

                // WB800系, 変換コードに依存するため、BD-AVCは使用しない。
                Pixela.DMx.Type.VideoEncodeType videoEncodeType = Pixela.DMx.Type.VideoEncodeType.IPod;

                // IPod is the default. SeeQVault with DR, XR or XSR uses BdAvc. Psp with DR, X3,
                // XR, XSR, SR, LSR, LR or BdrAVC uses Standard. Uncompressed, and Psp with Mobile,
                // ER or EER, keep IPod. Example: quality code 230 yields SR, so SeeQVault keeps
                // IPod while Psp chooses Standard.
                switch (encodeType)
                {
                    case EncodeType.SeeQVault:
                        switch (res.MainQuality)
                        {
                            case ResInfo.Quality.DR:
                            case ResInfo.Quality.XR:
                            case ResInfo.Quality.XSR:
                                videoEncodeType = Pixela.DMx.Type.VideoEncodeType.BdAvc;
                                break;
                        }
                        break;

                    case EncodeType.Psp:
                        switch (res.MainQuality)
                        {
                            case ResInfo.Quality.DR:
                            case ResInfo.Quality.X3:
                            case ResInfo.Quality.XR:
                            case ResInfo.Quality.XSR:
                            case ResInfo.Quality.SR:
                            case ResInfo.Quality.LSR:
                            case ResInfo.Quality.LR:
                            case ResInfo.Quality.BdrAVC:
                                videoEncodeType = Pixela.DMx.Type.VideoEncodeType.Standard;
                                break;
                        }
                        break;
                }

                wp.VideoParameter.VideoEncodeType = videoEncodeType;

                LogUtil.WriteInfo(string.Format("[check.media][sqv][PrepareWriting] {0}, {1}",
                    wp.VideoParameter.VideoEncodeType,
                    wp.VideoParameter.VideoBitrateHD));
                LogUtil.WriteInfo(string.Format("[check.sqv.title.before] cdsObj.Dc_title={0}", ((CdsObject)targets.PlayObject.PlayItem).Dc_title));
                ((CdsObject)targets.PlayObject.PlayItem).Dc_title = targets.title;
                LogUtil.WriteInfo(string.Format("[check.sqv.title.after] cdsObj.Dc_title={0}", ((CdsObject)targets.PlayObject.PlayItem).Dc_title));
                // A description that is empty or exactly " - " is not sent, and TitleDetail stays
                // unset.
                if (!string.IsNullOrEmpty(targets.description) && targets.description != " - ")
                {
                    wp.TitleDetail = targets.description;
                }

                try
                {
                    using (MethodInOut m = new MethodInOut("[PxSqvMoveAgent][sdk] iNsmControl.PrepareWriting() : {0}, {1}",
                            wp.VideoParameter.VideoEncodeType,
                            wp.VideoParameter.VideoBitrateHD))
                    {
                        // Only Res[0] is passed, so the content needs at least one Res entry;
                        // ResInfo reads the same entry.
                        this.iNsmControl.PrepareWriting((CdsObject)targets.PlayObject.PlayItem, cds.Res[0], wp);
                        m.Result();
                    }
                }
                catch (KeyServerException ex)
                {
                    mio.Error(ex);

                    // Each key-server error type has its own event. A network failure becomes
                    // TimeOutErrorWriting. Temporary file read and write failures become the
                    // matching transcode temp-file events. PKI certificate errors become
                    // TranscodeOutputFileWriteError, and DLNA server certificate errors become
                    // TranscodeTempFileCloseError. Any other type becomes UnknownError.
                    if (KeyServerErrorType.NetworkCommunicationFailed == ex.ErrorType)
                    {

                        throw new WritingException(WritingEvent.TimeOutErrorWriting);
                    }
                    else if (KeyServerErrorType.TemporaryFileReadFailed == ex.ErrorType)
                    {
                        throw new WritingException(WritingEvent.TranscodeTempFileReadError);
                    }
                    else if (KeyServerErrorType.TemporaryFileWriteFailed == ex.ErrorType)
                    {
                        throw new WritingException(WritingEvent.TranscodeTempFileWriteError);
                    }
                    else if (KeyServerErrorType.PkiCertificateError == ex.ErrorType)
                    {
                        throw new WritingException(WritingEvent.TranscodeOutputFileWriteError);
                    }
                    else if (KeyServerErrorType.DlnaServerCertificateError == ex.ErrorType)
                    {
                        throw new WritingException(WritingEvent.TranscodeTempFileCloseError);
                    }
                    else
                    {
                        throw new WritingException(WritingEvent.UnknownError);
                    }

                }
                catch (InvalidOperationException ex)
                {
                    mio.Error(ex);

                    // The message text decides the result: "Invalid order." gives WrongDisc,
                    // "Protected Content." gives CopyProtectionCannot, and anything else gives
                    // UnknownError.
                    switch (ex.Message)
                    {
                        case "Invalid order.":
                            throw new WritingException(WritingEvent.WrongDisc);
                        case "Protected Content.":
                            throw new WritingException(WritingEvent.CopyProtectionCannot);
                        default:
                            throw new WritingException(WritingEvent.UnknownError);
                    }
                }
                catch (ArgumentNullException ex)
                {
                    // Argument exceptions are logged and rethrown unchanged. ArgumentNullException
                    // is caught first because it derives from ArgumentException.
                    mio.Error(ex);
                    throw;
                }
                catch (ArgumentException ex)
                {
                    mio.Error(ex);
                    throw;
                }
                mio.Result();
            }
        }

        // 書き込みキャンセル
        public void CancelWriting()
        {
            // Asks the SDK to abort. When AbortWriting succeeds, nothing is raised here; the
            // outcome comes later through ReceiveEvent. When it throws InvalidOperationException,
            // the agent clears isWriting itself and queues the Canceled-then-Completed pair that
            // ReceiveEvent sends for TranscodeAbort. Listeners get the same pair on both paths.
            using (MethodInOut mio = new MethodInOut("[PxSqvMoveAgent] CancelWriting"))
            {
                try
                {
                    // 書き込みキャンセルの実行
                    using (MethodInOut m = new MethodInOut("[PxSqvMoveAgent] CancelWriting : [sdk] iNsmControl.AbortWriting()"))
                    {
                        this.iNsmControl.AbortWriting();
                        m.Result();
                    }
                }
                catch (InvalidOperationException ex)
                {
                    mio.Error(ex);

                    // Two Background-priority dispatches queued in this order deliver Canceled
                    // first, since TranslateWritingEvent maps TranscodeAbort to Canceled, then
                    // Completed.
                    Task.Factory.ExecuteOnUIContext(
                        () =>
                        {
                            this.isWriting = false;
                            this.FireEvent(this.WritingEventRaised, new AsyncEventWithDataArgs<WritingEventData>(new WritingEventData(TranslateWritingEvent(Pixela.DMx.DtvEvent.TranscodeAbort), null), null, false, "NSM", null));
                        },
                        DispatcherPriority.Background);

                    Task.Factory.ExecuteOnUIContext(
                        () =>
                        {
                            this.isWriting = false;
                            this.FireEvent(this.WritingEventRaised, new AsyncEventWithDataArgs<WritingEventData>(new WritingEventData(WritingEvent.Completed, null), null, false, "NSM", null));
                        },
                        DispatcherPriority.Background);
                }

                mio.Result();
            }
        }

        /// <summary>
        /// ディスクの完了処理。
        /// </summary>
        /// <returns>
        /// 常にtrueを返却する。
        /// </returns>
        public bool CloseDisc()
        {
            // Does no device work. It only queues a Done writing event on the UI context and
            // returns true at once, before the event is delivered.
            using (MethodInOut mio = new MethodInOut("[PxSqvMoveAgent] CloseDisc"))
            {
                Task.Factory.ExecuteOnUIContext(() => this.FireEvent(this.WritingEventRaised, new AsyncEventWithDataArgs<WritingEventData>(new WritingEventData(WritingEvent.Done, null), null, false, "NSM", null)), DispatcherPriority.Background);
                mio.Result();
                return true;
            }
        }

        /// <summary>
        /// DiscをDriveから排出する。
        /// </summary>
        public void EjectDisc()
        {
            // Returns right after logging, with no SDK call.
            using (MethodInOut mio = new MethodInOut("[PxSqvMoveAgent] EjectDisc"))
            {
                // メディア処理なし。
                mio.Result();
            }
        }

        /// <summary>
        /// 録画する時間を算出する
        /// </summary>
        /// <param name="record">対象のレコードクラス</param>
        /// <param name="disctype">作成するメディアタイプ</param>
        /// <param name="kbps">ビットレート</param>
        /// <returns>録画する時間</returns>
        public int EstimateTime(Record record, DiscType discType, int kbps = 9300, EncodeType encodeType = EncodeType.Uncompressed)
        {
            // Total time is write time plus transcode time plus a fixed 20. Write time is the
            // CalculateWritingSize result divided by 41,943,040 bytes for SeeQVaultHdd, or by
            // 20,971,520 otherwise, rounded up. Example: 4,194,304,000 bytes on an HDD gives 100.
            // A transcoding record of duration 3600 adds ceil(3600*1.2) = 4320, for a total of
            // 4440.
            using (MethodInOut mio = new MethodInOut("[PxSqvMoveAgent] EstimateTime({0}, {1}, {2})", record.id, discType, encodeType))
            {
                // 作成したディスク容量を送るか？決定する。
                const int MarginTime = 20;

                var writingSize = this.CalculateWritingSize(record, discType, kbps, encodeType);
                // Every disc type other than SeeQVaultHdd, not only SD, uses the SD rate.
                var writingTime = (int)Math.Ceiling((double)writingSize / ((discType == DiscType.SeeQVaultHdd) ? WriteRateToSeeQVaultHDD : WriteRateToSeeQVaultSD));

                var res = new ResInfo(record);
                int transcodeTime = 0;
                // Transcode time is ceil(duration*1.2) in three cases: local content with
                // SeeQVault and DR, XR or XSR; local content with Psp and any quality except
                // Mobile, ER or EER; non-local content with SeeQVault and DR, XR or XSR. All other
                // combinations, including every Uncompressed request, add 0.
                if( res.IsLocalContent )
                {
                    switch( encodeType )
                    {
                    case EncodeType.SeeQVault:
                        switch (res.MainQuality)
                        {
                            case ResInfo.Quality.DR:
                            case ResInfo.Quality.XR:
                            case ResInfo.Quality.XSR:
                                transcodeTime = (int)Math.Ceiling(record.duration * 1.2);
                                break;
                        }
                        break;

                    case EncodeType.Psp:
                        switch (res.MainQuality)
                        {
                            case ResInfo.Quality.Mobile:
                            case ResInfo.Quality.ER:
                            case ResInfo.Quality.EER:
                                break;
                            default:
                                transcodeTime = (int)Math.Ceiling(record.duration * 1.2);
                                break;
                        }
                        break;
                    }
                }
                else
                {
                    if( encodeType == EncodeType.SeeQVault )
                    {
                        switch (res.MainQuality)
                        {
                            case ResInfo.Quality.DR:
                            case ResInfo.Quality.XR:
                            case ResInfo.Quality.XSR:
                                transcodeTime = (int)Math.Ceiling(record.duration * 1.2);
                                break;
                        }
                    }
                }

                mio.Result(string.Format("[220172] totalTime={0} (writeTime={1} transcodeTime={2} marginTime={3})", 
                    writingTime + transcodeTime + MarginTime, writingTime, transcodeTime, MarginTime));
                return writingTime + transcodeTime + MarginTime;
            }
        }

        /// <summary>
        /// 外部再生用の書込みサイズを求める。
        /// <remarks>
        /// v.4.2から、sdk.makelocalに変更されているため、未圧縮でも作成が可能。
        /// </remarks>
        /// </summary>
        /// <param name="record">Record情報</param>
        /// <param name="discType">Discの種類</param>
        /// <param name="kbps">書き込みのビットレート</param>
        /// <returns>書き込みバイトサイズ</returns>
        public ulong CalculateWritingSize(Record record, DiscType discType, int kbps = 9300, EncodeType encodeType = EncodeType.Uncompressed)
        {
            // Picks a base byte count from content origin, encode type and ResInfo quality, then
            // adds a margin based on the file system. The base is either a stored container size
            // (main or mobile) or duration times a per-unit byte rate for transcoded output.
            using (MethodInOut mio = new MethodInOut("[PxSqvMoveAgent] CalculateWritingSize({0}, {1}, {2}) : Duration={3}",
                record.id,
                discType,
                encodeType,
                record.duration))
            {
                // 最大値を探す。
                ulong ret = 0;
                var res = new ResInfo(record);

                mio.Info("[220172]" + res + " record.containerSize[main={0}, mobile={1}]", record.containerSize.main, record.containerSize.mobile);

                // For local content, Psp keeps the main container for Mobile, ER and EER.
                // Otherwise it estimates duration*kbps2*0.13, with kbps2 3,000,000 for HD
                // component types and 5,400,000 otherwise; an HD record of duration 3600 gives
                // 3600*390,000 = 1,404,000,000. Uncompressed keeps containerSize.main.
                if( res.IsLocalContent )
                {
                    if( encodeType == EncodeType.Psp )
                    {
                        switch (res.MainQuality)
                        {
                            case ResInfo.Quality.Mobile:
                            case ResInfo.Quality.ER:
                            case ResInfo.Quality.EER:
                                ret = record.containerSize.main;
                                break;
                            default:
	                            int kbps2 = OBRINIXUtil.IsHD(record.componentType) ? 3000000 : 5400000;
	                            ret = (ulong)(record.duration * ((kbps2 * 0.13)));//Video(bitrate/8) Audio(256kbps/8)[byte]
                                break;
                        }
                    }
                    else if (encodeType == EncodeType.SeeQVault)
                    {
                        switch (res.MainQuality)
                        {
                            case ResInfo.Quality.DR:
                            case ResInfo.Quality.XR:
                            case ResInfo.Quality.XSR:
	                            int bitrate = OBRINIXUtil.IsHD(record.componentType) ? 8000000 : 3000000;
	                        	// The per-unit rate is bitrate*0.13 plus 260,000. HD uses
	                        	// 8,000,000, giving 1,300,000, so duration 3600 gives
	                        	// 4,680,000,000 bytes. Non-HD uses 3,000,000, giving 650,000.
	                        	ret = (ulong)(record.duration * ((bitrate * 0.13) + 260000));//Video(bitrate/8) Audio(256kbps/8)[byte]
                                break;
                            case ResInfo.Quality.X3:
                            case ResInfo.Quality.Mobile:
                            default:
                                ret = record.containerSize.main;
                                break;
                        }
                    }
                    else  // 未圧縮
                    {
                        ret = record.containerSize.main;
                    }
                }
                else
                {
                    // For non-local content, SeeQVault uses the same DR/XR/XSR estimate as local
                    // content. Psp prefers the stored mobile container when a mobile Res exists,
                    // then the main container for Mobile, ER and EER, and otherwise
                    // duration*(2,000,000*0.13+260,000) = 520,000 per unit. Uncompressed uses the
                    // main container.
                    if (encodeType == EncodeType.SeeQVault)
                    {
	                    switch (res.MainQuality)
	                    {
	                        case ResInfo.Quality.DR:
	                        case ResInfo.Quality.XR:
	                        case ResInfo.Quality.XSR:
	                            int bitrate = OBRINIXUtil.IsHD(record.componentType) ? 8000000 : 3000000;
	                            ret = (ulong)(record.duration * ((bitrate * 0.13) + 260000));//Video(bitrate/8) Audio(256kbps/8)[byte]                            
	                            break;
	                        case ResInfo.Quality.X3:
	                        case ResInfo.Quality.Mobile:
	                        default:
                            ret = record.containerSize.main;
                            break;
	                    }
                    }
                    else if (encodeType == EncodeType.Psp)
                    {
                        if (res.HasMobile)
                        {
                            ret = record.containerSize.mobile;
                        }
                        else
                        {
                            switch (res.MainQuality)
                            {
                                case ResInfo.Quality.Mobile:
                                case ResInfo.Quality.ER:
                                case ResInfo.Quality.EER:
                                    ret = record.containerSize.main;
                                    break;
                                default:
		                            int bitrate = 2000000;
		                            ret = (ulong)(record.duration * ((bitrate * 0.13) + 260000));//Video(bitrate/8) Audio(256kbps/8)[byte]		
                                    break;
                            }
                        }
                    }
                    else  // 未圧縮
                    {
                        ret = record.containerSize.main;
                    }
                }

                // ファイルシステム毎のアロケーション補正を行う。
                var allocationUnit = AllocationUnitSize.ExFat;
                // The unit comes from the file system cached by the last GetDiscInfo. NTFS, FAT32
                // and XFS use 65,536 and Ext4 uses 4,096. Unknown, exFAT, UFS2 or no cached info
                // keep 131,072.
                if (null != this.selectedDiscInfo &&
                    null != this.selectedDiscInfo.SeeQVault)
                {
                    switch (this.selectedDiscInfo.SeeQVault.FileSystem)
                    {
                        case Nfo.Unknown:
                            // Default
                            break;
                        case Nfo.Ntfs:
                            allocationUnit = AllocationUnitSize.NFTS;
                            break;
                        case Nfo.Fat32:
                            allocationUnit = AllocationUnitSize.Fat;
                            break;
                        case Nfo.Xfs:
                            allocationUnit = AllocationUnitSize.Xfs;
                            break;
                        case Nfo.Ext4:
                            allocationUnit = AllocationUnitSize.Ext4;
                            break;
                    }
                }

                // Adds five allocation units plus 16,380 bytes, the largest thumbnail convertThumb
                // accepts. With exFAT this is 131,072*5 + 16,380 = 671,740 bytes; with Ext4 it is
                // 4,096*5 + 16,380 = 36,860.
                ret += (allocationUnit * 4);
                ret += allocationUnit;
                ret += 16380;

                mio.Result(string.Format("{0}, {1}", ret, res));
                return ret;
            }
        }

        /// <summary>
        /// ローカルコンテンツで必要となる作成に必要となる容量を求める。
        /// </summary>
        /// <param name="record">Record情報</param>
        /// <param name="discType">Discの種類</param>
        /// <param name="kbps">書き込みのビットレート</param>
        /// <returns>書き込みバイトサイズ</returns>
        public ulong CalculateWritingNeedLocalSize(Record record, DiscType discType, int kbps = 9300, EncodeType encodeType = EncodeType.Uncompressed)
        {
            // Returns 0 for local content and otherwise exactly the CalculateWritingSize result,
            // so local space is counted only for content that is not local.
            using (MethodInOut mio = new MethodInOut("[PxSqvMoveAgent] CalculateWritingNeedLocalSize({0})", record.id))
            {
                ulong ret = 0;
                var res = new ResInfo(record);
                if (!res.IsLocalContent) // 取り込みコンテンツの場合はそのまま作成が可能(DLするditk-dataは通常コンテンツと同じ)。
                {
                    ret = this.CalculateWritingSize(record, discType, kbps, encodeType);
                }
                mio.Result(string.Format("{0}, {1}", ret, res));
                return ret;
            }
        }

        /// <summary>
        /// SDKのステータス情報からAPPの管理情報に変換する。
        /// </summary>
        /// <param name="s">SDKのステータス情報</param>
        /// <returns>変換後のDiscInfo.MediumStatus</returns>
        static private DiscInfo.MediumStatus TranslateStatus(MediumStatus s)
        {
            // Maps three SDK medium states by equality checks; any other value becomes
            // NoInformation.
            if (s == MediumStatus.Unknown) return DiscInfo.MediumStatus.Unknown;
            if (s == MediumStatus.Completed) return DiscInfo.MediumStatus.Completed;
            if (s == MediumStatus.AppendableOnce) return DiscInfo.MediumStatus.Appendable;
            return DiscInfo.MediumStatus.NoInformation;
        }

        /// <summary>
        /// SDKのステータス情報からAPPの管理情報に変換する。
        /// </summary>
        /// <param name="code">SDKのステータス情報</param>
        /// <returns>変換後のDiscInfo.MediumStatus</returns>
        static private DiscKeyStatus TranslateStatus(NsmErrorCode code)
        {
            // Starts at Error_UnknownError, and only NsmErrorCode.None changes it, to Ok. The
            // listed key and content codes, like any unlisted code, return Error_UnknownError.
            DiscKeyStatus status = DiscKeyStatus.Error_UnknownError;
            switch (code)
            {
                case NsmErrorCode.None:
                    status = DiscKeyStatus.Ok;
                    break;
                case NsmErrorCode.NotKeyActivated:  // 鍵持ってない。
                    break;
                case NsmErrorCode.RenewalActivated: // 契約切れ
                    break;
                case NsmErrorCode.AlreadyContentBinded:
                    break;
                case NsmErrorCode.InvalidContent:
                    break;
            }

            return status;
        }

        /// <summary>
        /// SDKのステータス情報からAPPの管理情報に変換する。
        /// </summary>
        /// <param name="st">SDKのステータス情報</param>
        /// <returns>変換後のDiscInfo.MediumStatus</returns>
        static private DiscStatus TranslateDiscStatus(Rt st)
        {
            // Five drive states map to the DiscStatus member of the same name; any other value
            // returns NoDisc.
            Rt status = st;
            switch (status)
            {
                case Rt.InsertedIntoDriveAndInitializedForSeeQVault:
                    return DiscStatus.InsertedIntoDriveAndInitializedForSeeQVault;
                case Rt.InsertedIntoDriveAndNotInitializedForSeeQVault:
                    return DiscStatus.InsertedIntoDriveAndNotInitializedForSeeQVault;
                case Rt.NotInsertedIntoDrive:
                    return DiscStatus.NotInsertedIntoDrive;
                case Rt.NotInitializedForSeeQVault:
                    return DiscStatus.NotInitializedForSeeQVault;
                case Rt.RemovedDiscForSeeQVault:
                    return DiscStatus.RemovedDiscForSeeQVault;
            }
            return DiscStatus.NoDisc;
        }

        /// <summary>
        /// SDKのステータス情報からAPPの管理情報に変換する。
        /// </summary>
        /// <param name="eve">SDKのステータス情報</param>
        /// <returns>変換後のDiscInfo.MediumStatus</returns>
        static private WritingEvent TranslateWritingEvent(DtvEvent eve)
        {
            // Several SDK events share a result. TranscodeFinish and Restore give Completed;
            // DtcpEncryptFinish and LicenseAcquisitionSucceeded give Complete; TranscodeAbort and
            // ForceTermination give Canceled. TranscodeProgress and DtcpEncryptProgress give
            // TranscodeProgress, and NsmAccessError and NsmDeviceAccessError give
            // NsmDeviceAccessError. TranscodeInvalid and ZaoError give TranscodeError, while
            // DtvEvent.TranscodeError gives TranscodeBack. Unlisted events give UnknownError.
            DtvEvent eventCode = eve;
            switch (eventCode)
            {
                case DtvEvent.SqvWmDescramble:
                    return WritingEvent.DescrembleException;
                case DtvEvent.SqvBgmDescramble:
                    return WritingEvent.SqvBgmDescrambleException;
                case DtvEvent.SqvEasDescramble:
                    return WritingEvent.SqvEasDescrambleException;
                case DtvEvent.SqvLicDescramble:
                    return WritingEvent.SqvLicDescrambleException;
                case DtvEvent.SqvTrimDescramble:
                    return WritingEvent.SqvTrimDescrambleException;
                case DtvEvent.DtcpEncryptProgress:
                    return WritingEvent.TranscodeProgress;
                case DtvEvent.NsmServerAccessPoorRecoveryed:
                    return WritingEvent.NsmServerAccessPoorRecoveryed;
                case DtvEvent.TranscodeInvalid:
                    return WritingEvent.TranscodeError;
                case DtvEvent.DownloadGnpAttent:
                    return WritingEvent.DownloadGnpAttent;
                case DtvEvent.TranscodeStart:
                    return WritingEvent.TranscodeStart;
                case DtvEvent.ReceiveEndNotify:
                    return WritingEvent.Done;
                case DtvEvent.NsmAccessError:
                    return WritingEvent.NsmDeviceAccessError;
                case DtvEvent.LicenseAcquisitionSucceeded:
                    return WritingEvent.Complete;
                case DtvEvent.ForceTermination:
                    return WritingEvent.Canceled;
                case DtvEvent.NsmServerAccessPoor:
                    return WritingEvent.NsmServerAccessPoor;
                case DtvEvent.NsmServerAccessError:
                    return WritingEvent.NsmServerAccessError;
                case DtvEvent.NsmServerAccessErrorRecoveryed:
                    return WritingEvent.NsmServerAccessErrorRecoveryed;
                case DtvEvent.NsmFormatError:
                    return WritingEvent.NsmFormatError;
                case DtvEvent.NsmDiscRemove:
                    return WritingEvent.NsmDiscRemove;
                case DtvEvent.TranscodeWarning:
                    return WritingEvent.AudioParmError;
                case DtvEvent.NsmServerSameContentInformation:
                    return WritingEvent.NsmServerSameContentInformation;
                case DtvEvent.NsmServerSameContentError:
                    return WritingEvent.NsmServerSameContentError;
                case DtvEvent.NsmDtcpWarnTan14401:
                    return WritingEvent.NsmDtcpWarnTan14401;
                case DtvEvent.Restore:
                    return WritingEvent.Completed;
                case DtvEvent.AdlStoredFile:
                    return WritingEvent.AdlStoredFile;
                case DtvEvent.WarnDecodeError:
                    return WritingEvent.WarnDecodeError;
                case DtvEvent.NsmServerSameContentAttent:
                    return WritingEvent.NsmServerSameContentAttent;
                case DtvEvent.ZaoError:
                    return WritingEvent.TranscodeError;
                case DtvEvent.DtcpEncryptFinish:
                    return WritingEvent.Complete;
                case DtvEvent.TranscodeAbort:
                    return WritingEvent.Canceled;
                case DtvEvent.NsmDeviceAccessError:
                    return WritingEvent.NsmDeviceAccessError;
                case DtvEvent.TranscodeProgress:    // 変換下記
                    return WritingEvent.TranscodeProgress;
                case DtvEvent.TranscodeFinish:
                    return WritingEvent.Completed;
                case DtvEvent.DpgTimeUnSyncError:
                    return WritingEvent.DpgTimeUnSyncError;
                case DtvEvent.TranscodeError:
                    return WritingEvent.TranscodeBack;
                default:
                    return WritingEvent.UnknownError;
            }
        }

        /// <summary>
        /// SDKのステータス情報からAPPの管理情報に変換する。
        /// </summary>
        /// <param name="code">SDKのステータス情報</param>
        /// <returns>変換後のDiscInfo.MediumStatus</returns>
        static private WritingEvent TranslateWritingEvent(WritingErrorCode code)
        {
            // Most codes map to the WritingEvent of the same name. Output-file open, close, seek
            // and create errors, and temp-file seek and create errors, all become
            // TranscodeOutputFileOpenError. Any unlisted code becomes TranscodeError.
            WritingErrorCode errorCode = code;
            switch (errorCode)
            {
                case WritingErrorCode.AudioParmError:
                    return WritingEvent.AudioParmError;
                case WritingErrorCode.UnsupportedOutputValue:
                    return WritingEvent.UnsupportedOutputValue;
                case WritingErrorCode.WritingParmError:
                    return WritingEvent.WritingParmError;
                case WritingErrorCode.TranscodeTempFileReadError:
                    return WritingEvent.TranscodeTempFileReadError;
                case WritingErrorCode.TranscodeTempFileWriteError:
                    return WritingEvent.TranscodeTempFileWriteError;
                case WritingErrorCode.TranscodeTempFileOpenError:
                    return WritingEvent.TranscodeTempFileOpenError;
                case WritingErrorCode.TranscodeTempFileCloseError:
                    return WritingEvent.TranscodeTempFileCloseError;
                case WritingErrorCode.TranscodeOutputFileReadError:
                    return WritingEvent.TranscodeOutputFileReadError;
                case WritingErrorCode.TranscodeOutputFileWriteError:
                    return WritingEvent.TranscodeOutputFileWriteError;
                case WritingErrorCode.TranscodeOutputFileOpenError:
                case WritingErrorCode.TranscodeOutputFileCloseError:
                case WritingErrorCode.TranscodeOutputFileSeekError:
                case WritingErrorCode.TranscodeTempFileSeekError:
                case WritingErrorCode.TranscodeOutputFileCreateError:
                case WritingErrorCode.TranscodeTempFileCreateError:
                    return WritingEvent.TranscodeOutputFileOpenError;
                case WritingErrorCode.DiskFullError:
                    return WritingEvent.DiskFullError;
                case WritingErrorCode.InputFileReadError:
                    return WritingEvent.InputFileReadError;
                case WritingErrorCode.InputFileOpenError:
                    return WritingEvent.InputFileOpenError;
            }

            return WritingEvent.TranscodeError;   // 変換下記
        }

        /// <summary>
        /// Ditk機器をまとめる
        /// </summary>
        /// <returns>ディバイス情報の一覧</returns>
        private IList<Drive> EnumDrive()
        {
            // Runs on EnumerateDrivesAsync's background task. It refreshes the cached device list,
            // keeps only SD and USB devices, and builds one Drive per device with a display name,
            // the DriveLetter later used for matching, IsSeeQVault set and the device's UniqueId.
            // A null list gives an empty result. An exception while building one entry skips only
            // that entry.
            using (MethodInOut mio = new MethodInOut("[PxSqvMoveAgent] EnumDrive"))
            {
                List<Drive> drives = new List<Drive>();
                // Cleared first, so a throwing GetAllDevicesInfo leaves no earlier list behind.
                // That exception propagates to EnumerateDrivesAsync.
                this.nsmDeviceInfoList = null;

                // NsmDeviceInfoの取得
                using (MethodInOut m = new MethodInOut("[PxSqvMoveAgent] EnumDrive : [sdk] iNsmControl.GetAllDevicesInfo()"))
                {
                    this.nsmDeviceInfoList = this.iNsmControl.GetAllDevicesInfo();
                    m.Result();
                }

                int deviceNum = (this.nsmDeviceInfoList != null) ? this.nsmDeviceInfoList.Count : 0;
                mio.Info("deviceNum={0}", deviceNum);

                System.IO.DriveInfo[] letters = null;
                try
                {
                    // The Windows drive list is used only to look up volume labels. If it cannot
                    // be read, devices are still listed under the generic media name.
                    letters = System.IO.DriveInfo.GetDrives();
                }
                catch (Exception)
                {

                }

                // 取得したNsmDeviceInfoからNsmDriveInfoを作成して、返す
                foreach (NsmDeviceInfo deviceInfo in nsmDeviceInfoList ?? new ReadOnlyCollection<NsmDeviceInfo>(new List<NsmDeviceInfo>()))
                {
                    try
                    {
                        // SDとUSB以外は一覧に表示しない
                        if (NsmMediaType.SD == deviceInfo.MediaType
                            || NsmMediaType.USB == deviceInfo.MediaType)
                        {
                            Drive drive = new Drive();
                            string mediaName = ((NsmMediaType.SD == deviceInfo.MediaType) ? "SD カード" : "USB ストレージデバイス");

                            // XFS, ext4 and UFS2 devices are named and keyed by their UniqueId
                            // text; UniqueId 7 on USB gives DriveLetter "7" and a name starting
                            // with "<ext4:> ". Other file systems use the drive letter. When a
                            // Windows volume on that letter has a non-empty label other than the
                            // placeholder text, the label replaces the media name, for example
                            // "<E:> MyCard".
                            switch (deviceInfo.FileSystem)
                            {
                                // SD/USBストレージ
                                case Pixela.DMx.Type.FilesystemFormat.XFS:
                                    drive.Name = string.Format("<XFS:> {0}", mediaName);
                                    drive.DriveLetter = deviceInfo.UniqueId.ToString();
                                    break;
                                case Pixela.DMx.Type.FilesystemFormat.Ext4:
                                    drive.Name = string.Format("<ext4:> {0}", mediaName);
                                    drive.DriveLetter = deviceInfo.UniqueId.ToString();
                                    break;
                                case Pixela.DMx.Type.FilesystemFormat.UFS2:
                                    drive.Name = string.Format("<UFS2:> {0}", mediaName);
                                    drive.DriveLetter = deviceInfo.UniqueId.ToString();
                                    break;
                                // Blu-ray Drive
                                default:
                                    if (null != letters &&
                                        0 < letters.Length)
                                    {
                                        foreach (var l in letters)
                                        {
                                            if (!string.IsNullOrEmpty(l.Name))
                                            {
                                                // Compares the first character of the root name,
                                                // such as E in "E:\", with the device's drive
                                                // letter, ignoring case. The first hit ends the
                                                // search whether or not its label is used.
                                                if (l.Name.ToUpper().Substring(0, 1) == deviceInfo.DriveLetter.ToString().ToUpper())
                                                {
                                                    if (!string.IsNullOrEmpty(l.VolumeLabel) &&
                                                        l.VolumeLabel != "ボリューム")
                                                    {   // おそらく"ボリューム"とは、ダミードライブだが、検査する。
                                                        mediaName = l.VolumeLabel;
                                                    }
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    drive.Name = string.Format("<{0}:> {1}", deviceInfo.DriveLetter, mediaName);
                                    drive.DriveLetter = deviceInfo.DriveLetter.ToString();
                                    break;
                            }
                            drive.IsSeeQVault = true;
                            drive.SeeQVaultDeviceId = deviceInfo.UniqueId;
                            drives.Add(drive);
                        }
                    }
                    catch (Exception ex)
                    {
                        mio.Error(ex);
                    }
                }

                mio.Result(string.Format("drives.Count={0}", drives.Count));
                return drives;
            }
        }

        /// <summary>
        /// Builds the same display name EnumDrive gives a device, but for a single device, reading
        /// the label through a DriveInfo for its letter. Any media type other than SD is named as
        /// USB storage. A failure while reading the label keeps the generic name.
        /// </summary>
        private string getMediumName(NsmDeviceInfo deviceInfo)
        {
            string mediaName = (deviceInfo.MediaType == NsmMediaType.SD ? "SD カード" : "USB ストレージデバイス");
            string medium = string.Empty;
            switch (deviceInfo.FileSystem)
            {
                // SD/USBストレージ
                case Pixela.DMx.Type.FilesystemFormat.XFS:
                    medium = string.Format("<XFS:> {0}", mediaName);
                    break;
                case Pixela.DMx.Type.FilesystemFormat.Ext4:
                    medium = string.Format("<ext4:> {0}", mediaName);
                    break;
                case Pixela.DMx.Type.FilesystemFormat.UFS2:
                    medium = string.Format("<UFS2:> {0}", mediaName);
                    break;
                // Blu-ray Drive
                default:
                    try
                    {
                        var info = new System.IO.DriveInfo(deviceInfo.DriveLetter.ToString());
                        if (null != info &&
                            !string.IsNullOrEmpty(info.VolumeLabel) &&
                            info.VolumeLabel != "ボリューム")
                        {   // おそらく"ボリューム"とは、ダミードライブだが、検査する。
                            mediaName = info.VolumeLabel;
                        }
                    }
                    catch (Exception)
                    {

                    }
                    medium = string.Format("<{0}:> {1}", deviceInfo.DriveLetter, mediaName);
                    break;
            }
            return medium;
        }

        /// <summary>
        /// SDKからのイベントを処理する。
        /// </summary>
        /// <param name="dtvEventArgs">SDKからのイベント、付随情報、プログレスバ－等の情報がセットされています。</param>
        private void ReceiveEvent(DtvEventArgs dtvEventArgs)
        {
            // Handles SDK events for this agent's device, already filtered by id in the
            // constructor, and raises WritingEventRaised on the UI context. For terminal outcomes,
            // isWriting is cleared inside the same callback before the event is raised, so
            // listeners already see it false. The no-op cases, and events with no case, are only
            // logged.
            using (MethodInOut mio = new MethodInOut("[PxSqvMoveAgent] ReceiveEvent : [sdk] dtvEventArgs.DtvEvent={0}", dtvEventArgs.DtvEvent))
            {
                switch (dtvEventArgs.DtvEvent)
                {
                    #region 書き込みが完了している場合
                    // Both finish events end the write: TranscodeFinish is reported as Completed
                    // and DtcpEncryptFinish as Complete.
                    case DtvEvent.TranscodeFinish:
                    case DtvEvent.DtcpEncryptFinish:
                        // こちらのケースは、書き込みが完了しているので、WritingEvent.TranscodeABortを送信しない。
                        // 判断基準が不明です。よって、DtvEvent.TranscodeFinishをDtvEvent.DtcpEncryptFinishを併記。
                        Task.Factory.ExecuteOnUIContext(() =>
                        {
                            this.isWriting = false;
                            this.FireEvent(this.WritingEventRaised, new AsyncEventWithDataArgs<WritingEventData>(new WritingEventData(TranslateWritingEvent(dtvEventArgs.DtvEvent), null), null, false, "NSM", null));
                        }
                        , DispatcherPriority.Background);
                        break;
                    #endregion

                    #region 書き込みのエラーが発生した場合
                    // An abort produces two queued callbacks, Canceled then Completed, and both
                    // clear isWriting. CancelWriting's failure path sends the same pair.
                    case DtvEvent.TranscodeAbort:
                        Task.Factory.ExecuteOnUIContext(() =>
                        {
                            this.isWriting = false;
                            this.FireEvent(this.WritingEventRaised, new AsyncEventWithDataArgs<WritingEventData>(new WritingEventData(TranslateWritingEvent(dtvEventArgs.DtvEvent), null), null, false, "NSM", null));
                        },
                        DispatcherPriority.Background);
                        Task.Factory.ExecuteOnUIContext(() =>
                        {
                            this.isWriting = false;
                            this.FireEvent(this.WritingEventRaised, new AsyncEventWithDataArgs<WritingEventData>(new WritingEventData(WritingEvent.Completed, null), null, false, "NSM", null));
                        },
                        DispatcherPriority.Background);
                        break;
                    #endregion

                    #region 変換中の通知
                    case DtvEvent.TranscodeProgress:
                        // Progress is reported only when the event has exactly two arguments. The
                        // second is parsed as the percentage and becomes the event data; the first
                        // is only logged. A non-numeric second argument makes int.Parse throw out
                        // of this handler.
                        if (2 == dtvEventArgs.Args.Count)
                        {
                            int progress = int.Parse(dtvEventArgs.Args[1].ToString());
                            mio.Info("[progress] ({0}) : {1} /100", dtvEventArgs.Args[0], progress); // StageStatus, Progress
                            this.FireEventOnUIContext(this.WritingEventRaised, new AsyncEventWithDataArgs<WritingEventData>(new WritingEventData(TranslateWritingEvent(dtvEventArgs.DtvEvent), progress), null, false, "NSM", null));
                        }
                        break; 
                    #endregion

                    #region 書き込み中の通知
                    // These events are forwarded without touching isWriting. A write still counts
                    // as running after, for example, NsmServerAccessError or ReceiveEndNotify.
                    case DtvEvent.NsmAccessError:
                    case DtvEvent.DownloadGnpAttent:
                    case DtvEvent.TranscodeStart:
                    case DtvEvent.NsmServerAccessPoor:
                    case DtvEvent.NsmServerAccessError:
                    case DtvEvent.NsmServerAccessPoorRecoveryed:
                    case DtvEvent.NsmServerAccessErrorRecoveryed:
                    case DtvEvent.NsmFormatError:
                    case DtvEvent.NsmServerSameContentAttent:
                    case DtvEvent.ReceiveEndNotify:
                    case DtvEvent.NsmDeviceAccessError:
                        Task.Factory.ExecuteOnUIContext(() =>
                        {
                            this.FireEvent(this.WritingEventRaised, new AsyncEventWithDataArgs<WritingEventData>(new WritingEventData(TranslateWritingEvent(dtvEventArgs.DtvEvent), null), null, false, "NSM", null));
                        },
                        DispatcherPriority.Background);
                        break;
                    #endregion

                    #region 書き込みのエラー(情報量が多い)
                    case DtvEvent.WarnDecodeError:
                    case DtvEvent.TranscodeError:
                    case DtvEvent.TranscodeWarning:
                    case DtvEvent.ZaoError:
                    case DtvEvent.DpgTimeUnSyncError:
                        // Extra arguments are logged only when the argument count matches what
                        // each event expects; a mismatch skips the log line but still raises the
                        // event. The casts assume the SDK's argument types. WarnDecodeError, for
                        // example, needs a string URL at index 1 and a uint status at index 2.
                        if (DtvEvent.WarnDecodeError == dtvEventArgs.DtvEvent)
                        {
                            if (4 <= dtvEventArgs.Args.Count)
                            {
                                string contentUrl = (string)dtvEventArgs.Args[1];
                                uint status = (uint)dtvEventArgs.Args[2];
                                ContentVerificationErrorCode error = (ContentVerificationErrorCode)dtvEventArgs.Args[3];
                                mio.Info("contentUrl={0}, HTTP Status={1}, ContentVerificationErrorCode={2}", contentUrl, status, error);
                            }
                        }
                        else if (DtvEvent.ZaoError == dtvEventArgs.DtvEvent)
                        {
                            if (2 == dtvEventArgs.Args.Count)
                            {
                                mio.Info("[0]={0}, [1]={1}", (uint)dtvEventArgs.Args[0], (NsmErrorCode)dtvEventArgs.Args[1]);
                            }
                        }
                        else if (DtvEvent.TranscodeError == dtvEventArgs.DtvEvent && 2 == dtvEventArgs.Args.Count)
                        {
                            mio.Info("[0]={0}, [1]={1}", (uint)dtvEventArgs.Args[0], (Pixela.DMx.Type.TranscodeError)dtvEventArgs.Args[1]);
                        }
                        // All five of these end the write: isWriting is cleared and the translated
                        // event raised. TranscodeError arrives as TranscodeBack, and
                        // TranscodeWarning as AudioParmError.
                        Task.Factory.ExecuteOnUIContext(() =>
                        {
                            this.isWriting = false;
                            this.FireEvent(this.WritingEventRaised, new AsyncEventWithDataArgs<WritingEventData>(new WritingEventData(TranslateWritingEvent(dtvEventArgs.DtvEvent), null), null, false, "NSM", null));
                        },
                        DispatcherPriority.Background);                            
                        break;
                    #endregion

                    // The remaining cases raise no WritingEventRaised, even where
                    // TranslateWritingEvent has a mapping, such as Restore or ForceTermination.
                    case DtvEvent.NewServerReachable:
                        break;

                    case DtvEvent.NewServerUnreachable:
                        break;

                    case DtvEvent.TranscodeInvalid:
                        break;

                    case DtvEvent.Restore:
                        break;

                    case DtvEvent.DtcpEncryptProgress:
                        break;

                    case DtvEvent.LicenseAcquisitionSucceeded:
                        break;

                    case DtvEvent.ForceTermination:
                        break;

                    case DtvEvent.NsmDiscRemove:
                        break;

                    case DtvEvent.NsmServerSameContentInformation:
                        break;

                    case DtvEvent.NsmServerSameContentError:
                        break;

                    case DtvEvent.NsmDtcpWarnTan14401:
                        break;

                    case DtvEvent.NsmDtcpFatalTan14402:
                        break;

                    case DtvEvent.NsmDiscNearlyFullWarning:
                        break;

                    case DtvEvent.NsmDiscFullError:
                        break;

                    case DtvEvent.UpdateAvailable:
                        break;
                }
                mio.Result();
            }
        }

        /// <summary>
        /// 使用権利を取得する。
        /// </summary>
        /// <param name="type">使用権利の種類</param>
        public void GetKeyStatusAsync(DiscKeyType type, bool bypass = false, byte[] p1 = null, byte[] p2 = null)
        {
            // Forwards only the two byte arrays to the key helper. Results come back through the
            // KeyStatusLoaded or KeyStatusUpdated relays set up in the constructor.
            this.pxNsmKeyHelper.GetKeyStatusAsync(p1, p2);
        }

        /// <summary>
        /// 使用権利ファイルをダウンロードする
        /// </summary>
        /// <param name="type">使用権利の種類</param>
        public void DownloadKeyAsync(DiscKeyType type)
        {
            // The download runs in the key helper, which is called with no arguments.
            this.pxNsmKeyHelper.DownloadKeyAsync();
        }

        /// <summary>
        /// 使用権利を有効にする。
        /// </summary>
        /// <param name="type">使用権利の種類</param>
        public void ActivateKeyAsync(DiscKeyType type, byte[] p1, byte[] p2)
        {
            // Activation is delegated with the two byte arrays. Completion is reported
            // asynchronously by the helper, not by a return value.
            this.pxNsmKeyHelper.ActivateKeyAsync(p1, p2);
        }

        /// <summary>
        /// 使用権利を無効にする。
        /// </summary>
        /// <param name="type">使用権利の種類</param>
        public void DeActivateKeyAsync(DiscKeyType type, byte[] p1, byte[] p2)
        {
            // Deactivation of one key follows the same delegation pattern as activation.
            this.pxNsmKeyHelper.DeActivateKeyAsync(p1, p2);
        }

        /// <summary>
        /// 使用権利を全て無効にする。
        /// </summary>
        /// <param name="type">使用権利の種類</param>
        public void DeActivateKeyAllAsync(DiscKeyType type, byte[] p1, byte[] p2)
        {
            // Deactivating all keys is delegated in the same way, with the same two byte arrays.
            this.pxNsmKeyHelper.DeActivateKeyAllAsync(p1, p2);
        }

        #region メタファイルサイズ(vCPSU, vCPI, vRPL, vDBI)
        /// <summary>
        /// Holds a fixed size of 1,024 bytes for each of the four meta files named in the region
        /// title.
        /// </summary>
        private class MetaFiletSize
        {
            public const ulong CTR = 1024;
            public const ulong CPI = 1024;
            public const ulong RPL = 1024;
            public const ulong DBI = 1024;
        }
        #endregion

        #region アロケーションユニットサイズ
        /// <summary>ファイルにエクステントを割り当てることが出来ます。
        /// <remarks>
        /// Agent.PxDiscMoveAgent.es::CalculateWritingSize()を参考にしています。
        /// </remarks>
        /// </summary>
        private class AllocationUnitSize
        {
            /// <summary>NTFS
            /// <remarks> 
            /// サイズにより替わるが、とりあえず、多い値にあげておく。
            ///  - 4,096 バイト + 512 バイト
            ///       <= サイズ < 16 TB - 64 KB
            /// </remarks>
            /// </summary>
            public const ulong NFTS = (1024 * 64);

            /// <summary>FAT32
            /// <remarks>
            /// クラスタサイズ
            /// < 8GB : 512バイト
            /// - 512MB < : 4KB
            /// - 64～512MB : 2KB
            /// - 32～64MB : 1KB
            /// - 0～32MB : 512バイト
            /// - 8GB～16GB (SDXC) : 32KB
            /// - 16GB～32GB (SDXC) : 64KB
            /// < 2015-12-09 修正 16～32GB(SDXc) : 64KB ～ >
            /// </remarks>
            /// </summary>
            public const ulong Fat = (1024 * 64);

            /// <summary>ExFat
            /// <remarks> 
            /// - クラスタサイズ 1024 バイト～32 Mb
            /// - 512 TB - 4 KB
            /// </remarks>
            /// </summary>
            public const ulong ExFat = (1024 * 128);

            /// <summary>Xfs
            /// <remarks>
            /// ブロックサイズ : 512 b から 64 KiB
            /// 512GB以下 -> ブロックサイズ：4096byte
            /// 512GB超   -> ブロックサイズ：16384byte
            /// </remarks>
            /// </summary>
            public const ulong Xfs = (1024 * 64);

            /// <summary>Ext4
            /// <remarks>
            /// - 4,096 バイト (デフォルト)
            ///     4 バイト + 512 KiB < サイズ < 1 エクサバイト (2 の 60 乗バイト)
            /// </remarks>
            /// </summary>
            public const ulong Ext4 = (1024 * 4);
        }
        #endregion

        #region 補正値を計算するために、R6.4 LAR v.1.0.0 の情報を解析
        /// <summary>
        /// Resのパラメータ情報を収集する。
        /// </summary>
        private class ResInfo
        {
            /// <summary>
            /// ローカルコンテンツであるかどうか。
            /// </summary>
            public bool IsLocalContent { get; private set; }

            /// <summary>
            /// Quality groups used by EstimateTime, CalculateWritingSize and prepareWriting.
            /// ResInfo assigns SR through EER and BdrAVC from numeric quality codes, DR and X3 from
            /// Res formats, and Mobile as the default.
            /// </summary>
            public enum Quality
            {
                DR,
                X3,
                Mobile,
                XR,
                XSR,

                // REL7.4 comes in latest definitions.
                SR,     // 地デジ 14Mbps AVC
                LSR,    // 地デジ 12Mbps AVC
                LR,     // 地デジ 10Mbps AVC
                ER,     // 地デジ 8Mbps AVC
                EER,    // 地デジ 6Mbps AVC
                BdrAVC  // BD-AVC
            }
            /// <summary>
            /// Starts as Mobile and is overwritten by the quality-code switch or by the Res scan.
            /// When several movable Res entries match, the last Main or Dtcp entry wins.
            /// </summary>
            public Quality MainQuality { get; private set; }

            /// <summary>地デジDR(Dlna DR=Main)を含んでいるか
            /// </summary>
            public bool HasDR { get; private set; }

            /// <summary>地デジ録画ビットレート
            /// </summary>
            public bool HasX3 { get; private set; }

            /// <summary>スマートフォン向けビットレート
            /// </summary>
            public bool HasMobile { get; private set; }

            /// <summary>BD-AVC
            /// </summary>
            public bool HasBdrAvc { get; private set; }

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="record">DitaiRecord</param>
            public ResInfo(Record record)
            {
                // The play item must be a CdsObject with at least one Res entry, since
                // IsLocalContent is read from the first entry.
                var res = ((CdsObject)record.PlayObject.PlayItem).Res;
                this.IsLocalContent = res[0].IsLocalContent;

                this.MainQuality = Quality.Mobile;
                // Local content with contentQuality 1 stops here with MainQuality Mobile and every
                // Has flag false. CalculateWritingSize then uses the main container for SeeQVault
                // and Psp alike, and EstimateTime adds no transcode time.
                if (this.IsLocalContent &&
                    record.contentQuality == 1) // 取り込みコンテンツのDRでつくる。
                {   // 早期脱出。
                    return;
                }

                // Quality codes 210 to 270 in steps of 10, and 500, map directly to XR, XSR, SR,
                // LSR, LR, ER, EER and BdrAVC with HasBdrAvc set, and skip the Res scan. Example:
                // code 250 gives LR.
                switch (record.quality)
                {
                    case 210:
                        this.MainQuality = Quality.XR;
                        this.HasBdrAvc = true;
                        return;
                    case 220:
                        this.MainQuality = Quality.XSR;
                        this.HasBdrAvc = true;
                        return;
                    case 230:
                        this.MainQuality = Quality.SR;
                        this.HasBdrAvc = true;
                        return;
                    case 240:
                        this.MainQuality = Quality.LSR;
                        this.HasBdrAvc = true;
                        return;
                    case 250:
                        this.MainQuality = Quality.LR;
                        this.HasBdrAvc = true;
                        return;
                    case 260:
                        this.MainQuality = Quality.ER;
                        this.HasBdrAvc = true;
                        return;
                    case 270:
                        this.MainQuality = Quality.EER;
                        this.HasBdrAvc = true;
                        return;
                    case 500:
                        this.MainQuality = Quality.BdrAVC;
                        this.HasBdrAvc = true;
                        return;
                }

                // Only DTCP-movable Res entries count. Main sets DR and HasDR, Dtcp sets X3 and
                // HasX3, Md sets only HasMobile, and other formats are ignored. If no entry
                // matches, MainQuality stays Mobile.
                foreach (var r in res)
                {
                    if (r.IsDtcpMovable) //H.264 / AAC / MP4 format
                    {
                        switch (r.DlnaMediaFormat)
                        {
                            case Pixela.DMx.Contents.DlnaMediaFormat.Main: // 3Mbps : 現状は地デジ固定
                                this.MainQuality = Quality.DR;
                                this.HasDR = true;
                                break;
                            case Pixela.DMx.Contents.DlnaMediaFormat.Dtcp: // 5.4Mbps : 外部出力(HDMI)m2tsファイル
                                this.MainQuality = Quality.X3;
                                this.HasX3 = true;
                                break;
                            case Pixela.DMx.Contents.DlnaMediaFormat.Md: // 600Kbps:スマートフォン
                                this.HasMobile = true;
                                break;
                            default:
                                break;
                        }
                    }
                }
            }

            /// <summary>
            /// 文字列化
            /// </summary>
            /// <returns>文字列化された情報</returns>
            public override string ToString()
            {
                // HasBdrAvc is not included in this text.
                return string.Format("[ResInfo] IsLocalContent={0} MainQuality={1} HasDR={2} HasX3={3} HasMobile={4}",
                    this.IsLocalContent, this.MainQuality, this.HasDR, this.HasX3, this.HasMobile);
            }
        }
        #endregion
    }
}
