/*
 * Sets or merges the local storage directory as cancellable asynchronous jobs. Each Async method
 * returns an object handle meant for its own Cancel method and reports progress and completion
 * through the supplied actions.
 */
using System;
using System.ComponentModel;
using Obrinix.Common;
namespace Obrinix.Data.Agent
{
	public interface IPxLocalStorageDir
	{
		/// <summary>
		/// ローカルストレージを設定
		/// </summary>
		/// <param name="directory">登録する、追加する、変更するディレクトリ</param>
		object SetLocalStorageDirAsync(string directory, Action<AsyncEventWithNoDataArgs> completedAction, Action<ProgressChangedEventArgs> progressAction);
		void CancelLocalStorageDirAsync(object handle);

		/// <summary>
		/// ローカルストレージを追加・移動
		/// </summary>
		/// <param name="directory">追加する、変更するローカルストレージのディレクトリ</param>
		object MergeLocalStorageDirAsync(string directory, Action<AsyncEventWithNoDataArgs> completedAction, Action<ProgressChangedEventArgs> progressAction);
		void CancelMergeLocalStorageDirAsync(object handle);

		/// <summary>
		/// Returns the total size of local contents under path, as a long, for a merge.
		/// </summary>
		long CalculateLocalContentsTotalSizeForMerge(string path);
	}
}
