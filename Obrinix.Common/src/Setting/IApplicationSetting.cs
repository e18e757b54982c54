/*
 * Stores settings objects keyed by their Type. Load returns a map from each requested Type to an
 * object, Save writes objects, and Delete returns a list of types. The obsolete async calls return
 * nothing and report through the Loaded, Saved, Deleted and AllDeleted events instead.
 */
using System;
using System.Collections.Generic;

namespace Obrinix.Common.Setting
{
    public interface IApplicationSetting
    {
        event EventHandler<AsyncEventWithDataArgs<Dictionary<Type, Object>>> Loaded;

        event EventHandler<AsyncEventWithNoDataArgs> Saved;

        event EventHandler<AsyncEventWithDataArgs<List<Type>>> Deleted;

        event EventHandler<AsyncEventWithNoDataArgs> AllDeleted;

        [Obsolete]
        void LoadAsync(List<Type> keys);

        Dictionary<Type, Object> Load(List<Type> keys);

        [Obsolete]
        void SaveAsync(List<Object> objects);

        void Save(List<Object> objects);

        [Obsolete]
        void DeleteAsync(List<Type> keys);

        List<Type> Delete(List<Type> keys);

        [Obsolete]
        void DeleteAllAsync();

        void DeleteAll();

        void DeleteAllSetting();

        /// <summary>
        /// The proxy argument may be left out, and it is then null.
        /// </summary>
        void DeleteAllSettingAndData(Proxy proxy = null);

        void BackupLocalFiles(bool isBackup);

        void DeleteDeviceSetting(string deviceId);
    }
}
