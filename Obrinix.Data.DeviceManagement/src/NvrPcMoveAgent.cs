/*
 * Exposes the PC-to-PC move of a recording through IPcMoveAgent by handing every call to a wrapped
 * IPxDevice and re-raising its progress and completion events as its own. It keeps no state
 * besides the device, so IsMoving, cancelling and time estimates all come from the device.
 */
using System;
using Obrinix.Common;
using Obrinix.Common.Move;
using Obrinix.Common.Player;
using Obrinix.Data.Agent;
using Obrinix.Common.Utility;

namespace Obrinix.Data.DeviceManagement
{
    /// <summary>
    /// PC間VaR転送用のプロキシ
    /// </summary>
    internal class NvrPcMoveAgent :
        EventRaiserBase
        , IPcMoveAgent
    {
        private static ILogger logger = LoggerManager.Create(LoggerConfig.file);
        private IPxDevice device;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="device"></param>
        public NvrPcMoveAgent(IPxDevice device)
        {
            this.device = device;
            // The handlers are attached in the constructor and never removed, so the device keeps
            // this agent reachable for as long as it lives; the device's event arguments are
            // passed on unchanged.
            this.device.Updated += (s, e) => { FireEvent(Updated, e); };
            this.device.Completed += (s, e) => { FireEvent(Completed, e); };
        }

        public event EventHandler<AsyncEventWithDataArgs<int>> Updated;
        public event EventHandler<AsyncEventWithDataArgs<Record>> Completed;

        /// <summary>
        /// 転送中かどうか
        /// </summary>
        public bool IsMoving
        {
            get { return device.IsMoving; }
        }

        /// <summary>
        /// 移動・複製を開始
        /// </summary>
        /// <param name="forMediaWrite">true:メディア書き出し用</param>
        /// <param name="record"></param>
        /// <param name="quality"></param>
        /// <param name="encode">true:TSで転送</param>
        public void MoveAsync(bool forMediaWrite, Record record, ContentQuality quality = ContentQuality.Normal, EncodeType encode = EncodeType.Tp, Proxy proxy = null)
        {
            // Logs the call and its arguments; record.title is read for the log, so a null record
            // throws here before the device is called.
            using (var method = new MethodInOut("[NvrPcMoveAgent] MoveAsync({0}, {1}, {2}, {3}, {4})", 
                forMediaWrite, record.title, quality, encode, proxy == null ? "null" : proxy.ToString()))
            {
                // Starts the move on the device; progress and completion arrive through the
                // Updated and Completed events forwarded in the constructor.
                this.device.MoveAsync(forMediaWrite, record, quality, encode, proxy);
                method.Result("");
            }
       }

        /// <summary>
        /// 移動を中断
        /// </summary>
        public void CancelMoveAsync()
        {
            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ":[IN]");

            // PassThroughAccessProxyのCancelで非同期Readをキャンセルし、NvrMoveAgentでRegist/Listをキャンセル
            this.device.CancelMoveAsync();
            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ":[OUT]");
        }

        /// <summary>
        /// 移動・複製の所要時間を見積もる
        /// </summary>
        /// <param name="record"></param>
        /// <param name="quality"></param>
        /// <param name="encodeType">TSで転送するかどうか</param>
        /// <param name="kbpsOfTransfer">転送速度</param>
        /// <returns></returns>
        public int EstimateTime(Record record, ContentQuality quality, EncodeType encodeType = EncodeType.Tp, int kbpsOfTransfer = 0)
        {
            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name);
            // kbpsOfTransfer defaults to 0 and is passed through as is, so how 0 is treated is up
            // to the device.
            return this.device.EstimateTime(record, quality, encodeType, kbpsOfTransfer);
        }
    }
}
