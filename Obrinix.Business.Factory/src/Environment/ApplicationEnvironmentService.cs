/*
 * Re-exposes the environment manager created by the data factory as a business-layer service: each
 * call is logged and handed straight to that manager, and the manager's four copy and merge events
 * are re-raised as this object's own events. The static Instance property creates one shared
 * service on first use, so code that goes through it attaches the forwarding handlers to one
 * manager once. The object returned by SetLocalStorageDirAsync or MergeLocalStorageAsync is the
 * handle that the matching Cancel method takes back.
 */
using System;
using System.Reflection;
using System.IO;
using System.Net.Sockets;
using Obrinix.Common.Setting;
using Obrinix.Common.Utility;
using Obrinix.Data;
using System.ComponentModel;
using Obrinix.Common;

namespace Obrinix.Business.Environment
{
    public sealed class ApplicationEnvironmentService : EventRaiserBase, IApplicationEnvironment
    {
        public event EventHandler<AsyncEventWithNoDataArgs> SetLocalStorageDirAsyncCompleted;
        public event EventHandler<ProgressChangedEventArgs> SetLocalStorageDirAsyncProgress;
        public event EventHandler<AsyncEventWithNoDataArgs> MergeLocalStorageDirAsyncCompleted;
        public event EventHandler<ProgressChangedEventArgs> MergeLocalStorageDirAsyncProgress;

        private static IApplicationEnvironment instance = null;
        /// <summary>
        /// Each service object gets its own manager from DataFactoryGetter, created during field
        /// initialisation before the constructor body attaches the handlers.
        /// </summary>
        private IApplicationEnvironment applicationEnvironment = DataFactoryGetter.Instance.CreateEnvironmentManager();
        private static ILogger logger = LoggerManager.Create(LoggerConfig.PCLib);

        /// <summary>
        /// Each handler passes the manager's event args on unchanged, so progress and completion
        /// data reach subscribers of this service as the manager produced them.
        /// </summary>
        public ApplicationEnvironmentService()
        {
            this.applicationEnvironment.SetLocalStorageDirAsyncCompleted +=
                (o, e) => { FireEvent(this.SetLocalStorageDirAsyncCompleted, e); };

            this.applicationEnvironment.SetLocalStorageDirAsyncProgress +=
                (o, e) => { FireEvent(this.SetLocalStorageDirAsyncProgress, e); };

            this.applicationEnvironment.MergeLocalStorageDirAsyncCompleted +=
                (o, e) => { FireEvent(this.MergeLocalStorageDirAsyncCompleted, e); };

            this.applicationEnvironment.MergeLocalStorageDirAsyncProgress +=
                (o, e) => { FireEvent(this.MergeLocalStorageDirAsyncProgress, e); };
        }

        /// <summary>
        /// Copy、Merge時の進捗ダイアログなどの状態変化を通知するイベント
        /// ApplicationEnvironmentServiceをシングルトンにしているため、イベントも一回しかsubscribeされない。
        /// 複数ダイアログが無い前提で他の処理に影響しないため、ここでSubscribe。
        /// </summary>
        public static IApplicationEnvironment Instance
        {
            get
            {
                // The instance is created on the first read and reused afterwards; a service built
                // with new instead gets its own manager and its own set of forwarding handlers.
                instance = instance ?? new ApplicationEnvironmentService();
                return instance;
            }
        }

        /// <summary>
        /// VAIOかどうか
        /// </summary>
        /// <returns>
        /// VAIOならtrue.
        /// </returns>
        public bool IsPelvovan()
        {
            // The log line is the runtime type name joined to the method name, for example
            // Obrinix.Business.Environment.ApplicationEnvironmentService:IsPelvovan.
            logger.Info(GetType()+":"+System.Reflection.MethodBase.GetCurrentMethod().Name);
            return applicationEnvironment.IsPelvovan();
        }

        /// <summary>
        /// LocalStorageDirをdirに変更する。COPYを伴う。
        /// </summary>
        /// <param name="directory">
        /// 新しいLocalStorageDir
        /// </param>
        ///<returns>
        /// すぐにreturnしてハンドラ。
        /// 完了はSetLocalStorageDirAsyncCompletedイベント。
        /// </returns>
        public object SetLocalStorageDirAsync(string directory)
        {
            logger.Info(GetType() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name);
            return applicationEnvironment.SetLocalStorageDirAsync(directory);
        }

        public void CancelSetLocalStorageDirAsync(object handle)
        {
            // The [IN] and [OUT] lines bracket the cancel call, so an [IN] without a following
            // [OUT] in the log shows that the manager's cancel did not return.
            logger.Info(GetType() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + "[IN]");
            applicationEnvironment.CancelSetLocalStorageDirAsync(handle);
            logger.Info(GetType() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + "[OUT]");
        }
        /// <summary>
        /// Merge対象のディレクトリを絶対Pathで与えて、ローカルStorageを更新する。
        /// </summary>
        /// <param name="directory">Merge対象のディレクトリ
        /// </param>
        /// <returns>
        /// すぐにreturnしてハンドラ。
        /// 完了はMergeLocalStorageDirAsyncCompletedイベント。
        /// </returns>
        public object MergeLocalStorageAsync(string directory)
        {
            logger.Info(GetType() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name);
            return applicationEnvironment.MergeLocalStorageAsync(directory);
        }

        public void CancelMergeLocalStorageDirAsync(object handle)
        {
            logger.Info(GetType() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + "[IN]");
            applicationEnvironment.CancelMergeLocalStorageDirAsync(handle);
            logger.Info(GetType() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + "[OUT]");
        }

        /// <summary>
        /// Unlike the other members, StorageInfo and CalculateLocalContentsTotalSizeForMerge write
        /// no log line and return the manager's result directly.
        /// </summary>
        public DriveInfo StorageInfo(string dir)
        {
            return applicationEnvironment.StorageInfo(dir);
        }

        /// <summary>
        /// 選択したMerge対象のディレクトリを絶対Pathで与えて、mergeに必要な容量を計算する。
        /// </summary>
        /// <param name="path">Merge対象のディレクトリ
        /// </param>
        /// <returns>
        /// バイト単位の容量
        /// </returns>
        public long CalculateLocalContentsTotalSizeForMerge(string path)
        {
            return applicationEnvironment.CalculateLocalContentsTotalSizeForMerge(path);
        }

    }
}
