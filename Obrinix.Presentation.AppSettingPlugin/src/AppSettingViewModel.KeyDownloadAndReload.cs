/*
 * Relays an asynchronous key download from the model to this view model's own completion event,
 * converts delay-time codes to and from UI indexes, and re-reads single settings. Display-position
 * settings are reloaded by putting one enum into the shared _dbValueEnumList, resolving it to a
 * setting type in GetDataFromDB, and asking the model to load values for those types. Each such
 * reload clears and refills that same list, so earlier contents are discarded. The other settings
 * are read directly from the AppSettingMgr singleton without a database query.
 */
#region Using Directives

using Obrinix.Common;
using Obrinix.Common.Setting;
using Obrinix.Common.Setting.WebApi;
using System;
using System.Collections.Generic;
using System.Windows;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.SettingMsgBoxDialog;
using Obrinix.Presentation.ComDef.Utility;
using static Obrinix.Presentation.ComDef.DiscMoveInterface;

#endregion

namespace Obrinix.Presentation.AppSettingPlugin
{
    public partial class AppSettingViewModel 
    {
        #region Fields

        /// <summary>
        /// Stored in a field so the handler lambda can refer to itself and unsubscribe from the
        /// model's completion event.
        /// </summary>
        private event EventHandler<AsyncEventWithDataArgs<Tuple<ACKeyDetectAndDownloadResultEnum, AsyncEventWithNoDataArgs>>> DownLoadKeyHandler;

        #endregion

        #region public methods

        /// <summary>
        /// ACKey情報を取得する処理を実施 
        /// </summary>
        public void DownLoadACKeyAsy()
        {
            // The handler detaches itself before forwarding, so each subscription passes on at
            // most one completion to DownLoadAsKeyComplete.
            DownLoadKeyHandler = (s, e) =>
            {
                _asModel.ACKeyDownloadCompleted -= DownLoadKeyHandler;
                 if (DownLoadAsKeyComplete != null)
                 {
                     //完成したら、VMにそのイベントを伝えましょう
                     DownLoadAsKeyComplete(this,e);
                 }
            };
            // Subscribing before starting the download means a completion raised during the call
            // is still caught.
            _asModel.ACKeyDownloadCompleted += DownLoadKeyHandler;
            _asModel.DownLoadACKeyAsy();
        }

        /// <summary>
        /// 遅延時間 String To UI index 
        /// </summary>
        /// <param name="strDelay">遅延時間定義</param>
        /// <returns>UI index</returns>
        public int ConvertDelayTime2Index(string strDelay)
        {
            // Strings other than the three known durations fall back to index 1, the same as
            // "PT2M"; for example "PT10M" gives 1. A null strDelay throws, because Equals is
            // called on it.
            int retIndex = 1;
            if (strDelay.Equals("PT1M"))
            {
                retIndex = 0;
            }
            else if (strDelay.Equals("PT2M"))
            {
                retIndex = 1;
            }
            else if (strDelay.Equals("PT5M"))
            {
                retIndex = 2;
            }
            else
            {
                retIndex = 1;
            }

            return retIndex;
        }

        /// <summary>
        /// 視聴予約遅延終了時間　UI index　To  String
        /// </summary>
        /// <param name="index">index</param>
        /// <returns>遅延時間定義</returns>
        private string ConvertUIIndex2DelayString(int index)
        {
            string strDelay = string.Empty;
            // Inverse of ConvertDelayTime2Index for indexes 0 to 2. Any other index, for example
            // -1 or 3, yields "PT2M", so the result is always one of the three ISO 8601 durations.
            switch (index)
            {
                case 0:
                    strDelay = "PT1M";
                    break;
                case 1:
                    strDelay = "PT2M";
                    break;
                case 2:
                    strDelay = "PT5M";
                    break;
                default:
                    strDelay = "PT2M";
                    break;
            }
            return strDelay;
        }
        
        /// <summary>
        /// 指定した設定種別に対応するDB保存値を取得します。
        /// </summary>
        /// <param name="appSettingTypeList">取得対象の設定種別リスト</param>
        /// <returns>型ごとの取得データ</returns>
        private Dictionary<Type, object> GetDataFromDB(List<AppDBValueEnum> appSettingTypeList)
        {
            Dictionary<Type, object> loadedData = new Dictionary<Type, object>();

            // Enums whose looked-up type is null are left out, so only resolvable types reach the
            // model.
            List<Type> neededQueryType = new List<Type>();
            foreach (AppDBValueEnum dbEnumItem in appSettingTypeList)
            {
                // Finds the type registered for this enum in _settingDBTypeDict; only its Value,
                // the setting type, is used.
                var neededType = _settingDBTypeDict.FindMatched(t => t.Key.Equals(dbEnumItem));
                if (neededType.Value != null)
                {
                    neededQueryType.Add(neededType.Value);
                }
            }

            // When nothing resolves, the model is not called and an empty dictionary is returned,
            // so callers keep their defaults.
            if (neededQueryType.Count > 0)
            {
                loadedData = this._asModel.LoadDBValue(neededQueryType);
            }

            return loadedData;
        }

        public bool ReloadAppMiniSettingValue()
        {
            // Stays true when no record is loaded or the stored value is not an
            // AppSettingFrontMini.
            bool bIsFrontMini = true;
            // 表示位置情報だけ取得する
            _dbValueEnumList.Clear();
            _dbValueEnumList.Add(AppDBValueEnum.APPSET_MINIFRONT);
            var data = GetDataFromDB(_dbValueEnumList);
            // Only the entry keyed by AppSettingFrontMini is used, and the loop stops after it.
            foreach (var item in data)
            {
                if (item.Key.Equals(typeof(AppSettingFrontMini)) && item.Value != null)
                {
                    AppSettingFrontMini databaseValue = item.Value as AppSettingFrontMini;
                    // The as cast yields null for an object of another type; breaking keeps the
                    // default.
                    if (null == databaseValue)
                    {
                        break;
                    }

                    bIsFrontMini = databaseValue.IsFrontMini;
                    break;
                }
            }
            return bIsFrontMini;
        }

        public bool ReloadAppNormalSettingValue()
        {
            // Defaults to false, unlike the mini setting, which defaults to true.
            bool bRet = false;
            // 表示位置情報だけ取得する
            _dbValueEnumList.Clear();
            _dbValueEnumList.Add(AppDBValueEnum.APPSET_FRONT);
            var data = GetDataFromDB(_dbValueEnumList);
            foreach (var item in data)
            {
                // Same lookup pattern as the mini reload, but keyed by AppSettingFront.
                if (item.Key.Equals(typeof(AppSettingFront)) && item.Value != null)
                {
                    AppSettingFront databaseValue = item.Value as AppSettingFront;
                    if (null == databaseValue)
                    {
                        break;
                    }

                    bRet = databaseValue.IsFront;
                    break;
                }
            }
            return bRet;
        }

        public bool ReloadAppFullScreenSettingValue()
        {
            // Defaults to false when no AppSettingFrontFullScreen record is loaded.
            bool bIsFrontFullScreen = false;
            // 表示位置情報だけ取得する
            _dbValueEnumList.Clear();
            _dbValueEnumList.Add(AppDBValueEnum.APPSET_FRONTFULLSCREEN);
            var data = GetDataFromDB(_dbValueEnumList);
            foreach (var item in data)
            {
                if (item.Key.Equals(typeof(AppSettingFrontFullScreen)) && item.Value != null)
                {
                    AppSettingFrontFullScreen databaseValue = item.Value as AppSettingFrontFullScreen;
                    if (null == databaseValue)
                    {
                        break;
                    }

                    bIsFrontFullScreen = databaseValue.IsFrontFullScreen;
                    break;
                }
            }
            return bIsFrontFullScreen;
        }

        public bool ReloadAppFlickControlValue()
        {
            // Read from the in-memory setting manager rather than through GetDataFromDB.
            return AppSettingMgr.GetInstance().IsPlayFlickControl;
        }

        public bool ReloadGetAgeLimitEPGValue()
        {
            // An out argument must be assigned by the called method, so this initial true never
            // reaches the caller.
            bool bIsGetAgeLimitEPG = true;
            AppSettingMgr.GetInstance().GetAppSettingGetAgeLimitEPG(out bIsGetAgeLimitEPG);
            return bIsGetAgeLimitEPG;
        }

        public bool ReloadGetInterestedEPGMarkValue()
        {
            // As above, the initializer is always replaced by the out value.
            bool bIsGetInterestedEPGMark = true;
            AppSettingMgr.GetInstance().GetAppSettingGetInterestedEPGMark(out bIsGetInterestedEPGMark);
            return bIsGetInterestedEPGMark;
        }

        public bool ReloadGetMySearchEPGMarkValue()
        {
            bool bIsGetMySearchEPGMark = true;
            AppSettingMgr.GetInstance().GetAppSettingGetMySearchEPGMark(out bIsGetMySearchEPGMark);
            return bIsGetMySearchEPGMark;
        }

        public bool ReloadNicoNicoPlayerStateValue()
        {
            // The false initializer is overwritten by the out value.
            bool bIsNicoNicoPlayState = false;
            AppSettingMgr.GetInstance().GetAppSettingNicoNicoPlayState(out bIsNicoNicoPlayState);
            return bIsNicoNicoPlayState;
        }
        
        public string ReloadGetTalleLixAccountValue()
        {
            // The empty-string initializer is replaced by whatever the manager assigns to the out
            // argument.
            string bIsTalleLixAccount = string.Empty;
            AppSettingMgr.GetInstance().GetAppSettingTalleLixAccount(out bIsTalleLixAccount);
            return bIsTalleLixAccount;
        }

        public string ReloadGetTalleLixPasswordValue()
        {
            // Same out pattern as the account reload.
            string IsTalleLixPassword = string.Empty;
            AppSettingMgr.GetInstance().GetAppSettingTalleLixPassword(out IsTalleLixPassword);
            return IsTalleLixPassword;
        }

        public bool IsChannelFirstGet()
        {
            return _isChannelFirstGet;
        }

        #endregion

        #region private methods

        #region 初期化メソッド


        /// <summary>
        /// VMのイベント初期化処理
        /// </summary>
        private void InitViewModeEvent()
        {
        }

        #endregion

        #endregion


        #region public 2013/8/13 #2563対応 ここから

        /// <summary>
        /// ch listが存在しているのか確認、返す
        /// </summary>
        /// <returns></returns>
        public bool IsAppSettingChannelListExist()
        {
            // Logs the flag before returning it.
            LOG.Info("* AppSetting * ViewMode * IsAppSettingChannelListExist Return : " + _isChannelExist.ToString(), this);
            return _isChannelExist;
        }

        #endregion
        #region HelpMenu更新用

        /// <summary>
        /// Delegate type for a method that takes an HDDListGetResponse and returns nothing.
        /// </summary>
        delegate void DelGetHDDInfo(HDDListGetResponse obj);
        #endregion
    }
}
