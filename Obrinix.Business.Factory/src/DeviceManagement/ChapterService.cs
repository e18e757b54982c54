/*
 * Forwards chapter requests for a recording to the device's chapter agent and passes the agent's
 * completion event on to this class's own GetChapterCompleted subscribers. The constructor takes
 * the agent from the device and subscribes to it once. GetChapterAsync starts a request, and the
 * result comes back only through the event, not as a return value.
 */
using System;
using Obrinix.Common;
using Obrinix.Common.Utility;
using Obrinix.Data;

namespace Obrinix.Business.DeviceManagement
{
    #region ChapterService -------------------
    /// <summary>
	/// チャプターサービスの実装クラス
	/// </summary>
	public class ChapterService : EventRaiserBase, IChapterService
    {
        /// <summary>
        /// デバイス
        /// </summary>
        private IDevice iDevice;

        /// <summary>
        /// チャプターエージェント
        /// </summary>
        private IChapterAgent agent;

        /// <summary>
        /// サーバーからのチャプター取得が完了された場合に発生するイベント
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<Chapter>> GetChapterCompleted;

        #region コンストラクタ ------------------        

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="iDevice">デバイス</param>
        public ChapterService(IDevice iDevice)
        {
            // iDevice must not be null, since its name is read for logging before the fields are
            // set.
            using (var mio = new MethodInOut("[{0}][ChapterService] ctor({0})", iDevice.Properties.Name))
            {
                // デバイスを取得
                this.iDevice = iDevice;

                // チャプターエージェントを取得
                this.agent = iDevice.ChapterAgent;

                // イベントハンドラの登録を行う
                this.PrepareEventHandler();

                mio.Result();
            }
        }
        #endregion

        #region プライベートメソッド ------------

        /// <summary>
        /// イベントハンドラの準備を行う
        /// </summary>
        private void PrepareEventHandler()
        {
            // The subscription lasts as long as the agent; nothing in this class removes it.
            agent.GetChapterCompleted += new EventHandler<AsyncEventWithDataArgs<Chapter>>(OnGetChapterCompleted);
        }
        #endregion

        #region Public 関数
        /// <summary>
        /// Record 情報からチャプター情報を取得する
        /// </summary>
        /// <param name="record">Record 情報</param>
        public void GetChapterAsync(Record record)
        {
            // record.title is read for the log text, so a null record throws before the agent is
            // consulted.
            using (var mio = new MethodInOut("[{0}][ChapterService] GetChapterAsync({1})", this.iDevice.Properties.Name, record.title))
            {
                // If the device supplies no agent, the call does nothing and GetChapterCompleted
                // is never raised for it.
                if (agent != null)
                {
                    agent.GetChapterAsync(record);
                }

                mio.Result();
            }
        }
        #endregion

        #region ChapterServiceのイベント関数 ----------------

        /// <summary>
        /// サーバーからのチャプター取得が完了した場合に呼ばれるイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnGetChapterCompleted(object sender, AsyncEventWithDataArgs<Chapter> e)
        {
            // The agent's arguments are passed on unchanged through the base class's UI-context
            // raise helper.
            this.FireEventOnUIContext(this.GetChapterCompleted, e);
        }
        #endregion
    }
    #endregion

}
