/*
 * Resets all data through Diagnostics.ResetAllData, passing a proxy converted by
 * PxUtility.GetProxy, and logs a DMxInternalException before replacing it with an
 * InvalidOperationException.
 */
using System;
using Pixela.DMx;
using Obrinix.Common;
using Obrinix.Common.Utility;

namespace Obrinix.Data.Agent
{
    /// <summary>
    /// Pixela用設定管理クラス
    /// </summary>
    public class PxSetting
    {
        private static readonly ILogger logger = LoggerManager.Create(LoggerConfig.Cmd);

        /// <summary>
        /// パーソナルチャンネルを削除する
        /// </summary>
        /// <param name="proxy">プロキシ</param>
        public static void ResetAllData(Proxy proxy = null)
        {
            try
            {
                Diagnostics.ResetAllData(PxUtility.GetProxy(proxy));
            }
            catch (DMxInternalException e)
            {
                logger.Info(System.Reflection.MethodBase.GetCurrentMethod().Name + ":Error =" + e.Message);
                // The new exception carries no message or inner exception, so the details survive
                // only in the log line above.
                throw new InvalidOperationException();
            }
        }
    }
}
