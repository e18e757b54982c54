#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Obrinix.Common;

#endregion

namespace Obrinix.Business
{
    /// <summary>
    /// サービスのインターフェイスの共通部分
    /// </summary>
    /// <typeparam name="T">単一要素の型</typeparam>
    public interface IService<T>
    {
        /// <summary>
        /// 要素を取得完了時に発生するイベント
        /// </summary>
        event EventHandler<AsyncEventWithDataArgs<IList<T>>> Loaded;

        /// <summary>
        /// 要素更新完了時に発生するイベント
        /// </summary>
        event EventHandler<AsyncEventWithDataArgs<IList<T>>> Updated;

        /// <summary>
        /// 要素更新完了時に発生するイベント
        /// </summary>
        event EventHandler<AsyncEventWithNoDataArgs> Completed;

        /// <summary>
        /// 要素
        /// </summary>
        ReadOnlyObservableCollection<T> Items { get; } 

        /// <summary>
        /// 要素を更新中
        /// </summary>
        bool IsUpdating { get; }

        /// <summary>
        /// 要素を非同期に更新する
        /// </summary>
        /// <param name="forceUpdate">情報取得を強制する</param>
        void UpdateAsync(bool forceUpdate = false);

        /// <summary>
        /// 要素の更新を非同期にキャンセルする
        /// </summary>
        void CancelUpdateAsync();

        /// <summary>
        /// データベースに接続中
        /// </summary>
        bool IsInitialized { get; }

        /// <summary>
        /// データベースに接続する
        /// </summary>
        void Initialize();
    }
}
