/*
 * Reports facts about the host machine and relays local-storage directory operations. Directory
 * set and merge requests go to an IPxLocalStorageDir, and its completion and progress callbacks
 * are turned into this class's events through FireEventOnUIContext. Each start call returns an
 * opaque handle that the matching cancel call takes back. The manufacturer check reads the
 * computer-system manufacturer from WMI once per process and compares it with a fixed string.
 * StorageInfo maps a path to its drive from the path's first character.
 */
using System;
using System.ComponentModel;
using System.IO;

using Obrinix.Data.Agent;
using Obrinix.Common;
using Obrinix.Common.Setting;
using Obrinix.Common.Utility;

namespace Obrinix.Data.Environment
{
    /// <summary>
    /// コンピュータ情報クラス
    /// </summary>
    public sealed class ApplicationEnvironment : EventRaiserBase, IApplicationEnvironment
    {
        private static Obrinix.Common.Utility.ILogger logger = Obrinix.Common.Utility.LoggerManager.Create(LoggerConfig.Common);

        //本体のDMI情報(オンメモリ)
        internal class DMIArgs
        {
            /// <summary>
            /// Filled once by the static constructor, so every DMIArgs instance reads the same
            /// value.
            /// </summary>
            private static readonly string manufacturer;//製造メーカー名

            /// <summary>
            /// The runtime runs a static constructor at most once per application domain, before
            /// the first DMIArgs is created. Only the first GetDMI call pays for the WMI query;
            /// later calls just allocate a wrapper.
            /// </summary>
            static DMIArgs()
            {
                manufacturer = GetStringFromWMI("Win32_ComputerSystem", "Manufacturer");
            }

            //DMI情報取得API
            //製造メーカー文字列
            public string Manufacturer { get { return manufacturer; } }

            //指定したclassNameからnameの文字列を取得する
            private static string GetStringFromWMI(string className, string name)
            {
                // Stays empty when the WMI class has no instances.
                string ret = string.Empty;

                System.Management.ManagementClass mc = new System.Management.ManagementClass(className);
                // Only the first instance is read, because the break leaves the rest unvisited. A
                // null property value comes back as null, not as an empty string.
                foreach (System.Management.ManagementObject mo in mc.GetInstances())
                {
                    ret = (string)(mo[name]);
                    mo.Dispose();
                    break;
                }
                mc.Dispose();
                return ret;
            }
        }

        // ローカルストレージディレクトリ
        private IPxLocalStorageDir localStorageDir;

        // ディレクトリ設定完了イベント
        public event EventHandler<AsyncEventWithNoDataArgs> SetLocalStorageDirAsyncCompleted;

        // ディレクトリ設定進捗
        public event EventHandler<ProgressChangedEventArgs> SetLocalStorageDirAsyncProgress;

        // ディレクトリマージ完了
        public event EventHandler<AsyncEventWithNoDataArgs> MergeLocalStorageDirAsyncCompleted;

        // ディレクトリマージ進捗
        public event EventHandler<ProgressChangedEventArgs> MergeLocalStorageDirAsyncProgress;

        // 初期化
        public ApplicationEnvironment(IPxLocalStorageDir localStorageDir = null)
        {
            // A null argument gets the default PxLocalStorageDir; any other implementation passed
            // in is used as is.
            this.localStorageDir = localStorageDir ?? new PxLocalStorageDir();
        }

        // VAIOかどうか
        public bool IsPelvovan()
        {
            logger.Info("GetDMI in");
            var dmi = this.GetDMI();// 重い;
            logger.Info("GetDMI out");
            // Exact, case-sensitive comparison. An empty manufacturer (no WMI instance) or a null
            // one makes the method return false.
            if (dmi.Manufacturer != "Sony Corporation")
            {
                logger.Err("ApplicationEnvironment::IsPelvovan : Not PELVOVAN !!! [" + dmi.Manufacturer + "]");
                return false;
            }
            logger.Err("ApplicationEnvironment::IsPelvovan : PELVOVAN !!!");
            return true;
        }

        // ディレクトリ変更
        public object SetLocalStorageDirAsync(string directory)
        {
            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name);
            // The returned object is the handle that CancelSetLocalStorageDirAsync expects. Each
            // completion and progress callback from the storage object is handed to
            // FireEventOnUIContext together with the matching event.
            return localStorageDir.SetLocalStorageDirAsync(
                directory,
                completed => FireEventOnUIContext(SetLocalStorageDirAsyncCompleted, completed),
                progress => FireEventOnUIContext(SetLocalStorageDirAsyncProgress, progress));
        }

        // ディレクトリ変更キャンセル
        public void CancelSetLocalStorageDirAsync(object handle)
        {
            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + "[IN]");
            localStorageDir.CancelLocalStorageDirAsync(handle);
            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + "[OUT]");
        }

        // ディレクトリマージ
        public object MergeLocalStorageAsync(string directory)
        {

            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name);
            // Same pattern as SetLocalStorageDirAsync, but with the merge events. Pass the
            // returned handle to CancelMergeLocalStorageDirAsync.
            return localStorageDir.MergeLocalStorageDirAsync(
                directory,
                completed => FireEventOnUIContext(MergeLocalStorageDirAsyncCompleted, completed),
                progress => FireEventOnUIContext(MergeLocalStorageDirAsyncProgress, progress));
        }

        // ディレクトリマージキャンセル
        public void CancelMergeLocalStorageDirAsync(object handle)
        {
            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + "[IN]");
            localStorageDir.CancelMergeLocalStorageDirAsync(handle);
            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + "[OUT]");
        }

        // ディレクトリ情報取得

        public DriveInfo StorageInfo(string dir)
        {
            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ": dir = " + dir);

            // Only the first character is used as the drive name, e.g. "D:\Data" gives drive D.
            // The dir argument must therefore be non-empty and begin with a drive letter.
            return new DriveInfo(dir.Substring(0, 1));
        }

        // マージに必要なデータの合計サイズ算出
        public long CalculateLocalContentsTotalSizeForMerge(string path)
        {
            return localStorageDir.CalculateLocalContentsTotalSizeForMerge(path);
        }

        // DMI情報取得
        internal DMIArgs GetDMI()
        {
            // Cheap after the first call, since the WMI read lives in the static constructor; each
            // call still returns a new object.
            return new DMIArgs();
        }

    }
}
