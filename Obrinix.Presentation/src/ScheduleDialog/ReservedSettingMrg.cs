/*
 * A single shared instance, created on first request, keeps the reservation-editing defaults
 * between uses of the editing screen: the last chosen device, a condition id and two cached
 * quality values. InitializeData stores the device list and builds a per-device quality map from
 * each recorder's type and from the app settings. GetDefaultQuality and GetDefaultBdrAvcQuality
 * read that map only while their cached value is still -1. SetDefaultValue replaces the device and
 * condition, plus any quality not passed as -1, so later getter calls return the saved value
 * instead of recomputing it. If InitializeData has not run, the map is empty and every lookup
 * falls back to STD.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Common.Utility;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.UIPluginManager;

namespace Obrinix.Presentation.ScheduleDialog
{
    /// <summary>
    /// 予約編集のアプリケーション設定のマネジャークラス
    /// </summary>
    public class ReservedSettingMrg
    {
        /// <summary>
        /// 予約編集のアプリケーション設定のマネジャークラスの唯一のインスタンス
        /// </summary>
        private static ReservedSettingMrg _Insatance;

        /// <summary>
        /// デフォルトの装置
        /// </summary>
        private EditScheduleDevice _DefaultDevice;

        /// <summary>
        /// デフォルトの条件
        /// </summary>
        private int _ConditionId;

        /// <summary>
        /// ログ
        /// </summary>
        private ILogger _Logger = LoggerManager.Create(LoggerConfig.CONFIG_NAME_SCHEDULE);

        /// <summary>
        /// ログヘッダ
        /// </summary>
        private string _LoggerHeader = "ReserveSchedule : ";

        /// <summary>
        /// 現在選択して通信している装置リスト
        /// </summary>
        private List<DeviceService> _CurrentDevices = new List<DeviceService>();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        private ReservedSettingMrg()
        {

        }

        /// <summary>
        /// デフォルトの装置
        /// </summary>
        public EditScheduleDevice DefaultDevice
        {
            get
            {
                return _DefaultDevice;
            }
            set
            {
                _DefaultDevice = value;
            }
        }

        /// <summary>
        /// デフォルトの条件
        /// </summary>
        public int ConditionId
        {
            get
            {
                return _ConditionId;
            }
            set
            {
                _ConditionId = value;
            }
        }

        /// <summary>
        /// 現在選択して通信している装置リスト
        /// </summary>
        public List<DeviceService> CurrentDevices
        {
            get
            {
                return _CurrentDevices;
            }
        }

        /// <summary>
        /// アプリケーション設定のマネジャークラスのインスタンスを取得する
        /// </summary>
        /// <returns>アプリケーション設定のマネジャークラス</returns>
        public static ReservedSettingMrg GetInstance()
        {
            //未作成の場合
            if (_Insatance == null)
            {
                //新規作成する
                _Insatance = new ReservedSettingMrg();
            }

            // Every caller gets this same object, so values saved through SetDefaultValue are seen
            // by the next caller that asks for defaults.
            return _Insatance;
        }

        /// <summary>
        /// 予約編集画面けらくリだぶるくりっくデフォルト装置
        /// </summary>
        /// <param name="devicelist">開いた予約編集画面の装置リスト</param>
        /// <returns>デフォルトの装置は装置リストのインデックス。　その他◆０</returns>
        public int GetDefaultDeviceIndex(ObservableCollection<EditScheduleDevice> devicelist)
        {
            _Logger.Info(string.Format("{0} GetDefaultDeviceIndex Begin.", _LoggerHeader));

            EditScheduleDevice defaultDeviceTemp = null;
            int index = 0;

            // With no saved default, index 0 is returned, which selects the first entry of the
            // list.
            if (DefaultDevice == null)
            {
                _Logger.Info(string.Format("{0} defaultDevice is null", _LoggerHeader));

                return 0;
            }

            _Logger.Info(string.Format("{0} defaultDevice is {1}", _LoggerHeader, DefaultDevice.ToString()));

            defaultDeviceTemp = DefaultDevice;
            // The first pass compares the ToString text of the saved device with each entry, so an
            // exact text match wins even when another entry has the same DeviceId.
            for (index = 0; index < devicelist.Count; index++)
            {
                if (defaultDeviceTemp.ToString().Equals(devicelist[index].ToString()))
                {
                    return index;
                }
            }

            // This is reached only after the text pass found nothing, which leaves index equal to
            // Count. The second pass then matches on DeviceId alone, so an entry whose text
            // differs but whose id matches is still found.
            if (index == devicelist.Count)
            {
                for (index = 0; index < devicelist.Count; index += 1)
                {
                    if (defaultDeviceTemp.DeviceId == devicelist[index].DeviceId)
                    {
                        return index;
                    }
                }
            }

            _Logger.Info(string.Format("{0} GetDefaultDeviceIndex end.", _LoggerHeader));

            // When neither pass matches, 0 is returned, the same as when no default is saved. For
            // an empty devicelist both loops are skipped and 0 is still returned, although there
            // is no entry 0.
            return 0;
        }

        /// <summary>
        /// 予約編集画面けらくリだぶるくりっくデフォルト条件
        /// </summary>
        /// <returns>デフォルトの条件はその条件のＩＤ。その他◆０</returns>
        public int GetDefaultConditionIndex()
        {
            // Returns the stored ConditionId unchanged; it is 0 until SetDefaultValue assigns one.
            return ConditionId;
        }

        /// <summary>
        /// 自動予約の画質テキスト
        /// </summary>
        public string QualityTextOfAutoSchedule
        {
            // Fixed text with no setter; this class never changes it.
            get { return _QualityTextOfAutoSchedule; }
        }
        /// <summary>
        /// 自動予約のラジオボタン画質テキスト
        /// </summary>
        private string _QualityTextOfAutoSchedule = "(アプリ設定で指定した値)";


        /// <summary>
        /// DUO画質の情報を保持するクラス
        /// </summary>
        Dictionary<string, QualityMode> appSettingsRecodeQualityMode = new Dictionary<string, QualityMode>();
        /// <summary>
        /// -1 marks the value as not yet decided. GetDefaultQuality fills it on its first call and
        /// keeps it until SetDefaultValue replaces it.
        /// </summary>
        int lastQuality = -1;
        /// <summary>
        /// Works like lastQuality, but GetDefaultBdrAvcQuality fills it and uses its own mapping.
        /// </summary>
        int lastBdrAvcQuality = -1;



        /// <summary>
        /// 初期化する
        /// </summary>
        public void InitializeData(List<DeviceService> deviceList)
        {
            using (var methodInOut = new MethodInOut("[ReservedSettingMrg] InitializeData(deviceList.Count={0})", deviceList == null ? "null" : deviceList.Count.ToString()))
            {
                // The list reference itself is kept, and null is accepted; getAppSettingRecordMode
                // then only applies the app-setting entries.
                _CurrentDevices = deviceList;

                //DUO画質情報の初期化
                appSettingsRecodeQualityMode.Clear();
                // The map is rebuilt from scratch, so entries for devices that are no longer in
                // the list are dropped.
                appSettingsRecodeQualityMode = getAppSettingRecordMode(deviceList);

                methodInOut.Result("");
            }
        }

        /// <summary>
        /// DUO画質情報の初期化
        /// </summary>
        Dictionary<string, QualityMode> getAppSettingRecordMode(List<DeviceService> dsList)
        {
            Dictionary<string, QualityMode> dic = new Dictionary<string, QualityMode>();

            //機種ごとに取得不可な値を設定
            if (dsList != null)
            {
                foreach (DeviceService ds in dsList)
                {
                    // Device-type defaults are set first. Recorder types not listed here get no
                    // entry unless the app settings supply one.
                    switch (ds.Properties.DeviceType)
                    {
                        case DeviceType.STD_ZR:
                            dic[ds.Properties.Id] = QualityMode.STD3;
                            break;
                        case DeviceType.SMALL:
                        case DeviceType.SMALL_NEW:
                            dic[ds.Properties.Id] = QualityMode.HIGH3;
                            break;
                        case DeviceType.DEVICE_TYPE_GRAFFIA:
                            dic[ds.Properties.Id] = QualityMode.UNDEFINED;
                            break;
                    }
                }
            }

            Dictionary<string, AppSettingRecordModeEnum> appSettingsRecodeMode;
            // App-setting entries are written after the type defaults and overwrite them for the
            // same key. For example, a SMALL device set to High ends as HIGH rather than HIGH3.
            // The keys come from the settings, so they may name ids that are not in dsList.
            if (AppSettingMgr.GetInstance().GetAppSettingRecordMode(out appSettingsRecodeMode))
            {
                foreach (var modePair in appSettingsRecodeMode)
                {

                    // Any setting value not listed in the switch keeps this STD value.
                    QualityMode quality = QualityMode.STD;

                    switch (modePair.Value)
                    {
                        case AppSettingRecordModeEnum.High:
                            quality = QualityMode.HIGH;
                            break;
                        case AppSettingRecordModeEnum.Std:
                            quality = QualityMode.STD1;
                            break;
                        case AppSettingRecordModeEnum.Express:
                            quality = QualityMode.EXP;
                            break;
                        case AppSettingRecordModeEnum.High1:
                            quality = QualityMode.HIGH1;
                            break;
                        case AppSettingRecordModeEnum.Std2:
                            quality = QualityMode.STD2;
                            break;
                        case AppSettingRecordModeEnum.High2:
                            quality = QualityMode.HIGH2;
                            break;
                        case AppSettingRecordModeEnum.Follow:
                            quality = QualityMode.STD;
                            break;
                        case AppSettingRecordModeEnum.DeviceLimit:
                            // Skipping the write keeps any device-type entry, so an STD_ZR device
                            // stays STD3. A device without a type entry gets no entry at all, and
                            // lookups for it fall back to STD.
                            continue; // 通常画質は除外
                    }
                    dic[modePair.Key] = quality;
                }
            }
            return (dic);
        }

        /// <summary>
        /// 録画モードを取得する
        /// </summary>
        /// <param name="deviceId">装置ID</param>
        /// <returns>録画モード</returns>
        public int GetAppSettingsRecodeQualityMode(string deviceId)
        {
            // When deviceId has no entry, STD is returned, the same as Follow. That happens for
            // a recorder type that is not listed above and has no app setting, for one marked
            // DeviceLimit, or when InitializeData has not been called.
            QualityMode quality;
            if (!appSettingsRecodeQualityMode.TryGetValue(deviceId, out quality))
            {
                quality = QualityMode.STD;
            }
            return (int)quality;
        }

        /// <summary>
        /// DUO画質の初期化
        /// </summary>
        public int GetDefaultQuality(string deviceId)
        {
            using (var methodInOut = new MethodInOut("[ReservedSettingMrg] GetDefaultQuality({0})", deviceId))
            {
                // The cache is not tied to a device: the value is worked out from the first
                // deviceId requested and then returned for any later deviceId.
                if (lastQuality == -1)
                {
                    int selValue = GetAppSettingsRecodeQualityMode(deviceId);
                    // Only three results are possible: STD stays STD, UNDEFINED stays UNDEFINED,
                    // and every other mode becomes STD3. For example, a SMALL device with no
                    // setting maps to HIGH3, and this switch turns it into STD3.
                    switch (selValue)
                    {
                        case (int)QualityMode.STD:
                            lastQuality = (int)QualityMode.STD;
                            break;
                        case (int)QualityMode.UNDEFINED:
                            lastQuality = (int)QualityMode.UNDEFINED;
                            break;
                        default:
                            lastQuality = (int)QualityMode.STD3;
                            break;

                    }
                }
                methodInOut.Result(lastQuality.ToString());
                return lastQuality;
            }
        }

        /// <summary>
        /// BDR画質の初期化
        /// </summary>
        public int GetDefaultBdrAvcQuality(string deviceId)
        {
            using (var methodInOut = new MethodInOut("[ReservedSettingMrg] GetDefaultBdrAvcQuality({0})", deviceId))
            {
                if (lastBdrAvcQuality == -1)
                {
                    int selValue = GetAppSettingsRecodeQualityMode(deviceId);
                    // STD is replaced by HIGH3 and any other mode passes through. For example, a
                    // device with no map entry gives STD and becomes HIGH3, while an STD_ZR device
                    // with no setting keeps STD3.
                    lastBdrAvcQuality = (selValue == (int)QualityMode.STD) ? (int)QualityMode.HIGH3 : selValue;
                }
                methodInOut.Result(lastBdrAvcQuality.ToString());
                return lastBdrAvcQuality;
            }
        }

        /// <summary>
        /// デフォルトの画質、装置、条件
        /// </summary>
        public void SetDefaultValue(EditScheduleDevice editdevice, int conditionid, int quality, int bdrAvcQuality)
        {
            // The quality ints are cast to QualityMode only to build the log text; -1 has no named
            // member, so it shows as a number.
            using (var methodInOut = new MethodInOut("[ReservedSettingMrg] SetDefaultValue({0}, {1}, {2}, {3})", editdevice == null ? "null" : editdevice.DeviceName, conditionid, (QualityMode)quality, (QualityMode)bdrAvcQuality))
            {
                // Device and condition are always overwritten, even with null. A null device makes
                // GetDefaultDeviceIndex return 0 on its next call.
                DefaultDevice = editdevice;
                ConditionId = conditionid;

                // Passing -1 keeps the current cache. If the cache is still -1, the value is
                // worked out again from the map on the next getter call.
                if (-1 != quality)
                {
                    lastQuality = quality;
                }
                if (-1 != bdrAvcQuality)
                {
                    lastBdrAvcQuality = bdrAvcQuality;
                }

                methodInOut.Result("");
            }
        }
    }
}
