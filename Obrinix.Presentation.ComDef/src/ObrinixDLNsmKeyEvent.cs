using Obrinix.Common.Utility;
using System;
using Obrinix.Common;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// Shared hub for downloading and checking this key. Both completion events report a
    /// DTCPKeyError.
    /// </summary>
    public class ObrinixDLNsmKeyEvent : EventRaiserBase
    {
        #region Event

        /// <summary>
        /// 下载屏蔽组件KEY
        /// </summary>
        public event EventHandler<AsyncEventWithNoDataArgs> DownloadKeyEvent;

        /// <summary>
        /// 下载屏蔽组件KEY结果
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<DTCPKeyError>> DownloadKeyCompleteEvent;

        /// <summary>
        /// 核查屏蔽组件KEY
        /// </summary>
        public event EventHandler<AsyncEventWithNoDataArgs> CheckKeyEvent;

        /// <summary>
        /// 核查屏蔽组件KEY结果
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<DTCPKeyError>> CheckKeyCompleteEvent;
        #endregion

        #region Sington
        private static ObrinixDLNsmKeyEvent _instance = null;
        /// <summary>
        /// Private, so the object returned by Instance is the only one.
        /// </summary>
        private ObrinixDLNsmKeyEvent()
            : base()
        {

        }

        /// <summary>
        /// 单例模式
        /// </summary>
        public static ObrinixDLNsmKeyEvent Instance
        {
            // Created on first read and reused afterwards. This hub is separate from
            // ObrinixDLKeyEvent, so its subscribers are separate too.
            get
            {
                //没有实例化
                if (_instance == null)
                {
                    _instance = new ObrinixDLNsmKeyEvent();
                }

                return _instance;
            }
        }
        #endregion

        #region KeyApi
        /// <summary>
        /// 下载屏蔽组件KEY
        /// </summary>
        public void DownlaodKey()
        {
            // Passes null for the arguments; this request carries no data.
            FireEvent(this.DownloadKeyEvent, null);
        }

        /// <summary>
        /// 下载屏蔽组件KEY结果
        /// </summary>
        public void DownloadKeyComplete(DTCPKeyError error)
        {
            FireEvent(this.DownloadKeyCompleteEvent, new AsyncEventWithDataArgs<DTCPKeyError>(error));
        }

        /// <summary>
        /// 核查屏蔽组件KEY
        /// </summary>
        public void CheckKey()
        {
            FireEvent(this.CheckKeyEvent, null);
        }

        /// <summary>
        /// 核查屏蔽组件KEY结果
        /// </summary>
        public void CheckKeyComplete(DTCPKeyError error)
        {
            // Uses the same error type as DownloadKeyComplete.
            FireEvent(this.CheckKeyCompleteEvent, new AsyncEventWithDataArgs<DTCPKeyError>(error));
        }
        #endregion
    }
}
