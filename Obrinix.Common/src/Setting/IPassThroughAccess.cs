using System;

namespace Obrinix.Common.Setting
{
    /// <summary>
    /// データベースアクセスパススルーを表すインターフェース
    /// </summary>
    public interface IPassThroughAccess
    {
        /// <summary>
        /// 非同期処理の完了イベント
        /// </summary>
        event EventHandler<AsyncEventWithDataArgs<Object>> Completed;

        /// <summary>
        /// 非同期でデータベースアクセスをパススルーする。
        /// パススルーデータベースアクセスの完了は<see cref="Completed"/>イベントを介して通知される。
        /// 非同期処理のキャンセルは<see cref="Cancel"/>メソッドを使って行うことができる。
        /// </summary>
        /// <param name="arg">パススルーデータベースアクセス要求</param>
        /// <param name="appData">アプリケーションで自由に使える任意のデータ</param>
        /// <returns>非同期処理キャンセルで使用するオブジェクト。
        /// 利用できない場合にはnullを返却しなければならない。</returns>
        Object ProcessAsync(object arg, object appData = null);

        /// <summary>
        /// 実行中の非同期処理をキャンセルする。
        /// <see cref="ProcessAsync"/>の戻り値をパラメータにとる。
        /// </summary>
        /// <param name="handle"><see cref="ProcessAsync"/>の戻り値</param>
        void Cancel(Object handle);

        /// <summary>
        /// データベースアクセスパススルーを同期的に処理する。
        /// </summary>
        /// <param name="arg">パススルーデータベースアクセス要求。</param>
        /// <param name="appData">アプリケーションで自由に使える任意のデータ。</param>
        /// <returns>処理結果</returns>
        Object Process(object arg, object appData = null);
    }
}
