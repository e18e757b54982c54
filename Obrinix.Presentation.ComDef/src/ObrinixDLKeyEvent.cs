/*
 * Acts as one shared event hub for downloading DTCP and AC keys, where code that asks for a
 * download and code that carries it out never reference each other directly. Each public method
 * raises one event through the base class's FireEvent. Request methods pass null instead of an
 * args object. Completion, start and parameter-reply methods wrap their value in
 * AsyncEventWithDataArgs. Both sides must use Instance so that they subscribe and raise on the
 * same object.
 */
using Obrinix.Common.Utility;
using System;
using Obrinix.Common;

using Obrinix.Common.Move;
namespace Obrinix.Presentation.ComDef
{
    public class ObrinixDLKeyEvent : EventRaiserBase
    {
        #region Event

        /// <summary>
        /// 下载DTCP
        /// </summary>
        public event EventHandler<AsyncEventWithNoDataArgs> DownloadDTCPKeyEvent;

        /// <summary>
        /// 下载DTCP完成
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<DTCPKeyError>> DownloadDTCPKeyCompleteEvent;

        /// <summary>
        /// 下载ACKEY
        /// </summary>
        public event EventHandler<AsyncEventWithNoDataArgs> DownloadACKeyEvent;

        /// <summary>
        /// 下载ACKEY完成
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<ACKeyDLError>> DownloadACKeyCompleteEvent;

        /// <summary>
        /// 开始下载ACKEY
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<DiscKeyType>> DownloadACKeyStartEvent;

        /// <summary>
        /// 下载ACKEY参数
        /// </summary>
        public event EventHandler<AsyncEventWithNoDataArgs> DownloadACKeyParamterGetEvent;

        /// <summary>
        /// 下载ACKEY参数返回
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<ACKeyDLParamter>> DownloadACKeyParamterGetBackEvent;
        #endregion

        #region Sington
        /// <summary>
        /// Holds the single shared hub and stays null until Instance is first read.
        /// </summary>
        private static ObrinixDLKeyEvent _instance = null;
        /// <summary>
        /// Private so that Instance is the only way to get the hub, which keeps every publisher and
        /// subscriber on one object.
        /// </summary>
        private ObrinixDLKeyEvent()
            : base()
        {

        }

        /// <summary>
        /// 单例模式
        /// </summary>
        public static ObrinixDLKeyEvent Instance
        {
            get
            {
                //没有实例化
                if (_instance == null)
                {
                    // Created on the first read and reused afterwards, so handlers attached
                    // earlier stay attached.
                    _instance = new ObrinixDLKeyEvent();
                }

                return _instance;
            }
        }
        #endregion

        #region KeyApi
        /// <summary>
        /// 下载Key
        /// </summary>
        public void DownlaodDTCPKey()
        {
            // Passes null for the args, so handlers of this request event get no payload.
            FireEvent(this.DownloadDTCPKeyEvent, null);
        }

        public void DownloadDTCPKeyComplete(DTCPKeyError error)
        {
            // The error code is wrapped so subscribers can read the download result from the args.
            FireEvent(this.DownloadDTCPKeyCompleteEvent, new AsyncEventWithDataArgs<DTCPKeyError>(error));
        }

        public void GetDownloadACKeyParamter()
        {
            // Asks for the AC key parameters; GetDownloadACKeyParamterBack raises the event that
            // carries them.
            FireEvent(this.DownloadACKeyParamterGetEvent, null);
        }

        public void GetDownloadACKeyParamterBack(ACKeyDLParamter parm)
        {
            FireEvent(this.DownloadACKeyParamterGetBackEvent, new AsyncEventWithDataArgs<ACKeyDLParamter>(parm));
        }
        #endregion

        #region AcKey

        /// <summary>
        /// 下载key
        /// </summary>
        public void DownloadACKey()
        {
            FireEvent(this.DownloadACKeyEvent, null);
        }

        public void DownloadACKeyComplete(ACKeyDLError error)
        {
            FireEvent(this.DownloadACKeyCompleteEvent, new AsyncEventWithDataArgs<ACKeyDLError>(error));
        }

        public void DownloadACKeyStart(DiscKeyType disctype)
        {
            // Tells subscribers which disc key type this AC key download is for.
            FireEvent(this.DownloadACKeyStartEvent, new AsyncEventWithDataArgs<DiscKeyType>(disctype));
        }
        #endregion

    }
}
