/*
 * Writes values edited in the settings UI into pending application-setting state, with one handler
 * per setting that takes the new value boxed as object. Most handlers find the cached settings
 * object for their type in _asDataDict, copy the new value into it, queue it in _asSavingValueList
 * and may record an AppSettingValueChanged id in _eventRaiseList. Some handlers take the incoming
 * object itself instead of a cached one, and some also write straight to AppSettingMgr. The
 * auto-launch handler only updates fields and shows the UAC dialog, and the main-device handler
 * replaces the cache entry without queuing anything. Handlers using direct casts need a value of
 * exactly the expected runtime type, or the cast throws.
 */
using System;
using System.Collections.Generic;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.ComDef.Utility;
using System.Linq;
using Obrinix.Common;

namespace Obrinix.Presentation.AppSettingPlugin
{
	/// <summary>
	/// AppSettingViewModel定义
	/// </summary>
	public partial class AppSettingViewModel
	{
		#region Methods…
		/// <summary>
		/// 录制方式部分的写值
		/// </summary>
		/// <param name="changeValueObj"></param>
		private void UpdateRecordModeValue(object changeValueObj)
		{
			LOG.Info("* AppSetting * ViewMode * UpdateRecordModeValue -> Begin .", this);
			// Scans the dictionary for the AppSettingRecordMode key and stops at the first match;
			// if no such key exists, nothing is changed or queued.
			foreach (KeyValuePair<Type, object> kvItem in _asDataDict)
			{

				if (kvItem.Key == typeof(AppSettingRecordMode))
				{
					AppSettingRecordMode data = (AppSettingRecordMode)kvItem.Value;
					// A null cached value is replaced by a new instance, but that instance is only
					// queued for saving and is not stored back into _asDataDict.
					data = data ?? new AppSettingRecordMode();

					data.AllDeviceRecordMode = (Dictionary<string, AppSettingRecordModeEnum>)changeValueObj;

					_asSavingValueList.Add(data);

					// This id is added on every call without a Contains check, so repeated edits
					// add it more than once.
					_eventRaiseList.Add(AppSettingValueChanged.RecordModeValueStarted);

					// The phi list choice depends on data.RecordMode after AllDeviceRecordMode has
					// been assigned; RecordDrivenRecording selects APPSETTINGPLDR and any other
					// mode selects APPSETTINGPL3TIMES.
					if (data.RecordMode.Equals(AppSettingRecordModeEnum.RecordDrivenRecording))
					{
						_asModel.UpdateAppSettingPhiList(AppSettingPhiListEnum.APPSETTINGPLDR);
					}
					else
					{
						_asModel.UpdateAppSettingPhiList(AppSettingPhiListEnum.APPSETTINGPL3TIMES);
					}

					break;
				}
			}

			LOG.Info("* AppSetting * ViewMode * UpdateRecordModeValue -> End .", this);
		}


		/// <summary>
		/// 导出至HDD文件路径的写值
		/// </summary>
		/// <param name="changeValueObj"></param>
		private void UpdateExportFilePathValue(object changeValueObj)
		{
			LOG.Info("* AppSetting * ViewMode * UpdateExportFilePathValue -> Begin .", this);
			// Same pattern as the record-mode handler, but no change event is recorded for the
			// export path.
			foreach (KeyValuePair<Type, object> kvItem in _asDataDict)
			{
				if (kvItem.Key == typeof(AppSettingHDDExportPath))
				{
					AppSettingHDDExportPath data = (AppSettingHDDExportPath)kvItem.Value;
					data = data ?? new AppSettingHDDExportPath();

					data.ExportPath = (string)changeValueObj;

					_asSavingValueList.Add(data);

					break;
				}
			}

			LOG.Info("* AppSetting * ViewMode * UpdateExportFilePathValue -> End .", this);
		}

		/// <summary>
		///  导出完成后是否打开存立ＴＳ的文件夹的写值
		/// </summary>
		/// <param name="changeValueObj"></param>
		private void UpdateBDDVDExport(object changeValueObj)
		{
			LOG.Info("* AppSetting * ViewMode * UpdateBDDVDExport -> Begin .", this);
			foreach (KeyValuePair<Type, object> kvItem in _asDataDict)
			{
				if (kvItem.Key == typeof(AppSettingBDDVDExport))
				{
					AppSettingBDDVDExport data = (AppSettingBDDVDExport)kvItem.Value;
					data = data ?? new AppSettingBDDVDExport();

					// The unboxing cast needs a boxed bool; null or any other type throws.
					data.IsExport = (bool)changeValueObj;

					_asSavingValueList.Add(data);

					break;
				}
			}

			LOG.Info("* AppSetting * ViewMode * UpdateBDDVDExport -> End .", this);
		}


		/// <summary>
		///  开机时自动启动后进行最新软件版本确认的写值
		/// </summary>
		/// <param name="changeValueObj"></param>
		private void UpdateStartVersionCheckValue(object changeValueObj)
		{
			LOG.Info("* AppSetting * ViewMode * UpdateStartVersionCheckValue -> Begin .", this);
			foreach (KeyValuePair<Type, object> kvItem in _asDataDict)
			{
				if (kvItem.Key == typeof(AppSettingStartCheckVersion))
				{
					AppSettingStartCheckVersion data = (AppSettingStartCheckVersion)kvItem.Value;
					// As in the other handlers, a null cached entry is replaced locally and the
					// new instance is queued without being stored in _asDataDict.
					data = data ?? new AppSettingStartCheckVersion();

					data.IsStartChecked = (bool)changeValueObj;

					_asSavingValueList.Add(data);

					break;
				}
			}

			LOG.Info("* AppSetting * ViewMode * UpdateStartVersionCheckValue -> End .", this);
		}


		/// <summary>
		/// 电视为128KBPS时声音的录制格式的写值
		/// </summary>
		/// <param name="changeValueObj"></param>
		private void UpdateVoiceFormatValue(object changeValueObj)
		{
			LOG.Info("* AppSetting * ViewMode * UpdateVoiceFormatValue -> Begin .", this);
			foreach (KeyValuePair<Type, object> kvItem in _asDataDict)
			{
				if (kvItem.Key == typeof(AppSettingVoiceFormat))
				{
					AppSettingVoiceFormat data = (AppSettingVoiceFormat)kvItem.Value;
					data = data ?? new AppSettingVoiceFormat();

					// The value must be a boxed AppSettingVoiceFormatEnum; a boxed int would fail
					// this unboxing cast.
					data.VoiceFormat = (AppSettingVoiceFormatEnum)changeValueObj;

					_asSavingValueList.Add(data);

					break;
				}
			}

			LOG.Info("* AppSetting * ViewMode * UpdateVoiceFormatValue -> End .", this);
		}


		/// <summary>
		/// 是否登录KEYWORD链接
		/// </summary>
		/// <param name="changeValueObj"></param>
		private void UpdateKeyWordLink(object changeValueObj)
		{
			// changeValueObj.ToString() runs before the lookup, so a null value throws here.
			LOG.Info("* AppSetting * ViewMode * UpdateKeyWordLink -> Begin .Value " + changeValueObj.ToString(), this);
			foreach (KeyValuePair<Type, object> kvItem in _asDataDict)
			{
				if (kvItem.Key == typeof(AppSettingKeyWordLink))
				{
					AppSettingKeyWordLink data = (AppSettingKeyWordLink)kvItem.Value;
					data = data ?? new AppSettingKeyWordLink();

					data.IsKeyWordLink = (bool)changeValueObj;
					_asSavingValueList.Add(data);
					// The KeyWordLink event is added on each call, with no duplicate check.
					_eventRaiseList.Add(AppSettingValueChanged.KeyWordLinkValueChanged);
					break;
				}
			}

			LOG.Info("* AppSetting * ViewMode * UpdateKeyWordLink -> End .Value " + changeValueObj.ToString(), this);
		}

		/// <summary>
		/// 视频内容排序的写值
		/// </summary>
		/// <param name="changeValueObj"></param>
		private void UpdateVideoContentSortValue(object changeValueObj)
		{

			LOG.Info("* AppSetting * ViewMode * UpdateVideoContentSortValue -> Begin .", this);
			// 数据存储
			foreach (KeyValuePair<Type, object> kvItem in _asDataDict)
			{
				if (kvItem.Key == typeof(AppSettingVideoContentSort))
				{
					AppSettingVideoContentSort data = (AppSettingVideoContentSort)kvItem.Value;
					// A null cached entry gets a fresh instance with an empty ContentSort
					// dictionary, so the Clear and Add calls below have a target.
					if (data == null)
					{
						data = new AppSettingVideoContentSort();
						data.ContentSort = new Dictionary<ContentSort, bool>();
					}
					var resultArry = changeValueObj as Dictionary<ContentSort, bool>;
					if (resultArry == null)
					{
						// A value that is not a Dictionary<ContentSort, bool> ends the method with
						// nothing changed, queued or logged as End.
						return;
					}
					// Clearing first and then copying every pair makes the cached dictionary an
					// exact copy of the incoming one; for example, {A:true,B:false} replaces
					// {A:false,C:true} completely.
					data.ContentSort.Clear();
					foreach (KeyValuePair<ContentSort, bool> kvp in resultArry)
					{
						data.ContentSort.Add(kvp.Key, kvp.Value);
					}
					// Drops the entry FindMatched returns for this type from the save queue, so
					// the newest instance replaces an earlier queued one.
					var appLevelItem = _asSavingValueList.FindMatched(t => t.GetType().Equals(typeof(AppSettingVideoContentSort)));
					if (appLevelItem != null)
					{
						_asSavingValueList.Remove(appLevelItem);
					}
					_asSavingValueList.Add(data);
					_eventRaiseList.Add(AppSettingValueChanged.VideoContentSortValueChanged);
					break;

				}
			}

			LOG.Info("* AppSetting * ViewMode * UpdateVideoContentSortValue -> End .", this);
		}

		/// <summary>
		/// 设置本地EPG低区域按钮颜色的写值
		/// </summary>
		/// <param name="changedValueObj"></param>
		private void UpdateGenreColorFitAreaValue(object changedValueObj)
		{
			LOG.Info("* AppSetting * ViewMode * UpdateGenreColorFitAreaValue -> Begin .", this);
			// 在设定变更之前需要获得对应的对值作比较,以判断在某个infoArea板块上的
			AppGenreColorSetting oldGenreColorValue;
			// Fetches the stored colour setting before anything is written, because each area flag
			// of the new value is compared with the old one.
			AppSettingMgr.GetInstance().GetAppColorSettingValueSyn(out oldGenreColorValue);
			// Direct cast: null passes through to the null check below, and any other type throws.
			var data = (AppGenreColorSetting)changedValueObj;


			if (data == null)
			{
				return;
			}

			bool state = oldGenreColorValue.filterAreaValue.VideoArea;
			// Each of the five area flags is checked on its own and raises its own event. For
			// example, old Video=true, Guide=false and new Video=false, Guide=false add only
			// UpdateInfoArea1Value.
			if (!state.Equals(data.filterAreaValue.VideoArea))
			{
				_eventRaiseList.Add(AppSettingValueChanged.UpdateInfoArea1Value);
				LOG.Info("Video checkBox value is " + data.filterAreaValue.VideoArea.ToString() + " changed & event raised!", this);
			}

			state = oldGenreColorValue.filterAreaValue.GuideArea;
			if (!state.Equals(data.filterAreaValue.GuideArea))
			{
				_eventRaiseList.Add(AppSettingValueChanged.UpdateInfoArea2Value);
				LOG.Info("Guide checkBox value is " + data.filterAreaValue.GuideArea.ToString() + " changed & event raised!", this);
			}

			state = oldGenreColorValue.filterAreaValue.ScheduleArea;
			if (!state.Equals(data.filterAreaValue.ScheduleArea))
			{
				_eventRaiseList.Add(AppSettingValueChanged.UpdateInfoArea3Value);
				LOG.Info("Schedule checkBox value is " + data.filterAreaValue.ScheduleArea.ToString() + " changed & event raised!", this);
			}
			state = oldGenreColorValue.filterAreaValue.HomeArea;
			if (!state.Equals(data.filterAreaValue.HomeArea))
			{
				_eventRaiseList.Add(AppSettingValueChanged.UpdateInfoArea4Value);
				LOG.Info("Home checkBox value is " + data.filterAreaValue.HomeArea.ToString() + " changed & event raised!", this);
			}
			state = oldGenreColorValue.filterAreaValue.TVArea;
			if (!state.Equals(data.filterAreaValue.TVArea))
			{
				_eventRaiseList.Add(AppSettingValueChanged.UpdateInfoArea5Value);
				LOG.Info("TV checkBox value is " + data.filterAreaValue.TVArea.ToString() + " changed & event raised!", this);
			}

			// 数据存储
			foreach (KeyValuePair<Type, object> kvItem in _asDataDict)
			{
				if (kvItem.Key == typeof(AppGenreColorSetting))
				{
					// The five flags are copied into the cached instance rather than queuing the
					// incoming object, so other members of the cached instance, such as
					// genreColorDict, stay as they are.
					AppGenreColorSetting curData = (AppGenreColorSetting)kvItem.Value;
					if (curData == null)
					{
						// With no cached AppGenreColorSetting, the area events above are already
						// recorded but nothing is queued for saving.
						return;
					}
					// When the cached filterAreaValue is null, no flags are copied, but curData is
					// still queued below.
					if (curData.filterAreaValue != null)
					{
						curData.filterAreaValue.VideoArea = data.filterAreaValue.VideoArea;
						curData.filterAreaValue.GuideArea = data.filterAreaValue.GuideArea;
						curData.filterAreaValue.ScheduleArea = data.filterAreaValue.ScheduleArea;
						curData.filterAreaValue.HomeArea = data.filterAreaValue.HomeArea;
						curData.filterAreaValue.TVArea = data.filterAreaValue.TVArea;
					}

					// Replaces any queued AppGenreColorSetting, so the filter-area and
					// genre-colour handlers share one queued instance.
					var appLevelItem = _asSavingValueList.FindMatched(t => t.GetType().Equals(typeof(AppGenreColorSetting)));
					if (appLevelItem != null)
					{
						_asSavingValueList.Remove(appLevelItem);
					}
					_asSavingValueList.Add(curData);
					break;
				}
			}

			LOG.Info("* AppSetting * ViewMode * UpdateGenreColorFitAreaValue -> End .", this);
		}

		/// <summary>
		/// 应用程序开机启动的写值
		/// </summary>
		/// <param name="changedObj"></param>
		private void UpdateAppAutoLunchValue(object changedObj)
		{
            string delayTime = null;
            // Reads the current auto-start state and delay string from the model; _isAppAutoStart
            // is overwritten by this read even when the method returns early.
            _isAppAutoStart = _asModel.GetApplicationAutoStart(out delayTime);
            
			// 判断此次是否有修改
			var data = (KeyValuePair<bool, int>)changedObj;
            // data.Key is the requested enabled state and data.Value is a UI index; the delay
            // string is converted to the same index form before comparing.
            if (_isAppAutoStart == data.Key && ConvertDelayTime2Index(delayTime) == data.Value)
			{
				// 状态以及延时时间均没有修改的情况下不更新
				return; 
			}
			else
			{
                _isAppAutoStart = data.Key;
                // The UI index is turned back into the delay string form that the model uses.
                _appDelayAutoLunchStr = ConvertUIIndex2DelayString(data.Value);

                //  进行管理员权限状态的验证
                DisPlayUACDialog();
			}
		}

		/// <summary>
		/// 修改EPG信息导入商标的写值
		/// </summary>
		/// <param name="changeValueObj"></param>
		/// <param name="changedType"></param>
		private void UpdateGenreColorChangedValue(object changeValueObj, AppSettingCategoryID changedType)
		{
			LOG.Info("* AppSetting * ViewMode * UpdateGenreColorChangedValue -> Begin .", this);
			// 数据存储
			foreach (KeyValuePair<Type, object> kvItem in _asDataDict)
			{
				if (kvItem.Key == typeof(AppGenreColorSetting))
				{
					// The colour map is copied into the cached instance, not into the incoming
					// object.
					AppGenreColorSetting curData = (AppGenreColorSetting)kvItem.Value;
					if (curData == null)
					{
						return;
					}
					// Direct cast: a changeValueObj of another type throws; a null one throws when
					// its genreColorDict is read, but only if the cached dictionary exists.
					var changedValue = (AppGenreColorSetting)changeValueObj;
					if (curData.genreColorDict != null)
					{
						// Clear then copy keeps exactly the incoming keys; with a null cached
						// dictionary nothing is copied, but curData is still queued.
						curData.genreColorDict.Clear();
						foreach (KeyValuePair<AppSettingEPGHighColorEnum, AppSettingGenerColorEnum> kvp in changedValue.genreColorDict)
						{
							curData.genreColorDict.Add(kvp.Key, kvp.Value);
						}
					}


					var appLevelItem = _asSavingValueList.FindMatched(t => t.GetType().Equals(typeof(AppGenreColorSetting)));
					if (appLevelItem != null)
					{
						_asSavingValueList.Remove(appLevelItem);
					}
					_asSavingValueList.Add(curData);

					// A colour edit (the video sheet files it as FILTER_COLOR) tells the panels to
					// recolour.
					if (changedType.Equals(AppSettingCategoryID.AppSet_HighlightGenreColor))
					{
						_eventRaiseList.Add(AppSettingValueChanged.TryToImprotingElseGenreColor);
					}
					break;

				}
			}

			LOG.Info("* AppSetting * ViewMode * UpdateGenreColorChangedValue -> End .", this);
		}

		/// <summary>
		/// 主要调谐器的写值
		/// </summary>
		/// <param name="changeValueObj"></param>
		private void UpdateMainDeviceValue(object changeValueObj)
		{
			LOG.Info("* AppSetting * ViewMode * UpdateMainDeviceValue -> Begin .", this);
			// Only an object of exactly MainDeviceService is accepted; a derived type is ignored,
			// and a null value throws at GetType.
			if (changeValueObj.GetType() == typeof(MainDeviceService))
			{
				MainDeviceService data = changeValueObj as MainDeviceService;
				if (data != null)
				{
					// Remove then Add replaces the cached device object; no save entry or event is
					// recorded.
					if (_asDataDict.ContainsKey(typeof(MainDeviceService)))
					{
						_asDataDict.Remove(typeof(MainDeviceService));
					}
					_asDataDict.Add(typeof(MainDeviceService), data);
				}

			}

			LOG.Info("* AppSetting * ViewMode * UpdateMainDeviceValue -> End .", this);
		}

		/// <summary>
		/// 遥控面板频道变更的写值
		/// </summary>
		/// <param name="changeValueObj"></param>
		private void UpdateChannelRemoteControlValue(object changeValueObj)
		{
			if (changeValueObj.GetType() == typeof(AppRemoteControlSetting))
			{
				AppRemoteControlSetting data = changeValueObj as AppRemoteControlSetting;
				if (data == null)
				{
					return;
				}

				// 更新list
				if (_asSavingValueList.Contains(typeof(AppRemoteControlSetting)))
				{
					_asSavingValueList.Remove(typeof(AppRemoteControlSetting));
				}

				_asSavingValueList.Add(data);

				// 更新事件Id
				if (data != null && (!_eventRaiseList.Contains(AppSettingValueChanged.RemoteControlChannelyValueChanged)))
				{
					_eventRaiseList.Add(AppSettingValueChanged.RemoteControlChannelyValueChanged);
				}
			}
		}

		/// <summary>
		/// NicoNicoChannel设定的写值
		/// </summary>
		/// <param name="changeValueObj"></param>
		private void UpdateChannelNicoNicoSetValue(object changeValueObj)
		{
			if (changeValueObj.GetType() == typeof(AppNicoNicoChannelSetting))
			{
				AppNicoNicoChannelSetting data = changeValueObj as AppNicoNicoChannelSetting;
				if (data == null)
				{
					return;
				}

				// 更新list
				if (_asSavingValueList.Contains(typeof(AppNicoNicoChannelSetting)))
				{
					_asSavingValueList.Remove(typeof(AppNicoNicoChannelSetting));
				}

				_asSavingValueList.Add(data);

				// 更新事件Id
				if (data != null && (!_eventRaiseList.Contains(AppSettingValueChanged.NicoNicoChannelValueChanged)))
				{
					_eventRaiseList.Add(AppSettingValueChanged.NicoNicoChannelValueChanged);
				}
			}
		}


		/// <summary>
		/// NiconNicoChannel设定的写值
		/// </summary>
		/// <param name="changeValueObj"></param>
		private void UpdateNicoChannelSetValue(object changeValueObj)
		{
			if (changeValueObj.GetType() == typeof(AppNicoChannelSetting))
			{
				AppNicoChannelSetting data = changeValueObj as AppNicoChannelSetting;
				if (data == null)
				{
					return;
				}

				// 更新list
				if (_asSavingValueList.Contains(typeof(AppNicoChannelSetting)))
				{
					_asSavingValueList.Remove(typeof(AppNicoChannelSetting));
				}

				_asSavingValueList.Add(data);

				// 更新事件Id
				if (data != null && (!_eventRaiseList.Contains(AppSettingValueChanged.NicoNicoChannelValueChanged)))
				{
					_eventRaiseList.Add(AppSettingValueChanged.NicoNicoChannelValueChanged);
				}
			}
		}


		/// <summary>
		/// MiniWindow纵向写值
		/// </summary>
		/// <param name="changedValueobj"></param>
		private void updateMiniWindowSize(object changedValueobj)
		{
			// Unlike the exact-type checks in nearby handlers, as also accepts derived types; any
			// other value is ignored.
			var data = changedValueobj as AppMiniWindowSizeLevel;
			if (data != null)
			{
				if (_asSavingValueList.Contains(typeof(AppMiniWindowSizeLevel)))
				{
					_asSavingValueList.Remove(typeof(AppMiniWindowSizeLevel));
				}

				_asSavingValueList.Add(data);

				if (!_eventRaiseList.Contains(AppSettingValueChanged.MiniWindowSizeVerticalChanged))
				{
					_eventRaiseList.Add(AppSettingValueChanged.MiniWindowSizeVerticalChanged);
				}
			}
		}

		/// <summary>
		/// OSD通知配置写值
		/// </summary>
		/// <param name="v"></param>
		private void applyOSDNoticeValue(object v)
		{
			// The comparison must come before the assignment below; otherwise the values would
			// always match and the event would never be raised.
			if (AppSettingMgr.GetInstance().IsNetOSDNotice != (bool)v)
			{
				_eventRaiseList.Add(AppSettingValueChanged.IsNetOSDNoticeChanged);
			}

			// The flag is written to AppSettingMgr immediately instead of being queued in
			// _asSavingValueList.
			AppSettingMgr.GetInstance().IsNetOSDNotice = (bool)v;
		}

		/// <summary>
		/// My频道变化的写值
		/// </summary>
		/// <param name="changeValueObj"></param>
		private void UpdateMyChannelValue(object changeValueObj)
		{
			LOG.Info("* AppSetting * ViewMode * UpdateMyChannelMValue -> Begin .", this);
			if (changeValueObj.GetType() == typeof(AppMyChannelSetting))
			{
				AppMyChannelSetting data = changeValueObj as AppMyChannelSetting;
				if (data != null)
				{
					// There is no de-duplication here: each call queues another entry and adds the
					// event id again.
					_asSavingValueList.Add(data);
					_eventRaiseList.Add(AppSettingValueChanged.AppMyChannelValueChanged);
				}

			}
		}

		/// <summary>
		/// 应用程序Theme设置的写值
		/// </summary>
		/// <param name="changeValueObj"></param>
		private void UpdateThemeValue(object changeValueObj)
		{
			LOG.Info("* AppSetting * ViewMode * UpdateThemeValue -> Begin .", this);
			// Theme values are only queued; no change event is recorded.
			if (changeValueObj.GetType() == typeof(ApplicationTheme))
			{
				ApplicationTheme data = changeValueObj as ApplicationTheme;
				if (data != null)
				{
					_asSavingValueList.Add(data);
				}

			}
		}

		/// <summary>
		/// Player opacity写值
		/// </summary>
		/// <param name="changeValueObj"></param>
		private void UpdatePlayerOpacityValue(object changeValueObj)
		{
			LOG.Info("* AppSetting * ViewMode * UpdatePlayerOpacityValue -> Begin .", this);
			// Opacity values are only queued, with no event; repeated calls add repeated entries.
			if (changeValueObj.GetType() == typeof(ApplicationPlayerOpacity))
			{
				ApplicationPlayerOpacity data = changeValueObj as ApplicationPlayerOpacity;
				if (data != null)
				{
					_asSavingValueList.Add(data);
				}
			}
		}
		#endregion

		#region Update SearchScope setting.
		private void UpdateSearchScope(object changeValueObj)
		{
			LOG.Info("* AppSetting * ViewMode * UpdateSearchScope -> Begin .", this);
			if (changeValueObj.GetType() == typeof(AppSettingSearchScope))
			{
				AppSettingSearchScope data = changeValueObj as AppSettingSearchScope;
				if (data != null)
				{
					// The scope is both queued for saving and applied to AppSettingMgr at once,
					// then the EPG search-scope event is recorded.
					_asSavingValueList.Add(data);
					AppSettingMgr.GetInstance().UpdateApplicationSearchScope(data);
					_eventRaiseList.Add(AppSettingValueChanged.AppSettingSearchEPGScopeChanged);
				}
			}
		}
		#endregion

	}
}
