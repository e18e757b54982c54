/*
 * Dispatches each value change from the settings sheets to its handler, and reads stored settings
 * back for the sheets: the start sheet, devices, remote-control and comment-channel settings, and
 * per-broadcast channel lists. The stored settings are read from _asDataDict, a dictionary keyed
 * by the setting's Type. Several readers also queue default values into _asSavingValueList and set
 * _isFirstSetUp or _isAppSetValueChanged when they find a missing or outdated entry. UpdateValue
 * saves some changes at once through SaveSettingImmediately. It queues the others into
 * _asSavingValueList and _eventRaiseList, which this code only fills and never saves or raises.
 * The comment-channel lists for the combo boxes are rebuilt on the UI dispatcher, either from the
 * service's collection or from the data that arrives later through its Updated event.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using Microsoft.Practices.Prism.Commands;
using Obrinix.Common;
using Obrinix.Common.Utility;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.ComDef.Utility;
using Obrinix.Presentation.SettingMsgBoxDialog;

namespace Obrinix.Presentation.AppSettingPlugin
{
    public partial class AppSettingViewModel
    {

        #region 値の更新

        /// <summary>
        /// プロパティを更新する
        /// </summary>
        /// <param name="valueChanged">カテゴリーと値の情報</param>
        private void UpdateValue(KeyValuePair<AppSettingCategoryID, object> valueChanged)
        {
            LOG.Info("* AppSetting * ViewMode * UpdateValue -> Begin .", this);

            // The value arrives as a plain object, and each handler reads it in its own way. A
            // category not listed here falls to the default branch and changes nothing, though the
            // Begin and End log lines are still written.
            switch (valueChanged.Key)
            {
                case AppSettingCategoryID.AppSet_MainDevice:

                    // The main device value is updated first, and the stored channel setting
                    // values are deleted after it. Both happen for every main-device change.
                    UpdateMainDeviceValue(valueChanged.Value);
                    DeleteChannelSettingValue();
                    break;

                case AppSettingCategoryID.AppSet_AreaSet:

                    UpdateAreaSetValue(valueChanged.Value);
                    break;

                case AppSettingCategoryID.AppSet_AppStart:

                    UpdateStartViewValue(valueChanged.Value);
                    break;

                case AppSettingCategoryID.AppSet_3dView:                    
                 
                    Update3DBackGroundValue(valueChanged.Value);
                    break;

                case AppSettingCategoryID.AppSet_QualityView:
             
                    UpdateViewQualityValue(valueChanged.Value);
                    break;

                case AppSettingCategoryID.AppSet_GetAgeLimit_EPG:

                    UpdateGetAgeLimitEPGValue(valueChanged.Value);
                    break;

                case AppSettingCategoryID.AppSet_GetInterestedEPG:

                    UpdateGetInterestedEPGMarkValue(valueChanged.Value);
                    break;

                case AppSettingCategoryID.AppSet_GetMySearchKeyWord:

                    UpdateGetMySearchEPGMarkValue(valueChanged.Value);
                    break;

                case AppSettingCategoryID.AppSet_TalleLix_Account:

                    UpdateTalleLixAccountValue(valueChanged.Value);
                    break;

                case AppSettingCategoryID.AppSet_TalleLix_Password:

                    UpdateTalleLixPasswordValue(valueChanged.Value);
                    break;

                // Both the settings-sheet key and the player-play key go to the same state
                // handler, so that handler cannot tell which of them was sent.
                case AppSettingCategoryID.AppSet_NicoNicoPlayer:
                case AppSettingCategoryID.NicoNicoPlayerPlay:

                    UpdateNicoNicoPlayerState(valueChanged.Value);
                    break;

                case AppSettingCategoryID.AppSet_AppFront:

                    UpdateAppFrontValue(valueChanged.Value);
                    break;

                case AppSettingCategoryID.AppSet_AppFullScreenFront:

                    UpdateAppFrontFullScreenValue(valueChanged.Value);
                    break;

                case AppSettingCategoryID.AppSetPopEPGExceptString:

                    UpdateAppPopEPGExceptString(valueChanged.Value);
                    break;

                case AppSettingCategoryID.AppSet_MiniWindowAppFront:

                    UpdateAppFrontMiniValue(valueChanged.Value);
                    break;

                case AppSettingCategoryID.AppSet_LiveMouseControlMini:

                    updateAppLiveMouseControlMiniValue(valueChanged.Value);

                    LOG.Info("* AppSetting * ViewMode * UpdateValue LiveMouseControlMiniChanged", this);
                    break;

                case AppSettingCategoryID.AppSet_SceneSearchRememberLastScene:
                    updateAppSceneSearchValue(valueChanged.Value);
                    LOG.Info("* AppSetting * ViewMode * UpdateValue SceneSearch", this);
                    break;

                case AppSettingCategoryID.AppSet_ISSceneSearchIsPlayStop:

                    updateAppSceneSearchIsPlayValue(valueChanged.Value);
                    LOG.Info("* AppSetting * ViewMode * UpdateValue SceneSearchIsPlayStop", this);
                    break;

                case AppSettingCategoryID.AppSet_ISCurrentEPGRemember:

                    updateAppCurrentEPGValue(valueChanged.Value);

                    LOG.Info("* AppSetting * ViewMode * UpdateValue CurrentEPG", this);
                    break;

                case AppSettingCategoryID.AppSet_ISSearchHistoryRemember:
                    updateISSearchHistoryRememberValue(valueChanged.Value);
                    LOG.Info("* AppSetting * ViewMode * UpdateValue ISSearchHistoryRemember", this);

                    break;

                case AppSettingCategoryID.AppSet_ISSearchHistoryDelete:
                    updateISSearchHistoryDeleteValue(valueChanged.Value);
                    LOG.Info("* AppSetting * ViewMode * UpdateValue ISSearchHistoryDelete", this);
                    break;

                case AppSettingCategoryID.AppSet_LiveBufferSize:

                    // The MethodInOut scope is disposed when the using block ends, even if the
                    // update throws. ml.Result is reached only when UpdateLiveBufferSizeValue
                    // returns normally.
                    using (var ml = new MethodInOut("[223391][AppSettingViewModel] UpdateValue() - AppSettingCategoryID.AppSet_LiveBufferSize"))
                    {
                        UpdateLiveBufferSizeValue(valueChanged.Value);
                        ml.Result("");
                    }
                    break;

                case AppSettingCategoryID.AppSet_DXVASetValue:

                    UpdateAppDXVAValue(valueChanged.Value);
                    break;

                case AppSettingCategoryID.AppSet_SetSubTitleJimakuLanguageValue:

                    UpdateJimakuLanguageValue(valueChanged.Value);
                    break;

                case AppSettingCategoryID.AppSet_SetSubTitleLanguageValue:

                    UpdateSubTitleLanguageValue(valueChanged.Value);
                    break;

                case AppSettingCategoryID.AppSet_ts_replay:

                    UpdateAppRePlayValue(valueChanged.Value);
                    break;

                case AppSettingCategoryID.AppSet_ts_fast_next_time:

                    UpdateForwardTimeValue(valueChanged.Value);
                    break;

                case AppSettingCategoryID.AppSet_ts_fast_prev_time:

                    UpdateRewindTimeValue(valueChanged.Value);
                    break;

                case AppSettingCategoryID.AppSet_IsDisplayStationName:

                    UpdateChannelIsDisplayValue(valueChanged.Value);
                    break;

                case AppSettingCategoryID.AppSet_HDDStore:

                    UpdateHDDCategoryValue(valueChanged.Value);
                    break;

                case AppSettingCategoryID.AppSet_RecordMode:

                    UpdateRecordModeValue(valueChanged.Value);
                    break;

                case AppSettingCategoryID.AppSet_ExportPath:

                    UpdateExportFilePathValue(valueChanged.Value);
                    break;

                case AppSettingCategoryID.AppSet_BD_DVD_Export:

                    UpdateBDDVDExport(valueChanged.Value);
                    break;

                case AppSettingCategoryID.AppSet_StartVersionCheck:

                    UpdateStartVersionCheckValue(valueChanged.Value);
                    break;

                case AppSettingCategoryID.AppSet_SelectVoiceFormat:

                    UpdateVoiceFormatValue(valueChanged.Value);
                    break;

                // Both sort-type keys share one handler and only the value is passed, so the
                // handler gets no hint of which sheet's sort changed.
                case AppSettingCategoryID.AppSet_SceneGenreSortTypeChanged:
                case AppSettingCategoryID.AppSet_LiveEvaGenreSortTypeChanged:

                    UpdateVideoContentSortValue(valueChanged.Value);
                    break;

                case AppSettingCategoryID.AppSet_AppAutoLunch:

                    UpdateAppAutoLunchValue(valueChanged.Value);
                    break;

                case AppSettingCategoryID.AppSet_HighlightGenreColor:

                    // Unlike the other handlers, this one also receives the category key along
                    // with the value.
                    UpdateGenreColorChangedValue(valueChanged.Value , valueChanged.Key);
                    break;

                case AppSettingCategoryID.AppSet_FitToAreaGenreColor:

                    UpdateGenreColorFitAreaValue(valueChanged.Value);
                    break;

                case AppSettingCategoryID.AppSet_RecordEnableNotice:

                    // SaveSettingImmediately takes a list, so the single value is wrapped in a
                    // one-item list. It is saved now, unlike the queued categories further down,
                    // and the event is raised only after the save call returns.
                    List<object> list = new List<object>();
                    list.Add(valueChanged.Value);
                    SaveSettingImmediately(list);
                    RaiseEvent(AppSettingValueChanged.AppSetChanged_SendRecoderEnableNotice);
                    break;
                case AppSettingCategoryID.AppSet_ChgVideoNotice:
                    // This value is saved at once like the one above, but no change event is
                    // raised for it.
                    List<object> videoNoticeList = new List<object>();
                    videoNoticeList.Add(valueChanged.Value);
                    SaveSettingImmediately(videoNoticeList);
                    break;

                case AppSettingCategoryID.AppSet_LiveMouseControl:

                    // The value must be a boxed bool: a null or any other type makes the unboxing
                    // cast throw. The setter on the settings manager runs only when the value
                    // actually differs.
                    if(AppSettingMgr.GetInstance().LiveMouseControl != (bool)valueChanged.Value)
                        AppSettingMgr.GetInstance().LiveMouseControl = (bool)valueChanged.Value;
                    break;

                case AppSettingCategoryID.AppSet_IsPlayFlickControl:

                    // This uses the same compare-then-assign pattern, with the same requirement
                    // that the value is a boxed bool.
                    if (AppSettingMgr.GetInstance().IsPlayFlickControl != (bool)valueChanged.Value)
                        AppSettingMgr.GetInstance().IsPlayFlickControl = (bool)valueChanged.Value;
                    break;

                case AppSettingCategoryID.AppSet_RemoteControlChannelUpDown:

                    UpdateChannelRemoteControlValue(valueChanged.Value);
                    LOG.Info("* AppSetting * ViewMode * UpdateValue RemoteControl", this);
                    break;

                // Three separate keys, from the sheet and from the player service, all go to one
                // handler with only the value.
                case AppSettingCategoryID.AppSet_NicoNicoChannel:
                case AppSettingCategoryID.NicoNicoPlayerService:
                case AppSettingCategoryID.NicoNicoChannelSetting:
                    UpdateChannelNicoNicoSetValue(valueChanged.Value);
         
                    LOG.Info("* AppSetting * ViewMode * UpdateValue NicoNicoChannel",this);
                    break;

                case AppSettingCategoryID.AppSet_MyChannelGroup:

                    UpdateMyChannelValue(valueChanged.Value);
                    break;

                case AppSettingCategoryID.AppSet_MinWindowSizeChg:
                 
                    updateMiniWindowSize(valueChanged.Value);
                    LOG.Info("* AppSetting * ViewMode * UpdateValue MiniWindow Size Changed", this);
                    break;

                case AppSettingCategoryID.AppSet_AudioSoundNotice:

                    // The muted-notice value is saved at once, and then its event is raised so
                    // listeners can react to the stored value.
                    List<object> audioSoundNoticeList = new List<object>();
                    audioSoundNoticeList.Add(valueChanged.Value);
                    SaveSettingImmediately(audioSoundNoticeList);
                    RaiseEvent(AppSettingValueChanged.AppSetChanged_SendMutedNotice);
                    break;

                case AppSettingCategoryID.AppSet_AppNoticeSound:

                    // The notice sound is saved at once, with no event raised.
                    List<object> noticeSoundList = new List<object>();
                    noticeSoundList.Add(valueChanged.Value);
                    SaveSettingImmediately(noticeSoundList);
                    break;

                case AppSettingCategoryID.AppSet_AppNoticeLocation:

                    // The location is saved first and the size-and-location event is raised after
                    // it. A handler of that event therefore finds the new location already stored.
                    List<object> noticeLocationList = new List<object>();
                    noticeLocationList.Add(valueChanged.Value);
                    SaveSettingImmediately(noticeLocationList);
                    RaiseEvent(AppSettingValueChanged.AppSetChanged_SendNoticeSizeAndLocation);
                    break;

                case AppSettingCategoryID.AppSet_AppNoticeSize:

                    // This follows the same save-then-raise order, with the size-only event.
                    List<object> noticeSizeList = new List<object>();
                    noticeSizeList.Add(valueChanged.Value);
                    SaveSettingImmediately(noticeSizeList);
                    RaiseEvent(AppSettingValueChanged.AppSetChanged_SendNoticeSize);
                    break;

                case AppSettingCategoryID.AppSet_CommonNoticeDisplaySec:

                    // The display time in seconds is saved, then its own event is raised.
                    List<object> noticeDisplaySecList = new List<object>();
                    noticeDisplaySecList.Add(valueChanged.Value);
                    SaveSettingImmediately(noticeDisplaySecList);
                    RaiseEvent(AppSettingValueChanged.AppSetChanged_SendNoticeDisplayTime);
                    break;

                case AppSettingCategoryID.AppSet_OSDNotice:
                    applyOSDNoticeValue(valueChanged.Value);
                    break;

                case AppSettingCategoryID.AppSet_ApplicationTheme:
                    UpdateThemeValue(valueChanged.Value);
                    break;

                case AppSettingCategoryID.AppSet_PlayerOpacity:
                    UpdatePlayerOpacityValue(valueChanged.Value);
                    break;

                case AppSettingCategoryID.AppSet_SearchScope:
                    UpdateSearchScope(valueChanged.Value);
                    break;

                case AppSettingCategoryID.AppSet_keyword_link:
                    UpdateKeyWordLink(valueChanged.Value);
                    break;

                // The My Search sheet's sort order, the recommended-recording sheet's popular
                // programmes' sort order and the video sheet's opacity: saved, and raised for the
                // panels, which read them back from the settings.
                case AppSettingCategoryID.MySearchSortSetting:
                    // From here on, values are not saved here. Each value is appended to
                    // _asSavingValueList and its event to _eventRaiseList, in the order the
                    // changes arrive. Two changes to the same category add two entries.
                    _asSavingValueList.Add(valueChanged.Value);
                    _eventRaiseList.Add(AppSettingValueChanged.MySearchSortModeChanged);
                    break;

                case AppSettingCategoryID.APPMAIN_POPEPG_SORTMODE:
                    _asSavingValueList.Add(valueChanged.Value);
                    _eventRaiseList.Add(AppSettingValueChanged.PopEPGSortModeChanged);
                    break;

                case AppSettingCategoryID.OPACITYVALUE:
                    _asSavingValueList.Add(valueChanged.Value);
                    _eventRaiseList.Add(AppSettingValueChanged.OpacityChanged);
                    break;

                // The programme list sheet's font size and viewing-age limit, and the My Search
                // sheet's conditions, saved with their time lengths: saved and raised likewise.
                case AppSettingCategoryID.FONTSIZE:
                    // The font size is queued with its own event, like the sort and opacity values
                    // above.
                    _asSavingValueList.Add(valueChanged.Value);
                    _eventRaiseList.Add(AppSettingValueChanged.FontSizeChanged);
                    break;

                case AppSettingCategoryID.EPGLIST_LIMITVIEWING:
                    _asSavingValueList.Add(valueChanged.Value);
                    _eventRaiseList.Add(AppSettingValueChanged.LimitAgeChanged);
                    break;

                case AppSettingCategoryID.MySearchSetting:
                    _asSavingValueList.Add(valueChanged.Value);
                    _eventRaiseList.Add(AppSettingValueChanged.SetMySearch);
                    break;

                // The item setting is queued for saving, but no event is queued for it.
                case AppSettingCategoryID.MySearchItemSetting:
                    _asSavingValueList.Add(valueChanged.Value);
                    break;

                // Unknown categories are ignored without logging which key arrived.
                default:
                    break;
            }

            LOG.Info("* AppSetting * ViewMode * UpdateValue -> End .", this);
        }

        #endregion

        #region 設定値取得


        /// <summary>
        /// アプリケーションの自動起動の設定値を返す。
        /// </summary>
        /// <param name="strDelay">起動遅延の設定値</param>
        public bool GetAppAutoStart(out string strDelay)
        {
            LOG.Info("* AppSetting * ViewMode * GetAppAutoStart.", this);

            // The delay is returned through strDelay, and the bool result comes straight from the
            // model.
            return _asModel.GetApplicationAutoStart(out strDelay);
        }

        /// <summary>
        /// アプリケーション開始後のデフォルト表示シートを返す。
        /// </summary>
        /// <returns>画面識別ID</returns>
        public AppStartViewID GetAppStartSheet()
        {
            LOG.Info("* AppSetting * ViewMode * GetAppStartSheet ID -> Begin", this);

            // Schedule is the result whenever no usable start-page entry is found, including when
            // _asDataDict is null.
            AppStartViewID appStartSheetID = AppStartViewID.Schedule;

            if (_asDataDict != null)
            {
                // _asDataDict is scanned for the entry whose key is the AppSettingStartPage type.
                // Only that entry matters, and the loop stops once it has been handled.
                foreach (var item in _asDataDict)
                {
                    if (item.Key == typeof(AppSettingStartPage))
                    {
                        // This is a direct cast, not an as-cast, so an entry of another type under
                        // this key throws instead of falling back to the default.
                        AppSettingStartPage value = (AppSettingStartPage)item.Value;

                        if (value != null)
                        {
                            appStartSheetID = value.AppStartIndex;
                            break;
                        }
                        else
                        {
                            // The key exists but its value is null. A start page set to the
                            // Schedule default is queued for saving and _isFirstSetUp is raised.
                            // If the key is absent altogether, nothing is queued.
                            AppSettingStartPage setValue = new AppSettingStartPage();
                            setValue.AppStartIndex = appStartSheetID;
                            _asSavingValueList.Add(setValue);
                            _isFirstSetUp = true;
                            break;
                        }
                    }
                }
            }

            LOG.Info("* AppSetting * ViewMode * GetAppStartSheet ID -> End", this);

            return appStartSheetID;
        }

        /// <summary>
        /// 視聴中のデバイス一覧情報を返す。
        /// </summary>
        /// <returns>デバイス情報リスト</returns>
        public Dictionary<string, string> GetDeviceServiceList()
        {
            LOG.Info("* AppSetting * ViewMode * GetDeviceServiceList -> Begin", this);

            // The result stays an empty dictionary when no device list is stored or the stored
            // entry is null.
            Dictionary<string, string> deviceInfos = new Dictionary<string, string>();

            if (_asDataDict != null)
            {
                foreach (var item in _asDataDict)
                {
                    if (item.Key == typeof(DeviceServiceList))
                    {
                        DeviceServiceList value = item.Value as DeviceServiceList;
                        if (value != null)
                        {
                            // The stored DeviceList itself is returned, not a copy. The index
                            // helpers below copy it into a new dictionary before they enumerate
                            // it.
                            deviceInfos = value.DeviceList;
                            break;
                        }
                    }
                }
            }

            LOG.Info("* AppSetting * ViewMode * GetDeviceServiceList -> End", this);

            return deviceInfos;
        }

        /// <summary>
        /// 視聴を行なうメインデバイスを返す。（設定なしの場合、初期値を返す）
        /// </summary>
        /// <returns>MainDeviceService</returns>
        public MainDeviceService GetMainDeviceService()
        {
            LOG.Info("* AppSetting * ViewMode * GetMainDeviceService -> Begin", this);

            // The default instance makes the result non-null in every case: no dictionary, no
            // entry, or a null entry.
            MainDeviceService returnValue = new MainDeviceService();
            if (_asDataDict != null)
            {
                foreach (var item in _asDataDict)
                {
                    if (item.Key == typeof(MainDeviceService))
                    {
                        MainDeviceService value = item.Value as MainDeviceService;
                        if (value == null) break;
                        returnValue = value;
                        break;
                    }
                }
            }

            LOG.Info("* AppSetting * ViewMode * GetMainDeviceService -> End", this);

            return returnValue;
        }

        /// <summary>
        /// 視聴を行なうメインデバイスのデバイス一覧情報内のIndexを返す。
        /// </summary>
        /// <returns>デバイス情報リストのIndex番号</returns>
        public int GetMainDeviceIndexFromDeviceList()
        {
            LOG.Info("* AppSetting * ViewMode * GetMainDeviceIndexFromDeviceList -> Begin", this);

            // The index is counted in the order the copied device list enumerates its keys. It is
            // 0 when nothing matches or the list is empty.
            int mainDeviceIndex = 0;
            Dictionary<string, string> deviceInfos = new Dictionary<string, string>(GetDeviceServiceList());
            MainDeviceService mainDeviceInfo = GetMainDeviceService();

            if (deviceInfos != null && deviceInfos.Count > 0 && mainDeviceInfo != null)
            {
                int curRow = 0;
                foreach (var item in deviceInfos)
                {
                    // The loop does not stop at a match, so the last matching key wins. For
                    // example, with keys A, B, C and main ID B, curRow is 1 at the match and 1 is
                    // returned. With main ID D, 0 is returned.
                    if (item.Key.Equals(mainDeviceInfo.MainDeviceServiceID))
                    {
                        mainDeviceIndex = curRow;
                    }
                    curRow++;
                }
            }

            LOG.Info("* AppSetting * ViewMode * GetMainDeviceIndexFromDeviceList -> End", this);

            return mainDeviceIndex;
        }

        /// <summary>
        /// 録画を行うデバイスを返す。
        /// </summary>
        /// <param name="recordDevice">録画デバイス情報</param>
        /// <returns>設定値がある場合はTrue</returns>
        [Obsolete("Record device strategy changed.")]
        public bool GetRecordDeviceService(out AppSettingRecordDevice recordDevice)
        {
            LOG.Info("* AppSetting * ViewMode * GetRecordDeviceService -> Begin", this);

            // recordDevice is always assigned a new instance first, so callers receive a non-null
            // out value even when nothing is stored.
            bool isHaveSetValue = false;
            recordDevice = new AppSettingRecordDevice();

            if (_asDataDict != null)
            {
                foreach (var item in _asDataDict)
                {
                    if (item.Key == typeof(AppSettingRecordDevice))
                    {
                        AppSettingRecordDevice value = item.Value as AppSettingRecordDevice;
                        if (value != null)
                        {
                            // The stored device ID may be rewritten and queued for saving before
                            // it is returned.
                            CheckRecordDeviceChanged(value);
                            recordDevice = value;
                            isHaveSetValue = true;
                            break;
                        }
                        else
                        {
                            // The key is present with a null value. The main device's ID is copied
                            // into the new record device, which is queued for saving, and
                            // _isFirstSetUp is set. If the key is absent, false is returned with
                            // an empty record device.
                            isHaveSetValue = AddMainDeviceToRecordDevice(recordDevice);
                            _asSavingValueList.Add(recordDevice);
                            _isFirstSetUp = true;
                            break;

                        }
                    }
                }
            }
            LOG.Info("* AppSetting * ViewMode * GetRecordDeviceService -> End", this);

            return isHaveSetValue;
        }

        /// <summary>
        /// 録画を行うデバイスのデバイス一覧情報内のIndexを返す。
        /// </summary>
        /// <returns>デバイス情報リストのIndex番号</returns>
        [Obsolete("Do Not Call this Method.")]
        public int GetRecordDeviceIndexFromDeviceList()
        {
            int recordDeviceIndex = 0;
            AppSettingRecordDevice recordDeviceInfo = null;
            // GetRecordDeviceService always assigns its out parameter, so recordDeviceInfo is
            // non-null after this call.
            GetRecordDeviceService(out recordDeviceInfo);
            Dictionary<string, string> deviceInfos = new Dictionary<string, string>(GetDeviceServiceList());

            if (deviceInfos != null && deviceInfos.Count > 0 && recordDeviceInfo != null)
            {
                int curRow = 0;
                foreach (var item in deviceInfos)
                {
                    // Unlike the main-device version, this loop stops at the first match.
                    if (item.Key.Equals(recordDeviceInfo.RDSID))
                    {
                        recordDeviceIndex = curRow;
                        break;
                    }
                    curRow++;
                }
            }

            return recordDeviceIndex;
        }



        /// <summary>
        /// 対応していないデバイスを設定していた場合、対応しているデバイスのＩＤを設定する。(保存しなおす場合のみ)
        /// </summary>
        /// <returns>常にTrue</returns>
        private bool CheckRecordDeviceChanged(AppSettingRecordDevice dbRecordDevice)
        {
            // Nothing sets this to false, so the method returns true on every path that completes.
            bool allOK = true;

            Dictionary<string, string> deviceInfos = new Dictionary<string, string>(GetDeviceServiceList());

            if (deviceInfos != null)
            {
                foreach (var item in deviceInfos)
                {
                    // The stored ID is looked up as a key of the device list, and that entry's
                    // value becomes the new ID. For example, with RDSID "X" and an entry X→Y,
                    // RDSID becomes "Y" and the record device is queued. With an entry X→X,
                    // nothing changes.
                    if (dbRecordDevice.RDSID.Equals(item.Key))
                    {

                        if (dbRecordDevice.RDSID.Equals(item.Value))
                        {
                            break;
                        }
                        // The changed record device is queued for saving, and
                        // _isAppSetValueChanged tells later code that a setting was altered. The
                        // loop then stops at this entry.
                        dbRecordDevice.RDSID = item.Value;
                        _asSavingValueList.Add(dbRecordDevice);
                        _isAppSetValueChanged = true;
                        break;
                    }
                }
            }
            return allOK;
        }

        /// <summary>
        /// Fills the record device's ID from the main device and reports whether it did so.
        /// </summary>
        private bool AddMainDeviceToRecordDevice(AppSettingRecordDevice recordDevice)
        {
            bool isHaveSetValue = false;

            MainDeviceService mainDevice = new MainDeviceService();
            // GetMainDeviceService never returns null, so the ID is always copied and true is
            // returned. The instance created just above is replaced at once.
            mainDevice = GetMainDeviceService();
            if (mainDevice != null)
            {
                recordDevice.RDSID = mainDevice.MainDeviceServiceID;
                isHaveSetValue = true;
            }

            return isHaveSetValue;
        }

        #endregion

        #region [Chennel Settings Method Private]

        /// <summary>
        /// リモートコントロールのチャンネルアップ、ダウンの機能に関する設定値を返す
        /// </summary>
        /// <returns>[種別ID、　ボタン識別ID・チャンネルアップ、ダウンに与えられる変数]</returns>
        public Dictionary<BroadcastingType, Dictionary<DigitalKey, int>> GetRemoteControlSettingValue()
        {
            // The result is null when the manager has no remote-control setting or holds a value
            // of another type. Callers must check for null.
            Dictionary<BroadcastingType, Dictionary<DigitalKey, int>> result = null;
            object output = null;
            // The value is fetched from the settings manager singleton, not from _asDataDict.
            AppSettingMgr.GetInstance().GetSettingValue(SettingPropertyKey.AppRemoteControlSetting, out output);
            if (output != null)
            {
                AppRemoteControlSetting value = output as AppRemoteControlSetting;
                if (value != null)
                {
                    result = value.RC;
                }
            }
            return result;
        }
        #endregion

        #region [NicoNico Channel Setting Method]
        /// <summary>
        /// ニコニコチャンネルの設定読み込み
        /// </summary>
        /// <returns></returns>
        public Dictionary<BroadcastingType, Dictionary<int, NicoNicoChannelNumber>> GetNicoNicoChannelSettingValue()
        {
            // This is null under the same conditions as the remote-control reader: the setting is
            // missing or is not an AppNicoNicoChannelSetting.
            Dictionary<BroadcastingType, Dictionary<int, NicoNicoChannelNumber>> result = null;
            object output = null;
            AppSettingMgr.GetInstance().GetSettingValue(SettingPropertyKey.AppNicoNicoChannelSetting, out output);
            if (output != null)
            {
                AppNicoNicoChannelSetting value = output as AppNicoNicoChannelSetting;
                if (value != null)
                {
                    result = value.NNC;
                }
            }
            return result;
        }
        /// <summary>
        /// 旧形式のニコニコチャンネル設定を変換して保存する
        /// </summary>
        /// <returns></returns>
        private Dictionary<BroadcastingType, Dictionary<int, string>> ConvertOldNicoChannel2NicoChannel(Dictionary<BroadcastingType, Dictionary<int, NicoNicoChannelNumber>> dic)
        {
            // Converts the old enum-based channel map into a title map, saves the result, and
            // removes the old setting type.
            Dictionary<BroadcastingType, Dictionary<int, string>> result = new Dictionary<BroadcastingType, Dictionary<int, string>>();
            // Only the terrestrial digital entry is converted. Other broadcast types in dic are
            // not carried over. A missing or null terrestrial entry skips the save and delete.
            if (dic.ContainsKey(BroadcastingType.BROADCASTING_TYPE_CH_T_DIGITAL) && dic[BroadcastingType.BROADCASTING_TYPE_CH_T_DIGITAL] != null)
            {
                Dictionary<int, string> temp = new Dictionary<int, string>();
                foreach (var item in dic[BroadcastingType.BROADCASTING_TYPE_CH_T_DIGITAL])
                {
                    // Each channel slot keeps its key, and the enum value is replaced by a fixed
                    // title string. Enum values not listed here are dropped, so their slots are
                    // absent from temp.
                    switch (item.Value)
                    {
                        case NicoNicoChannelNumber.TD_NHK_GENERAL://1
                            temp.Add(item.Key, "NHK 総合");
                            break;
                        case NicoNicoChannelNumber.TD_NHK_EDUCATIONAL://2
                            temp.Add(item.Key, "Eテレ");
                            break;
                        case NicoNicoChannelNumber.TD_NTV://4
                            temp.Add(item.Key, "日本テレビ");
                            break;
                        case NicoNicoChannelNumber.TD_ANN://5
                            temp.Add(item.Key, "テレビ朝日");
                            break;
                        case NicoNicoChannelNumber.TD_TBS://6
                            temp.Add(item.Key, "TBS テレビ");
                            break;
                        case NicoNicoChannelNumber.TD_WOWOW://7
                            temp.Add(item.Key, "テレビ東京");
                            break;
                        case NicoNicoChannelNumber.TD_FUJI://8
                            temp.Add(item.Key, "フジテレビ");
                            break;
                        case NicoNicoChannelNumber.TD_MBS://9
                            temp.Add(item.Key, "TOKYO MX");
                            break;
                        case NicoNicoChannelNumber.TD_OX://10
                            temp.Add(item.Key, "テレ玉");
                            break;
                        case NicoNicoChannelNumber.TD_BS_JAPAN://11
                            temp.Add(item.Key, "tvk");
                            break;
                        case NicoNicoChannelNumber.TD_CTC://12
                            temp.Add(item.Key, "チバテレビ");
                            break;
                    }
                }

                result.Add(BroadcastingType.BROADCASTING_TYPE_CH_T_DIGITAL, temp);

                // The new-form setting is saved before the old AppNicoNicoChannelSetting type is
                // deleted. If the save throws, the old setting has not yet been removed.
                AppNicoChannelSetting tds = new AppNicoChannelSetting();
                tds.ChannelList = result;
                List<object> saveValue = new List<object>();
                saveValue.Add(tds);
                SaveSettingImmediately(saveValue);
                List<Type> deleteType = new List<Type>();
                deleteType.Add(typeof(AppNicoNicoChannelSetting));
                DeleteValue(deleteType);
            }
            // When there is no terrestrial entry to convert, an empty dictionary is returned and
            // nothing is saved or deleted.
            return result;
        }

        public void SetNicoChannelCollectionValue(ObservableCollection<NicoChannel> newNicoChannel = null)
        {
            // The whole rebuild is posted to the UI context at Background priority, because it
            // changes collections the combo boxes are bound to.
            TaskExtension.ExecuteOnUIContext(System.Threading.Tasks.Task.Factory, () =>
            {
                // Both collections are cleared, and a fixed resource entry is placed first. The
                // channels after it therefore start at index 1.
                NicoTDChannelCollection.Clear();
                NicoTDChannelCollection.Add(GetString.GetResourceFromResourceDictionary("D_SET_APP_NICONICOPLAYER_CHANNEL_00"));
                NicoBSChannelCollection.Clear();
                NicoBSChannelCollection.Add(GetString.GetResourceFromResourceDictionary("D_SET_APP_NICONICOPLAYER_CHANNEL_00"));
                ObservableCollection<NicoChannel> tempNicoChannelCollection = new ObservableCollection<NicoChannel>();
                // With no argument, the collection is read from the settings manager. Otherwise
                // the given collection is used as is.
                if (newNicoChannel == null)
                {
                    AppSettingMgr.GetInstance().GetNicoChannelCollection(out tempNicoChannelCollection);
                }
                else
                {
                    tempNicoChannelCollection = newNicoChannel;
                }
                // If the settings manager yields null, only the leading resource entry remains in
                // each collection.
                if (tempNicoChannelCollection != null)
                {
                    // テレビチャンネルで展開
                    foreach (NicoChannel nicochannel in tempNicoChannelCollection)
                    {
                        //テレビの時
                        if (nicochannel.ChannelType == NicoChannelType.TELEVISION)
                        {
                            //空文字の場合
                            if (String.IsNullOrEmpty(nicochannel.ChannelTitle) || nicochannel.ChannelTitle == "")
                            {
                                // An empty title still adds an empty entry, so the later
                                // terrestrial entries keep their positions.
                                NicoTDChannelCollection.Add("");
                                continue;
                            }
                            //チャンネル名・文字列
                            switch (nicochannel.ChannelTitle)
                            {
                                // Each known terrestrial title is shown as a resource string. A
                                // title not matched here adds no entry at all.
                                case "NHK 総合":
                                    NicoTDChannelCollection.Add(GetString.GetResourceFromResourceDictionary("D_SET_APP_NICONICOPLAYER_TDCHANNEL_01"));
                                    break;
                                case "Eテレ":
                                    NicoTDChannelCollection.Add(GetString.GetResourceFromResourceDictionary("D_SET_APP_NICONICOPLAYER_TDCHANNEL_02"));
                                    break;
                                case "日本テレビ":
                                    NicoTDChannelCollection.Add(GetString.GetResourceFromResourceDictionary("D_SET_APP_NICONICOPLAYER_TDCHANNEL_04"));
                                    break;
                                case "テレビ朝日":
                                    NicoTDChannelCollection.Add(GetString.GetResourceFromResourceDictionary("D_SET_APP_NICONICOPLAYER_TDCHANNEL_05"));
                                    break;
                                case "TBS テレビ":
                                    NicoTDChannelCollection.Add(GetString.GetResourceFromResourceDictionary("D_SET_APP_NICONICOPLAYER_TDCHANNEL_06"));
                                    break;
                                case "テレビ東京":
                                    NicoTDChannelCollection.Add(GetString.GetResourceFromResourceDictionary("D_SET_APP_NICONICOPLAYER_TDCHANNEL_07"));
                                    break;
                                case "フジテレビ":
                                    NicoTDChannelCollection.Add(GetString.GetResourceFromResourceDictionary("D_SET_APP_NICONICOPLAYER_TDCHANNEL_08"));
                                    break;
                                case "TOKYO MX":
                                    NicoTDChannelCollection.Add(GetString.GetResourceFromResourceDictionary("D_SET_APP_NICONICOPLAYER_TDCHANNEL_09"));
                                    break;
                                case "テレ玉":
                                    NicoTDChannelCollection.Add(GetString.GetResourceFromResourceDictionary("D_SET_APP_NICONICOPLAYER_TDCHANNEL_10"));
                                    break;
                                case "tvk":
                                    NicoTDChannelCollection.Add(GetString.GetResourceFromResourceDictionary("D_SET_APP_NICONICOPLAYER_TDCHANNEL_11"));
                                    break;
                                case "チバテレビ":
                                    NicoTDChannelCollection.Add(GetString.GetResourceFromResourceDictionary("D_SET_APP_NICONICOPLAYER_TDCHANNEL_12"));
                                    break;
                                default:
                                    break;
                            }
                        }
                        //BSの時
                        else if (nicochannel.ChannelType == NicoChannelType.BS)
                        {
                            // Broadcast-satellite titles are added unchanged, including null or
                            // empty ones.
                            NicoBSChannelCollection.Add(nicochannel.ChannelTitle);
                        }
                    }
                }
            }, DispatcherPriority.Background);
        }
        private void NicoNico_Update(object sender, Obrinix.Common.AsyncEventWithDataArgs<ObservableCollection<NicoChannel>> e)
        {
            // The handler unsubscribes itself on the first non-null data, so it runs once per
            // LoadNicoChannels subscription. Null data leaves it subscribed.
            if (e.Data != null)
            {
                Obrinix.Business.BusinessFactoryGetter.Instance.NicoNico.Updated -= NicoNico_Update;
                // The collection delivered by the event replaces the one the sheet currently
                // shows.
                SetNicoChannelCollectionValue(e.Data);
            }
        }

        /// <summary>
        /// Fills the comment channels the NicoNico sheet's combo boxes list: those the comment
        /// service has given; when it has given none yet, they are fetched and come through
        /// NicoNico_Update.
        /// </summary>
        public void LoadNicoChannels()
        {
            Obrinix.Business.INicoNicoService nico = Obrinix.Business.BusinessFactoryGetter.Instance.NicoNico;
            // The lists are filled at once from whatever the service already holds. If that
            // collection is null, SetNicoChannelCollectionValue falls back to the settings
            // manager's stored channels.
            SetNicoChannelCollectionValue(nico.NicoChannelCollection);
            // CheckNicoChannelExist is checked first, so Count is read only when the collection is
            // non-null.
            if (!CheckNicoChannelExist() || 0 == nico.NicoChannelCollection.Count)
            {
                // The handler is attached before the fetch is started, so a fast Updated event is
                // not missed. The collection is also made non-null before GetNicoChannels runs.
                nico.Updated += NicoNico_Update;
                nico.NicoChannelCollection = nico.NicoChannelCollection ?? new ObservableCollection<NicoChannel>();
                nico.GetNicoChannels();
            }
        }

        public bool CheckNicoChannelExist()
        {
            bool returnValue = false;
            // Count is never negative, so this returns true for any non-null collection, including
            // an empty one.
            if (Obrinix.Business.BusinessFactoryGetter.Instance.NicoNico.NicoChannelCollection != null
                && Obrinix.Business.BusinessFactoryGetter.Instance.NicoNico.NicoChannelCollection.Count >= 0)
            {
                returnValue = true;
            }
            return returnValue;
        }
        #endregion

        #region チャンネルリスト設定情報取得

        /// <summary>
        /// チャンネル設定値が存在するか確認する。
        /// </summary>
        /// <param name="bct">放送波種別</param>
        /// <returns>存在する時はTrue、存在しなきFalse</returns>
        public bool CheckChannelSettingValueExist(BroadcastingType bct)
        {
            // The settings manager answers directly. Neither the cached channel settings nor the
            // _is…ChannelExist flags are consulted.
            return AppSettingMgr.GetInstance().GetAppSettingChannelList(bct);
        }

        /// <summary>
        /// チャンネル設定ファイルからチャンネルリスト情報を取得する
        /// </summary>
        /// <param name="bct">放送波種別</param>
        /// <returns>チャンネルリスト情報</returns>
        public Dictionary<Int32, AppChannelValueItem> GetChannelListSettingValue(BroadcastingType bct)
        {
            Dictionary<Int32, AppChannelValueItem> listChannel = null;

            // Each supported broadcast type passes its own cached settings and its own existence
            // flag. The flag is set by reference in getChannelListSettingValue.
            switch (bct)
            {
                case BroadcastingType.BROADCASTING_TYPE_CH_T_DIGITAL://地上波
                    listChannel = getChannelListSettingValue<AppTDChannelSettings>(bct, _tdChannelSettings, ref _isTDChannelExist);
                    break;
                case BroadcastingType.BROADCASTING_TYPE_CH_BS_DIGITAL://BS
                    listChannel = getChannelListSettingValue<AppBSChannelSettings>(bct, _bsChannelSettings, ref _isBSChannelExist);
                    break;
                case BroadcastingType.BROADCASTING_TYPE_CH_CS110_DIGITAL://ST
                    listChannel = getChannelListSettingValue<AppCSChannelSettings>(bct, _csChannelSettings, ref _isCSChannelExist);
                    break;
                case BroadcastingType.BROADCASTING_TYPE_CH_CS12X_DIGITAL://ST12x
                    listChannel = getChannelListSettingValue<AppCS12xChannelSettings>(bct, _cs12xChannelSettings, ref _isCS12xChannelExist);
                    break;
                case BroadcastingType.BROADCASTING_TYPE_CH_TALLELIX_DIGITAL://HIKARI
                    listChannel = getChannelListSettingValue<AppTalleLixChannelSettings>(bct, _talleLixChannelSettings, ref _isTalleLixChannelExist);
                    break;
            }
            // This never returns null. An unknown broadcast type, or a type with no list anywhere,
            // gives an empty dictionary, and an unknown type also leaves every flag untouched.
            return listChannel ?? new Dictionary<Int32, AppChannelValueItem>();
        }

        /// <summary>
        /// The channel list of one broadcast type: the one received from the device in this
        /// session when there is one, else the one stored in the settings; null when neither
        /// exists. isExist tells whether a list was found.
        /// </summary>
        private Dictionary<Int32, AppChannelValueItem> getChannelListSettingValue<T>(BroadcastingType bct, T channelSettings, ref bool isExist) where T : AppChannelSettings
        {
            // The cached list is used only when it has at least one channel. An empty cached list
            // falls through to the stored settings.
            if (channelSettings != null && channelSettings.CI != null && channelSettings.CI.Count > 0)
            {
                isExist = true;
                return channelSettings.CI;
            }

            object stored = null;
            // The stored entry must be of type T with a non-null CI. An empty stored CI is still
            // returned, and isExist becomes true. For example, a cached CI with 0 items and a
            // stored CI with 0 items returns the stored empty list with isExist set to true.
            if (_asDataDict != null && _asDataDict.TryGetValue(typeof(T), out stored) && stored is T && ((T)stored).CI != null)
            {
                isExist = true;
                return ((T)stored).CI;
            }

            // Neither source had a list, so the flag is cleared and null is returned.
            // GetChannelListSettingValue turns that null into an empty dictionary.
            isExist = false;
            return null;
        }
        #endregion
    }

}
