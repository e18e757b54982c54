/*
 * Implements the host-facing plugin contract for the video list view model. SendMessage and
 * SetCommandFromMgr dispatch host events by EVENTID: device, disc and USB changes re-run
 * SearchVideoList on the first local device, colour changes repaint the list, and two cases return
 * values through outVar. ShowPluginUI wires the view's events to this model, makes the model the
 * view's DataContext, starts RecordImprovement on a worker thread and subscribes to record and
 * device notifications. RefreshData reloads titles per device, and while IsModifying is true it
 * queues polling reloads in _pollingDeviceServiceList. Several contract methods return OK without
 * doing anything.
 */
namespace Obrinix.Presentation.VideoPlugin
{
    #region Using Directives
    using System;
    using System.Threading.Tasks;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Net.NetworkInformation;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;

    using Microsoft.Win32;

    using Obrinix.Presentation.ComDef;
    using Obrinix.Presentation.ScheduleDialog;
    using Obrinix.Business;
    using Obrinix.Common;
    #endregion

    #region VideoPluginViewModel
    public partial class VideoPluginViewModel : IBasePlugin, INotifyPropertyChanged
    {
        /// <summary>
        /// outVar is cleared first so every path assigns the out parameter; only
        /// CMD_CAN_SHORTCUT_SWITCH_PLUGIN and CMD_GET_CURRENT_NAVI_INDEX fill it. Every event
        /// returns OK, including unknown ids, except CMD_UPDATEDATAINDB, which returns NOERR early.
        /// </summary>
        public VNTERRORCODE SendMessage(object[] inVar, out object[] outVar, EVENTID eventId = EVENTID.NONE)
        {
            // The using block disposes the MethodInOut tracer when the method leaves, including
            // the early return and the breaks that skip method.Result.
            using (var method = new Obrinix.Common.Utility.MethodInOut("[VideoPluginViewModel] SendMessage({0}, {1})", inVar == null ? "null" : inVar.ToString(), eventId))
            {
                outVar = null;
                switch (eventId)
                {
                    case EVENTID.RECORDCHANGE_REFRESH:
                    {
                        ////_model必须存在。
                        IDeviceManager deviceManager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;

                        // These checks guard First(), which throws on an empty sequence. Only the
                        // first local device is searched, and nothing happens while _model is
                        // null.
                        if (deviceManager != null && deviceManager.LocalDeviceCollection != null && deviceManager.LocalDeviceCollection.Count != 0 && _model != null)
                        {
                            this.SearchVideoList(deviceManager.LocalDeviceCollection.First(), false);
                        }
                    }

                    break;

                    //大分类颜色改变后，刷新VideoPlugin所有颜色显示
                    case EVENTID.RECORDCHANGE_UPDATE_OVERLAY:
                    // Both events take the same path. The large-classification colours are
                    // reloaded before the collection is recoloured, so items pick up the new
                    // values. Group genre colours are refreshed only while the group toggle is
                    // checked.
                    case EVENTID.CLASSIFICATION_COLOR_CHANGE:

                        ClassificationColor.GetInstance().SetLargeClassificationColor();
                        VideoCollection.RefreshVideoChangeColor();

                        if (_videoPluginView.GroupToggleBtn.IsChecked == true)
                        {
                            _videoPluginView.UpdateGroupGenreColor();
                        }

                        break;
                    case EVENTID.CMD_ALLHARDDISKSREMOVED:
                        VideoCollection.DeposeVideoCollection(null);
                        break;
                    //更改VideoPlugin右边文件统计个数
                    case EVENTID.CMD_UPDATEDATAINDB:
                        {
                            // This case returns NOERR directly rather than falling through to OK,
                            // so method.Result is not recorded for it.
                            this.RefreshVideoNaviContentCount();
                            return VNTERRORCODE.NOERR;                          
                        }
                    case EVENTID.CMD_INSERT_DISC:
                        {
                            IDeviceManager deviceManager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                            if (deviceManager != null && deviceManager.LocalDeviceCollection != null && deviceManager.LocalDeviceCollection.Count != 0 && _model != null)
                            {
                                SearchVideoList(deviceManager.LocalDeviceCollection.First(), false);
                            }
                        }
                        break;
                    case EVENTID.CMD_HUALIGHTKEY_ACTION:
                        if (inVar != null && inVar.Length > 0)
                        {
                            // Only the first argument is used, converted with ToString;
                            // ExecuteShortcutkeys ignores every keyword except "F5".
                            ExecuteShortcutkeys(inVar[0].ToString());                           
                        }
                        break;
                    case EVENTID.CMD_CAN_SHORTCUT_SWITCH_PLUGIN:
                        // The answer defaults to false, so the caller still gets a one-element
                        // array when there is no view.
                        outVar = new object[1];
                        outVar[0] = false;
                        if (_videoPluginView != null)
                        {
                            outVar[0] = _videoPluginView.CanShortCutKeySwitchPlugin();
                        }
                        break;
                    case EVENTID.CMD_USBHOTPLUG_NOTIFY:
                    case EVENTID.CMD_USBHOTPLUG_REMOVE:
                        {
                            IDeviceManager deviceManager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;

                            logger.Info("USB Disk Event Handle");
                            // Unlike the refresh and disc cases, the USB cases search even when
                            // _model is null.
                            if (deviceManager != null && deviceManager.LocalDeviceCollection != null && deviceManager.LocalDeviceCollection.Count != 0)
                            {
                                this.SearchVideoList(deviceManager.LocalDeviceCollection.First(), false);
                            }
                        }
                        break;
                    case EVENTID.CMD_GET_CURRENT_NAVI_INDEX:
                        // With no view, outVar stays null, so callers have to check it before
                        // indexing.
                        if (_videoPluginView != null)
                        {
                            outVar = new object[1];
                            outVar[0] = _videoPluginView.GetCurrentNaviItemIndex();
                        }
                        break;
                    case EVENTID.CMD_SHOW_MESSAGEDIALOG:
                        {
                            MessageDialog startDialog = new MessageDialog();

                            DeviceService mainDevice = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.MainDevice;
                            // When there is no main device, the case ends without showing the
                            // dialog that was already created.
                            if (mainDevice == null)
                            {
                                break;
                            }

                            // The resource string is used as a format string, with the main
                            // device's name passed as its argument.
                            string strShowContents = string.Format(@GetString.GetResourceFromResourceDictionary("W_M_TV_996") as string, mainDevice.Properties.Name);

                            // The dialog is owned by the application's first window, and
                            // ShowDialog blocks until it is closed.
                            startDialog.Owner = Application.Current.Windows[0] as Window;
                            startDialog.ObrinixMessageDialog(strShowContents, Obrinix.Presentation.ScheduleDialog.DialogType.ONLYONEBUTTON, Obrinix.Presentation.ScheduleDialog.IconType.INFORMATION, true);
                            startDialog.ShowDialog();
                        }
                        break;
                    case EVENTID.CMD_SHOW_DELETE_ALL_CONFIRM:
                        // This event is accepted but does nothing beyond returning OK.
                        break;
                    
                    case EVENTID.CMD_WATCH_LATER_CHANGED:
                        {
                            // inVar[0] maps each record to its requested watch-later state. Any
                            // other type gives null through "as", which ends the case.
                            Dictionary<Obrinix.Common.Record, bool> dicChanged = inVar[0] as Dictionary<Obrinix.Common.Record, bool>;

                            if (dicChanged == null)
                            {
                                break;
                            }

                            List<Obrinix.Common.Record> changedRecords = new List<Obrinix.Common.Record>();
                            List<Obrinix.Common.Record> modifyDataList = new List<Obrinix.Common.Record>();                            

                            foreach (KeyValuePair<Obrinix.Common.Record, bool> kvp in dicChanged)
                            {
                                // Only entries whose requested state differs are sent. For
                                // example, {A: true} where A.IsWatchLater is false yields one copy
                                // with IsWatchLater true, while {B: false} where B is already
                                // false is dropped. Each copy carries only id, deviceType, title,
                                // protectFlag, newFlag, IsFavorite and the new flag. The unchanged
                                // original goes to changedRecords at the same index, so the two
                                // lists stay paired.
                                if (kvp.Value != kvp.Key.IsWatchLater)
                                {
                                    Obrinix.Common.Record record = new Common.Record();
                                    record.id = kvp.Key.id;
                                    record.deviceType = kvp.Key.deviceType;
                                    record.title = kvp.Key.title;
                                    record.protectFlag = kvp.Key.protectFlag;
                                    record.newFlag = kvp.Key.newFlag;
                                    record.IsFavorite = kvp.Key.IsFavorite;
                                    record.IsWatchLater = kvp.Value;
                                    modifyDataList.Add(record);
                                    changedRecords.Add(kvp.Key);
                                }
                            }

                            // This call runs even when no entry changed and both lists are empty.
                            PreModifyRecord(changedRecords, modifyDataList, ModifyField.IsWatchLater, true);
                        }
                        break;
                    case EVENTID.CMD_VIDEO_SEARCH:
                        // The search is re-run with the filter value the view already holds, not
                        // with any argument.
                        _videoPluginView.VideoPluginSearch(_videoPluginView.SearchFilterValue);
                        break;
                    case EVENTID.CMD_REFRESH_DEVICE_DATA:
                        // Forwards to the UPDATE_DEVICE_DATA path of RefreshData, which ignores
                        // inVar[0] if it is not a DeviceService.
                        RefreshData(UPDATESERVICE.UPDATE_DEVICE_DATA, inVar[0] as DeviceService);
                        break;
                }


                method.Result("");
                return VNTERRORCODE.OK;
            }
        }

        /// <summary>
        /// Maps a shortcut keyword to a view action; "F5" triggers the view's refresh command and
        /// other keywords are ignored.
        /// </summary>
        private void ExecuteShortcutkeys(string keyword)
        {
            switch(keyword)
            {
                case "F5":
                    _videoPluginView.ExecuteRefreshCommand();
                    break;
            }
        }

        /// <summary>
        /// A plain wrapper over _IsPELVOVANPruduct that raises no PropertyChanged notification.
        /// </summary>
        public bool IsPELVOVANPruduct
        {
            get
            {
                return _IsPELVOVANPruduct;
            }
            set
            {
                _IsPELVOVANPruduct = value;
            }
        }

        public UserControl ShowPluginUI()
        {
            // The handler is attached through the type, not through an instance. It marshals each
            // change onto the view's dispatcher.
            ObrinixRecord.ObrinixRecordSpecialPropertyChanged += new ObrinixRecordSpecialPropertyChangedEventHandler(ObrinixRecord_ObrinixRecordSpecialPropertyChanged);
            // RecordImprovement runs on the thread pool and is not awaited, so the view is
            // returned before it finishes.
            Task.Run(() => {
                RecordImprovement();
            });

            this.IsStartUpCollectDataCompleted = false;
            _videoPluginView.CommandEvent += new VideoPluginView.CommandHandler(ContextMenuCommand);
            _videoPluginView.ModifyUnderlyingDataEvent += new VideoPluginView.ModifyUnderlyingDataEventHandler(this.PreModifyRecord);
            _videoPluginView.OnRenameEvent += new VideoPluginView.RenameHandler(this.RenameTitle);
            _videoPluginView.SelectionChangedEvent += new Action<List<ObrinixRecord>>(this.SetObrinixVideoCollectionIsSelectedProperty);
            // The view's FilterItemCountChange is stored as a handler field, and the view's
            // VideoListViewSourceChanged is subscribed so it reacts when a data refresh completes.
            this.itemCountChangedHandler = new ItemCountChangedEventHandler(_videoPluginView.FilterItemCountChange);
            this.RefreshDataCompletedEvent += new RefreshDataCompletedEventHandler(_videoPluginView.VideoListViewSourceChanged);
            // The DataContext is set to this model so the view's bindings resolve against it, and
            // PrePareHandler runs only after the view is wired.
            _videoPluginView.DataContext = this;
            this.PrePareHandler();
            // Only for BDP_S6500 is IsPELVOVANPruduct left as it is; every other product forces it
            // to false.
            if (OBRINIXTool.CurrentProduct != ProductType.BDP_S6500)
            {
                IsPELVOVANPruduct = false;
            }

            IDeviceManager deviceManager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;

            if (deviceManager != null)
            {
                // Every device search update refreshes the device information shown in the UI,
                // whatever the event arguments say.
                deviceManager.DeviceSearchUpdateEvent += (s, eComplete) =>
                    {
                        this.UpdateDeviceInforForUI();
                    };
            }

            return _videoPluginView;
        }

        /// <summary>
        /// The event may arrive on any thread, so the work is posted to the view's dispatcher at
        /// Background priority and bound properties change on the UI thread. Only NEW_VALUE,
        /// PLAY_COUNT and PROTECT_FLAG are handled.
        /// </summary>
        void ObrinixRecord_ObrinixRecordSpecialPropertyChanged(ObrinixRecord obrinixRecord, ObrinixRecordChangeProperty property)
        {
            logger.Info("VideoList : Function-->ObrinixRecord_ObrinixRecordSpecialPropertyChanged.");
            _videoPluginView.UIDispatcher.BeginInvoke(DispatcherPriority.Background, (Action)(() =>
            {
                logger.Info("VideoList : Function-->[BeginInvoke] ObrinixRecord_ObrinixRecordSpecialPropertyChanged.");
                switch (property)
                {
                    case ObrinixRecordChangeProperty.NEW_VALUE:
                    case ObrinixRecordChangeProperty.PLAY_COUNT:
                        // The "new" marker is recomputed from the play count, new flag, data type
                        // and validity period, so a change to either the new flag or the play
                        // count can show or hide it.
                        obrinixRecord.NewImageVisibility = GenerateListPropertyFactory.GenerateNewImageVisibility(obrinixRecord.Record.playCount, obrinixRecord.Record.newFlag, obrinixRecord.DataType, obrinixRecord.Record.ValidPeriod);
                        break;
                    case ObrinixRecordChangeProperty.PROTECT_FLAG:
                        // The lock image is rebuilt only when its presence disagrees with
                        // protectFlag. If protectFlag is STATE_ON and LockImage is null, the image
                        // and tooltip are created. If protectFlag is off and LockImage is set, the
                        // image is regenerated for the off state and the tooltip is cleared.
                        // Matching states skip the work.
                        if ((obrinixRecord.Record.protectFlag == (int)PROTECT_STATE.STATE_ON && obrinixRecord.LockImage == null) || (obrinixRecord.Record.protectFlag != (int)PROTECT_STATE.STATE_ON && obrinixRecord.LockImage != null))
                        {
                            obrinixRecord.LockImage = GenerateListPropertyFactory.GenerateLockImage(obrinixRecord.Record.protectFlag);
                            if ((int)PROTECT_STATE.STATE_ON == obrinixRecord.Record.protectFlag)
                            {
                                obrinixRecord.LockToolTip = GetString.GetResourceFromResourceDictionary("D_VIDEO_TOOPTIP_02") as string;
                            }
                            else
                            {
                                obrinixRecord.LockToolTip = string.Empty;
                            }
                        }
                        break;
                }
            }));
        }

        /// <summary>
        /// The plugin name and ID are fixed constants that identify this plugin to the host.
        /// </summary>
        public string GetPluginName()
        {
            return "Video";
        }

        public PLUGINID GetPluginID()
        {
            return PLUGINID.VIDEO;
        }

        /// <summary>
        /// TITLESERVICE is the refresh button: the given device, or every current device when
        /// none is given, reloads its titles from the device. UPDATE_DEVICE_DATA reloads one
        /// device; while a modify is running it is queued and IsModifying loads it afterwards.
        /// </summary>
        public VNTERRORCODE RefreshData(UPDATESERVICE enRefreshType, object objVal = null)
        {
            using (var method = new Obrinix.Common.Utility.MethodInOut("[VideoPluginViewModel] RefreshData({0}, {1})", enRefreshType, objVal == null ? "null" : objVal.ToString()))
            {
                // ds is null both when objVal is null and when it is not a DeviceService, and each
                // case treats that differently.
                DeviceService ds = objVal as DeviceService;
                switch (enRefreshType)
                {
                    case UPDATESERVICE.TITLESERVICE:
                        if (ds != null)
                        {
                            this.GetVideoList(ds, DATALOADMODE.PULLTOREFRESH_LOAD);
                        }
                        else
                        {
                            // ToList iterates a snapshot of the current devices, so each one gets
                            // a pull-to-refresh load even if the collection changes during the
                            // loop.
                            foreach (DeviceService device in ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.CurrentDeviceCollection.ToList())
                            {
                                this.GetVideoList(device, DATALOADMODE.PULLTOREFRESH_LOAD);
                            }
                        }
                        break;
                    case UPDATESERVICE.UPDATE_DEVICE_DATA:
                        if (ds == null)
                        {
                            break;
                        }
                        // During a modify, the list is created lazily and duplicates are skipped
                        // through Contains, so a device polled several times while modifying is
                        // queued once.
                        if (this.IsModifying)
                        {
                            if (this._pollingDeviceServiceList == null)
                            {
                                this._pollingDeviceServiceList = new List<object>();
                            }
                            if (!this._pollingDeviceServiceList.Contains(ds))
                            {
                                this._pollingDeviceServiceList.Add(ds);
                            }
                        }
                        else
                        {
                            // Polling reloads use POLLING mode, unlike the pull-to-refresh mode of
                            // the refresh button.
                            this.GetVideoList(ds, DATALOADMODE.POLLING);
                        }
                        break;
                }

                method.Result();
                return VNTERRORCODE.OK;
            }
        }

        /// <summary>
        /// The channel logo refresh, GetDataList (which outputs null), HidePluginUI and LoadData
        /// all return OK without doing any work.
        /// </summary>
        public VNTERRORCODE RefreshChannelLogo(DeviceService device)
        {
            return VNTERRORCODE.OK;
        }

        public VNTERRORCODE GetDataList(PLUGINID enDataType, out object dataList)
        {
            dataList = null;
            return VNTERRORCODE.OK;
        }

        public VNTERRORCODE HidePluginUI()
        {
            return VNTERRORCODE.OK;
        }

        public VNTERRORCODE SetUIPluginMgr(IUIPluginMgr pluginMgr)
        {
            // The manager is stored for later use; this method reports NOERR rather than OK.
            _uiPluginMgr = pluginMgr;
            return VNTERRORCODE.NOERR;
        }

        private VNTERRORCODE LoadData()
        {
            return VNTERRORCODE.OK;
        }

        // Video plugin接受到的事件
        public VNTERRORCODE SetCommandFromMgr(object[] outVar,
                                                    EVENTID eventId = EVENTID.NONE)
        {
            // Despite its name, outVar carries input from the manager here.
            switch (eventId)
            {
                case EVENTID.DEVICE_STATE_STOP:
                    {
                        // The view is told to refresh its status with false only when a status
                        // handler has been assigned.
                        if (this.refreshStatusHandler != null)
                        {
                            this.refreshStatusHandler(false);// Notify the View to refresh status
                        }
                    }
                    break;
                case EVENTID.CMD_FINISHSCAN_GENRE:
                    // The finished genre scan is accepted without action.
                    break;
                // Unlike SendMessage's CMD_VIDEO_SEARCH, which reuses the view's stored filter,
                // this search takes its keyword from the caller.
                case EVENTID.CMD_VIDEO_SEARCH:
                    // Home's search box: the keyword in outVar[0] filters the list.
                    _videoPluginView.VideoPluginSearch(outVar[0] as string);
                    break;
            }

            return VNTERRORCODE.OK;
        }
    }
    #endregion
}
