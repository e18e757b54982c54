#region

using System.Collections.Generic;
using Obrinix.Common;

#endregion

namespace Obrinix.Business
{
    /// <summary>
    /// チャンネルサービスのインタフェース
    /// </summary>
    public interface IChannelService : IService<Channel>
    {
        /// <summary>
        /// チャンネルの更新失敗の回数
        /// </summary>
        int NumberOfUpdatingFailures { get; }

        /// <summary>
        /// チャンネルリストからファイナライズ
        /// </summary>
        List<Channel> Channels(BroadcastingType bct);

        /// <summary>
        /// bct毎のチャンネルの更新失敗の回数の取得
        /// </summary>
        /// <param name="bct">放送種別</param>
        int GetNumberOfUpdatingFailures(BroadcastingType bct);

        /// <summary>
        /// bct毎のチャンネルの更新失敗の回数の設定
        /// </summary>
        /// <param name="bct">放送種別</param>
        /// <param name="val">更新失敗数</param>
        void SetNumberOfUpdatingFailures(BroadcastingType bct, int val);

        /// <summary>
        /// 再生可能なチャンネルの一覧から選択する
        /// </summary>
        /// <returns>再生可能なチャンネルがあるならtrueを返す</returns>
        bool CanPlay();

        /// <summary>
        /// 放送種別 毎に再生可能なチャンネルの一覧から選択する
        /// </summary>
        /// <param name="bct">放送種別</param>
        /// <returns>再生可能なチャンネルがあるならtrueを返す</returns>
        bool CanPlay(BroadcastingType bct);

        /// <summary>
        /// 再生可能なチャンネルを取得する
        /// </summary>
        /// <param name="bct">放送種別</param>
        /// <param name="serviceId">サービスID</param>
        /// <param name="threeDigitNumber">3桁番組番号</param>
        /// <param name="branchNumber">枝番</param>
        /// <returns>該当するチャンネル。なければNull</returns>
        Channel GetCanPlayChannel(BroadcastingType bct, int serviceId, int threeDigitNumber = 0, int branchNumber = 0);

        /// <summary>
        /// チャンネルを取得する
        /// </summary>
        /// <param name="bct">放送種別</param>
        /// <param name="serviceId">サービスID</param>
        /// <param name="threeDigitNumber">3桁番組番号</param>
        /// <param name="branchNumber">枝番</param>
        /// <returns>該当するチャンネル。なければNull</returns>
        Channel GetChannel(BroadcastingType bct, int serviceId, int threeDigitNumber = 0, int branchNumber = 0);

        /// <summary>
        /// 放送種別 毎にタイトルを更新する
        /// </summary>
        /// <param name="bctTbl">放送種別テーブル</param>
        /// <returns>タイトルを更新した放送種別</returns>
        List<BroadcastingType> UpdateProgramName(List<BroadcastingType> bctTbl);

        /// <summary>
        /// 放送種別毎の情報を非同期に取得する
        /// </summary>
        /// <param name="bct">放送種別</param>
        void UpdateAsync(BroadcastingType bct);
    }
}
