/*
 * Asks Windows to keep the system and display awake, or releases that request, through
 * SetThreadExecutionState, and disables or re-enables the screen saver at the same time.
 * ES_CONTINUOUS keeps the flags in force until the next call, so PermissionSleeping undoes
 * SuppressionSleeping by passing ES_CONTINUOUS alone. Each method logs its start, the returned
 * state and its end.
 */
using System;
using System.Runtime.InteropServices;
using Obrinix.Common.Utility;

namespace Obrinix.Presentation.ComDef
{
	public class ObrinixSleepingController
	{
		static ILogger logger = LoggerManager.Create(LoggerConfig.Console);

		// Import SetThreadExecutionState Win32 API
		[DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		private static extern EXECUTION_STATE SetThreadExecutionState(EXECUTION_STATE esFlags);

		public static void SuppressionSleeping()
		{
			logger.Info("ObrinixSleepingController.cs Function SuppressionSleeping begin!");

			//设置电源状态
			EXECUTION_STATE state = SetThreadExecutionState(EXECUTION_STATE.ES_CONTINUOUS | EXECUTION_STATE.ES_DISPLAY_REQUIRED | EXECUTION_STATE.ES_SYSTEM_REQUIRED);
			// prevent screen saver
			PMUtility.Instance.EnableScreenSaver(false);

			// The API returns the previous execution state, or zero when the call fails.
			logger.Info(String.Format("ObrinixSleepingController.cs Function SuppressionSleeping the result is {0}", state));

			logger.Info("ObrinixSleepingController.cs Function SuppressionSleeping end!");
		}

		public static void PermissionSleeping()
		{
			logger.Info("ObrinixSleepingController.cs Function PermissionSleeping begin!");

			EXECUTION_STATE state = SetThreadExecutionState(EXECUTION_STATE.ES_CONTINUOUS);
			// re-enable screen saver
			PMUtility.Instance.EnableScreenSaver(true);

			logger.Info(String.Format("ObrinixSleepingController.cs Function PermissionSleeping the result is {0}", state));

			logger.Info("ObrinixSleepingController.cs Function PermissionSleeping end!");
		}
	}
}
