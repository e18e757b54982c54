/*
 * Provides one lazily created service that manages two key agents, a regular one and an NSM one,
 * and creates player services. The constructor obtains both agents from the data factory and
 * re-raises each agent's DownloadCompleted as this service's DownloadCompleted or
 * NsmDownloadCompleted, so callers subscribe here rather than to the agents. Key downloads take a
 * proxy built from the current network environment settings. Player creation wraps data-layer
 * players in PlayerService with a DMP or DMC play type.
 */
using System;
using System.Reflection;
using Obrinix.Business.Environment;
using Obrinix.Common;
using Obrinix.Common.Utility;
using Obrinix.Data;

namespace Obrinix.Business.Player
{
    public class PlayerManagementService : EventRaiserBase, IPlayerManagementService
    {
        /// <summary>
        /// Holds the single instance handed out by Instance; it stays null until the first access.
        /// </summary>
        private static IPlayerManagementService instance = null;

        /// <summary>
        /// Agent for the regular key; its state backs IsDownloading and HasKey, and it receives the
        /// download and cancel calls.
        /// </summary>
        private IKeyAgent agent;

        private static ILogger logger = LoggerManager.Create(LoggerConfig.Business);

        public event EventHandler<Obrinix.Common.AsyncEventWithNoDataArgs> DownloadCompleted;

        private PlayerManagementService()
        {
            agent          = DataFactoryGetter.Instance.CreateKeyAgent();
            // Passes the agent's event args on to this class's DownloadCompleted via FireEvent, so
            // handlers attach to the service, not the agent.
            agent.DownloadCompleted += (s, e) =>
            {
                FireEvent(DownloadCompleted, e);
            };
            nsmAgent          = DataFactoryGetter.Instance.CreateNsmKeyAgent();
            nsmAgent.DownloadCompleted += (s, e) =>
            {
                FireEvent(NsmDownloadCompleted, e);
            };
        }

        public static IPlayerManagementService Instance
        {
            get
            {
                // The first call runs the private constructor, which builds both agents; later
                // calls return the same object.
                instance = instance ?? new PlayerManagementService();
                return instance;
            }
        }

        public bool IsDownloading
        {
            get
            {
                return agent.IsDownloading;
            }
        }

        public bool HasKey
        {
            get
            {
                return agent.HasKey;
            }
        }

        public void DownloadKeyAsync()
        {
            logger.Info(GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[IN]");
            // The proxy is built from the network environment values at call time, so a changed
            // address, port, name or password applies to the next download.
            agent.DownloadKeyAsync(new Obrinix.Common.Proxy(NetworkEnvironmentService.Instance.Address, NetworkEnvironmentService.Instance.Port,
                            NetworkEnvironmentService.Instance.Name, NetworkEnvironmentService.Instance.Password));
            logger.Info(GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[OUT]");
        }

        public void CancelDownloadKeyAsync()
        {
            logger.Info(GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[IN]");
            agent.CancelDownloadKeyAsync();
            logger.Info(GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[OUT]");
        }

        public IPlayerService CreatePlayer()
        {
            logger.Info(GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name);
            // No play type is passed, so this player's controller hook is created with the DMP
            // default.
            return new PlayerService(DataFactoryGetter.Instance.CreatePlayer());
        }

        public IPlayerService CreateDmcPlayer(DeviceService dmsDeviceService, DeviceService dmrDeviceService)
        {

            //如果是媒体服务器，尝试查找对应的DMS服务器
            if (dmsDeviceService.Properties.DeviceType == Obrinix.Common.DeviceType.MEDIASERVER)
            {
                // A media server is swapped for a DMS server found among the device finder's
                // items; the renderer device is left as given.
                IDeviceFinderService deviceFinder = BusinessFactoryGetter.Instance.DeviceFinder;
                DeviceService finded = deviceFinder.Items.FindMatched<DeviceService>(d => d.Properties.DeviceType == Obrinix.Common.DeviceType.DMSSERVER);
                if (finded != null)
                {
                    dmsDeviceService = finded;
                }
                else
                {
                    // With no DMS server among the found devices the DMC player cannot be built,
                    // so the call fails with an ArgumentException that carries no message.
                    throw new ArgumentException();
                }

            }

            logger.Info(GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name);
            // A Device that is not an IDevice becomes null through the as cast and is passed on as
            // such.
            IDevice dmsDevice = dmsDeviceService.Device as IDevice;
            IDevice dmrDevice = dmrDeviceService.Device as IDevice;
            // Passing DMC makes the wrapping PlayerService tag its controller hook with that play
            // type instead of DMP.
            return new PlayerService(DataFactoryGetter.Instance.CreateDmcPlayer(dmsDevice, dmrDevice), PlayType.DMC);
        }



        #region NSM

        /// <summary>
        /// Second agent, for NSM keys; it is created alongside the regular one in the constructor,
        /// and the members below mirror those for the regular key.
        /// </summary>
        private IKeyAgent nsmAgent;

        public event EventHandler<Obrinix.Common.AsyncEventWithNoDataArgs> NsmDownloadCompleted;


        public bool IsNsmDownloading
        {
            get
            {
                return nsmAgent.IsDownloading;
            }
        }

        public bool HasNsmKey
        {
            get
            {
                return nsmAgent.HasKey;
            }
        }

        public void DownloadNsmKeyAsync()
        {
            logger.Info(GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[IN]");
            // Uses the same proxy source as the regular key download, so both agents go through
            // the same network settings.
            nsmAgent.DownloadKeyAsync(new Obrinix.Common.Proxy(NetworkEnvironmentService.Instance.Address, NetworkEnvironmentService.Instance.Port,
                            NetworkEnvironmentService.Instance.Name, NetworkEnvironmentService.Instance.Password));
            logger.Info(GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[OUT]");
        }

        public void CancelDownloadNsmKeyAsync()
        {
            logger.Info(GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[IN]");
            nsmAgent.CancelDownloadKeyAsync();
            logger.Info(GetType().ToString() + ":" + MethodBase.GetCurrentMethod().Name + ":[OUT]");
        }

        #endregion
    }
}
