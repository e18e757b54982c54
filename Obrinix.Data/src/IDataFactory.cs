/*
 * Interface of the factory that DataFactoryGetter stores and returns. Callers obtain each
 * data-layer service here behind an interface (finders, players, settings, key and disc agents,
 * analyzers), with DmsController and NicoNico exposed as properties instead of Create methods.
 */
using Obrinix.Common;
using Obrinix.Common.Explorer;
using Obrinix.Common.Setting;
using Obrinix.Common.Net;

namespace Obrinix.Data
{
    public interface IDataFactory
    {
        IDmsController DmsController { get; }
        void StartUp();
        IDeviceFinder CreateNvrDeviceFinder();
        IPlayer CreatePlayer();
        IPlayer CreateDmcPlayer(IDevice dmsDevice, IDevice dmrDevice);
        IApplicationSetting CreateSettingManager();
        IApplicationEnvironment CreateEnvironmentManager();
        IKeyAgent CreateKeyAgent();
        IKeyAgent CreateNsmKeyAgent();
        IDiscMoveAgent CreateBurningAgent();
        IScheduleRankingAgent CreateScheduleRanking();
        IDescriptionAnalyzer CreateDescriptionAnalyzer();
        INicoNicoAgent NicoNico { get; }
    }
}
