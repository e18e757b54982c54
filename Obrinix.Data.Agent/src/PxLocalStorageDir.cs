/*
 * Validates a local storage directory path and passes it to the LocalContentsControl singleton,
 * either to set it as the storage directory or to merge it, or synchronously asks for the total
 * size a merge would need. Each async start method first checks the path's byte length and then
 * its character set. It then starts the Begin call, forwards the returned IAsyncMonitor's progress
 * events to progressAction, and returns that monitor as an opaque handle. The matching Cancel
 * method takes the handle back. Completion runs in a callback that calls the End method and turns
 * any exception into the argument given to completedAction.
 */
using Pixela.DMx;
using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using Obrinix.Common;
using Obrinix.Common.Utility;

namespace Obrinix.Data.Agent
{
/// <summary>
/// PixelaのDMxローカルフォルダ機能を利用し、ローカルストレージを操作するクラス
/// </summary>
	public sealed class PxLocalStorageDir : IPxLocalStorageDir
	{
		/// <summary>
		/// Static, so every instance writes its entry, exit, path, progress and error traces
		/// through this one logger.
		/// </summary>
		private static ILogger logger = LoggerManager.Create(LoggerConfig.PxAgent);
		/// <summary>
		/// Exact message text of a DMxInternalException that
		/// CalculateLocalContentsTotalSizeForMerge turns into FileNotFoundException; any other
		/// message text gives InvalidOperationException instead.
		/// </summary>
		private const string DmxErrEinval = "DMX_Err:0x2.";

		/// <summary>
		/// PxLocalStorageDir's constractor
		/// </summary>
		public PxLocalStorageDir() {}

		/// <summary>
		/// ローカルストレージの設定非同期開始メソッド
		/// </summary>
		/// <param name="directory"></param>
		/// <param name="completedAction"></param>
		/// <param name="progressAction"></param>
		/// <returns></returns>
		public object SetLocalStorageDirAsync(string directory,
											  Action<Obrinix.Common.AsyncEventWithNoDataArgs> completedAction,
											  Action<ProgressChangedEventArgs> progressAction)
		{
			logger.Info(GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ":[IN]");
			// A null or empty path is logged as an empty string, so the trace line never shows the
			// word null.
			logger.Info(GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ":Path = " + (! string.IsNullOrEmpty(directory) ? directory : String.Empty));

			// Length is checked before the character set, so a path that is both too long and has
			// unencodable characters throws ArgumentOutOfRangeException. Both checks run before
			// the library is called, so a bad path throws synchronously and completedAction is
			// never invoked.
			if (! IsValidLength(directory))
			{
				throw new ArgumentOutOfRangeException("Path too long.");
			}

			if (! IsValidString(directory))
			{
				throw new ArgumentException("Path contains invalid string.");
			}

			var lcc = LocalContentsControl.Instance;
			IAsyncMonitor progressMonitor = null;
			// BeginSetLocalStorageDir assigns progressMonitor through the out parameter; that same
			// object later gets the progress handler and is returned as the cancel handle.
			lcc.BeginSetLocalStorageDir(
				directory,
				new AsyncCallback(
					(ar) =>
					{
						// The callback runs on a thread supplied by the library, so the thread
						// culture is set before the End call and before any caller code runs.
						OBRINIXUtil.SetCurrentThreadCultureInfo();
						try
						{
							lcc.EndSetLocalStorageDir(ar);
							completedAction(new Obrinix.Common.AsyncEventWithNoDataArgs(null, false, null));
						}
						catch (Exception e)
						{
							var exType = e.GetType();
							logger.Info(GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ":Error = " + e.GetType().ToString() +  ", Message = " + e.Message + " at EndSetLocalStorageDir()");
							// The checks compare exact types, so a subclass of IOException or
							// OperationCanceledException falls to the last branch and is reported
							// as ApplicationException. A cancellation calls completedAction not at
							// all, so a caller that cancels gets no completion notice.
							if (exType == typeof(System.OperationCanceledException))
							{
							}
							else if (exType == typeof(System.IO.IOException))
							{
								// Only an IOException reaches the caller unchanged. A
								// DMxInternalException is replaced by a bare SystemException and
								// anything else by a bare ApplicationException, so the caller
								// tells failure kinds apart by exception type alone.
								completedAction(new Obrinix.Common.AsyncEventWithNoDataArgs(e, false, null));
							}
							else if (exType == typeof(Pixela.DMx.DMxInternalException))
							{
								completedAction(new Obrinix.Common.AsyncEventWithNoDataArgs(new System.SystemException(), false, null));
							}
							else
							{
								completedAction(new Obrinix.Common.AsyncEventWithNoDataArgs(new System.ApplicationException(), false, null));
							}
						}
					}
				),
				null,
				out progressMonitor
			);
			// The handler reads the current Progress value from the monitor itself rather than
			// from the event arguments, and wraps it in a ProgressChangedEventArgs with no user
			// state.
			progressMonitor.ProgressChanced +=
				(o, e) =>
				{
					logger.Info(GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ":Progress = " + progressMonitor.Progress.ToString());
					progressAction(new ProgressChangedEventArgs(progressMonitor.Progress, null));
				};

			logger.Info(GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ":[OUT]");
			// Returned as object so the caller never depends on IAsyncMonitor; pass it unchanged
			// to CancelLocalStorageDirAsync.
			return progressMonitor;
		}
	
		/// <summary>
		/// ローカルストレージの設定非同期中止メソッド
		/// </summary>
		/// <param name="handle"></param>
		public void CancelLocalStorageDirAsync(object handle)
		{
			logger.Info(GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ":[IN]");

			// Any handle that is not an IAsyncMonitor, null included, is ignored without error.
			var progressMonitor = handle as IAsyncMonitor;
			if (progressMonitor != null)
			{
				progressMonitor.Cancel();
			}
			logger.Info(GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ":[OUT]");
		}

		/// <summary>
		/// ローカルストレージの結合非同期開始メソッド
		/// </summary>
		/// <param name="directory"></param>
		/// <param name="completedAction"></param>
		/// <param name="progressAction"></param>
		/// <returns></returns>
		public object MergeLocalStorageDirAsync(string directory, 											
												Action<AsyncEventWithNoDataArgs> completedAction,
												Action<ProgressChangedEventArgs> progressAction)
		{
			logger.Info(GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ":[IN]");
			logger.Info(GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ":Path = " + (! string.IsNullOrEmpty(directory) ? directory : String.Empty));

			if (! IsValidLength(directory))
			{
				throw new ArgumentOutOfRangeException("Path too long.");
			}

			if (! IsValidString(directory))
			{
				throw new ArgumentException("Path contains invalid string.");
			}

			var lcc = LocalContentsControl.Instance;
			IAsyncMonitor progressMonitor = null;
			// Same flow as SetLocalStorageDirAsync, with the merge Begin and End calls and the
			// same mapping of exceptions to completedAction arguments.
			lcc.BeginMergeLocalStorageDir(
				directory,
				new AsyncCallback(
					(ar) =>
					{
						OBRINIXUtil.SetCurrentThreadCultureInfo();
						try
						{
							lcc.EndMergeLocalStorageDir(ar);
							completedAction(new Obrinix.Common.AsyncEventWithNoDataArgs(null, false, null));
						}
						catch (Exception e)
						{
							var exType = e.GetType();
							logger.Info(GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ":Error = " + e.GetType().ToString() + ", Message = " + e.Message + " at EndMergeLocalStorageDir()");
							// Cancellation again reports nothing to completedAction; an
							// IOException passes through, and any other exception becomes a bare
							// SystemException or ApplicationException.
							if (exType == typeof(System.OperationCanceledException))
							{
							}
							else if (exType == typeof(System.IO.IOException))
							{
								completedAction(new Obrinix.Common.AsyncEventWithNoDataArgs(e, false, null));
							}
							else if (exType == typeof(Pixela.DMx.DMxInternalException))
							{
								completedAction(new Obrinix.Common.AsyncEventWithNoDataArgs(new System.SystemException(), false, null));
							}
							else
							{
								completedAction(new Obrinix.Common.AsyncEventWithNoDataArgs(new System.ApplicationException(), false, null));
							}
						}
					}
				),
				null,
				out progressMonitor
			);

			progressMonitor.ProgressChanced +=
				(o, e) =>
				{
					logger.Info(GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ":Progress = " + progressMonitor.Progress.ToString());
					progressAction(new ProgressChangedEventArgs(progressMonitor.Progress, null));
				};

			logger.Info(GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ":[OUT]");
			return progressMonitor;
		}

		/// <summary>
		/// ローカルストレージの結合非同期中止メソッド
		/// </summary>
		/// <param name="handle"></param>
		public void CancelMergeLocalStorageDirAsync(object handle)
		{
			logger.Info(GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ":[IN]");

			// Same handling as CancelLocalStorageDirAsync; either cancel method accepts a handle
			// from either start method, because both only cast to IAsyncMonitor.
			var progressMonitor = handle as IAsyncMonitor;
			if (progressMonitor != null)
			{
				progressMonitor.Cancel();
			}
			logger.Info(GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ":[OUT]");
		}

		/// <summary>
		/// ローカルストレージの結合メソッド/合計サイズのチェック
		/// </summary>
		/// <param name="path"></param>
		/// <returns></returns>
		// 戻り値のサイズ型をlongにする
		public long CalculateLocalContentsTotalSizeForMerge(string path)
		{
			// Uses the same two path checks as the async methods, so their exceptions are thrown
			// here before the library is asked for anything.
			if (! IsValidLength(path))
			{
				throw new ArgumentOutOfRangeException("Path too long.");
			}

			if (! IsValidString(path))
			{
				throw new ArgumentException("Path contains invalid string.");
			}

			var lcc = LocalContentsControl.Instance;
			long total = 0;
			try
			{
				// Synchronous call that blocks the calling thread until the library returns the
				// size.
				total = lcc.GetMergeLocalContentsTotalSize(path);
			}
			catch (DMxInternalException ex)
			{
				// 指定したファイルが存在しない場合のハンドリング
				if (ex.Message == DmxErrEinval)
				{
					throw new FileNotFoundException();
				}
				// Any other DMxInternalException becomes a bare InvalidOperationException, so its
				// message is lost; exceptions of other types pass out unchanged.
				throw new System.InvalidOperationException();
			}
			return total;
		}

		/// <summary>
		/// パスのバイト長が制限内かを判定する
		/// </summary>
		/// <param name="path"></param>
		/// <returns></returns>
		private static bool IsValidLength(string path)
		{
			// Length counts encoded bytes in code page 932, not characters. For example, "C:\Data"
			// gives 7 bytes, while a character needing two bytes in that code page counts as 2. A
			// null or empty path gives 0 and so passes.
			int encodedPathLength = (string.IsNullOrEmpty(path)) ? (0) : (Encoding.GetEncoding(932).GetBytes(path).Length);
			// Strict less-than: at most 210 bytes are accepted, and 211 or more are rejected.
			return (encodedPathLength < 211);
		}

		/// <summary>
		/// Vntでローカルストレージとして選択された文字列の判定
		/// </summary>
		/// <param name="path"></param>
		/// <returns></returns>
		private static bool IsValidString(string path)
		{
			var encodedPath = string.Empty;

			// A registry value of 1 selects code page 932; any other value checks the path against
			// ASCII.
			if ((RegistryUtility.ReadValueInt(RegistryUtility.PathCode)) == 1)
			{
				// The round trip replaces characters the encoding cannot hold. For example, under
				// ASCII "C:\é" comes back as "C:\?", so the comparison below fails and the path is
				// rejected.
				byte[] encodedBytes = Encoding.GetEncoding(932).GetBytes(path);
				encodedPath = Encoding.GetEncoding(932).GetString(encodedBytes);
			}
			else
			{
				byte[] encodedBytes = Encoding.ASCII.GetBytes(path);
				encodedPath = Encoding.ASCII.GetString(encodedBytes);
			}
			// Ordinal string equality: true only when every character survived the encode and
			// decode round trip unchanged.
			return (path == encodedPath);
		}
	}
}
