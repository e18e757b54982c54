/*
 * Provides the data-layer services behind IDataFactory. DmsController and NicoNico return the
 * Instance properties of PxDmsManager and NicoNicoAgent, and several Create methods build a new
 * object on each call. Player and agent creation goes through PxVideoPlayerManager.Instance, and
 * most of those wrappers turn a null result into an InvalidOperationException. StartUp binds task
 * scheduling to the dispatcher of whichever thread calls it.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using Obrinix.Common;
using Obrinix.Common.Utility;
using Obrinix.Data.Agent;

namespace Obrinix.Data
{
	public class DataFactory : IDataFactory
	{
		/// <summary>
		/// Each new instance writes the assembly's file and product version details through the
		/// static logger.
		/// </summary>
		public DataFactory()
		{
			var fv = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
			var msg =
				"FileVersion:" + fv.FileVersion +
				", ProductVersion:" + fv.ProductVersion +
				", OriginalFilename:" + fv.OriginalFilename +
				", ProductName:" + fv.ProductName;
			logger.Err(msg);
		}

		#region IDataFactory メンバ

		public Obrinix.Common.Net.IDmsController DmsController
		{
			get { return PxDmsManager.Instance; }
		}

		/// <summary>
		/// Dispatcher.CurrentDispatcher belongs to the calling thread, so this must run on the UI
		/// thread for UI-bound tasks to be marshalled there.
		/// </summary>
		public void StartUp()
		{
			TaskExtension.SetUIContestTaskScheduler(null,
				System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke,
				System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke,
				null);
		}

		public IDeviceFinder CreateNvrDeviceFinder()
		{
			return DeviceManagement.NvrDeviceFinder.CreateInstace(CreatePxDeviceFinder());
		}

		public Obrinix.Common.Setting.IApplicationSetting CreateSettingManager()
		{
			return new Environment.ApplicationSetting();
		}

		public Obrinix.Common.Setting.IApplicationEnvironment CreateEnvironmentManager()
		{
			return new Environment.ApplicationEnvironment(null);
		}

		public IScheduleRankingAgent CreateScheduleRanking()
		{
			return new Data.Explorer.MfAssociateAgent();
		}

		public Obrinix.Common.Explorer.IDescriptionAnalyzer CreateDescriptionAnalyzer()
		{
			return new Data.Explorer.DescAnalyzeAgent();
		}

		public IPlayer CreatePlayer()
		{
			var player = PxVideoPlayerManager.Instance.CreatePlayer();
			// A null from the manager becomes an exception, so callers never receive a null
			// player.
			if (player == null) { throw new InvalidOperationException(); }
			return player;
		}

		/// <summary>
		/// The as-cast yields null when a device's Device is not an IPxDevice, and that null is
		/// passed on unchanged.
		/// </summary>
		public IPlayer CreateDmcPlayer(IDevice dmsDevice, IDevice dmrDevice)
		{
			return PxVideoPlayerManager.Instance.CreateDmcPlayer(
				dmsDevice.Device as IPxDevice,
				dmrDevice.Device as IPxDevice);
		}

		public IKeyAgent CreateKeyAgent()
		{
			var agent = PxVideoPlayerManager.Instance.CreateKeyAgent();
			if (agent == null) { throw new InvalidOperationException(); }
			return agent;
		}

		public IKeyAgent CreateNsmKeyAgent()
		{
			var agent = PxVideoPlayerManager.Instance.CreateNsmKeyAgent();
			if (agent == null) { throw new InvalidOperationException(); }
			return agent;
		}

		public IDiscMoveAgent CreateBurningAgent()
		{
			var agent = PxVideoPlayerManager.Instance.CreateWritingAgent();
			if (agent == null) { throw new InvalidOperationException(); }
			return agent;
		}

		static IPxDeviceFinder CreatePxDeviceFinder()
		{
			return PxDeviceFinderFactory.DeviceFinder;
		}

		public INicoNicoAgent NicoNico
		{
			get { return NicoNicoAgent.Instance; }
		}

		#endregion IDataFactory メンバ

		private static ILogger logger = LoggerManager.Create(LoggerConfig.System);
	}
}
