/*
 * Turns single setting changes from the settings screen into pending work for the view model. Most
 * Update methods unbox the incoming object to the expected type and write it onto a setting
 * object, which they either look up in _asDataDict by its Type or, in the lowercase update
 * methods, build fresh. The changed object is appended to _asSavingValueList and usually an
 * AppSettingValueChanged flag to _eventRaiseList; this file only fills those lists and never reads
 * them back. Channel visibility is rebuilt from scratch: every channel is first marked as shown,
 * then the channels in the incoming no-display list are hidden.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.ComDef.Utility;
using Obrinix.Common.Utility;
using Obrinix.Common;
using System.Windows.Threading;
using ObrinixElevateWarpper;


namespace Obrinix.Presentation.AppSettingPlugin
{
	/// <summary>
	/// The class is update application setting values.
	/// </summary>
	public partial class AppSettingViewModel
	{
		/// <summary>
		/// Sets IsGetMySearchEPGMark on the AppSettingGetMySearchEPGMark entry. The argument must
		/// be a boxed bool: null already fails in the log call, and any other type fails at the
		/// unboxing cast. If _asDataDict has no entry for the type, the loop ends without a match
		/// and nothing is queued or flagged.
		/// </summary>
		private void UpdateGetMySearchEPGMarkValue(object changeValueObj)
		{
			this.LOG.Info("* AppSetting * ViewMode * UpdateGetMySearchEPGMarkValue -> Begin .Value " + changeValueObj.ToString(), this);

			// The dictionary is walked and compared by key rather than indexed, so a missing key
			// just yields no match instead of throwing KeyNotFoundException.
			foreach (KeyValuePair<Type, object> item in this._asDataDict)
			{
				if (item.Key == typeof(AppSettingGetMySearchEPGMark))
				{
					AppSettingGetMySearchEPGMark value = (AppSettingGetMySearchEPGMark)item.Value;
					// A key stored with a null value gets a new default object; that object is
					// only queued for saving and is not put back into _asDataDict.
					if (null == value)
					{
						value = new AppSettingGetMySearchEPGMark();
					}

					value.IsGetMySearchEPGMark = (bool)changeValueObj;

					// Each call appends again, so two changes in a row leave two entries in
					// _asSavingValueList and two flags in _eventRaiseList.
					this._asSavingValueList.Add(value);

					this._eventRaiseList.Add(AppSettingValueChanged.GetMySearchEPGMark);
					break;
				}

			}
			
			this.LOG.Info("* AppSetting * ViewMode * UpdateGetMySearchEPGMarkValue -> End .Value " + changeValueObj.ToString(), this);

			return;
		}

		/// <summary>
		/// Updates only the account ID held by the AppSettingTalleLixAccount entry. The cast
		/// expects a string, and a null argument would throw in the log call before the cast is
		/// reached.
		/// </summary>
		private void UpdateTalleLixAccountValue(object changeValueObj)
		{
			this.LOG.Info("* AppSetting * ViewMode * UpdateTalleLixAccountValue -> Begin .Value " + changeValueObj.ToString(), this);

			foreach (KeyValuePair<Type, object> item in this._asDataDict)
			{
				if (item.Key == typeof(AppSettingTalleLixAccount))
				{
					AppSettingTalleLixAccount value = (AppSettingTalleLixAccount)item.Value;
					if (null == value)
					{
						value = new AppSettingTalleLixAccount();
					}

					// (string) is a reference cast, so a non-string argument throws
					// InvalidCastException here, after the begin log has already been written.
					value.TalleLixID = (string)changeValueObj;

					this._asSavingValueList.Add(value);

					this._eventRaiseList.Add(AppSettingValueChanged.TalleLixAccount);
					break;
				}

			}
			
			this.LOG.Info("* AppSetting * ViewMode * UpdateTalleLixAccountValue -> End .Value " + changeValueObj.ToString(), this);

			return;
		}

		/// <summary>
		/// Same lookup-and-queue flow as the account update, for AppSettingTalleLixPassword, except
		/// that neither log line includes the value, so a null argument reaches the string cast and
		/// is stored as null instead of throwing.
		/// </summary>
		private void UpdateTalleLixPasswordValue(object changeValueObj)
		{
			this.LOG.Info("* AppSetting * ViewMode * UpdateTalleLixPasswordValue -> Begin .", this);

			foreach (KeyValuePair<Type, object> item in this._asDataDict)
			{
				if (item.Key == typeof(AppSettingTalleLixPassword))
				{
					AppSettingTalleLixPassword value = (AppSettingTalleLixPassword)item.Value;
					if (null == value)
					{
						value = new AppSettingTalleLixPassword();
					}

					value.TalleLixPassword = (string)changeValueObj;

					this._asSavingValueList.Add(value);

					this._eventRaiseList.Add(AppSettingValueChanged.TalleLixPassword);
					break;
				}

			}
			
			this.LOG.Info("* AppSetting * ViewMode * UpdateTalleLixPasswordValue -> End .", this);

			return;
		}

		/// <summary>
		/// Sets IsPlay on the AppSettingNicoNicoPlayState entry and flags NicoNicoPlayerState; the
		/// argument must be a boxed bool, and a missing dictionary key leaves both lists untouched.
		/// </summary>
		private void UpdateNicoNicoPlayerState(object changeValueObj)
		{
			this.LOG.Info("* AppSetting * ViewMode * UpdateNicoNicoPlayerState -> Begin .Value " + changeValueObj.ToString(), this);

			foreach (KeyValuePair<Type, object> item in this._asDataDict)
			{
				if (item.Key == typeof(AppSettingNicoNicoPlayState))
				{
					AppSettingNicoNicoPlayState value = (AppSettingNicoNicoPlayState)item.Value;
					if (null == value)
					{
						value = new AppSettingNicoNicoPlayState();
					}

					value.IsPlay = (bool)changeValueObj;

					this._asSavingValueList.Add(value);

					this._eventRaiseList.Add(AppSettingValueChanged.NicoNicoPlayerState);
					break;
				}

			}
			
			this.LOG.Info("* AppSetting * ViewMode * UpdateNicoNicoPlayerState -> End .Value " + changeValueObj.ToString(), this);

			return;
		}



		/// <summary>
		/// Same dictionary-based pattern for AppSettingFrontMini.IsFrontMini, flagged as FrontMini.
		/// </summary>
		private void UpdateAppFrontMiniValue(object changeValueObj)
		{
			this.LOG.Info("* AppSetting * ViewMode * UpdateAppFrontMiniValue -> Begin .Value " + changeValueObj.ToString(), this);

			foreach (KeyValuePair<Type, object> item in this._asDataDict)
			{
				if (item.Key == typeof(AppSettingFrontMini))
				{
					AppSettingFrontMini value = (AppSettingFrontMini)item.Value;
					if (null == value)
					{
						value = new AppSettingFrontMini();
					}

					value.IsFrontMini = (bool)changeValueObj;

					this._asSavingValueList.Add(value);

					this._eventRaiseList.Add(AppSettingValueChanged.FrontMini);
					break;
				}

			}
			
			this.LOG.Info("* AppSetting * ViewMode * UpdateAppFrontMiniValue -> End .Value " + changeValueObj.ToString(), this);

			return;
		}

		/// <summary>
		/// Unlike the dictionary-based updaters, this one never reads _asDataDict and writes no
		/// log: it always builds a new AppSetLiveMouseControlMini, so any other members of that
		/// object keep their constructor defaults.
		/// </summary>
		private void updateAppLiveMouseControlMiniValue(object changeValueObj)
		{
			AppSetLiveMouseControlMini value = new AppSetLiveMouseControlMini();
			value.IsLiveMouseControlMini = (bool)changeValueObj;

			//当前有设置则先删除再添加.
			if (this._asSavingValueList.Contains(typeof(AppSetLiveMouseControlMini)))
			{
				this._asSavingValueList.Remove(typeof(AppSetLiveMouseControlMini));
			}
			this._asSavingValueList.Add(value);
			// The flag is added only if absent, so repeated toggles leave a single
			// MiniScreenChanged entry in _eventRaiseList, while every call still appends a value
			// to _asSavingValueList.
			if (!this._eventRaiseList.Contains(AppSettingValueChanged.MiniScreenChanged))
			{
				this._eventRaiseList.Add(AppSettingValueChanged.MiniScreenChanged);
			}
			return;
		}

		/// <summary>
		/// Takes a whole AppSettingPopEPGExcept object rather than a primitive, and is the only
		/// updater in this file that also writes the new object into _asDataDict, so later lookups
		/// by type see it.
		/// </summary>
		private void UpdateAppPopEPGExceptString(object changeValueObj)
		{
			this.LOG.Info("* AppSetting * ViewMode * UpdateAppPopEPGExceptString -> Begin .Value " + changeValueObj.ToString(), this);

			// The exact runtime type must match: a derived type or any other object is ignored
			// apart from the two log lines, and a null argument throws in the begin log.
			if (changeValueObj.GetType() == typeof(AppSettingPopEPGExcept))
			{
				AppSettingPopEPGExcept value = changeValueObj as AppSettingPopEPGExcept;
				if (null != value)
				{
					// Dictionary.Add throws ArgumentException on a duplicate key, so an existing
					// entry is removed first to make the add act as a replace.
					if (this._asDataDict.ContainsKey(typeof(AppSettingPopEPGExcept)))
					{
						this._asDataDict.Remove(typeof(AppSettingPopEPGExcept));
					}
					this._asDataDict.Add(typeof(AppSettingPopEPGExcept), value);
					this._asSavingValueList.Add(value);
					this._eventRaiseList.Add(AppSettingValueChanged.PopEPGExcept);
				}
			}

		
			this.LOG.Info("* AppSetting * ViewMode * UpdateAppPopEPGExceptString -> End .Value " + changeValueObj.ToString(), this);

			return;
		}



		/// <summary>
		/// 檢索履歴を残すかどうか
		/// </summary>
		/// <param name="changeValueObj"></param>
		private void updateISSearchHistoryRememberValue(object changeValueObj)
		{
			// Same fresh-object pattern as the mouse-control update, for
			// AppSettingISSearchHistoryNeedRememberState.IsOn; the ISSearchHistoryRemember flag is
			// added at most once.
			AppSettingISSearchHistoryNeedRememberState value = new AppSettingISSearchHistoryNeedRememberState();
			value.IsOn = (bool)changeValueObj;

			//当前有设置则先删除再添加.
			if (this._asSavingValueList.Contains(typeof(AppSettingISSearchHistoryNeedRememberState)))
			{
				this._asSavingValueList.Remove(typeof(AppSettingISSearchHistoryNeedRememberState));
			}
			this._asSavingValueList.Add(value);
			if (!this._eventRaiseList.Contains(AppSettingValueChanged.ISSearchHistoryRemember))
			{
				this._eventRaiseList.Add(AppSettingValueChanged.ISSearchHistoryRemember);
			}
			return;
		}

		/// <summary>
		/// 終了時に検索履歴を削除しますか
		/// </summary>
		/// <param name="changeValueObj"></param>
		private void updateISSearchHistoryDeleteValue(object changeValueObj)
		{


			// Fresh-object pattern for AppSettingISSearchHistoryNeedDeleteState.IsOn, with the
			// ISSearchHistoryDelte flag added at most once.
			AppSettingISSearchHistoryNeedDeleteState value = new AppSettingISSearchHistoryNeedDeleteState();
			value.IsOn = (bool)changeValueObj;

			//当前有设置则先删除再添加.
			if (this._asSavingValueList.Contains(typeof(AppSettingISSearchHistoryNeedDeleteState)))
			{
				this._asSavingValueList.Remove(typeof(AppSettingISSearchHistoryNeedDeleteState));
			}
			this._asSavingValueList.Add(value);
			if (!this._eventRaiseList.Contains(AppSettingValueChanged.ISSearchHistoryDelte))
			{
				this._eventRaiseList.Add(AppSettingValueChanged.ISSearchHistoryDelte);
			}


			return;
		}



		/// <summary>
		/// Fresh-object pattern for AppSettingCurrentEPGState.IsOn, with a single CurrentEPG flag.
		/// </summary>
		private void updateAppCurrentEPGValue(object changeValueObj)
		{

			AppSettingCurrentEPGState value = new AppSettingCurrentEPGState();
			value.IsOn = (bool)changeValueObj;

			//当前有设置则先删除再添加.
			if (this._asSavingValueList.Contains(typeof(AppSettingCurrentEPGState)))
			{
				this._asSavingValueList.Remove(typeof(AppSettingCurrentEPGState));
			}
			this._asSavingValueList.Add(value);
			if (!this._eventRaiseList.Contains(AppSettingValueChanged.CurrentEPG))
			{
				this._eventRaiseList.Add(AppSettingValueChanged.CurrentEPG);
			}
			return;
		}

		/// <summary>
		/// Fresh-object pattern for AppSettingSceneSearchState.IsOn, with a single SceneSearch
		/// flag.
		/// </summary>
		private void updateAppSceneSearchValue(object changeValueObj)
		{

			AppSettingSceneSearchState value = new AppSettingSceneSearchState();
			value.IsOn = (bool)changeValueObj;

			//当前有设置则先删除再添加.
			if (this._asSavingValueList.Contains(typeof(AppSettingSceneSearchState)))
			{
				this._asSavingValueList.Remove(typeof(AppSettingSceneSearchState));
			}
			this._asSavingValueList.Add(value);
			if (!this._eventRaiseList.Contains(AppSettingValueChanged.SceneSearch))
			{
				this._eventRaiseList.Add(AppSettingValueChanged.SceneSearch);
			}
			return;
		}

		/// <summary>
		/// Fresh-object pattern for AppSettingSceneSearchIsPlayStopState.IsOn, with a single
		/// SceneSearchIsPlayStop flag.
		/// </summary>
		private void updateAppSceneSearchIsPlayValue(object changeValueObj)
		{

			AppSettingSceneSearchIsPlayStopState value = new AppSettingSceneSearchIsPlayStopState();
			value.IsOn = (bool)changeValueObj;

			//当前有设置则先删除再添加.
			if (this._asSavingValueList.Contains(typeof(AppSettingSceneSearchIsPlayStopState)))
			{
				this._asSavingValueList.Remove(typeof(AppSettingSceneSearchIsPlayStopState));
			}
			this._asSavingValueList.Add(value);
			if (!this._eventRaiseList.Contains(AppSettingValueChanged.SceneSearchIsPlayStop))
			{
				this._eventRaiseList.Add(AppSettingValueChanged.SceneSearchIsPlayStop);
			}
			return;
		}

		

		/// <summary>
		/// Looks up AppSettingLiveBufferSize and stores the new size in SizeMB. The work runs
		/// inside a MethodInOut using block, so Dispose is called on it when the method leaves,
		/// also when a cast throws; Result("") is reached only on the normal path.
		/// </summary>
		private void UpdateLiveBufferSizeValue(object changeValueObj)
		{
			using (MethodInOut method = new MethodInOut("[223391][AppSettingViewModel] UpdateLiveBufferSizeValue()"))
			{
				foreach (KeyValuePair<Type, object> item in this._asDataDict)
				{
					if (item.Key.Equals(typeof(AppSettingLiveBufferSize)))
					{
						AppSettingLiveBufferSize value = (AppSettingLiveBufferSize)item.Value;
						if (null == value)
						{
							value = new AppSettingLiveBufferSize();
						}

						// Unboxing needs exactly a boxed int: a boxed long or double throws
						// InvalidCastException even when the number would fit.
						value.SizeMB = (int)changeValueObj;
						this._asSavingValueList.Add(value);

						this._eventRaiseList.Add(AppSettingValueChanged.LiveBufferSize);
						break;
					}
				}
				method.Result("");
			}
		}

		#region DXVA变更时处理
		/// <summary>
		/// Sets IsDXVAEnable on the AppSetttingDXVA entry and flags DXVA, with the same lookup,
		/// null fallback and append behaviour as the other dictionary-based updaters.
		/// </summary>
		private void UpdateAppDXVAValue(object changeValueObj)
		{
			this.LOG.Info("* AppSetting * ViewMode * UpdateAppDXVAValue -> Begin .Value " + changeValueObj.ToString(), this);

			foreach (KeyValuePair<Type, object> item in this._asDataDict)
			{
				if (item.Key.Equals(typeof(AppSetttingDXVA)))
				{
					AppSetttingDXVA value = (AppSetttingDXVA)item.Value;
					if (null == value)
					{
						value = new AppSetttingDXVA();
					}

					value.IsDXVAEnable = (bool)changeValueObj;

					this._asSavingValueList.Add(value);

					this._eventRaiseList.Add(AppSettingValueChanged.DXVA);
					break;
				}
			}

			this.LOG.Info("* AppSetting * ViewMode * UpdateAppDXVAValue -> End .Value " + changeValueObj.ToString(), this);

			return;
		}

		#endregion

		#region 快进等值变更时处理

		/// <summary>
		/// Stores RePlayValue on the AppSettingRePlay entry. The value must be a boxed double, so a
		/// boxed int such as 10 throws at the unboxing cast; it has to arrive as 10.0.
		/// </summary>
		private void UpdateAppRePlayValue(object changeValueObj)
		{
			this.LOG.Info("* AppSetting * ViewMode * UpdateAppRePlayValue -> Begin .Value " + changeValueObj.ToString(), this);

			foreach (KeyValuePair<Type, object> item in this._asDataDict)
			{
				if (item.Key.Equals(typeof(AppSettingRePlay)))
				{
					// The as cast turns a stored value of another type into null, which then falls
					// back to a new AppSettingRePlay instead of throwing.
					AppSettingRePlay value = item.Value as AppSettingRePlay;
					if (null == value)
					{
						value = new AppSettingRePlay();
					}

					value.RePlayValue = (double)changeValueObj;

					this._asSavingValueList.Add(value);

					// There is no break here, so the loop visits the remaining entries, but
					// dictionary keys are unique and no second entry can match.
					this._eventRaiseList.Add(AppSettingValueChanged.RePlay);

				}

			}

			this.LOG.Info("* AppSetting * ViewMode * UpdateAppRePlayValue -> End .Value " + changeValueObj.ToString(), this);

			return;
		}

		/// <summary>
		/// Sets ForwardTime from a boxed int on the AppSettingFlashForwardTime entry and flags
		/// FlashForwardTime.
		/// </summary>
		private void UpdateForwardTimeValue(object changeValueObj)
		{
			this.LOG.Info("* AppSetting * ViewMode * UpdateForwardTimeValue -> Begin .Value " + changeValueObj.ToString(), this);

			foreach (KeyValuePair<Type, object> item in this._asDataDict)
			{
				if (item.Key == typeof(AppSettingFlashForwardTime))
				{
					AppSettingFlashForwardTime value = (AppSettingFlashForwardTime)item.Value;
					if (null == value)
					{
						value = new AppSettingFlashForwardTime();
					}

					value.ForwardTime = (int)changeValueObj;

					this._asSavingValueList.Add(value);

					this._eventRaiseList.Add(AppSettingValueChanged.FlashForwardTime);
					break;
				}

			}

			this.LOG.Info("* AppSetting * ViewMode * UpdateForwardTimeValue -> End .Value " + changeValueObj.ToString(), this);

			return;
		}

		#endregion
		#region 字幕设置
		/// <summary>
		/// Writes the language choice onto AppSettingJimakuLanguage without logging and flags
		/// EnableJimakuChanged, which is a different flag from the one the SuperLanguage update
		/// uses.
		/// </summary>
		private void UpdateJimakuLanguageValue(object changeValueObj)
		{
			foreach (KeyValuePair<Type, object> item in this._asDataDict)
			{
				if (item.Key == typeof(AppSettingJimakuLanguage))
				{
					AppSettingJimakuLanguage value = (AppSettingJimakuLanguage)item.Value;
					if (null == value)
					{
						value = new AppSettingJimakuLanguage();
					}

					// The argument must be a boxed AppSettingSuperLaguageEnum; because no log call
					// runs first, null reaches this unboxing cast and throws
					// NullReferenceException here.
					value.JimakuLanguage = (AppSettingSuperLaguageEnum)changeValueObj;

					this._asSavingValueList.Add(value);

					this._eventRaiseList.Add(AppSettingValueChanged.EnableJimakuChanged);
					break;
				}

			}
		}
		/// <summary>
		/// Same enum-based update for AppSettingSuperLanguage.SuperLanguage, logged and flagged as
		/// SuperLanguage.
		/// </summary>
		private void UpdateSubTitleLanguageValue(object changeValueObj)
		{
			this.LOG.Info("* AppSetting * ViewMode * UpdateSubTitleLanguageValue -> Begin .Value " + changeValueObj.ToString(), this);

			foreach (KeyValuePair<Type, object> item in this._asDataDict)
			{
				if (item.Key == typeof(AppSettingSuperLanguage))
				{
					AppSettingSuperLanguage value = (AppSettingSuperLanguage)item.Value;
					if (null == value)
					{
						value = new AppSettingSuperLanguage();
					}

					value.SuperLanguage = (AppSettingSuperLaguageEnum)changeValueObj;

					this._asSavingValueList.Add(value);

					this._eventRaiseList.Add(AppSettingValueChanged.SuperLanguage);
					break;
				}

			}

			this.LOG.Info("* AppSetting * ViewMode * UpdateSubTitleLanguageValue -> End .Value " + changeValueObj.ToString(), this);

			return;
		}
		#endregion


		#region 快倒等值变更时处理

		/// <summary>
		/// Sets RewindTime from a boxed int on AppSettingFlashRewindTime and flags FlashRewindTime.
		/// </summary>
		private void UpdateRewindTimeValue(object changeValueObj)
		{
			this.LOG.Info("* AppSetting * ViewMode * UpdateRewindTimeValue -> Begin .Value " + changeValueObj.ToString(), this);

			foreach (KeyValuePair<Type, object> item in this._asDataDict)
			{
				if (item.Key == typeof(AppSettingFlashRewindTime))
				{
					AppSettingFlashRewindTime value = (AppSettingFlashRewindTime)item.Value;
					if (null == value)
					{
						value = new AppSettingFlashRewindTime();
					}

					value.RewindTime = (int)changeValueObj;

					this._asSavingValueList.Add(value);

					this._eventRaiseList.Add(AppSettingValueChanged.FlashRewindTime);
					break;
				}

			}

			this.LOG.Info("* AppSetting * ViewMode * UpdateRewindTimeValue -> End .Value " + changeValueObj.ToString(), this);

			return;
		}

		#endregion

		#region 录制设备变更时处理

		/// <summary>
		/// because record device strategy changed again, so mark this method deprecated.
		/// </summary>
		/// <param name="changeValueObj"></param>
		[Obsolete("Record device strategy changed.")]
		private void UpdateRecordDeviceValue(object changeValueObj)
		{
			// Maps a selected list index to a device service key. Unlike the other updaters, it
			// leaves a missing or null entry alone and returns early, in that case without the end
			// log, and it never adds anything to _eventRaiseList.
			this.LOG.Info("* AppSetting * ViewMode * UpdateRecordDeviceValue -> Begin .Value " + changeValueObj.ToString(), this);

			foreach (KeyValuePair<Type, object> item in this._asDataDict)
			{
				if (item.Key == typeof(AppSettingRecordDevice))
				{
					AppSettingRecordDevice value = item.Value as AppSettingRecordDevice;
					if (null == value)
					{ return; }

					// The index is a position in the enumeration order of the dictionary from
					// GetDeviceServiceList: with three services, index 2 selects the third key and
					// index 5 matches none.
					int selectedDeviceIndex = (int)changeValueObj;
					//UI界面仅作表示
					//[2014.04.15]新增作为内部ID的主机
					Dictionary<string, string> serviceDict = this.GetDeviceServiceList();
					// With a null or empty service dictionary, or an index outside it, RDSID keeps
					// its old value, yet the entry is still queued below.
					if (serviceDict != null && serviceDict.Count > 0)
					{
						int serviceCount = 0;
						foreach (KeyValuePair<string, string> itemService in serviceDict)
						{
							if (serviceCount == selectedDeviceIndex)
							{
								value.RDSID = itemService.Key;
								break;
							}
							serviceCount++;
						}
					}


					this._asSavingValueList.Add(value);

					break;
				}

			}

			this.LOG.Info("* AppSetting * ViewMode * UpdateRecordDeviceValue -> End .Value " + changeValueObj.ToString(), this);

			return;
		}

		#endregion

		#region Channel对应值变更时处理

		/// <summary>
		/// Rebuilds channel visibility from an AppNoDisplayChannelList. Every channel in the five
		/// groups is reset to shown, each listed service is then hidden, and the non-empty groups
		/// are queued for saving. The list itself is also stored on the AppSettingMgr singleton as
		/// NotDisplayChannelList.
		/// </summary>
		private void UpdateChannelIsDisplayValue(object changeValueObj)
		{
			this.LOG.Info("* AppSetting * ViewMode * UpdateChannelIsDisplayValue -> Begin .Value " + changeValueObj.ToString(), this);
			// The as cast makes a wrong argument type return quietly below, without the end log;
			// null, however, throws earlier in the begin log.
			AppNoDisplayChannelList noDisplayValue = changeValueObj as AppNoDisplayChannelList;

			if (null == noDisplayValue || noDisplayValue.NoDisplayList == null)
			{ return; }


			// The reset must come first: without it, a channel hidden by an earlier change and
			// absent from the new list would stay hidden.
			this.ResetChannelSettingValue();


			// Example: an entry (BS, 101) finds key 101 in _bsChannelSettings.CI and sets its IDP
			// to false; a service ID with no matching key changes nothing.
			foreach (KeyValuePair<Obrinix.Common.BroadcastingType, int> itemData in noDisplayValue.NoDisplayList)
			{
				this.UpdateChannelDictValue(itemData.Key, itemData.Value);
			}

			// ChannelDisplay is flagged even when every group turns out empty and nothing is
			// queued.
			_eventRaiseList.Add(AppSettingValueChanged.ChannelDisplay);

			// Groups that are null or have no channels are not queued; the five checks run in TD,
			// BS, CS, CS12x, TalleLix order.
			if ((this._tdChannelSettings != null)
				&& (this._tdChannelSettings.CI.Count > 0))
			{
				this._asSavingValueList.Add(this._tdChannelSettings);
			}

			if ((this._bsChannelSettings != null)
				&& (this._bsChannelSettings.CI.Count > 0))
			{
				this._asSavingValueList.Add(this._bsChannelSettings);
			}

			if ((this._csChannelSettings != null)
				&& (this._csChannelSettings.CI.Count > 0))
			{
				this._asSavingValueList.Add(this._csChannelSettings);
			}

			if ((this._cs12xChannelSettings != null)
			   && (this._cs12xChannelSettings.CI.Count > 0))
			{
				this._asSavingValueList.Add(this._cs12xChannelSettings);
			}
			if ((this._talleLixChannelSettings != null)
				&& (this._talleLixChannelSettings.CI.Count > 0))
			{
				this._asSavingValueList.Add(this._talleLixChannelSettings);
			}

			//[2014.09.12]Update-主机端保存非表示的Channel的List，供客户端使用
			AppSettingMgr.GetInstance().NotDisplayChannelList = noDisplayValue;


			this.LOG.Info("* AppSetting * ViewMode * UpdateChannelIsDisplayValue -> End .Value " + changeValueObj.ToString(), this);

			return;
		}

		/// <summary>
		/// Marks every known channel as IDP = true for all five broadcast groups, TD, BS, CS, CS12x
		/// and TalleLix, in that order.
		/// </summary>
		private void ResetChannelSettingValue()
		{
			this.LOG.Info("* AppSetting * ViewMode * ResetChannelSettingValue -> Begin .", this);

			//重置TD
			this.ResetTDChannelSettings();

			//重置BS
			this.ResetBSChannelSettings();

			//重置CS
			this.ResetCSChannelSettings();

			//重置CS12x
			this.ResetCS12xChannelSettings();

			//重置TalleLix
			this.ResetTalleLixChannelSettings();

			this.LOG.Info("* AppSetting * ViewMode * ResetChannelSettingValue -> End .", this);

			return;
		}


		/// <summary>
		/// Sets IDP to true on each channel of the CS12x group; a null group or an empty CI leaves
		/// the method before the end log.
		/// </summary>
		private void ResetCS12xChannelSettings()
		{
			this.LOG.Info("* AppSetting * ViewMode * ResetCS12xChannelSettings -> Begin .", this);

			if ((this._cs12xChannelSettings == null)
				|| (this._cs12xChannelSettings.CI.Values.Count == 0))
			{
				return;
			}

			var valueItems = this._cs12xChannelSettings.CI.Values;
			foreach (var valueItem in valueItems)
			{
				// The loop changes the items' properties, not the collection, so writing while
				// enumerating CI.Values does not invalidate the enumerator.
				valueItem.IDP = true;

			}


			this.LOG.Info("* AppSetting * ViewMode * ResetCS12xChannelSettings -> End .", this);

			return;
		}

		/// <summary>
		/// Same reset for the TalleLix group; a null or empty group is skipped.
		/// </summary>
		private void ResetTalleLixChannelSettings()
		{
			this.LOG.Info("* AppSetting * ViewMode * ResetTalleLixChannelSettings -> Begin .", this);

			if ((this._talleLixChannelSettings == null)
				|| (this._talleLixChannelSettings.CI.Values.Count == 0))
			{
				return;
			}

			var valueItems = this._talleLixChannelSettings.CI.Values;
			foreach (var valueItem in valueItems)
			{
				valueItem.IDP = true;

			}

			this.LOG.Info("* AppSetting * ViewMode * ResetTalleLixChannelSettings -> End .", this);

			return;
		}

		/// <summary>
		/// Same reset for the CS group, which also holds the CS1 channels routed to it by
		/// UpdateChannelDictValue.
		/// </summary>
		private void ResetCSChannelSettings()
		{
			this.LOG.Info("* AppSetting * ViewMode * ResetCSChannelSettings -> Begin .", this);

			if ((this._csChannelSettings == null)
				|| (this._csChannelSettings.CI.Values.Count == 0))
			{
				return;
			}


			var valueItems = this._csChannelSettings.CI.Values;
			foreach (var valueItem in valueItems)
			{
				valueItem.IDP = true;

			}

			this.LOG.Info("* AppSetting * ViewMode * ResetCSChannelSettings -> End .", this);

			return;
		}

		/// <summary>
		/// Same reset for the BS group; a null or empty group is skipped.
		/// </summary>
		private void ResetBSChannelSettings()
		{
			this.LOG.Info("* AppSetting * ViewMode * ResetBSChannelSettings -> Begin .", this);

			if ((this._bsChannelSettings == null)
				|| (this._bsChannelSettings.CI.Values.Count == 0))
			{
				return;
			}

			var valueItems = this._bsChannelSettings.CI.Values;
			foreach (var valueItem in valueItems)
			{
				valueItem.IDP = true;

			}

			this.LOG.Info("* AppSetting * ViewMode * ResetBSChannelSettings -> End .", this);

			return;
		}

		/// <summary>
		/// Same reset for the TD group, the first one run by ResetChannelSettingValue.
		/// </summary>
		private void ResetTDChannelSettings()
		{
			this.LOG.Info("* AppSetting * ViewMode * ResetTDChannelSettings -> Begin .", this);

			if ((this._tdChannelSettings == null)
				|| (this._tdChannelSettings.CI.Values.Count == 0))
			{
				return;
			}

			var valueItems = this._tdChannelSettings.CI.Values;
			foreach (var valueItem in valueItems)
			{
				valueItem.IDP = true;

			}

			this.LOG.Info("* AppSetting * ViewMode * ResetTDChannelSettings -> End .", this);

			return;
		}




		/// <summary>
		/// Routes one hidden service ID to the channel group for its broadcast type: CS1 goes to
		/// _csChannelSettings and CS2 to _cs12xChannelSettings. VlinkTV, VlinkRadio, Vod and any
		/// other type have no group here and are ignored.
		/// </summary>
		private void UpdateChannelDictValue(Obrinix.Common.BroadcastingType broadcastType, int serviceID)
		{
			// This is always false here, because this path only hides channels; showing them again
			// is done by the reset methods.
			bool isChannelDisplay = false;
			switch (broadcastType)
			{
				case Obrinix.Common.BroadcastingType.TD:
					this.updateChannelSettingsData(this._tdChannelSettings, serviceID, isChannelDisplay);
					break;
				case Obrinix.Common.BroadcastingType.BS:
					this.updateChannelSettingsData(this._bsChannelSettings, serviceID, isChannelDisplay);
					break;
				case Obrinix.Common.BroadcastingType.CS1:
					this.updateChannelSettingsData(this._csChannelSettings, serviceID, isChannelDisplay);
					break;
				case Obrinix.Common.BroadcastingType.CS2:
					this.updateChannelSettingsData(this._cs12xChannelSettings, serviceID, isChannelDisplay);
					break;
				case Obrinix.Common.BroadcastingType.VlinkTV:
				case Obrinix.Common.BroadcastingType.VlinkRadio:
				case Obrinix.Common.BroadcastingType.Vod:
					break;
				case Obrinix.Common.BroadcastingType.TalleLix:
					this.updateChannelSettingsData(this._talleLixChannelSettings, serviceID, isChannelDisplay);
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Scans CI linearly for the first key equal to serviceID and writes isChannelDisplay to
		/// its IDP; a null item stops the search, and an unknown ID changes nothing.
		/// </summary>
		private void updateChannelSettingsData(AppChannelSettings channelSettings, int serviceID, bool isChannelDisplay)
		{
			if ((channelSettings == null)
				|| (channelSettings.CI.Count == 0))
			{
				return;
			}

			var valueItems = channelSettings.CI;
			foreach (var valueItem in valueItems)
			{
				if (valueItem.Key == serviceID)
				{
					AppChannelValueItem value = valueItem.Value;
					if (null == value)
					{ break; }
					value.IDP = isChannelDisplay;
					break;
				}
			}
		}

		#endregion

		#region HDD Category 变化时处理
		/// <summary>
		/// Applies a per-device bool to the matching record device in
		/// AppSettingAllRecordDeviceData, then queues the whole data object. No
		/// AppSettingValueChanged flag is added for this change.
		/// </summary>
		private void UpdateHDDCategoryValue(object changeValueObj)
		{

			this.LOG.Info("* AppSetting * ViewMode * UpdateHDDCategoryValue -> Begin .", this);
			foreach (KeyValuePair<Type, object> item in this._asDataDict)
			{
				if (item.Key == typeof(AppSettingAllRecordDeviceData))
				{
					AppSettingAllRecordDeviceData value = (AppSettingAllRecordDeviceData)item.Value;
					// The argument must be a boxed KeyValuePair<AppRecordDeviceList, bool>; this
					// cast runs before the empty check, so a wrong type throws even when there are
					// no devices.
					KeyValuePair<AppRecordDeviceList, bool> selectedDeviceItem = (KeyValuePair<AppRecordDeviceList, bool>)changeValueObj;

					// With no device data, the error is logged and the method returns without the
					// end log.
					if ((value == null) || (value.AllRecordDeviceData.Count == 0))
					{
						this.LOG.Err("Can't find selected Record Device" + selectedDeviceItem.Key.RecordDeviceID + selectedDeviceItem.Key.RecordDeviceName, this);
						return;
					}

					foreach (AppSettingRecordDevice deviceItem in value.AllRecordDeviceData)
					{
						// Example: a selected key with RecordDeviceID "A" and Value true sets
						// IRDSID to true on the device whose RDSID is "A"; if no RDSID matches,
						// nothing is queued.
						if (deviceItem.RDSID.Equals(selectedDeviceItem.Key.RecordDeviceID))
						{
							//判断根据画面传进来的当前设备的字符串账户.
							deviceItem.IRDSID = selectedDeviceItem.Value;
							// CurrentSelectedDeviceID is taken from the main device service, not
							// from the selected device, each time a match is found.
							MainDeviceService mainDevice = this.GetMainDeviceService();
							value.CurrentSelectedDeviceID = mainDevice.MainDeviceServiceID;
							this._asSavingValueList.Add(value);

							break;
						}
					}
				}
			}
			this.LOG.Info("* AppSetting * ViewMode * UpdateHDDCategoryValue -> End .", this);
		}

		#endregion

	}
}
