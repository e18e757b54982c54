/*
 * Moves or merges the local storage folder in the background. Each start call returns a handle
 * that its matching Cancel method takes, and progress and completion come through the matching
 * event pairs. The other members check a drive's space and the size of content to merge.
 */
using System;
using System.ComponentModel;
using System.IO;

namespace Obrinix.Common.Setting
{
    public interface IApplicationEnvironment
    {
        event EventHandler<AsyncEventWithNoDataArgs> SetLocalStorageDirAsyncCompleted;

        event EventHandler<ProgressChangedEventArgs> SetLocalStorageDirAsyncProgress;

        event EventHandler<AsyncEventWithNoDataArgs> MergeLocalStorageDirAsyncCompleted;

        event EventHandler<ProgressChangedEventArgs> MergeLocalStorageDirAsyncProgress;

        bool IsPelvovan();

        object SetLocalStorageDirAsync(string directory);

        void CancelSetLocalStorageDirAsync(object handle);

        object MergeLocalStorageAsync(string directory);

        void CancelMergeLocalStorageDirAsync(object handle);

        DriveInfo StorageInfo(string dir);

        long CalculateLocalContentsTotalSizeForMerge(string path);
    }
}
