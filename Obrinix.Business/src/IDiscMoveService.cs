#region

using System;
using System.Collections.Generic;
using Obrinix.Common;
using Obrinix.Common.Move;

#endregion

namespace Obrinix.Business
{
    /// <summary>
    /// ディスク書き込みサービスのインタフェイス
    /// </summary>
    public interface IDiscMoveService
    {
        /// <summary>
        /// ドライブ列挙時に発生するイベント
        /// </summary>
        event EventHandler<AsyncEventWithNoDataArgs> DriveEnumerated;

        /// <summary>
        /// ドライブのステータス変更時に発生するイベント
        /// </summary>
        event EventHandler<AsyncEventWithDataArgs<DiscStatus>> DriveStatusChanged;

        /// <summary>
        /// 書き込みイベント発生時に発生するイベント
        /// </summary>
        event EventHandler<AsyncEventWithDataArgs<WritingEventData>> WritingEventRaised;

        /// <summary>
        /// 書き込みの進捗状況が更新されたときに発生するイベント
        /// </summary>
        event EventHandler<AsyncEventWithDataArgs<int>> Updated;

        /// <summary>
        /// 書き込みが完了したときに発生するイベント
        /// </summary>
        event EventHandler<AsyncEventWithNoDataArgs> Completed;

        /// <summary>
        /// キーステータスが更新されたときに発生するイベント
        /// </summary>
        event EventHandler<AsyncEventWithDataArgs<DiscKeyStatus>> KeyStatusLoaded;

        /// <summary>
        /// キーステータス更新が完了したときに発生するイベント
        /// </summary>
        event EventHandler<AsyncEventWithNoDataArgs> KeyStatusUpdated;

        /// <summary>
        /// NSMキーステータスが更新されたときに発生するイベント
        /// </summary>
        event EventHandler<AsyncEventWithDataArgs<DiscKeyStatus>> NsmKeyStatusLoaded;
        /// <summary>
        /// NSMキーステータス更新が完了したときに発生するイベント
        /// </summary>
        event EventHandler<AsyncEventWithNoDataArgs> NsmKeyStatusUpdated;

        /// <summary>
        /// 書き込みが一件終了したときに発生するイベント
        /// </summary>
        event EventHandler<AsyncEventWithNoDataArgs> WritingOneCompleted;

        /// <summary>
        /// ドライブ一覧
        /// </summary>
        IList<Drive> Drives { get; }

        /// <summary>
        /// 書き込みしているか
        /// </summary>
        bool IsWriting { get; }

        /// <summary>
        /// 残り時間（秒単位）
        /// </summary>
        int RemainingTime { get; }

        /// <summary>
        /// ディスク書き込みを自動で終了するか
        /// 設定と連動する
        /// </summary>
        bool IsAutomaticDiscEjectEnabled { get; set; }

        /// <summary>
        /// 初期化する
        /// </summary>
        void Initialize();

        /// <summary>
        /// 初期化を解除する
        /// </summary>
        void Uninitialize();

        /// <summary>
        /// ドライブ一覧を更新する
        /// </summary>
        void UpdateDrivesAsync();

        /// <summary>
        /// ドライブ一覧を更新をキャンセルする
        /// </summary>
        void CancelUpdateDrivesAsync();

        /// <summary>
        /// ドライブを選択する
        /// </summary>
        /// <param name="drive">ドライブ</param>
        void SelectDriveAsync(Drive drive);

        /// <summary>
        /// ディスク情報取得
        /// </summary>
        /// <returns>ディスク情報</returns>
        DiscInfo GetDiscInfo();

        /// <summary>
        /// 書き込み残り時間を見積もる
        /// </summary>
        /// <param name="record">書くもの</param>
        /// <param name="discType">ディスク種別</param>
        /// <param name="videoBitrate">ビデオビットレート</param>
        /// <param name="encodeType">変換タイプ</param>
        /// <returns>見積もり時間</returns>
        int EstimateTime(Record record, DiscType discType, int videoBitrate = 9300, EncodeType encodeType = EncodeType.Faster);

        /// <summary>
        /// 書き込む情報一つ当たりのサイズ
        /// </summary>
        /// <param name="record">書くもの</param>
        /// <param name="discType">ディスク種別</param>
        /// <param name="videoBitrate">ビデオビットレート</param>
        /// <param name="encodeType">変換タイプ</param>
        /// <returns>見積もりサイズ</returns>
        ulong CalculateWritingSize(Record record, DiscType discType, int videoBitrate = 9300, EncodeType encodeType = EncodeType.Faster);

        /// <summary>
        /// Pcへのムーブで必要なローカル領域のサイズ
        /// </summary>
        /// <param name="record">書くもの</param>
        /// <param name="discType">ディスク種別</param>
        /// <param name="videoBitrate">ビデオビットレート</param>
        /// <param name="encodeType">変換タイプ</param>
        /// <returns>見積もりサイズ</returns>
        ulong CalculateWritingNeedLocalSize(Record record, DiscType discType, int videoBitrate = 9300, EncodeType encodeType = EncodeType.Faster);

        /// <summary>
        /// ディスク書き込みを開始する
        /// </summary>
        /// <param name="targets">書くもの</param>
        /// <param name="isFormat">フォーマットするかどうか</param>
        /// <param name="videoBitrate">ビデオビットレート</param>
        void StartWriting(IList<MoveTarget> targets, bool isFormat, int videoBitrate = 9300);

        /// <summary>
        /// ディスク書き込みをキャンセルする
        /// </summary>
        void CancelWriting();

        /// <summary>
        /// キーステータス取得
        /// </summary>
        /// <param name="type">キー種別</param>
        /// <param name="bypass">バイパス処理の有無</param>
        /// <param name="p1">オプションパラメータ1</param>
        /// <param name="p2">オプションパラメータ2</param>
        void GetKeyStatusAsync(DiscKeyType type, bool bypass = false, byte[] p1 = null, byte[] p2 = null);

        /// <summary>
        /// キーステータス更新
        /// </summary>
        /// <param name="type">キー種別</param>
        void UpdateKeyAsync(DiscKeyType type);

        /// <summary>
        /// キー有効化
        /// </summary>
        /// <param name="type">キー種別</param>
        /// <param name="p1">オプションパラメータ1</param>
        /// <param name="p2">オプションパラメータ2</param>
        void ActivateKeyAsync(DiscKeyType type, byte[] p1 = null, byte[] p2 = null);

        /// <summary>
        /// キー無効化
        /// </summary>
        /// <param name="type">キー種別</param>
        /// <param name="p1">オプションパラメータ1</param>
        /// <param name="p2">オプションパラメータ2</param>
        void DeActivateKeyAsync(DiscKeyType type, byte[] p1 = null, byte[] p2 = null);

        /// <summary>
        /// キー無効化(All)
        /// </summary>
        /// <param name="type">キー種別</param>
        /// <param name="p1">オプションパラメータ1</param>
        /// <param name="p2">オプションパラメータ2</param>
        void DeActivateKeyAllAsync(DiscKeyType type, byte[] p1 = null, byte[] p2 = null);
    }
}
