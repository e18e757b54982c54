/*
 * Edits one recording booking in a WPF dialog. It creates a new booking for an EPG item, changes
 * an existing booking in place or moves it to another device, or adds a second booking on another
 * device. The constructor resolves the schedule, picks the candidate devices and fills the request
 * fields. On Loaded, HDD and conflict queries run on pool threads, and their results fill the
 * device combo, whose selection then drives the quality list, the size estimate, the warning panel
 * and the conflict list. The button handlers pass through preOrder_1st (duplicate check),
 * preOrder_2nd (confirmation) and preOrder_final (conflict check), after which OrderSchedule
 * closes the window and CreateSchedule sends the request from the Closed handler. UIDeviceList is
 * indexed by MachineComboBox.SelectedIndex throughout, and currentQuality, operationType and two
 * static flags carry state between these steps and across dialog instances.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Threading.Tasks;
using Obrinix.Business;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.UISharedControl;
using Obrinix.Common.Utility;
using Obrinix.Common.Setting.WebApi;
using Obrinix.Common.Setting;
using ThreadingTasks = System.Threading.Tasks;
using ObrinixBusinessLayer = Obrinix.Business;
using Obrinix.Common;

namespace Obrinix.Presentation.ScheduleDialog
{
    public partial class EditScheduleDLG : ObrinixAnimationDialogBase, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// All three placeholders receive int values, in the order event id, service id,
        /// broadcasting type.
        /// </summary>
        private const string getEventSqlFmt = "select * from events where events.event_id = {0} and events.service_id = {1} and events.broadcasting_type = {2}";

        /// <summary>
        /// The programme being booked. The constructor first copies in the EPG values and then
        /// overwrites them from the schedule. Recordingschedule stays null for a new booking, and
        /// many methods branch on that null to choose between new-booking and change behaviour.
        /// </summary>
        ReservedEpgItem _CurrentRecordingItem = new ReservedEpgItem();
        /// <summary>
        /// The setter replaces the whole item and notifies bindings. The constructor does not use
        /// it: it writes the fields of the existing item directly, which raises no notification for
        /// this property.
        /// </summary>
        public ReservedEpgItem CurrentRecordingItem
        {
            get{ return _CurrentRecordingItem; }
            set
            {
                this._CurrentRecordingItem = value;
                this.OnPropertyChanged("CurrentRecordingItem");
            }
        }

        /// <summary>
        /// The path is picked from the theme on each read. No change notification is raised, so the
        /// image follows the theme that applies when the binding reads it.
        /// </summary>
        public string AlertImage
        {
            get 
            {
                // Any theme mode other than Light falls through to the dark dictionary path.
                if (AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.Light)
                {
                    return "/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/SchedulePlugin/icon_dialog_alert.png";
                }
                else
                {
                    return "/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary_Dark/SchedulePlugin/icon_dialog_alert.png";
                }
            }
        }

        /// <summary>
        /// Bound to the warning panel. It starts Collapsed and is set only by updateWarningPanel,
        /// which derives it from whether the built text is empty.
        /// </summary>
        private Visibility _WarningPanelVisibility = Visibility.Collapsed;
        public Visibility WarningPanelVisibility
        {
            get { return this._WarningPanelVisibility; }
            set
            {
                this._WarningPanelVisibility = value;
                this.OnPropertyChanged("WarningPanelVisibility");
            }
        }

        /// <summary>
        /// Holds the CRLF-joined warning messages. It is written only by updateWarningPanel, right
        /// before the visibility is set.
        /// </summary>
        private string _WarningPanelText = string.Empty;
        public string WarningPanelText
        {
            get { return this._WarningPanelText; }
            set
            {
                this._WarningPanelText = value;
                this.OnPropertyChanged("WarningPanelText");
            }
        }

        /// <summary>
        /// The three warning flags rebuild the panel text whenever they are set. They raise no
        /// change notification of their own.
        /// </summary>
        private bool _IsWarningHddSize;
        /// <summary>
        /// Written by SetHddSize after each size comparison, and cleared when the auto entry is
        /// selected. Each write rebuilds the panel.
        /// </summary>
        public bool IsWarningHddSize
        {
            get { return this._IsWarningHddSize; }
            set
            {
                this._IsWarningHddSize = value;
                this.updateWarningPanel();
            }
        }

        private bool _IsWarningNotFoundProgram;
        /// <summary>
        /// Set once, in the Loaded handler, from the schedule's not-found state. The message it
        /// adds depends on reqEventId.
        /// </summary>
        public bool IsWarningNotFoundProgram
        {
            get { return this._IsWarningNotFoundProgram; }
            set
            {
                this._IsWarningNotFoundProgram = value;
                this.updateWarningPanel();
            }
        }

        private bool _IsWarningConflictForBdr;
        /// <summary>
        /// machineComboBox_SelectionChanged clears this on every device change and sets it again
        /// only for a continuing conflict, so the panel follows the selected device.
        /// </summary>
        public bool IsWarningConflictForBdr
        {
            get { return this._IsWarningConflictForBdr; }
            set
            {
                this._IsWarningConflictForBdr = value;
                this.updateWarningPanel();
            }
        }

        /// <summary>
        /// Rebuilds the text from nothing on every call. It reads the three instance flags and
        /// recomputes the static capacity flag, so the order in which callers set the flags does
        /// not matter. The messages always come in the same order: conflict, then free space or
        /// capacity, then not-found.
        /// </summary>
        void updateWarningPanel()
        {
            string warningText = string.Empty;

            // 予約容量アラートIDが0以外でかつ、選択されている機器が、通知対象となった機器かを判定
            bool isMediaRemainAlert = false;
            // The capacity alert applies only when the schedule carries a non-zero
            // mediaRemainAlertId and the selected combo entry is the same device and storage as
            // that schedule. The index checks keep the UIDeviceList lookup in range while the list
            // is still being filled.
            if (this.CurrentRecordingItem != null && this.CurrentRecordingItem.Recordingschedule != null && this.CurrentRecordingItem.Recordingschedule.mediaRemainAlertId != 0
                && 0 <= MachineComboBox.SelectedIndex && 0 < UIDeviceList.Count && MachineComboBox.SelectedIndex < UIDeviceList.Count)
            {
                // Both parts must match. For example, a schedule on device A storage 0, viewed
                // with the device A storage 1 entry selected, gives false, and no capacity message
                // appears.
                isMediaRemainAlert =   ((CurrentRecordingItem.Recordingschedule.DeviceId == UIDeviceList[MachineComboBox.SelectedIndex].DeviceId) &&
                                                    (CurrentRecordingItem.Recordingschedule.storageId == UIDeviceList[MachineComboBox.SelectedIndex].StorageId));
            }
            // This flag is static, so its value is shared by every instance of the dialog.
            IsWarningMediaRemainingCapacity = isMediaRemainAlert;

            // The order of the Add calls below fixes the order of the lines in the panel.
            List<string> warnings = new List<string>();

            if ( IsWarningConflictForBdr )
            {
                warnings.Add((string)GetString.GetResourceFromResourceDictionary("W_M_GUIDE_218"));
            }
            // The free-space warning takes priority: the capacity-alert message appears only when
            // free space is sufficient.
            if (this.IsWarningHddSize)
            {
                warnings.Add((string)GetString.GetResourceFromResourceDictionary("W_M_GUIDE_216"));
            }
            else if (IsWarningMediaRemainingCapacity)
            {
                warnings.Add((string)GetString.GetResourceFromResourceDictionary("W_M_GUIDE_220"));
            }
            if (this.IsWarningNotFoundProgram)
            {
                // 0x00010000 is 65536, the same event id that isSameProgram treats as having no
                // event. That id selects a different not-found message.
                if (this.reqEventId == 0x00010000)
                {
                    warnings.Add((string)GetString.GetResourceFromResourceDictionary("W_M_GUIDE_217"));
                }
                else
                {
                    warnings.Add((string)GetString.GetResourceFromResourceDictionary("W_M_GUIDE_222"));
                }
            }
            // Messages are joined with CRLF and no trailing separator. For example, the conflict
            // and HDD warnings give "A\r\nB". With no warnings the text is empty and the panel
            // collapses.
            foreach (string warning in warnings)
            {
                if (!string.IsNullOrEmpty(warningText))
                {
                    warningText += "\r\n";
                }
                warningText += warning;
            }

            this.WarningPanelText = warningText;

            this.WarningPanelVisibility = string.IsNullOrEmpty(warningText) ? Visibility.Collapsed : Visibility.Visible;
        }
       

        /// <summary>
        /// Static and written only by updateWarningPanel. It holds whether the capacity alert
        /// applies to the device selected most recently.
        /// </summary>
        internal static bool IsWarningMediaRemainingCapacity { get; set; } = false;   // 容量アラートが有効かどうか



        /// <summary>
        /// The text shown for the estimated size against free space. SetHddSize writes it, and it
        /// is cleared for the auto entry or when no device service is found.
        /// </summary>
        string _HddContainerSize = "";
        public String HddContainerSize
        {
            get { return this._HddContainerSize; }
            set
            {
                this._HddContainerSize = value;
                this.OnPropertyChanged("HddContainerSize");
            }
        }

        /// <summary>
        /// The handler is copied to a local first, so an unsubscribe between the null test and the
        /// call cannot turn the call into a null invocation.
        /// </summary>
        private void OnPropertyChanged(string propertyname)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyname));
            }
        }

        /// <summary>
        /// The plugin logger. The ReserveSchedule trace lines in the create and modify paths go
        /// here, beside the MethodInOut tracing.
        /// </summary>
        Common.Utility.ILogger _Logger = LoggerManager.Create(LoggerConfig.BasePlugin);

        /// <summary>
        /// Bound to ConflictListBox. SetConflictList clears and refills it, setWindowSize widens
        /// the window when it has entries, and ModifySchedule reads its selected entry.
        /// </summary>
        ObservableCollection<ObrinixConflictRecordingSchedule> _conflictList = new ObservableCollection<ObrinixConflictRecordingSchedule>();
        public ObservableCollection<ObrinixConflictRecordingSchedule> ConflictList
        {
            get { return this._conflictList; }
        }

        /// <summary>
        /// CreateSchedule and the STB token retry read only element 0.
        /// CreateReservedInfoCreateRequest clears the list before adding, while OrderSchedule
        /// appends to it.
        /// </summary>
        private List<ReservedInfoCreateRequest> reservedInfoCreateRequestList = new List<ReservedInfoCreateRequest>();

        /// <summary>
        /// Kept from the constructor argument. The constructor and initRequestParameter use the
        /// channel passed in directly.
        /// </summary>
        private ChannelItem ChannelItem { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        public delegate void CloseEditDlgHandler();
        public delegate void DelegateSetRecordFocus(ListView listview);

        ObservableCollection<EditScheduleDevice> _UIDeviceList = new ObservableCollection<EditScheduleDevice>();
        public ObservableCollection<EditScheduleDevice> UIDeviceList
        {
            get { return this._UIDeviceList; }
        }
        /// <summary>
        /// Called with null after the close animation ends and after each delete result other than
        /// code 804. The owner of the dialog supplies it.
        /// </summary>
        public DelegateSetRecordFocus SetRecordFocusDelegate { get; set; }

        /// <summary>
        /// The EPG item passed to the constructor. Both order paths pass it to the start-time
        /// check, and OrderBtn_Click reads its EndDate when that check fails.
        /// </summary>
        private EPGItem epgItem;
        /// <summary>
        /// Request fields filled by initRequestParameter and copied into every create request.
        /// reqEventId is also read by updateWarningPanel, and reqStartDateTime supplies the weekday
        /// for the weekly condition.
        /// </summary>
        int reqBct;
        DateTime reqStartDateTime;
        string reqStartDateTimeStr;
        int reqDuration;
        int reqServiceId;
        int reqEventId;
        string reqTitle;
        int reqParentalRate;

        /// <summary>
        /// Set only for an existing booking, when the selected entry's device differs from the
        /// schedule's device. UpdateBtn_Click uses it to send a change through the duplicate check
        /// and a new booking rather than an in-place modify.
        /// </summary>
        private bool _isDeviceChanged;

        /// <summary>
        /// The candidate devices, filled once in the constructor. GetHDDList queries each of them
        /// for HDD and conflict data, and autoOrder iterates them to find auto candidates.
        /// </summary>
        private List<ObrinixBusinessLayer.DeviceService> _deviceCollection = new List<ObrinixBusinessLayer.DeviceService>();
        /// <summary>
        /// Static, so once any dialog sees a user quality change, later dialogs stop replacing the
        /// quality with the per-device app setting on a device switch.
        /// </summary>
        private static bool qualityChangedByUserForApp = false;
        /// <summary>
        /// Remembers the only condition index that is visible in STB mode, so the cycling command
        /// stays on it.
        /// </summary>
        private int stbConditionComboBoxIndex;

        /// <summary>
        /// Starts as Non. Device selection, GetHDDList, updateQulity, IsEnoughSizeToCreateSchedule
        /// and autoOrder all write it, and each write is logged by the setter.
        /// </summary>
        private int _currentQuality = (int)RecodingQuality.Non;
        private int currentQuality
        {
            get { return _currentQuality; }
            set
            {
                LogUtil.WriteInfo(string.Format("[EditScheduleDLG] currentQuality_set {0}", value));
                _currentQuality = value;
            }
        }
        /// <summary>
        /// The last BD AVC quality seen, from defaults, the stored schedule or a user pick.
        /// adjustManualModeQuality uses it when an HDDRAC1 quality moves to a BDR entry, and
        /// setDefaultvalue saves it.
        /// </summary>
        private int lastBdrAvcQuality { get; set; }

        /// <summary>
        /// Order and Append both go through preOrder_1st. The value decides the confirmation text
        /// in preOrder_2nd and whether CreateSchedule deletes the old schedule afterwards.
        /// </summary>
        private enum OperationType
        {
            /// <summary>
            /// Null is the default value until a button handler assigns the operation.
            /// </summary>
            Null = 0,
            Order,
            Update,
            Append,
            Cancel,
        }
        /// <summary>
        /// Assigned first thing in each button handler. The create completion handler and
        /// OrderScheduleComplete read it later, after the window has closed, to decide whether to
        /// delete the original schedule.
        /// </summary>
        private OperationType operationType;

        /// <summary>
        /// These flags are fixed by the constructor and not changed afterwards. The one exception
        /// is qualityChangedByUser, which the quality combo handler sets.
        /// </summary>
        private bool isCreateSchedule { get; set; } = false;
        private bool isTimerSchedule { get; set; } = false;
        private bool isAutoSchedule { get; set; } = false;
        private bool isBdSchedule { get; set; } = false;
        private bool qualityChangedByUser { get; set; }
        private bool isStbMode { get; set; }

        /// <summary>
        /// Either rs or epgItem may be null. When both are given, the schedule's values win over
        /// the EPG values. The constructor classifies the booking, gathers candidate devices, fills
        /// the request fields and primes the settings manager, and it leaves every
        /// control-dependent step to Loaded.
        /// </summary>
        public EditScheduleDLG(RecordingSchedule rs, EPGItem epgItem, ChannelItem channelItem) : base(ActionType.opacity)
        {
            using (MethodInOut mi = new MethodInOut("[EditScheduleDLG] ctr(rs={0}, epgItem={1})",
                (rs == null) ? "null" : rs.id,
                (epgItem == null) ? "null" : string.Format("[{0}, {1}, {2}, {3}]", epgItem.BroadcastingType, epgItem.ServiceId, epgItem.EventId, epgItem.Title)))
            {
                try
                {
                    // Must run first, because the handlers attached below and the Loaded work
                    // refer to named controls.
                    InitializeComponent();
                    IDeviceManager dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                    Owner = OBRINIXUtil.DefaultOrner;

                    this.ChannelItem = channelItem;
                    this.epgItem = epgItem;

                    if (rs == null)
                    {
                        // With no schedule passed in, an existing booking for the EPG item is
                        // looked up. If none is found, the dialog creates a new booking.
                        rs = ScheduleCommon.GetTargetSchedule(epgItem, true);
                    }

                    if (epgItem != null)
                    {
                        // Duration is cast from TotalSeconds, so fractions are cut off. For
                        // example, 1799.5 seconds becomes 1799.
                        CurrentRecordingItem.broadcastingType = (int)epgItem.BroadcastingType;
                        CurrentRecordingItem.Description_id = epgItem.Description_id;
                        CurrentRecordingItem.duration = (int)epgItem.Duration.TotalSeconds;
                        CurrentRecordingItem.FreeCAmode = epgItem.Free_CA_mode;
                        CurrentRecordingItem.ParentRating = epgItem.Parental_rating;
                        CurrentRecordingItem.EndDate = epgItem.EndDate;
                        CurrentRecordingItem.EventId = epgItem.EventId;
                        CurrentRecordingItem.serviceId = (int)epgItem.ServiceId;
                        CurrentRecordingItem.componentType = (int)epgItem.Video_component;
                        CurrentRecordingItem.startDateTime = epgItem.StartDate;
                        CurrentRecordingItem.title = epgItem.Title;
                    }
                    if (channelItem != null)
                    {
                        // Display number is the channel number times 10 plus the branch number.
                        // For example, channel 101 branch 2 gives 1012.
                        CurrentRecordingItem.channelNumber = ((channelItem.channel.channelNumber * 10) + channelItem.channel.branchNumber);
                    }
                    // When a schedule exists, its values replace the EPG values copied above.
                    if (rs != null)
                    {
                        // Recordingschedule being non-null from here on is what every later check
                        // uses to tell a change apart from a new booking.
                        CurrentRecordingItem.Recordingschedule = rs;
                        CurrentRecordingItem.DeviceId = rs.DeviceId;
                        CurrentRecordingItem.broadcastingType = rs.broadcastingType;
                        CurrentRecordingItem.channelNumber = rs.channelNumber;
                        CurrentRecordingItem.componentType = rs.componentType;
                        CurrentRecordingItem.duration = rs.duration;
                        CurrentRecordingItem.EventId = rs.eventId;
                        CurrentRecordingItem.serviceId = rs.serviceId;
                        // The stored start is a string parsed with DateTime.Parse. If it does not
                        // parse, the exception reaches the catch below, which logs it and
                        // rethrows.
                        CurrentRecordingItem.startDateTime = DateTime.Parse(rs.startDateTime);
                        CurrentRecordingItem.title = rs.title;
                        if (this.epgItem == null)
                        {
                            // With an EPG item present, its parental rating is kept. The
                            // schedule's rating is used only when there is no EPG item.
                            CurrentRecordingItem.ParentRating = rs.parentalRate;
                        }

                        mi.Info("[rs][{0}][{1}] title={2}", rs.DeviceId, rs.id, rs.title);
                        mi.Info("[schedule][{0}][{1}] startDateTime={2}, duration={3}, recordingFlag={4}", rs.DeviceId, rs.id, rs.startDateTime, rs.duration, rs.recordingFlag);
                        mi.Info("[schedule][{0}][{1}] broadcastingType={2}, serviceId={3}, eventId={4}", rs.DeviceId, rs.id, rs.broadcastingType, rs.serviceId, rs.eventId);
                        mi.Info("[schedule][{0}][{1}] channelNumber={2}, channelName={3}", rs.DeviceId, rs.id, rs.channelNumber, rs.channelName);
                        mi.Info("[schedule][{0}][{1}] quality={2}, conditionId={3}, creatorId={4}", rs.DeviceId, rs.id, rs.quality, rs.conditionId, rs.creatorId);
                        mi.Info("[schedule][{0}][{1}] mediaRemainAlertId={2}, conflictId={3}, priority={4}", rs.DeviceId, rs.id, rs.mediaRemainAlertId, rs.conflictId, rs.priority);
                        mi.Info("[schedule][{0}][{1}] parentalRate={2}, stbSyncStatus={3}, stbSyncErrorReason={4}", rs.DeviceId, rs.id, rs.parentalRate, rs.stbSyncStatus, rs.stbSyncErrorReason);
                    }

                    if (rs == null)
                    {
                        this.isCreateSchedule = true;
                        // For a new booking, STB mode follows the broadcasting type of the EPG
                        // item. For an existing booking, it follows the device type of the
                        // schedule.
                        this.isStbMode = (CurrentRecordingItem.broadcastingType == (int)BroadcastingType.STB);
                    }
                    else
                    {
                        // An event id of 0 marks a timer booking rather than a programme booking.
                        isTimerSchedule = (rs.eventId == 0);

                        // Device types other than the three listed leave isBdSchedule,
                        // isAutoSchedule and isStbMode false.
                        switch (rs.deviceType)
                        {
                            case DeviceType.BDRECORDER:
                            case DeviceType.InternalBD:
                                // Storage id 2 marks a booking made directly to disc.
                                if (rs.storageId == 2)
                                {
                                    this.isBdSchedule = true;
                                }

                                // Decides in UpdateBtn_Click whether an unchanged-device update
                                // skips straight to confirmation.
                                this.isAutoSchedule = OBRINIXUtil.IsAutoSchedule(rs);
                                break;

                            case DeviceType.DTVStation:
                                this.isStbMode = true;
                                break;
                        }
                    }
                    mi.Info("isCreateSchedule={0}, isBdSchedule={1}, isTimerSchedule={2}, isAutoSchedule={3}, isStbSchedule={4} ",
                        this.isCreateSchedule, this.isBdSchedule, this.isTimerSchedule, this.isAutoSchedule, this.isStbMode);

                    // Candidate devices: STB mode offers only connected STBs that support
                    // scheduling. A timer or direct-disc booking on a BD recorder is limited to
                    // that one recorder. Every other case offers all connected, schedule-capable
                    // devices that are not STBs.
                    if (this.isStbMode)
                    {
                        // FindMatchedAll may return null, so the result is tested before AddRange.
                        List<ObrinixBusinessLayer.DeviceService> devices =
                            dm.AllDeviceCollection.FindMatchedAll(t => t.Properties.DeviceType == DeviceType.DTVStation && t.Properties.IsScheduleSupport && dm.IsConnected(t));
                        if (null != devices)
                        {
                            _deviceCollection.AddRange(devices); // STB
                        }
                    }
                    else if (isTimerSchedule || this.isBdSchedule)
                    {
                        // 番組予約タイマー、もしくはBD直接予約
                        if (rs.deviceType == DeviceType.BDRECORDER || rs.deviceType == DeviceType.InternalBD)
                        {
                            // If the recorder cannot be found by id, the collection stays empty,
                            // GetHDDList produces no entries for it, and no device is offered.
                            ObrinixBusinessLayer.DeviceService nvr = dm.GetDeviceServiceFromAllDeviceByID(rs.DeviceId);
                            if (nvr != null)
                            {
                                _deviceCollection.Add(nvr);
                            }
                        }
                        else
                        {
                            // A timer booking on a device that is not a BD recorder still gets the
                            // full non-STB candidate list.
                            List<ObrinixBusinessLayer.DeviceService> devices =
                            dm.AllDeviceCollection.FindMatchedAll(t => t.Properties.DeviceType != DeviceType.DTVStation && t.Properties.IsScheduleSupport && dm.IsConnected(t));
                            if (null != devices)
                            {
                                _deviceCollection.AddRange(devices);  // NVR含
                            }
                        }
                    }
                    else
                    {
                        List<ObrinixBusinessLayer.DeviceService> devices =
                            dm.AllDeviceCollection.FindMatchedAll(t => t.Properties.DeviceType != DeviceType.DTVStation && t.Properties.IsScheduleSupport && dm.IsConnected(t));
                        if (null != devices)
                        {
                            _deviceCollection.AddRange(devices);
                        }
                    }
                    if (this._deviceCollection == null)
                    {
                        mi.Info("[devices] null");
                    }
                    else
                    {
                        mi.Info("[devices] Count={0}", this._deviceCollection.Count);
                        foreach (ObrinixBusinessLayer.DeviceService ds in this._deviceCollection)
                        {
                            mi.Info("[devices] {0}, {1}, {2}", ds.Properties.DeviceType, ds.Properties.Id, ds.Properties.Name);
                        }
                    }

                    // Request fields are taken from the schedule when present, otherwise from the
                    // EPG item.
                    this.initRequestParameter(epgItem, this.CurrentRecordingItem.Recordingschedule, channelItem);

                    // A shared singleton. It is initialised with this dialog's candidates on every
                    // construction.
                    ReservedSettingMrg settingMrg = ReservedSettingMrg.GetInstance();
                    // The settings manager must know the candidate devices before any default
                    // device, condition or quality is read from it.
                    settingMrg.InitializeData(this._deviceCollection);

                    this.qualityChangedByUser = false;

                    // The quality handler is attached now, but the machine combo handler is
                    // attached only at the end of the GetHDDList callback.
                    QualityComboBox.SelectionChanged += this.QualityComboBox_SelectionChanged;
                    // The HDD, conflict and condition setup waits for Loaded, because it fills and
                    // selects items in controls built by InitializeComponent.
                    Loaded += EditScheduleDLG_Loaded;
                }
                catch (Exception exception)
                {
                    mi.Error(exception);
                    // A constructor failure is logged and rethrown, so no half-built dialog is
                    // returned.
                    throw;
                }
                mi.Result();
            }
        }

        #region "reserve actions"

        /// <summary>
        /// Every request field is reset first, so a call with neither a schedule nor an EPG item
        /// leaves zeros and nulls rather than earlier values.
        /// </summary>
        private void initRequestParameter(EPGItem epgItem, RecordingSchedule rs, ChannelItem channelItem)
        {
            this.reqBct = 0;
            this.reqStartDateTime = DateTime.MinValue;
            this.reqStartDateTimeStr = null;
            this.reqDuration = 0;
            this.reqServiceId = 0;
            this.reqEventId = 0;
            this.reqParentalRate = 0;

            // The schedule takes priority over the EPG item.
            if (rs != null )
            {
                this.reqBct = rs.broadcastingType;
                this.reqServiceId = rs.serviceId;
                this.reqEventId = rs.eventId;
                this.reqStartDateTime = DateTime.Parse(rs.startDateTime);
                this.reqStartDateTimeStr = rs.startDateTime;
                this.reqDuration = rs.duration;
                // When the stored title is the fixed age-restriction text, the real title is read
                // from the main device's EPG database.
                this.reqTitle = (rs.title == "視聴年齢制限番組") ? this.getOriginalEpgTitle(rs) : rs.title;
                this.reqParentalRate = rs.parentalRate;
            }
            else if( epgItem != null)
            {
                this.reqBct = (int)epgItem.BroadcastingType;
                this.reqServiceId = (int)epgItem.ServiceId;
                this.reqEventId = (int)epgItem.EventId;
                this.reqStartDateTime = epgItem.StartDate;
                // Invariant culture keeps the digits and separators fixed whatever the thread
                // culture. The zzz part carries the UTC offset.
                this.reqStartDateTimeStr = epgItem.StartDate.ToString("yyyy-MM-ddTHH:mm:sszzz", System.Globalization.DateTimeFormatInfo.InvariantInfo);
                this.reqDuration = (int)epgItem.Duration.TotalSeconds;
                this.reqTitle = (epgItem.Title == "視聴年齢制限番組") ? this.getOriginalEpgTitle(epgItem) : epgItem.Title;
                this.reqParentalRate = (int)epgItem.Parental_rating;
            }

            // With no title from either source, the title becomes the service name followed by the
            // start time.
            if( string.IsNullOrEmpty( this.reqTitle ) && channelItem != null )
            {
                // For example, the service name followed by a space and the start time, with the
                // DateTime printed by its default ToString under the current culture.
                this.reqTitle = string.Format("{0} {1}", channelItem.channel.serviceName, this.CurrentRecordingItem.startDateTime);
            }
        }

        /// <summary>
        /// Returns the stored schedule title when the database lookup gives null or empty.
        /// </summary>
        private string getOriginalEpgTitle(RecordingSchedule rs)
        {
            string epgTitle = this.getOriginalEpgTitle(rs.broadcastingType, rs.serviceId, rs.eventId);
            if (!string.IsNullOrEmpty(epgTitle))
            {
                return epgTitle;
            }
            return rs.title;
        }

        /// <summary>
        /// Same fallback as the schedule overload, but based on the EPG item's own title.
        /// </summary>
        private string getOriginalEpgTitle(EPGItem epgItem)
        {
            string epgTitle = this.getOriginalEpgTitle((int)epgItem.BroadcastingType, (int)epgItem.ServiceId, (int)epgItem.EventId);
            if (!string.IsNullOrEmpty(epgTitle))
            {
                return epgTitle;
            }
            return epgItem.Title;
        }

        /// <summary>
        /// Returns the description_1 value of the first non-null matching event, or null when the
        /// main device does not support schedules or no row matches. The overloads above then fall
        /// back to the stored title.
        /// </summary>
        private string getOriginalEpgTitle(int bct, int serviceId, int eventId)
        {
            // Queries the main device even when the booking belongs to another device.
            using (MethodInOut mi = new MethodInOut("[EditScheduleDLG] getOriginalEpgTitle({0}, {1}, {2})", bct, serviceId, eventId))
            {
                string title = null;

                // 視聴年齢制限中のタイトル取得
                IDeviceManager dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                ObrinixBusinessLayer.DeviceService mainDevice = dm.MainDevice;
                // When the main device does not support schedules, nothing is queried and null is
                // returned.
                if (mainDevice.Properties.IsScheduleSupport)
                {
                    // 本体から処理(虚構の番組ガイドが冒頭に表示されるのを回避する為、番組ガイドから取得しない)
                    using (IEnumerator<EpgEvent> items = mainDevice.EpgService.ExecuteQuery(string.Format(getEventSqlFmt, eventId, serviceId, bct)))
                    {
                        if (items != null)
                        {
                            while (items.MoveNext())
                            {
                                EpgEvent epgEvent = items.Current;
                                if (epgEvent != null)
                                {
                                    // The description_1 property is taken as the title. The first
                                    // non-null event ends the loop, so later matches are ignored.
                                    title = epgEvent.GetPropertyValue<string>(DBProperty.description_1);
                                    break;
                                }
                            }
                        }
                    }
                }
                mi.Result(title);
                return title;
            }
        }

        /// <summary>
        /// GetHDDList only starts background work, so the device list is still empty while
        /// InitCondition runs. Exceptions here are logged and not rethrown.
        /// </summary>
        private void EditScheduleDLG_Loaded(object sender, RoutedEventArgs e)
        {
            using (MethodInOut mi = new MethodInOut("[EditScheduleDLG] EditScheduleDLG_Loaded()"))
            {
                try
                {
                    // GetHDDList only queues the background work. InitCondition then fills the
                    // condition combo synchronously, and setting the not-found flag triggers
                    // updateWarningPanel before any device is selected; that is the reason for its
                    // index checks.
                    this.GetHDDList();
                    this.InitCondition();
                    this.IsWarningNotFoundProgram = RecordingSchedule.IsNotFoundProgramSchedule(this.CurrentRecordingItem.Recordingschedule);
                }
                catch (Exception exception)
                {
                    mi.Error(exception);
                }
                mi.Result();
            }
        }

        /// <summary>
        /// The quality passed is Non unless the user changed it in this dialog. A user change also
        /// sets the static flag for later dialogs. A valid MachineComboBox selection is required.
        /// </summary>
        private void setDefaultvalue()
        {
            // The static flag is set before the settings are saved, so it is already true for any
            // dialog opened afterwards.
            if (this.qualityChangedByUser)
            {
                EditScheduleDLG.qualityChangedByUserForApp = true;
            }
            int index = this.MachineComboBox.SelectedIndex;
            int conditionIndex = this.ConditionComboBox.SelectedIndex;
            // Passing Non for both values when the user changed nothing lets SetDefaultValue keep
            // its existing quality defaults.
            int quality = this.qualityChangedByUser ? this.currentQuality : (int)RecodingQuality.Non;
            int bdrAvcQuality = this.qualityChangedByUser ? this.lastBdrAvcQuality : (int)RecodingQuality.Non;
            // Indexes UIDeviceList by the combo index, so the auto entry is passed here when it is
            // selected.
            ReservedSettingMrg.GetInstance().SetDefaultValue(this.UIDeviceList[index], conditionIndex, quality, bdrAvcQuality);
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            using (MethodInOut mi = new MethodInOut("[EditScheduleDLG] CancelBtn_Click()"))
            {
                // Cancel only closes the dialog. No request is sent.
                this.operationType = OperationType.Cancel;
                this.CloseDialogEX(true);
                mi.Result();
            }
        }
 
        private void UpdateBtn_Click(object sender, RoutedEventArgs e)
        {
            using (MethodInOut mi = new MethodInOut("[EditScheduleDLG] UpdateBtn_Click()"))
            {
                this.operationType = OperationType.Update;

                // Changing an STB booking is refused with a message, which names the device when
                // it can be found.
                if (isStbMode)
                {
                    string msg = (string)GetString.GetResourceFromResourceDictionary("STB_E_SCH_023");
                    if (null != this.CurrentRecordingItem.Recordingschedule)
                    {
                        IDeviceManager stbDm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                        ObrinixBusinessLayer.DeviceService stbDs = stbDm.GetDeviceServiceFromAllDeviceByID(this.CurrentRecordingItem.Recordingschedule.DeviceId);
                        if (null != stbDs)
                        {
                            msg = string.Format((string)GetString.GetResourceFromResourceDictionary("STB_E_SCH_022"), stbDs.Properties.Name);
                        }
                    }
                    ScheduleCommon.ShowMessage(msg, DialogType.Infomation, IconType.Warning);
                    mi.Result("skip! (update stb schedule)"); return;
                }

                // The auto entry has an empty DeviceId and is rejected by the next check, so
                // Update needs a real device.
                EditScheduleDevice editDs = this.MachineComboBox.SelectedItem as EditScheduleDevice;
                if (editDs == null)
                {
                    mi.Info("skip (editDs == null)"); return;
                }
                if (string.IsNullOrEmpty(editDs.DeviceId))
                {
                    mi.Info("skip (string.IsNullOrEmpty(editDs.DeviceId))"); return;
                }
                IDeviceManager dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                ObrinixBusinessLayer.DeviceService ds = dm.GetDeviceServiceFromAllDeviceByID(editDs.DeviceId);
                if (ds == null)
                {
                    mi.Info("skip (ds == null)"); return;
                }

                // A device change first checks for a duplicate on the new device. An auto-created
                // schedule goes straight to confirmation. Anything else is changed in place after
                // confirmation, once the dialog has closed.
                if (_isDeviceChanged)
                {
                    this.preOrder_1st(ds);
                }
                else if (this.isAutoSchedule)
                {
                    this.preOrder_2nd(ds);
                }
                else
                {
                    // An in-place change on the same device is confirmed here directly instead of
                    // going through preOrder_2nd.
                    MessageDialog dialog = new MessageDialog();
                    string mesage = GetString.GetResourceFromResourceDictionary("E_SCH_ERR_03") as string;
                    MessageReturn returnvalue =
                        dialog.ObrinixMessageDialog(mesage, DialogType.WarningNoAnimation, Application.Current.MainWindow, IconType.None);
                    if (returnvalue == MessageReturn.Mbok)
                    {
                        // Subscribing to Closed makes ModifySchedule run after the window is gone
                        // rather than during the click.
                        this.Closed += this.ModifySchedule;
                        this.CloseDialogEX(true);
                    }
                }

                mi.Result();
            }
        }

        /// <summary>
        /// For a new booking Recordingschedule is null, so isSameProgram returns false for every
        /// item and the flow always reaches preOrder_2nd. A duplicate can only be found for Update
        /// and Append.
        /// </summary>
        private void preOrder_1st(ObrinixBusinessLayer.DeviceService ds)
        {
            using (MethodInOut mi = new MethodInOut("[EditScheduleDLG] preOrder_1st({0})", ds.Properties.Name))
            {
                // If the target device already holds the same programme, the user is only told,
                // and nothing is booked.
                RecordingSchedule rs = ds.RecordingScheduleService.Items.FindMatched(t => this.isSameProgram(t, this._CurrentRecordingItem.Recordingschedule));
                if (rs != null)
                {
                    MessageDialog dialog = new MessageDialog();
                    // 00機にすでに予約があります。
                    // 同一番組を2つの機器で予約しますか？
                    dialog.ObrinixMessageDialog(
                        string.Format((string)GetString.GetResourceFromResourceDictionary("E_SCH_ERR_09"), ds.Properties.Name, Environment.NewLine),
                        DialogType.Infomation, Application.Current.MainWindow, IconType.None);
                }
                else
                {
                    this.preOrder_2nd(ds);
                }
                mi.Result();
            }
        }

        private void preOrder_2nd(ObrinixBusinessLayer.DeviceService ds)
        {
            using (MethodInOut mi = new MethodInOut("[EditScheduleDLG] preOrder_2nd({0})", ds.Properties.Name))
            {
                string mesage;
                // Order reaches the default branch, gets an empty message and so skips the dialog.
                switch (this.operationType)
                {
                    case OperationType.Append:
                        // Append names both the device of the existing schedule and the new
                        // device, so the current schedule and its device must both be found. Order
                        // has no confirmation text and goes straight on.
                        mesage = string.Format(GetString.GetResourceFromResourceDictionary("E_SCH_ERR_08") as string, ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.GetDeviceServiceFromAllDeviceByID(this.CurrentRecordingItem.Recordingschedule.DeviceId).Properties.Name, ds.Properties.Name);
                        break;
                    case OperationType.Update:
                        mesage = GetString.GetResourceFromResourceDictionary("E_SCH_ERR_03") as string;
                        break;
                    default:
                        mesage = string.Empty;
                        break;
                }

                // Only an Mbok answer keeps this true. Any other return value stops the booking
                // silently.
                bool execReserve = true;
                if (!string.IsNullOrEmpty(mesage))
                {

                    MessageDialog dialog = new MessageDialog();
                    MessageReturn returnvalue =
                        dialog.ObrinixMessageDialog(mesage, DialogType.WarningNoAnimation, OBRINIXUtil.DefaultOrner, IconType.None);
                    if (returnvalue != MessageReturn.Mbok)
                    { 
                        execReserve = false;
                    }   
                }
                if (execReserve)
                {
                    this.preOrder_final(ds);
                }
                mi.Result();
            }
        }

        private void preOrder_final(ObrinixBusinessLayer.DeviceService ds)
        {
            using (MethodInOut mi = new MethodInOut("[EditScheduleDLG] preOrder_final({0})", ds.Properties.Name))
            {

                // The conflict query is synchronous, so it runs on a pool thread. The result is
                // marshalled back to the UI thread at Background priority before any dialog is
                // shown. Failures in either part are only logged.
                ThreadingTasks.Task.Factory.StartNew(() =>
                {
                    using (MethodInOut mi2 = new MethodInOut("[EditScheduleDLG] preOrder_final({0}) - StartNew", ds.Properties.Name))
                    {
                        OBRINIXUtil.SetCurrentThreadCultureInfo();
                        try
                        {
                            // getConflict catches its own exceptions and returns an error result,
                            // though it may return null, which isConflict also treats as no
                            // conflict.
                            AsyncEventWithDataArgs<ConflictListGetResponse> e = this.getConflict(ds);
                            ThreadingTasks.Task.Factory.ExecuteOnUIContext(() =>
                            {
                                using (MethodInOut mi3 = new MethodInOut("[EditScheduleDLG] preOrder_final({0}) - ExecuteOnUIContext", ds.Properties.Name))
                                {
                                    try
                                    {
                                        bool execReserve = true;
                                        // A failed or empty conflict query counts as no conflict,
                                        // so booking goes ahead.
                                        if (this.isConflict(e))
                                        {
                                            MessageReturn returnvalue = this.showConflictWarningDialog(e);
                                            if (returnvalue != MessageReturn.Mbok)
                                            {
                                                execReserve = false;
                                            }
                                        }
                                        if (execReserve)
                                        {
                                            // OrderSchedule runs on the UI thread here and reads
                                            // the machine combo selection again, rather than using
                                            // the ds passed in.
                                            this.OrderSchedule();
                                        }
                                    }
                                    catch(Exception ex)
                                    {
                                        mi3.Error(ex);
                                    }
                                    mi3.Result();
                                }
                            }, System.Windows.Threading.DispatcherPriority.Background);
                        }
                        catch(Exception ex)
                        {
                            mi2.Error(ex);
                        }
                        mi2.Result();
                    }
                });
                mi.Result();
            }
        }

        /// <summary>
        /// Picks a device at random from the candidates that hold no duplicate, have no conflict
        /// and have enough space. It books on that device directly, without the conflict dialog,
        /// and then closes.
        /// </summary>
        private void autoOrder()
        {
            using (MethodInOut mi = new MethodInOut("[EditScheduleDLG] autoOrder()"))
            {
                // Index 5 is the programme-name condition. NVRs and STBs are left out for it.
                bool isScheduleByProgramName = this.ConditionComboBox.SelectedIndex == 5;

                // 入力候補を作成
                Dictionary<EditScheduleDevice, ObrinixBusinessLayer.DeviceService> autoDevices = new Dictionary<EditScheduleDevice, ObrinixBusinessLayer.DeviceService>();
                // Exceptions are caught per device, so one failing device does not remove the
                // others from the candidates.
                foreach (ObrinixBusinessLayer.DeviceService device in this._deviceCollection)
                {
                    try
                    {
                        if (isScheduleByProgramName)
                        {
                            if (device.Properties.DeviceType == DeviceType.NVRECORDER || device.Properties.DeviceType == DeviceType.DTVStation)
                            {
                                mi.Info("skip {0} (isScheduleByProgramName and DeviceType == {1})", device.Properties.Name, device.Properties.DeviceType);
                                continue;
                            }
                        }

                        // Uses the ReservedEpgItem overload, comparing each device's schedules
                        // against the programme being booked.
                        RecordingSchedule rs = device.RecordingScheduleService.Items.FindMatched(t => this.isSameProgram(t, this.CurrentRecordingItem));
                        if (rs != null)
                        {
                            mi.Info("skip {0} (exists same program schedule)", device.Properties.Name);
                            continue;
                        }
                        // CreateScheduleメソッドで毎回配列を参照するので、ここで作った配列をそのまま食わせるのではなく
                        // スケジュールが成功するデバイスの中からランダムで選択するように変更

                        EditScheduleDevice internalDs = this.UIDeviceList.FindMatched(d => d.DeviceId == device.Properties.Id && d.StorageId == 0);
                        if (internalDs != null)
                        {
                            autoDevices.Add(internalDs, device);
                        }
                        EditScheduleDevice bdDs = this.UIDeviceList.FindMatched(d => d.DeviceId == device.Properties.Id && d.StorageId == 1);
                        if (bdDs != null)
                        {
                            autoDevices.Add(bdDs, device);
                        }
                    }
                    catch (Exception e)
                    {
                        mi.Error(e, "create autoDevices");
                    }
                }
                mi.Info("[autoDevices] Count={0}", autoDevices.Count);
                foreach (KeyValuePair<EditScheduleDevice, ObrinixBusinessLayer.DeviceService> item in autoDevices)
                {
                    mi.Info("[autoDevices] {0} StorageId={1}, IsConflict={2}", item.Value.Properties.Name, item.Key.StorageId, item.Key.IsConflict);
                }

                // 容量が推定必要容量以上かチェックして、候補を作成
                Dictionary<EditScheduleDevice, ObrinixBusinessLayer.DeviceService> enoughSizeDevices = new Dictionary<EditScheduleDevice, ObrinixBusinessLayer.DeviceService>();
                foreach (KeyValuePair<EditScheduleDevice, ObrinixBusinessLayer.DeviceService> item in autoDevices)
                {
                    // IsConflict comes from GetHDDList's conflict query for the whole device, so
                    // every storage of a conflicting device is excluded.
                    if (!item.Key.IsConflict)
                    {
                        if (this.IsEnoughSizeToCreateSchedule(item.Value, item.Key.StorageId))
                        {
                            enoughSizeDevices.Add(item.Key, item.Value);
                        }
                    }
                }
                mi.Info("[enoughSizeDevices] Count={0}", enoughSizeDevices.Count);
                foreach (KeyValuePair<EditScheduleDevice, ObrinixBusinessLayer.DeviceService> item in enoughSizeDevices)
                {
                    mi.Info("[enoughSizeDevices] {0} StorageId={1}, IsConflict={2}", item.Value.Properties.Name, item.Key.StorageId, item.Key.IsConflict);
                }

                if (0 < enoughSizeDevices.Count)
                {
                    // 配列からランダムで(0 ～ 要素数)の値を抽出して、それをもとに EditScheduleDevice、ObrinixBusinessLayer.DeviceService を選出する
                    Random r = new Random();
                    // Next(count) returns 0 to count-1. For example, with 3 candidates n is 0, 1
                    // or 2.
                    int n = r.Next(enoughSizeDevices.Count);
                    // ElementAt walks the dictionary's enumeration to the nth pair.
                    KeyValuePair<EditScheduleDevice, ObrinixBusinessLayer.DeviceService> item = enoughSizeDevices.ElementAt(n);
                    mi.Info("random index={0}, device={1}, storageId={2}", n, item.Value.Properties.Name, item.Key.StorageId);
                    string tokenForStb = null;
                    ObrinixBusinessLayer.DeviceService ds2 = item.Value;
                    if (ds2.Properties.DeviceType == DeviceType.DTVStation)
                    {
                        // An STB candidate needs a login token. A cancelled or failed login stops
                        // the booking and leaves the dialog open.
                        if (!ScheduleCommon.GetTokenForStb(item.Value, StbLoginDialog.Mode.FirstLogin, out tokenForStb))
                        {
                            mi.Result("root STB & token none. (cancel or fail)");
                            return;
                        }
                    }
                    // The chosen device's quality replaces that of the last device checked above.
                    this.currentQuality = ReservedSettingMrg.GetInstance().GetAppSettingsRecodeQualityMode(ds2.Properties.Id);
                    // Builds the single request with the chosen storage id and any STB token.
                    this.CreateReservedInfoCreateRequest(item.Key.StorageId, tokenForStb);
                    // Unlike OrderSchedule, the request is sent before the close animation starts.
                    // The completion handler stays on the device service and runs after the dialog
                    // has gone.
                    this.CreateSchedule(this.reservedInfoCreateRequestList, item.Value);

                    this.CloseDialogEX(true);
                }
                else
                {
                    MessageDialog dialog = new MessageDialog();
                    String message = (string)GetString.GetResourceFromResourceDictionary("W_M_SCHEDULE_449");
                    // The warning is owned by the main window's first owned window, which must
                    // exist.
                    dialog.Owner = System.Windows.Application.Current.MainWindow.OwnedWindows[0];
                    // No candidate remains, so only a warning is shown and the dialog stays open.
                    dialog.ObrinixMessageDialog(message, DialogType.Infomation, IconType.Warning);
                    dialog.ShowDialog();
                }

                mi.Result();
            }
        }

        /// <summary>
        /// Sends an update request for the existing schedule. No new booking is made and nothing is
        /// deleted.
        /// </summary>
        private void ModifySchedule(object sender, EventArgs e)
        {
            using (MethodInOut mi = new MethodInOut("[EditScheduleDLG] ModifySchedule()"))
            {
                // Detach first, so this handler runs for exactly one close.
                this.Closed -= this.ModifySchedule;

                // The combo values are read here, after the window has closed.
                int nochangepriorityquality = getRequestParameter_Quality();
                string nochangepriorityconditionid = getRequestParameter_Condition();
                int nochangeprioritystoragetype = getRequestParameter_StorageId();
                _Logger.Info(string.Format("ReserveSchedule : The nochangepriorityrequest parameter id is : {0}\n", this.CurrentRecordingItem.Recordingschedule.id));
                _Logger.Info(string.Format("ReserveSchedule : The nochangepriorityrequest parameter quality is : {0}\n", nochangepriorityquality));
                _Logger.Info(string.Format("ReserveSchedule : The nochangepriorityrequest parameter condition is : {0}\n", nochangepriorityconditionid));
                _Logger.Info(string.Format("ReserveSchedule : The nochangepriorityrequest parameter storageid is : {0}\n", nochangeprioritystoragetype));
                ObrinixConflictRecordingSchedule obrinixModifyConflictItem = null;
                if (this.ConflictList.Count > 0)
                {
                    try
                    {
                        obrinixModifyConflictItem = ConflictListBox.SelectedItem as ObrinixConflictRecordingSchedule;
                    }
                    catch (Exception ex)
                    {
                        mi.Error(ex, "conflict");
                    }
                }
                // True only when a different conflict entry is selected and that entry's schedule
                // has conflictId of 2 or more. In that case the current schedule gets 0 in the
                // fourth request field and the selected entry is sent a second update with 1.
                // Otherwise the current schedule gets 1 and there is no second update.
                bool isSameAsCurrentSchedule = (obrinixModifyConflictItem != null)
                    ? ((obrinixModifyConflictItem.id != this.CurrentRecordingItem.Recordingschedule.id) && (obrinixModifyConflictItem.recordingSchedule.conflictId >= 2))
                    : false;
                // The first update always targets the current schedule. The values are the
                // quality, condition and storage chosen in the dialog.
                ScheduleCommon.Modify(this.CurrentRecordingItem.Recordingschedule,
                    new ReservedInfoUpdateRequest(this.CurrentRecordingItem.Recordingschedule.id, nochangepriorityquality, nochangepriorityconditionid, isSameAsCurrentSchedule ? 0 : 1, 1, nochangeprioritystoragetype),
                    null);
                if (isSameAsCurrentSchedule)
                {
                    // The selected entry's own stored quality, condition and storage are sent back
                    // unchanged; only the fourth field differs.
                    ScheduleCommon.Modify(obrinixModifyConflictItem.recordingSchedule,
                        new ReservedInfoUpdateRequest(obrinixModifyConflictItem.id, obrinixModifyConflictItem.recordingSchedule.quality, obrinixModifyConflictItem.recordingSchedule.conditionId, 1, 1, obrinixModifyConflictItem.recordingSchedule.storageId),
                        null);
                }

                mi.Result();
            }
        }

        /// <summary>
        /// Order serves only new bookings, because setWindowSize shows OrderBtn only when there is
        /// no schedule.
        /// </summary>
        private void OrderBtn_Click(object sender, RoutedEventArgs e)
        {
            using (MethodInOut mi = new MethodInOut("[EditScheduleDLG] OrderBtn_Click()"))
            {
                this.operationType = OperationType.Order;

                EditScheduleDevice editDs = this.MachineComboBox.SelectedItem as EditScheduleDevice;
                if (editDs == null)
                {
                    mi.Info("skip (editDs == null)");
                    return;
                }
                // An empty DeviceId marks the "auto" entry, added in GetHDDList only for new
                // bookings.
                if (string.IsNullOrEmpty(editDs.DeviceId))  // 自動
                {
                    mi.Info("root auto device. (string.IsNullOrEmpty(editDs.DeviceId))");

                    // The same start-time check guards both the auto path and the explicit-device
                    // path.
                    if (ScheduleCommon.CheckStartDateTimeOfProgramForStb(epgItem))
                    {
                        this.autoOrder();
                    }
                    else
                    {
                        // The current time is compared with the EPG end: a programme that has not
                        // yet ended gets one message, and one that has ended gets another.
                        DateTime currentTime = DateTime.Now;
                        // Once the start check fails, the message depends on whether the programme
                        // has already ended.
                        if (currentTime <= epgItem.EndDate)
                        {
                            // [STB_E_SCH_122]スケジュールできる番組がありません。
                            string message = (string)GetString.GetResourceFromResourceDictionary("STB_E_SCH_122");
                            ScheduleCommon.ShowMessage(message, DialogType.Infomation, IconType.Error);
                        }
                        else
                        {
                            // スタンバイに登録されている機器はありません。
                            // 裏番組にて<STB機器名>のスタンバイ予約を行っていないか、ご確認ください。
                            string message = (string)GetString.GetResourceFromResourceDictionary("STB_E_SCH_021");
                            ScheduleCommon.ShowMessage(message, DialogType.Infomation, IconType.Error);
                        }
                    }
                }
                else
                {
                    IDeviceManager dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                    // A device that disappeared since the combo was filled ends the click with no
                    // message.
                    ObrinixBusinessLayer.DeviceService ds = dm.GetDeviceServiceFromAllDeviceByID(editDs.DeviceId);
                    if (ds == null)
                    {
                        mi.Result("skip (ds == null)");
                        return;
                    }

                    if (ScheduleCommon.CheckStartDateTimeOfProgramForStb(epgItem))
                    {
                        this.preOrder_1st(ds);
                    }
                    else
                    {
                        DateTime currentTime = DateTime.Now;
                        if (currentTime <= epgItem.EndDate)
                        {
                            // [STB_E_SCH_121]{0}では選択した番組を録画できません。開始時刻を過ぎたので表示更新してください。
                            string message = string.Format((string)GetString.GetResourceFromResourceDictionary("STB_E_SCH_121"), ds.Properties.Name);
                            ScheduleCommon.ShowMessage(message, DialogType.Infomation, IconType.Error);
                        }
                        else
                        {
                            // [STB_E_SCH_020]{0}はスタンバイに登録されていません。
                            // 裏番組にて{0}のスタンバイ予約を行っていないか、ご確認ください。
                            string message = string.Format((string)GetString.GetResourceFromResourceDictionary("STB_E_SCH_020"), ds.Properties.Name);
                            ScheduleCommon.ShowMessage(message, DialogType.Infomation, IconType.Error);
                        }
                    }
                }

                mi.Result();
            }
        }

        /// <summary>
        /// Returns true only when a matching HDD entry exists and its free space is strictly larger
        /// than the scaled estimate for this device's app-setting quality.
        /// </summary>
        private bool IsEnoughSizeToCreateSchedule(ObrinixBusinessLayer.DeviceService ds, int storageId)
        {
            using (MethodInOut m = new MethodInOut("[EditScheduleDLG] IsEnoughSizeToCreateSchedule({0}, {1}) _currentItemSize={0}", (ds == null || ds.Properties == null) ? "null" : ds.Properties.Name, storageId, this._currentItemSize))
            {
                bool result = false;
                // Matches only a real device entry for the same storage that has HDD data. Without
                // a match the device does not qualify.
                EditScheduleDevice editDs = this.UIDeviceList.FindMatched(d => !string.IsNullOrEmpty(d.DeviceId) && d.DeviceId == ds.Properties.Id && d.StorageId == storageId && d.HDDInfo != null);
                if (editDs != null)
                {
                    int recodeMode = ReservedSettingMrg.GetInstance().GetAppSettingsRecodeQualityMode(ds.Properties.Id);

                    // The estimate uses the device's app-setting quality, not the quality shown in
                    // the combo.
                    int estimatedSize = CalculateEstimated.SyncGetCalculateEstimatedSize(ds, (BroadcastingType)this.CurrentRecordingItem.broadcastingType, this.CurrentRecordingItem.componentType, recodeMode, this.CurrentRecordingItem.duration);
                    // Free space is compared against the estimate scaled by 1024, with a strict
                    // less-than. For example, an estimate of 3000 becomes 3,072,000, and the
                    // device qualifies only if freeVolumeSize is larger. An HDD entry whose free
                    // size was set to Int64.MaxValue always qualifies.
                    if ((estimatedSize * 1024.0) < editDs.HDDInfo.freeVolumeSize)
                    {
                        // Side effect: each device that passes this check writes its app-setting
                        // quality into currentQuality. getRequestParameter_Quality later reads
                        // that value when the UI reports -1.
                        this.currentQuality = recodeMode;
                        result = true;
                    }
                }
                m.Result(result.ToString());
                return result;
            }
        }

        /// <summary>
        /// Uses the same constants as OrderSchedule, so both paths build identical requests apart
        /// from the storage id and the token.
        /// </summary>
        private void CreateReservedInfoCreateRequest(int storageId, string tokenForStb)
        {
            // Cleared first, so the list holds exactly the one request that CreateSchedule sends.
            this.reservedInfoCreateRequestList.Clear();

            ReservedInfoCreateRequest request = new ReservedInfoCreateRequest(this.reqTitle, this.reqStartDateTimeStr, this.reqDuration,
                                                                                this.getRequestParameter_Condition(), this.getRequestParameter_Quality(),
                                                                                this.reqBct, this.reqServiceId, this.reqEventId, 1, storageId, 2000, 1, tokenForStb, this.reqParentalRate);
            this.reservedInfoCreateRequestList.Add(request);
        }

        /// <summary>
        /// Takes the device from the combo, gets a token if one is needed, queues the request and
        /// closes. Sending waits until the Closed event.
        /// </summary>
        private void OrderSchedule()
        {
            using (MethodInOut mi = new MethodInOut("[EditScheduleDLG] OrderSchedule()"))
            {
                IDeviceManager dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                ObrinixBusinessLayer.DeviceService ds = dm.GetDeviceServiceFromAllDeviceByID(this.UIDeviceList[this.MachineComboBox.SelectedIndex].DeviceId);
                string tokenForStb;
                // Without a token nothing is booked and the dialog stays open. A non-STB device is
                // passed to the same helper.
                if (ScheduleCommon.GetTokenForStb(ds, StbLoginDialog.Mode.FirstLogin, out tokenForStb))
                {
                    ReservedInfoCreateRequest request = new ReservedInfoCreateRequest(this.reqTitle, this.reqStartDateTimeStr, this.reqDuration,
                                                                                    this.getRequestParameter_Condition(), this.getRequestParameter_Quality(),
                                                                                    this.reqBct, this.reqServiceId, this.reqEventId, 1, this.getRequestParameter_StorageId(), 2000, 1, tokenForStb, this.reqParentalRate);
                    // Appended rather than replaced, and CreateSchedule sends index 0.
                    this.reservedInfoCreateRequestList.Add(request);
                    // The actual creation runs in EditScheduleDLG_Closed, after the close
                    // animation has finished.
                    this.Closed += this.EditScheduleDLG_Closed;
                    this.CloseDialogEX(true);
                }
                mi.Result();
            }
        }

        /// <summary>
        /// Runs once per close because the handler detaches itself first. It reads the combo
        /// selection again, so the device used is whatever is selected at close time.
        /// </summary>
        private void EditScheduleDLG_Closed(object sender, EventArgs e)
        {
            using (MethodInOut mi = new MethodInOut("[EditScheduleDLG] EditScheduleDLG_Closed()"))
            {
                _Logger.Info(string.Format("ReserveSchedule : EditScheduleDLG_Closed begin."));

                // イベントハンドラーを外さないとダメ
                this.Closed -= this.EditScheduleDLG_Closed;
                // The combo still exists after closing, and its index is read again here.
                int index = this.MachineComboBox.SelectedIndex;
                // The selection can be lost while closing. Each early exit only logs and closes
                // again.
                if (index < 0 || index >= this.UIDeviceList.Count)
                {
                    _Logger.Info("ReserveSchedule : EditScheduleDLG_Closed the MachineComboBox SelectedIndex is out range!");
                    CloseDialogEX(true);
                    mi.Result("root (index < 0 || index >= this.UIDeviceList.Count)");
                    return;
                }

                IDeviceManager dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                if (null == dm)
                {
                    _Logger.Info("ReserveSchedule : EditScheduleDLG_Closed the dm is null!");
                    CloseDialogEX(true);
                    mi.Result("root (dm == null)");
                    return;
                }
                ObrinixBusinessLayer.DeviceService ds = dm.GetDeviceServiceFromAllDeviceByID(this.UIDeviceList[index].DeviceId);
                if (ds == null)
                {
                    _Logger.Info("ReserveSchedule : EditScheduleDLG_Closed the ds is null!");
                    CloseDialogEX(true);
                    mi.Result("root (ds == null)");
                    return;
                }

                // The quality in request 0 is adjusted for this device inside CreateSchedule just
                // before it is sent.
                this.CreateSchedule(this.reservedInfoCreateRequestList, ds);

                _Logger.Info(string.Format("ReserveSchedule : EditScheduleDLG_Closed end."));
                mi.Result();
            }
        }

        /// <summary>
        /// Sends request 0 to the device and leaves the reply to a self-detaching handler. On
        /// success, an Update deletes the original schedule and a new booking saves defaults; the
        /// error branches show messages.
        /// </summary>
        private void CreateSchedule(List<ReservedInfoCreateRequest> reservedInfoCreateRequestList, ObrinixBusinessLayer.DeviceService ds)
        {
            using (MethodInOut mi = new MethodInOut("[EditScheduleDLG] CreateSchedule()"))
            {
                _Logger.Info(string.Format("ReserveSchedule : CreateSchedule begin."));
                EventHandler<AsyncEventWithDataArgs<ReservedInfoCreateResponse>> handler = null;
                // The lambda is stored in a local declared first, so its body can refer to itself
                // both to detach and to re-attach on the token retry.
                handler = (s, e) =>
                {
                    using (MethodInOut mi1 = new MethodInOut("[EditScheduleDLG] CreateSchedule() - complete handler"))
                    {
                        // The handler removes itself on entry, so each CreateAsync call is
                        // answered once. The token-retry path below re-attaches it before sending
                        // again.
                        ds.RecordingScheduleService.Created -= handler;

                        // Only STB replies go through the token check. Other device types go
                        // straight to the error parsing.
                        if (ds.Properties.DeviceType == DeviceType.DTVStation)
                        {
                            // Code 2200 from an STB means a new login is needed. After a
                            // successful re-login, the token is put into request 0 and the same
                            // request is sent again on a pool thread. In every case the method
                            // returns here, so none of the error or success handling below runs
                            // for this response.
                            if (e.Error == null && e.Data != null && e.Data.errorcode == (int)StbScheduleErrorNo.Add_TokenError)  // StbTokenChk
                            {
                                StbLoginDialog dialog = new StbLoginDialog();
                                MessageReturn ret = dialog.ShowLoginDialog(StbLoginDialog.Mode.TokenError, ds);
                                if (ret == MessageReturn.Mbok)
                                {
                                    // The token is written into the same list object that the
                                    // retry reads, so the resent request carries it.
                                    reservedInfoCreateRequestList[0].tokenForStb = dialog.Token;
                                    Task.Run(() =>
                                    {
                                        OBRINIXUtil.SetCurrentThreadCultureInfo();
                                        ds.RecordingScheduleService.Created += handler;
                                        ds.RecordingScheduleService.CreateAsync(reservedInfoCreateRequestList[0]);
                                    });
                                }
                                return;
                            }
                        }

                        // Any non-empty text from the parser is treated as an error and shown in
                        // one of three ways below.
                        string errormessage = ObrinixErrorParser.GetErrorWords(ds, e, ERRORSOURCE.RECORDINGSCHEDULE_CREATED);
                        if (!string.IsNullOrEmpty(errormessage))
                        {
                            MessageDialog dialog = new MessageDialog();
                            string sepcialStr = (string)GetString.GetResourceFromResourceDictionary("VID_ERR_010");
                            // For this message the old schedule is still deleted on Update, or the
                            // defaults are still saved for a new booking, just as on success. The
                            // method then returns before the generic success check.
                            if (errormessage.Equals(sepcialStr))
                            {
                                errormessage = string.Format(errormessage, ds.Properties.Name);
                                // The owner is the main window's first owned window, which must
                                // exist at this point.
                                dialog.Owner = System.Windows.Application.Current.MainWindow.OwnedWindows[0];
                                dialog.ObrinixMessageDialog(errormessage, DialogType.Infomation, IconType.Warning);
                                dialog.ShowDialog();
                                if (this.CurrentRecordingItem.Recordingschedule != null)
                                {
                                    if (this.operationType == OperationType.Update)
                                    {

                                        List<RecordingSchedule> deleterecordinglist = new List<RecordingSchedule>();
                                        deleterecordinglist.Add(this.CurrentRecordingItem.Recordingschedule);
                                        DeleteRecordingSchedule(deleterecordinglist);
                                    }
                                }
                                else
                                    this.setDefaultvalue();
                                mi1.Result("root (errormessage.Equals(sepcialStr))");
                                return;
                            }
                            else if (e.Data != null && e.Data.errorcode == 831) //説明取得失敗のエラーメッセージ
                            {
                                // For code 831 only the message is shown: nothing is deleted and
                                // no defaults are saved.
                                dialog.ObrinixMessageDialog(errormessage, DialogType.Infomation, Application.Current.MainWindow.OwnedWindows[0]);
                                mi1.Result("root (e.Data != null && e.Data.errorcode == 831)");
                                return;
                            }
                            else
                            {
                                // Only the VID_ERR_012 text gets the device name filled in; other
                                // messages are shown as they are.
                                string SpecialStr = (string)GetString.GetResourceFromResourceDictionary("VID_ERR_012");
                                if (errormessage.Equals(SpecialStr))
                                {
                                    errormessage = string.Format(errormessage, ds.Properties.Name);
                                }
                                dialog.ObrinixMessageDialog(errormessage, DialogType.Infomation, IconType.Error);
                                dialog.Owner = System.Windows.Application.Current.MainWindow.OwnedWindows[0];
                                dialog.ShowDialog(); 
                            }
                        }

                        // On success, Update deletes the original schedule, because a change is
                        // carried out as a new booking followed by deleting the old one. A
                        // brand-new booking stores the chosen device, condition and quality as
                        // defaults instead.
                        if (e.Error == null && e.Data.errorcode == 0)
                        {
                            if (this.CurrentRecordingItem.Recordingschedule != null)
                            {
                                if (this.operationType == OperationType.Update)
                                {
                                    List<RecordingSchedule> deleterecordinglist = new List<RecordingSchedule>();
                                    deleterecordinglist.Add(this.CurrentRecordingItem.Recordingschedule);
                                    DeleteRecordingSchedule(deleterecordinglist);
                                }
                            }
                            else
                                this.setDefaultvalue();
                        }
                        mi1.Result();
                    }
                };
                // Quality is adjusted to what the target device accepts before sending. Only
                // request 0 is ever sent, so the list is expected to hold a single request.
                reservedInfoCreateRequestList[0].quality = ScheduleCommon.AdjustQuality(ds, reservedInfoCreateRequestList[0].quality);
                ds.RecordingScheduleService.Created += handler;
                ds.RecordingScheduleService.CreateAsync(reservedInfoCreateRequestList[0]);
                _Logger.Info(string.Format("ReserveSchedule : CreateSchedule end."));
                mi.Result();
            }
        }

        /// <summary>
        /// Told by EditScheduleDLGViewMode when the booking it sent is answered. On success it does
        /// what the dialog's own create handler does: a change deletes the original schedule, a new
        /// booking keeps the chosen device, condition and quality as defaults.
        /// </summary>
        public void OrderScheduleComplete(bool isSucceeded)
        {
            if (!isSucceeded)
            {
                return;
            }
            if (this.CurrentRecordingItem.Recordingschedule != null)
            {
                if (this.operationType == OperationType.Update)
                {
                    DeleteRecordingSchedule(new List<RecordingSchedule> { this.CurrentRecordingItem.Recordingschedule });
                }
            }
            else
                this.setDefaultvalue();
        }

        /// <summary>
        /// A new ScheduleEditor is used for each call, and the handler detaches itself on the first
        /// deletion event.
        /// </summary>
        private void DeleteRecordingSchedule(List<RecordingSchedule> deleterecordinglist)
        {
            using (MethodInOut mi = new MethodInOut("[EditScheduleDLG] DeleteRecordingSchedule()"))
            {
                ScheduleEditor scheduleEditor = new ScheduleEditor();
                EventHandler<AsyncEventWithDataArgs<KeyValuePair<RecordingSchedule, AsyncEventWithDataArgs<ReservedInfoDeleteResponse>>>> recordingdeletedhandler = null;
                recordingdeletedhandler = ((s, e) =>
                {
                    using (MethodInOut mi1 = new MethodInOut("[EditScheduleDLG] DeleteRecordingSchedule() - recordingdeletedhandler"))
                    {
                        scheduleEditor.RecordScheduleDeleted -= recordingdeletedhandler;
                        // A missing inner response skips the 804 check and goes on to the focus
                        // reset and the failure test.
                        if (e.Data.Value.Data != null)
                        {
                            // Code 804 returns quietly: no focus reset and no failure message.
                            if (e.Data.Value.Data.errorcode == 804)
                            {
                                mi1.Result("root (e.Data.Value.Data != null && e.Data.Value.Data.errorcode == 804)"); return;
                            }
                        }

                        if (this.SetRecordFocusDelegate != null)
                        {
                            // The focus reset runs for both success and failure, but not for code
                            // 804.
                            this.SetRecordFocusDelegate(null);
                        }

                        // Any failure, whether in the editor event, the inner delete result, or a
                        // non-zero error code, shows one generic "delete failed" message.
                        if (e.Error != null || e.Data.Value.Error != null || e.Data.Value.Data.errorcode != 0)
                        {
                            MessageDialog dialog = new MessageDialog();
                            dialog.Owner = System.Windows.Application.Current.MainWindow.OwnedWindows[0];

                            // 既存予約の削除に失敗しました。
                            String mesage = GetString.GetResourceFromResourceDictionary("E_SCH_ERR_04") as string;
                            dialog.ObrinixMessageDialog(mesage, DialogType.Infomation, IconType.None);
                            dialog.ShowDialog();
                        }
                        mi1.Result();
                    }
                });
                scheduleEditor.RecordScheduleDeleted += recordingdeletedhandler;
                // Passes the list and true straight to the editor. The result arrives through
                // RecordScheduleDeleted.
                scheduleEditor.DeleteRecordSchedule(deleterecordinglist, true);
                mi.Result();
            }
        }
        #endregion



        /// <summary>
        /// Attached only after GetHDDList's first setup, so it does not run for the initial default
        /// selection.
        /// </summary>
        private void MachineComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            using (MethodInOut mi = new MethodInOut("[EditScheduleDLG] MachineComboBox_SelectionChanged()"))
            {
                // A hard cast, so the selected item must be an EditScheduleDevice.
                EditScheduleDevice editDs = (EditScheduleDevice)MachineComboBox.SelectedItem;
                // The per-device app-setting quality is loaded only for a real device and only if
                // the user has not picked a quality, either here or, through the static flag, in
                // an earlier dialog.
                if (editDs.DeviceType != DeviceType.Non && !qualityChangedByUserForApp && !qualityChangedByUser )
                {
                    // 今選択しているデバイスと前回選択したデバイスに応じて現在使用している画質のdefaultオインデックスを更新する
                    this.currentQuality = ReservedSettingMrg.GetInstance().GetAppSettingsRecodeQualityMode(editDs.DeviceId);
                }
                this.machineComboBox_SelectionChanged();
                mi.Result();
            }
         }

        /// <summary>
        /// The shared body, run both by the handler and once directly from the GetHDDList callback.
        /// It rebuilds the quality list, size, HDD data, warnings and window layout for the
        /// selected entry.
        /// </summary>
        private void machineComboBox_SelectionChanged()
        {
            using (MethodInOut mi = new MethodInOut("[EditScheduleDLG] machineComboBox_SelectionChanged()"))
            {
                EditScheduleDevice editDs = this.MachineComboBox.SelectedItem as EditScheduleDevice;
                if (null != editDs)
                {
                    if (!this.isStbMode)
                    {
                        // The programme-name condition (index 5) is hidden for NVRs and timer
                        // bookings. If it is selected, the condition resets to one-time.
                        if (   editDs.DeviceType == DeviceType.NVRECORDER || this.isTimerSchedule)
                        {
                            // NVR選択 or 番組タイマ選択
                            if (this.ConditionComboBox.SelectedIndex == 5)
                            {
                                this.ConditionComboBox.SelectedIndex = 0;
                            }
                            ((ComboBoxItem)this.ConditionComboBox.Items[5]).Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            ((ComboBoxItem)this.ConditionComboBox.Items[5]).Visibility = Visibility.Visible;
                        }
                    }

                    // Cleared on every device change and set again below only for a continuing
                    // conflict on the schedule's own non-NVR device.
                    this.IsWarningConflictForBdr = false;

                    // The auto entry shows no size and always allows ordering, because the size
                    // check happens per device in autoOrder.
                    if (string.IsNullOrEmpty(editDs.DeviceId))  // 自動
                    {
                        mi.Info("root select auto");
                        this.HddContainerSize = string.Empty;
                        this.IsWarningHddSize = false;
                        this.OrderBtn.IsEnabled = true;
                        // SetQualityList with the auto entry offers its single auto-schedule item.
                        this.SetQualityList(editDs);
                    }
                    else
                    {
                        IDeviceManager dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                        ObrinixBusinessLayer.DeviceService ds = dm.GetDeviceServiceFromAllDeviceByID(editDs.DeviceId);
                        // SetQualityList must come before GetCurrentItemSize. The size estimate
                        // reads qualityModeFromUI, which depends on the QualityComboBox index that
                        // SetQualityList has just set for this device.
                        this.SetQualityList(editDs);
                        // At this point _hddInfo may still hold the previous selection's data.
                        // GetHDDInfo clears it right after, and its reply runs SetHddSize again
                        // with the new device's data.
                        this.GetCurrentItemSize(ds);
                        if (!this.isCreateSchedule)
                        {
                            // Compared against the schedule's original device, which decides
                            // whether Update goes through the duplicate check.
                            this._isDeviceChanged = this.CurrentRecordingItem.Recordingschedule.DeviceId != editDs.DeviceId;
                        }
                        this.GetHDDInfo(editDs.StorageId);

                        // Each write to IsWarningConflictForBdr rebuilds the warning panel.
                        if (!isCreateSchedule && editDs.DeviceType != DeviceType.NVRECORDER
                            && CurrentRecordingItem.Recordingschedule.DeviceId == editDs.DeviceId && 2 <= CurrentRecordingItem.Recordingschedule.conflictId)
                        {
                            // 継続競合
                            this.IsWarningConflictForBdr = true;
                        }

                        // Devices without media info get a fixed label text instead of the
                        // resource string.
                        this.HddContainerSizeLabel.Text = ds.Properties.IsMediaInfoSupport 
                            ? (string)GetString.GetResourceFromResourceDictionary("W_M_GUIDE_212")
                            : "録画容量 : ";
                    }
                    // Also decides whether the conflict list is fetched for this device.
                    this.SetWindowSize(editDs.DeviceId);
                }

                mi.Result();
            }
        }

        /// <summary>
        /// Reached only for user picks, because SetQualityList detaches this handler while it sets
        /// the index itself.
        /// </summary>
        private void QualityComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            using (MethodInOut mi = new MethodInOut("[EditScheduleDLG] QualityComboBox_SelectionChanged()"))
            {
                // The index is -1 while the item list is being rebuilt. That case is ignored.
                if (0 <= this.QualityComboBox.SelectedIndex)
                {
                    this.qualityChangedByUser = true;
                    // Maps the combo index to a quality value for the selected device, then stores
                    // it with updateQulity.
                    int quality = this.qualityModeFromUI;
                    this.updateQulity(quality);
                    IDeviceManager dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                    ObrinixBusinessLayer.DeviceService ds = dm.GetDeviceServiceFromAllDeviceByID(this.UIDeviceList[this.MachineComboBox.SelectedIndex].DeviceId);
                    // The size estimate is refreshed for the new quality, which may enable or
                    // disable the buttons in SetHddSize.
                    this.GetCurrentItemSize(ds);
                }
                mi.Result();
            }
        }

        /// <summary>
        /// Computed on every read from the two combo indexes. It throws when MachineComboBox has no
        /// selection.
        /// </summary>
        private int qualityModeFromUI
        {
            get
            {
                int quality = (int)RecodingQuality.Non;
                switch (this.UIDeviceList[this.MachineComboBox.SelectedIndex].DeviceType)
                {
                    case DeviceType.NVRECORDER:
                        // NVR quality is HDDRAC0 plus the index, so index 1 gives HDDRAC1.
                        quality = (int)RecodingQuality.HDDRAC0 + this.QualityComboBox.SelectedIndex;
                        break;
                    case DeviceType.BDRECORDER:
                        // BDR quality is 200 plus ten per step. For example, index 3 gives 230,
                        // and index 0 is mapped to HDDRAC0 instead of 200. Other device types,
                        // including InternalBD, give Non. A valid MachineComboBox selection is
                        // required.
                        quality = 200 + (this.QualityComboBox.SelectedIndex * 10);
                        if (this.QualityComboBox.SelectedIndex == 0)
                        {
                            quality = (int)RecodingQuality.HDDRAC0;   // 標準画質
                        }
                        break;
                    case DeviceType.DTVStation:
                        // An STB always gives STD, whatever the index.
                        quality = (int)RecodingQuality.STD;
                        break;
                    case DeviceType.Non:
                        break;
                    default:
                        break;
                }
                return quality;
            }
        }

        /// <summary>
        /// Records a chosen quality. An AVC quality is also copied into lastBdrAvcQuality.
        /// </summary>
        private void updateQulity(int quality)
        {
            using (MethodInOut mi = new MethodInOut("[EditScheduleDLG] updateQulity({0})", quality))
            {
                // AVC modes are remembered separately, so returning to a BDR entry can restore the
                // last AVC choice.
                this.currentQuality = quality;
                switch (quality)
                {
                    case (int)RecodingQuality.BDAVC_DRCC0:
                    case (int)RecodingQuality.BDAVC_DRCC1:
                    case (int)RecodingQuality.BDAVC_DRCC2:
                    case (int)RecodingQuality.BDAVC_DRCC3:
                    case (int)RecodingQuality.BDAVC_DRCC4:
                    case (int)RecodingQuality.BDAVC_DRCC5:
                    case (int)RecodingQuality.BDAVC_DRCC6:
                        // [NOTE]BDRの「自動（番組に応じて即保で録画」を選択した場合は「即保」も更新する
                        // [NOTE]BDRの「自動（視聴中の番組を即保で録画」を選択した場合は「即保」も更新する
                        this.lastBdrAvcQuality = quality;
                        break;
                    default:
                        break;
                }
                mi.Result(string.Format("currentQuality={0}, lastBdrAvcQuality={1}", this.currentQuality, this.lastBdrAvcQuality));
            }
        }

        /// <summary>
        /// Returns the quality to preselect for the entry. It does not change currentQuality. For
        /// example, with currentQuality HDDRAC1 and lastBdrAvcQuality DRCC2, a BDR entry gets
        /// DRCC2, which toQualityCBIndex maps to index 3.
        /// </summary>
        private int adjustManualModeQuality(EditScheduleDevice editDs)
        {
            using (MethodInOut mi = new MethodInOut("[EditScheduleDLG] adjustManualModeQuality({0})", editDs.DeviceName))
            {
                int defaultQuality = currentQuality;

                // The auto entry keeps currentQuality unchanged, and SetQualityList ignores the
                // result for it anyway.
                if( editDs.DeviceType != DeviceType.Non )
                {
                    switch (this.currentQuality)
                    {
                        // HDDRAC1 on a BDR becomes the last AVC mode. An AVC mode on an NVR
                        // becomes HDDRAC1. HDDRAC0 stays as it is.
                        case (int)RecodingQuality.HDDRAC0:
                            break;
                        case (int)RecodingQuality.HDDRAC1:
                            if (editDs.DeviceType == DeviceType.BDRECORDER)
                            {
                                defaultQuality = this.lastBdrAvcQuality;
                            }
                            break;
                        case (int)RecodingQuality.BDAVC_DRCC0:
                        case (int)RecodingQuality.BDAVC_DRCC1:
                        case (int)RecodingQuality.BDAVC_DRCC2:
                        case (int)RecodingQuality.BDAVC_DRCC3:
                        case (int)RecodingQuality.BDAVC_DRCC4:
                        case (int)RecodingQuality.BDAVC_DRCC5:
                        case (int)RecodingQuality.BDAVC_DRCC6:
                            if (editDs.DeviceType == DeviceType.NVRECORDER)
                            {
                                defaultQuality = (int)RecodingQuality.HDDRAC1;
                            }
                            break;
                        default:
                            break;
                    }
                    // DRCC6 is offered only from generation 120 upward, the same limit
                    // SetQualityList uses for the eighth item. Below it, DRCC5 is used so the
                    // index stays in range.
                    if ((defaultQuality == (int)RecodingQuality.BDAVC_DRCC6) && (editDs.BdrGenerations < 120))
                    {
                        // 第三世代BDR以外は、BDRAVC200画質、最低でもBDRAVC300画質
                        defaultQuality = (int)RecodingQuality.BDAVC_DRCC5;
                    }
                }

                mi.Result(defaultQuality.ToString());
                return defaultQuality;
            }
        }

        /// <summary>
        /// Runs for both user selection and the programmatic selection set in SetConflictList.
        /// </summary>
        private void ConflictList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Exactly one entry, the selected one, keeps IsPrior. With nothing selected, none
            // does.
            for (int i = 0; i < this.ConflictList.Count; i++)
            {
                this.ConflictList[i].IsPrior = false;
            }

            int index = ConflictListBox.SelectedIndex;
            if (0 <= index)
            {
                // The index matches the collection because ConflictListBox is bound to
                // ConflictList.
                ConflictList[index].IsPrior = true;
            }
        }

        /// <summary>
        /// Fills UIDeviceList in the background and then makes the first device selection. The
        /// quality setup and the MachineComboBox handler attachment all wait for the UI callback.
        /// </summary>
        private void GetHDDList()
        {
            // Device queries run off the UI thread. Combo items are created only in the UI
            // callback, because the ObservableCollection is bound to the combo.
            ThreadingTasks.Task.Factory.StartNew(() =>
            {
                using (MethodInOut mi = new MethodInOut("[EditScheduleDLG] GetHDDList()"))
                {
                    OBRINIXUtil.SetCurrentThreadCultureInfo();
                    // Prefilled so every candidate device has an entry before the parallel loop
                    // starts.
                    Dictionary<ObrinixBusinessLayer.DeviceService, hddInfoList> hddTbl = new Dictionary<ObrinixBusinessLayer.DeviceService, hddInfoList>();
                    foreach (ObrinixBusinessLayer.DeviceService ds in this._deviceCollection)
                    {
                        hddTbl[ds] = new hddInfoList();
                    }
                    // The booking start is formatted as sortable text, converted by
                    // CoverJTimeToLocalTime, and formatted again with its UTC offset for the
                    // conflict query.
                    DateTime jtime = OBRINIXTool.CoverJTimeToLocalTime(this.CurrentRecordingItem.startDateTime.ToString("s"));
                    string startDt = jtime.ToString("yyyy-MM-ddTHH:mm:sszzz", System.Globalization.DateTimeFormatInfo.InvariantInfo);
                    // An existing schedule's own start string is used unchanged for the conflict
                    // query.
                    if (this.CurrentRecordingItem.Recordingschedule != null)
                    {
                        startDt = this.CurrentRecordingItem.Recordingschedule.startDateTime;
                    }
                    // 本体 HDD情報 コンフリ情報取得
                    Parallel.ForEach(this._deviceCollection, ds =>
                    {
                        OBRINIXUtil.SetCurrentThreadCultureInfo();
                        hddTbl[ds] = getHddInfoList(ds);
                        // The conflict flag is set on the new object returned by getHddInfoList,
                        // not on the prefilled one.
                        hddTbl[ds].isConflict = getConflict(ds, startDt);
                    });

                    // Queued at Background priority, so combo items are added and selected on the
                    // UI thread.
                    ThreadingTasks.Task.Factory.ExecuteOnUIContext(() =>
                    {
                        using (MethodInOut mi1 = new MethodInOut("[EditScheduleDLG] GetHDDList() - ExecuteOnUIContext"))
                        {
                            string failedMsg = null;
                            // The combo entries follow the enumeration order of hddTbl, with each
                            // device's HDDs kept together.
                            foreach (KeyValuePair<ObrinixBusinessLayer.DeviceService, hddInfoList> pair in hddTbl)
                            {
                                ObrinixBusinessLayer.DeviceService ds = pair.Key;
                                hddInfoList hddInfo = pair.Value;
                                if (hddInfo != null)
                                {
                                    if (!string.IsNullOrEmpty(hddInfo.failedMessage))
                                    {
                                        // Only the first failure message is kept. It is shown only
                                        // if no device at all could be listed.
                                        if (string.IsNullOrEmpty(failedMsg))
                                        {
                                            failedMsg = hddInfo.failedMessage;
                                        }
                                    }
                                    else if (hddInfo.hdd != null && 0 < hddInfo.hdd.Count)
                                    {
                                        // One combo entry per usable HDD, each carrying that
                                        // device's conflict flag.
                                        foreach (HDDInfoGetResponse.Hdd hdd in hddInfo.hdd)
                                        {
                                            EditScheduleDevice editDs = new EditScheduleDevice(ds.Properties.Id, ds.Properties.Name, hdd.id, ds.Properties.DeviceType, ds.Properties.BdrGenerations);
                                            editDs.HDDInfo = hdd;
                                            editDs.IsConflict = hddInfo.isConflict;
                                            UIDeviceList.Add(editDs);
                                        }

                                        // BD/DVD直接予約でHDDが満杯になっても編集可能にするため、BDの設定を追加
                                        if (!this.isCreateSchedule && this.CurrentRecordingItem != null && CurrentRecordingItem.Recordingschedule != null
                                            && CurrentRecordingItem.Recordingschedule.deviceType != DeviceType.NVRECORDER
                                            && CurrentRecordingItem.Recordingschedule.DeviceId == ds.Properties.Id)
                                        {
                                            EditScheduleDevice edSchedule = this.UIDeviceList.FindMatched(d => d.StorageId == CurrentRecordingItem.Recordingschedule.storageId && d.DeviceId == CurrentRecordingItem.Recordingschedule.DeviceId);
                                            if(edSchedule == null)
                                            {
                                                EditScheduleDevice editDs = new EditScheduleDevice(ds.Properties.Id, ds.Properties.Name, CurrentRecordingItem.Recordingschedule.storageId, ds.Properties.DeviceType, ds.Properties.BdrGenerations);
                                                editDs.IsConflict = hddInfo.isConflict;
                                                UIDeviceList.Add(editDs);
                                            }
                                        }
                                    }
                                }
                            }
                            // Devices whose query failed are skipped quietly as long as any entry
                            // was listed.
                            if (!string.IsNullOrEmpty(failedMsg) && UIDeviceList.Count == 0)
                            {
                                MessageDialog dialog = new MessageDialog();
                                dialog.Owner = System.Windows.Application.Current.MainWindow.OwnedWindows[0];
                                dialog.ObrinixMessageDialog(failedMsg, DialogType.Infomation, IconType.Error);
                                dialog.ShowDialog();
                                this.UpdateBtn.IsEnabled = false;
                                this.OrderBtn.IsEnabled = false;
                                this.AppendBtn.IsEnabled = false;
                                // With no entries at all, the buttons are disabled and the dialog
                                // closes itself.
                                this.CloseDialogEX(true);
                            }
                            else
                            {
                                // The "auto" entry, with an empty id and type Non, is offered only
                                // for new bookings.
                                if (this._CurrentRecordingItem.Recordingschedule == null)
                                {
                                    EditScheduleDevice editDs = new EditScheduleDevice(string.Empty, string.Empty, 0, DeviceType.Non, 0);
                                    UIDeviceList.Add(editDs);
                                }

                                // Selects the first device before any quality is loaded. The
                                // machine handler is not attached yet, so this selection does not
                                // run it.
                                SetDefaultDevice();
                                if (this.isCreateSchedule)
                                {
                                    // SetDefaultDevice leaves an index of 0 or more, and the list
                                    // is not empty here because a new booking always has the auto
                                    // entry.
                                    string deviceId = this.UIDeviceList[this.MachineComboBox.SelectedIndex].DeviceId;
                                    this.currentQuality = ReservedSettingMrg.GetInstance().GetDefaultQuality(deviceId);

                                    this.lastBdrAvcQuality = ReservedSettingMrg.GetInstance().GetDefaultBdrAvcQuality(deviceId);
                                }
                                else
                                {
                                    // An existing booking starts with its own stored quality, not
                                    // the defaults.
                                    this.currentQuality = this.CurrentRecordingItem.Recordingschedule.quality;
                                    // Runs updateQulity on the stored quality so that
                                    // lastBdrAvcQuality also holds the schedule's AVC mode. That
                                    // matters when the user switches between NVR and BDR entries
                                    // later.
                                    this.updateQulity(this.currentQuality);
                                }
                                // Quality must be settled before this call, because it runs
                                // SetQualityList, which turns currentQuality into the initial
                                // QualityComboBox index.
                                this.machineComboBox_SelectionChanged();
                                // The handler is attached only after the first selection has been
                                // set up. If it were attached earlier, SetDefaultDevice would fire
                                // it and MachineComboBox_SelectionChanged would overwrite the
                                // quality just loaded from the schedule or the defaults with the
                                // app-settings quality.
                                this.MachineComboBox.SelectionChanged += this.MachineComboBox_SelectionChanged;
                            }
                            mi1.Result();
                        }
                    }, System.Windows.Threading.DispatcherPriority.Background);
                    mi.Result();
                }
            });
        }
        /// <summary>
        /// failedMessage is set only when the query failed. An empty hdd list with no message means
        /// no usable storage, and the device gets no combo entry.
        /// </summary>
        class hddInfoList
        {
            /// <summary>
            /// Usable HDD entries: mounted and registered for an NVR or BDR query, or a single
            /// no-limit entry for STBs and BD devices without media info.
            /// </summary>
            public List<HDDInfoGetResponse.Hdd> hdd = new List<HDDInfoGetResponse.Hdd>();
            /// <summary>
            /// Set after the HDD query, from getConflict for the same device.
            /// </summary>
            public bool isConflict = false;
            public string failedMessage = null;
        }
        /// <summary>
        /// Chooses the HDD source by device type. NVRECORDER is queried per HDD, BD types with
        /// media info in one request, and any other type gets an empty list and no combo entry.
        /// </summary>
        private hddInfoList getHddInfoList(ObrinixBusinessLayer.DeviceService ds)
        {
            hddInfoList hddInfo = new hddInfoList();
            if (ds.Properties != null)
            {
                switch (ds.Properties.DeviceType)
                {
                    case DeviceType.NVRECORDER:
                        hddInfo = this.getNvrHddInfoList(ds);
                        break;
                    case DeviceType.BDRECORDER:
                    case DeviceType.InternalBD:     
                        if (ds.Properties.IsMediaInfoSupport)
                        {
                            hddInfo = this.getBdrHddInfoList(ds);
                        }
                        else
                        {
                            // Devices that cannot report media info, and STBs, get a single entry
                            // whose free size is Int64.MaxValue. SetHddSize treats that as "no
                            // limit" and hides the capacity bar.
                            HDDInfoGetResponse.Hdd hdd = new HDDInfoGetResponse.Hdd();
                            hdd.freeVolumeSize = Int64.MaxValue;
                            hddInfo.hdd.Add(hdd);
                        }
                        break;
                    case DeviceType.DTVStation:
                        HDDInfoGetResponse.Hdd hdd2 = new HDDInfoGetResponse.Hdd();
                        hdd2.freeVolumeSize = Int64.MaxValue;
                        hddInfo.hdd.Add(hdd2);

                        break;
                    default:
                        break;
                }
            }
            return hddInfo;
        }

        private hddInfoList getNvrHddInfoList(ObrinixBusinessLayer.DeviceService ds)
        {
            using (MethodInOut mi = new MethodInOut("[EditScheduleDLG] getNvrHddInfoList({0})", ds.Properties.Name))
            {
                hddInfoList hddInfo = new hddInfoList();
                try
                {
                    // [NOTE]本体への問い合わせを並列化させると本体負荷が高まるため並列化しないこと
                    IPassThroughAccess service = ds.CreateConfigService();
                    // Process is called synchronously here, and its result is cast to the
                    // event-args type.
                    AsyncEventWithDataArgs<object> e = (AsyncEventWithDataArgs<object>)service.Process(new HDDListGetRequest(), null);
                    string errors = ObrinixErrorParser.GetErrorWords(ds, e, ERRORSOURCE.SETTING_HDD_LIST_GET);
                    if (!string.IsNullOrEmpty(errors))
                    {
                        hddInfo.failedMessage = errors;
                    }
                    else
                    {
                        HDDListGetResponse response = e.Data as HDDListGetResponse;
                        // An empty or missing HDD array leaves the list empty without a failure
                        // message.
                        if (response != null && response.HDD != null && 0 < response.HDD.Length)
                        {
                            foreach (HDDListGetResponse.Hdd hdd in response.HDD)
                            {
                                mi.Info("[{0}] HDD (id={1}, mountStatus={2}, registerFlag={3})", ds.Properties.Name, hdd.id, hdd.mountStatus, hdd.registerFlag);
                                // Only HDDs with both mountStatus and registerFlag equal to 1 are
                                // queried and listed.
                                if (hdd.mountStatus.Equals(1) && hdd.registerFlag.Equals(1))
                                {
                                    // 利用可能のHDDのみ
                                    AsyncEventWithDataArgs<object> e2 = (AsyncEventWithDataArgs<object>)service.Process(new HDDInfoGetRequest(hdd.id), null);
                                    HDDInfoGetResponse response2 = e2.Data as HDDInfoGetResponse;
                                    if (response2 != null && response2.HDD != null)
                                    {
                                        mi.Info("[{0}] HDD (id={1}, mountStatus={2}, registerFlag={3}, freeVolumeSize={4}, totalVolumeSize={5}", ds.Properties.Name, response2.HDD.id, response2.HDD.mountStatus, response2.HDD.registerFlag, response2.HDD.freeVolumeSize, response2.HDD.totalVolumeSize);
                                        hddInfo.hdd.Add(response2.HDD);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    mi.Error(e);
                    // Any exception while querying replaces the result with one generic failure
                    // message.
                    hddInfo.failedMessage = GetString.GetResourceFromResourceDictionary("VID_ERR_003") as string;
                }
                mi.Result();
                return hddInfo;
            }
        }

        private hddInfoList getBdrHddInfoList(ObrinixBusinessLayer.DeviceService ds)
        {
            using (MethodInOut mi = new MethodInOut("[EditScheduleDLG] getBdrHddInfoList({0})", ds.Properties.Name))
            {
                hddInfoList hddInfo = new hddInfoList();
                try
                {
                    // [NOTE]本体への問い合わせを並列化させると本体負荷が高まるため並列化しないこと
                    IPassThroughAccess service = ds.CreateConfigService();
                    // One request returns every HDD, so there is no per-HDD follow-up as in the
                    // NVR path.
                    AsyncEventWithDataArgs<object> e = (AsyncEventWithDataArgs<object>)service.Process(new HDDInfoListGetForBdr(), null);

                    HDDInfoListGetForBdrResponse response = e.Data as HDDInfoListGetForBdrResponse;
                    if (response != null && response.HDD != null && 0 < response.HDD.Length)
                    {
                        foreach (HDDInfoGetResponse.Hdd hdd in response.HDD)
                        {
                            mi.Info("[{0}] HDD (id={1}, mountStatus={2}, registerFlag={3}, freeVolumeSize={4}, totalVolumeSize={5}", ds.Properties.Name, hdd.id, hdd.mountStatus, hdd.registerFlag, hdd.freeVolumeSize, hdd.totalVolumeSize);
                            if (hdd.mountStatus.Equals(1) && hdd.registerFlag.Equals(1))
                            {
                                hddInfo.hdd.Add(hdd);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    mi.Error(e);
                    hddInfo.failedMessage = GetString.GetResourceFromResourceDictionary("VID_ERR_003") as string;
                }
                mi.Result();
                return hddInfo;
            }
        }

        /// <summary>
        /// Gives GetHDDList a yes-or-no conflict answer for a device, for the programme's start
        /// string and the current item's duration, broadcasting type and service.
        /// </summary>
        private bool getConflict(ObrinixBusinessLayer.DeviceService ds, string startDt)
        {
            using (MethodInOut mi = new MethodInOut("[EditScheduleDLG] getConflict({0}, {1})", ds.Properties.Name, startDt))
            {
                bool isConflict = false;

                // STB mode never reports a conflict. Errors also count as no conflict.
                if (!this.isStbMode)
                {
                    try
                    {
                        ds.CreateConfigService();
                        ConflictListGetRequest req = new ConflictListGetRequest(startDt, CurrentRecordingItem.duration, CurrentRecordingItem.broadcastingType, CurrentRecordingItem.serviceId);
                        AsyncEventWithDataArgs<object> e = (AsyncEventWithDataArgs<object>)ds.CreateConfigService().Process(req, null);
                        if (e.Error == null)
                        {
                            ConflictListGetResponse response = (ConflictListGetResponse)e.Data;
                            // A conflict needs an error code of 0 and at least one item.
                            if (response != null && response.errorcode == 0 && response.item != null && 0 < response.item.Length)
                            {
                                isConflict = true;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        mi.Error(ex);
                    }
                }
                mi.Result(isConflict.ToString());
                return isConflict;
            }
        }

        /// <summary>
        /// The asynchronous counterpart, used when an NVR booking already carries conflictId 2 or
        /// more. It fills the visible conflict list, and setWindowSize then sizes the window.
        /// </summary>
        private void GetConflictlist()
        {
            using (MethodInOut mi = new MethodInOut("[EditScheduleDLG] GetConflictlist()"))
            {
                IDeviceManager dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                ObrinixBusinessLayer.DeviceService ds = dm.GetDeviceServiceFromAllDeviceByID(this.CurrentRecordingItem.Recordingschedule.DeviceId);
                bool goSetWindowSize = false;
                if (ds == null)
                {
                    mi.Info("skip (ds is null)");
                    goSetWindowSize = true;
                }
                else
                {

                    EventHandler<AsyncEventWithDataArgs<ConflictListGetResponse>> handler = null;
                    // Detaches itself on the first response. setWindowSize runs in finally, so the
                    // buttons appear even when the query reports an error.
                    handler = (s, e) =>
                        {
                            using (MethodInOut mi1 = new MethodInOut("[EditScheduleDLG] GetConflictlist() - ConflictRetrieved"))
                            {
                                ds.RecordingScheduleService.ConflictRetrieved -= handler;

                                 try
                                {
                                    string errormessage = ObrinixErrorParser.GetErrorWords(ds, e, ERRORSOURCE.TVSERVICE);
                                    if (!string.IsNullOrEmpty(errormessage))
                                    {
                                        MessageDialog dialog = new MessageDialog();
                                        dialog.Owner = System.Windows.Application.Current.MainWindow.OwnedWindows[0];
                                        // Code 803 formats the message with a line-break argument
                                        // and uses the overload without an icon.
                                        if (e.Data != null && e.Data.errorcode == 803) //競合不定
                                        {
                                            // For code 803 the message is formatted with a line
                                            // break as its argument.
                                            dialog.ObrinixMessageDialog(string.Format(errormessage, '\n'), DialogType.Infomation);
                                        }
                                        else
                                        {
                                            dialog.ObrinixMessageDialog(errormessage, DialogType.Infomation, IconType.Error);
                                        }
                                        dialog.ShowDialog();
                                    }
                                    //競合リストのクリア、取り直し
                                    else
                                    {
                                        ObservableCollection<ObrinixConflictRecordingSchedule> setConflictList = new ObservableCollection<ObrinixConflictRecordingSchedule>();
                                        ConflictListGetResponse data = e.Data;
                                        if (data != null && data.item != null)
                                        {
                                            foreach (ConflictRecordingSchedule conflictrecordingschedule in data.item)
                                            {
                                                setConflictList.Add(new ObrinixConflictRecordingSchedule(conflictrecordingschedule));
                                            }
                                        }
                                        // An empty or missing item array still goes through
                                        // SetConflictList, which then clears the list.
                                        SetConflictList(setConflictList);
                                    }
                                }
                                finally
                                {
                                    this.setWindowSize();
                                }
                                mi1.Result();
                            }
                        };
                    ds.RecordingScheduleService.ConflictRetrieved += handler;
                    mi.Info("ConflictListGetRequest param (bct={0}, serviceId=0x{1:x}, startDt={2}, duration={3})",
                        this.CurrentRecordingItem.broadcastingType, this.CurrentRecordingItem.serviceId, this.CurrentRecordingItem.startDateTime, this.CurrentRecordingItem.duration);
                    try
                    {
                        // The request uses the stored schedule's own fields, unlike the two
                        // getConflict methods, which use CurrentRecordingItem's duration and
                        // service.
                        ds.RecordingScheduleService.GetConflictAsync(new ConflictListGetRequest(CurrentRecordingItem.Recordingschedule.startDateTime, CurrentRecordingItem.Recordingschedule.duration, CurrentRecordingItem.Recordingschedule.broadcastingType, CurrentRecordingItem.Recordingschedule.serviceId));
                    }
                    catch (Exception ex)
                    {
                        mi.Error(ex);
                        // If the request cannot be sent, the handler is removed and the window is
                        // laid out directly.
                        ds.RecordingScheduleService.ConflictRetrieved -= handler;
                        goSetWindowSize = true;
                    }
                }
                if (goSetWindowSize)
                {
                    mi.Info("root (goSetWindowSize)");
                    this.setWindowSize();
                }
                mi.Result();
            }
        }

        /// <summary>
        /// Fetches free space for the selected device's storage and then updates the size display.
        /// STBs get a no-limit entry; other devices get the device's answer through an event.
        /// </summary>
        private void GetHDDInfo(int storageid)
        {
            this._Logger.Info(string.Format("ReserveSchedule : GetHDDInfo begin."));
            // Cleared first, so a SetHddSize call before the reply does nothing. A failed reply
            // leaves it null, and the buttons keep their previous state.
            this._hddInfo = null;
            int index = this.MachineComboBox.SelectedIndex;
            IDeviceManager dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            if (null == dm)
            {
                return;
            }

            // Indexes UIDeviceList by the current combo selection, so the caller must have a valid
            // selection.
            ObrinixBusinessLayer.DeviceService ds = dm.GetDeviceServiceFromAllDeviceByID(this.UIDeviceList[index].DeviceId);
            if (ds == null)
            {
                return;
            }
            // STBs are not queried. A no-limit entry is posted to the UI queue instead.
            if (ds.Properties.DeviceType == DeviceType.DTVStation)
            {
                //原因得難の不明な順番逆転を回避
                ThreadingTasks.Task.Factory.ExecuteOnUIContext(() =>
                    {
                        HDDInfoGetResponse.Hdd hdd = new HDDInfoGetResponse.Hdd();
                        hdd.freeVolumeSize = Int64.MaxValue;
                        this._hddInfo = hdd;
                        SetHddSize();
                    }, System.Windows.Threading.DispatcherPriority.Background);
            }
            else
            {
                DeviceOperator deviceoperator = new DeviceOperator(ds);
                EventHandler<AsyncEventWithDataArgs<object>> handler = null;
                handler = (s, e) =>
                {
                    // Detached before the checks, so an error reply also ends the subscription.
                    deviceoperator.HDDInfoGetUpdate -= handler;
                    HDDInfoGetResponse response = e.Data as HDDInfoGetResponse;
                    if (response == null
                        || e.Error != null
                        || response.errorcode != 0)
                    {
                        return;
                    }
                    this._Logger.Info(string.Format("ReserveSchedule : GetHDDInfo HDDInfoGet return."));

                    // Stores the reply's HDD data, then SetHddSize compares it with the current
                    // estimate.
                    this._hddInfo = response.HDD;
                    SetHddSize();
                };
                deviceoperator.HDDInfoGetUpdate += handler;
                deviceoperator.HDDInfoGet(storageid);
            }
            this._Logger.Info(string.Format("ReserveSchedule : GetHDDInfo end."));
        }

        /// <summary>
        /// Estimates the size of the recording on the given device and refreshes the size display.
        /// A null device resets the estimate to 0 and clears the text.
        /// </summary>
        private void GetCurrentItemSize(ObrinixBusinessLayer.DeviceService ds)
        {
            using (MethodInOut mi = new MethodInOut("[EditScheduleDLG] GetCurrentItemSize({0})", ds == null ? "null" : ds.Properties.Name))
            {
                if (this.CurrentRecordingItem == null && this.CurrentRecordingItem.Recordingschedule == null)
                {
                    mi.Info("root (this.CurrentRecordingItem == null && this.CurrentRecordingItem.Recordingschedule == null)");
                    return;
                }
                if (ds == null)
                {
                    _currentItemSize = 0;
                    HddContainerSize = string.Empty;
                }
                else
                {
                    BroadcastingType bct;
                    int broadcastingType;
                    int componentType;
                    int duration;
                    // The schedule's own duration, component and broadcasting type take precedence
                    // over the EPG values.
                    if (this.CurrentRecordingItem.Recordingschedule != null)
                    {
                        duration = this.CurrentRecordingItem.Recordingschedule.duration;
                        componentType = this.CurrentRecordingItem.Recordingschedule.componentType;
                        broadcastingType = this.CurrentRecordingItem.Recordingschedule.broadcastingType;
                    }
                    else
                    {
                        duration = this.CurrentRecordingItem.duration;
                        componentType = this.CurrentRecordingItem.componentType;
                        broadcastingType = this.CurrentRecordingItem.broadcastingType;
                    }
                    // Uses the quality shown in the UI. For the auto entry, or a type without a
                    // mapping, it uses the device's app-setting quality.
                    int recodeMode = (this.qualityModeFromUI != (int)RecodingQuality.Non)
                        ? this.qualityModeFromUI
                        : ReservedSettingMrg.GetInstance().GetAppSettingsRecodeQualityMode(ds.Properties.Id);

                    bct = (BroadcastingType)broadcastingType;

                    // The stored value is the raw estimate; SetHddSize scales it by 1024 when
                    // comparing it with free space.
                    _currentItemSize = CalculateEstimated.SyncGetCalculateEstimatedSize(ds, bct, componentType, recodeMode, duration);
                }
                // Runs with whatever _hddInfo currently holds, and does nothing while it is null.
                this.SetHddSize();
                mi.Result(string.Format("_currentItemSize={0}", this._currentItemSize));
            }
        }

        /// <summary>
        /// Decides whether a conflict list applies to the selected device. setWindowSize runs
        /// either directly or from the conflict reply.
        /// </summary>
        private void SetWindowSize(string deviceId)
        {
            using (MethodInOut mi = new MethodInOut("[EditScheduleDLG] SetWindowSize({0})", deviceId))
            {
                // The conflict list is fetched only for an NVR schedule with conflictId of 2 or
                // more, shown on its own device. Otherwise the list is cleared.
                if ((CurrentRecordingItem.Recordingschedule != null) && (2 <= CurrentRecordingItem.Recordingschedule.conflictId)
                    && (CurrentRecordingItem.Recordingschedule.DeviceId == deviceId) && (CurrentRecordingItem.Recordingschedule.deviceType == DeviceType.NVRECORDER))
                {
                    this.GetConflictlist();
                }
                else
                {
                    this.ConflictList.Clear();
                    // No conflict panel is needed, so the layout is applied at once.
                    this.setWindowSize();
                }
                mi.Result();
            }
        }
        
        /// <summary>
        /// Shows Order for a new booking, or Update and Append for an existing one, and focuses the
        /// main button. It then sizes the window for the conflict panel.
        /// </summary>
        private void setWindowSize()
        {
            using (MethodInOut mi = new MethodInOut("[EditScheduleDLG] setWindowSize()"))
            {
                if (this.CurrentRecordingItem.Recordingschedule == null)
                {
                    this.OrderBtn.Visibility = System.Windows.Visibility.Visible;
                    this.OrderBtn.Focus();
                    this.updatetextblock.Visibility = System.Windows.Visibility.Collapsed;
                    this.ReserveTextBlock.Visibility = System.Windows.Visibility.Visible;
                    this.AppendBtn.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    this.UpdateBtn.Visibility = System.Windows.Visibility.Visible;
                    this.UpdateBtn.Focus();
                    this.updatetextblock.Visibility = System.Windows.Visibility.Visible;
                    this.ReserveTextBlock.Visibility = System.Windows.Visibility.Collapsed;
                    this.AppendBtn.Visibility = System.Windows.Visibility.Visible;
                }

                // The wider window makes room for the conflict panel: 1100 with conflicts, 900
                // without.
                if (0 < this.ConflictList.Count)
                {
                    this.Width = 1100;
                    this.ConflictInfoPanel.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    this.Width = 900;
                    this.ConflictInfoPanel.Visibility = System.Windows.Visibility.Collapsed;
                }
                mi.Result(string.Format("Width={0}, ActualWidth={1}", this.Width, this.ActualWidth));
            }
        }

        /// <summary>
        /// Selects the schedule's device for a change, or the saved default for a new booking. The
        /// machine handler is not attached yet when this is called from GetHDDList.
        /// </summary>
        private void SetDefaultDevice()
        {
            _Logger.Info("ReserveSchedule : SetDefaultDevice Function begin");
            if (this.CurrentRecordingItem.Recordingschedule != null)
            {
                int devicecount = 0;
                int storagelocation = 0;
                bool confirmbdoption = true;
                if (UIDeviceList != null && UIDeviceList.Count > 0)
                {
                    for (devicecount = 0; devicecount < UIDeviceList.Count; devicecount++)
                    {
                        // An exact device and storage match wins. Otherwise the last entry for the
                        // same device is used. For example, a booking on storage 2 with only
                        // storages 0 and 1 listed selects the storage-1 entry.
                        if (this.CurrentRecordingItem.Recordingschedule.DeviceId == UIDeviceList[devicecount].DeviceId)
                        {
                            if (this.CurrentRecordingItem.Recordingschedule.storageId == UIDeviceList[devicecount].StorageId)
                            {
                                MachineComboBox.SelectedIndex = devicecount;
                                confirmbdoption = true;
                                break;
                            }
                            else
                            {
                                confirmbdoption = false;
                                storagelocation = devicecount;
                            }
                        }
                    }
                    // Reached only when the device was found but no entry had the same storage.
                    if (!confirmbdoption)
                    {
                        MachineComboBox.SelectedIndex = storagelocation;
                    }
                }
            }
            else
            {
                ReservedSettingMrg reservedsettingmanager = ReservedSettingMrg.GetInstance();
                // The saved default index is looked up against this dialog's list of entries.
                MachineComboBox.SelectedIndex = reservedsettingmanager.GetDefaultDeviceIndex(this.UIDeviceList);
            }
            // Falls back to the first entry when no match or default was found.
            if (0 > MachineComboBox.SelectedIndex)
            {
                this.MachineComboBox.SelectedIndex = 0;
            }
            _Logger.Info("ReserveSchedule : SetDefaultDevice Function end");
        }

        /// <summary>
        /// Rebuilds the quality items for the entry: 2 for an NVR, 7 or 8 for a BDR, 1 for an STB,
        /// and 1 for the auto entry. It then preselects the index for the adjusted current quality.
        /// </summary>
        private void SetQualityList(EditScheduleDevice editDs)
        {
            using (MethodInOut mi = new MethodInOut("[EditScheduleDLG] SetQualityList({0})", editDs.DeviceName))
            {
                // 画質設定をクリアー
                this.QualityComboBox.Items.Clear();

                switch (editDs.DeviceType)
                {
                    case DeviceType.NVRECORDER:
                        this.QualityComboBox.Items.Add((string)GetString.GetResourceFromResourceDictionary("D_DETAIL_22_1"));
                        this.QualityComboBox.Items.Add((string)GetString.GetResourceFromResourceDictionary("D_DETAIL_22_2"));
                        break;
                    case DeviceType.BDRECORDER:
                        this.QualityComboBox.Items.Add((string)GetString.GetResourceFromResourceDictionary("D_DETAIL_22_1"));
                        this.QualityComboBox.Items.Add((string)GetString.GetResourceFromResourceDictionary("D_DETAIL_22_5"));
                        this.QualityComboBox.Items.Add((string)GetString.GetResourceFromResourceDictionary("D_DETAIL_22_6"));
                        this.QualityComboBox.Items.Add((string)GetString.GetResourceFromResourceDictionary("D_DETAIL_22_7"));
                        this.QualityComboBox.Items.Add((string)GetString.GetResourceFromResourceDictionary("D_DETAIL_22_8"));
                        this.QualityComboBox.Items.Add((string)GetString.GetResourceFromResourceDictionary("D_DETAIL_22_9"));
                        this.QualityComboBox.Items.Add((string)GetString.GetResourceFromResourceDictionary("D_DETAIL_22_10"));
                        // The eighth BDR item is added only for generation 120 and above.
                        if (120 <= editDs.BdrGenerations)
                        {
                            this.QualityComboBox.Items.Add((string)GetString.GetResourceFromResourceDictionary("D_DETAIL_22_11"));
                        }
                        break;
                    case DeviceType.DTVStation:
                        this.QualityComboBox.Items.Add("標準");
                        break;
                    case DeviceType.Non:
                        this.QualityComboBox.Items.Add(ReservedSettingMrg.GetInstance().QualityTextOfAutoSchedule);
                        break;
                    default:
                        break;
                }
                // The auto entry always shows its single item.
                int selectIndex = 0;
                if (editDs.DeviceType != DeviceType.Non)
                {
                    // For example, an NVR entry with currentQuality DRCC3 is adjusted to HDDRAC1,
                    // which selects index 1.
                    selectIndex = toQualityCBIndex(adjustManualModeQuality(editDs));
                }

                try
                {
                    // Detached while the index is set from code, so this programmatic change does
                    // not set qualityChangedByUser. The finally block re-attaches the handler even
                    // if the assignment throws.
                    this.QualityComboBox.SelectionChanged -= this.QualityComboBox_SelectionChanged;
                    mi.Info("set QualityComboBox.SelectedIndex={0}", selectIndex);
                    this.QualityComboBox.SelectedIndex = selectIndex;
                }
                finally
                {
                    this.QualityComboBox.SelectionChanged += this.QualityComboBox_SelectionChanged;
                }

                mi.Result();
            }
        }

        /// <summary>
        /// Maps a quality to its position in the list SetQualityList builds. Unknown values map to
        /// 0, and STD maps to 0 for the single STB item.
        /// </summary>
        private int toQualityCBIndex(int quality)
        {
            int ret = 0;
            switch (quality)
            {
                case (int)RecodingQuality.HDDRAC0:
                    ret = 0;
                    break;
                case (int)RecodingQuality.HDDRAC1:
                    ret = 1;
                    break;
                case (int)RecodingQuality.BDAVC_DRCC0:
                    ret = 1;
                    break;
                case (int)RecodingQuality.BDAVC_DRCC1:
                    ret = 2;
                    break;
                case (int)RecodingQuality.BDAVC_DRCC2:
                    ret = 3;
                    break;
                case (int)RecodingQuality.BDAVC_DRCC3:
                    ret = 4;
                    break;
                case (int)RecodingQuality.BDAVC_DRCC4:
                    ret = 5;
                    break;
                case (int)RecodingQuality.BDAVC_DRCC5:
                    ret = 6;
                    break;
                case (int)RecodingQuality.BDAVC_DRCC6:
                    ret = 7;
                    break;
                case (int)RecodingQuality.STD:
                    ret = 0;   // STB
                    break;
                default:
                    break; 
            }
            return ret;
        }

        /// <summary>
        /// Selects the condition combo item from the schedule's condition id, or the saved default
        /// for a new booking. STB bookings are forced to index 0 and limited to that single item.
        /// </summary>
        private void InitCondition()
        {
            using (MethodInOut mi = new MethodInOut("[EditScheduleDLG] InitCondition()"))
            {
                // For a new STB booking, the first condition item gets the STB-specific text.
                if (isStbMode && isCreateSchedule)
                {
                    ((ComboBoxItem)this.ConditionComboBox.Items[0]).Content = (string)GetString.GetResourceFromResourceDictionary("STB_M_SCH_020");  // 「放送中の番組」へ変更
                }

                int index = 0;
                ComboBoxItem comboBoxItem = null;
                if (this.CurrentRecordingItem.Recordingschedule != null)
                {
                    // An unknown condition id maps to 0, the one-time condition.
                    index = conditionIdToComboboxIndex(this.CurrentRecordingItem.Recordingschedule.conditionId);
                }
                else
                {
                    index = (isStbMode) ? 0 : ReservedSettingMrg.GetInstance().GetDefaultConditionIndex();  // STB予約時は強制的に0とする
                }
                // An index beyond the items falls back to one-time.
                if (this.ConditionComboBox.Items.Count <= index)
                {
                    index = 0;
                }
                comboBoxItem = (ComboBoxItem)this.ConditionComboBox.Items[index];

                // In STB mode only the chosen condition stays visible.
                if (isStbMode)
                {
                    // Saved so that the keyboard cycling in ComboBoxTextPress_Execute stays on
                    // this item.
                    stbConditionComboBoxIndex = index;
                    for (int i = 0; i < this.ConditionComboBox.Items.Count; i++)
                    {
                        ((ComboBoxItem)this.ConditionComboBox.Items[i]).Visibility = 
                            (i == index) ? Visibility.Visible : Visibility.Collapsed;
                    }
                }

                this.ConditionComboBox.SelectedItem = comboBoxItem;
                mi.Result();
            }
        }

        /// <summary>
        /// Inverse of getRequestParameter_Condition. Any weekday code from w1 to w7 maps to weekly,
        /// and unknown ids map to one-time.
        /// </summary>
        private int conditionIdToComboboxIndex(string conditionId)
        {
            int ret = 0;
            switch (conditionId)
            {
                case "1":
                    ret = 0;
                    break;
                case "d":
                    ret = 1;
                    break;
                case "w1":
                case "w2":
                case "w3":
                case "w4":
                case "w5":
                case "w6":
                case "w7":
                    ret = 2;
                    break;
                case "w15":
                    ret = 3;
                    break;
                case "w16":
                    ret = 4;
                    break;
                case "S001":
                    ret = 5;
                    break;
                default:
                    break;
            }
            return ret;
        }

        /// <summary>
        /// The HDD data for the selected entry. GetHDDInfo sets it to null before each query, and
        /// SetHddSize does nothing until it is set again.
        /// </summary>
        private HDDInfoGetResponse.Hdd _hddInfo;
        /// <summary>
        /// The raw estimate from GetCurrentItemSize. It is compared with free space after scaling
        /// by 1024.
        /// </summary>
        private int _currentItemSize = 0;
        /// <summary>
        /// HDD空き容量を表示する
        /// </summary>
        private void SetHddSize()
        {
            using (MethodInOut mi = new MethodInOut("[EditScheduleDLG] SetHddSize()"))
            {
                if (this._hddInfo != null)
                {
                    // The estimate is scaled by 1024 before the comparison. For example, 2000
                    // becomes 2,048,000. If that exceeds free space, every action button is
                    // disabled.
                    if ((_currentItemSize * 1024.0d) > this._hddInfo.freeVolumeSize)
                    {
                        this.IsWarningHddSize = true;
                        this.OrderBtn.IsEnabled = false;
                        this.UpdateBtn.IsEnabled = false;
                        this.AppendBtn.IsEnabled = false;
                    }
                    else
                    {
                        this.IsWarningHddSize = false;
                        this.OrderBtn.IsEnabled = true;
                        this.UpdateBtn.IsEnabled = true;
                        this.AppendBtn.IsEnabled = true;
                    }

                    // With no estimate available, the schedule's stored estimatedSize is shown
                    // instead. Without a schedule, 0 is shown.
                    double itemSize = (_currentItemSize != 0)
                        ? _currentItemSize * 1024.0d
                        : ((this.CurrentRecordingItem.Recordingschedule != null)
                            ? this.CurrentRecordingItem.Recordingschedule.estimatedSize * 1024.0d
                            : 0.0d);

                    if (this._hddInfo.freeVolumeSize == Int64.MaxValue)
                    {
                        this.capacityStatusBar.Visibility = System.Windows.Visibility.Collapsed;
                        // In no-limit mode only the item size is formatted. The other branch
                        // formats the item size against free space.
                        this.HddContainerSize = FileSizeUtility.SizeToString(itemSize, 1024.0d);
                    }
                    else
                    {
                        this.capacityStatusBar.Visibility = System.Windows.Visibility.Visible;
                        this.HddContainerSize = FileSizeUtility.SizeStringFormat(
                            itemSize,
                            (double)this._hddInfo.freeVolumeSize);
                    }
                }
                else
                {
                    mi.Info("root (this._hddInfo == null)");
                }
                mi.Result();
            }
        }

        #region  Set the conflict infomation
        /// <summary>
        /// Refills the conflict list with the entries that can be matched to schedules on the
        /// booking's device, fills in their device and channel number, and selects the entry whose
        /// schedule has conflictId 1.
        /// </summary>
        private void SetConflictList(ObservableCollection<ObrinixConflictRecordingSchedule> conflictList)
        {
            using (MethodInOut mi = new MethodInOut("[EditScheduleDLG] SetConflictList()"))
            {
                //Clean the conflict content!
                ConflictList.Clear();
                ObrinixConflictRecordingSchedule lastschedule = null;
                if (conflictList.Count > 0)
                {
                    IDeviceManager dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                    // CurrentRecordingItem.DeviceId comes from the schedule in the constructor.
                    ObrinixBusinessLayer.DeviceService ds = dm.GetDeviceServiceFromAllDeviceByID(CurrentRecordingItem.DeviceId);
                    if (ds == null)
                    {
                        mi.Info("ds is null");
                    }
                    else
                    {
                        ReadOnlyObservableCollection<RecordingSchedule> collection = ds.RecordingScheduleService.Items;

                        foreach (ObrinixConflictRecordingSchedule item in conflictList)
                        {
                            // 同一番組予約したデバイスでスケジュール情報を取得して競合一覧に表示
                            RecordingSchedule rs = collection.FindMatched(t => t.id == item.id);
                            // An entry without a matching schedule on the device is left out of
                            // the list.
                            if (rs == null)
                            {
                                mi.Info("skip (rs is null)");
                                continue;
                            }
                            item.DeviceId = ds.Properties.Id;
                            List<Channel> channels = ds.ChannelService.Channels((BroadcastingType)item.broadcastingType);
                            Channel ch = channels.FindMatched(t => t.serviceId == item.serviceId);
                            if (ch != null)
                            {
                                // Same display number as in the constructor. For example, channel
                                // 101 with branch 2 gives 1012.
                                item.ChannelNumber = (ch.channelNumber * 10) + ch.branchNumber;
                            }
                            item.recordingSchedule = rs;
                            if (rs.conflictId == 1)
                            {
                                item.IsPrior = true;
                                // If several schedules have conflictId 1, the last one becomes the
                                // selection.
                                lastschedule = item;
                            }

                            mi.Info("[conflict item] id={0}, IsPrior={1}, ChannelNumber={2}, title={3} [rs.conflictId={4}]", item.id, item.IsPrior, item.ChannelNumber, item.title, rs.conflictId);

                            ConflictList.Add(item);
                        }
                    }
                }
                if (lastschedule != null)
                {
                    // Setting SelectedItem runs ConflictList_SelectionChanged, so afterwards only
                    // the selected entry keeps IsPrior.
                    this.ConflictListBox.SelectedItem = lastschedule;
                }
                mi.Result();
            }
        }
        #endregion

        #region Common get the modifiy
        /// <summary>
        /// Returns the quality for a create or update request. It uses currentQuality when the UI
        /// reports -1, and 0 when the combo has no selection.
        /// </summary>
        private int getRequestParameter_Quality()
        {
            if (0 <= this.QualityComboBox.SelectedIndex)
            {
                // A UI value of -1 falls back to currentQuality. No selection gives 0.
                if (-1 == this.qualityModeFromUI)
                {
                    return this.currentQuality; // ALLの自動優先順位、Drive自動優先の場合
                }

                return this.qualityModeFromUI;
            }
            return 0;
        }

        /// <summary>
        /// Turns the condition index into the id sent with the request. For example, a weekly
        /// condition with a requested start on a Wednesday gives w3.
        /// </summary>
        private string getRequestParameter_Condition()
        {
            string condition = null;
            switch (this.ConditionComboBox.SelectedIndex)
            {
                case 0:
                    condition = "1";
                    break;
                case 1:
                    condition = "d";
                    break;
                case 2:
                    // Weekly uses the weekday of the requested start, from w1 for Monday to w7 for
                    // Sunday. An index outside 0 to 5 yields null.
                    DayOfWeek dayofweek = this.reqStartDateTime.DayOfWeek;
                    this.SetConditionParameter(dayofweek, out condition);
                    break;
                case 3:
                    condition = "w15";
                    break;
                case 4:
                    condition = "w16";
                    break;
                case 5:
                    condition = "S001";
                    break;
                default:
                    break;
            }
            return condition;
        }
        #endregion

        #region Common get the parametor
        /// <summary>
        /// Falls back to storage 0 when the combo index is out of range.
        /// </summary>
        private int getRequestParameter_StorageId()
        {
            int storageid = 0;
            if (0 <= this.MachineComboBox.SelectedIndex && this.MachineComboBox.SelectedIndex < this.UIDeviceList.Count)
            {
                storageid = this.UIDeviceList[this.MachineComboBox.SelectedIndex].StorageId;
            }
            return storageid;
        }

        /// <summary>
        /// Covers every DayOfWeek value, so the default branch leaves condition null only for a
        /// value outside the enum.
        /// </summary>
        void SetConditionParameter(DayOfWeek dayofweek, out string condition)
        {
            condition = null;
            switch (dayofweek)
            {
                case DayOfWeek.Monday:
                    condition = "w1";
                    break;
                case DayOfWeek.Tuesday:
                    condition = "w2";
                    break;
                case DayOfWeek.Wednesday:
                    condition = "w3";
                    break;
                case DayOfWeek.Thursday:
                    condition = "w4";
                    break;
                case DayOfWeek.Friday:
                    condition = "w5";
                    break;
                case DayOfWeek.Saturday:
                    condition = "w6";
                    break;
                case DayOfWeek.Sunday:
                    condition = "w7";
                    break;
                default:
                    break;
            }
        }
        #endregion
        #region Create the animation
        /// <summary>
        /// Plays the close animation. The window is closed, and focus handed back, only from the
        /// animation's close callback.
        /// </summary>
        private void CloseDialogEX(bool isCloseBg)
        {
            // Any caller passing false switches to the scale close animation. The window closes,
            // and focus is handed back, only when the animation finishes.
            if (!isCloseBg)
            {
                this._enumCloseType = Obrinix.Presentation.UISharedControl.ActionType.scale;
            }
            ObrinixWindowAnimation endAnimation = new ObrinixWindowAnimation();
            //Close dialog
            endAnimation.OncloseEvent += () =>
            {
                // Closing here raises Closed, so any queued EditScheduleDLG_Closed or
                // ModifySchedule handler runs at this point.
                base.Close();
                if (this.SetRecordFocusDelegate != null)
                {
                    this.SetRecordFocusDelegate(null);
                }
            };
            endAnimation.WindowAnimation(Obrinix.Presentation.UISharedControl.WindowAction.close, this._enumCloseType, this);
        }
        #endregion

        /// <summary>
        /// comboBoxTextPressCommand_CanExecute
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ComboBoxTextPress_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        /// <summary>
        /// comboBoxTextPressCommand_Execute
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ComboBoxTextPress_Execute(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Steps the combo to its next item and wraps at the end. For example, with 3 items and
            // index 2 selected, (2 + 1 + 3) % 3 gives 0; with no selection (-1) it also gives 0.
            SeparatedComboBox outsideComboBox = sender as SeparatedComboBox;
            if (0 < outsideComboBox.Items.Count)
            {
                // コンボボックスのコンテンツなど、スクロールする要素がコレクションの境界でスクロールしないように修正する
                int index = (outsideComboBox.SelectedIndex + 1 + outsideComboBox.Items.Count) % outsideComboBox.Items.Count;
                if (outsideComboBox == this.ConditionComboBox)
                {
                    if (this.isStbMode)
                    {
                        index = this.stbConditionComboBoxIndex; // STBの場合には循環終了
                    }
                    else if(index == 5) // S001選択
                    {
                        // Cycling onto the programme-name condition jumps back to one-time for
                        // timer bookings and NVR entries, the same cases in which that item is
                        // hidden.
                        if (this.isTimerSchedule)
                        {
                            index = 0;
                        }
                        else
                        {
                            EditScheduleDevice editDs = (EditScheduleDevice)MachineComboBox.SelectedItem;
                            if (editDs.DeviceType == DeviceType.NVRECORDER)
                            {
                                index = 0;
                            }
                        }
                    }
                }
                outsideComboBox.SelectedIndex = index;
            }
        }

        /// <summary>
        /// Append requires a real device and then goes through the duplicate check. Append never
        /// deletes the original schedule.
        /// </summary>
        private void AppendBtn_Click(object sender, RoutedEventArgs e)
        {
            using (MethodInOut mi = new MethodInOut("[EditScheduleDLG] AppendBtn_Click()"))
            {
                this.operationType = OperationType.Append;
                EditScheduleDevice editDs = this.MachineComboBox.SelectedItem as EditScheduleDevice;
                if (editDs == null)
                {
                    mi.Info("skip (editDs == null)"); return;
                }
                if (string.IsNullOrEmpty(editDs.DeviceId))
                {
                    mi.Info("skip (string.IsNullOrEmpty(editDs.DeviceId)"); return;
                }
                IDeviceManager dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                ObrinixBusinessLayer.DeviceService ds = dm.GetDeviceServiceFromAllDeviceByID(editDs.DeviceId);
                if (ds == null)
                {
                    mi.Info("skip (ds == null)"); return;
                }
                this.preOrder_1st(ds);

                mi.Result();
            }
        }

        /// <summary>
        /// 現在編成の番組情報か判定する
        /// </summary>
        /// <param name="rs">予約1件分の情報</param>
        /// <param name="item">判定対象の番組情報</param>
        /// <returns>true:同一番組 false:対象外</returns>
        private bool isSameProgram(RecordingSchedule rs, ReservedEpgItem item)
        {
            bool ret = false;
            if (rs != null && item != null)
            {
                // 取得できない場合は、それぞれの初期値(event:0, timeshift:65536)が入るようにしています。
                int itemEventId = (rs.eventId == 0 || rs.eventId == 65536) ? 0 : rs.eventId;
                int rsEventId = ((int)item.EventId == 0 || (int)item.EventId == 65536) ? 0 : (int)item.EventId;

                // ID判定で一致したらOKに。
                if (itemEventId == rsEventId && rs.serviceId == item.serviceId && rs.broadcastingType == item.broadcastingType)
                {
                    // タイマーなら、時刻チェック
                    if (itemEventId == 0)
                    {
                        // The schedule's start string is converted to a DateTime and compared with
                        // the item's start for equality.
                        if (rs.duration == item.duration && Obrinix.Presentation.ComDef.OBRINIXTool.ConvertToDateTime(rs.startDateTime) == item.startDateTime)
                        {
                            ret = true;
                        }
                    }
                    else
                    {
                        ret = true;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Same rule as the overload above, for two stored schedules. Both start strings are
        /// converted before they are compared.
        /// </summary>
        private bool isSameProgram(RecordingSchedule rs1, RecordingSchedule rs2)
        {
            bool ret = false;
            if (rs1 != null && rs2 != null)
            {
                // 取得できない場合は、それぞれの初期値(event:0, timeshift:65536)が入るようにしています。
                int rs1_EventId = (rs1.eventId == 0 || rs1.eventId == 65536) ? 0 : rs1.eventId;
                int rs2_EventId = (rs2.eventId == 0 || rs2.eventId == 65536) ? 0 : rs2.eventId;

                // ID判定で一致したらOKに。
                if (rs1_EventId == rs2_EventId && rs1.serviceId == rs2.serviceId && rs1.broadcastingType == rs2.broadcastingType)
                {
                    // タイマーなら、時刻チェック
                    if (rs1_EventId == 0)
                    {
                        if (rs1.duration == rs2.duration && 
                            Obrinix.Presentation.ComDef.OBRINIXTool.ConvertToDateTime(rs1.startDateTime) == Obrinix.Presentation.ComDef.OBRINIXTool.ConvertToDateTime(rs2.startDateTime))
                        {
                            ret = true;
                        }
                    }
                    else
                    {
                        ret = true;
                    }
                }
            }
            return ret;
        }

        private bool isConflict(AsyncEventWithDataArgs<ConflictListGetResponse> e)
        {
            // Only a successful, uncancelled reply with at least one item counts as a conflict.
            return (e != null && e.Error == null && e.Cancelled == false && e.Data != null && e.Data.item != null && 0 < e.Data.item.Length);
        }

        /// <summary>
        /// Runs the conflict query synchronously on the calling pool thread, for the current item's
        /// duration and service. It logs the reply in detail and turns exceptions into an error
        /// result.
        /// </summary>
        private AsyncEventWithDataArgs<ConflictListGetResponse> getConflict(ObrinixBusinessLayer.DeviceService ds)
        {
            using (MethodInOut mi = new MethodInOut("[EditScheduleDLG] getConflict({0})", ds.Properties.Name))
            {
                AsyncEventWithDataArgs<ConflictListGetResponse> ret = null;
                try
                {
                    string startDt;
                    if (this.CurrentRecordingItem.Recordingschedule != null)
                    {
                        // An existing booking uses its stored start string. A new one is converted
                        // and formatted as in GetHDDList.
                        startDt = this.CurrentRecordingItem.Recordingschedule.startDateTime;
                    }
                    else
                    {
                        DateTime jtime = OBRINIXTool.CoverJTimeToLocalTime(this.CurrentRecordingItem.startDateTime.ToString("s"));
                        startDt = jtime.ToString("yyyy-MM-ddTHH:mm:sszzz", System.Globalization.DateTimeFormatInfo.InvariantInfo);
                    }
                    mi.Info("params [{0}, {1}, {2}, {3}]", startDt, this.CurrentRecordingItem.duration, this.CurrentRecordingItem.broadcastingType, this.CurrentRecordingItem.serviceId);

                    ret =  ds.RecordingScheduleService.GetConflict(
                                                new ConflictListGetRequest(startDt,
                                                this.CurrentRecordingItem.duration, this.CurrentRecordingItem.broadcastingType, this.CurrentRecordingItem.serviceId));
                    if (ret == null)
                    {
                        mi.Info("e is null");
                    }
                    else
                    {
                        if (ret.Error != null)
                        {
                            mi.Info("e.Error={0}", ret.Error);
                        }
                        if (ret.Cancelled)
                        {
                            mi.Info("e.Cancelled is true");
                        }
                        if (ret.Data == null)
                        {
                            mi.Info("e.Data is null");
                        }
                        else if (ret.Data.item == null)
                        {
                            mi.Info("e.Data.item is null");
                        }
                        else
                        {
                            mi.Info("e.Data.item.Length={0}", ret.Data.item.Length);
                            for (int i = 0; i < ret.Data.item.Length; i++)
                            {
                                mi.Info("[{0}] id={1}, {2}, {3}, {4}", i, ret.Data.item[i].id, ret.Data.item[i].broadcastingType, ret.Data.item[i].serviceId, ret.Data.item[i].title);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    mi.Error(e);
                    // Exceptions are returned as an error result, which isConflict treats as no
                    // conflict.
                    ret = new AsyncEventWithDataArgs<ConflictListGetResponse>(null, e, false, null, null);
                }
                mi.Result();

                return ret;
            }
        }

        /// <summary>
        /// Lists every conflicting booking under a fixed heading and asks the user whether to
        /// continue.
        /// </summary>
        private MessageReturn showConflictWarningDialog(AsyncEventWithDataArgs<ConflictListGetResponse> e)
        {
            using (MethodInOut mi = new MethodInOut("[EditScheduleDLG] showConflictWarningDialog()"))
            {
                MessageReturn returnvalue = MessageReturn.Invalid;
                string message = GetString.GetResourceFromResourceDictionary("E_SCH_ERR_06") as string;
                message += "\r\n\r\n";
                foreach (ConflictRecordingSchedule crs in e.Data.item)
                {
                    // 2013.06.20 YYYY/MM/DD(Week) 21:14-21:15  "視聴年齢制限控番組"
                    // 2014.02.05 YYYY/MM/DD(Week) 21:14-21:15  "放送中の番組"
                    // 2014.02.05 YYYY/MM/DD(Week) 21:14-21:15  "番組名称"
                    DateTime st = DateTime.Parse(crs.startDateTime);
                    // End time is start plus duration. For example, 21:00 with 1800 seconds gives
                    // 21:00-21:30.
                    DateTime et = st + TimeSpan.FromSeconds(crs.duration);
                    // The ja-JP culture makes (ddd) print the Japanese weekday whatever the thread
                    // culture.
                    message += string.Format(OBRINIXUtil.CultureInfoJaJp, "- {0:yyyy/MM/dd(ddd)} {1:HH:mm}-{2:HH:mm}  {3}\r\n"
                                               , st
                                               , st
                                               , et
                                               , crs.title);
                }
                MessageDialog dialog = new MessageDialog();
                // Only Mbok lets the booking continue.
                returnvalue = dialog.ObrinixMessageDialog(message, DialogType.WarningNoEndBackground, Application.Current.MainWindow, IconType.Warning);
                mi.Result(returnvalue.ToString());
                return returnvalue;
            }
        }
    }
}
