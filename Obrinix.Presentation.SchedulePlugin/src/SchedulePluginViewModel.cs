using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Controls;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Common.Setting.WebApi;
using Obrinix.Common.Telemetry;
using Obrinix.Common.Utility;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.ScheduleDialog;

namespace Obrinix.Presentation.SchedulePlugin
{
    /// <summary>
    /// Plugin class of the schedule panel (the loader finds it through IBasePlugin) and the
    /// DataContext of SchedulePluginView: the reservation list and the failed-recording list of
    /// every device, kept by SchedulePluginModelEx.
    /// </summary>
    public class SchedulePluginViewModel : IBasePlugin, INotifyPropertyChanged
    {
        private SchedulePluginView _view = null;
        private SchedulePluginModelEx _model = new SchedulePluginModelEx();
        /// <summary>Deletes failed recordings on their recorders.</summary>
        private SchedulePluginModel _failRecordModel = new SchedulePluginModel();
        private IUIPluginMgr _uiPluginMgr = null;

        public SchedulePluginViewModel()
        {
            _failRecordModel.FailRecordDeleted += FailRecordDeleted;
            _model.RecordingScheduleCollectUpdate += RecordingScheduleCollectUpdate;
            _model.FailRecordCollectUpdate += (s, e) => FailRecordCollection.DeposeFailedCollection();
        }

        /// <summary>
        /// A recorder's new reservation list: the rows get what the list shows and its commands
        /// read (device, channel, times, warnings, genre colours), as the Video list prepares its
        /// titles, and Home is handed the list for its reservation marks. The view's filter ran
        /// as each row was added, before the rows had those values (the warning filter reads
        /// them): once they have them, the list is filtered again under the filter it has (a
        /// detail search's included), which sets its status text.
        /// </summary>
        private void RecordingScheduleCollectUpdate(object sender, AsyncEventWithNoDataArgs e)
        {
            ScheduleCollection.DeposeScheduleCollection(() =>
            {
                if (_view != null)
                {
                    _view.FilterListView(new FilterPropertyArgs() { enPropertyID = _view.NormalFilterTargetPropertyName }, true, true);
                }
            });
            if (_uiPluginMgr != null)
            {
                object[] outVar;
                _uiPluginMgr.SendMassMessage(PLUGINID.HOME, new object[] { ScheduleCollection }, out outVar, EVENTID.EVENTID_homeScheduleListUpdated);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ITelemetry Telemetry
        {
            get
            {
                return LazyInitializer.EnsureInitialized(ref _telemetry, () =>
                {
                    var t = Common.Telemetry.Telemetry.CreateTelemetry();
                    t.Properties.Add("PluginId", "Schedule");
                    return t;
                });
            }
        }
        private ITelemetry _telemetry;

        private void OnPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        #region Data of the view

        public ObservableCollection<ObrinixRecordingSchedule> ScheduleCollection
        {
            get { return (_model == null) ? null : _model.RecordingScheduleCollection; }
        }

        public ObservableCollection<ObrinixFailRecord> FailRecordCollection
        {
            get { return (_model == null) ? null : _model.FailRecordCollection; }
        }

        /// <summary>
        /// The device filter's entries: all recorders (empty id) and each recorder that keeps
        /// reservations. A device keeps the entry it had, so the view's boxes find the entry
        /// chosen before (SetDeviceFilterSelectedIndex) among the new list.
        /// </summary>
        public List<DeviceFilterItem> DeviceFilterCollection
        {
            get
            {
                var list = new List<DeviceFilterItem>();
                list.Add(new DeviceFilterItem(GetString.GetResourceFromResourceDictionary("W_G_COMMON_BROAD_SHORT_07"), string.Empty));
                foreach (DeviceService ds in ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.AllDeviceCollection)
                {
                    if (ds.Properties != null && ds.Properties.IsScheduleSupport)
                    {
                        list.Add(new DeviceFilterItem(ds.Properties.Name, ds.Properties.Id));
                    }
                }
                _deviceFilterCollection = list.ConvertAll(n => _deviceFilterCollection.Find(o => o.DeviceId == n.DeviceId) ?? n);
                return _deviceFilterCollection;
            }
        }
        private List<DeviceFilterItem> _deviceFilterCollection = new List<DeviceFilterItem>();

        public string ScheduleDataListStatusDes
        {
            get { return _scheduleDataListStatusDes; }
            set { _scheduleDataListStatusDes = value; OnPropertyChanged("ScheduleDataListStatusDes"); }
        }
        private string _scheduleDataListStatusDes = null;

        public string ErrorDataListDes
        {
            get { return _errorDataListDes; }
            set { _errorDataListDes = value; OnPropertyChanged("ErrorDataListDes"); }
        }
        private string _errorDataListDes = null;

        public int SeletedScheduleCount
        {
            get { return _seletedScheduleCount; }
            set { _seletedScheduleCount = value; OnPropertyChanged("SeletedScheduleCount"); }
        }
        private int _seletedScheduleCount = 0;

        public string SeletedScheduleDuration
        {
            get { return _seletedScheduleDuration; }
            set { _seletedScheduleDuration = value; OnPropertyChanged("SeletedScheduleDuration"); }
        }
        private string _seletedScheduleDuration = null;

        public string SeletedScheduleContainerSize
        {
            get { return _seletedScheduleContainerSize; }
            set { _seletedScheduleContainerSize = value; OnPropertyChanged("SeletedScheduleContainerSize"); }
        }
        private string _seletedScheduleContainerSize = null;

        public int SeletedErrorScheduleCount
        {
            get { return _seletedErrorScheduleCount; }
            set { _seletedErrorScheduleCount = value; OnPropertyChanged("SeletedErrorScheduleCount"); }
        }
        private int _seletedErrorScheduleCount = 0;

        public string RefreshButtonTooTipTetxt
        {
            get { return _refreshButtonTooTipTetxt; }
            set { _refreshButtonTooTipTetxt = value; OnPropertyChanged("RefreshButtonTooTipTetxt"); }
        }
        private string _refreshButtonTooTipTetxt = null;

        #endregion

        /// <summary>Deletes failed recordings on their recorders (the view's DeleteFailRecordCommand).</summary>
        internal void DeleteFailRecord(List<FailRecord> list)
        {
            _failRecordModel.DeleteFailRecord(list);
        }

        /// <summary>
        /// A failed recording its recorder deleted (the answer names its id) leaves the list; a
        /// refusal is shown. The empty answer for a cancelled set-top-box login names none.
        /// </summary>
        private void FailRecordDeleted(object sender, AsyncEventWithDataArgs<KeyValuePair<FailRecord, AsyncEventWithDataArgs<RecNgListDeleteResponse>>> e)
        {
            FailRecord record = e.Data.Key;
            AsyncEventWithDataArgs<RecNgListDeleteResponse> answer = e.Data.Value;
            if (answer.Error == null && answer.Data.errorcode == 0)
            {
                foreach (var row in FailRecordCollection.Where(t => t.FailRecord.id == answer.Data.id && t.FailRecord.DeviceId == record.DeviceId).ToList())
                {
                    FailRecordCollection.Remove(row);
                }
                return;
            }
            DeviceService ds = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.GetDeviceServiceFromAllDeviceByID(record.DeviceId);
            ScheduleCommon.ShowMessageAsync(ObrinixErrorParser.GetErrorWords(ds, answer, ERRORSOURCE.ERROR_FAILEDSCHEDULE_DELETE), DialogType.OK);
        }

        /// <summary>
        /// Runs a command of the reservation list on the rows the view passes (OnListCommand): edit opens
        /// the reservation editor on the first row, delete removes every row on its recorder,
        /// detail shows the first row's programme, confirm shows it in the guide.
        /// </summary>
        private void ExecuteListCommand(List<ObrinixRecordingSchedule> list, SCHEDULELISTCOMMAND command)
        {
            if (list == null || list.Count == 0)
            {
                return;
            }
            switch (command)
            {
                case SCHEDULELISTCOMMAND.EditSchedule:
                    ScheduleCommon.ModifyRecordingSchedule(list[0].RecordingSchedule, _view.setScheduleListDefaultFocus);
                    break;
                case SCHEDULELISTCOMMAND.DeleteSchedule:
                    new ComDef.ScheduleEditor().DeleteRecordSchedule(list.ConvertAll(t => t.RecordingSchedule));
                    break;
                case SCHEDULELISTCOMMAND.DetailInformation:
                    {
                        RecordingSchedule rs = list[0].RecordingSchedule;
                        DateTime start = OBRINIXTool.ConvertToDateTime(rs.startDateTime);
                        var programme = new EPGItem()
                        {
                            Title = rs.title, Detail = rs.description, BroadcastingType = (BroadcastingType)rs.broadcastingType,
                            ServiceId = rs.serviceId, EventId = rs.eventId,
                            StartDate = start, EndDate = start.AddSeconds(rs.duration), Duration = TimeSpan.FromSeconds(rs.duration),
                        };
                        DetailInfoUtil.ShowEPGDetail(programme, rs, PLUGINID.SCHEDULE);
                    }
                    break;
                case SCHEDULELISTCOMMAND.ConfirmEpg:
                    _uiPluginMgr.SendMessageSync(PLUGINID.GUIDE, new object[] { list[0].RecordingSchedule }, EVENTID.EVENTID_switchplugin);
                    break;
            }
        }

        #region IBasePlugin

        public string GetPluginName()
        {
            return "Schedule";
        }

        public PLUGINID GetPluginID()
        {
            return PLUGINID.SCHEDULE;
        }

        public VNTERRORCODE SendMessage(object[] inVar, out object[] outVar, EVENTID eventId)
        {
            outVar = null;
            return SetCommandFromMgr(inVar, eventId);
        }

        public UserControl ShowPluginUI()
        {
            _view = new SchedulePluginView(Telemetry);
            _view.DataContext = this;
            _view.OnListCommand = ExecuteListCommand;
            return _view;
        }

        public VNTERRORCODE HidePluginUI()
        {
            return VNTERRORCODE.OK;
        }

        public VNTERRORCODE SetUIPluginMgr(IUIPluginMgr pluginMgr)
        {
            _uiPluginMgr = pluginMgr;
            return VNTERRORCODE.OK;
        }

        /// <summary>
        /// Home's search box (EVENTID_ShowScheduleSearchPanel) and the detail dialog's keyword
        /// (EVENT_ID_SEARCHKEYWORD_REQUEST) send the keyword in outVar[0]; an alert from Home
        /// (EVENTID_switchplugin) only brings the reservation list up.
        /// </summary>
        public VNTERRORCODE SetCommandFromMgr(object[] outVar, EVENTID eventId)
        {
            using (var m = new MethodInOut("[SchedulePluginViewModel] SetCommandFromMgr({0})", eventId))
            {
                if (_view == null)
                {
                    return VNTERRORCODE.DEFVNTERR_E_FAIL;
                }
                switch (eventId)
                {
                    case EVENTID.EVENTID_ShowScheduleSearchPanel:
                    case EVENTID.EVENT_ID_SEARCHKEYWORD_REQUEST:
                        if (outVar != null && outVar.Length > 0 && outVar[0] is string)
                        {
                            _view.SwitchToScheduleList();
                            _view.SchedulePluginSearch((string)outVar[0]);
                        }
                        break;
                    case EVENTID.EVENTID_switchplugin:
                        _view.SwitchToScheduleList();
                        break;
                }
                m.Result();
                return VNTERRORCODE.OK;
            }
        }

        /// <summary>
        /// Reloads the lists of the device given in objVal, or of every connected device when
        /// objVal is not a device.
        /// </summary>
        public VNTERRORCODE RefreshData(UPDATESERVICE enRefreshType, object objVal = null)
        {
            if (_model == null)
            {
                return VNTERRORCODE.DEFVNTERR_E_FAIL;
            }
            OnPropertyChanged("DeviceFilterCollection");
            if (_view != null)
            {
                // The device boxes got new entries: each chooses again the device chosen before.
                _view.SetDeviceFilterSelectedIndex();
                _view.SetErrroDeviceFilterSelectedIndex();
            }
            DeviceService ds = objVal as DeviceService;
            if (ds != null)
            {
                return RefreshDevice(ds, enRefreshType);
            }
            var ret = VNTERRORCODE.OK;
            foreach (DeviceService device in ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.AllDeviceCollection)
            {
                ret = RefreshDevice(device, enRefreshType);
            }
            return ret;
        }

        private VNTERRORCODE RefreshDevice(DeviceService ds, UPDATESERVICE enRefreshType)
        {
            DATALOADMODE mode = (UPDATESERVICE.VNTSRV_LOCAL_RECORDED == enRefreshType) ? DATALOADMODE.Update_Manual_Mode : DATALOADMODE.Update_Special_UpdateEvent_Mode;
            var ret = _model.SearchRecordingScheduleList(ds, mode);
            _model.SearchFailRecordList(ds);
            return ret;
        }

        public VNTERRORCODE RefreshChannelLogo(DeviceService device)
        {
            return VNTERRORCODE.OK;
        }

        /// <summary>
        /// The reservation list for SCHEDULE/RESERVATION, the failed recordings for
        /// FAILRECORDPLUGIN (callers cast to the ObservableCollection).
        /// </summary>
        public VNTERRORCODE GetDataList(PLUGINID enDataType, out object dataList)
        {
            dataList = null;
            switch (enDataType)
            {
                case PLUGINID.SCHEDULE:
                case PLUGINID.RESERVATION:
                    dataList = ScheduleCollection;
                    break;
                case PLUGINID.FAILRECORDPLUGIN:
                    dataList = FailRecordCollection;
                    break;
            }
            return (dataList == null) ? VNTERRORCODE.DEFVNTERR_E_FAIL : VNTERRORCODE.OK;
        }

        #endregion
    }
}
