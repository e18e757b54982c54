/*
 * Keeps one table for the whole process, reached through GetInstance. For each NVR device, it
 * records 1 if that device's HDD with id 1 is registered and mounted, and 0 otherwise.
 * SetDeviceServiceInfo creates the table on first use, drops offline devices and queries every
 * current device not yet recorded. Each reply writes an entry, and SetDeviceServiceInfoCompleted
 * is raised once the entry count equals the number of current devices. UpdateDeviceServiceInfo
 * re-queries one device and raises UpdateDeviceServiceInfoCompleted. StorageIdToName turns a
 * device and storage id into display text, using the table to correct the id for nasne devices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Common.Utility;
using Obrinix.Common.Setting;

namespace Obrinix.Presentation.ComDef
{
    public class DeviceServiceWithHddInfo
    {
        /// <summary>
        /// デバイスサービスHDD情報更新イベント
        /// </summary>
        public EventHandler<AsyncEventWithNoDataArgs> UpdateDeviceServiceInfoCompleted = null;

        /// <summary>
        /// デバイスサービスHDD情報登録イベント
        /// </summary>
        public EventHandler<AsyncEventWithNoDataArgs> SetDeviceServiceInfoCompleted = null;

        // 唯一、静的DeviceServiceWithHddInfoを保持します。  
        private static DeviceServiceWithHddInfo _Insatance;

        // アクセスハンドラを実装します 
        public static DeviceServiceWithHddInfo GetInstance()
        {
            // Created on the first call; every caller then shares the same table and events.
            if (_Insatance == null)
                _Insatance = new DeviceServiceWithHddInfo();

            return _Insatance;
        }

        /// <summary>
        /// DeviceServiceのHDD情報
        /// </summary>
        private Dictionary<DeviceService, int> _deviceServiceInfo;

        /// <summary>
        /// DeviceServiceのHDD情報を取得。
        /// </summary>
        public Dictionary<DeviceService, int> DeviceServiceInfo
        {
            // Stays null until SetDeviceServiceInfo creates it, so the reply handlers in this
            // class require that call to have run first.
            get { return _deviceServiceInfo; }
            set { _deviceServiceInfo = value; }
        }

        private ILogger logger = LoggerManager.Create(LoggerConfig.NasneSchedulePlugin);

        // コンストラクタを禁止します。  
        private DeviceServiceWithHddInfo() { }

        /// <summary>
        /// DeviceServiceのHDD情報を取得（one by one)。
        /// </summary>
        public void UpdateDeviceServiceInfo(DeviceService ds)
        {
            if (ds == null)
            {
                return;
            }
            // Skipped devices get no query, so UpdateDeviceServiceInfoCompleted is not raised for
            // them.
            if (ds.Properties.IsNetworkDmsWithoutoNvr)
            {
                //NVR以外の場合はスルー
                return;
            }

            // A new DeviceOperator is made per call; the handler unsubscribes from it on its first
            // run, so each query is handled once.
            DeviceOperator devOp = new DeviceOperator(ds);

            EventHandler<AsyncEventWithDataArgs<object>> handler = null;
            handler = (s, e) =>
            {
                // 後始末
                devOp.HDDListGetUpdate -= handler;
                // Any reply that is not an HDDListGetResponse, including null Data, records the
                // device as 0 in the last else branch.
                if (e.Data is Obrinix.Common.Setting.WebApi.HDDListGetResponse)
                {
                    Obrinix.Common.Setting.WebApi.HDDListGetResponse hddr = e.Data as Obrinix.Common.Setting.WebApi.HDDListGetResponse;
                    if (hddr != null)
                    {
                        if (hddr.HDD != null)
                        {
                            // The device name and disk count are logged before any disk is
                            // evaluated.
                            logger.Info("SchedulePluginViewModel : GetHDDList " +
                                        "the device: " + ds.Properties.Name +
                                        ", its HDD count is :" + hddr.HDD.Length.ToString());

                            // Each disk writes the entry until an attached disk sets 1 and ends the
                            // loop. Example: disks with ids 1 and 2 end at 1.
                            foreach (Obrinix.Common.Setting.WebApi.HDDListGetResponse.Hdd h in hddr.HDD)
                            {
                                // Only the disk with id 1 counts, and only when it is both
                                // registered and mounted. An empty HDD array runs no iteration and
                                // writes nothing, so any earlier entry for the device stays as it
                                // was.
                                if ((h.id.Equals(1)) && (h.registerFlag.Equals(1)) && (h.mountStatus.Equals(1)))
                                {
                                    if (DeviceServiceInfo.ContainsKey(ds))
                                    {
                                        DeviceServiceInfo[ds] = 1;
                                    }
                                    else
                                    {
                                        DeviceServiceInfo.Add(ds, 1);
                                    }
                                    break;
                                }
                                else
                                {
                                    if (DeviceServiceInfo.ContainsKey(ds))
                                    {
                                        DeviceServiceInfo[ds] = 0;
                                    }
                                    else
                                    {
                                        DeviceServiceInfo.Add(ds, 0);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A response without an HDD array records 0.
                            if (DeviceServiceInfo.ContainsKey(ds))
                            {
                                DeviceServiceInfo[ds] = 0;
                            }
                            else
                            {
                                DeviceServiceInfo.Add(ds, 0);
                            }
                        }
                    }
                    else
                    {
                        if (DeviceServiceInfo.ContainsKey(ds))
                        {
                            DeviceServiceInfo[ds] = 0;
                        }
                        else
                        {
                            DeviceServiceInfo.Add(ds, 0);
                        }
                    }
                }
                else
                {
                    if (DeviceServiceInfo.ContainsKey(ds))
                    {
                        DeviceServiceInfo[ds] = 0;
                    }
                    else
                    {
                        DeviceServiceInfo.Add(ds, 0);
                    }
                }
                if (UpdateDeviceServiceInfoCompleted != null)
                {
                    // Raised with a null argument whatever value was recorded; subscribers read
                    // DeviceServiceInfo for the result.
                    UpdateDeviceServiceInfoCompleted(this, null);
                }
            };
            devOp.HDDListGetUpdate += handler;
            // The handler is attached before HDDListGet starts the query, so the reply cannot
            // arrive unhandled.
            devOp.HDDListGet();
        }

        private void GetDeviceHDDInfo(DeviceService ds)
        {
            // The device manager is needed here for the number of current NVR devices used in the
            // completion check.
            IDeviceManager dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;

            if (dm == null)
            {
                return;
            }
            if (ds.Properties.IsNetworkDmsWithoutoNvr)
            {
                //NVR以外の場合はスルー
                return;
            }

            DeviceOperator devOp = new DeviceOperator(ds);

            EventHandler<AsyncEventWithDataArgs<object>> handler = null;
            handler = (s, e) =>
            {
                // 後始末
                devOp.HDDListGetUpdate -= handler;
                if (e.Data == null)
                {
                    // With no data the device is recorded as 0, replacing any entry that
                    // already exists.
                    DeviceServiceInfo[ds] = 0;
                }
                else if (e.Data is Obrinix.Common.Setting.WebApi.HDDListGetResponse)
                {
                    Obrinix.Common.Setting.WebApi.HDDListGetResponse hddr = e.Data as Obrinix.Common.Setting.WebApi.HDDListGetResponse;
                    if (hddr != null)
                    {
                        if (hddr.HDD != null)
                        {
                            // The entry starts at 0 and the loop can only raise it to 1; with no
                            // break, any qualifying disk sets 1.
                            if (!DeviceServiceInfo.ContainsKey(ds))
                            {
                                DeviceServiceInfo.Add(ds, 0);
                            }
                            foreach (Obrinix.Common.Setting.WebApi.HDDListGetResponse.Hdd h in hddr.HDD)
                            {
                                if ((h.id.Equals(1)) && (h.registerFlag.Equals(1)))
                                {
                                    if (h.mountStatus.Equals(1))
                                    {
                                        DeviceServiceInfo[ds] = 1;
                                    }
                                }
                            }
                        }
                    }
                }
                // Any other reply still records the device as 0.
                if (!DeviceServiceInfo.ContainsKey(ds))
                {
                    DeviceServiceInfo.Add(ds, 0);
                }
                // Each reply adds at most one entry, so reaching the current device count means
                // every queried device has answered. Example: with 3 current devices and 1 already
                // recorded, 2 queries are sent, and the second reply brings the count to 3 and
                // raises the event.
                if (DeviceServiceInfo.Count == dm.CurrentNvrDeviceCollection.Count)
                {
                    if (SetDeviceServiceInfoCompleted != null)
                    {
                        SetDeviceServiceInfoCompleted(this, null);
                    }
                }
            };
            devOp.HDDListGetUpdate += handler;
            devOp.HDDListGet();
        }
        
        /// <summary>
        /// DeviceServiceのHDD情報を設定（one by one)
        /// </summary>
        public void SetDeviceServiceInfo()
        {
            IDeviceManager dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
         
            if (dm == null)
            {
                return;
            }

            // Creates the table on first use, which the reply handlers depend on.
            if (DeviceServiceInfo == null)
            {
                DeviceServiceInfo = new Dictionary<DeviceService, int>();
            }
            
            // Offline devices are removed so their old values do not count toward the completion
            // check, and they are queried afresh once current again.
            foreach (DeviceService ofds in dm.CurOfflineNvrDeviceCollection)
            {
                if (DeviceServiceInfo.ContainsKey(ofds))
                {
                    DeviceServiceInfo.Remove(ofds);
                }
            }

            // When the table already holds as many entries as there are current devices, the event
            // is raised here, before the loop below runs.
            if (DeviceServiceInfo.Count == dm.CurrentNvrDeviceCollection.Count)
            {
                if (SetDeviceServiceInfoCompleted != null)
                {
                    SetDeviceServiceInfoCompleted(this, null);
                }
            }

            // Only devices without an entry are queried; recorded values are kept, and
            // UpdateDeviceServiceInfo re-queries a single device.
            foreach (DeviceService ds in dm.CurrentNvrDeviceCollection)
            {
                if (!DeviceServiceInfo.ContainsKey(ds))
                {
                    GetDeviceHDDInfo(ds);
                }
            }
        }

        /// <summary>
        /// Storage情報の取得
        /// </summary>
        public string StorageIdToName(DeviceService ds, int storageId, bool checkConnectingOfNasneOuterHdd, string outerStorageName = null)
        {
            // Returned as an empty string when ds or its Properties is null.
            string ret = string.Empty;

            if(ds != null && ds.Properties != null)
            {
                switch (ds.Properties.DeviceType)
                {
                    case DeviceType.TypeNasne:      // nasne
                    case DeviceType.TypeSVRS:       // PC Nasne
                    case DeviceType.TypePCNasne:    // PC Nasne V1
                        try
                        {
                            //PC9でバグがあり、NasneのHDDにつながっていないのに、ただしく取れないことがあります。
                            //なので、IdをEPGH内部管理で修正。
                            int sid = storageId;
                            // For a nasne asked to check its outer HDD, a storage id of 1 whose
                            // recorded state is not 1 is replaced with 0 before naming. With no
                            // entry for the device, the id is kept as given.
                            if (checkConnectingOfNasneOuterHdd && ds.Properties.DeviceType == DeviceType.TypeNasne && sid == 1
                                && DeviceServiceInfo != null && DeviceServiceInfo.ContainsKey(ds) && DeviceServiceInfo[ds] != 1)
                            {
                                //外付けHDDにつながっていないのに、nanse本体外付けHDDモードになっている場合
                                sid = 0;
                            }
                            // outerStorageName is not passed on for these device types, so no
                            // suffix is appended.
                            ret = StorageIdToName(ds.Properties.Name, sid);
                        }
                        catch (Exception)
                        {
                            // Any exception while building the text falls back to the bare device
                            // name.
                            ret = ds.Properties.Name;
                        }
                        break;
                    case DeviceType.TypeRDZD:       // torne
                        // Only the model bits of DeviceTypeFlags choose the branch: S4 and S2
                        // models get storage-specific text, and other torne models just the device
                        // name.
                        switch (ds.Properties.DeviceTypeFlags & DeviceTypeFlags.ModelMask)
                        {
                            case DeviceTypeFlags.TypeRDZDS4:
                            case DeviceTypeFlags.TypeRDZDS2:
                                ret = StorageIdToName(ds.Properties.Name, storageId, outerStorageName);
                                break;
                            case DeviceTypeFlags.TypeRDZD:
                            default:
                                ret = ds.Properties.Name;
                                break;
                        }
                        break;
                    case DeviceType.TypeNone:
                    default:
                        ret = ds.Properties.Name;
                        break;
                }
            }

            return ret;
        }

        public string StorageIdToName(string deviceName, int storageId, string outerStorageName = null)
        {
            string ret = string.Empty;

            // Ids are compared with StorageType values; an id matching neither the flash memory
            // nor the outer HDD value gets the inner HDD text.
            switch (storageId)
            {
                case (int)StorageType.UsbFlashMemory:
                    // Each case looks up a resource format string and inserts the device name as
                    // {0}.
                    ret = String.Format((string)GetString.GetResourceFromResourceDictionary("M_SCHEDULELIST_01_13_21"), deviceName);
                    break;
                case (int)StorageType.OuterHDD_nasne:
                    ret = String.Format((string)GetString.GetResourceFromResourceDictionary("M_SCHEDULELIST_01_13_2"), deviceName);
                    if (!string.IsNullOrEmpty(outerStorageName))
                    {
                        // Example: with outerStorageName Disk A, the result is the formatted text
                        // followed by a space and (Disk A).
                        ret += string.Format(" ({0})", outerStorageName);
                    }
                    break;
                case (int)StorageType.InnerHDD:
                default:
                    ret = String.Format((string)GetString.GetResourceFromResourceDictionary("M_SCHEDULELIST_01_13_1"), deviceName);
                    break;
            }

            return ret;
        }
    }
}
