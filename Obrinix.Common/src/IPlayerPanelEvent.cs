using System;
using System.Windows;
using Obrinix.Common.Player;

namespace Obrinix.Common
{
    /// <summary>
    /// プレイヤーのパネル画面のイベントをまとめたインターフェイス
    /// </summary>
    public interface IPlayerPanelEvent
    {
        /// <summary>
        /// 要素の読み込みが完了した時に発生するイベント
        /// </summary>
        event EventHandler<AsyncEventWithNoDataArgs> Loaded;

        /// <summary>
        /// マウスがプレイヤー画面に入った時に発生するイベント
        /// </summary>
        event EventHandler<AsyncEventWithNoDataArgs> MouseEnter;

        /// <summary>
        /// プレイヤー画面上でマウスが動いた時に発生するイベント
        /// </summary>
        event EventHandler<AsyncEventWithDataArgs<Point>> MouseMove;

        /// <summary>
        /// プレイヤー画面からマウスが離れた時に発生するイベント
        /// </summary>
        event EventHandler<AsyncEventWithNoDataArgs> MouseLeave;

        /// <summary>
        /// マウスボタンがダブルクリックされた時に発生するイベント
        /// </summary>
        event EventHandler<AsyncEventWithDataArgs<Point>> MouseDoubleClick;

        /// <summary>
        /// マウスボタンがクリックされた時に発生するイベント
        /// </summary>
        event EventHandler<AsyncEventWithDataArgs<Point>> MouseClick;

        /// <summary>
        /// マウスボタンが右クリックされた時に発生するイベント
        /// </summary>
        event EventHandler<AsyncEventWithDataArgs<Point>> MouseRightClick;

        /// <summary>
        /// マウスボタンが押された時に発生するイベント
        /// </summary>
        event EventHandler<AsyncEventWithDataArgs<Point>> MouseButtonDown;

        /// <summary>
        /// マウスボタンが離された時に発生するイベント
        /// </summary>
        event EventHandler<AsyncEventWithDataArgs<Point>> MouseButtonUp;

        /// <summary>
        /// マウスホイールが動いた時に発生するイベント
        /// </summary>
        event EventHandler<AsyncEventWithDataArgs<int>> MouseWheelScroll;

        /// <summary>
        /// マウスジェスチャーがされた時に発生するイベント
        /// </summary>
        event EventHandler<AsyncEventWithDataArgs<Direction>> MouseGestureDetected;

        /// <summary>
        /// プレイヤー画面のサイズが変更された時に発生するイベント
        /// </summary>
        event EventHandler<AsyncEventWithDataArgs<Rect>> SizeChanged;

        /// <summary>
        /// タッチジェスチャーがされた時に発生するイベント
        /// </summary>
        event EventHandler<AsyncEventWithDataArgs<GestureInfo>> TouchGestureDetected;

        /// <summary>
        /// マウスカーソルの表示／非表示を切り替えます。
        /// </summary>
        /// <param name="isVisible">表示する場合はtrue</param>
        void SetCursorVisibility(bool isVisible);
    }
}
