#region

using Obrinix.Common.Explorer;
using Obrinix.Common.Net;
using Obrinix.Common.Setting;

#endregion

namespace Obrinix.Business
{
    /// <summary>
    /// ビジネスロジックの生成を行うインタフェース
    /// </summary>
    public interface IBusinessFactory
    {
        /// <summary>
        /// DeviceFinder
        /// </summary>
        IDeviceFinderService DeviceFinder { get; }

        /// <summary>
        /// ApplicationSetting
        /// </summary>
        IApplicationSetting ApplicationSetting { get; }

        /// <summary>
        /// ApplicationEnvironment
        /// </summary>
        IApplicationEnvironment ApplicationEnvironment { get; }

        /// <summary>
        /// プレイヤー管理
        /// </summary>
        IPlayerManagementService PlayerManagement { get; }

        /// <summary>
        /// ネットワーク環境
        /// </summary>
        INetworkEnvironmentService NetworkEnvironment { get; }

        /// <summary>
        /// Pcムーブ
        /// </summary>
        IPcMoveService PcMove { get; }

        /// <summary>
        /// ムーブサービス
        /// </summary>
        IDiscMoveService DiscMove { get; }

        /// <summary>
        /// 予約状況サービス
        /// </summary>
        IScheduleRankingService ScheduleRanking { get; }

        /// <summary>
        /// 説明分析オブジェクト
        /// </summary>
        IDescriptionAnalyzer DescriptionAnalyzer { get; }

        /// <summary>
        /// Dmcコントローラ
        /// </summary>
        IDmsController DmsController { get; }

        /// <summary>
        /// ニコ生サービス
        /// </summary>
        INicoNicoService NicoNico { get; }
    }
}
