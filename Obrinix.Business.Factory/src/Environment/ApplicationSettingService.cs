/*
 * Exposes application settings through a single shared instance that forwards load, save, delete
 * and backup calls to a setting manager obtained from the data factory. The first read of Instance
 * builds the object, creates a logger and runs Setup, which creates the manager and relays its
 * four events as this class's own events.
 */
using System.Collections.Generic;
using Obrinix.Common;
using Obrinix.Common.Setting;
using Obrinix.Common.Utility;
using Obrinix.Data;

namespace Obrinix.Business.Environment
{
    public class ApplicationSettingService : EventRaiserBase, IApplicationSetting
    {
        /// <summary>
        /// Created on the first read of Instance and returned by every later read.
        /// </summary>
        private static ApplicationSettingService instance;
        /// <summary>
        /// Every synchronous operation delegates to this manager, which Setup assigns during
        /// construction.
        /// </summary>
        private IApplicationSetting applicationSetting;
        private ILogger logger;

        /// <summary>
        /// Private, so the only way to get an instance is through Instance.
        /// </summary>
        private ApplicationSettingService()
        {
            logger = LoggerManager.Create(LoggerConfig.BusinessLog);
            Setup();
        }
        public event System.EventHandler<AsyncEventWithDataArgs<Dictionary<System.Type, object>>> Loaded;
        public event System.EventHandler<AsyncEventWithNoDataArgs> Saved;
        public event System.EventHandler<AsyncEventWithDataArgs<List<System.Type>>> Deleted;
        public event System.EventHandler<AsyncEventWithNoDataArgs> AllDeleted;
        /// <summary>
        /// The null-coalescing assignment builds the service once; later reads reuse the stored
        /// object.
        /// </summary>
        public static IApplicationSetting Instance { get { instance = instance ?? new ApplicationSettingService(); return instance; } }
        public Dictionary<System.Type, object> Load(List<System.Type> keys)
        {
            return this.applicationSetting.Load(keys);
        }

        public void LoadAsync(List<System.Type> keys)
        {
            
        }

        public void Save(List<object> objects)
        {
            this.applicationSetting.Save(objects);
        }

        public void SaveAsync(List<object> objects)
        {
            
        }

        public void DeleteAsync(List<System.Type> keys)
        {
            
        }

        public List<System.Type> Delete(List<System.Type> keys)
        {
            return this.applicationSetting.Delete(keys);
        }

        public void DeleteAllAsync()
        {
            
        }

        public void DeleteAll()
        {
            this.applicationSetting.DeleteAll();
        }

        public void DeleteAllSetting()
        {
            this.applicationSetting.DeleteAllSetting();
        }

        /// <summary>
        /// A null proxy, the default, is passed to the manager unchanged.
        /// </summary>
        public void DeleteAllSettingAndData(Proxy proxy = null)
        {
            this.applicationSetting.DeleteAllSettingAndData(proxy);
        }

        private void Setup()
        {
            this.applicationSetting = DataFactoryGetter.Instance.CreateSettingManager();

            // Each handler re-raises the manager's event through FireEvent and passes the
            // manager's event arguments unchanged, so subscribers to this service receive the same
            // data.
            applicationSetting.Loaded += (s, e) => FireEvent(Loaded, e);
            applicationSetting.Saved += (s, e) => FireEvent(Saved, e);
            applicationSetting.Deleted += (s, e) => FireEvent(Deleted, e);
            applicationSetting.AllDeleted += (s, e) => FireEvent(AllDeleted, e);
        }

        public void BackupLocalFiles(bool isBackup)
        {
            this.applicationSetting.BackupLocalFiles(isBackup);
        }

        public void DeleteDeviceSetting(string deviceId)
        {
            this.applicationSetting.DeleteDeviceSetting(deviceId);
        }
    }
}
