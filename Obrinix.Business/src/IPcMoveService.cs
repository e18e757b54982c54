#region

using System;
using System.Collections.Generic;
using Obrinix.Common;
using Obrinix.Common.Move;
using Obrinix.Common.Player;

#endregion

namespace Obrinix.Business
{
    /// <summary>
    /// Pcムーブサービスのインタフェイス
    /// </summary>
    public interface IPcMoveService
    {
        /// <summary>
        /// 書き込みの進捗状況が更新されたときに発生するイベント
        /// </summary>
        event EventHandler<AsyncEventWithDataArgs<int>> Updated;

        /// <summary>
        /// 書き込みが完了したときに発生するイベント
        /// </summary>
        event EventHandler<AsyncEventWithDataArgs<IList<MoveResult>>> Completed;

        /// <summary>
        /// 書き込みが一件終了したときに発生するイベント
        /// </summary>
        event EventHandler<AsyncEventWithNoDataArgs> MovingOneCompleted;

        /// <summary>
        /// チャプターが取得されたときに発生するイベント
        /// </summary>
        event EventHandler<AsyncEventWithDataArgs<Chapter>> ChapterGetted;

        /// <summary>
        /// ムーブしているか
        /// </summary>
        bool IsMoving { get; }

        /// <summary>
        /// 残り時間（秒単位）
        /// </summary>
        int RemainingTime { get; }

        /// <summary>
        /// 現在のビットレート
        /// </summary>
        int CurrentBitrate { get; }

        /// <summary>
        /// ネットワーク上から転送したコンテンツかどうか
        /// </summary>
        /// <param name="target">対象コンテンツ</param>
        /// <returns>ネットワーク上にあるコンテンツならtrue</returns>
        bool IsNetworkContent(Record target);

        /// <summary>
        /// カウントが不明なデバイスのリスト
        /// </summary>
        List<string> CopyCountUnknownDevices { get; }

        /// <summary>
        /// Pcムーブを非同期に開始する
        /// </summary>
        /// <param name="forMediaWrite">メディア書込向け転送かどうか</param>
        /// <param name="targets">転送するもの</param>
        void PcMoveAsync(bool forMediaWrite, IList<MoveTarget> targets);

        /// <summary>
        /// Pcムーブをキャンセルする
        /// </summary>
        void CancelPcMoveAsync();

        /// <summary>
        /// 残り時間を見積もる
        /// </summary>
        /// <param name="record">書くもの</param>
        /// <param name="quality">画質</param>
        /// <param name="encodeType">変換タイプ</param>
        /// <param name="kbps">指定ビットレート</param>
        /// <returns>見積もり時間</returns>
        int EstimateTime(Record record, ContentQuality quality, EncodeType encodeType = EncodeType.Faster, int kbps = 0);

        /// <summary>
        /// 書き込む情報一つ当たりのサイズ
        /// </summary>
        /// <param name="record">書くもの</param>
        /// <param name="quality">画質</param>
        /// <param name="encodeType">変換タイプ</param>
        /// <returns>見積もりサイズ</returns>
        ulong CalculateWritingSize(Record record, ContentQuality quality, EncodeType encodeType = EncodeType.Faster);

        /// <summary>
        /// チャプターの取得
        /// </summary>
        /// <param name="record"></param>
        void GetChapterAsync(Record record);

        /// <summary>
        /// チャプターの保存
        /// </summary>
        /// <param name="moveObjId">更新対象のチャプターのMoveObjectId</param>
        ///<param name="chp">テロップ情報</param>
        void SaveChapterAsync(string moveObjId, Chapter chp);

        /// <summary>
        /// チャプターの削除
        /// </summary>
        /// <param name="record">削除対象のチャプター</param>
        void DeleteChapterAsync(Record record);
    }
}
