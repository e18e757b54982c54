/*
 * Event argument types for completion notices of asynchronous work, built on
 * AsyncCompletedEventArgs so that the error, cancel flag and user state travel with them. One
 * variant also carries a typed result and a free extra object.
 */
using System;
using System.ComponentModel;

namespace Obrinix.Common
{
    /// <summary>
    /// 非同期終了通知イベント引数（結果有り)
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class AsyncEventWithDataArgs<T> : AsyncCompletedEventArgs
    {
        /// <param name="data">データ</param>
        /// <param name="err">例外</param>
        /// <param name="cancelled">キャンセルされたか？</param>
        /// <param name="userState">拡張データ</param>
        public AsyncEventWithDataArgs(
            T data,
            System.Exception err = null,
            bool cancelled = false,
            object userState = null,
            object appData = null)
            : base(err, cancelled, userState)
        {
            Data = data;
            AppData = appData;
        }

        /// <summary>
        /// Fixed by the constructor, whereas AppData below can still be replaced by whoever handles
        /// the event.
        /// </summary>
        public T Data { get; private set; }
        public object AppData { get; set; }
    }
    
    /// <summary>
    /// 非同期終了通知イベント引数（結果無し)
    /// </summary>
    public class AsyncEventWithNoDataArgs : AsyncCompletedEventArgs
    {
        /// <summary>
        /// Shared instance for success with no error and no cancellation. Its user state is a
        /// non-null object, so code testing UserState for null will find a value here.
        /// </summary>
        public static readonly AsyncEventWithNoDataArgs Empty = new AsyncEventWithNoDataArgs(null, false, new object());

        /// <param name="err">例外</param>
        /// <param name="cancelled">キャンセルされたか？</param>
        /// <param name="userState">拡張データ</param>
        public AsyncEventWithNoDataArgs(
            System.Exception err = null,
            bool cancelled = false,
            object userState = null)
            : base(err, cancelled, userState)
        {
        }
    }
}
