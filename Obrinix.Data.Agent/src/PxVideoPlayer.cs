/*
 * Assembles a player from one panel and one controller created together in the constructor. The
 * panel is built first and handed, with the SDK's device and system controls, a new worker and the
 * event sink, to PxVideoPlayerController.CreateInstance. The properties expose the two objects
 * through the common player interfaces, the panel serving as both video control and panel-event
 * source.
 */
using System.Windows.Controls;
using Pixela.DMx;
using Obrinix.Common;
using Obrinix.Common.Utility;

namespace Obrinix.Data.Agent
{
    /// <summary>
    /// Pixela プレーヤ
    /// </summary>
    internal sealed class PxVideoPlayer : IPlayer
    {
        /// <summary>
        /// ロガー
        /// </summary>
        private static ILogger logger = LoggerManager.Create(LoggerConfig.DataAgent);

        /// <summary>
        /// プレーヤコントローラ
        /// </summary>
        private PxVideoPlayerController controller;

        /// <summary>
        /// プレーヤパネル
        /// </summary>
        private PxVideoPlayerPanel panel;

        /// <summary>
        /// プレーヤコントローラ
        /// </summary>
        public Obrinix.Common.IPlayerController PlayerController
        {
            get { return this.controller; }
        }

        /// <summary>
        /// プレーヤ画面
        /// </summary>
        public UserControl VideoControl
        {
            get { return this.panel as UserControl; }
        }

        /// <summary>
        /// プレーヤパネルイベント
        /// </summary>
        public Obrinix.Common.IPlayerPanelEvent PanelEvent
        {
            get { return this.panel; }
        }

        /// <summary>
        /// プレーヤの生成
        /// </summary>
        /// <param name="sdkRoot"></param>
        /// <param name="fireEvent"></param>
        public PxVideoPlayer(SdkRoot sdkRoot, IFireEvent fireEvent)
        {
            this.panel = new PxVideoPlayerPanel();
            // The panel must exist before this call because the controller receives it; each
            // player gets its own worker, whose constructor starts a background loop.
            this.controller = PxVideoPlayerController.CreateInstance(sdkRoot.GetIDeviceControl(), sdkRoot.GetISystemControl(),
                new PxVideoPlayerControlWorker(), this.panel, fireEvent);
        }

        /// <summary>
        /// デストラクタ
        /// </summary>
        ~PxVideoPlayer()
        {
            // Only logs finalization; nothing is released here.
            logger.Info("[Data.Agent] ~PxVideoPlayer");
        }
    }
}
