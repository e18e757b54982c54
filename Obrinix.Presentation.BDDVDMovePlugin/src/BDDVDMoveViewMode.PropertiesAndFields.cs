/*
 * Holds the bindable state, commands and key-download flow of the view model behind a disc move
 * window that moves records to BD or DVD media. Properties raise PropertyChanged through
 * OnPropertyChanged so the window's bindings refresh, and several getters derive their value on
 * each read (movable record count, taskbar fraction, progress text) rather than returning only
 * what was stored. The constructor copies the incoming record list, wires routed commands into the
 * window's CommandBindings, starts a 50 ms chapter timer, subscribes to drive enumeration and
 * drive selection changes, and then shows the key-processing page. The nsmKey methods pick a
 * download, check or activate path from the product type and whether a key already exists. Each
 * path subscribes a one-shot completion handler before starting the asynchronous work and records
 * Success or Fail in sqvKeyStatus, but only while the window is still loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using System.Collections.ObjectModel;
using System.Windows.Controls.Primitives;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;

using Obrinix.Common;
using Obrinix.Common.Move;
using Obrinix.Common.Utility;

using Obrinix.Business;

using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.ScheduleDialog;
using Obrinix.Presentation.UIPluginManager;
using Obrinix.Presentation.UISharedControl;
using System.IO;
using Obrinix.Common.Telemetry;

namespace Obrinix.Presentation.BDDVDMovePlugin
{
    partial class BDDVDMoveViewMode : INotifyPropertyChanged, ExtensionsInterfaceToHandleStringResource
    {
        #region event
        private ObservableCollection<Drive> _drivecol;

        /// <summary>
        /// Replacing the whole collection raises DriveCol so bindings pick up the new instance;
        /// changes to items inside the collection are reported by ObservableCollection itself.
        /// </summary>
        public ObservableCollection<Drive> DriveCol
        {
            get { return _drivecol; }
            set { _drivecol = value; OnPropertyChanged("DriveCol"); }
        }

        /// <summary>
        /// Backing store for every record shown in the move list; CalclateRecordCount and
        /// setDeleteCol both walk it.
        /// </summary>
        private ObservableCollection<BDDVDMoveRecord> _moveRecordCol;

        public ObservableCollection<BDDVDMoveRecord> MoveRecordCol
        {
            get { return _moveRecordCol; }
            set { _moveRecordCol = value; OnPropertyChanged("MoveRecordCol"); }
        }

        /// <summary>
        /// Subset of MoveRecordCol that setDeleteCol rebuilds from movable records whose device is
        /// connected.
        /// </summary>
        private ObservableCollection<BDDVDMoveRecord> _needMoverecordcol;

        public ObservableCollection<BDDVDMoveRecord> NeedMoverecordcol
        {
            get { return _needMoverecordcol; }
            set { _needMoverecordcol = value; OnPropertyChanged("NeedMoverecordcol"); }
        }

        private ObservableCollection<Record> _recordsToAlertUser;
        public ObservableCollection<Record> RecordsToAlertUser
        {
            get { return _recordsToAlertUser; }
            set { _recordsToAlertUser = value; OnPropertyChanged("RecordsToAlertUser"); }
        }

        /// <summary>
        /// Evaluated on every read from the current theme mode: Light selects the light dictionary
        /// icon, and any other mode selects the dark one. No change notification is raised for it.
        /// </summary>
        public string AlertImage
        {
            get
            {
                return AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Light           
                    ? "/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/VideoExport/icon_dialog_alert.png"
                    : "/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary_Dark/VideoExport/icon_dialog_alert.png";
            }
        }

        private string _moverecordcount = string.Empty;

        /// <summary>
        /// Whenever MoveRecordCol has a collection, the getter rebuilds the text from the movable
        /// count, so a value assigned through the setter only survives while the collection is
        /// null. Example: 5 records with 3 movable give "3" followed by the M_VIDEOLIST_01_08
        /// resource text.
        /// </summary>
        public string MoveRecordCount
        {
            get
            {
                if (_moveRecordCol != null)
                {
                    // Recomputed on each read so the count follows records whose IsRecordCanMove
                    // changes without any explicit refresh.
                    _moverecordcount = CalclateRecordCount().ToString() + this.S("M_VIDEOLIST_01_08");
                }

                return _moverecordcount;
            }

            set { _moverecordcount = value; OnPropertyChanged("MoveRecordCount"); }
        }

        private bool _deleteVideoChecked;

        public bool DeleteVideoChecked
        {
            get { return _deleteVideoChecked; }
            set { _deleteVideoChecked = value; OnPropertyChanged("DeleteVideoChecked"); }
        }

        public bool DiscEjectChecked
        {
            get { return _discEjectChecked; }
            set { _discEjectChecked = value; OnPropertyChanged("DiscEjectChecked"); }
        }

        private System.Windows.Visibility _discEjectVisibility;
        public System.Windows.Visibility DiscEjectVisibility
        {
            get { return _discEjectVisibility; }
            set { _discEjectVisibility = value; OnPropertyChanged("DiscEjectVisibility"); }
        }

        /// <summary>
        /// Counts records whose IsRecordCanMove is true; zero when the collection is empty. It
        /// enumerates _moveRecordCol directly, so callers must make sure the field is not null, as
        /// the MoveRecordCount getter does.
        /// </summary>
        private int CalclateRecordCount()
        {
            int count = 0;

            foreach (var record in _moveRecordCol)
            {
                if (((BDDVDMoveRecord)record).IsRecordCanMove)
                {
                    count = count + 1;
                }
            }

            return count;
        }

        private string _timecost = string.Empty;
        public string TimeCost
        {
            get { return _timecost; }
            set { _timecost = value; OnPropertyChanged("TimeCost"); }
        }

        private int _progressValue;
        public int WorkProgressValue
        {
            get
            {
                return _progressValue;
            }
            // Progress is an integer percentage; the taskbar value is derived from it, so both
            // names are raised to keep the two bindings in step.
            set
            {
                _progressValue = value;

                OnPropertyChanged("WorkProgressValue");

                // taskbar
                OnPropertyChanged("TaskbarWorkProgressValue");
            }
        }

        private int _workprogressvaluestr;

        public int WorkProgressValueStr
        {
            get { return _workprogressvaluestr; }
            set { _workprogressvaluestr = value; OnPropertyChanged("WorkProgressValueStr"); }
        }

        private double _taskbarWorkProgressValue;
        /// <summary>
        /// Converts the percentage to the 0.0–1.0 fraction that a taskbar progress value uses.
        /// Example: WorkProgressValue 45 gives 0.45.
        /// </summary>
        public double TaskbarWorkProgressValue
        {
            get
            {
                // The getter always overwrites the backing field from _progressValue, so a value
                // assigned through the setter is replaced on the next read.
                _taskbarWorkProgressValue = _progressValue / 100.0;

                return _taskbarWorkProgressValue;
            }
            set
            {
                _taskbarWorkProgressValue = value;
                OnPropertyChanged("TaskbarWorkProgressValue");
            }
        }

        private ObservableCollection<MovingRecord> _movingRecordList;
        public ObservableCollection<MovingRecord> MovingRecordList
        {
            get { return _movingRecordList; }
            set { _movingRecordList = value; }
        }

        private string _movingProgress = string.Empty;
        public string MovingProgress
        {
            get { return _movingProgress; }
            set { _movingProgress = value; OnPropertyChanged("MovingProgress"); }
        }

        /// <summary>
        /// Text is chosen on read and only while progress is below 99; from 99 on, the last chosen
        /// text is returned unchanged.
        /// </summary>
        private string _progressDescription = string.Empty;
        public string ProgressDescription
        {
            get
            {
                if (WorkProgressValue < 99)
                {
                    // The three disc tests are applied in order and each later match overwrites
                    // the earlier one. A SeeQVault disc that also reports BD or DVD therefore ends
                    // with the BD or DVD text. If none matches, the previous text, which starts
                    // empty, is kept. Example: progress 50 on a BD disc gives M_EXPORT_52_01.
                    if (DiscMoveInterface.instance.IsSeeQVault(this.ValidDiscInfo))
                    {
                        // Among SeeQVault discs, dual-layer DVD+R gets its own message (52_05);
                        // every other SeeQVault type uses 52_04.
                        if (this.ValidDiscInfo.DiscType == DiscType.DVD_PLUSRDL)
                        {
                            _progressDescription = GetString.GetResourceFromResourceDictionary("M_EXPORT_52_05");
                        }
                        else
                        {
                            _progressDescription = GetString.GetResourceFromResourceDictionary("M_EXPORT_52_04");
                        }
                    }
                    if (DiscMoveInterface.instance.IsBD(this.ValidDiscInfo))
                    {
                        _progressDescription = GetString.GetResourceFromResourceDictionary("M_EXPORT_52_01");
                    }

                    if (DiscMoveInterface.instance.IsDVD(this.ValidDiscInfo))
                    {
                        _progressDescription = GetString.GetResourceFromResourceDictionary("M_EXPORT_52_02");
                    }
                }

                return _progressDescription;
            }

            set { _progressDescription = value; OnPropertyChanged("ProgressDescription"); }
        }

        /// <summary>
        /// Filled from the resource dictionary when the field initializer runs, before the
        /// constructor body.
        /// </summary>
        private string _requireTime = GetString.GetResourceFromResourceDictionary("M_EXPORT_130");
        public string RequireTime
        {
            get { return _requireTime; }
            set { _requireTime = value; OnPropertyChanged("RequireTime"); }
        }

        private bool _needFormatChecked;
        public bool NeedFormatChecked
        {
            get { return _needFormatChecked; }
            set { _needFormatChecked = value; OnPropertyChanged("NeedFormatChecked"); }
        }

        /// <summary>
        /// Starts enabled so the format option can be chosen until something turns it off.
        /// </summary>
        private bool _needFormatEnabled = true;
        public bool NeedFormatEnabled
        {
            get { return _needFormatEnabled; }
            set { _needFormatEnabled = value; OnPropertyChanged("NeedFormatEnabled"); }
        }

        private double _neededCapacityProgressbar;
        /// <summary>
        /// The property name differs from its backing field name; bindings use NeededCapacityLen.
        /// </summary>
        public double NeededCapacityLen
        {
            get { return _neededCapacityProgressbar; }
            set { _neededCapacityProgressbar = value; OnPropertyChanged("NeededCapacityLen"); }
        }

        private double _usedCapacityProgressbar;
        public double UsedCapacityLen
        {
            get { return _usedCapacityProgressbar; }
            set { _usedCapacityProgressbar = value; OnPropertyChanged("UsedCapacityLen"); }
        }

        private string _neededWritingSize = "";
        public string NeededWritingSize
        {
            get { return _neededWritingSize; }
            set { _neededWritingSize = value; OnPropertyChanged("NeededWritingSize"); }
        }

        private bool _discCapacityNotEnough;
        public bool DiscCapacityNotEnough
        {
            get { return _discCapacityNotEnough; }
            set { _discCapacityNotEnough = value; OnPropertyChanged("DiscCapacityNotEnough"); }
        }

        #endregion event

        #region CommandBinding
        public RoutedCommand HelpBtn_Command { get; set; }
        public CommandBinding HelpBtn_CommandBinding { get; set; }
        public RoutedCommand DeleteItem_Command { get; set; }
        public CommandBinding DeleteItem_CommandBinding { get; set; }
        public RoutedCommand UpItem_Command { get; set; }
        public CommandBinding UpItem_CommandBinding { get; set; }
        public RoutedCommand DownItem_Command { get; set; }
        public CommandBinding DownItem_CommandBinding { get; set; }
        public RoutedCommand BDDVDMove_CancelCommand { get; set; }
        public CommandBinding BDDVDMove_Cancel_CommandBinding { get; set; }
        /// <summary>
        /// The only command built as a DelegateCommand. It is bound directly from the view model
        /// rather than through the window's CommandBindings, so it is not added there in the
        /// constructor.
        /// </summary>
        public DelegateCommand BDDVDMove_BeginCommand { get; set; }
        public RoutedCommand WritingProgress_CancelCommand { get; set; }
        public CommandBinding WritingProgress_CancelCommandBinding { get; set; }

        public RoutedCommand BDDVDReName_Command { get; set; }
        public CommandBinding BDDVDReName_CommandBinding { get; set; }

        #endregion CommandBinding

        #region PropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the given name and does nothing when no handler is
        /// subscribed. The name must match the property name exactly, or bindings will not refresh.
        /// </summary>
        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion PropertyChanged

        private int _writingVideoCount;
        private DateTime _writingStartDateTime;
        private string _writingDiscType;
       
        private ITelemetry _telemetry;
        /// <summary>
        /// Created on first read and then reused. LazyInitializer publishes a single instance even
        /// if the factory runs more than once under concurrent first access. Every event sent
        /// through it carries PluginId = BDDVDMove.
        /// </summary>
        public ITelemetry Telemetry
        {
            get
            {
                return LazyInitializer.EnsureInitialized(
                    ref _telemetry,
                    () =>
                    {
                        var telemetry = Obrinix.Common.Telemetry.Telemetry.CreateTelemetry();
                        telemetry.Properties.Add("PluginId", "BDDVDMove");
                        return telemetry;
                    });
            }
        }

        #region OnDragEventHandler
        private EventHandler<AsyncEventWithDataArgs<object>> dragHandler;
        #endregion OnDragEventHandler

        #region Logger
        private ILogger _logger;
        #endregion

        #region Handle BDDVDRename
        public event RenameHandler OnBDDVDRenameEvent;
        #endregion

        #region PrintLog
        /// <summary>
        /// Rebuilds _needMoverecordcol from scratch. It keeps only records that can be moved and
        /// whose device reports as connected, in MoveRecordCol order. The target collection must
        /// already exist, because Clear is called on it directly. An empty MoveRecordCol leaves it
        /// empty.
        /// </summary>
        private void setDeleteCol()
        {
            _needMoverecordcol.Clear();

            foreach (var item in MoveRecordCol)
            {
                if (item.IsRecordCanMove && ObrinixRecord.IsDeviceConnected(item.RecordItem))
                {
                    _needMoverecordcol.Add(item);
                }
            }
        }

        #endregion

        #region WindowClose
        private bool isMainWndClosed = false;
        #endregion WindowClose


        #region NSM Key Download
        /// <summary>
        /// Delegate fields held as fields so the same instance that was subscribed can later be
        /// unsubscribed.
        /// </summary>
        private EventHandler<AsyncEventWithDataArgs<Tuple<DiscMoveInterface.ACKeyDetectAndDownloadResultEnum, AsyncEventWithNoDataArgs>>> detectAndDownloadHandler;
        private EventHandler<AsyncEventWithNoDataArgs> ProcessingCPRMStarted;
        private EventHandler<AsyncEventWithNoDataArgs> ProcessingAACSStarted;
        private EventHandler<AsyncEventWithDataArgs<ACKeyDLParamter>> keyParam;
        private EventHandler<AsyncEventWithNoDataArgs> dKeyHandler;
        private EventHandler<AsyncEventWithDataArgs<DTCPKeyError>> dKeyHandler2;
        private IList<Drive> drives;
        private CancellationTokenSource ctsDiscKeyDl;
        private CancellationTokenSource ctsSqvKeyDl;

        private BDDVDMoveViewMode.KeyStatus _sqvKeyStatus;
        private object syncSetKeyStatus = new object();

        private BDDVDMoveViewMode.KeyStatus _discKeyStatus;
        #endregion NSM Key Download

        #region Volume customizing
        bool _writingStarted = false;
        private DeleteConfirmReturn dres = DeleteConfirmReturn.DeleteRes_No;
        private DeleteRecordConfirmationDialog dDialog;
        MessageReturn mres = MessageReturn.No;
        #endregion

        /// <summary>
        /// Disc description consulted by ProgressDescription through ValidDiscInfo for the BD, DVD
        /// and SeeQVault checks.
        /// </summary>
        DiscInfo _validDiscInfo;

        DateTime _validDiscTimeStamp = DateTime.Now;

        private Visibility _deleteVideoVisibility;

        #region Device Related
        private EventHandler<AsyncEventWithDataArgs<DiscStatus>> _driveStatusChanged;
        #endregion Device Related

        private ObservableCollection<string> _qualityComboBoxSource = new ObservableCollection<string>();

        /// <summary>
        /// -1 means no bitrate has been selected yet.
        /// </summary>
        private int _selectedBitrate = -1;
        private EncodeType _selectedEncodeType = EncodeType.BitRate;


        #region Event handlers
        private EventHandler<AsyncEventWithNoDataArgs> _mediumInserted;
        private EventHandler<AsyncEventWithNoDataArgs> _mediumEjected;

        private EventHandler<AsyncEventWithNoDataArgs> _driveRemovedHandler;

        private EventHandler<AsyncEventWithDataArgs<int>> writingProgressHandler;
        private EventHandler<AsyncEventWithDataArgs<WritingEventData>> writingEventHandler;
        private EventHandler<AsyncEventWithDataArgs<string>> writingRemainingTimeHandler;

        private EventHandler<AsyncEventWithNoDataArgs> writingCompleteHandler;

        private EventHandler<AsyncEventWithNoDataArgs> mediumEjectedHandler;
        public EventHandler<AsyncEventWithDataArgs<KeyValuePair<PROGRESSTYPE, List<Record>>>> BDDVDdeleterecord;
        // this event is the handle of the event : WritingOneCompleted
        private EventHandler<AsyncEventWithNoDataArgs> writingOneCompletedHandler;
        #endregion Event handlers

        #region contruct

        int _currentIndex = 0;

        private BDDVDMoveView _mainwnd;
        private BDDVDMoveProgress _progresswnd;

        /// <summary>
        /// Takes the list of records to move and the window that hosts them. The order of steps
        /// matters: the window and collection are stored before command bindings and drag handling
        /// are attached to the window, and the key-processing page is shown last.
        /// </summary>
        public BDDVDMoveViewMode(List<BDDVDMoveRecord> movelist, BDDVDMoveView movewnd)
        {
            _logger = LoggerManager.Create(LoggerConfig.BDDVD);

            // The ObservableCollection constructor copies the list's items, so later changes to
            // the caller's list are not reflected here.
            _moveRecordCol = new ObservableCollection<BDDVDMoveRecord>(movelist);
            _mainwnd = movewnd;

            // Marks the window as closed so later asynchronous callbacks can tell it is gone.
            _mainwnd.Closed += (s, e) =>
            {
                LogUtil.WriteInfo("[223039][BDDVDMoveViewMode] _mainwnd.Closed");

                this.isMainWndClosed = true;
                
                return;
            };

            touchDrives();

            //start chapter message timer
            chapterTimer.Interval = TimeSpan.FromMilliseconds(50);
            chapterTimer.Tick += new EventHandler(chapterTimer_Tick);
            chapterTimer.Start();


            #region command binding

            // Each routed command is added to the window's CommandBindings so that controls inside
            // the window invoking it reach these Executed and CanExecute handlers.
            BDDVDMove_CancelCommand = new RoutedCommand();
            BDDVDMove_Cancel_CommandBinding = new CommandBinding(BDDVDMove_CancelCommand, BDDVD_CancelCmdBinding_Executed, BDDVD_CancelCmdBinding_CanExecute);
            _mainwnd.CommandBindings.Add(BDDVDMove_Cancel_CommandBinding);

            DeleteItem_Command = new RoutedCommand();
            DeleteItem_CommandBinding = new CommandBinding(DeleteItem_Command, DeleteItem_CommandBinding_Executed, DeleteItem_CommandBinding_CanExecute);
            _mainwnd.CommandBindings.Add(DeleteItem_CommandBinding);

            HelpBtn_Command = new RoutedCommand();
            HelpBtn_CommandBinding = new CommandBinding(HelpBtn_Command, HelpBtn_CommandBinding_Executed, HelpBtn_CommandBinding_CanExecute);
            _mainwnd.CommandBindings.Add(HelpBtn_CommandBinding);

            UpItem_Command = new RoutedCommand();
            UpItem_CommandBinding = new CommandBinding(UpItem_Command, UpItem_CommandBinding_Executed, UpItem_CommandBinding_CanExecute);
            _mainwnd.CommandBindings.Add(UpItem_CommandBinding);

            DownItem_Command = new RoutedCommand();
            DownItem_CommandBinding = new CommandBinding(DownItem_Command, DownItem_CommandBinding_Executed, DownItem_CommandBinding_CanExecute);
            _mainwnd.CommandBindings.Add(DownItem_CommandBinding);

            BDDVDMove_BeginCommand = new DelegateCommand(BDDVD_BeginCmdBinding_Executed, BDDVD_BeginCmdBinding_CanExecuted);

            BDDVDReName_Command = new RoutedCommand();
            BDDVDReName_CommandBinding = new CommandBinding(BDDVDReName_Command, BDDVDReNameBinding_Executed, BDDVDReNameBinding_CanExecute);
            _mainwnd.CommandBindings.Add(BDDVDReName_CommandBinding);

            #endregion command binding

            // Add the event handle and firing the event. 
            InitMoveWindowDragEvent();

            // Set on a static, so it affects every DiscMoveInterface use: true only when the
            // current product is SXMD_23.
            DiscMoveInterface.IsPelvovanRelease = (OBRINIXTool.CurrentProduct == ProductType.SXMD_23);

            _mainwnd.comboDriveList.SelectionChanged += new SelectionChangedEventHandler(comboDriveList_SelectionChanged);
            // DriveEnumerated is on the shared DiscMoveInterface instance, so the handler stays
            // attached for as long as it is not removed.
            DiscMoveInterface.instance.DriveEnumerated += new EventHandler<AsyncEventWithNoDataArgs>(instance_DriveEnumerated);

            // Opens on the key-processing page with M_EXPORT_102 as its text.
            _mainwnd.SwitchContentPage(BDDVDMoveView.DiscExportSubPages.KeyProcess, this.S("M_EXPORT_102"));
        }
        #endregion contruct

        /// <summary>
        /// Wraps nsmKeyDownloadHelperSub in an entry/exit log scope. The retry path in
        /// nsmKeyDownload calls back into this method to start the whole key flow again.
        /// </summary>
        void nsmKeyDownloadHelper(CancellationTokenSource cts)
        {
            using (MethodInOut inOut = new MethodInOut("[nsm] nsmKeyDownloadHelper"))
            {
                nsmKeyDownloadHelperSub(cts);
                inOut.Result("");
            }
        }

        /// <summary>
        /// Chooses one of three flows. SXMD_23 products always download. Other products check an
        /// existing key when PlayerManagement reports one, and activate otherwise. Exceptions
        /// thrown while starting a flow are logged and not rethrown, which leaves the key status as
        /// it was.
        /// </summary>
        void nsmKeyDownloadHelperSub(CancellationTokenSource cts)
        {
            using (MethodInOut inOut = new MethodInOut("[nsm] nsmKeyDownloadHelperSub"))
            {
                try
                {
                    if (OBRINIXTool.CurrentProduct == ProductType.SXMD_23)
                    {
                        nsmKeyDownload(cts);
                    }
                    else if (BusinessFactoryGetter.Instance.PlayerManagement.HasNsmKey)
                    {
                        nsmKeyCheck(cts);
                    }
                    else
                    {
                        nsmKeyActivate(cts);
                    }
                }
                catch (Exception ex)
                {
                    inOut.Error(ex);
                }
                inOut.Result("");
            }
        }

        /// <summary>
        /// Starts an asynchronous key download and handles its completion once. The handler removes
        /// itself first, so a retry that re-enters this method attaches a fresh handler instead of
        /// stacking a second one.
        /// </summary>
        void nsmKeyDownload(CancellationTokenSource cts)
        {
            MethodInOut methodInOut = new MethodInOut("[BDDVDMoveViewMode] nsmKeyDownload()");
            try
            {
                // Declared as null before assignment so the lambda can refer to itself when
                // unsubscribing.
                EventHandler<AsyncEventWithNoDataArgs> nsmDownloadCompleted = null;
                nsmDownloadCompleted = (s1, e1) =>
                {
                    using (MethodInOut inOut = new MethodInOut("[BDDVDMoveViewMode] nsmKeyDownload() - nsmDownloadCompleted"))
                    {
                        BusinessFactoryGetter.Instance.PlayerManagement.NsmDownloadCompleted -= nsmDownloadCompleted;
                        nsmDownloadCompleted = null;

                        // If the window has closed or is no longer loaded, the result is only
                        // logged and sqvKeyStatus is left untouched.
                        if (_mainwnd != null && _mainwnd.IsLoaded)
                        {
                            if (e1.Error != null)
                            {
                                inOut.Error(e1.Error, "e1.Error");

                                // An InvalidTimeZoneException selects the EAS_ERR_04_01 message
                                // and any other error selects M_EXPORT_111. In either case "\r\n"
                                // is substituted for {0} to break the text across lines.
                                bool isInvalidTimeZone = e1.Error as InvalidTimeZoneException != null;
                                var message = string.Format(
                                    isInvalidTimeZone ? this.S("EAS_ERR_04_01") : this.S("M_EXPORT_111"),
                                    "\r\n");

                                MessageDialog md = new MessageDialog();
                                var userSelection = md.ObrinixMessageDialog(message, DialogType.Retry_Cancel, _mainwnd);
                                // Ok on the Retry/Cancel dialog restarts the whole helper flow;
                                // any other choice records Fail.
                                if (userSelection == MessageReturn.Ok)
                                {
                                    nsmKeyDownloadHelper(cts);
                                }
                                else
                                {
                                    this.sqvKeyStatus = BDDVDMoveViewMode.KeyStatus.Fail;
                                }
                            }
                            else
                            {
                                this.sqvKeyStatus = BDDVDMoveViewMode.KeyStatus.Success;
                            }
                        }
                        else
                        {
                            inOut.Info("_mainwnd is null or _mainwnd.IsLoaded = false");
                        }
                        inOut.Result(string.Format("sqvKeyStatus={0}", sqvKeyStatus));
                    }
                };
                // Subscribed before DownloadNsmKeyAsync is called so that a completion raised
                // early is not missed.
                BusinessFactoryGetter.Instance.PlayerManagement.NsmDownloadCompleted += nsmDownloadCompleted;

                if (_mainwnd != null)
                {
                    // The progress page switch is skipped when there is no window, but the
                    // download still starts.
                    _mainwnd.SwitchContentPage(BDDVDMoveView.DiscExportSubPages.KeyProcess, this.S("M_EXPORT_137"));
                }
                BusinessFactoryGetter.Instance.PlayerManagement.DownloadNsmKeyAsync();
                methodInOut.Result("");
            }
            finally
            {
                if (methodInOut != null)
                {
                    methodInOut.Dispose();
                }
            }
        }

        /// <summary>
        /// Asks for a check of the existing key and handles the answer once. DTCPKeyError.None
        /// means the key is usable and records Success. Any other value falls through to
        /// nsmKeyActivate with the same token source, so a bad key leads to activation rather than
        /// failure.
        /// </summary>
        void nsmKeyCheck(CancellationTokenSource cts)
        {
            MethodInOut methodInOut = new MethodInOut("[BDDVDMoveViewMode] nsmKeyCheck()");
            try
            {
                EventHandler<AsyncEventWithDataArgs<DTCPKeyError>> checkKeyComplete = null;
                // Self-removing handler, built the same way as in nsmKeyDownload so that only one
                // completion is processed.
                checkKeyComplete = (s1, e1) =>
                {
                    using (MethodInOut inOut = new MethodInOut("[BDDVDMoveViewMode] nsmKeyCheck() - checkKeyComplete"))
                    {
                        ObrinixDLNsmKeyEvent.Instance.CheckKeyCompleteEvent -= checkKeyComplete;
                        checkKeyComplete = null;

                        if (_mainwnd != null && _mainwnd.IsLoaded)
                        {
                            inOut.Info("e1.Data = {0}", e1.Data);

                            if (e1.Data != DTCPKeyError.None)
                            {
                                nsmKeyActivate(cts);
                            }
                            else
                            {
                                this.sqvKeyStatus = BDDVDMoveViewMode.KeyStatus.Success;
                            }
                        }
                        else
                        {
                            inOut.Info("_mainwnd is null or _mainwnd.IsLoaded = false");
                        }
                        inOut.Result("");
                    }
                };
                // Subscribed before CheckKey is called so that the completion is not lost if it is
                // raised early.
                ObrinixDLNsmKeyEvent.Instance.CheckKeyCompleteEvent += checkKeyComplete;
                ObrinixDLNsmKeyEvent.Instance.CheckKey();
                methodInOut.Result("");
            }
            finally
            {
                if (methodInOut != null)
                {
                    methodInOut.Dispose();
                }
            }
        }

        private bool updateRequireTime = false;

        private System.Threading.Timer touchDriveTimer;
        private string touchDrivePath;
        private int touchDriveCounter;

        private object lockObj = new object();

        System.Windows.Threading.DispatcherTimer dispatcherTimer = new System.Windows.Threading.DispatcherTimer();

        private string requireTimeStr = string.Empty;
        private bool _writeChapterChecked = true;

        /// <summary>
        /// Interval and Tick handler are set in the constructor, which also starts this timer.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer chapterTimer = new System.Windows.Threading.DispatcherTimer();

        private object touchDriveLockObj = new object();
    }
}
