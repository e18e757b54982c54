/*
 * Manages the settings view model's my-search record, search scope, keyword link, channel lists
 * and the elevated auto-start change. Values are looked up in the cached _asDataDict. When an
 * entry of the requested type is present but holds null, a default is built and either saved at
 * once (my-search) or queued on _asSavingValueList with _isFirstSetUp set (scope, keyword link).
 * Channel lists arrive asynchronously from _asModel: GetChannelList subscribes a one-shot handler
 * that rebuilds per-broadcast channel settings and the my-channel map in GetChannelEventBackValue,
 * queues the not-displayed list, calls SaveSetting and then forwards the result to
 * ChannelListCompleteHandler. DisPlayUACDialog runs the auto-start elevation on a worker task,
 * blocks until it ends, and asks listeners to restore the UI state on failure.
 */
#region

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using Obrinix.Common;
using Obrinix.Common.Utility;
using Obrinix.Presentation.ComDef;
using ObrinixElevateWarpper;

#endregion

namespace Obrinix.Presentation.AppSettingPlugin
{
	public partial class AppSettingViewModel
	{
        #region "パブリックイベント"

        /// <summary>
        /// downlaod ac complete event handler
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<Tuple<DiscMoveInterface.ACKeyDetectAndDownloadResultEnum, AsyncEventWithNoDataArgs>>> DownLoadAsKeyComplete;

        #endregion

        #region " Private Methods "

        /// <summary>
        /// create mysearch default info
        /// </summary>
        /// <param name="recordObject">record objct</param>
        private void CreateMySearchDefaultObject(ref AppSetMySearchRecord recordObject)
        {
            // Replaces whatever the caller passed; the ref parameter is what lets the caller's
            // variable receive the new record.
            recordObject = new AppSetMySearchRecord();

            recordObject.SearchRecord = new Dictionary<AppSetMySearchRecordEnum, AppSetMySearchSearchInfo>();

            recordObject.SettingChangedList = new List<AppSetMySearchRecordEnum>();

            // Builds one entry for each of the four keys 0 through 3 cast to
            // AppSetMySearchRecordEnum, and lists every key in SettingChangedList so all four
            // slots count as changed.
            for (int i = 0; i < 4; i++)
            {
                AppSetMySearchSearchInfo itemValue = new AppSetMySearchSearchInfo();

                itemValue.IsAndLogic = true;

                itemValue.AndLogicString = string.Empty;

                itemValue.OrLogicString = new List<string>();

                // Ten empty OR-term slots are added, so a fresh entry always has exactly ten OR
                // strings.
                for (int j = 0; j < 10; j++)
                {
                    itemValue.OrLogicString.Add(string.Empty);
                }

                itemValue.ContentType = ContentSort.All;

                itemValue.TimeInfo = TimePeriod.ALLALL;

                itemValue.BroadCastInfo = SettingBroadcastType.ALL;

                itemValue.RecordType = SettingRecordType.ALL;

                itemValue.RecordType2 = AppMSRecordType.ALL;

                itemValue.DayOfWeek = new List<AppMSDisplayDay>();

                // Adds the values 1 through 7 cast to AppMSDisplayDay, so a fresh entry selects
                // all seven of them.
                for (int k = 1; k <= 7; k++)
                {
                    itemValue.DayOfWeek.Add((AppMSDisplayDay)k);
                }

                itemValue.ExceptString = new List<string>();

                // Three empty exclusion strings are added, fixing the count at three.
                for (int p = 0; p < 3; p++)
                {
                    itemValue.ExceptString.Add(string.Empty);
                }

                // The dictionary is new, so Add cannot hit a duplicate key for keys 0 to 3.
                recordObject.SearchRecord.Add((AppSetMySearchRecordEnum)i, itemValue);

                recordObject.SettingChangedList.Add((AppSetMySearchRecordEnum)i);
            }
        }

        /// <summary>
        /// Gets my search data interface.
        /// </summary>
        /// <param name="isDBExist">whether db exist mysearch info</param>
        /// <returns>Application Setting MySearch Record</returns>
        public AppSetMySearchRecord GetMySearchData(out bool isDBExist)
        {
            // Both outputs start as not found, so a null _asDataDict or one without an
            // AppSetMySearchRecord key yields null with isDBExist false.
            AppSetMySearchRecord recordValue = null;
            isDBExist = false;
            if (_asDataDict != null)
            {
                foreach (KeyValuePair<Type,object> item in _asDataDict)
                {
                    if (item.Key == typeof (AppSetMySearchRecord))
                    {
                        recordValue = (AppSetMySearchRecord)item.Value;

                        // isDBExist becomes true only when the cached entry is non-null.
                        if (recordValue != null)
                        {
                            isDBExist = true;
                            break;
                        }

                        // Key present but value null: defaults are built, written at once through
                        // SaveSettingImmediately instead of the queued list, and SetMySearch is
                        // raised. isDBExist stays false on this path.
                        CreateMySearchDefaultObject(ref recordValue);

                        List<object> savingValue = new List<object>();
                        savingValue.Add(recordValue);
                        SaveSettingImmediately(savingValue);
                        RaiseEvent(AppSettingValueChanged.SetMySearch);
                        break;
                    }                    
                }               
            }

            return recordValue;
        }

        /// <summary>
        /// 重新检索my serarch值
        /// </summary>
        /// <returns>检索到的my serarch值</returns>
        public AppSetMySearchRecord ReLoadMySearchData()
        {
            AppSetMySearchRecord recordValue = null;
            List<Type> loadValueType = new List<Type>();
            loadValueType.Add(typeof (AppSetMySearchRecord));
            // Reads from the database through _asModel.LoadDBValue for this one type instead of
            // using the _asDataDict cache.
            Dictionary<Type, object> loadDBValue = _asModel.LoadDBValue(loadValueType);

            if (loadDBValue != null && loadDBValue.Values != null)
            {
                foreach (KeyValuePair<Type, object> item in loadDBValue)
                {
                    if (item.Key.Equals(typeof (AppSetMySearchRecord)))
                    {
                        recordValue = item.Value as AppSetMySearchRecord;
                        if (recordValue != null)
                        {
                            return recordValue;
                        }
                        // A null stored value gets the same defaults saved immediately, but unlike
                        // GetMySearchData no SetMySearch event is raised here.
                        CreateMySearchDefaultObject(ref recordValue);

                        List<object> savingValue = new List<object>();
                        savingValue.Add(recordValue);
                        SaveSettingImmediately(savingValue);
                    }
                }
            }

            return recordValue;
        }

        /// <summary>
        /// Gets search scope.
        /// </summary>
        /// <returns>search scope value 0-this service test 1.tp1 2.tp2 3.all</returns>
        public int GetSearchScope()
        {
            // The default 3 is returned unchanged when _asDataDict is null, lacks the type, or
            // holds null for it.
            int returnValue = 3;
            if (_asDataDict != null)
            {
                foreach (KeyValuePair<Type, object> item in _asDataDict)
                {
                    if (item.Key == typeof (AppSettingSearchScope))
                    {
                        AppSettingSearchScope searchScopeValue = (AppSettingSearchScope) item.Value;
                        if (searchScopeValue != null)
                        {
                            returnValue = searchScopeValue.SearchScope;
                            break;
                        }
                        // Null entry: a scope object carrying the default is queued on
                        // _asSavingValueList rather than saved now, and _isFirstSetUp is set,
                        // which IsAppSettingFirstSetUp later reports.
                        searchScopeValue = new AppSettingSearchScope();

                        searchScopeValue.SearchScope = returnValue;

                        _asSavingValueList.Add(searchScopeValue);

                        _isFirstSetUp = true;

                        break;
                    }                   
                }                
            }

            return returnValue;
        }

        /// <summary>
        /// Gets KeyWord link.
        /// </summary>
        /// <returns>keyword link false:not link true:link</returns>
        public bool GetKeyWordLink()
        {
            // Defaults to true, returned when there is no usable stored value.
            bool returnValue = true;
            if (_asDataDict != null)
            {
                foreach (KeyValuePair<Type, object> item in _asDataDict)
                {
                    if (item.Key == typeof (AppSettingKeyWordLink))
                    {
                        AppSettingKeyWordLink keyWordLinkValue = (AppSettingKeyWordLink) item.Value;
                        if (keyWordLinkValue != null)
                        {
                            returnValue = keyWordLinkValue.IsKeyWordLink;
                            break;
                        }

                        // Same pattern as GetSearchScope: the default is queued for saving and the
                        // first-setup flag is raised.
                        keyWordLinkValue = new AppSettingKeyWordLink();
                        keyWordLinkValue.IsKeyWordLink = returnValue;

                        _asSavingValueList.Add(keyWordLinkValue);

                        _isFirstSetUp = true;

                        break;
                    }                   
                }

            }

            return returnValue;
        }

        #endregion

        #region "ComDef.RoutedCommand Private Members"

        /// <summary>
        /// UAC确认对话框 YES按钮 命令绑定参数
        /// </summary>
        public RoutedCommand AS_UACDialog_YesButton_Command
		{
			get;
			set;
		}
		private CommandMessageArgs AS_UACDialog_YesButton_CommandParam
		{
			get;
			set;
		}

		/// <summary>
		/// UAC确认对话框 YES按钮 命令绑定
		/// </summary>
		public CommandBinding AS_UACDialog_YesButton_CmdBinding
		{
			get;
			private set;
		}

		/// <summary>
		/// UAC确认对话框 YES按钮 执行命令
		/// </summary>
		/// <param name="sender">命令调用者</param>
		/// <param name="e">命令执行消息参数</param>
		private void AS_UACDialog_YesButton_CmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
		{
		}

		/// <summary>
		/// UAC确认对话框 YES按钮 命令是否可执行
		/// </summary>
		/// <param name="sender">命令调用者</param>
		/// <param name="e">命令可执行消息参数</param>
		private void AS_UACDialog_YesButton_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{//判断禁用条件
			// Always true, so this binding never disables the Yes button.
			e.CanExecute = true;
		}

		/// <summary>
		/// UAC确认对话框 No按钮 命令绑定参数
		/// </summary>
		public RoutedCommand AS_UACDialog_NoButton_Command
		{
			get;
			set;
		}
		private CommandMessageArgs AS_UACDialog_NoButton_CommandParam
		{
			get;
			set;
		}

		/// <summary>
		/// UAC确认对话框 No按钮 命令绑定
		/// </summary>
		public CommandBinding AS_UACDialog_NoButton_CmdBinding
		{
			get;
			private set;
		}

		/// <summary>
		/// UAC确认对话框 No按钮 执行命令
		/// </summary>
		/// <param name="sender">命令调用者</param>
		/// <param name="e">命令执行消息参数</param>
		private void AS_UACDialog_NoButton_CmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
		{
        }

		/// <summary>
		/// UAC确认对话框 No按钮　命令是否可执行
		/// </summary>
		/// <param name="sender">命令调用者</param>
		/// <param name="e">命令可执行消息参数</param>
		private void AS_UACDialog_NoButton_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{//判断禁用条件
			// Always true, so this binding never disables the No button.
			e.CanExecute = true;
		}
		#endregion
        
		/// <summary>
		/// 获取频道列表
		/// </summary>
		/// <param name="isRefreshData">是否刷新数据</param>
		public void GetChannelList(bool isRefreshData = false)
		{
			// Declared as null first so the lambda can refer to itself and unsubscribe.
			EventHandler<AsyncEventWithDataArgs<Dictionary<BroadcastingType, List<Channel>>>> listGetComplete = null;
			listGetComplete = (s, e) => 
			{
				// Unsubscribing on entry makes the handler one-shot; without it, each
				// GetChannelList call would stack another handler and rerun the processing on
				// later completions.
				_asModel.ChannelListGetComplete -= listGetComplete;

				// On null data or an error, the method logs and returns without saving or
				// notifying ChannelListCompleteHandler.
				if (e.Data == null || e.Error != null)
				{
					LOG.Err("AppSetting * ViewMode * GetChannel List Returns Error.",this);
                    return;
				}

				// Order matters: this call fills the per-type settings fields and queues values;
				// SaveNoDisplayChannelList2DB then reads those fields; SaveSetting runs after both
				// have queued their values.
				GetChannelEventBackValue(e.Data);

				//save not display chennel list to DB
				SaveNoDisplayChannelList2DB(_tdChannelSettings, _bsChannelSettings, _csChannelSettings, _cs12xChannelSettings, _talleLixChannelSettings);

				SaveSetting();

				if (ChannelListCompleteHandler != null)
				{
					ChannelListCompleteHandler(this, e);
				}
			};

			// Subscribing before starting the request means a completion raised during
			// GetChannelList is not missed.
			_asModel.ChannelListGetComplete += listGetComplete;
			_asModel.GetChannelList(isRefreshData);
		}

		/// <summary>
		/// Selects the channel list.
		/// </summary>
		public void SearchChannelList()
		{
			EventHandler<AsyncEventWithDataArgs<Dictionary<BroadcastingType, List<Channel>>>> channellistGetComplete = null;
			// Unlike GetChannelList, this handler only forwards the result; nothing is rebuilt or
			// saved.
			channellistGetComplete = (s, e) =>
			{
				_asModel.ChannelListGetComplete -= channellistGetComplete;

				if (ChannelListCompleteHandler != null)
				{
					ChannelListCompleteHandler(this, e);
				}
			};

			_asModel.ChannelListGetComplete += channellistGetComplete;
			_asModel.GetChannelList();
		}

		/// <summary>
		/// Gets the channel event back value.
		/// </summary>
		/// <param name="eventBackDictionary">The event back dictionary.</param>
		private void GetChannelEventBackValue(Dictionary<BroadcastingType, List<Channel>> eventBackDictionary)
		{
			// One list of service IDs per broadcast type collects my-channel candidates. It is
			// indexed by type later, so it must hold a key for each of the five types the switch
			// handles.
			Dictionary<BroadcastingType, List<int>> myChannelTempList = new Dictionary<BroadcastingType, List<int>>();
			myChannelTempList.Add(BroadcastingType.BR_DTV_GROUND, new List<int>());
			myChannelTempList.Add(BroadcastingType.BR_DTV_BS, new List<int>());
			myChannelTempList.Add(BroadcastingType.BR_DTV_CS, new List<int>());
			myChannelTempList.Add(BroadcastingType.BR_DTV_CS12x, new List<int>());
			myChannelTempList.Add(BroadcastingType.MoreTVSatellite, new List<int>());

			object _myChannelSettings = null;
			AppMyChannelSetting myChannelSettings = null;
			// A missing or wrongly typed stored my-channel setting is replaced by one with an
			// empty map.
			AppSettingMgr.GetInstance().GetSettingValue(SettingPropertyKey.MyChannelSetting, out _myChannelSettings);
			AppMyChannelSetting temp = _myChannelSettings as AppMyChannelSetting;
			if (temp != null)
			{
				myChannelSettings = temp;
			}
			else
			{
				myChannelSettings = new AppMyChannelSetting();
				myChannelSettings.myChannel = new Dictionary<BroadcastingType, List<int>>();
			}

			// The not-displayed list from the manager may be null; it is only used to drop
			// candidates further down.
			AppNoDisplayChannelList noDisPlayList = AppSettingMgr.GetInstance().NotDisplayChannelList;

			foreach (KeyValuePair<BroadcastingType, List<Channel>> pair in eventBackDictionary)
			{
				pair.Value.FindMatchedAll(t => t.remoteControlKeyId > 0);

				//check if any channel setting value exist in db
				_isTDChannelExist = CheckChannelSettingValueExist(BroadcastingType.BR_DTV_GROUND);
				_isBSChannelExist = CheckChannelSettingValueExist(BroadcastingType.BR_DTV_BS);
				_isCSChannelExist = CheckChannelSettingValueExist(BroadcastingType.BR_DTV_CS);
				_isCS12xChannelExist = CheckChannelSettingValueExist(BroadcastingType.BR_DTV_CS12x);
                _isTalleLixChannelExist = CheckChannelSettingValueExist(BroadcastingType.MoreTVSatellite);

				BroadcastingType type = pair.Key;
				AppChannelSettings channelSettings = null;
				bool isExist = false;
				Type channelSettingsType = null;
				//Total信号は物理チャンネルリストを算出する
				List<Channel> pchlist = null;
				// pchlist is filled only for ground and BS, the only types that read it when
				// deciding visibility.
				switch (type)
				{
					case BroadcastingType.BR_DTV_GROUND:
						channelSettingsType = typeof(AppTDChannelSettings);
						isExist = _isTDChannelExist;
						channelSettings = new AppTDChannelSettings();
                        pchlist = OBRINIXTool.FileChannel(pair.Value, type);
						break;
					case BroadcastingType.BR_DTV_BS:
						channelSettingsType = typeof(AppBSChannelSettings);
						isExist = _isBSChannelExist;
						channelSettings = new AppBSChannelSettings();
                        pchlist = OBRINIXTool.FileChannel(pair.Value, type);
						break;
					case BroadcastingType.BR_DTV_CS:
						channelSettingsType = typeof(AppCSChannelSettings);
						isExist = _isCSChannelExist;
						channelSettings = new AppCSChannelSettings();
						break;
					case BroadcastingType.BR_DTV_CS12x:
						channelSettingsType = typeof(AppCS12xChannelSettings);
						isExist = _isCS12xChannelExist;
						channelSettings = new AppCS12xChannelSettings();
						break;
                    case BroadcastingType.MoreTVSatellite:
                        channelSettingsType = typeof(AppTalleLixChannelSettings);
                        isExist = _isTalleLixChannelExist;
                        channelSettings = new AppTalleLixChannelSettings();
                        break;
				}

				channelSettings.CI = new Dictionary<int, AppChannelValueItem>();
				// Each settings object is stamped with a copy of _currentDeviceServiceID.
				channelSettings.CCD = string.Copy(_currentDeviceServiceID);
				foreach (Channel ch in pair.Value)
				{
					AppChannelValueItem items = new AppChannelValueItem();
                    //物理チャンネル種別を判定
                    Obrinix.Presentation.ComDef.ChannelItem ci = new Obrinix.Presentation.ComDef.ChannelItem(ch, type);
					items.CN = ch.channelNumber;
                    items.DN = ci.ChannelNumber;
                    bool show = false;

                    //TD・BSは物理チャンネルリストで表示判定を行う
                    if (type == BroadcastingType.BR_DTV_GROUND || type == BroadcastingType.BR_DTV_BS)
                    {
                        // Ground and BS: a channel is shown only if its serviceId appears in the
                        // physical list returned by FileChannel.
                        show = pchlist.Exists(t => t.serviceId.Equals(ch.serviceId));
                    }
                    ///CSは物理チャンネル1を表示不要とし以下で表示判定を行う
                    else if (type == BroadcastingType.BR_DTV_CS)
                    {
                        // CS: channel number 1 is always hidden, and other channels are shown only
                        // for service type 1 or 165. Example: channel 5 with type 1 is shown;
                        // channel 1 with type 1 is hidden.
                        if (ch.channelNumber.Equals(1))
                        {
                            show = false;
                        }
                        else
                        {
                            if ((ch.serviceType.Equals(1) ||
                                ch.serviceType.Equals(165)) == true)
                            {
                                show = true;
                            }
                            else
                            {
                                show = false;
                            }
                        }

                    }
                    else
                    {
                        // CS12x and MoreTVSatellite are decided by service type alone.
                        if (ch.serviceType.Equals(1) ||
                            ch.serviceType.Equals(165))
                        {
                            show = true;
                        }
                        else
                        {
                            show = false;
                        }
                    }

                    items.IDP = show;
                    
					items.CSN = ch.serviceName;
					items.CST = ch.serviceType;
					items.TSI = ch.transportStreamId;
					items.RCK = ch.remoteControlKeyId;
					// Keyed by serviceId; Dictionary.Add throws if one type's list holds the same
					// serviceId twice.
					channelSettings.CI.Add(ch.serviceId, items);

					//add channel settings value
					switch (type)
					{
						case BroadcastingType.BR_DTV_GROUND:
							_tdChannelSettings = (AppTDChannelSettings)channelSettings;
							break;
						case BroadcastingType.BR_DTV_BS:
							_bsChannelSettings = (AppBSChannelSettings)channelSettings;
							break;
						case BroadcastingType.BR_DTV_CS:
							_csChannelSettings = (AppCSChannelSettings)channelSettings;
							break;
						case BroadcastingType.BR_DTV_CS12x:
							_cs12xChannelSettings = (AppCS12xChannelSettings)channelSettings;
							break;
                        case BroadcastingType.MoreTVSatellite:
                            _talleLixChannelSettings = (AppTalleLixChannelSettings)channelSettings;
                            break;
					}

					//store show channelid
					if (items.IDP)
					{
                        // && binds tighter than ||, so ground channels are always added, BS and
                        // MoreTVSatellite only when IsDesignationMyChannelDisplay approves CN, and
                        // shown CS or CS12x channels never become my-channel candidates.
                        if (type == BroadcastingType.BR_DTV_GROUND || 
                            type == BroadcastingType.BR_DTV_BS && AppSettingTools.IsDesignationMyChannelDisplay(items.CN, type) ||
                            type == BroadcastingType.MoreTVSatellite && AppSettingTools.IsDesignationMyChannelDisplay(items.CN, type))
                        {
                            myChannelTempList[type].Add(ch.serviceId);
                        }
					}

                    //BS-BR(3) Hikari TV(9)のチャンネル追加時に、
                    //マイチャンネルはマスクへ追加しない
                    if (type == BroadcastingType.BR_DTV_GROUND ||
                        type == BroadcastingType.BR_DTV_BS ||
                        type == BroadcastingType.MoreTVSatellite)
                    {
                        //add info
                        if (isExist && !AppSettingMgr.GetInstance().IsMyChannelValueExistInDB() && noDisPlayList != null)
                        {
                            KeyValuePair<BroadcastingType, int> noDisplayItem = new KeyValuePair<BroadcastingType, int>(type, ch.serviceId);
                            if (noDisPlayList.NoDisplayList.Contains(noDisplayItem) && myChannelTempList[type].Contains(ch.serviceId))
                            {
                                myChannelTempList[type].Remove(ch.serviceId);
                            }
                        }
                    }
				}

				// The my-channel entry for this type is replaced when the database has no
				// my-channel value or this type's settings did not exist; otherwise the stored
				// list is kept. Removing before Add avoids a duplicate-key exception.
				if (!AppSettingMgr.GetInstance().IsMyChannelValueExistInDB() || !isExist)
				{
					//set my channel value
					if (myChannelSettings != null && myChannelSettings.myChannel.ContainsKey(type))
					{
						myChannelSettings.myChannel.Remove(type);
					}
					myChannelSettings.myChannel.Add(type, myChannelTempList[type]);
				}

				//add channel setting value
				if (channelSettings.CI.Count > 0 && !isExist)
				{
					//if chsetting value in the dictionary remove it
					if (_asDataDict.ContainsKey(channelSettingsType))
					{
						_asDataDict.Remove(channelSettingsType);
					}
					//set new ch setting value
					_asDataDict.Add(channelSettingsType, channelSettings);
					//add to saving queue
					_asSavingValueList.Add(channelSettings);
				}

				//set defautl play shortcut key
				if (!AppSettingMgr.GetInstance().IsPlayShortcutKeySetted)
				{
					AppSettingMgr.GetInstance().SetPlayShortcutKeyDefaultValue(eventBackDictionary);
				}
			}

			//save my channel value
			if (_asDataDict.ContainsKey(typeof(AppMyChannelSetting)))
			{
				_asDataDict.Remove(typeof(AppMyChannelSetting));
			}
			_asDataDict.Add(typeof(AppMyChannelSetting), myChannelSettings);
			_asSavingValueList.Add(myChannelSettings);
		}

		/// <summary>
		/// save no display channellist to db
		/// </summary>
		/// <param name="tdChannelSettings">td channel settings</param>
		/// <param name="bsChannelSettings">bs channel settings</param>
		/// <param name="csChannelSettings">cs channel settings</param>
		/// <param name="cs12xChannelSettings">cs12x channel settings</param>
		/// <param name="talleLixChannelSettings">Hikari TV Channel Settings.</param>
		private void SaveNoDisplayChannelList2DB(AppTDChannelSettings tdChannelSettings, AppBSChannelSettings bsChannelSettings
			, AppCSChannelSettings csChannelSettings, AppCS12xChannelSettings cs12xChannelSettings, AppTalleLixChannelSettings talleLixChannelSettings)
		{
			// A fresh list is built on each call, so it reflects only the five settings objects
			// passed in.
			AppNoDisplayChannelList noDisPlayList = new AppNoDisplayChannelList();

			noDisPlayList.NoDisplayList = new List<KeyValuePair<BroadcastingType, int>>();
			saveNoDisplayChannelList2DB(BroadcastingType.BR_DTV_GROUND, tdChannelSettings, noDisPlayList);
			saveNoDisplayChannelList2DB(BroadcastingType.BR_DTV_BS, bsChannelSettings, noDisPlayList);
			saveNoDisplayChannelList2DB(BroadcastingType.BR_DTV_CS, csChannelSettings, noDisPlayList);
			saveNoDisplayChannelList2DB(BroadcastingType.BR_DTV_CS12x, cs12xChannelSettings, noDisPlayList);
			saveNoDisplayChannelList2DB(BroadcastingType.MoreTVSatellite, talleLixChannelSettings, noDisPlayList);
			_asSavingValueList.Add(noDisPlayList);
		}

		private void saveNoDisplayChannelList2DB(BroadcastingType bct, AppChannelSettings appChannelSettings, AppNoDisplayChannelList noDisPlayList)
		{
			// A null settings object or CI adds nothing. Each item with IDP false adds (type,
			// serviceId); for example, BS service 101 hidden yields (BR_DTV_BS, 101).
			if (appChannelSettings != null && appChannelSettings.CI != null)
			{
				foreach (KeyValuePair<int, AppChannelValueItem> pair in appChannelSettings.CI)
				{
					if (pair.Value.IDP.Equals(false))
					{
						KeyValuePair<BroadcastingType, int> noDisplayItem = new KeyValuePair<BroadcastingType, int>(bct, pair.Key);
						noDisPlayList.NoDisplayList.Add(noDisplayItem);
					}
				}
			}
		}

		/// <summary>
		/// Deletes the channel setting value.
		/// </summary>
		public void DeleteChannelSettingValue()
		{
			// Covers every channel-related type, including remote control and my-channel settings,
			// and removes them through the synchronous DeleteValue.
			List<Type> deleteValueList = new List<Type>();
			deleteValueList.Add(typeof(AppTDChannelSettings));
			deleteValueList.Add(typeof(AppBSChannelSettings));
			deleteValueList.Add(typeof(AppCSChannelSettings));
			deleteValueList.Add(typeof(AppCS12xChannelSettings));
			deleteValueList.Add(typeof(AppTalleLixChannelSettings));
			deleteValueList.Add(typeof(AppNoDisplayChannelList));
			deleteValueList.Add(typeof(AppRemoteControlSetting));
			deleteValueList.Add(typeof(AppMyChannelSetting));
			DeleteValue(deleteValueList);
		}

		/// <summary>
		/// Displays the UAC dialog.
		/// </summary>
		private void DisPlayUACDialog()
		{
			IntPtr mainWindowHandle = IntPtr.Zero;
			// 获取窗口句柄
			mainWindowHandle = new WindowInteropHelper(_appSettingWnd).Handle;
			_asCurrentWnd = mainWindowHandle;

            // UAC提权----------------------------------------------------------------------------------------
            CElevateWorkWarpper uacWarpper = new CElevateWorkWarpper();

			long iUacSetRet = 0;
			string msg = GetString.GetResourceFromResourceDictionary("MSG_APP_NAME");

            // The worker task sets its own culture first. The Wait below blocks the calling thread
            // until the task ends, which is why the captured iUacSetRet can be read right after.
            Task uacWarpperTask = Task.Factory.StartNew(() => 
			{
                OBRINIXUtil.SetCurrentThreadCultureInfo();
                
                //提权设置自启动
                if (_isAppAutoStart)
				{
                    iUacSetRet = uacWarpper.SetUpAutoStart(_asCurrentWnd, msg, Process.GetCurrentProcess().MainModule.FileName
                        , " -setup", _appDelayAutoLunchStr);
				}
				else
				{
                    iUacSetRet = uacWarpper.RemoveAutoStart(_asCurrentWnd, msg);
				}
			});

			uacWarpperTask.Wait();
			//提权失败后回退控件状态
			if (iUacSetRet < 0)
			{
                //刷新起動時起動の設定を画面へ反映
                string delayTime;
                bool autoLanchFlg = _asModel.GetApplicationAutoStart(out delayTime);
                KeyValuePair<bool, int> itemValue = new KeyValuePair<bool, int>(autoLanchFlg,ConvertDelayTime2Index(delayTime));                
                if (AppAutoLaunchRecoverHandler != null)
                {
                    AppAutoLaunchRecoverHandler(this, new AsyncEventWithDataArgs<KeyValuePair<bool, int>>(itemValue,null,false));
                }
			}
        }

        #region " Public Methods "

        /// <summary>
        /// Deletes the value.
        /// </summary>
        public void DeleteValue(List<Type> deleteValueList)
		{
            // Goes straight to the model's synchronous delete for all listed types.
            _asModel.DeleteSettingsSyn(deleteValueList);
		}

		/// <summary>
		/// Determines whether [is application setting first set up].
		/// </summary>
		public bool IsAppSettingFirstSetUp()
		{
			// Logs and returns the flag that GetSearchScope and GetKeyWordLink set when they queue
			// a default.
			LOG.Info("* AppSetting * ViewMode * IsAppSettingFirstSetUp Return : " + _isFirstSetUp,this);
			return _isFirstSetUp;
		}

		/// <summary>
		/// Determines whether [is application setting database value changed].
		/// </summary>
		public bool IsAppSettingDBValueChanged()
		{
			LOG.Info("* AppSetting * ViewMode * IsAppSettingDBValueChanged Return : " + _isAppSetValueChanged, this);
			return _isAppSetValueChanged;
		}

		#endregion
    }
}
