/*
 * Gives each business-layer service to callers through its own property. Most properties return a
 * service's static Instance or a member of MoveFactory or DmsFactory, so this class keeps no state
 * for them and every factory returns the same objects for them. The description analyzer is the
 * one exception: each factory makes it from the data-layer factory on first read and then keeps
 * it.
 */
using Obrinix.Business.DeviceManagement;
using Obrinix.Business.Environment;
using Obrinix.Business.Explorer;
using Obrinix.Business.Impl;
using Obrinix.Business.Move;
using Obrinix.Business.Net;
using Obrinix.Business.Player;
using Obrinix.Common.Explorer;
using Obrinix.Common.Net;
using Obrinix.Common.Setting;
using Obrinix.Data;

namespace Obrinix.Business
{
    /// <summary>
    /// ビジネスロジックの生成を行うクラス。各サービスは最初に使われたときにデータ層のファクトリ
    /// (DataFactoryGetter) から作られるので、このクラスはデータ層より先に作ってよい。
    /// </summary>
    public class BusinessFactory : IBusinessFactory
    {
        /// <summary>
        /// Null until DescriptionAnalyzer is first read; after that it is the analyzer returned by
        /// every later read.
        /// </summary>
        private IDescriptionAnalyzer descriptionAnalyzer;

        public IDeviceFinderService DeviceFinder
        {
            get { return DeviceFinderService.Instance; }
        }

        public IApplicationSetting ApplicationSetting
        {
            get { return ApplicationSettingService.Instance; }
        }

        public IApplicationEnvironment ApplicationEnvironment
        {
            get { return ApplicationEnvironmentService.Instance; }
        }

        public IPlayerManagementService PlayerManagement
        {
            get { return PlayerManagementService.Instance; }
        }

        public INetworkEnvironmentService NetworkEnvironment
        {
            get { return NetworkEnvironmentService.Instance; }
        }

        public IPcMoveService PcMove
        {
            get { return MoveFactory.PcMoveService; }
        }

        public IDiscMoveService DiscMove
        {
            get { return MoveFactory.DicsMoveService; }
        }

        public IScheduleRankingService ScheduleRanking
        {
            get { return ScheduleRankingService.Instance; }
        }

        /// <summary>
        /// データ層で一度だけ作り、以後は同じものを返す
        /// </summary>
        public IDescriptionAnalyzer DescriptionAnalyzer
        {
            get
            {
                // The first read finds the field null and asks DataFactoryGetter.Instance for an
                // analyzer; later reads reuse it, so the data layer is called only that once.
                this.descriptionAnalyzer = this.descriptionAnalyzer ?? DataFactoryGetter.Instance.CreateDescriptionAnalyzer();
                return this.descriptionAnalyzer;
            }
        }

        public IDmsController DmsController
        {
            get { return DmsFactory.DmsService; }
        }

        public INicoNicoService NicoNico
        {
            get { return NicoNicoService.Instance; }
        }
    }
}
