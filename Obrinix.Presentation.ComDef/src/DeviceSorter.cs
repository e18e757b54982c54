/*
 * Reorders device lists into the order saved in the app settings database, taken from the keys of
 * a stored DeviceServiceList. Both Sort overloads copy the input. They load the saved order only
 * when there are at least two devices, and return the copy in input order when nothing usable is
 * stored. The list overload places devices by the index of their Id in the saved keys. The
 * collection overload uses a comparer with the subtraction reversed, together with a Descending
 * direction passed to a Sort extension.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Obrinix.Business;
using Obrinix.Common.Setting;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// ソートに使用する関数群をまとめたクラス
    /// </summary>
    public class DeviceSorter
    {
        /// <summary>
        /// List<DeviceService>を並び替えする。
        /// </summary>
        /// <returns></returns>
        public static List<DeviceService> Sort(List<DeviceService> origList)
        {
            List<DeviceService> retList = null;
            if (origList != null)
            {
                // The copy is returned even when left unsorted, so callers never get their input
                // list object back.
                retList = new List<DeviceService>(origList);
                if (2 <= origList.Count)
                {
                    List<Type> logicKeys = new List<Type>();
                    logicKeys.Add(typeof(DeviceServiceList));

                    // Only the DeviceServiceList setting is requested; a missing or wrongly typed
                    // value leaves the copy in input order.
                    Dictionary<Type, object> appConfigValue = AppSettingMgr.GetInstance().LoadValueFromDB(logicKeys);

                    object deviceList_obj = null;
                    DeviceServiceList list = null;

                    if (appConfigValue != null && appConfigValue.TryGetValue(typeof(DeviceServiceList), out deviceList_obj) && (list = deviceList_obj as DeviceServiceList) != null)
                    {
                        // IDの並び順序のリスト
                        DeviceServiceComparerForListSort comp = new DeviceServiceComparerForListSort(list.DeviceList.Keys.ToList());
                        // List.Sort is not stable, so devices with equal indices, including all
                        // devices absent from the saved keys, may change order among themselves.
                        retList.Sort(comp);
                    }
                }
            }
            return retList;
        }

        /// <summary>
        /// ObservableCollectionを並び替えする。
        /// </summary>
        /// <returns></returns>
        public static ObservableCollection<DeviceService> Sort(ObservableCollection<DeviceService> origList)
        {
            // The collection overload returns null for null input and otherwise a copy, like the
            // list overload, even when no saved order exists.
            if (origList == null)
            {
                return null;
            }
            if (origList.Count < 2)
            {
                // ソートの必要なし
                return new ObservableCollection<DeviceService>(origList);
            }

            List<Type> logicKeys = new List<Type>();
            logicKeys.Add(typeof(DeviceServiceList));

            Dictionary<Type, object> appConfigValue = AppSettingMgr.GetInstance().LoadValueFromDB(logicKeys);

            object deviceList_obj = null;
            DeviceServiceList list = null;

            if (appConfigValue != null && appConfigValue.TryGetValue(typeof(DeviceServiceList), out deviceList_obj) && (list = deviceList_obj as DeviceServiceList) != null)
            {
                ObservableCollection<DeviceService> retList = new ObservableCollection<DeviceService>(origList);

                // IDの並び順序のリスト
                DeviceServiceComparer comp = new DeviceServiceComparer(list.DeviceList.Keys.ToList());
                retList.Sort(comp, System.ComponentModel.ListSortDirection.Descending);
                return retList;
            }

            return new ObservableCollection<DeviceService>(origList);
        }

        /// <summary>
        /// ソートの比較関数（3.4で通信中追加）
        /// </summary>
        class DeviceServiceComparerForListSort : IComparer<DeviceService>
        {
            IList<String> dbKeyList;
            public DeviceServiceComparerForListSort(IList<String> list)
            {
                this.dbKeyList = list;
            }
            public int Compare(DeviceService a, DeviceService b)
            {
                // Devices whose Id is not in the saved keys get index -1 and sort before all saved
                // ones. Example: keys B, A and devices A, B, C give indices 1, 0, -1, so the
                // result is C, B, A.
                return dbKeyList.IndexOf(a.Properties.Id).CompareTo(dbKeyList.IndexOf(b.Properties.Id));

            }
        }
        
        /// <summary>
        /// ソートの比較関数（通信中追加により、null処理追加）
        /// </summary>
        class DeviceServiceComparer : IComparer<DeviceService>
        {
            IList<String> dbKeyList;
            public DeviceServiceComparer(IList<String> list)
            {
                this.dbKeyList = list;
            }
            public int Compare(DeviceService a, DeviceService b)
            {
                // Returns the index of b minus the index of a, the reverse of the list comparer;
                // an absent Id counts as -1. The final order also depends on how the Sort
                // extension applies the Descending direction.
                return (dbKeyList.IndexOf(b.Properties.Id) - dbKeyList.IndexOf(a.Properties.Id));

            }
        }
    }
}
