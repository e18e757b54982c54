/*
 * Starts, tracks and cancels two background operations of the BusinessFactoryGetter environment:
 * moving local storage to a new directory, and merging a directory into it. It relays their
 * progress and completion as this class's own events through FireEvent. Each operation keeps its
 * handle in a field, and a non-null field blocks a second start and is what Cancel passes back.
 * Per-run lambdas compare that field with their captured handle, so events of a cancelled or
 * replaced run are dropped. The remaining methods synchronously read drive space, drive format,
 * content sizes and the current storage directory.
 */
using Obrinix.Common.Utility;
using System;
using Obrinix.Common;
using System.ComponentModel;
using Obrinix.Business;
using Obrinix.Common.Setting;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Threading;

namespace Obrinix.Presentation.ComDef
{
    public class LocalStorageDirChangeInterface : EventRaiserBase
    {
        public event EventHandler<AsyncEventWithNoDataArgs> SetLocalStorageDirAsyncCompleted;
        public event EventHandler<ProgressChangedEventArgs> SetLocalStorageDirAsyncProgress;

        public event EventHandler<AsyncEventWithNoDataArgs> MergeLocalStorageDirAsyncCompleted;
        public event EventHandler<ProgressChangedEventArgs> MergeLocalStorageDirAsyncProgress;

        /// <summary>
        /// Handle returned by SetLocalStorageDirAsync for the running move; null when none is
        /// running, which is the condition for starting another.
        /// </summary>
        private object _handleMove;
        /// <summary>
        /// Same role for the merge run.
        /// </summary>
        private object _handleMerge;

        /// <summary>
        /// Returns false without doing anything while a move is active. Otherwise it returns true
        /// even when the start call throws; in that case the failure arrives later through
        /// SetLocalStorageDirAsyncCompleted instead of as an exception.
        /// </summary>
        public bool StartSetLocalStorageDirAsync(string newDir)
        {
            bool ret = false;
            if (_handleMove == null)
            {
                    IApplicationEnvironment env = BusinessFactoryGetter.Instance.ApplicationEnvironment;
                    EventHandler<ProgressChangedEventArgs> setLocalStorageDirAsyncProgress;
                    // The handlers are stored in locals so the completed handler can unsubscribe
                    // both itself and the progress handler after one run. Once CancelMove has
                    // cleared or a new move has replaced this run's handle, they pass nothing on.
                    object handle = null;
                    env.SetLocalStorageDirAsyncProgress += setLocalStorageDirAsyncProgress = (s, e) =>
                        {
                            if (_handleMove == handle) this.FireEvent(this.SetLocalStorageDirAsyncProgress, e);
                        };
                    EventHandler<AsyncEventWithNoDataArgs> setLocalStorageDirAsyncCompletedHandler = null;
                    env.SetLocalStorageDirAsyncCompleted += setLocalStorageDirAsyncCompletedHandler = (s, e) =>
                        {
                            // Evaluated once before firing, so the same answer governs both the
                            // relay and the clearing of the field below.
                            bool current = _handleMove == handle;
                            if (current) this.FireEvent(this.SetLocalStorageDirAsyncCompleted, e);
                            env.SetLocalStorageDirAsyncCompleted -= setLocalStorageDirAsyncCompletedHandler;
                            env.SetLocalStorageDirAsyncProgress -= setLocalStorageDirAsyncProgress;
                            // Only the run that still owns the field clears it; if CancelMove or a
                            // later start changed it, that newer state is kept.
                            if (current) _handleMove = null;
                        };
                    try
                    {
                        // The handlers are already attached when this call runs. If it throws,
                        // neither assignment happens, so _handleMove stays null and a new start
                        // stays possible.
                        _handleMove = handle = env.SetLocalStorageDirAsync(newDir);
                    }
                    catch (Exception ex)
                    {
                        env.SetLocalStorageDirAsyncCompleted -= setLocalStorageDirAsyncCompletedHandler;
                        env.SetLocalStorageDirAsyncProgress -= setLocalStorageDirAsyncProgress;
                                        
                        // The error is posted to the current thread's dispatcher rather than
                        // raised here, so subscribers see it after this method has returned true,
                        // like a normal completion.
                        System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(
                            new Action(() =>
                            {                                
                                this.FireEvent(this.SetLocalStorageDirAsyncCompleted, new AsyncEventWithNoDataArgs(ex));
                            }));
                    }
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Asks the environment to cancel and clears the field at once, so the run's later progress
        /// and completion events are no longer forwarded; its completed handler still detaches
        /// itself when it fires. Returns false when no move is active.
        /// </summary>
        public bool CancelMove()
        {
            bool ret = false;
            if (_handleMove != null)
            {
                BusinessFactoryGetter.Instance.ApplicationEnvironment.CancelSetLocalStorageDirAsync(_handleMove);
                _handleMove = null;
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Mirrors StartSetLocalStorageDirAsync for a merge, using _handleMerge, the environment's
        /// Merge events and MergeLocalStorageAsync; the same rules on stale runs, the early false
        /// return and exceptions delivered through the completed event apply.
        /// </summary>
        public bool MergeSetLocalStorageDirAsync(string newDir)
        {
            bool ret = false;
            if (_handleMerge == null)
            {
                    IApplicationEnvironment env = BusinessFactoryGetter.Instance.ApplicationEnvironment;
                    EventHandler<ProgressChangedEventArgs> mergeLocalStorageDirAsyncProgress;
                    object handle = null;
                    env.MergeLocalStorageDirAsyncProgress += mergeLocalStorageDirAsyncProgress = (s, e) =>
                        {
                            if (_handleMerge == handle) this.FireEvent(this.MergeLocalStorageDirAsyncProgress, e);
                        };
                    EventHandler<AsyncEventWithNoDataArgs> mergeLocalStorageDirAsyncCompletedHandler = null;
                    env.MergeLocalStorageDirAsyncCompleted += mergeLocalStorageDirAsyncCompletedHandler = (s, e) =>
                        {
                            bool current = _handleMerge == handle;
                            if (current) this.FireEvent(this.MergeLocalStorageDirAsyncCompleted, e);
                            env.MergeLocalStorageDirAsyncCompleted -= mergeLocalStorageDirAsyncCompletedHandler;
                            env.MergeLocalStorageDirAsyncProgress -= mergeLocalStorageDirAsyncProgress;
                            if (current) _handleMerge = null;
                        };
                    try
                    {
                        _handleMerge = handle = env.MergeLocalStorageAsync(newDir);
                    }
                    catch (Exception ex)
                    {
                        env.MergeLocalStorageDirAsyncCompleted -= mergeLocalStorageDirAsyncCompletedHandler;
                        env.MergeLocalStorageDirAsyncProgress -= mergeLocalStorageDirAsyncProgress;
                        
                        System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(
                            new Action(() =>
                            {                                
                                this.FireEvent(this.MergeLocalStorageDirAsyncCompleted, new AsyncEventWithNoDataArgs(ex));
                            }));
                    }
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Mirrors CancelMove for the merge run.
        /// </summary>
        public bool CancelMerge()
        {
            bool ret = false;
            if (_handleMerge != null)
            {
                BusinessFactoryGetter.Instance.ApplicationEnvironment.CancelMergeLocalStorageDirAsync(_handleMerge);
                _handleMerge = null;
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// 获取磁盘空闲空间，单位Byte
        /// </summary>
        /// <param name="pathContainsDriveLetter">指定目录</param>
        /// <returns></returns>
        public long GetFreeDiskSize(String pathContainsDriveLetter)
        {
            // Finds the drive whose name equals the path's root, compared in lower case. For
            // D:\Data\Videos the root D:\ becomes d:\ and matches drive D:\. Returns -1 when no
            // drive name matches, for example for a relative path whose root is empty.
            DriveInfo[] drive = DriveInfo.GetDrives();
            String lookForDrive = Path.GetPathRoot(pathContainsDriveLetter).ToLower();
            long ret = -1;
            for (int i = 0; i < drive.Length; i++)
            {
                if (drive[i].Name.ToLower().Equals(lookForDrive))
                {
                    ret = drive[i].AvailableFreeSpace;
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// 获取磁盘总空间大小，单位Byte
        /// </summary>
        /// <param name="pathContainsDriveLetter">指定目录</param>
        /// <returns></returns>
        public long GetFullDiskSpace(String pathContainsDriveLetter)
        {
            // Uses the same root matching as GetFreeDiskSize but returns TotalSize, again -1 when
            // no drive matches.
            DriveInfo[] drive = DriveInfo.GetDrives();
            String lookForDrive = Path.GetPathRoot(pathContainsDriveLetter).ToLower();
            long result = -1;
            for (int i = 0; i < drive.Length; i++)
            {
                if (drive[i].Name.ToLower().Equals(lookForDrive))
                {
                    result = drive[i].TotalSize;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// 检查目录所在目录是否为NTFS和FAT32格式的文件系统
        /// </summary>
        /// <param name="pathContainsDriveLetter">指定目录</param>
        /// <returns></returns>
        public bool IsDiskNTFSorFAT32(String pathContainsDriveLetter)
        {
            bool ret = false;
            DriveInfo[] drive = DriveInfo.GetDrives();
            String lookForDrive = Path.GetPathRoot(pathContainsDriveLetter).ToLower();
            for (int i = 0; i < drive.Length; i++)
            {
                if (drive[i].Name.ToLower().Equals(lookForDrive))
                {
                    // Only fixed and removable drives are checked; a matching drive of another
                    // type, such as a network drive, leaves the loop running and the result false.
                    if (drive[i].DriveType == DriveType.Fixed || drive[i].DriveType == DriveType.Removable)
                    {
                        // The format name is compared in upper case, so ntfs also passes, while
                        // formats such as exFAT give false.
                        ret = drive[i].DriveFormat.ToUpper().Equals("NTFS") || drive[i].DriveFormat.ToUpper().Equals("FAT32");
                        break;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// 获取当前Local Storage目录中内容所占用的空间
        /// </summary>
        /// <returns></returns>
        public ulong GetToBeMovedContentSize()
        {
            // Takes the occupied size of the first device whose type is Local; returns 0 when the
            // collection is null or holds no local device.
            ObservableCollection<DeviceService> dvmgr = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.LocalDeviceCollection;
            if (dvmgr != null)
            {
                foreach (DeviceService devsv in dvmgr)
                {
                    if (devsv.Properties.DeviceType == DeviceType.Local)
                    {
                        return devsv.TitleService.OccupiedSize;
                    }
                }
            }
            return 0;

        }

        /// <summary>
        /// 获取选择的Local Storage目录中内容所占用的空间
        /// </summary>
        /// <returns></returns>
        public ulong GetToBeImportedDirContentSize(string dir)
        {
            // The environment computes the total for the chosen directory; the value is cast to
            // ulong as returned.
            return (ulong)BusinessFactoryGetter.Instance.ApplicationEnvironment.CalculateLocalContentsTotalSizeForMerge(dir);
        }

        /// <summary>
        /// 获取当前使用的LocalStorage目录
        /// </summary>
        /// <returns></returns>
        public string GetCurrentStorageDir()
        {
            string dir = null;
            try
            {
                ObservableCollection<DeviceService> dvmgr = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.LocalDeviceCollection;
                if (dvmgr != null)
                {
                    // Unlike GetToBeMovedContentSize, the loop does not stop at a match, so with
                    // several local devices the last one's directory wins. Null is returned when
                    // there is none, and exceptions from the lookup reach the caller.
                    foreach (DeviceService devsv in dvmgr)
                    {
                        if (devsv.Properties.DeviceType == DeviceType.Local)
                        {
                            dir = devsv.TitleService.LocalStorageDir;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw (e);
            }
            return dir;
        }
    }
}
