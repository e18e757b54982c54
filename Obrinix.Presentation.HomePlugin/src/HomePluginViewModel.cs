/*
 * Runs the Home screen of this TV and recording application. It builds the Home view and model,
 * binds the view's context menus and part events to the handlers here, and passes work to other
 * plugins through the plugin manager. Data comes in through SendMessage, SetCommandFromMgr and
 * RefreshData, which refresh the current-channel EPG, the attention EPG list, the My Search tabs,
 * the unplayed recordings and the recorder list; requests go out as messages to the Guide, TV
 * play, video play, schedule and settings plugins. The model's recorder schedule list feeds every
 * scheduled and recording badge, and it is also where the schedule to delete or raise is found.
 * ShowPluginUI must run before any other entry point, because almost every handler uses the view
 * and model it creates. My Search requests are tracked until they complete, and current-EPG and
 * attention-EPG refreshes that arrive while Home is not active are queued and replayed later.
 */
namespace Obrinix.Presentation.HomePlugin
{
    using Microsoft.Practices.Prism.Commands;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Threading;
    using Obrinix.Business;
    using Obrinix.Common;
    using Obrinix.Common.Telemetry;
    using Obrinix.Common.Utility;
    using Obrinix.Presentation.ComDef;
    using static Obrinix.Presentation.ComDef.QueryLocalDataBase.FutureItem;
    using Obrinix.Presentation.ComDef.Utility;
    using Obrinix.Presentation.ScheduleDialog;
    using Obrinix.Presentation.UISharedControl;
    using ObrinixObservableCollectionExtension = Obrinix.Presentation.ComDef.ObrinixObservableCollectionExtension;

    public class HomePluginViewModel : IBasePlugin
    {
        #region Fields
        #region private members
        /// <summary>
        /// The view built by ShowPluginUI. Every part (attention EPG, My Search, current EPG,
        /// unplayed video, device parts) is reached through it, so it stays null until that call.
        /// </summary>
        private HomePluginView _homePlugin;

        /// <summary>
        /// Optype.
        /// </summary>
        private Optype _opflag = Optype.AttionEPG;

        /// <summary>
        /// Created together with the view. It holds ResultCollection (the attention EPG items),
        /// ScheduleList (the recorder schedules), HomeCurrentEPGDictionary, the keywords and the
        /// device list, and raises the completion events that SetDataBindingAndEvents wires to
        /// handlers here.
        /// </summary>
        private HomePluginModel _homeModel;

        /// <summary>
        /// Set by SetUIPluginMgr. It carries every cross-plugin message and answers the
        /// ActivePluginID checks that decide whether a refresh runs now or waits.
        /// </summary>
        private IUIPluginMgr _uiPluginMgr;

        /// <summary>
        /// The last detail dialog opened by GetDetailInfo. It is kept so the IsOnline setter can
        /// push a connection change into a dialog that is still open.
        /// </summary>
        private ObrinixDetailInformation _obrinixDetailInformation;

        private PresentationLog _log;

        /// <summary>
        /// Connection state of the main device, set in RefreshData and copied into each detail
        /// dialog when that dialog opens.
        /// </summary>
        private bool _isOnline;
        /// <summary>
        /// Broadcasting type of the item acted on last. PlayProgram looks the channel up in this
        /// type's table, so handlers set it before CurrentEPG and before the play call.
        /// </summary>
        private BroadcastingType _currentBroadcastingType = BroadcastingType.isdb_s;
        /// <summary>
        /// The programme acted on last. OrderProgram and DetailPlay read it, so each command and
        /// event handler assigns it before calling them.
        /// </summary>
        private EPGItem _epgItem;

        /// <summary>
        /// Main device taken from the last RefreshData call that named the main device. It is
        /// written only through this.ds, because RefreshData declares a local of the same name.
        /// </summary>
        private DeviceService ds;
        /// <summary>
        /// The device manager cast to the concrete DeviceManager in SetMainDeviceChangedEvent. It
        /// is null when the factory returns another implementation, and then DeleteDevice does
        /// nothing.
        /// </summary>
        private DeviceManager _dm;

        /// <summary>
        /// Sort mode read from the settings by ChangeMySearchSortByAppSetting;
        /// GetMySearchCompareMethod builds its comparer from this value.
        /// </summary>
        private SortMode _mySearchSortMode;

        private ITelemetry _telemetry;

        /// <summary> Button status. </summary>
        private ButtonStatus _currentButtonStatus;

        private HomeCurrentEPG _currentHomeCurrentEPG;

        /// <summary>
        /// Captured on the thread that constructs this object, so the plugin has to be created on
        /// the UI thread for the CheckAccess test in GetCurrentEPGComplated to mean that thread.
        /// </summary>
        private Dispatcher _uiDispatcher = Dispatcher.CurrentDispatcher;

        /// <summary>
        /// My Search slots whose request to the Guide plugin is still open. SendMySearch skips a
        /// slot that is already listed, the completion callback removes the slot, and
        /// ClearMySearchData empties the list so a full refresh asks for every slot again.
        /// </summary>
        private List<AppSetMySearchRecordEnum> _currentGetMySearchList = new List<AppSetMySearchRecordEnum>();

        /// <summary>
        /// Cache behind the mySearchPanel property, filled on the first read that finds a panel.
        /// </summary>
        private VirtualizingStackPanel _mySearchPanel;

        /// <summary>
        /// Ids of the connected devices, in AllDeviceCollection order. GetDeviceIDListForOrder
        /// rebuilds the list before each sort that uses HomeUiShow.
        /// </summary>
        private List<string> DeviceIdList;

        /// <summary>
        /// Set when an attention EPG update arrives while Home is not the active plugin.
        /// UpdateAttationEPG runs the deferred update on the next TV play or switch to Home.
        /// </summary>
        private bool _isPendingUpdateAttationEPG;

        /// <summary>
        /// Broadcasting types whose current-EPG fetch has not run yet. GetCurrentEPG adds and
        /// removes types while holding a lock on this list, and retries its contents on play and
        /// plugin switch.
        /// </summary>
        private List<BroadcastingType> pendingListForGetCurrentEPG = new List<BroadcastingType>();

        /// <summary>
        /// Whether genre colouring is on for Home, refreshed by GetClassificationColor. When it is
        /// false, both colour setters fall back to the plain hover background.
        /// </summary>
        private bool _isGenerChecked = true;
        #endregion

        /// <summary>
        /// Raised by SwitchSchedulePlugin to ask the host to navigate to the schedule plugin with a
        /// device filter. It is skipped when nothing has subscribed.
        /// </summary>
        internal NaviItemClickEventHandler NaviItemClickEvent;
        #endregion

        private PresentationLog Log
        {
            get
            {
                // Created on first use with the View and Plugin logger flags. ExecutedShortcutkeys
                // reads _log directly and relies on this getter having run already.
                if (_log == null)
                {
                    _log = new PresentationLog(LoggerConfig.View | LoggerConfig.Plugin);
                }
                return _log;
            }
        }

        public bool IsOnline
        {
            get
            {
                return _isOnline;
            }
            set
            {
                _isOnline = value;
                // An open detail dialog offers actions that depend on the connection, so the new
                // state is pushed into it. With no dialog yet, only the field changes.
                if (_obrinixDetailInformation != null)
                {
                    _obrinixDetailInformation.IsOnline = value;
                }
            }
        }

        public BroadcastingType CurrentBroadcastingType
        {
            get
            {
                return _currentBroadcastingType;
            }
            set
            {
                _currentBroadcastingType = value;
            }
        }

        public EPGItem CurrentEPG
        {
            get
            {
                return _epgItem;
            }
            set
            {
                _epgItem = value;
            }
        }

        public ITelemetry Telemetry
        {
            get
            {
                // Created once in a thread-safe way through LazyInitializer and tagged with
                // PluginId Home, so every event tracked through this instance carries that
                // property.
                return LazyInitializer.EnsureInitialized(ref _telemetry, () =>
                {
                    var t = Common.Telemetry.Telemetry.CreateTelemetry();
                    t.Properties.Add("PluginId", "Home");
                    return t;
                });
            }
        }

        /// <summary>
        /// Bound from the attention EPG context menus. Each CanExecute reads PopEPGPart.RightFocus
        /// through getPopEpgRightFocusEpgItem.
        /// </summary>
        public DelegateCommand PopEPGPlayCommand { get; set; }

        public DelegateCommand PopEPGReserveCommand { get; set; }

        public DelegateCommand PopEPGReserveDelCommand { get; set; }

        public DelegateCommand PopEPGRaisePriorityCommand { get; set; }

        public DelegateCommand PopEPGStopRecordingCommand { get; set; }

        public DelegateCommand PopEPGDetailInfoCommand { get; set; }

        /// <summary>
        /// The rename command belongs to the My Search tab menu. The other My Search commands read
        /// MySearchPart.RightFocus through getMysearchRightFocusEpgItem.
        /// </summary>
        public DelegateCommand MySearchNameCommand { get; set; }

        public DelegateCommand MySearchPlayCommand { get; set; }

        public DelegateCommand MySearchReserveCommand { get; set; }

        public DelegateCommand MySearchReserveDelCommand { get; set; }

        public DelegateCommand MySearchRaisePriorityCommand { get; set; }

        public DelegateCommand MySearchStopRecordingCommand { get; set; }

        public DelegateCommand MySearchDetailInfoCommand { get; set; }

        /// <summary>
        /// The current EPG commands read CurrentEPGPart.RightFocus. This group has no
        /// raise-priority command.
        /// </summary>
        public DelegateCommand CurrentEPGPlayCommand { get; set; }

        public DelegateCommand CurrentEPGReserveCommand { get; set; }

        public DelegateCommand CurrentEPGReserveDelCommand { get; set; }

        public DelegateCommand CurrentEPGStopRecordingCommand { get; set; }

        public DelegateCommand CurrentEPGDetailInfoCommand { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="HomePluginViewModel"/> class.
        /// </summary>
        public HomePluginViewModel()
        {
            //PopEPG
            PopEPGPlayCommand = new DelegateCommand(PopEPGPlayCommandExecuted, PopEPGPlayCanExecuted);
            // Each command pairs an action with a CanExecCommon check on the right-clicked item of
            // its part. Raise priority and stop recording reuse the delete-schedule check, so they
            // are enabled exactly when deleting a schedule is.
            PopEPGReserveCommand = new DelegateCommand(PopEPGReservedCommandExecuted, PopEPGReserveCanExecuted);
            PopEPGReserveDelCommand = new DelegateCommand(PopEPGReserveDelCommandExecuted, PopEPGReserveDelCanExecuted);
            PopEPGRaisePriorityCommand = new DelegateCommand(PopEPGRaisePriorityCommandExecuted, PopEPGReserveDelCanExecuted);
            PopEPGStopRecordingCommand = new DelegateCommand(PopEPGStopRecordingCommandExecuted, PopEPGReserveDelCanExecuted);
            PopEPGDetailInfoCommand = new DelegateCommand(PopEPGDetailInfoCommandExecuted, PopEPGDetailInfoCanExecuted);

            //MySearch
            MySearchPlayCommand = new DelegateCommand(MySearchPlayCommandExecuted, MySearchPlayCanExecuted);
            // Same pattern on MySearchPart.RightFocus; raise priority and stop recording again
            // share MySearchReserveDelCanExecuted.
            MySearchReserveCommand = new DelegateCommand(MySearchReserveCommandExecuted, MySearchReserveCanExecuted);
            MySearchReserveDelCommand = new DelegateCommand(MySearchReserveDelCommandExecuted, MySearchReserveDelCanExecuted);
            MySearchRaisePriorityCommand = new DelegateCommand(MySearchRaisePriorityExecuted, MySearchReserveDelCanExecuted);
            MySearchStopRecordingCommand = new DelegateCommand(MySearchStopRecordingCommandExecuted, MySearchReserveDelCanExecuted);
            MySearchDetailInfoCommand = new DelegateCommand(MySearchDetailInfoCommandExecuted, MySearchDetailInfoCanExecuted);

            // CurrentEPG
            CurrentEPGPlayCommand = new DelegateCommand(CurrentEPGPlayCommandExecuted, CurrentEPGPlayCanExecuted);
            // The play check here takes the focused channel, not its programme, while the reserve,
            // delete and detail checks take the focused EPG item.
            CurrentEPGReserveCommand = new DelegateCommand(CurrentEPGReservedCommandExecuted, CurrentEPGReserveCanExecuted);
            CurrentEPGReserveDelCommand = new DelegateCommand(CurrentEPGReserveDelCommandExecuted, CurrentEPGReserveDelCanExecuted);
            CurrentEPGStopRecordingCommand = new DelegateCommand(CurrentEPGStopRecordingCommandExecuted, CurrentEPGReserveDelCanExecuted);
            CurrentEPGDetailInfoCommand = new DelegateCommand(CurrentEPGDetailInfoCommandExecuted, CurrentEPGDetailInfoCanExecuted);

            // Renaming has no CanExecute check; the action does nothing when no search tab button
            // is chosen.
            MySearchNameCommand = new DelegateCommand(MySearchNameEditExecuted);
        }

        /// <summary>
        /// Changes the CanExecute state of commands.
        /// </summary>
        public void CanExecuteChanged()
        {
            // PopEPG
            PopEPGPlayCommand.RaiseCanExecuteChanged();
            // Called after an online or offline change in RefreshData and from every view part's
            // CanExecuteChanged event, so bound menu items query their state again. Any new
            // command must also be raised here.
            PopEPGReserveCommand.RaiseCanExecuteChanged();
            PopEPGReserveDelCommand.RaiseCanExecuteChanged();
            PopEPGRaisePriorityCommand.RaiseCanExecuteChanged();
            PopEPGStopRecordingCommand.RaiseCanExecuteChanged();
            PopEPGDetailInfoCommand.RaiseCanExecuteChanged();

            // MySearch
            MySearchPlayCommand.RaiseCanExecuteChanged();
            MySearchReserveCommand.RaiseCanExecuteChanged();
            MySearchReserveDelCommand.RaiseCanExecuteChanged();
            MySearchRaisePriorityCommand.RaiseCanExecuteChanged();
            MySearchStopRecordingCommand.RaiseCanExecuteChanged();
            MySearchDetailInfoCommand.RaiseCanExecuteChanged();

            //CurrentEPG
            CurrentEPGPlayCommand.RaiseCanExecuteChanged();
            CurrentEPGReserveCommand.RaiseCanExecuteChanged();
            CurrentEPGReserveDelCommand.RaiseCanExecuteChanged();
            CurrentEPGStopRecordingCommand.RaiseCanExecuteChanged();
            CurrentEPGDetailInfoCommand.RaiseCanExecuteChanged();
        }

        #region Command

        #region PopEPGCommand

        private void PopEPGPlayCommandExecuted()
        {
            // RightFocus is the item the context menu was opened on. When it is null nothing is
            // played, but CanExecute is still raised again.
            NetEPGItem popEpg = _homePlugin.PopEPGPart.RightFocus;

            if (popEpg != null)
            {
                // The type is set before CurrentEPG and the play call, because PlayProgram looks
                // the channel up in the table for CurrentBroadcastingType.
                CurrentBroadcastingType = popEpg.Item.BroadcastingType;
                CurrentEPG = popEpg.Item;
                PlayProgram(CurrentEPG);
            }
            // Raised again after the action, because playing or scheduling changes what the item's
            // menu entries allow.
            PopEPGPlayCommand.RaiseCanExecuteChanged();
        }

        private bool PopEPGPlayCanExecuted()
        {
            // getPopEpgRightFocusEpgItem returns null when no item is focused; what null yields is
            // decided in CanExecCommon.
            return CanExecCommon.CanExecutePlayChannel(getPopEpgRightFocusEpgItem());
        }

        private void PopEPGReservedCommandExecuted()
        {
            NetEPGItem popEpg = _homePlugin.PopEPGPart.RightFocus;
            if (popEpg != null)
            {
                CurrentBroadcastingType = popEpg.Item.BroadcastingType;
                CurrentEPG = popEpg.Item;
                // OrderProgram passes CurrentEPG to ScheduleCommon.CreateRecordingSchedule with no
                // existing schedule.
                OrderProgram();
            }

            PopEPGReserveCommand.RaiseCanExecuteChanged();
        }

        private bool PopEPGReserveCanExecuted()
        {
            return CanExecCommon.CanExecuteCreateOrModifySchedule(getPopEpgRightFocusEpgItem());
        }

        private void PopEPGReserveDelCommandExecuted()
        {
            // The default argument routes deletion through DeleteOrderProgram: online check,
            // handling of a missing schedule, then confirmation unless the schedule is recording.
            PopEPGCommandDelExecuted();

            PopEPGReserveDelCommand.RaiseCanExecuteChanged();
        }

        private void PopEPGRaisePriorityCommandExecuted()
        {
            PopEPGRaisePriorityExecuted();

            PopEPGRaisePriorityCommand.RaiseCanExecuteChanged();
        }

        private void PopEPGStopRecordingCommandExecuted()
        {
            PopEPGCommandDelExecuted(false); // Delete Recording

            PopEPGStopRecordingCommand.RaiseCanExecuteChanged();
        }

        private bool PopEPGReserveDelCanExecuted()
        {
            // Shared by delete, raise priority and stop recording in the attention EPG menus.
            return CanExecCommon.CanExecuteDeleteSchedule(getPopEpgRightFocusEpgItem());
        }

        private void PopEPGCommandDelExecuted(bool isShowDialog = true)
        {
            // RightFocus is read without a null check, so this path relies on a focused item being
            // present, as the enabling check on the same item requires.
            CurrentBroadcastingType = _homePlugin.PopEPGPart.RightFocus.Item.BroadcastingType;
            CurrentEPG = _homePlugin.PopEPGPart.RightFocus.Item;

            RecordingSchedule ScheduleData = new RecordingSchedule();
            // Looks up the matching schedule in the model's ScheduleList. When the programme is
            // scheduled on several recorders, GetRecordingSchedule picks one by device order.
            ScheduleData = GetRecordingSchedule(CurrentEPG);
            // With the dialog flag, deletion goes through DeleteOrderProgram. Stop recording
            // passes false and goes straight to DeleteRecordingScheduleByDetail, which skips both
            // the online check and the question.
            if (isShowDialog)
            {
                DeleteOrderProgram(ScheduleData);
            }
            else
            {
                DeleteRecordingScheduleByDetail(ScheduleData);
            }
        }

        private void PopEPGRaisePriorityExecuted()
        {
            CurrentBroadcastingType = _homePlugin.PopEPGPart.RightFocus.Item.BroadcastingType;
            CurrentEPG = _homePlugin.PopEPGPart.RightFocus.Item;

            RecordingSchedule scheduleData = null;
            scheduleData = GetRecordingSchedule(CurrentEPG);
            // Raising the priority needs the network. With no schedule found or no network the
            // method returns without any message.
            bool isonline = CheckMoudle.Instance.CheckNetworkState();

            if (scheduleData == null || isonline == false)
            {
                return;
            }

            ScheduleCommon.RaisePriority(scheduleData);
        }

        private void PopEPGDetailInfoCommandExecuted()
        {
            NetEPGItem popEpg = _homePlugin.PopEPGPart.RightFocus;
            if (popEpg != null)
            {
                CurrentBroadcastingType = popEpg.Item.BroadcastingType;
                CurrentEPG = popEpg.Item;
                // true marks the detail as an attention EPG item, since the item was taken from
                // that list.
                GetDetailInfo(CurrentEPG, CurrentBroadcastingType, true);
            }

            PopEPGDetailInfoCommand.RaiseCanExecuteChanged();
        }

        private bool PopEPGDetailInfoCanExecuted()
        {
            return CanExecCommon.CanExecuteProgramInfo(getPopEpgRightFocusEpgItem());
        }
        #endregion

        #region MySearchCommand

        private void MySearchNameEditExecuted()
        {
            // ChosenSearchBtn is the My Search tab button the menu was opened on; with none chosen
            // nothing happens.
            ObrinixButton EditButton = _homePlugin.MySearchPart.ChosenSearchBtn;
            if (EditButton != null)
            {
                _homePlugin.MySearchPart.EditMySearchName(EditButton, null);
            }
        }

        private void MySearchPlayCommandExecuted()
        {
            // On MySearchPart, RightFocus is an EPGSearchItem, so the programme is its EpgItem.
            EPGSearchItem selectedMySearch = _homePlugin.MySearchPart.RightFocus;
            if (selectedMySearch != null)
            {
                CurrentBroadcastingType = selectedMySearch.EpgItem.BroadcastingType;
                CurrentEPG = selectedMySearch.EpgItem;
                PlayProgram(CurrentEPG);
            }
            MySearchPlayCommand.RaiseCanExecuteChanged();
        }

        private bool MySearchPlayCanExecuted()
        {
            return CanExecCommon.CanExecutePlayChannel(getMysearchRightFocusEpgItem());
        }

        private void MySearchReserveCommandExecuted()
        {
            EPGSearchItem selectedMySearch = _homePlugin.MySearchPart.RightFocus;
            if (selectedMySearch != null) 
            {
                CurrentBroadcastingType = selectedMySearch.EpgItem.BroadcastingType;
                CurrentEPG = selectedMySearch.EpgItem;
                OrderProgram();
            }
            MySearchReserveCommand.RaiseCanExecuteChanged();
        }

        private bool MySearchReserveCanExecuted()
        {
            return CanExecCommon.CanExecuteCreateOrModifySchedule(getMysearchRightFocusEpgItem());
        }

        private void MySearchReserveDelCommandExecuted()
        {
            MySearchCommandDelExecuted();

            MySearchReserveDelCommand.RaiseCanExecuteChanged();
        }

        private void MySearchStopRecordingCommandExecuted()
        {
            // Delete Recording
            MySearchCommandDelExecuted(false);

            MySearchStopRecordingCommand.RaiseCanExecuteChanged();
        }

        private void MySearchRaisePriorityCommandExecuted()
        {
            MySearchRaisePriorityExecuted();

            MySearchRaisePriorityCommand.RaiseCanExecuteChanged();
        }

        private bool MySearchReserveDelCanExecuted()
        {
            return CanExecCommon.CanExecuteDeleteSchedule(getMysearchRightFocusEpgItem());
        }

        private void MySearchCommandDelExecuted(bool isShowDialog = true)
        {
            // As on the attention EPG path, RightFocus is read without a null check, and the
            // enabling check on the focused item stands in front of it.
            CurrentBroadcastingType = _homePlugin.MySearchPart.RightFocus.EpgItem.BroadcastingType;
            CurrentEPG = _homePlugin.MySearchPart.RightFocus.EpgItem;

            RecordingSchedule scheduleData = null;
            scheduleData = GetRecordingSchedule(CurrentEPG);
            if (isShowDialog)
            {
                DeleteOrderProgram(scheduleData);
            }
            else
            {
                DeleteRecordingScheduleByDetail(scheduleData);
            }
        }

        private void MySearchRaisePriorityExecuted()
        {
            CurrentBroadcastingType = _homePlugin.MySearchPart.RightFocus.EpgItem.BroadcastingType;
            CurrentEPG = _homePlugin.MySearchPart.RightFocus.EpgItem;

            RecordingSchedule scheduleData = null;
            // The network state is read before the schedule lookup here, but the result is the
            // same as on the attention EPG path: a silent return when either is missing.
            bool isonline = CheckMoudle.Instance.CheckNetworkState();
            scheduleData = GetRecordingSchedule(CurrentEPG);

            if (scheduleData == null || isonline == false)
            {
                return;
            }
            ScheduleCommon.RaisePriority(scheduleData);
        }

        private void MySearchDetailInfoCommandExecuted()
        {
            EPGSearchItem selectedMySearch = _homePlugin.MySearchPart.RightFocus;
            if (selectedMySearch != null)
            {
                CurrentBroadcastingType = selectedMySearch.EpgItem.BroadcastingType;
                CurrentEPG = selectedMySearch.EpgItem;

                // A My Search result can also be in the attention EPG list. The scan over
                // ResultCollection matches service id, event id, start date and broadcasting type,
                // and a match opens the detail with the attention flag. For example, a result that
                // is also in the attention list with the same service, event and start opens with
                // IsNetEPG set.
                bool isPopEPG = false;
                foreach (NetEPGItem netEPGItem in _homeModel.ResultCollection)
                {
                    if (netEPGItem != null &&
                        CurrentEPG != null &&
                        netEPGItem.Item.ServiceId == CurrentEPG.ServiceId &&
                        netEPGItem.Item.EventId == CurrentEPG.EventId &&
                        netEPGItem.Item.StartDate == CurrentEPG.StartDate &&
                        netEPGItem.Item.BroadcastingType == CurrentEPG.BroadcastingType)
                    {
                        isPopEPG = true;
                        break;
                    }
                }
                GetDetailInfo(CurrentEPG, CurrentBroadcastingType, isPopEPG);
            }

            MySearchDetailInfoCommand.RaiseCanExecuteChanged();
        }

        private bool MySearchDetailInfoCanExecuted()
        {
            return CanExecCommon.CanExecuteProgramInfo(getMysearchRightFocusEpgItem());
        }
        #endregion

        #region CurrentEPGCommand
        private void CurrentEPGPlayCommandExecuted()
        {
            // Playing from the current EPG uses the focused channel itself, so no programme lookup
            // is needed.
            HomeCurrentEPG currentEPG = _homePlugin.CurrentEPGPart.RightFocus;
            if (currentEPG != null)
            {
                CurrentPlayProgram(currentEPG.ChannelItem);
            }
            CurrentEPGPlayCommand.RaiseCanExecuteChanged();
        }

        private bool CurrentEPGPlayCanExecuted()
        {
            return CanExecCommon.CanExecutePlayChannel(getCurrentEpgRightFocusChannelItem());
        }

        private void CurrentEPGReservedCommandExecuted()
        {
            HomeCurrentEPG currentEPG = _homePlugin.CurrentEPGPart.RightFocus;
            if (currentEPG != null)
            {
                // The type comes from the channel, while CurrentEPG comes from the programme on
                // that channel.
                CurrentBroadcastingType = currentEPG.ChannelItem.broadcastingType;
                CurrentEPG = currentEPG.EPGItem;
                OrderProgram();
            }
            CurrentEPGReserveCommand.RaiseCanExecuteChanged();
        }

        private bool CurrentEPGReserveCanExecuted()
        {
            return CanExecCommon.CanExecuteCreateOrModifySchedule(getCurrentEpgRightFocusEpgItem());
        }

        private void CurrentEPGReserveDelCommandExecuted()
        {
            CurrentEPGCommandDelExecuted();

            CurrentEPGReserveDelCommand.RaiseCanExecuteChanged();
        }

        private void CurrentEPGStopRecordingCommandExecuted()
        {
            // Delete Recording
            CurrentEPGCommandDelExecuted(false);

            CurrentEPGStopRecordingCommand.RaiseCanExecuteChanged();
        }

        private void CurrentEPGCommandDelExecuted(bool isShowDialog = true)
        {
            // The delete path takes the type from the programme instead of the channel, and needs
            // both RightFocus and its EPGItem to be set.
            CurrentBroadcastingType = _homePlugin.CurrentEPGPart.RightFocus.EPGItem.BroadcastingType;
            CurrentEPG = _homePlugin.CurrentEPGPart.RightFocus.EPGItem;

            RecordingSchedule scheduleData = null;

            // 選局中のEPGアイテム
            scheduleData = GetRecordingSchedule(CurrentEPG);

            if (isShowDialog)
            {
                DeleteOrderProgram(scheduleData);
            }
            else
            {
                DeleteRecordingScheduleByDetail(scheduleData);
            }
        }

        private bool CurrentEPGReserveDelCanExecuted()
        {
            return CanExecCommon.CanExecuteDeleteSchedule(getCurrentEpgRightFocusEpgItem());
        }

        private void CurrentEPGDetailInfoCommandExecuted()
        {
            HomeCurrentEPG currentEPG = _homePlugin.CurrentEPGPart.RightFocus;
            if (currentEPG != null)
            {
                CurrentBroadcastingType = currentEPG.ChannelItem.broadcastingType;
                CurrentEPG = currentEPG.EPGItem;

                // The same attention list scan as the My Search detail command, so a programme on
                // the current channel that is also in the attention list opens with the attention
                // flag.
                bool isPopEPG = false;
                foreach (NetEPGItem netEPGItem in _homeModel.ResultCollection)
                {
                    if (netEPGItem != null &&
                        CurrentEPG != null &&
                        netEPGItem.Item.ServiceId == CurrentEPG.ServiceId &&
                        netEPGItem.Item.EventId == CurrentEPG.EventId &&
                        netEPGItem.Item.StartDate == CurrentEPG.StartDate &&
                        netEPGItem.Item.BroadcastingType == CurrentEPG.BroadcastingType)
                    {
                        isPopEPG = true;
                        break;
                    }
                }
                GetDetailInfo(CurrentEPG, CurrentBroadcastingType, isPopEPG);
            }

            CurrentEPGDetailInfoCommand.RaiseCanExecuteChanged();
        }

        private bool CurrentEPGDetailInfoCanExecuted()
        {
            return CanExecCommon.CanExecuteProgramInfo(getCurrentEpgRightFocusEpgItem());
        }
        #endregion
        #endregion

        /// <summary>
        /// プラグイン名を返す
        /// </summary>
        /// <returns></returns>
        public string GetPluginName()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// IDを返すメソッド
        /// </summary>
        /// <returns></returns>
        public PLUGINID GetPluginID()
        {
            // The fixed id the plugin manager uses for this plugin; the ActivePluginID checks in
            // this class compare against the same value.
            return PLUGINID.OBRINIX_PLUGIN_HOME;
        }

        /// <summary>
        /// プラグイン間メッセージ送信メソッド
        /// </summary>
        /// <param name="inVar"></param>
        /// <param name="outVar"></param>
        /// <param name="eventId"></param>
        /// <returns></returns>
        public VNTERRORCODE SendMessage(object[] inVar, out object[] outVar, EVENTID eventId)
        {
            // This first log call goes through Log, which creates _log; ExecutedShortcutkeys,
            // further down, uses _log directly.
            Log.Info(string.Format("<SpecialPluginViewMode.cs> [SendMessage] EVENTID=[{0}] start", eventId), this);
            
            // No event puts anything in outVar, and every path ends with OBRINIX_NO_ERROR.
            outVar = null;

            switch (eventId)
            {
                // Playback finish and schedule creation fall through to the colour case, so they
                // only reload the genre colours and repaint the My Search and attention EPG parts.
                // The colour table is read before the parts repaint.
                case EVENTID.EVENTID_playbackfinished:
                case EVENTID.EVENTID_createrecordingschedule:
                // A genre colour or an area's colours changed in the settings.
                case EVENTID.CLASSIFICATION_COLOR_CHANGE:
                    GetClassificationColor();
                    _homePlugin.MySearchPart.ChangeClassificationColor();
                    _homePlugin.PopEPGPart.ChangeClassificationColor();
                    break;
                // MainWindow側で接続状態に変更があった
                case EVENTID.EVENTID_connectstatechanged:      
                    // The area info is fetched before InitPopEPG rebuilds the attention EPG list.
                    _homePlugin.PopEPGPart.GetAreaInfo();
                    _homePlugin.PopEPGPart.InitPopEPG();
                    break;

                case EVENTID.EVENTID_epgDataUpdated:  //EPG更新
                    // When present, inVar[0] must be a bool, and true skips the My Search rerun.
                    // For example, { true } refreshes only the current EPG, while null or an empty
                    // array also reruns every search.
                    bool isNoSearch = false;
                    if (inVar != null && inVar.Length > 0)
                    {
                        isNoSearch = (bool)inVar[0];
                    }

                    if (!isNoSearch)
                    {
                        // Emptying the in-flight list first makes SendMySearch ask for every slot
                        // again, including slots whose earlier request is still open.
                        ClearMySearchData();
                        SendMySearch();
                    }
                    // With no type list, GetCurrentEPG uses every enabled type, and it fetches
                    // only while Home is active; otherwise the types wait in the pending list.
                    GetCurrentEPG(eventId);
                    break;

                case EVENTID.EVENTID_seachconditionchanged:  // search条件改编
                    // The part reloads its search conditions first, so SendMySearch sends the new
                    // ones.
                    _homePlugin.MySearchPart.AppChangeMySearch();
                    ClearMySearchData();
                    SendMySearch();
                    break;

                case EVENTID.EVENTID_typechanged:  // Color
                    // A type change and a language change both reload the attention EPG filter
                    // from the settings.
                    _homePlugin.PopEPGPart.GetSettingAppFilter();
                    break;

                case EVENTID.EVENTID_languagechanged: // Language
                    _homePlugin.PopEPGPart.GetSettingAppFilter();
                    break;

                case EVENTID.EVENTID_epgModeChanged: // チャンネル切り替え
                    // Fetches the current EPG again for every enabled type, whichever plugin is
                    // active.
                    ChangeChannelListByAppSetting();
                    break;

                case EVENTID.EVENTID_recordfilechanged: //　デフォルト録画先変更
                    // RefreshUnPlayedVideo indexes inVar[0] without a length check, so the sender
                    // must supply at least one element.
                    RefreshUnPlayedVideo(inVar);
                    break;

                case EVENTID.EVENTID_appCurrentEPGChanged: // 選局予定
                    // inVar[0] must be a List<BroadcastingType>, because the cast throws for any
                    // other type. Without an element nothing is refreshed.
                    if (inVar != null && 0 < inVar.Length)
                    {
                        List<BroadcastingType> bctTbl = (List<BroadcastingType>)inVar[0];
                        // The listed types, merged with any pending ones, are fetched only while
                        // Home is active. The attention EPG update that follows is deferred in the
                        // same way.
                        GetCurrentEPG(eventId, bctTbl);
                        UpdateAttationEPG(eventId);
                    }
                    break;

                case EVENTID.EVENTID_ShortcutkeyCancel:
                    if (inVar != null && inVar.Length > 0)
                    {
                        // The shortcut arrives as text such as "Shift+F10" or "Alt+Enter";
                        // ExecutedShortcutkeys ignores any other string.
                        ExecutedShortcutkeys(inVar[0].ToString());
                    }
                    break;

                case EVENTID.EVENTID_playtv:
                    // Starting TV playback is one of the two points where queued current-EPG types
                    // and a deferred attention EPG update are retried.
                    GetCurrentEPG(eventId);
                    UpdateAttationEPG(eventId);
                    break;

                // key-AppSetting(MySearch)
                case EVENTID.EVENTID_appSetMySearchSortChanged:
                    // mysearch SortMode change
                    ChangeMySearchSortByAppSetting();
                    break;

                // key-AppSetting(AttationEPG)
                case EVENTID.EVENTID_appPopEPGSortChanged:
                    // PopEPG SortMode change
                    ChangePopSortByAppSetting();
                    break;

                // MainWindow 透明度変更
                case EVENTID.EVENTID_appOpacityChanged:
                    object enumValue = null;
                    // The setting must be an AppOpacityValue. If it is missing or of another type,
                    // the as-cast gives null and reading OpacityValue throws.
                    AppSettingMgr.GetInstance().GetSettingValue(SettingPropertyKey.OPACITYVALUE, out enumValue);
                    AppOpacityValue appOpacityValue = enumValue as AppOpacityValue;
                    double changeOpacity = appOpacityValue.OpacityValue;
                    // The same opacity goes to all three parts and to the shared genre colour
                    // table, so the colour marks fade together with the panels.
                    _homePlugin.MySearchPart.MySearchOpacity = changeOpacity;
                    _homePlugin.PopEPGPart.PopOpacity = changeOpacity;
                    _homePlugin.CurrentEPGPart.CurrentEPGOpacity = changeOpacity;   // when homeThumbnail
                    ChangeClassificationColorForSearch(changeOpacity);
                    break;

                case EVENTID.EVENTID_appDefaultRecordFileChanged:
                    // A new default recording destination fetches the current EPG again for every
                    // enabled type, but only while Home is active.
                    GetCurrentEPG(eventId);
                    break;

                case EVENTID.EVENTID_recordingScheduleChanged:
                case EVENTID.EVENTID_mySearchListChanged:
                case EVENTID.EVENTID_refreshMySearch:
                    // Any schedule or My Search list change reruns every search from scratch. Each
                    // completion then recomputes that slot's scheduled and recording badges.
                    ClearMySearchData();
                    SendMySearch();
                    break;

                case EVENTID.EVENTID_homeScheduleListUpdated:
                    // inVar[0] is read with no checks on inVar. UpdateHomeScheduleList treats null
                    // or a wrong payload type as an empty list.
                    UpdateHomeScheduleList(inVar[0]);
                    break;

                case EVENTID.EVENTID_showMainDeviceWarning:
                    MessageDialog warningDlg = new MessageDialog();
                    // The warning names the main device; without a main device no dialog is shown.
                    DeviceService mainDevice = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.MainDevice;
                    if (mainDevice != null)
                    {
                        string warningMessage = string.Format(GetString.GetResourceFromResourceDictionary("W_M_TV_996") as string, mainDevice.Properties.Name);
                        // The dialog is owned by the application's first window and is modal, so
                        // this call blocks until the dialog closes.
                        warningDlg.Owner = Application.Current.Windows[0];
                        warningDlg.ObrinixMessageDialog(warningMessage, DialogType.WARNING, IconType.Sorry);
                        warningDlg.ShowDialog();
                    }
                    break;

                case EVENTID.EVENTID_getMySearchDictionary:
                    GetMySearchDictionary();
                    break;

                default:
                    break;
            }

            return VNTERRORCODE.OBRINIX_NO_ERROR;
        }

        /// <summary>
        /// SpecialPluginのUIクラスを返す
        /// </summary>
        /// <returns></returns>
        public UserControl ShowPluginUI()
        {
            // A new view and model are created on each call. All other handlers assume both exist.
            _homePlugin = new HomePluginView(Telemetry);
            _homeModel = new HomePluginModel();

            // The genre colours are loaded before binding, so items coloured during setup find the
            // table already filled.
            GetClassificationColor();
            // The handlers must be attached before the attention EPG request below, otherwise its
            // GetPopEPGListComplated event would be raised with no handler.
            SetDataBindingAndEvents();
            SetMainDeviceChangedEvent();

            // Asks for the attention EPG list; the result comes back through
            // GetPopEPGListComplated into GetPOPEPGList.
            _homeModel.GetPopEPGListPX();

            return _homePlugin;
        }

        /// <summary>
        /// プラグインのUIを隠す
        /// </summary>
        /// <returns></returns>
        public VNTERRORCODE HidePluginUI()
        {
            return VNTERRORCODE.OBRINIX_NO_ERROR;
        }

        /// <summary>
        /// プラグイン管理クラスのインスタンスをセット
        /// </summary>
        /// <param name="pluginMgr"></param>
        /// <returns></returns>
        public VNTERRORCODE SetUIPluginMgr(IUIPluginMgr pluginMgr)
        {
            // Must be set before any message is handled. Most handlers use the manager without a
            // null check; GetCurrentEPGData is the one that checks.
            _uiPluginMgr = pluginMgr;
            return VNTERRORCODE.OBRINIX_NO_ERROR;
        }

        /// <summary>
        /// コマンド駆動イベントメソッド
        /// </summary>
        /// <param name="inVar"></param>
        /// <param name="eventId"></param>
        /// <returns></returns>
        public VNTERRORCODE SetCommandFromMgr(object[] inVar, EVENTID eventId)
        {
            switch (eventId)
            {
                case EVENTID.EVENTID_switchplugin: // 切換プラグイン
                    // Switching to Home refreshes the device list, then retries the current-EPG
                    // types and the attention EPG update that were deferred while another plugin
                    // was active.
                    _homeModel.GetHomeDeviceListDate(null, HomePluginModel.HomeDeviceListUpdateType.PLUGIN_SWITCH);
                    GetCurrentEPG(eventId);
                    UpdateAttationEPG(eventId);
                    break;

                default:
                    break;
            }

            return VNTERRORCODE.OBRINIX_NO_ERROR;
        }

        /// <summary>
        /// プラグインデータ更新メソッド
        /// </summary>
        /// <param name="enRefreshType"></param>
        /// <returns></returns>
        public VNTERRORCODE RefreshData(UPDATESERVICE enRefreshType, object objVal = null)
        {
            using (var method = new MethodInOut("[HomePluginViewModel] RefreshData({0}, {1})", enRefreshType, objVal == null ? "null" : objVal.ToString()))
            {
                Log.Info(string.Format("<HomePluginViewModel.cs> [RefreshData] UPDATESERVICE=[{0}] start", enRefreshType), this);
                object[] inVar = new object[1];
                inVar[0] = objVal;

                // This local shadows the ds field. The field is written only through this.ds, and
                // only when the device is the main device.
                DeviceService ds = null;

                switch (enRefreshType)
                {
                    // No state changes here. ScheduleList is replaced only by
                    // UpdateHomeScheduleList, through EVENTID_homeScheduleListUpdated in
                    // SendMessage.
                    case UPDATESERVICE.RECORDINGSCHEDULESERVICE_UPDATE: //Schedule begin
                        Log.Info("<HomePluginViewModel.cs> [RefreshData] UPDATESERVICE.RECORDINGSCHEDULESERVICE_UPDATE begin", this);

                        Log.Info("<HomePluginViewModel.cs> [RefreshData] UPDATESERVICE.RECORDINGSCHEDULESERVICE_UPDATE end", this);
                        break;

                    case UPDATESERVICE.NORMAL_UPDATE:
                    case UPDATESERVICE.MAIN_DEVICE_CHANGED:
                        Log.Info("<HomePluginViewModel.cs> [RefreshData] UPDATESERVICE.NORMAL_UPDATE begin", this);
                        ds = objVal as DeviceService;
                        // Only the main device updates the panels: its online state, the device
                        // each part queries, the area info and the current EPG. Any other device
                        // only updates its entry in the device list further down.
                        if (ds != null && ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.IsMainDeviceService(ds))
                        {
                            this.ds = ds;

                            // IsOnline is set through the property so that an open detail dialog
                            // gets the value too, and each part then receives the same value.
                            this.IsOnline = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.IsConnected(this.ds);
                            _homePlugin.PopEPGPart.IsOnLine = this.IsOnline;
                            _homePlugin.MySearchPart.IsOnLine = this.IsOnline;
                            _homePlugin.UnPlayedVideoPart.IsOnLine = this.IsOnline;

                            _homeModel.MainDevice = this.ds;

                            _homePlugin.PopEPGPart.MainDevice = this.ds;
                            _homePlugin.MySearchPart.MainDevice = this.ds;
                            _homePlugin.CurrentEPGPart.MainDevice = this.ds;

                            _homePlugin.PopEPGPart.GetAreaInfo();

                            // default(EVENTID) fetches every enabled broadcasting type without
                            // checking which plugin is active.
                            GetCurrentEPG(default(EVENTID));
                        }

                        // Runs for every device, and also with null when objVal is not a
                        // DeviceService. A normal update maps to NORMAL_UPDATE; a main device
                        // change maps to SHOWPLUGIN.
                        _homeModel.GetHomeDeviceListDate(ds, enRefreshType == UPDATESERVICE.NORMAL_UPDATE ? HomePluginModel.HomeDeviceListUpdateType.NORMAL_UPDATE : HomePluginModel.HomeDeviceListUpdateType.SHOWPLUGIN);

                        Log.Info("<HomePluginViewModel.cs> [RefreshData] UPDATESERVICE.NORMAL_UPDATE end", this);
                        break;

                    case UPDATESERVICE.HOMEDEVICEOFFLINE_UPDATE:
                        ds = objVal as DeviceService;
                        // For the main device, going offline or online only sets the flags and
                        // raises CanExecute again for all commands. The device list entry is
                        // updated whichever device it is.
                        if (ds != null && ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.IsMainDeviceService(ds))
                        {
                            this.ds = ds;
                            _homePlugin.PopEPGPart.IsOnLine = false;
                            _homePlugin.MySearchPart.IsOnLine = false;
                            _homePlugin.UnPlayedVideoPart.IsOnLine = false;
                            this.IsOnline = false;
                            CanExecuteChanged();
                        }

                        _homeModel.ChangeHomeDeviceOnLineStatus(ds, false);
                        break;

                    case UPDATESERVICE.HOMEDEVICEONLINE_UPDATE:
                        ds = objVal as DeviceService;
                        if (ds != null && ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.IsMainDeviceService(ds))
                        {
                            this.ds = ds;
                            _homePlugin.PopEPGPart.IsOnLine = true;
                            _homePlugin.MySearchPart.IsOnLine = true;
                            _homePlugin.UnPlayedVideoPart.IsOnLine = true;
                            this.IsOnline = true;
                            CanExecuteChanged();
                        }

                        _homeModel.ChangeHomeDeviceOnLineStatus(ds, true);
                        break;

                    case UPDATESERVICE.HOMEDEVICELIST_UPDATE:
                        // A new device and a change in external HDD status both just refresh the
                        // device list, each with its own update type.
                        _homeModel.GetHomeDeviceListDate(objVal as DeviceService, HomePluginModel.HomeDeviceListUpdateType.NEWDEVICE_UPDATE);
                        break;

                    case UPDATESERVICE.EXTERNALHDDSTATUE_UPDATE:
                        _homeModel.GetHomeDeviceListDate(objVal as DeviceService, HomePluginModel.HomeDeviceListUpdateType.EXTERNALHDDSTATUS_CHANGED);
                        break;

                    default:
                        break;
                }

                Log.Info("<HomePluginViewModel.cs> [RefreshData] end", this);

                method.Result();
                return VNTERRORCODE.OBRINIX_NO_ERROR;
            }
        }

        /// <summary>
        /// 局所数据刷新方法
        /// </summary>
        /// <param name="device">device.</param>
        /// <returns></returns>
        public VNTERRORCODE RefreshChannelLogo(DeviceService device)
        {
            Log.Info("<HomePluginViewModel.cs> [RefreshChannelLogo] start", this);

            // Logos are reloaded for every channel (null argument), whichever device was passed.
            _homePlugin.CurrentEPGPart.LoadChannelLogo(null);

            Log.Info("<HomePluginViewModel.cs> [RefreshChannelLogo] end", this);

            return VNTERRORCODE.OBRINIX_NO_ERROR;
        }

        /// <summary>
        /// データリスト取得メソッド
        /// </summary>
        /// <param name="enDataType"></param>
        /// <param name="dataList"></param>
        /// <returns></returns>
        public VNTERRORCODE GetDataList(PLUGINID enDataType, out object dataList)
        {
            dataList = null;
            return VNTERRORCODE.OBRINIX_NO_ERROR;
        }

        #region Method

        private void SetMainDeviceChangedEvent()
        {
            Log.Info("<HomePluginViewModel.cs> [SetMainDeviceChangedEvent] start", this);

            // Only the concrete DeviceManager exposes MainDeviceChangedEvent. With another
            // implementation no handler is attached, and DeleteDevice later does nothing.
            this._dm =  ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager as DeviceManager;
            if (this._dm != null)
            {
                Log.Info(string.Format("<HomePluginViewModel.cs> [SetMainDeviceChangedEvent] MainDeviceId=[{0}]", _dm.MainDevice == null ? "null" : _dm.MainDevice.Properties.Id), this);
                // Each main device change is handled as RefreshData with MAIN_DEVICE_CHANGED, so
                // the panels move to the new main device and the device list refreshes with the
                // SHOWPLUGIN type.
                _dm.MainDeviceChangedEvent += (s, e) =>
                    {
                        Log.Info(string.Format("<HomePluginViewModel.cs> [SetMainDeviceChangedEvent] SetMainDeviceChangedEvent EventHandler MainDeviceId=[{0}]", e.Data == null ? "null" : e.Data.Properties.Id), this);
                        this.RefreshData(UPDATESERVICE.MAIN_DEVICE_CHANGED, e.Data);
                    };
            }
            Log.Info("<HomePluginViewModel.cs> [SetMainDeviceChangedEvent] end", this);
        }

        /// <summary>
        /// 増やす
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="selectionChanged"></param>
        private void GetHomeDeviceList(string deviceId, bool selectionChanged)
        {
            // The device part calls this with a device id. true means the user changed the
            // selection; false means an online status change.
            _homeModel.GetHomeDeviceListDate(
                ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.GetDeviceServiceFromAllDeviceByID(deviceId), 
                selectionChanged ? HomePluginModel.HomeDeviceListUpdateType.DEVICE_SELECTION_CHANGED : HomePluginModel.HomeDeviceListUpdateType.DEVICE_ONLINE_STATUS_CHANGED);
        }

        private void SwitchSchedulePlugin(string deviceId)
        {
            try
            {
                // Acts only while Home is the active plugin, so an alert clicked while another
                // plugin is shown does not switch views.
                if (_uiPluginMgr.ActivePluginID == PLUGINID.OBRINIX_PLUGIN_HOME)
                {
                    // The schedule plugin is told it is being switched to first. The host
                    // navigation event is raised afterwards, with a record-file filter that
                    // carries the device id.
                    _uiPluginMgr.SendMessageSync(PLUGINID.OBRINIX_PLUGIN_SCHEDULE, null, EVENTID.EVENTID_switchplugin, PLUGINID.OBRINIX_PLUGIN_DEFAULT);

                    if (NaviItemClickEvent != null)
                    {
                        FilterPropertyArgs eArgs = new FilterPropertyArgs()
                        {
                            enPropertyID = FILTERLISTID.FILTERLISTID_RECORDFILE_ID,
                            PropertyValue = deviceId
                        };
                        this.NaviItemClickEvent(PLUGINID.OBRINIX_PLUGIN_SCHEDULE, eArgs);
                    }
                }
            }
            catch (Exception e)
            {
                // A failure is only logged, and the click then has no visible effect.
                Log.Info(string.Format("<HomePluginViewModel.cs> [SwitchSchedulePlugin] Exception! {0}", e), this);
            }
        }

        private void SetHomeDeviceList()
        {
            // The device part gets the model's list first; the current EPG part then rebuilds from
            // that same list.
            _homePlugin.DeviceControPart.HomeDevice = _homeModel.HomeDeviceList;
            _homePlugin.DeviceControPart.SetHomeDeviceList(false);
            //処理を抜けて　SelectedHomeDeviceから DeviceIdで Idを伝えるため変更

            _homePlugin.CurrentEPGPart.SetHomeDeviceList();

            // TabIndexと FocusElementsListを更新しないとフォーカス移動に問題
            if (_homeModel.HomeDeviceList != null && _uiPluginMgr.ActivePluginID == PLUGINID.OBRINIX_PLUGIN_HOME)
            {
                _homePlugin.UpDateHomeTabFocusElementsList();
            }
        }

        private void SetDataBindingAndEvents()
        {
            // The view binds to this view model directly, which makes the commands above reachable
            // from its XAML.
            _homePlugin.DataContext = this;

            // popEPGコンテキストメニューDataContextをセット
            ContextMenu tmpPopEpgContextMenu = _homePlugin.PopEPGPart.FindResource("PopSystemMenu") as ContextMenu;
            // Context menus kept as resources sit outside the visual tree and do not inherit the
            // view's DataContext. Each one is therefore pointed at this object so its command
            // bindings resolve; a missing resource key is skipped.
            if (tmpPopEpgContextMenu != null)
            {
                tmpPopEpgContextMenu.DataContext = this;
            }

            // popEPGコンテキストメニューDataContextをセット
            ContextMenu tmpPopEpgContextMenuDel = _homePlugin.PopEPGPart.FindResource("PopSystemMenuDel") as ContextMenu;
            if (tmpPopEpgContextMenuDel != null)
            {
                tmpPopEpgContextMenuDel.DataContext = this;
            }

            ContextMenu tmpPopEpgContextMenuRecord = _homePlugin.PopEPGPart.FindResource("PopSystemMenuRecord") as ContextMenu;
            if (tmpPopEpgContextMenuRecord != null)
            {
                tmpPopEpgContextMenuRecord.DataContext = this;
            }

            ContextMenu tmpPopEpgContextMenuPlaying = _homePlugin.PopEPGPart.FindResource("PopSystemMenuPlaying") as ContextMenu;
            if (tmpPopEpgContextMenuPlaying != null)
            {
                tmpPopEpgContextMenuPlaying.DataContext = this;
            }

            // EditMySearchNameMenuDataContextをセット
            ContextMenu tmpMySearchEditContextMenu = _homePlugin.MySearchPart.FindResource("EditMySearchNameMenu") as ContextMenu;
            if (tmpMySearchEditContextMenu != null)
            {
                tmpMySearchEditContextMenu.DataContext = this;
            }

            // MySearchコンテキストメニューDataContextをセット
            ContextMenu tmpMySearchContextMenu = _homePlugin.MySearchPart.FindResource("MySearchSystemMenu") as ContextMenu;
            if (tmpMySearchContextMenu != null)
            {
                tmpMySearchContextMenu.DataContext = this;
            }


            ContextMenu tmpMySearchContextMenuDel = _homePlugin.MySearchPart.FindResource("MySearchSystemMenuDel") as ContextMenu;
            if (tmpMySearchContextMenuDel != null)
            {
                tmpMySearchContextMenuDel.DataContext = this;
            }

            ContextMenu tmpMySearchContextMenuRecord = _homePlugin.MySearchPart.FindResource("MySearchSystemMenuRecord") as ContextMenu;
            if (tmpMySearchContextMenuRecord != null)
            {
                tmpMySearchContextMenuRecord.DataContext = this;
            }

            ContextMenu tmpMySearchContextMenuPlaying = _homePlugin.MySearchPart.FindResource("MySearchSystemMenuPlaying") as ContextMenu;
            if (tmpMySearchContextMenuPlaying != null)
            {
                tmpMySearchContextMenuPlaying.DataContext = this;
            }

            // CSRVの場合、CurrentEPGHomeThumbnailのコンテキストメニューにDataContextをセット
            ContextMenu cm = this._homePlugin.CurrentEPGPart.FindResource("CurrentEPGSystemMenu") as ContextMenu;
            if (cm != null)
            {
                cm.DataContext = this;
            }

            ContextMenu cmDel = this._homePlugin.CurrentEPGPart.FindResource("CurrentEPGSystemMenuDel") as ContextMenu;
            if (cmDel != null)
            {
                cmDel.DataContext = this;
            }

            ContextMenu cmRecord = this._homePlugin.CurrentEPGPart.FindResource("CurrentEPGSystemMenuRecord") as ContextMenu;
            if (cmRecord != null)
            {
                cmRecord.DataContext = this;
            }
            #region Model event
            // Model completions: the keyword analysis fills the part chosen by _opflag, and the
            // current EPG completion repaints the current EPG panel.
            _homeModel.GetKeyWordComplated += SetKeyWord;
            _homeModel.GetCurrentEPGComplated += GetCurrentEPGComplated;
            #endregion

            // All three EPG parts share the keyword, guide, close and operation-flag handlers. A
            // keyword from any part therefore goes through the same analysis, and the reply goes
            // to the part _opflag names.
            _homePlugin.CurrentEPGPart.OnGetCurrentDetail += GetCurrentEPGData;
            _homePlugin.CurrentEPGPart.OnPlayProgram += CurrentEPGPlayProgram;
            _homePlugin.CurrentEPGPart.OnCurrentEPGInfo += GetCurrentEPGDetailInfo;
            _homePlugin.CurrentEPGPart.OnKeyWord += OnExploreKeyWord;
            _homePlugin.CurrentEPGPart.SendClosedMessage += SendClosedMessage;
            _homePlugin.CurrentEPGPart.SetOPFlag += SetOPFlag;
            _homePlugin.CurrentEPGPart.GetOPFlag += GetOPFlag;
            _homePlugin.CurrentEPGPart.OnGuide += OnGuidePlugin;
            // Each part's CanExecuteChanged event calls the method of the same name here, which
            // raises CanExecuteChanged on all seventeen menu commands.
            _homePlugin.CurrentEPGPart.CanExecuteChanged += CanExecuteChanged;

            _homePlugin.PopEPGPart.OnReserved += PopEPGReserved;
            _homePlugin.PopEPGPart.OnReservedDel += PopEPGReservedDel;
            _homePlugin.PopEPGPart.OnDetail += PopEPGDetail;
            _homePlugin.PopEPGPart.OnPlayProgram += PopPlayProgram;
            _homePlugin.PopEPGPart.OnKeyWord += OnExploreKeyWord;
            _homePlugin.PopEPGPart.OnGuide += OnGuidePlugin;
            _homePlugin.PopEPGPart.OnChangeCondition += PopChangeCondition;
            _homePlugin.PopEPGPart.SendClosedMessage += SendClosedMessage;
            _homePlugin.PopEPGPart.SetOPFlag += SetOPFlag;
            _homePlugin.PopEPGPart.ChangeGenerColor += SetClassificationColorForPop;
            _homePlugin.PopEPGPart.CanExecuteChanged += CanExecuteChanged;
            // The playing check is shared by the attention EPG and My Search parts. The attention
            // EPG part also takes its comparer from GetPopCompareMethod, so its own sorting
            // follows the setting.
            _homePlugin.PopEPGPart.IsPlayingPopEPGDelegate += IsPlayingEPGItem;
            _homePlugin.PopEPGPart.GetPopCompareMethodDelegate += GetPopCompareMethod;

            _homePlugin.MySearchPart.OnChangeCondition += MySearchChangeCondition;
            _homePlugin.MySearchPart.SetOPFlag += SetOPFlag;
            _homePlugin.MySearchPart.OnKeyWord += OnExploreKeyWord;
            _homePlugin.MySearchPart.OnGuide += OnGuidePlugin;
            _homePlugin.MySearchPart.OnDetail += MySearchEPGDetail;
            _homePlugin.MySearchPart.SendClosedMessage += SendClosedMessage;
            _homePlugin.MySearchPart.SendMySearchMessage += SendMySearch;
            _homePlugin.MySearchPart.OnReserved += MySearchEPGReserved;
            _homePlugin.MySearchPart.OnPlayProgram += MySearchPlayProgram;
            _homePlugin.MySearchPart.ChangeGenerColor += SetClassificationColorForSearch;
            _homePlugin.MySearchPart.CanExecuteChanged += CanExecuteChanged;
            _homePlugin.MySearchPart.SetEPGItemIsNew += SetEPGItemIsNew;
            _homePlugin.MySearchPart.IsPlayingMySearchDelegate += IsPlayingEPGItem;
            _homePlugin.MySearchPart.IsClearMySearchFlagDelegate += ClearEPGItemIsMySearchFlag;

            _homePlugin.UnPlayedVideoPart.OnPlay += OnVideoPlugin;

            _homePlugin.SearchControlPart.HomeSearchBoxClicked += OnHomeSearchBox;            

            // This completion handler must be in place before ShowPluginUI asks for the attention
            // EPG list.
            _homeModel.GetPopEPGListComplated += GetPOPEPGList;

            // The device list completion rebuilds both device views. The device part asks for
            // refreshes through GetHomeDeviceList, and its control raises the delete and
            // alert-click requests.
            _homeModel.GetHomeDeviceListComplated += SetHomeDeviceList;
            _homePlugin.DeviceControPart.DelegateForRefreshHomeDeviceList += GetHomeDeviceList;
            _homePlugin.DeviceControlPartControl.DeleteDevice += DeleteDevice;
            _homePlugin.DeviceControlPartControl.DelegateForAlertIconClick += SwitchSchedulePlugin;
        }

        private void UpdateHomeScheduleList(object ScheduleListObject)
        {
            // Only the recorders' schedules are kept: those the schedule plugin fetched from a
            // recorder and those it loaded from the stored copy. Any other payload type yields an
            // empty list, which clears every schedule badge.
            ObservableCollection<ObrinixRecordingSchedule> homeScheduleObserList = ScheduleListObject as ObservableCollection<ObrinixRecordingSchedule>;
            List<RecordingSchedule> homeScheduleList = new List<RecordingSchedule>();
            if (homeScheduleObserList != null)
            {
                foreach (var item in homeScheduleObserList)
                {
                    if (DataSource.FromDeviceDb == item.DataType || DataSource.FromDeviceDbByInteral == item.DataType)
                    {
                        homeScheduleList.Add(item.RecordingSchedule);
                    }
                }
            }
            // The list is replaced, not merged, and the three badge passes run at once on the new
            // list.
            _homeModel.ScheduleList = homeScheduleList;
            UpdateCurrentEPGSchedule();
            UpdateMySearchSchedule();
            UpdateNetEPGSchedule();
        }

        /// <summary>
        /// Opens classify guide from homeplugin.
        /// </summary>
        private void OnGuidePlugin(string keywords, BroadcastingType type)
        {
            Log.Info(string.Format("<HomePluginViewModel.cs> [OnGuidePlugin] keywords=[{0}] start", keywords), this);
            // inVar = { keywords, source plugin id } is the layout sent with the Guide plugin's
            // supplementary event; OnHomeSearchBox sends the same layout.
            object[] inVar = new object[2];
            inVar[0] = keywords;
            inVar[1] = PLUGINID.OBRINIX_PLUGIN_HOME;  //SourcePluginID
            _uiPluginMgr.SendMessageSync(PLUGINID.OBRINIX_PLUGIN_GUIDE, inVar, EVENTID.EVENTID_supplementary, PLUGINID.OBRINIX_PLUGIN_DEFAULT);
            // Use is reported twice: to ImprovementTools under the Word label, and as telemetry
            // with the keyword and broadcasting type.
            ImprovementTools.SubmitEventAsync(HomePhilateCommon.PhilateHome, HomePhilateCommon.PhilateClick, "Word");
            Telemetry.TrackEvent("HomeWord", TriggerType.Click, "Keyword", keywords, "BroadcastingType", type.ToString());
            Log.Info("<HomePluginViewModel.cs> [OnGuidePlugin] end", this);
        }

        /// <summary>
        /// 共有検索ボックスより検索要求ありました。
        /// </summary>
        /// <param name="keywords"></param>
        /// <param name="id"></param>
        private void OnHomeSearchBox(string keywords, PLUGINID id)
        {
            object[] inVar = null;
            // The target plugin decides the message. Guide gets the keyword with Home as source;
            // the local database and schedule plugins get only the keyword. Any other id sends
            // nothing.
            switch (id)
            {
                case PLUGINID.OBRINIX_PLUGIN_GUIDE:
                    inVar = new object[2];
                    inVar[0] = keywords;
                    inVar[1] = PLUGINID.OBRINIX_PLUGIN_HOME;  //SourcePluginID
                    _uiPluginMgr.SendMessageSync(PLUGINID.OBRINIX_PLUGIN_GUIDE, inVar, EVENTID.EVENTID_supplementary, PLUGINID.OBRINIX_PLUGIN_DEFAULT);
                    break;

                case PLUGINID.OBRINIX_PLUGIN_QUERYLOCALDATABASE:
                    inVar = new object[1];
                    inVar[0] = keywords;
                    _uiPluginMgr.SendMessageSync(PLUGINID.OBRINIX_PLUGIN_QUERYLOCALDATABASE, inVar, EVENTID.EVENTID_showklddedicatedpanel, PLUGINID.OBRINIX_PLUGIN_DEFAULT);
                    break;

                case PLUGINID.OBRINIX_PLUGIN_SCHEDULE:
                    inVar = new object[1];
                    inVar[0] = keywords;
                    _uiPluginMgr.SendMessageSync(PLUGINID.OBRINIX_PLUGIN_SCHEDULE, inVar, EVENTID.EVENTID_ShowScheduleSearchPanel, PLUGINID.OBRINIX_PLUGIN_DEFAULT);
                    break;

                default:
                    break;
            }
        }

        private void SendClosedMessage(Optype opflag)
        {
            // Each part reports its own type, and the other two parts get ReceiveClosedMessage.
            // For example, SearchEPG closes the attention and current EPG parts and leaves My
            // Search as it is.
            switch (opflag)
            {
                case Optype.CurrentEPG:
                    _homePlugin.MySearchPart.ReceiveClosedMessage();
                    _homePlugin.PopEPGPart.ReceiveClosedMessage();
                    break;

                case Optype.AttionEPG:
                    _homePlugin.MySearchPart.ReceiveClosedMessage();
                    _homePlugin.CurrentEPGPart.ReceiveClosedMessage();
                    break;

                case Optype.SearchEPG:
                    _homePlugin.PopEPGPart.ReceiveClosedMessage();
                    _homePlugin.CurrentEPGPart.ReceiveClosedMessage();
                    break;

                default:
                    break;
            }
        }

        private bool IsPlayingEPGItem(EPGItem FocusItem)
        {
            // Returns CanExecCommon's answer with the second argument set to true. The attention
            // EPG and My Search parts call it through their IsPlaying delegates.
            return CanExecCommon.CanExecutePlayChannel(FocusItem, true);
        }

        private void RefreshUnPlayedVideo(object[] inVar)
        {
            // Runs on the UI context at Background priority, because it replaces the list the view
            // binds to.
            TaskExtension.ExecuteOnUIContext(Task.Factory, () =>
                {
                    Log.Info(string.Format("<SpecialPluginViewMode.cs> [SendMessage] [UnPlayedVideoPart]"), this);

                    List<ObrinixRecord> unPlayedVideos = new List<ObrinixRecord>();
                    ObservableCollection<ObrinixRecord> obrinixRecord = inVar[0] as ObservableCollection<ObrinixRecord>;
                    if (obrinixRecord != null)
                    {
                        // The full collection is stored on the model even when no item qualifies
                        // as unplayed.
                        _homeModel.VideoList = obrinixRecord;

                        IComparer<ObrinixRecord> comp = new UnPlayDateComparer(null, ListSortDirection.Descending);

                        // Unplayed means either a V_RECORD item that was never played (playCount
                        // 0) or an item of any other type still flagged new (newFlag 1).
                        List<ObrinixRecord> list = obrinixRecord.FindMatchedAll(r =>
                            (r.DataType == DataSource.V_RECORD && r.Record.playCount == 0) ||
                            (r.DataType != DataSource.V_RECORD && r.Record.newFlag == 1));
                        if (null != list)
                        {
                            Log.Info(string.Format("unplayedVideos.Count={0}, obrinixRecord.Count={1}", list.Count, obrinixRecord.Count), this);
                            // Sorted by UnPlayDateComparer in descending order, after which at
                            // most 10 are taken. For example, 14 matches yield the first 10 after
                            // sorting.
                            list.Sort(comp);
                            for (int i = 0; i < list.Count && unPlayedVideos.Count < 10; i++)
                            {
                                unPlayedVideos.Add(list[i]);
                            }
                        }
                    }

                    
                    // An odd count gets one empty placeholder record so the count is even: 7 items
                    // become 8, while 10 stay 10 and 0 stays 0.
                    if (0 != unPlayedVideos.Count % 2)
                    {
                        ObrinixRecord record = new ObrinixRecord() { IsEmpty = true };
                        unPlayedVideos.Add(record);
                    }

                    Log.Info(string.Format("For HomeThumbnail <SpecialPluginViewMode.cs> [SendMessage] [UnPlayedVideoPart] UnPlayedVideo Count =[{0}]", unPlayedVideos.Count), this);

                    // The part gets a new list each time and then updates its text.
                    _homePlugin.UnPlayedVideoPart.RecordList = unPlayedVideos;
                    _homePlugin.UnPlayedVideoPart.SetUnPlayText();
                }, DispatcherPriority.Background);
        }

        private void OnVideoPlugin(ObrinixRecord record, BroadcastingType broadcastingType)
        {
            // A record that is not ready to play shows the wait dialog for its state, and nothing
            // is sent.
            ObrinixRecordState state = ObrinixRecord.CanPlay(false, record);
            if(state != ObrinixRecordState.CANPLAYCOMPLETE)
            {
                MessageDialogUtil.ProgramDataWaitDlgShow(state, record);
                return;
            }

            object[] inVar = new object[1];
            inVar[0] = record;

            object[] outVar = null;
            // The order matters. The local database plugin is told which record is current, then
            // the player gets the play request with Home as source, and last the same play event
            // is broadcast.
            _uiPluginMgr.SendMessageSync(PLUGINID.OBRINIX_PLUGIN_QUERYLOCALDATABASE, inVar, EVENTID.EVENTID_recordfilechanged, PLUGINID.OBRINIX_PLUGIN_DEFAULT);
            _uiPluginMgr.SendMessageSync(PLUGINID.OBRINIX_PLUGIN_VIDEPLAY, inVar, EVENTID.EVENTID_playvideo, PLUGINID.OBRINIX_PLUGIN_HOME);
            _uiPluginMgr.SendMassMessage(PLUGINID.OBRINIX_PLUGIN_VIDEPLAY, inVar, out outVar, EVENTID.EVENTID_playvideo);
        }

        /// <summary>
        /// Sets the popEPG data.
        /// </summary>
        private void GetPOPEPGList()
        {
            // The part receives the collection before the badge pass, so the flags set below land
            // on the objects it shows.
            _homePlugin.PopEPGPart.ResultCollection = _homeModel.ResultCollection;

            // 予約アイコン取得
            if (_homeModel.ResultCollection != null && _homeModel.ScheduleList != null)
            {
                int isScheduled;
                int isRecording;

                // For each item, any matching schedule sets the scheduled badge. A matching
                // schedule that is recording sets the recording badge, clears the scheduled one
                // and ends the scan. For example, two matches where the first is reserved and the
                // second recording end as IsScheduled 0 and IsRecording 1.
                foreach (NetEPGItem item in _homeModel.ResultCollection)
                {
                    isScheduled = 0;
                    isRecording = 0;

                    {
                        foreach (RecordingSchedule schedule in _homeModel.ScheduleList)
                        {
                            if (ScheduleCommon.IsScheduledEPGItem(item.Item, schedule))
                            {
                                isScheduled = 1;
                                if (schedule.recordingFlag == (int)RecordingFlag.RECORDING)
                                {
                                    isRecording = 1;
                                    isScheduled = 0;
                                    break; //BCAS対応で isScheduledの判定に RecordingStatusは不要
                                }
                            }
                            else
                            {
                                continue;
                            }
                        }
                    }

                    item.IsScheduled = isScheduled;
                    item.IsRecording = isRecording;
                }
            }

            // Badges are set before SetAttationEPG and the colouring, so the first paint already
            // shows them.
            _homePlugin.PopEPGPart.SetAttationEPG();

            _homePlugin.PopEPGPart.ChangeClassificationColor();
        }

        /// <summary>
        /// 注目EPG情報を更新する。
        /// </summary>
        private void UpdateNetEPGSchedule()
        {
            // 予約アイコン取得
            int isScheduled;
            int isRecording;

            // ResultCollection must not be null here, since every schedule list update calls this
            // method. The rule is the same as in GetPOPEPGList, with the recording test written as
            // recordingFlag == 1. When ScheduleList is null, every item is reset to 0 and 0.
            foreach (NetEPGItem netEPGItem in _homeModel.ResultCollection)
            {
                isScheduled = 0;
                isRecording = 0;
                {
                    if (_homeModel.ScheduleList != null)
                    {
                        foreach (RecordingSchedule scheduleData in _homeModel.ScheduleList)
                        {
                            if (ScheduleCommon.IsScheduledEPGItem(netEPGItem.Item, scheduleData))
                            {
                                isScheduled = 1;
                                if (1 == scheduleData.recordingFlag)
                                {
                                    isRecording = 1;
                                    isScheduled = 0;
                                    break; //BCAS対応で isScheduledの判定に RecordingStatusは不要
                                }
                            }
                        }
                    }
                }

                netEPGItem.IsScheduled = isScheduled;
                netEPGItem.IsRecording = isRecording;
            }
        }

        /// <summary>
        /// Reserves the pop EPG.
        /// </summary>
        private void PopEPGReserved(NetEPGItem popEPG, BroadcastingType broadcastingType)
        {
            // The type comes from the event argument, not from the item. Telemetry records PopEPG
            // as the source.
            CurrentBroadcastingType = broadcastingType;
            CurrentEPG = popEPG.Item;
            ImprovementTools.SubmitEventAsync(HomePhilateCommon.PhilateHome, HomePhilateCommon.PhilateClick, "Schedule");
            Telemetry.TrackEvent("HomeSchedule", TriggerType.Click, "From", "PopEPG", "BroadcastingType", broadcastingType.ToString());
            OrderProgram();
        }

        /// <summary>
        /// Reserve delete the pop EPG.
        /// </summary>
        private void PopEPGReservedDel(NetEPGItem popEPG, BroadcastingType broadcastingType)
        {
            CurrentBroadcastingType = broadcastingType;
            CurrentEPG = popEPG.Item;

            // Unlike the menu command, this event path always goes through DeleteOrderProgram,
            // with its online check and question.
            RecordingSchedule scheduleData = null;
            scheduleData = GetRecordingSchedule(CurrentEPG);
            DeleteOrderProgram(scheduleData);
        }

        /// <summary>
        /// Details the pop EPG.
        /// </summary>
        private void PopEPGDetail(NetEPGItem popEPG, BroadcastingType broadcastingType)
        {
            CurrentBroadcastingType = broadcastingType;
            CurrentEPG = popEPG.Item;
            ImprovementTools.SubmitEventAsync(HomePhilateCommon.PhilateHome, HomePhilateCommon.PhilateClick, "Detail");
            Telemetry.TrackEvent("HomeDetail", TriggerType.Click, "From", "PopEPG", "BroadcastingType", broadcastingType.ToString());
            // Passes true, so the dialog marks the programme as an attention EPG item.
            GetDetailInfo(popEPG.Item, broadcastingType, true);
        }

        /// <summary>
        /// change search condition for MySearch switch button.
        /// </summary>
        private void PopChangeCondition()
        {
            // Asks the settings plugin to switch the attention EPG index; the change itself
            // happens in the settings plugin.
            object[] inVar = new object[1];
            inVar[0] = AppSettingID.OBRINIX_SETTING_POPEPG_INDEX;

            object[] outVar = null;
            _uiPluginMgr.SendMassMessage(PLUGINID.OBRINIX_PLUGIN_SETTING, inVar, out outVar, EVENTID.EVENTID_appSettingChangeSwitchlLight);
        }

        /// <summary>
        /// Plays the pop EPG program.
        /// </summary>
        private void PopPlayProgram(NetEPGItem popEPG, BroadcastingType broadcastingType)
        {
            CurrentBroadcastingType = broadcastingType;
            CurrentEPG = popEPG.Item;
            ImprovementTools.SubmitEventAsync(HomePhilateCommon.PhilateHome, HomePhilateCommon.PhilateClick, "Turning2");
            Telemetry.TrackEvent("HomeTurning", TriggerType.Click, "From", "PopEPG", "BroadcastingType", broadcastingType.ToString());
            PlayProgram(CurrentEPG);
        }

        private IComparer<NetEPGItem> GetPopCompareMethod()
        {
            // Each comparer is built around an inner comparer that orders the ties. RecordingTime:
            // earliest start first, ties by higher score. Popularity: higher score first, ties by
            // channel. Broadcaster and ChannelNumber: channel, then start time. Name and Genre:
            // title or classification, then start time, then channel. Any other mode returns null.
            IComparer<NetEPGItem> comparer = null;
            ListSortDirection direction = ListSortDirection.Ascending;
            SortMode mode = this.GetAppPopEpgSortMode();
            switch (mode)
            {
                case SortMode.RecordingTime:
                    comparer = new NetEPGDateComparer(new NetEPGScoreComparer(null, ListSortDirection.Descending), ListSortDirection.Ascending);
                    break;

                case SortMode.Broadcaster:
                    comparer = new NetEPGChannelComparer(new NetEPGDateComparer(null, direction), direction);
                    break;

                case SortMode.Name:
                    comparer = new NetEPGTitleComparer(new NetEPGDateComparer(new NetEPGChannelComparer(null, direction), direction), direction);
                    break;

                case SortMode.Genre:
                    comparer = new NetEPGClassifyComparer(new NetEPGDateComparer(new NetEPGChannelComparer(null, direction), direction), direction);
                    break;

                case SortMode.Popularity:
                    comparer = new NetEPGScoreComparer(new NetEPGChannelComparer(null, ListSortDirection.Ascending), ListSortDirection.Descending);
                    break;

                case SortMode.ChannelNumber:
                    comparer = new NetEPGChannelComparer(new NetEPGDateComparer(null, ListSortDirection.Ascending), ListSortDirection.Ascending);
                    break;

                default:
                    break;
            }

            return comparer;
        }

        /// <summary>
        /// 注目EPGのソート方法を取得する。
        /// </summary>
        /// <returns></returns>
        public SortMode GetAppPopEpgSortMode()
        {
            AppPopEPGSortMode appPopEPGSortMode = new AppPopEPGSortMode();
            // Falls back to RecordingTime when the setting is missing or is not an
            // AppPopEPGSortMode.
            SortMode mode = SortMode.RecordingTime;
            object outVar = null;
            bool result = AppSettingMgr.GetInstance().GetSettingValue(SettingPropertyKey.PopEPGSortKey, out outVar);

            if (result)
            {
                appPopEPGSortMode = outVar as AppPopEPGSortMode;
                if (appPopEPGSortMode != null)
                {
                    mode = appPopEPGSortMode.SortMode;
                }
            }
            else
            {
                appPopEPGSortMode.SortMode = SortMode.RecordingTime;
            }

            return mode;
        }

        /// <summary>
        /// Change sorting method PopEPG.
        /// </summary>
        private void ChangePopSortByAppSetting()
        {
            // There is nothing to sort before the part has a filtered list.
            if (_homePlugin.PopEPGPart.FilterCollection == null)
            {
                return;
            }

            SortMode mode = this.GetAppPopEpgSortMode();
            // Sorts a copy and assigns it back as a new list, so the part's setter receives a new
            // reference instead of an in-place change.
            List<NetEPGItem> list = new List<NetEPGItem>(_homePlugin.PopEPGPart.FilterCollection);
            IComparer<NetEPGItem> comp = this.GetPopCompareMethod();
            list.Sort(comp);
            _homePlugin.PopEPGPart.FilterCollection = list;
        }

        private void ClearMySearchData()
        {
            // Used before a full My Search rerun, so no slot is skipped as already requested.
            this._currentGetMySearchList.Clear();
        }

        /// <summary>
        /// SearchEPG 新着解除
        /// </summary>
        /// <param name="searchId">searchId.</param>
        private void ClearEPGItemIsMySearchFlag(AppSetMySearchRecordEnum searchId)
        {
            // Sends the slot id to the Guide plugin through EVENTID_clearEpgIsMySearchFlag.
            object[] inVar = new object[1];
            inVar[0] = searchId;

            object[] outVar = null;
            _uiPluginMgr.SendMassMessage(PLUGINID.OBRINIX_PLUGIN_GUIDE, inVar, out outVar, EVENTID.EVENTID_clearEpgIsMySearchFlag);
        }

        private void GetMySearchDictionary()
        {
        }

        /// <summary>
        /// Send my search message.
        /// </summary>
        private void SendMySearch(HomeSingleMySearch singleMySearch = null)
        {
            // リビルド時に、サムネスクロールを初期表示、首項目の選択（選択解除）に戻す
            if (null == singleMySearch)
            {
                // Full refresh. Each slot that has a condition and no open request is marked as
                // requested before its request goes out, so a repeated call during that time skips
                // the slot.
                if (null != _homePlugin.MySearchPart.HomeMySearch)
                {
                    foreach (HomeSingleMySearch homemysearch in _homePlugin.MySearchPart.HomeMySearch)
                    {
                        if (null != homemysearch && null != homemysearch.SearchCondition && !_currentGetMySearchList.Contains(homemysearch.MySearchNameEnum))
                        {
                            _currentGetMySearchList.Add(homemysearch.MySearchNameEnum);
                            SendMySearchMessagePX(homemysearch);
                        }
                    }
                }
            }
            else
            {
                // Single slot: sent only when it has a condition and no open request. A slot whose
                // condition was cleared gets an empty result and a count of "0", and leaves the
                // in-flight list so a later condition can be sent.
                if (null != singleMySearch.SearchCondition && !_currentGetMySearchList.Contains(singleMySearch.MySearchNameEnum))
                {
                    _currentGetMySearchList.Add(singleMySearch.MySearchNameEnum);
                    SendMySearchMessagePX(singleMySearch);
                }
                else if (null == singleMySearch.SearchCondition)
                {
                    // 未入力マイ検索があった場合の扱いと等しくする.
                    singleMySearch.MySearchResult = new ObservableCollection<EPGSearchItem>();
                    singleMySearch.IsSelectedCount = "0";
                    if(_currentGetMySearchList.Contains(singleMySearch.MySearchNameEnum))
                    {
                        _currentGetMySearchList.Remove(singleMySearch.MySearchNameEnum);
                    }
                }
            }
        }

        private void SendMySearchMessagePX(HomeSingleMySearch singleMySearch = null)
        {
            // inVar = { slot, result callback, completion callback }. The Guide plugin calls
            // SendMySearchCallBackPX with the results, which are parked in
            // IncompleteMySearchResults, and then SendMySearchComplateCallBackPX, which merges
            // them into MySearchResult.
            object[] inVar = new object[3];
            inVar[0] = singleMySearch;
            inVar[1] = new Action<AsyncEventWithDataArgs<KeyValuePair<AppSetMySearchRecordEnum, List<EPGSearchItem>>>>(this.SendMySearchCallBackPX);
            inVar[2] = new Action<AsyncEventWithDataArgs<AppSetMySearchRecordEnum>>(this.SendMySearchComplateCallBackPX);

            object[] outVar = null;
            _uiPluginMgr.SendMassMessage(PLUGINID.OBRINIX_PLUGIN_GUIDE, inVar, out outVar, EVENTID.EVENTID_SendMySearch);
        }
        private void SendMySearchComplateCallBackPX(AsyncEventWithDataArgs<AppSetMySearchRecordEnum> mySearchEnum)
        {
            Log.Info(string.Format("[HomePluginViewModel] <SendMySearchCallBackPX> [{0}] start", null == mySearchEnum ? null : (object)mySearchEnum.Data), this);
            // A null argument clears the whole in-flight list, so no slot stays blocked from later
            // requests.
            if (null == mySearchEnum)
            {
                Log.Info("[HomePluginViewModel] <SendMySearchCallBackPX> mySearchResult=null >>EXIT<<", this);
                _currentGetMySearchList.Clear();
                return;
            }

            // The slot is found by its enum. When no slot matches, nothing changes and its entry
            // stays in the in-flight list.
            HomeSingleMySearch singleSearch = _homePlugin.MySearchPart.HomeMySearch.FindMatched(s => s.MySearchNameEnum == mySearchEnum.Data);
            if (singleSearch != null)
            {
                // Parked results exist only when SendMySearchCallBackPX received a list for this
                // slot. The branches below choose how to merge them.
                if (singleSearch.IncompleteMySearchResults != null)
                {
                    using (var method = new MethodInOut("[mysearch] CallbackPX() {0}, {1}, IsSelected={2}", mySearchEnum.Data, singleSearch.MySearchName, singleSearch.IsSelected))
                    {
                        try
                        {
                            // Route 1: nothing is shown yet, so the new results are shown sorted
                            // by DuringTime and then service id, and the parked list is dropped.
                            if (singleSearch.MySearchResult == null || singleSearch.MySearchResult.Count == 0)
                            {
                                method.Info("root 1 : MySearchResult is none.");
                                singleSearch.MySearchResult = new ObservableCollection<EPGSearchItem>(singleSearch.IncompleteMySearchResults.OrderBy(e => e.DuringTime).ThenBy(e => e.EpgItem.ServiceId));
                                singleSearch.IncompleteMySearchResults = null;
                            }
                            else if (singleSearch.IncompleteMySearchResults == null || singleSearch.IncompleteMySearchResults.Count == 0)
                            {
                                // Route 2: the search came back empty, so the shown list is
                                // cleared in place.
                                method.Info("root 2 : IncompleteMySearchResults is none.");
                                singleSearch.MySearchResult.Clear();
                                singleSearch.IncompleteMySearchResults = null;
                            }
                            else if (!singleSearch.IsSelected)
                            {
                                // Route 3: a tab that is not selected is replaced outright, but
                                // VerticalOffset is kept on the same programme. For example, with
                                // offset 4 on programme P, if P lands at index 2 in the new list
                                // the offset becomes 2; if P is gone it stays 0.
                                method.Info("root 3 : not selected tab.");
                                // マイ検索結果取得のタイミングで、
                                // 現在フォーカスがある項目をitemと退避させおき、
                                // その項目が見つかった場合に、VerticalOffsetを更新する.
                                EPGSearchItem offsetItem = null;
                                if (singleSearch.VerticalOffset < singleSearch.MySearchResult.Count)
                                {
                                    offsetItem = singleSearch.MySearchResult[singleSearch.VerticalOffset];
                                }

                                singleSearch.MySearchResult = new ObservableCollection<EPGSearchItem>(singleSearch.IncompleteMySearchResults.OrderBy(e => e.DuringTime).ThenBy(e => e.EpgItem.ServiceId));
                                singleSearch.IncompleteMySearchResults = null;
                                singleSearch.VerticalOffset = 0;

                                if (null != offsetItem)
                                {
                                    EPGSearchItem item = singleSearch.MySearchResult.FindMatched(d => equalsEPGSearchItem(d, offsetItem));
                                    if (null != item)
                                    {
                                        singleSearch.VerticalOffset = singleSearch.MySearchResult.IndexOf(item);
                                    }
                                }

                                method.Info("singleSearch.VerticalOffset={0}", singleSearch.VerticalOffset);
                            }
                            else
                            {
                                // Route 4: the visible tab is updated row by row instead of being
                                // replaced.
                                method.Info("root 4");
                                // シングルtab更新のタイミングは、
                                // 表示項目の一番上にoffsetがあると仮定して
                                // offsetの（DuringTimeとチャンネル番号とイベントIDとで絞り込みで取得できた）
                                // アイテムの数分offsetを移動させて、更新する。
                                try
                                {
                                    // offset is the index of the row to keep in view: the row
                                    // under the mouse while the list has focus, otherwise the
                                    // panel's VerticalOffset taken as an item index, and -1 when
                                    // neither is found.
                                    int offset = -1;
                                    method.Info("singleSearch.IncompleteMySearchResults.Count={0}", singleSearch.IncompleteMySearchResults.Count);
                                    if (this._homePlugin.MySearchPart.MySearch.IsFocused)
                                    {
                                        method.Info("root IsFocused");
                                        ListBoxItem li = this.findMouseOverListBoxItem(this._homePlugin.MySearchPart.MySearch);
                                        if (null != li)
                                        {
                                            method.Info("root MouseOver");
                                            offset = this._homePlugin.MySearchPart.MySearch.Items.IndexOf(li.Content);
                                            singleSearch.IncompleteMySearchResults.FirstOrDefault(d => equalsEPGSearchItem(d, singleSearch.MySearchResult[offset], false));
                                        }
                                    }

                                    // No hovered row, so the panel offset is used instead. An
                                    // exception, such as an offset past the end of the shown list,
                                    // is logged and leaves offset at the value already read.
                                    if (offset < 0)
                                    {
                                        try
                                        {
                                            offset = (int)this.mySearchPanel.VerticalOffset;
                                            singleSearch.IncompleteMySearchResults.FirstOrDefault(d => equalsEPGSearchItem(d, singleSearch.MySearchResult[offset], false));
                                        }
                                        catch (Exception ex)
                                        {
                                            method.Error(ex);
                                        }
                                    }

                                    // With no anchor row the list is simply replaced, as in route
                                    // 1.
                                    if (offset < 0)
                                    {
                                        method.Info("root offset < 0");
                                        singleSearch.MySearchResult = new ObservableCollection<EPGSearchItem>(singleSearch.IncompleteMySearchResults.OrderBy(e => e.DuringTime).ThenBy(e => e.EpgItem.ServiceId));
                                    }
                                    else
                                    {
                                        method.Info("root update. offset={0}", offset);
                                        // Old rows with no new counterpart (same event, service,
                                        // type and DuringTime) are collected for removal. New rows
                                        // with no old counterpart are added to a merged copy,
                                        // which is then sorted the same way as in the other
                                        // routes.
                                        List<EPGSearchItem> delItems = new List<EPGSearchItem>();

                                        foreach (EPGSearchItem oldItem in singleSearch.MySearchResult)
                                        {
                                            EPGSearchItem newItem = singleSearch.IncompleteMySearchResults.FirstOrDefault(d => this.equalsEPGSearchItem(oldItem, d, true));
                                            if (null == newItem)
                                            {
                                                delItems.Add(oldItem);
                                            }
                                        }

                                        List<EPGSearchItem> tmpItems = singleSearch.MySearchResult.ToList();
                                        foreach (EPGSearchItem newItem in singleSearch.IncompleteMySearchResults)
                                        {
                                            EPGSearchItem oldItem = singleSearch.MySearchResult.FirstOrDefault(d => this.equalsEPGSearchItem(d, newItem, true));
                                            if (null == oldItem)
                                            {
                                                tmpItems.Add(newItem);
                                            }

                                        }

                                        tmpItems = tmpItems.OrderBy(e => e.DuringTime).ThenBy(e => e.EpgItem.ServiceId).ToList();
                                        method.Info("tmpItems.Count={0}, delItems.Count={1}", tmpItems.Count, delItems.Count);

                                        // The sorted merge is compared with the shown list row by
                                        // row. A differing row is inserted at its position, and
                                        // each insert above the anchor moves the anchor down one
                                        // row and scrolls to it. Rows beyond the end are appended.
                                        for (int i = 0; i < tmpItems.Count; i++)
                                        {
                                            if (i < singleSearch.MySearchResult.Count)
                                            {
                                                if (!this.equalsEPGSearchItem(tmpItems[i], singleSearch.MySearchResult[i], true))
                                                {
                                                    singleSearch.MySearchResult.Insert(i, tmpItems[i]);
                                                    if (i < offset)
                                                    {
                                                        offset++;
                                                        this.mySearchPanel.ScrollOwner.ScrollToVerticalOffset(offset);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                singleSearch.MySearchResult.Add(tmpItems[i]);
                                            }
                                        }

                                        // Old rows are removed afterwards, and each removal above
                                        // the anchor moves it up one, never below 0. Example:
                                        // shown [A,B,C] with anchor 2 (C), new [A,X,C] with X
                                        // sorting between A and B. X is inserted at 1 (anchor 3),
                                        // B is removed at 2 (anchor 2), so C stays at the anchor.
                                        foreach (EPGSearchItem delItem in delItems)
                                        {
                                            int idx = singleSearch.MySearchResult.IndexOf(delItem);
                                            singleSearch.MySearchResult.RemoveAt(idx);
                                            if (idx < offset)
                                            {
                                                offset = (0 < offset) ? offset - 1 : 0;
                                                this.mySearchPanel.ScrollOwner.ScrollToVerticalOffset(offset);
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    method.Error(ex);
                                }
                                finally
                                {
                                    // Whatever happened above, the parked results are dropped and
                                    // the stored offset is read again from the panel.
                                    singleSearch.IncompleteMySearchResults = null;
                                    singleSearch.VerticalOffset = (int)this.mySearchPanel.VerticalOffset;
                                }
                            }

                            // Every route ends here: badges from the schedule list, genre colours,
                            // then the new-item count taken from the slot's flag bit.
                            UpdateEPGSearchItemSchedule(singleSearch.MySearchResult);

                            _homePlugin.MySearchPart.ChangeClassificationColor();

                            // The count is stored as text in IsSelectedCount.
                            int newCount = this.GetNewItemCount(singleSearch);
                            singleSearch.IsSelectedCount = newCount.ToString();
                        }
                        catch (Exception ex)
                        {
                            method.Error(ex);
                        }
                        finally
                        {
                            // The slot leaves the in-flight list even when the merge failed, so
                            // its next request is not blocked.
                            this._currentGetMySearchList.Remove(mySearchEnum.Data);
                        }

                        method.Result();
                    }
                }
                else
                {
                    // No parked results: the slot is shown empty with a count of "0" and released.
                    singleSearch.MySearchResult = new ObservableCollection<EPGSearchItem>();
                    singleSearch.IsSelectedCount = "0";
                    this._currentGetMySearchList.Remove(mySearchEnum.Data);
                }
            }

            Log.Info(string.Format("[HomePluginViewModel] <SendMySearchCallBackPX> [{0}] end", mySearchEnum.Data), this);
        }

        private bool equalsEPGSearchItem(EPGSearchItem a, EPGSearchItem b, bool checkDuringTime = false)
        {
            // Rows match on event id, service id and broadcasting type. With checkDuringTime,
            // DuringTime must also be equal, which the route 4 merge uses so the same programme
            // with a different DuringTime counts as a different row.
            return a.EpgItem.EventId == b.EpgItem.EventId 
                && a.EpgItem.ServiceId == b.EpgItem.ServiceId 
                && a.EpgItem.BroadcastingType == b.EpgItem.BroadcastingType
                && (!checkDuringTime || (a.DuringTime == b.DuringTime));
        }

        private VirtualizingStackPanel mySearchPanel
        {
            get
            {
                // Found as the first VirtualizingStackPanel under the My Search list and cached.
                // While the list has no such panel the result is null, and the search is repeated
                // on the next read.
                if (this._mySearchPanel == null)
                {
                    this._mySearchPanel = VisualTreeUtilities.FindVisualChild<VirtualizingStackPanel>(this._homePlugin.MySearchPart.MySearch);
                }

                return this._mySearchPanel;
            }
        }

        private ListBoxItem findMouseOverListBoxItem(DependencyObject obj)
        {
            // Depth-first search of the visual tree. A ListBoxItem is returned only if the mouse
            // is over it, and its children are not searched; other elements are searched
            // recursively. Returns null when no item is under the mouse.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child is ListBoxItem)
                {
                    if (((ListBoxItem)child).IsMouseOver)
                    {
                        return (ListBoxItem)child;
                    }
                }
                else
                {
                    child = findMouseOverListBoxItem(child);
                    if (null != child)
                    {
                        return (ListBoxItem)child;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the MySearch compare method: also for the orders the My Search settings sheet
        /// saves (date or name, each also reversed).
        /// </summary>
        /// <returns>The method of compare.</returns>
        private IComparer<EPGSearchItem> GetMySearchCompareMethod()
        {
            IComparer<EPGSearchItem> comparer = null;
            // Only the two Invert modes sort descending; every other mode sorts ascending. For
            // example, ByWordInvert gives title, then date, then channel, all descending.
            ListSortDirection direction = (SortMode.ByDateTimeInvert == _mySearchSortMode || SortMode.ByWordInvert == _mySearchSortMode) ? ListSortDirection.Descending : ListSortDirection.Ascending;

            // Date modes order by date, then channel. ChannelNumber orders by channel, then date.
            // Name modes order by title, date, channel, and Genre by classification, date,
            // channel. Other modes, such as Popularity, give null.
            switch (_mySearchSortMode)
            {
                case SortMode.RecordingTime:
                case SortMode.ByDateTime:
                case SortMode.ByDateTimeInvert:
                    comparer = new MySearchDateComparer(new MySearchChannelComparer(null, direction), direction);
                    break;

                case SortMode.ChannelNumber:
                    comparer = new MySearchChannelComparer(new MySearchDateComparer(null, direction), direction);
                    break;

                case SortMode.Name:
                case SortMode.ByWord:
                case SortMode.ByWordInvert:
                    comparer = new MySearchTitleComparer(new MySearchDateComparer(new MySearchChannelComparer(null, direction), direction), direction);
                    break;

                case SortMode.Genre:
                    comparer = new MySearchClassifyComparer(new MySearchDateComparer(new MySearchChannelComparer(null, direction), direction), direction);
                    break;

                default:
                    break;
            }

            return comparer;
        }

        /// <summary>
        /// Change sorting method for MySearch.
        /// </summary>
        private void ChangeMySearchSortByAppSetting()
        {
            // The mode is stored in the field before GetMySearchCompareMethod reads it.
            _mySearchSortMode = GetAppSortMode();
            IComparer<EPGSearchItem> comp = GetMySearchCompareMethod();

            foreach (HomeSingleMySearch item in _homePlugin.MySearchPart.HomeMySearch)
            {
                if (item.MySearchResult != null)
                {
                    // Each slot's result is sorted again in place through the collection
                    // extension; slots without results are skipped.
                    item.MySearchResult.Sort(comp, ListSortDirection.Descending);
                }
            }
        }

        private int GetNewItemCount(HomeSingleMySearch singleSearch)
        {
            int newCount = 0;
            // Each My Search slot owns one bit of IsNewFlag: Genre0 to Genre3 use 0x08, 0x04,
            // 0x02, 0x01, and Genre4 to Genre7 use 0x80, 0x40, 0x20, 0x10. For example, IsNewFlag
            // 0x28 counts as new for Genre0 and Genre6. Any other slot value counts nothing.
            foreach (EPGSearchItem searchItem in singleSearch.MySearchResult)
            {
                if (searchItem.EpgItem != null)
                {
                    bool isNew = false;
                    switch (singleSearch.MySearchNameEnum)
                    {
                        case AppSetMySearchRecordEnum.Genre0:
                            isNew = (searchItem.EpgItem.IsNewFlag & 0x08) == 0x08 ? true : false;
                            break;
                        case AppSetMySearchRecordEnum.Genre1:
                            isNew = (searchItem.EpgItem.IsNewFlag & 0x04) == 0x04 ? true : false;
                            break;
                        case AppSetMySearchRecordEnum.Genre2:
                            isNew = (searchItem.EpgItem.IsNewFlag & 0x02) == 0x02 ? true : false;
                            break;
                        case AppSetMySearchRecordEnum.Genre3:
                            isNew = (searchItem.EpgItem.IsNewFlag & 0x01) == 0x01 ? true : false;
                            break;
                        case AppSetMySearchRecordEnum.Genre4:
                            isNew = (searchItem.EpgItem.IsNewFlag & 0x80) == 0x80 ? true : false;
                            break;
                        case AppSetMySearchRecordEnum.Genre5:
                            isNew = (searchItem.EpgItem.IsNewFlag & 0x40) == 0x40 ? true : false;
                            break;
                        case AppSetMySearchRecordEnum.Genre6:
                            isNew = (searchItem.EpgItem.IsNewFlag & 0x20) == 0x20 ? true : false;
                            break;
                        case AppSetMySearchRecordEnum.Genre7:
                            isNew = (searchItem.EpgItem.IsNewFlag & 0x10) == 0x10 ? true : false;
                            break;
                        default:
                            break;
                    }
                    // IsNew is also written back to each item, so the marks the view shows agree
                    // with the count returned.
                    if (isNew)
                    {
                        searchItem.EpgItem.IsNew = true;
                        newCount += 1;
                    }
                    else
                    {
                        searchItem.EpgItem.IsNew = false;
                    }
                }
            }
            return newCount;
        }

        private void SendMySearchCallBackPX(AsyncEventWithDataArgs<KeyValuePair<AppSetMySearchRecordEnum, List<EPGSearchItem>>> mySearchResult)
        {
            // Null clears the whole in-flight list, just as the completion callback does.
            if (null == mySearchResult)
            {
                Log.Info("[HomePluginViewModel] <SendMySearchCallBackPX> mySearchResult=null >>EXIT<<", this);
                _currentGetMySearchList.Clear();
                return;
            }

            KeyValuePair<AppSetMySearchRecordEnum, List<EPGSearchItem>> tmpMySearchResult = mySearchResult.Data;

            // A null list shows the slot as empty with a count of "0" at once. The slot must
            // exist, because FindMatched's result is used without a check.
            if (null == tmpMySearchResult.Value)
            {
                if (null != _homePlugin.MySearchPart.HomeMySearch)
                {
                    HomeSingleMySearch singleSearch = _homePlugin.MySearchPart.HomeMySearch.FindMatched(e => e.MySearchNameEnum == mySearchResult.Data.Key);
                    singleSearch.MySearchResult = new ObservableCollection<EPGSearchItem>();
                    singleSearch.IsSelectedCount = "0";
                }
            }
            else
            {
                List<EPGSearchItem> tempMySearchResultList = mySearchResult.Data.Value;

                if (tempMySearchResultList != null)
                {
                    if (_homePlugin.MySearchPart.HomeMySearch != null)
                    {
                        // The results are only parked here. Nothing on screen changes until
                        // SendMySearchComplateCallBackPX merges them.
                        HomeSingleMySearch detail = _homePlugin.MySearchPart.HomeMySearch.FindMatched(singleSearch => singleSearch.MySearchNameEnum == mySearchResult.Data.Key);
                        if (detail != null)
                        {
                            Log.Info(string.Format("[HomePluginViewModel] <SendMySearchCallBackPX> MySearchName[{0}] count[{1}]", detail.MySearchName, tempMySearchResultList.Count), this);
                            // Term 検索時に取得したitemを退避
                            detail.IncompleteMySearchResults = null;
                            detail.IncompleteMySearchResults = tempMySearchResultList;
                        }
                        else
                        {
                            Log.Info("[HomePluginViewModel] <SendMySearchCallBackPX> MySearchName=null", this);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Update EPGSearchItem schedule.
        /// </summary>
        private void UpdateMySearchSchedule()
        {
            if (_homePlugin.MySearchPart.HomeMySearch != null)
            {
                foreach (HomeSingleMySearch thisMySearch in _homePlugin.MySearchPart.HomeMySearch)
                {
                    // Only selected slots with no open request get their badges now; the others
                    // get them when their next completion calls UpdateEPGSearchItemSchedule.
                    if (thisMySearch.IsSelected && !_currentGetMySearchList.Contains(thisMySearch.MySearchNameEnum))
                    {
                        UpdateEPGSearchItemSchedule(thisMySearch.MySearchResult);
                    }
                }
            }
        }

        /// <summary>
        /// 選局予定番組の予約アイコンを更新する。
        /// </summary>
        private void UpdateCurrentEPGSchedule()
        {
            if (_homeModel.HomeCurrentEPGDictionary != null)
            {
                // The time is read once, so every channel is checked against the same moment.
                DateTime now = DateTime.Now;

                List<RecordingSchedule> recoSc = null;
                List<RecordingSchedule> homeScheduleList = _homeModel.ScheduleList;
                if (homeScheduleList != null)
                {
                    // Only recording schedules matter here; this pass sets IsRecording and never a
                    // scheduled badge.
                    recoSc = homeScheduleList.FindMatchedAll(rs => rs.recordingFlag == (int)RecordingFlag.RECORDING);
                }

                foreach (KeyValuePair<BroadcastingType, List<HomeCurrentEPG>> item in _homeModel.HomeCurrentEPGDictionary)
                {
                    if (null != item.Value)
                    {
                        foreach (HomeCurrentEPG currentEPG in item.Value)
                        {
                            int isRecording = 0;

                            if (currentEPG.EPGItem != null)
                            {
                                if (null != recoSc && 0 < recoSc.Count)
                                {
                                    foreach (RecordingSchedule scheduleData in recoSc)
                                    {
                                        // Service and type must match. A schedule with an event id
                                        // above 0 must then also match the programme's event id.
                                        // One without is matched by time: the channel counts as
                                        // recording while now lies strictly between the start and
                                        // start plus duration seconds. For example, start 20:00
                                        // with duration 3600 covers 20:30 but not 21:00.
                                        if (currentEPG.EPGItem.ServiceId == scheduleData.serviceId
                                            && (int)currentEPG.EPGItem.BroadcastingType == scheduleData.broadcastingType)
                                        {
                                            if (0 < scheduleData.eventId)
                                            {
                                                if (currentEPG.EPGItem.EventId != scheduleData.eventId)
                                                {
                                                    continue;
                                                }

                                                isRecording = 1;
                                                break;
                                            }

                                            DateTime recordStartDate = OBRINIXTool.ConvertToDateTime(scheduleData.startDateTime);
                                            if (recordStartDate < now && now < recordStartDate + TimeSpan.FromSeconds(scheduleData.duration))
                                            {
                                                isRecording = 1;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                            // Every entry is written, so a channel that has stopped recording
                            // loses its badge.
                            currentEPG.IsRecording = isRecording;
                        }
                    }
                }
            }
        }

        private void UpdateEPGSearchItemSchedule(ObservableCollection<EPGSearchItem> mySearchResult)
        {
            if (mySearchResult != null && _homeModel.ScheduleList != null)
            {
                int isScheduled;
                int isRecording;
                foreach (EPGSearchItem searchitem in mySearchResult)
                {
                    isScheduled = 0;
                    isRecording = 0;
                    // For each result, the first schedule with the same event, service and type
                    // decides: recording sets IsRecording, anything else sets IsSchedule. Null
                    // items keep their old flags.
                    if (searchitem != null && searchitem.EpgItem != null)
                    {
                        foreach (RecordingSchedule scheduleData in _homeModel.ScheduleList)
                        {
                            if (searchitem.EpgItem.EventId == scheduleData.eventId
                                && searchitem.EpgItem.ServiceId == scheduleData.serviceId
                                && (int)searchitem.EpgItem.BroadcastingType == scheduleData.broadcastingType)
                            {
                                if (scheduleData.recordingFlag == (int)RecordingFlag.RECORDING)
                                {
                                    isRecording = 1;
                                    break; // BCAS対応で isScheduledの判定に RecordingStatusは不要                            
                                }
                                else
                                {
                                    isScheduled = 1;
                                    break;
                                }
                            }
                        }

                        searchitem.IsSchedule = isScheduled;
                        searchitem.IsRecording = isRecording;
                    }
                }
            }
        }

        /// <summary>
        /// チェック項目を切り替える。
        /// </summary>
        /// <param name="index">インデクス</param>
        private void MySearchChangeCondition(int index)
        {
            // inVar = { My Search index setting id, index } asks the settings plugin to switch the
            // My Search check for that index.
            object[] inVar = new object[2];

            inVar[0] = AppSettingID.OBRINIX_SETTING_MYSEARCH_INDEX;
            inVar[1] = index;

            object[] outVar = null;
            _uiPluginMgr.SendMassMessage(PLUGINID.OBRINIX_PLUGIN_SETTING, inVar, out outVar, EVENTID.EVENTID_appSettingChangeSwitchlLight);
        }

        /// <summary>
        /// MySearchDetail
        /// </summary>
        /// <param name="searchItem"></param>
        /// <param name="broadcastingType"></param>
        private void MySearchEPGDetail(EPGSearchItem searchItem, BroadcastingType broadcastingType)
        {
            CurrentBroadcastingType = broadcastingType;
            CurrentEPG = searchItem.EpgItem;
            ImprovementTools.SubmitEventAsync(HomePhilateCommon.PhilateHome, HomePhilateCommon.PhilateClick, "Detail");
            Telemetry.TrackEvent("HomeDetail", TriggerType.Click, "From", "MySearch", "BroadcastingType", broadcastingType.ToString());
            // Detail
            bool isPopEPG = false;
            // ResultCollection must not be null. A match sets the attention flag, as in the
            // command path.
            foreach (NetEPGItem netEPGItem in _homeModel.ResultCollection)
            {
                if (netEPGItem != null 
                    && netEPGItem.Item.ServiceId == CurrentEPG.ServiceId 
                    && netEPGItem.Item.EventId == CurrentEPG.EventId 
                    && netEPGItem.Item.StartDate == CurrentEPG.StartDate 
                    && netEPGItem.Item.BroadcastingType == CurrentEPG.BroadcastingType)
                {
                    isPopEPG = true;
                    break;
                }
            }
            GetDetailInfo(CurrentEPG, broadcastingType, isPopEPG);
        }

        private void MySearchEPGReserved(EPGSearchItem searchItem, BroadcastingType broadcastingType)
        {
            CurrentBroadcastingType = broadcastingType;
            CurrentEPG = searchItem.EpgItem;
            // Use is reported as Schedule from MySearch before the reservation flow opens.
            ImprovementTools.SubmitEventAsync(HomePhilateCommon.PhilateHome, HomePhilateCommon.PhilateClick, "Schedule");
            Telemetry.TrackEvent("HomeSchedule", TriggerType.Click, "From", "MySearch", "BroadcastingType", broadcastingType.ToString());
            // Schedule
            OrderProgram();
        }

        private void MySearchPlayProgram(EPGSearchItem searchItem, BroadcastingType broadcastingType)
        {
            CurrentBroadcastingType = broadcastingType;
            CurrentEPG = searchItem.EpgItem;
            ImprovementTools.SubmitEventAsync(HomePhilateCommon.PhilateHome, HomePhilateCommon.PhilateClick, "Turning2");
            Telemetry.TrackEvent("HomeTurning", TriggerType.Click, "From", "MySearch", "BroadcastingType", broadcastingType.ToString());
            // Play Turning
            PlayProgram(CurrentEPG);
        }


        private void SetEPGItemIsNew(EPGItem item)
        {
            // Hands the item to the Guide plugin through EVENTID_seteventisnew.
            object[] inVar = new object[1];
            inVar[0] = item;

            object[] outVar = null;
            _uiPluginMgr.SendMassMessage(PLUGINID.OBRINIX_PLUGIN_GUIDE, inVar, out outVar, EVENTID.EVENTID_seteventisnew);
        }

        /// <summary>
        /// Gets the sorting method from the mode of sort.
        /// </summary>
        /// <returns>The sort mode.</returns>
        private SortMode GetAppSortMode()
        {
            AppMySearchSortMode appMySearchSortMode = new AppMySearchSortMode();
            // Falls back to ChannelNumber when the setting is missing or is not an
            // AppMySearchSortMode; the attention EPG default is RecordingTime instead.
            SortMode mode = SortMode.ChannelNumber;

            object outVar = null;
            bool result = AppSettingMgr.GetInstance().GetSettingValue(SettingPropertyKey.MySearchSortKey, out outVar);

            if (result)
            {
                appMySearchSortMode = outVar as AppMySearchSortMode;
                if (null != appMySearchSortMode)
                {
                    mode = appMySearchSortMode.SortMode;
                }
            }
            else
            {
                appMySearchSortMode.SortMode = SortMode.ChannelNumber;
            }

            return mode;
        }

        /// <summary>
        /// Get currentEPG detail.
        /// </summary>
        /// <param name="currentEPG">currentEPG.</param>
        private void GetCurrentEPGDetailInfo(HomeCurrentEPG currentEPG)
        {
            // A channel with no programme data only writes a log line and opens nothing.
            if (null != currentEPG.EPGItem)
            {
                Log.Info("<HomePluginViewModel.cs> [GetCurrentEPGDetailInfo]  currentEPG.EPGItem != null", this);
                CurrentBroadcastingType = currentEPG.EPGItem.BroadcastingType;
                CurrentEPG = currentEPG.EPGItem;
                GetDetailInfo(currentEPG.EPGItem, CurrentBroadcastingType);
            }
            else
            {
                Log.Info("<HomePluginViewModel.cs> [GetCurrentEPGDetailInfo]  currentEPG.EPGItem == null", this);
            }
        }

        /// <summary>
        /// 番組詳細情報画面生成処理
        /// </summary>
        /// <param name="epgItem">epgItem.</param>
        /// <param name="broadcastingType">broadcastingType.</param>
        private void GetDetailInfo(EPGItem epgItem, BroadcastingType broadcastingType, bool isPopEPG = false)
        {
            // Nothing opens for a null item.
            if (null == epgItem)
            {
                return;
            }
            
            // chennel情報取得(チャンネル名取得)
            List<ChannelItem> channelTableList = new List<ChannelItem>();
            IDeviceManager deviceManager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            // The channel table for the given type supplies the channel name in the dialog; a type
            // missing from the table leaves the list empty.
            Dictionary<BroadcastingType, List<ChannelItem>> tmpchannelTableList = deviceManager.GetAllChannelItem(GuideChannelMode.AllService);

            if (null != tmpchannelTableList && tmpchannelTableList.ContainsKey(broadcastingType))
            {
                channelTableList = tmpchannelTableList[broadcastingType];
            }

            // epgItemの最新情報を取得するための条件.
            object[] inVar = new object[4];
            // inVar = { type, service id, event id, start date } identifies the programme to the
            // Guide plugin, which returns its latest copy in outVarArr[0]. If that slot holds
            // something other than an EPGItem, the as-cast gives null and no dialog opens. With no
            // reply, the item passed in is used.
            inVar[0] = epgItem.BroadcastingType;
            inVar[1] = (int)epgItem.ServiceId;
            inVar[2] = (int)epgItem.EventId;
            inVar[3] = epgItem.StartDate;

            // epgItemの最新情報を取得。
            object[] outVarArr = null;
            _uiPluginMgr.SendMassMessage(PLUGINID.OBRINIX_PLUGIN_GUIDE, inVar, out outVarArr, EVENTID.EVENTID_getepgitemfordetailinfo);
            if (null != outVarArr && outVarArr.Length > 0)
            {
                epgItem = outVarArr[0] as EPGItem;
            }

            // epgが取得できていればdialogを表示。
            if (null != epgItem)
            {
                // 予約情報をもとに録画状態等を表示する。
                Classification classification = Classification.GetInstance();
                // The schedule found here decides the scheduled state shown (0 without one, 1 with
                // one) and is the default target of the dialog's reserve and delete actions.
                RecordingSchedule targetschedule = ScheduleCommon.GetTargetSchedule(epgItem);

                // ScheduleDialogに状態表示をしてもらう...
                int isScheduled = (null == targetschedule) ? 0 : 1;

                // detailのdtoに格納
                DetailItem detailItem = new DetailItem();

                if (isPopEPG)
                {
                    detailItem.IsNetEPG = true;
                }

                // An IsMySearchFlag above 0 marks the programme as a My Search hit.
                detailItem.IsMySearch = epgItem.IsMySearchFlag > 0 ? true : false;

                DetailInfoUtil.GetDetailInfoItem(detailItem, epgItem, channelTableList, classification, targetschedule, isScheduled);
                // The dialog takes the current EPG panel's opacity.
                detailItem.OpacityValue = this._homePlugin.CurrentEPGPart.CurrentEPGOpacity;

                _obrinixDetailInformation = new ObrinixDetailInformation(
                        detailItem,
                        PLUGINID.OBRINIX_PLUGIN_GUIDE,
                        epgItem,
                        targetschedule);

                _obrinixDetailInformation.IsHomePlugin = true;
                // The online state is copied now. Later changes reach the dialog through the
                // IsOnline setter while it is held in _obrinixDetailInformation.
                _obrinixDetailInformation.IsOnline = IsOnline;
                // The dialog hands its reservation on to the schedule list and the player only;
                // Home's change and delete take the one found above.
                _obrinixDetailInformation.ReservedDelegate = rs => OrderProgram(rs ?? targetschedule);
                _obrinixDetailInformation.ReservedDelDelegate = rs => DeleteOrderProgram(rs ?? targetschedule);
                // Play from the dialog goes through DetailPlay, which plays CurrentEPG with the
                // detail flag so the player's title bar is reset first.
                _obrinixDetailInformation.PlayingDelegate = DetailPlay;

                // The dialog is owned by the main window's first owned window, the panels' window
                // (Obrinix.UITopWindow ObrinixPanelWindow).
                Window _owner = Application.Current.MainWindow.OwnedWindows[0];
                _obrinixDetailInformation.Owner = _owner;
                // ShowDialog blocks until the dialog closes, and the dialog's actions run while it
                // is open.
                _obrinixDetailInformation.ShowDialog();
            }
        }

        /// <summary>
        /// doPlayEmergency
        /// </summary>
        private void DetailPlay()
        {
            // CurrentEPG is the item the dialog was opened for, since each caller sets it before
            // GetDetailInfo.
            PlayProgram(CurrentEPG, true);
        }

        private bool AskTVPluginCanPlayEPG(ChannelItem currentEpgItem)
        {
            // The answer is read back from inVar[0], not outVar, so the video play plugin must
            // replace the channel item in that slot with a bool; anything else makes the cast
            // throw.
            object[] inVar = new object[1];
            object[] outVar = null;

            //設置服TVPluginに委ね、CheckAvailableRecord1処理
            inVar[0] = currentEpgItem;
            _uiPluginMgr.SendMassMessage(PLUGINID.OBRINIX_PLUGIN_VIDEPLAY, inVar, out outVar, EVENTID.EVENTID_EPGItemCanPlay);
            if (null != inVar && inVar.Length > 0 && (bool)inVar[0])
            {
                return true;
            }

            return false;
        }

        private void CurrentPlayProgram(ChannelItem currentEPGItem, bool IsDetailInfo = false)
        {
            // inVar = { channel, AllService } serves as both the move command payload and the play
            // request.
            object[] inVar = new object[2];
            inVar[0] = currentEPGItem;
            inVar[1] = GuideChannelMode.AllService;
            // 再生可能チェック
            if (currentEPGItem != null && currentEPGItem.broadcastingType == BroadcastingType.bs4k &&
                currentEPGItem.channel != null && !Common.Channel.CanPlay(currentEPGItem.channel))
            {
                // A bs4k channel that Common.Channel.CanPlay rejects gets a warning naming
                // TalleLixDevice, and playback stops there.
                IDeviceManager deviceManager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                DeviceService mainDevice = deviceManager.TalleLixDevice;
                MessageDialog dlg = new MessageDialog();
                dlg.Owner = OBRINIXUtil.DefaultOrner;
                dlg.ObrinixMessageDialog(string.Format((GetString.GetResourceFromResourceDictionary("W_M_TV_INFO_910") as string), (mainDevice != null ? mainDevice.Properties.Name : "")), DialogType.WARNING, IconType.Sorry);
                dlg.ShowDialog();
                return;
            }
            else if (CheckRecordState(currentEPGItem) && !AskTVPluginCanPlayEPG(currentEPGItem))
            {
                // Otherwise, when the main device is recording another channel and the video play
                // plugin answers that this channel cannot play, a warning is shown and nothing
                // plays.
                MessageDialog dlg = new MessageDialog();
                dlg.Owner = Application.Current.MainWindow;
                dlg.ObrinixMessageDialog(GetString.GetResourceFromResourceDictionary("W_M_TV_INFO_006") as string, DialogType.WARNING, IconType.Sorry);
                dlg.ShowDialog();
                return;
            }
            else
            {
                if (IsDetailInfo)
                {
                    // When playing from the detail dialog, the player's title bar is reset first.
                    BackSpaceTopWindowTitleBar();
                }

                // The move command is queued with the event manager before the TV plugin receives
                // the play request.
                ObrinixMoveCommand videoMoveCommand = new ObrinixMoveCommand(PLUGINID.OBRINIX_PLUGIN_GUIDE, PLUGINID.OBRINIX_PLUGIN_TVPLAY, inVar, EVENTID.EVENTID_playtv);
                ObrinixMoveEventMgr.GetInstance().AddMoveCommandIntoCommandList(videoMoveCommand);
                _uiPluginMgr.SendMessageSync(PLUGINID.OBRINIX_PLUGIN_TVPLAY, inVar, EVENTID.EVENTID_playtv, PLUGINID.OBRINIX_PLUGIN_HOME);
                // The item's channel must be set, since the log line reads its service id and
                // title.
                Log.Info(string.Format("<GudiePluginViewMode.cs> [PlayCommandExecuted] channel.serviceId=[{0}] title=[{1}]", currentEPGItem.channel.serviceId, currentEPGItem.channel.title), this);
            }
        }

        /// <summary>
        /// Plays the program.
        /// </summary>
        /// <param name="currentEPGItem">current EPGItem.</param>
        /// <param name="isDetailInfo">if set to <c>true</c> [is detail info].</param>
        private void PlayProgram(EPGItem currentEPGItem, bool isDetailInfo = false)
        {
            if (null != currentEPGItem)
            {
                ChannelItem channelItem = null;
                IDeviceManager deviceManager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                // The channel is looked up in the table for CurrentBroadcastingType, not the
                // item's own type, so callers set that type first.
                Dictionary<BroadcastingType, List<ChannelItem>> tmpchannelTableList = deviceManager.GetAllChannelItem(GuideChannelMode.AllService);

                if (null != tmpchannelTableList && tmpchannelTableList.ContainsKey(CurrentBroadcastingType))
                {
                    IList<ChannelItem> currentEPGList = tmpchannelTableList[CurrentBroadcastingType];
                    if (currentEPGList != null)
                    {
                        channelItem = currentEPGList.FindMatched(f => f.channel.serviceId == currentEPGItem.ServiceId);
                    }
                }

                // When no channel matches, a Channel is built from the main device's id and type
                // plus the item's service id and title, with no play object, and wrapped with the
                // item's own type. channelItem is therefore never null at the play call.
                if (channelItem == null)
                {
                    // 再生可能チェック
                    DeviceService mainDevice = deviceManager.MainDevice;
                    Channel tmpChannel = new Channel();
                    if (mainDevice != null && mainDevice.Properties != null)
                    {
                        tmpChannel.DeviceId = mainDevice.Properties.Id;
                        tmpChannel.deviceType = mainDevice.Properties.DeviceType;
                    }
                    tmpChannel.serviceId = (int)currentEPGItem.ServiceId;
                    tmpChannel.title = currentEPGItem.Title;
                    tmpChannel.PlayObject = null;
                    channelItem = new ChannelItem(tmpChannel, currentEPGItem.BroadcastingType);
                }


                if (channelItem != null)
                {
                    CurrentPlayProgram(channelItem, isDetailInfo);
                }
            }
        }

        /// <summary>
        /// if SearchEPG,InfoPopWindow is clicked and back space in tvPlayer
        /// </summary>
        private void BackSpaceTopWindowTitleBar()
        {
            object[] outVarArr = null;
            _uiPluginMgr.SendMassMessage(PLUGINID.OBRINIX_PLUGIN_VIDEPLAY, null, out outVarArr, EVENTID.EVENTID_BackTopWindowTitleBar);
        }

        /// <summary>
        /// チャンネル選択結果は録画中のチャンネルか判別する。
        /// </summary>
        /// <param name="selectedChannel"> eventmsg </param>
        /// <returns> Yes = true, No = false</returns>
        private bool CheckRecordState(ChannelItem selectedChannel)
        {
            // True only when the main device reports a recording id (V_REC_ID) that cannot be tied
            // to the chosen channel. Without a main device, or with an empty id, the result is
            // false. If the schedule plugin returns no schedule collection, a non-empty id alone
            // gives true.
            bool isRecording = false;

            IBoxStatusChecker boxstatus = BoxStatusChecker.Instance;
            object recordId = null;

            DeviceService ds = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.MainDevice;
            if (ds != null)
            {
                boxstatus.GetProperty(ds, StatusPropertyType.V_REC_ID, out recordId);

                if (recordId == null || string.IsNullOrEmpty(recordId.ToString()))
                {
                    isRecording = false;
                }
                else
                {
                    isRecording = true;

                    object outVar = null;
                    _uiPluginMgr.GetPluginData(PLUGINID.OBRINIX_PLUGIN_SCHEDULE, out outVar);
                    if (outVar != null)
                    {
                        ObservableCollection<ObrinixRecordingSchedule> obrinixScheduleList = outVar as ObservableCollection<ObrinixRecordingSchedule>;

                        if (obrinixScheduleList != null)
                        {
                            int devCount = 0;
                            foreach (ObrinixRecordingSchedule item in obrinixScheduleList)
                            {
                                // Ids are compared in lower case. A main-device schedule with the
                                // same id, service and broadcasting type means the recording is on
                                // the chosen channel, so the result becomes false and no later
                                // item sets it back.
                                if (item.RecordingSchedule.DeviceId.ToLower().Equals(ds.Properties.Id.ToLower()))
                                {
                                    if (recordId.ToString().ToLower().Equals(item.RecordingSchedule.id.ToLower())
                                        && (item.RecordingSchedule.serviceId == selectedChannel.channel.serviceId)
                                        && (item.RecordingSchedule.broadcastingType == (int)selectedChannel.broadcastingType))
                                    {
                                        isRecording = false;
                                    }
                                }
                                else
                                {
                                    devCount++;
                                }
                            }

                            // When no schedule belongs to the main device, including an empty list
                            // (0 equals 0), the result is false.
                            if (devCount == obrinixScheduleList.Count)
                            {
                                isRecording = false;
                            }
                        }
                    }
                }
            }

            return isRecording;
        }

        /// <summary>
        /// 予約登録ダイアログの選択機器を返す。
        /// </summary>
        /// <param name="epgItem">指定番組</param>
        /// <returns>機器ID</returns>
        private string SelectedDeviceId(EPGItem epgItem)
        {
            string selectedDeviceId = null;

            List<RecordingSchedule> scheduleList = _homeModel.ScheduleList;

            if (scheduleList != null)
            {
                List<RecordingSchedule> SameEventIdList = scheduleList.FindAll(new Predicate<RecordingSchedule>(FindSameCondition));

                if (0 < SameEventIdList.Count)
                {
                    GetDeviceIDListForOrder();
                    SameEventIdList.Sort(new Comparison<RecordingSchedule>(this.HomeUiShow));
                    selectedDeviceId = SameEventIdList[0].DeviceId;
                }
            }

            // まだない場合はセレクトを返す
            if (selectedDeviceId == null)
            {
                DeviceService ds = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.MainDevice;
                if (ds != null && ds.Properties != null)
                {
                    selectedDeviceId = ds.Properties.Id;
                }
            }

            return selectedDeviceId;
        }

        /// <summary>
        /// 予約削除時に、検索済み予約情報の中に対象予約情報と同一のものが存在するかを確認する.
        /// </summary>
        /// <param name="scheduleData">検索条件として採用する予約情報.</param>
        /// <returns>判定結果.</returns>
        private bool FindSameCondition(RecordingSchedule scheduleData)
        {
            EPGItem detailEPG = CurrentEPG;
            DateTime date = DateTime.Parse(scheduleData.startDateTime);
            if (detailEPG.ServiceId == scheduleData.serviceId
                && (int)detailEPG.BroadcastingType == scheduleData.broadcastingType
                && detailEPG.EventId == scheduleData.eventId && detailEPG.StartDate == date)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 接続中の機器IDリストを取得する。
        /// </summary>
        private void GetDeviceIDListForOrder()
        {
            // Created on first use, then cleared and refilled with the ids of connected devices in
            // AllDeviceCollection order.
            if (DeviceIdList == null)
            {
                DeviceIdList = new List<string>();
            }

            IDeviceManager deviceManager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            DeviceIdList.Clear();
            if (deviceManager.AllDeviceCollection != null)
            {
                foreach (DeviceService item in deviceManager.AllDeviceCollection)
                {
                    if (deviceManager.IsConnected(item))
                    {
                        DeviceIdList.Add(item.Properties.Id);
                    }
                }
            }
        }

        private int HomeUiShow(RecordingSchedule x, RecordingSchedule y)
        {
            // Orders schedules by their device's index in DeviceIdList, and equal ids compare
            // equal. A device not in the list has index -1 and sorts before every connected
            // device: with [D1, D2], schedules on D2 and on an unlisted D9 sort D9 first.
            string xId = x.DeviceId;
            string yId = y.DeviceId;
            if (string.Compare(xId, yId) == 0)
            {
                return 0;
            }

            if (DeviceIdList.IndexOf(xId) < DeviceIdList.IndexOf(yId))
            {
                return -1;
            }

            return 1;
        }

        /// <summary>
        /// 予約
        /// </summary>
        public void OrderProgram(RecordingSchedule recordingSchedule = null)
        {
            // With null, ScheduleCommon works from CurrentEPG alone; the detail dialog passes the
            // schedule it found, or the one it was given.
            ScheduleCommon.CreateRecordingSchedule(recordingSchedule, CurrentEPG, null);
        }

        /// <summary>
        /// GetScheduleData
        /// </summary>
        /// <param name="ScheduleEPGItem">EPGItem</param>
        /// <returns>RecordingSchedule</returns>
        private RecordingSchedule GetRecordingSchedule(EPGItem ScheduleEPGItem)
        {
            // A programme matches a schedule on event id, service id, broadcasting type and start
            // time. The schedule's start is converted with CovertDateTimeToJDataTime before it is
            // compared with StartDate. The item must not be null while ScheduleList is set.
            RecordingSchedule scheduleData = null;
            List<RecordingSchedule> ScheduledList = new List<RecordingSchedule>();
            if (_homeModel.ScheduleList != null)
            {
                foreach (RecordingSchedule item in _homeModel.ScheduleList)
                {
                    if (item.eventId == ScheduleEPGItem.EventId 
                        && item.serviceId == ScheduleEPGItem.ServiceId  
                        && item.broadcastingType == (int)ScheduleEPGItem.BroadcastingType 
                        && OBRINIXTool.CovertDateTimeToJDataTime(DateTime.Parse(item.startDateTime)) == ScheduleEPGItem.StartDate)
                    {
                        ScheduledList.Add(item);
                    }
                }
            }

            // One programme can be scheduled on several recorders. With more than one match, the
            // matches are sorted by device order and the first is returned; with none the result
            // is null.
            if (1 < ScheduledList.Count)
            {
                GetDeviceIDListForOrder();
                ScheduledList.Sort(new Comparison<RecordingSchedule>(this.HomeUiShow));
            }

            if (0 < ScheduledList.Count)
            {
                scheduleData = ScheduledList[0];
            }

            return scheduleData;
        }

        /// <summary>
        /// Called when [delete order program].
        /// </summary>
        /// <param name="recordingSchedule">The recording schedule to delete.</param>
        private void DeleteOrderProgram(RecordingSchedule recordingSchedule = null)
        {
            bool isonline = CheckMoudle.Instance.CheckNetworkState();

            // Offline: a warning built from E_SET_INIT_02 with a line-break argument is shown, and
            // nothing is deleted.
            if (!isonline)
            {
                string _msg = string.Format((string)GetString.GetResourceFromResourceDictionary("E_SET_INIT_02"), "\n");
                ShowMessageDialog(_msg, DialogType.WARNING);
                return;
            }

            // With no matching schedule, ScheduleCommon.Delete shows that the programme is not
            // found and deletes nothing, as DeleteRecordingScheduleByDetail does on no match.
            if (recordingSchedule == null)
            {
                ScheduleCommon.Delete(null);
                return;
            }

            // 処理に移りますか？
            MessageDialog Delete = new MessageDialog();
            Delete.Owner = Application.Current.MainWindow;
            string DeleteMessage = (string)GetString.GetResourceFromResourceDictionary("E_SCH_ERR_02");

            // 実行中の予約はダイアログを出さないで開始する(220001)
            if (1 == recordingSchedule.recordingFlag)
            {
                DeleteRecordingScheduleByDetail(recordingSchedule);
            }
            else
            {
                // 予約中はダイアログを出す(220002)
                if (Delete.ObrinixMessageDialog(DeleteMessage, DialogType.QUESTION, Application.Current.MainWindow, IconType.Question) == MessageReturn.OK)
                {
                    DeleteRecordingScheduleByDetail(recordingSchedule);
                }
            }
        }

        /// <summary>
        /// Deletes the recording schedule.
        /// </summary>
        /// <param name="recordingSchedule">recordingSchedule.</param>
        private void DeleteRecordingScheduleByDetail(RecordingSchedule recordingSchedule)
        {
            // ScheduleList must not be null here, because the loop reads it without a check. Both
            // start times go through the same parse and conversion, so different strings for the
            // same moment still match.
            bool isFound = false;
            List<RecordingSchedule> resultList = new List<RecordingSchedule>();
            RecordingSchedule tmpRecodingSchedule = null;
            // The schedule is matched again in the current list. When nothing matches, or no
            // schedule was given, null is passed to ScheduleCommon.Delete.
            foreach (RecordingSchedule item in _homeModel.ScheduleList)
            {
                if (recordingSchedule != null && item.eventId == recordingSchedule.eventId
                    && item.serviceId == recordingSchedule.serviceId
                    && item.broadcastingType == recordingSchedule.broadcastingType
                    && OBRINIXTool.CovertDateTimeToJDataTime(DateTime.Parse(item.startDateTime)) == OBRINIXTool.CovertDateTimeToJDataTime(DateTime.Parse(recordingSchedule.startDateTime)))
                {
                    resultList.Add(item);
                    isFound = true;
                }
            }

            if (isFound)
            {
                // Several matches are ordered by device, as in GetRecordingSchedule, so both
                // methods pick the same recorder.
                if (1 < resultList.Count)
                {
                    GetDeviceIDListForOrder();
                    resultList.Sort(new Comparison<RecordingSchedule>(this.HomeUiShow));
                }

                if (0 < resultList.Count)
                {
                    // 値変える
                    tmpRecodingSchedule = resultList[0];
                }
            }

            ScheduleCommon.Delete(tmpRecodingSchedule);
        }

        /// <summary>
        /// Shows the message dialog.
        /// </summary>
        /// <param name="errmsg">The errmsg.</param>
        /// <param name="dialogtye">The dialogtye.</param>
        /// <param name="icontype">The icontype.</param>
        private void ShowMessageDialog(string errmsg, DialogType dialogtye, IconType icontype = IconType.Sorry)
        {
            // The owner is set after the text and before ShowDialog, which blocks until the dialog
            // closes.
            MessageDialog messageDlg = new MessageDialog();
            messageDlg.ObrinixMessageDialog(errmsg, dialogtye, icontype);
            messageDlg.Owner = Application.Current.MainWindow;
            messageDlg.ShowDialog();
        }

        /// <summary>
        /// 検索ワードを注目EPGと番組表検索窓に表示する。
        /// </summary>
        private void SetKeyWord()
        {
            TaskExtension.ExecuteOnUIContext(Task.Factory, () =>
                {
                    // _opflag names the part that reported an operation last, so the analysed
                    // keywords go back to that part. It starts as AttionEPG.
                    switch (_opflag)
                    {
                        case Optype.CurrentEPG:
                            _homePlugin.CurrentEPGPart.KeyWordList = _homeModel.KeyWordList;
                            _homePlugin.CurrentEPGPart.SetRelationEPGKeyWord();
                            break;

                        case Optype.AttionEPG:
                            _homePlugin.PopEPGPart.KeyWordList = _homeModel.KeyWordList;
                            _homePlugin.PopEPGPart.SetRelationEPGKeyWord();
                            break;

                        case Optype.SearchEPG:
                            _homePlugin.MySearchPart.KeyWordList = _homeModel.KeyWordList;
                            _homePlugin.MySearchPart.SetRelationEPGKeyWord();
                            break;
                    }
                }, DispatcherPriority.Background);
        }

        /// <summary>
        /// Explores the name of the key word.
        /// </summary>
        /// <param name="keywords">キーワード.</param>
        private void OnExploreKeyWord(string keywords)
        {
            // The model analyses the text and raises GetKeyWordComplated, which is handled by
            // SetKeyWord.
            _homeModel.GetAnalyzeKeyWords(keywords);
        }


        #region CurrentEPG
        /// <summary>
        /// 選局予定番組取得処理を実行。
        /// </summary>
        /// <param name="eventId">eventId.</param>
        private void GetCurrentEPG(EVENTID eventId, List<BroadcastingType> bctTbl = null)
        {
            // Decides which broadcasting types to fetch and whether to fetch now. Types that were
            // meant to be fetched but were not, because Home was inactive or the model returned
            // false, are added to pendingListForGetCurrentEPG; types that were fetched are removed
            // from it.
            using (var method = new MethodInOut("[HomePluginViewModel] GetCurrentEPG({0}, bctTbl.Count={1})", eventId, bctTbl == null ? "null" : bctTbl.Count.ToString()))
            {
                List<BroadcastingType> targetBctTbl = null; // process bct
                bool executed = false;

                switch (eventId)
                {
                    case default(EVENTID):
                        // Default event: every enabled type, fetched whichever plugin is active.
                        targetBctTbl = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.IsEnabledGlobalFunc.bctTbl;
                        executed = _homeModel.GetCurrentEPG(targetBctTbl);
                        break;

                    case EVENTID.EVENTID_playtv:
                    case EVENTID.EVENTID_switchplugin:
                        lock (pendingListForGetCurrentEPG)
                        {
                            // Play and plugin switch only retry the pending types, copied while
                            // the lock is held; with nothing pending nothing runs.
                            targetBctTbl = new List<BroadcastingType>(pendingListForGetCurrentEPG);
                        }

                        if (0 >= targetBctTbl.Count) break; 

                        executed = _homeModel.GetCurrentEPG(targetBctTbl);
                        break;

                    case EVENTID.EVENTID_epgDataUpdated:
                    case EVENTID.EVENTID_appCurrentEPGChanged:
                    case EVENTID.EVENTID_appDefaultRecordFileChanged:
                        // Without a list, every enabled type is used. With a list, the pending
                        // types are merged in without duplicates: for example, pending [bs] plus
                        // bctTbl [cs, bs] gives [bs, cs].
                        if (bctTbl == null)
                        {
                            targetBctTbl = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.IsEnabledGlobalFunc.bctTbl;
                        }
                        else
                        {
                            lock (pendingListForGetCurrentEPG)
                            {
                                targetBctTbl = new List<BroadcastingType>(pendingListForGetCurrentEPG);
                            }

                            foreach (BroadcastingType b in bctTbl)
                            {
                                if (!targetBctTbl.Contains(b))
                                {
                                    targetBctTbl.Add(b);
                                }
                            }
                        }

                        // While another plugin is active nothing is fetched, and executed stays
                        // false, so the types become pending.
                        if (_uiPluginMgr.ActivePluginID != PLUGINID.OBRINIX_PLUGIN_HOME) break; 

                        executed = _homeModel.GetCurrentEPG(targetBctTbl);
                        break;

                    default:
                        // Any other event id is a caller error: it is logged and thrown.
                        Exception ex = new InvalidOperationException(string.Format("GetCurrentEPG({0})", eventId));
                        method.Error(ex);
                        throw ex;
                }

                // Example: appCurrentEPGChanged with [cs] while Guide is active leaves pending
                // [cs]. The next switch to Home fetches [cs] and, if the model returns true,
                // empties the list.
                lock (pendingListForGetCurrentEPG)
                {
                    foreach (BroadcastingType b in targetBctTbl)
                    {
                        if (executed)
                            pendingListForGetCurrentEPG.Remove(b);
                        else if (!pendingListForGetCurrentEPG.Contains(b))
                            pendingListForGetCurrentEPG.Add(b);
                    }
                }

                method.Result(string.Format("executed={0}, pendingListForGetCurrentEPG.Count={1}", executed, pendingListForGetCurrentEPG.Count));
            }
        }

        /// <summary>
        /// UpdateAttationEPG(WifiにDispatcherがないので、UI上実行用DispatcherPriorityに実行して下さい)
        /// </summary>
        /// <param name="eventId"></param>
        private void UpdateAttationEPG(EVENTID eventId)
        {
            using (var method = new MethodInOut("[HomePluginViewModel] UpdateAttationEPG({0})", eventId))
            {
                // Play and plugin switch run the update only if one was deferred. Any other event
                // runs it at once while Home is active, and otherwise sets the deferred flag.
                switch (eventId)
                {
                    case EVENTID.EVENTID_playtv:
                    case EVENTID.EVENTID_switchplugin:
                        if (_isPendingUpdateAttationEPG)
                        {
                            _isPendingUpdateAttationEPG = false;
                            method.Info("execute _homePlugin.PopEPGPart.UpdateAttationEPG()");
                            _homePlugin.PopEPGPart.UpdateAttationEPG();
                        }
                        break;

                    default:
                        if(_uiPluginMgr.ActivePluginID == PLUGINID.OBRINIX_PLUGIN_HOME)
                        {
                            _isPendingUpdateAttationEPG = false;
                            method.Info("execute _homePlugin.PopEPGPart.UpdateAttationEPG()");
                            _homePlugin.PopEPGPart.UpdateAttationEPG();
                        }
                        else
                        {
                            method.Info("pending _homePlugin.PopEPGPart.UpdateAttationEPG()");
                            _isPendingUpdateAttationEPG = true;
                        }
                        break;
                }

                method.Result(string.Format("_isPendingUpdateAttationEPG={0}", _isPendingUpdateAttationEPG));
            }
        }

        /// <summary>
        /// Gets the current EPG detail data.
        /// </summary>
        private void GetCurrentEPGData(BroadcastingType broadcastingType)
        {
            if (null != _uiPluginMgr)
            {
                // The Guide plugin gets the type together with the current EPG part's callback, so
                // the reply goes straight to that part.
                object[] inVar = new object[2] { broadcastingType, new GetCurrentEPGCallBack(_homePlugin.CurrentEPGPart.GetbackChannelDetail) };

                object[] outData;
                _uiPluginMgr.SendMassMessage(PLUGINID.OBRINIX_PLUGIN_GUIDE, inVar, out outData, EVENTID.EVENTID_getcurrentepgdata);
                Log.Info("<HomePluginViewModel.cs> [GetCurrentEPGData] end", this);
            }
            return;
        }

        /// <summary>
        /// Gets the back current EPG list for detail info.
        /// </summary>
        /// <param name="epgItemList">The current EPG list.</param>
        internal void GetbackChannelDetail(List<EPGItem> epgItemList)
        {
            // A null or empty list changes nothing.
            if (epgItemList == null || epgItemList.Count == 0)
            {
                return;
            }

            foreach (EPGItem item in epgItemList)
            {
                // The first programme whose service id matches the held channel fills the held
                // entry and becomes CurrentEPG. The action recorded in _currentButtonStatus then
                // runs: play, reserve or detail.
                if (item.ServiceId == _currentHomeCurrentEPG.ChannelItem.channel.serviceId)
                {
                    _currentHomeCurrentEPG.Title = item.Title;
                    _currentHomeCurrentEPG.Detail = item.Detail;
                    _currentHomeCurrentEPG.StartDate = item.StartDate;
                    _currentHomeCurrentEPG.EndDate = item.EndDate;
                    _currentHomeCurrentEPG.EPGItem = item;

                    CurrentEPG = item;

                    switch (_currentButtonStatus)
                    {
                        case ButtonStatus.PlayButton:
                            PlayProgram(CurrentEPG);
                            break;
                        case ButtonStatus.ReserveButton:
                            OrderProgram();
                            break;
                        case ButtonStatus.ProgramInfoButton:
                            GetDetailInfo(CurrentEPG, CurrentBroadcastingType);
                            break;
                    }

                    // Only the three affected commands are raised again, and the loop stops at the
                    // first match.
                    CurrentEPGPlayCommand.RaiseCanExecuteChanged();
                    CurrentEPGReserveCommand.RaiseCanExecuteChanged();
                    CurrentEPGDetailInfoCommand.RaiseCanExecuteChanged();
                    break;
                }
            }
        }
        #endregion

        /// <summary>
        /// Gets the complated.
        /// </summary>
        private void GetCurrentEPGComplated()
        {
            // CheckAccess tests the dispatcher captured at construction. Off that thread, the work
            // is posted to the UI context at Background priority.
            if (_uiDispatcher.CheckAccess())
            {
                Obrinix.Common.Utility.LogUtil.WriteInfo("[HomePluginViewModel] GetCurrentEPGComplated() - CheckAccess() is true!");
                getCurrentEPGComplated();
            }
            else
            {
                TaskExtension.ExecuteOnUIContext(Task.Factory, () =>
                {
                    Obrinix.Common.Utility.LogUtil.WriteInfo("[HomePluginViewModel] GetCurrentEPGComplated() - CheckAccess() is false!");
                    getCurrentEPGComplated();
                }, DispatcherPriority.Background);
            }
        }

        private void getCurrentEPGComplated()
        {
            using (var method = new MethodInOut("[HomePluginViewModel] getCurrentEPGComplated()"))
            {
                // The dictionary is handed over before the logo load and the redraw read it, and
                // the badges are set last, on the entries the panel now holds.
                _homePlugin.CurrentEPGPart.HomeCurrentEPGDictionary = _homeModel.HomeCurrentEPGDictionary;
                _homePlugin.CurrentEPGPart.LoadChannelLogo(null);
                _homePlugin.CurrentEPGPart.SetCurrentEPG();
                UpdateCurrentEPGSchedule();

                method.Result();
            }
        }

        /// <summary>
        /// Play the current epg program.
        /// </summary>
        /// <param name="currentEPG">current epg.</param>
        /// <param name="broadcastingType">broadcasting type.</param>
        private void CurrentEPGPlayProgram(HomeCurrentEPG currentEPG, BroadcastingType broadcastingType)
        {
            CurrentBroadcastingType = broadcastingType;
            CurrentEPG = currentEPG.EPGItem;

            // SearchEPGの時再生という文字チェンじないように
            if (CanExecCommon.CanExecutePlayChannel(currentEPG.ChannelItem))
            {
                CurrentPlayProgram(currentEPG.ChannelItem);
            }
        }

        private void SetOPFlag(Optype type)
        {
            _opflag = type;
        }

        private Optype GetOPFlag()
        {
            return _opflag;
        }

        /// <summary>
        /// ChangeChannelList by appsetting
        /// </summary>
        private void ChangeChannelListByAppSetting()
        {
            Log.Info("<HomePluginViewModel.cs> [ChangeChannelListByAppSetting] start", this);

            GetCurrentEPG(default(EVENTID));

            Log.Info("<HomePluginViewModel.cs> [ChangeChannelListByAppSetting] end", this);
        }

        private void GetClassificationColor()
        {
            // Reads the Home genre-colour switch and refills the large classification colour table
            // that both colour setters read.
            _isGenerChecked = ClassificationColor.GetInstance().GetHomeIsChecked();
            ClassificationColor.GetInstance().SetLargeClassificationColor();
        }

        private void ChangeClassificationColorForSearch(double ChangeOpacity)
        {
            ClassificationColor.GetInstance().ChangeColorOpacity(ChangeOpacity);
        }

        /// <summary>
        /// SetClassificationColorForSearch
        /// </summary>
        /// <param name="uiItem">uiItem.</param>
        private void SetClassificationColorForSearch(EPGSearchItem uiItem)
        {
            // The colour comes from the first content descriptor whose level-1 nibble is not 12,
            // 13 or 14. A key found in the colour table sets the colour, hover and show flag; a
            // missing key sets the plain hover and stops. Items with no descriptors use key 15.
            // For example, descriptors 13 then 2 take key 2's colour. The hover table must hold
            // every key the colour table holds, or the lookup throws.
            List<EPGItem.ContentDescriptor> contentListSearch = uiItem.EpgItem.ContentList;
            ClassificationColor cc = ClassificationColor.GetInstance();
            ClassificationHoverColor ch = ClassificationHoverColor.GetInstance();
            
            if (!_isGenerChecked)
            {
                uiItem.ClassificationColor = null;
                uiItem.ClassificationHoverColor = _homePlugin.HomeMySearchItemMouseOverBackground;
                uiItem.IsShowClassificationColor = false;
                return;
            }

            // An empty table sets the plain look but does not return. The code below still runs
            // and, finding no key, keeps that look.
            if (cc.LargeClassificationColor.Count == 0)
            {
                uiItem.ClassificationColor = null;
                uiItem.ClassificationHoverColor = _homePlugin.HomeMySearchItemMouseOverBackground;
                uiItem.IsShowClassificationColor = false;
            }

            if (contentListSearch != null && contentListSearch.Count > 0)
            {
                int i = 0;
                for (i = 0; i < contentListSearch.Count; i++)
                {
                    long search = contentListSearch[i].ContentNibbleLevel1;

                    if (search != 12 && search != 13 && search != 14)
                    {
                        if (cc.LargeClassificationColor.ContainsKey(search))
                        {
                            uiItem.ClassificationColor = cc.LargeClassificationColor[search];
                            uiItem.ClassificationHoverColor = ch.LargeClassificationHoverColor[search];
                            uiItem.IsShowClassificationColor = true;
                            break;
                        }
                        else
                        {
                            uiItem.ClassificationColor = null;
                            uiItem.ClassificationHoverColor = _homePlugin.HomeMySearchItemMouseOverBackground;
                            uiItem.IsShowClassificationColor = false;
                            break;
                        }
                    }
                }
            }
            else
            {
                if (cc.LargeClassificationColor.ContainsKey(15))
                {
                    uiItem.ClassificationColor = cc.LargeClassificationColor[15];
                    uiItem.ClassificationHoverColor = ch.LargeClassificationHoverColor[15];
                    uiItem.IsShowClassificationColor = true;
                }
                else
                {
                    uiItem.ClassificationHoverColor = _homePlugin.HomeMySearchItemMouseOverBackground;
                    uiItem.IsShowClassificationColor = false;
                }
            }
        }

        /// <summary>
        /// SetClassificationColorForPop.
        /// </summary>
        /// <param name="popEPG">popEPG.</param>
        private void SetClassificationColorForPop(NetEPGItem popEPG)
        {
            // Same rules as SetClassificationColorForSearch, except that "no colour" is a new
            // object instead of null. The hover fallback is the same My Search background.
            List<EPGItem.ContentDescriptor> contentList = popEPG.Item.ContentList;
            ClassificationColor cc = ClassificationColor.GetInstance();
            ClassificationHoverColor ch = ClassificationHoverColor.GetInstance();

            if (!_isGenerChecked)
            {
                popEPG.ClassificationColor = new object();
                popEPG.ClassificationHoverColor = _homePlugin.HomeMySearchItemMouseOverBackground;
                popEPG.IsShowClassificationColor = false;
                return;
            }

            if (cc.LargeClassificationColor.Count == 0)
            {
                popEPG.ClassificationColor = new object();
                popEPG.ClassificationHoverColor = _homePlugin.HomeMySearchItemMouseOverBackground;
                popEPG.IsShowClassificationColor = false;
            }

            if (contentList != null && contentList.Count > 0)
            {
                int i = 0;
                for (i = 0; i < contentList.Count; i++)
                {
                    long search = contentList[i].ContentNibbleLevel1;

                    if (search != 12 && search != 13 && search != 14)
                    {
                        if (cc.LargeClassificationColor.ContainsKey(search))
                        {
                            popEPG.ClassificationColor = cc.LargeClassificationColor[search];
                            popEPG.ClassificationHoverColor = ch.LargeClassificationHoverColor[search];
                            popEPG.IsShowClassificationColor = true;
                            break;
                        }
                        else
                        {
                            popEPG.ClassificationColor = new object();
                            popEPG.ClassificationHoverColor = _homePlugin.HomeMySearchItemMouseOverBackground;
                            popEPG.IsShowClassificationColor = false;
                            break;
                        }
                    }
                }
            }
            else
            {
                if (cc.LargeClassificationColor.ContainsKey(15))
                {
                    popEPG.ClassificationColor = cc.LargeClassificationColor[15];
                    popEPG.ClassificationHoverColor = ch.LargeClassificationHoverColor[15];
                    popEPG.IsShowClassificationColor = true;
                }
                else
                {
                    popEPG.ClassificationHoverColor = _homePlugin.HomeMySearchItemMouseOverBackground;
                    popEPG.IsShowClassificationColor = false;
                }
            }
        }


        /// <summary>
        /// Executeds the shortcutkeys.
        /// </summary>
        /// <param name="keyword">ショートカットキー.</param>
        private void ExecutedShortcutkeys(string keyword)
        {
            // _log is used directly; SendMessage, the caller here, has already created it through
            // Log.
            _log.Info(string.Format("<HomePluginViewModel.cs> [ExecutedShortcutkeys] keyword=[{0}] start", keyword), this);
            switch (keyword)
            {
                case "Shift+F10":
                    // Shift+F10 opens the context menu of the first focused part that has a
                    // selection, checked in the order current EPG, My Search, attention EPG.
                    if (_homePlugin.CurrentEPGPart.IsGotFocus && _homePlugin.CurrentEPGPart.homeCurrentEPGContent.SelectedItems.Count > 0)
                    {
                        _homePlugin.CurrentEPGPart.SetContextMenuByShortcutkeys();
                    }
                    else if (_homePlugin.MySearchPart.IsGotFocus && _homePlugin.MySearchPart.MySearch.SelectedItems.Count > 0)
                    {
                        _homePlugin.MySearchPart.SetContextMenuByShortcutkeys();
                    }
                    else if (_homePlugin.PopEPGPart.IsGotFocus && _homePlugin.PopEPGPart.homeAttationEPGContent.SelectedItems.Count > 0)
                    {
                        _homePlugin.PopEPGPart.SetContextMenuByShortcutkeys();
                    }
                    break;

                case "Alt+Enter":
                    // 選択中項目の詳細情報を表示する.
                    if (_homePlugin.MySearchPart.IsGotFocus && _homePlugin.MySearchPart.MySearch.SelectedItems.Count > 0)
                    {
                        // Alt+Enter opens the detail for the first selected item in the focused My
                        // Search or attention EPG list; the current EPG part is not handled. The
                        // type comes from the item itself, and no attention flag is passed.
                        EPGSearchItem item = _homePlugin.MySearchPart.MySearch.SelectedItems[0] as EPGSearchItem;
                        if (null != item)
                        {
                            CurrentEPG = item.EpgItem;
                            GetDetailInfo(item.EpgItem, item.EpgItem.BroadcastingType);
                        }
                    }
                    else if (_homePlugin.PopEPGPart.IsGotFocus && _homePlugin.PopEPGPart.homeAttationEPGContent.SelectedItems.Count > 0)
                    {
                        NetEPGItem popItem = _homePlugin.PopEPGPart.homeAttationEPGContent.SelectedItems[0] as NetEPGItem;
                        if (null != popItem)
                        {
                            CurrentEPG = popItem.Item;
                            GetDetailInfo(popItem.Item, popItem.Item.BroadcastingType);
                        }
                    }
                    break;

                default:
                    break;
            }

            _log.Info("<SpecialPluginViewMode.cs> [ExecutedShortcutkeys] end", this);
        }

        /// <summary>
        /// 機器削除を行う。
        /// </summary>
        /// <param name="deviceID">機器ID</param>
        private void DeleteDevice(string deviceID)
        {
            // Needs the concrete DeviceManager captured in SetMainDeviceChangedEvent; without it
            // nothing is deleted.
            if (this._dm != null)
            {
                // 一台しか機器がない場合は、続行しない。
                if (this._dm.AllDeviceCollection.Count == 1)
                {
                    // When only one device is left it is not deleted; the app-initialised state is
                    // set to ADD_DEVICE instead.
                    AppSettingMgr.GetInstance().IsAppInitialized = AppInitializedAction.ADD_DEVICE;
                    return;
                }

                DeviceService device = this._dm.GetDeviceServiceFromAllDeviceByID(deviceID);
                if (device != null)
                {
                    if (this._dm.IsMainDeviceService(device))
                    {
                        // Deleting the main device first hands the role to the other main-capable
                        // device with the highest priority. Only priorities above 0 count and ties
                        // keep the first found, so with none the new main device is null. For
                        // example, priorities 2 and 5 choose the device with 5.
                        DeviceService newMainDevice = null;
                        int devicePriority = 0;
                        ReadOnlyObservableCollection<DeviceService> deviceList = this._dm.AllDeviceCollection;
                        foreach (DeviceService item in deviceList)
                        {
                            if (item.Properties != null && item.Properties.Id != deviceID && this._dm.IsMainDevSupport(item.Properties.DeviceType))
                            {
                                int insidePriority = this._dm.ToMainDevicePriorityValue(item);
                                if (devicePriority < insidePriority)
                                {
                                    devicePriority = insidePriority;
                                    newMainDevice = item;
                                }
                            }
                        }

                        this._dm.SetMainDevice(newMainDevice, true, true);
                    }

                    // The device is deleted after any change of main device.
                    this._dm.DeleteDeviceService(device);
                }
            }
        }

        private EPGItem getMysearchRightFocusEpgItem()
        {
            // These helpers give null when nothing is right-focused, so the CanExecute checks
            // receive null instead of reading a missing item.
            return
                (_homePlugin.MySearchPart.RightFocus != null) ?
                    _homePlugin.MySearchPart.RightFocus.EpgItem :
                    null;
        }

        private EPGItem getCurrentEpgRightFocusEpgItem()
        {
            return
                (_homePlugin.CurrentEPGPart.RightFocus != null) ?
                    _homePlugin.CurrentEPGPart.RightFocus.EPGItem :
                    null;
        }

        private ChannelItem getCurrentEpgRightFocusChannelItem()
        {
            return
                (_homePlugin.CurrentEPGPart.RightFocus != null) ?
                    _homePlugin.CurrentEPGPart.RightFocus.ChannelItem :
                    null;
        }

        private EPGItem getPopEpgRightFocusEpgItem()
        {
            return
                (_homePlugin.PopEPGPart.RightFocus != null) ?
                    _homePlugin.PopEPGPart.RightFocus.Item :
                    null;
        }
        #endregion
    }
}
