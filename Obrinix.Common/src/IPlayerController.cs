using System;
using System.Collections.Generic;
using Obrinix.Common.Player;

namespace Obrinix.Common
{
    /// <summary>
    /// プレイヤーを制御するインターフェース
    /// </summary>
    public interface IPlayerController
    {
        /// <summary>
        /// 状態が変更された場合に発生するイベント
        /// </summary>
        event EventHandler<AsyncEventWithDataArgs<PlaybackStatus>> PlaybackStatusChanged;

        /// <summary>
        /// 通知が送られてくると発生するイベント
        /// </summary>
        event EventHandler<AsyncEventWithDataArgs<PlaybackCondition>> PlaybackConditionNotify;

        /// <summary>
        /// 通知が送られてくると発生するイベント
        /// </summary>
        event EventHandler<AsyncEventWithDataArgs<string>> PlaybackConditionNotifyEx;

        /// <summary>
        /// 再生対象の長さ
        /// </summary>
        long Duration { get; }

        /// <summary>
        /// プレイヤーの再生位置
        /// </summary>
        long CurrentPosition { get; }

        /// <summary>
        /// プレイヤーの内部処理の再生位置
        /// </summary>
        long InternalCurrentPosition { get; }

        /// <summary>
        /// シーク操作ができる状態かどうか
        /// </summary>
        bool CanSeek { get; }

        /// <summary>
        /// 再生中か判定
        /// </summary>
        bool IsPlaying { get; }

        /// <summary>
        /// 現在の再生レート
        /// </summary>
        int Rate { get; }

        /// <summary>
        /// 再生状態
        /// </summary>
        PlaybackStatus Status { get; }

        /// <summary>
        /// プレイヤー出力を制御するインスタンスを取得します
        /// </summary>
        IOutputController OutputController { get; }

        /// <summary>
        /// 初期化処理
        /// </summary>
        /// <param name="videoDecodeMode">動画のデコードモード</param>
        /// <param name="audioDecodeMode">音声のデコードモード</param>
        /// <param name="ildb">ILDB設定</param>
        void Initialize(VideoDecodeMode videoDecodeMode = VideoDecodeMode.Dxva, AudioDecodeMode audioDecodeMode = AudioDecodeMode.Pcm, Ildb ildb = Ildb.ObeyStream);

        /// <summary>
        /// 終了処理
        /// </summary>
        void UnInitialize();

        /// <summary>
        /// 再生
        /// </summary>
        /// <param name="item">プレイアイテム</param>
        /// <param name="position">再生位置</param>
        /// <param name="quality">品質</param>
        /// <param name="encodeType">再生モード</param>
        void Play(PlayableInformation item, long position, ContentQuality quality, QualityMode encodeType = QualityMode.DR);

        /// <summary>
        /// 再開
        /// </summary>
        void Resume();

        /// <summary>
        /// 停止
        /// </summary>
        void Stop();

        /// <summary>
        /// 一時停止
        /// </summary>
        void Pause();

        /// <summary>
        /// シーク
        /// </summary>
        /// <param name="position">再生位置</param>
        void Seek(long position);

        /// <summary>
        /// フラッシュ
        /// </summary>
        /// <param name="diff">差分</param>
        void Flush(long diff);

        /// <summary>
        /// 現在の再生状態から変更できる再生レート一覧を取得
        /// </summary>
        /// <returns>再生レート一覧</returns>
        IList<int> GetAvailablePlaySpeeds();

        /// <summary>
        /// 早送り
        /// </summary>
        /// <param name="rate">再生レート</param>
        void FF(int rate);

        /// <summary>
        /// 巻き戻し
        /// </summary>
        /// <param name="rate">再生レート</param>
        void FR(int rate);

        /// <summary>
        /// 再生速度
        /// </summary>
        /// <param name="rate">再生レート</param>
        void SetPlayRate(int rate);
    }
}
