/*
 * Wraps one DeviceService for the presentation layer. The constructor asks the device for a config
 * service and re-raises that service's Completed notifications as this model's own Completed
 * event, with this model as the sender. ProcessAsync and Cancel pass straight through to that
 * config service, and do nothing useful when the device could not create one. GetChannelList
 * starts an asynchronous channel update and, when the channel service reports completion, raises
 * the same Completed event carrying a dictionary of channel lists per broadcasting type.
 * Subscribers therefore receive both kinds of result through one event. UnSetup detaches the
 * forwarding handler.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Common.Setting;
using Obrinix.Common.Utility;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// デバイス操作用のモデルです。
    /// </summary>
    class DeviceOperatorModel
    {
        private DeviceService _device;
        private IPassThroughAccess _config;
        /// <summary>
        /// Kept in a field so UnSetup can remove exactly the delegate that Setup attached; a newly
        /// written lambda would not match it and would not be removed.
        /// </summary>
        private EventHandler<AsyncEventWithDataArgs<object>> _configCompletedHandler;
        /// <summary>
        /// 操作完了通知イベントです。
        /// </summary>
        public event EventHandler<AsyncEventWithDataArgs<object>> Completed;
        // チャンネルリストを復帰させるディクショナリ
        private Dictionary<BroadcastingType, List<Channel>> _channelListDict = new Dictionary<BroadcastingType, List<Channel>>();
        // チャンネルリスト
        private List<Channel> _channelList = new List<Channel>();
        // チャンネルリスト取得中フラグ
        private bool _isChannelListGetting = false;

        /// <summary>
        /// コンストラクタです。初期設定を行います。
        /// </summary>
        /// <param name="device">使用するDeviceService</param>
        public DeviceOperatorModel(DeviceService device)
        {
            _device = device;
            Setup();
        }

        /// <summary>
        /// WEB API を呼び出すメソッドです。
        /// </summary>
        /// <param name="obj">ハンドル</param>
        /// <param name="arg">引数</param>
        /// <returns>ハンドル</returns>
        public object ProcessAsync(object obj, object arg = null)
        {
            if (_config != null)
            {
                return _config.ProcessAsync(obj, arg);
            }
            // With no config service, a fresh object is returned so callers still get a non-null
            // handle; passing it to Cancel later does nothing because _config is null there as
            // well.
            return new object();
        }

        /// <summary>
        /// 指定したハンドルのキャンセルを行います。
        /// </summary>
        public void Cancel(object handle)
        {
            if (_config != null)
            {
                _config.Cancel(handle);
            }
        }

        // ===========================================================================
        // 【内部メソッド】
        // ---------------------------------------------------------------------------
        // 初期設定を行う
        // ---------------------------------------------------------------------------
        private void Setup()
        {
            try
            {
                // CreateConfigService may throw NotSupportedException; then _config stays null and
                // no handler is created, which the null checks in ProcessAsync, Cancel and UnSetup
                // depend on.
                _config = _device.CreateConfigService();
                _configCompletedHandler = (s, e) =>
                {
                    if (Completed != null)
                    {
                        // The config service's arguments are passed on unchanged; only the sender
                        // becomes this model.
                        Completed(this, e);
                    }
                };
                _config.Completed += _configCompletedHandler;
            }
            catch (NotSupportedException)
            {
                // 非対応デバイスでの接続は何も処理を行わない
            }
        }

        // ---------------------------------------------------------------------------
        // 設定を破棄する
        // ---------------------------------------------------------------------------
        public void UnSetup()
        {           
            // Both checks are needed because Setup leaves both fields null on unsupported devices.
            // _config itself is kept, so ProcessAsync still works after this call but its
            // completions are no longer forwarded.
            if (_config != null && _configCompletedHandler != null)
            {
                _config.Completed -= _configCompletedHandler;
            }
        }

        // ===========================================================================
        /// <summary>
        /// チャンネルリストからデータを取得して、あらかじめ用意されたCollectionにデータを登録
        /// </summary>
        /// <param name="isRefreshData"></param>
        public void GetChannelList(bool isRefreshData = false)
        {
            // A call made while an update is running is dropped rather than queued, so its
            // isRefreshData value is ignored.
            if (_isChannelListGetting)
            {
                return;
            }

            IChannelService channelService = _device.ChannelService;
            EventHandler<AsyncEventWithNoDataArgs> channelGetCompleteHandler = null;
            // The handler refers to itself through the local variable so it can unsubscribe on its
            // first run, giving each started update exactly one completion handling.
            channelGetCompleteHandler = (s, e) =>
            {
                // 取得完了フラグを落とす
                _isChannelListGetting = false;
                // 取得完了イベントを解除する
                channelService.Completed -= channelGetCompleteHandler;
                // チャンネルリストをクリアする
                _channelList.Clear();
                // 対象の放送種別
                BroadcastingType[] bctTblListShow =
                    (_device != null && _device.Properties != null) ?
                    _device.Properties.IsEnabledGlobalFunc.bctTbl.ToArray() : OBRINIXUtil.AllBctTbl;
                // Types come from the device's enabled-function table when properties exist,
                // otherwise from the full list; a type with no channels still gets an empty list
                // in the dictionary.
                foreach (BroadcastingType t in bctTblListShow)
                {
                    // 新リストを作成し、選択中の放送種別で取得できたチャンネルを新リストに登録
                    var list = new List<Channel>();
                    foreach( Channel chInfo in channelService.Channels(t))
                    {
                        list.Add(chInfo);
                    }
                    // チャンネル情報ディクショナリに取得したチャンネル情報リストを登録
                    _channelListDict[t] = list;
                }

                if (Completed != null)
                {
                    // 結果を通知
                    AsyncEventWithDataArgs<object> asyncArg = new AsyncEventWithDataArgs<object>(_channelListDict, e.Error);
                    // Data is the shared dictionary itself, which the next GetChannelList call
                    // clears; the channel service's error is passed on as it is.
                    Completed(this, asyncArg);
                }
            };
            // Subscribing before UpdateAsync makes sure the completion cannot be raised before the
            // handler is attached.
            channelService.Completed += channelGetCompleteHandler;
            // 非同期で更新処理を開始（完了後、上記で生成したハンドラが呼ばれる）
            _channelListDict.Clear();
            channelService.UpdateAsync(isRefreshData);
            _isChannelListGetting = true;
        }

        /// <summary>
        /// デバイスのWEBページを表示します。
        /// </summary>
        public void ShowWeb()
        {
            if (_device != null)
            {
                // The URL is the http scheme plus the device's IPAddress with no path or port,
                // handed to Process.Start to open with the system's default handler.
                System.Diagnostics.Process.Start("http://" + _device.Properties.IPAddress);
            }
        }
    }
}
