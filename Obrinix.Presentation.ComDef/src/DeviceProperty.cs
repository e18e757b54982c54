/*
 * Holds the clock and channel state of one connected device. The constructor builds a DateTimeMode
 * and a ChannelMgr from the DeviceService and exposes them through DeviceTime and ChannelItem.
 * Most public methods delegate to one of those two objects. The constructor also wires their
 * load-complete events: ChannelLoaded is raised on every channel load, and Loaded is raised when a
 * finishing load finds the other one already loaded. A separate handler on the device's channel
 * logo service sets IsLoadLogo and raises ChannelLogoLoad.
 */
using System;
using System.Collections.Generic;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Common.Setting;
using Obrinix.Common.Utility;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 　デバイスのプロパティ生成
    /// </summary>
    public class DeviceProperty : EventRaiserBase
    {
        private DeviceService ds = null;
        private DateTimeMode time = null;
        private ChannelMgr channels = null;
        public bool IsOnline { get; set; }

        /// <summary>
        /// ローディング完了
        /// </summary>
        public event EventHandler<AsyncEventWithNoDataArgs> Loaded;

        /// <summary>
        /// チャンネル追加
        /// </summary>
        public event EventHandler<AsyncEventWithNoDataArgs> ChannelLoaded;

        /// <summary>
        /// Set when Loaded is raised; the channel-load handler checks it, so later channel loads do
        /// not raise Loaded again.
        /// </summary>
        private bool isNotifiedLoaded = false;

        // EPG3.8 デバイスプロパティにチャンネルロゴロード完了通知を定義、ロゴキャッシュ更新
        public EventHandler<AsyncEventWithNoDataArgs> ChannelLogoLoad = null;
        /// <summary>
        /// Set true before ChannelLogoLoad is raised, so handlers of that notification already see
        /// it; nothing in this class sets it back to false.
        /// </summary>
        public bool IsLoadLogo = false;

        /// <summary>
        /// 時刻情報
        /// </summary>
        public DateTimeMode DeviceTime
        {
            get { return time; }
        }

        /// <summary>
        /// チャンネル情報
        /// </summary>
        public ChannelMgr ChannelItem
        {
            get { return channels; }
        }

        /// <summary>
        /// 接続デバイスの情報、時刻、チャンネル情報を更新
        /// </summary>
        public void Updata()
        {
            // Time is refreshed before channels, and the channel update is called with refresh
            // false, so Updata never requests a forced channel refresh.
            UpdataTime();
            UpdataChannel(false);
        }

        /// <summary>
        /// 時刻情報を更新
        /// </summary>
        public void UpdataTime()
        {
            time.Update();
        }

        /// <summary>
        /// チャンネル情報更新
        /// </summary>
        public void UpdataChannel(bool refresh = false)
        {
            // The using block ends the MethodInOut scope when Update returns, and also when Update
            // throws.
            using (MethodInOut mi = new MethodInOut("[epg3.4][DeviceProperty] UpdataChannel({0})", refresh))
            {
                this.ChannelItem.Update(refresh);
                mi.Result("");
            }
        }

        public void UpdataDevice(bool IsOn)
        {
            // Only the flag changes here; time and channel data are not reloaded.
            this.IsOnline = IsOn;
        }

        /// <summary>
        /// 時刻情報取得
        /// </summary>
        /// <returns></returns>
        public DateTime GetTime()
        {
            return DeviceTime.GetDeviceDateTime();
        }

        /// <summary>
        /// チャンネル情報取得
        /// </summary>
        /// <returns>チャンネルリスト</returns>
        public Dictionary<BroadcastingType, List<ChannelItem>> GetAllChannelItem(GuideChannelMode Key = GuideChannelMode.AllChannel)
        {
            // The default key is AllChannel; filtering by key happens inside ChannelMgr.
            return channels.GetAllChannelItem(Key);
        }

        /// <summary>
        /// 有効/無効等のチャンネル設定リストを取得せずにDBから取得したリストを返す
        /// ※EPG設定画面用
        /// </summary>
        /// <returns>チャンネルリスト</returns>
        public Dictionary<BroadcastingType, List<ChannelItem>> GetAllChannelItemWithOutSettingFilter()
        {
            return channels.GetAllChannelItemWithOutSettingFilter();
        }

        /// <summary>
        /// 対象のチャンネル番号取得
        /// </summary>
        /// <param name="broadtype">放送種別</param>
        /// <param name="serviceID">放送内サービスID</param>
        /// <returns>ch番号</returns>
        public int GetChannelNo(BroadcastingType broadtype, int serviceID)
        {
            return channels.GetChannelNo(broadtype, serviceID);
        }

        /// <summary>
        /// サービスID、SID（UCHAR4で統一）からチャンネル情報取得
        /// </summary>
        /// <param name="broadtype">放送種別</param>
        /// <param name="serviceID">放送内サービスID</param>
        /// <returns></returns>
        public Channel GetChannel(BroadcastingType broadtype, int serviceID)
        {
            return channels.GetChannel(broadtype, serviceID);
        }

        /// <summary>
        /// 放送種別単位のチャンネルリスト取得
        /// </summary>
        /// <param name="btc">放送種別</param>
        /// <returns></returns>
        public List<ChannelItem> GetChannelItemList(BroadcastingType btc)
        {
            // Always asks ChannelMgr for AllChannel mode, unlike GetAllChannelItem, whose mode the
            // caller chooses.
            return channels.GetChannelItemList(btc, GuideChannelMode.AllChannel);
        }

        public List<ChannelItem> GetMyChannelItemList(BroadcastingType btc)
        {
            return channels.GetMyChannelItemList(btc);
        }

        public void SetChannelCompeletedCallBack(EventHandler<AsyncEventWithNoDataArgs> handler)
        {
            // Handlers are attached directly to ChannelMgr.Completed, so the same delegate
            // instance must be passed to RemoveChannelCompeletedCallBack to detach it.
            channels.Completed += handler;
        }

        public void RemoveChannelCompeletedCallBack(EventHandler<AsyncEventWithNoDataArgs> handler)
        {
            channels.Completed -= handler;
        }

        // ============================================================================
        // 【内部メソッド】
        // ----------------------------------------------------------------------------
        // コンストラクタ
        // ----------------------------------------------------------------------------
        public DeviceProperty(DeviceService ds)
        {
            // Both {0} placeholders take the device name, the only argument; ds and its Properties
            // must be non-null because the name is read at once.
            using (var ltr = new MethodInOut("[{0}][DeviceProperty] ctor({0})", ds.Properties.Name))
            {
                this.ds = ds;
                // IsOnline starts from the device's state at construction and later changes only
                // through UpdataDevice or the setter.
                this.IsOnline = ds.Properties.IsOnline;
                time = new DateTimeMode(ds);
                // time and channels must exist before the handlers below subscribe to their
                // events.
                channels = new ChannelMgr(ds);

                // EPG3.8 デバイスプロパティにチャンネルロゴロード完了通知を定義、ロゴキャッシュ更新
                ds.ChannelLogoService.Loaded += (s, e) =>
                {
                    this.IsLoadLogo = true;
                    FireEvent(ChannelLogoLoad, new AsyncEventWithNoDataArgs(null, false, null));
                };
                channels.LoadComplete += (s, e) =>
                {
                       FireEvent(ChannelLoaded, new AsyncEventWithNoDataArgs(null, false, null));
                       // Example: if the time load finished first, IsLoad() is true here and this
                       // first channel load raises Loaded; later channel loads only raise
                       // ChannelLoaded because isNotifiedLoaded is now set.
                       if (!isNotifiedLoaded && DeviceTime.IsLoad())
                       {   // 時刻情報と番組表情報の両方が取得できていたら通知、
                           isNotifiedLoaded = true;
                           FireEvent(Loaded, new AsyncEventWithNoDataArgs(null, false, null));
                       }
                };
                
                DeviceTime.LoadComplete += (s, e) =>
                {
                    // Covers the other order: channels finished first, so the time load is the one
                    // that completes the pair.
                    if(ChannelItem.IsLoaded())
                    {
                        isNotifiedLoaded = true;
                        FireEvent(Loaded, new AsyncEventWithNoDataArgs(null, false, null));
                    }
                };
                ltr.Result("");
            }
        }
    }
}
