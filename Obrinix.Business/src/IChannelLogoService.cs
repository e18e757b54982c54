#region

using Obrinix.Common;

#endregion

namespace Obrinix.Business
{
    /// <summary>
    /// チャンネルロゴサービスのインタフェース
    /// </summary>
    public interface IChannelLogoService : IService<ChannelLogo>
    {
        /// <summary>
        /// ロゴを取得する
        /// </summary>
        /// <param name="type">放送種別</param>
        /// <param name="serviceId">サービスID</param>
        /// <returns>チャンネルロゴ</returns>
        ChannelLogo Get(BroadcastingType type, uint serviceId);

        /// <summary>
        /// ロゴを追加する
        /// </summary>
        /// <param name="service">追加するロゴ</param>
        void AppendChannelLogos(IChannelLogoService service);

        /// <summary>
        /// ロゴ更新が完了しているか
        /// </summary>
        bool IsCompleted { get; }

        /// <summary>
        /// ロゴキャッシュロード更新が完了しているか
        /// </summary>
        bool IsCompletedForCache { get; }

        /// <summary>
        /// チャンネルロゴの更新失敗の回数
        /// </summary>
        int NumberOfUpdatingFailures { get; set; }
    }
}
