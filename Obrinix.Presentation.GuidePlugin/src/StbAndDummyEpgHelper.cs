/*
 * Keeps guide data fresh in the background with two one-shot thread-pool timers. One pushes the
 * TalleLix device's STB channel list into the main device's EPG service. The other builds dummy
 * EPG data from the channel tables of devices without their own EPG. A main-device change or
 * StartUpdate resets the state each timer relies on and fires both at once. The STB callback
 * re-arms every 5 seconds until a push succeeds, the dummy callback always re-arms every 10
 * seconds, and the dummy side reads the stored STB result to choose which TalleLix broadcast types
 * it covers.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Common.Utility;
using Obrinix.Presentation.ComDef;
using Obrinix.UIPluginManager;


namespace Obrinix.Presentation.GuidePlugin
{
    /// <summary>
    /// Updated is raised from a timer thread-pool thread while the matching lock is still held, so
    /// handlers that call back into StartUpdate on another thread will wait for that callback to
    /// finish.
    /// </summary>
    public class StbAndDummyEpgHelper
    {
        /// <summary>
        /// StbEpgItemsの更新が発生した時に発生する。
        /// </summary>
        public event System.EventHandler<AsyncEventWithDataArgs<List<BroadcastingType>>> Updated;

        /// <summary>
        /// Created on first start; due time 0 with period 0 makes each arming a single immediate
        /// run, so any repetition comes only from the callbacks calling Change again.
        /// </summary>
        Timer stbEpgTimer;
        Timer dummyEpgTimer;
        /// <summary>
        /// null
        /// true  : STBEPGの設定に成功
        /// false : STBEPGの設定に失敗
        /// </summary>
        Nullable<bool> isSucceededSetStbEpg = null;
        /// <summary>
        /// Guards stbEpgTimer and isSucceededSetStbEpg; the STB callback holds it for its whole
        /// run, so a restart blocks until a running callback ends.
        /// </summary>
        object syncStbEpg = new object();
        /// <summary>
        /// Plays the same role for dummyEpgTimer and lastDtOfUpdateBroadcastingProgramName, held by
        /// the dummy callback for its whole run.
        /// </summary>
        object syncDummyEpgObj = new object();
        /// <summary>
        /// 最後に放送局情報を更新した日時(5分に1回更新させるため)
        /// </summary>
        DateTime lastDtOfUpdateBroadcastingProgramName = DateTime.MinValue;


        /// <summary>
        /// Only subscribes; no timer runs until the main device changes or StartUpdate is called.
        /// </summary>
        public StbAndDummyEpgHelper()
        {
            var dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            dm.MainDeviceChangedEvent += new System.EventHandler<AsyncEventWithDataArgs<DeviceService>>(dm_MainDeviceChangedEvent);
        }

        void dm_MainDeviceChangedEvent(object sender, AsyncEventWithDataArgs<DeviceService> e)
        {
            using (var mio = new MethodInOut("[StbAndDummyEpgHelper] dm_MainDeviceChangedEvent({0})", e))
            {
                // A new main device changes which device services and channels both callbacks
                // read, so both restart from a cleared state.
                this.StartUpdate();
                mio.Result("");
            }
        }

        /// <summary>
        /// When the timers already exist they are re-armed with Change, not recreated, so repeated
        /// calls never stack extra timers.
        /// </summary>
        public void StartUpdate()
        {
            using (var mio = new MethodInOut("[StbAndDummyEpgHelper] StartUpdate()"))
            {
                startStbEpgTimer();
                startDummyEpgTimer();
                mio.Result("");
            }
        }

        /// <summary>
        /// 地デジEPGと外部EPGのみの放送局で、EPG情報が変更された時に呼び出されるので、番組名の更新のため、ダミーEPG更新処理を呼び出したい。
        /// </summary>
        public void UpdateDummyEpgForTVCurrentEPG()
        {
            using (var mio = new MethodInOut("[StbAndDummyEpgHelper] UpdateDummyEpgForTVCurrentEPG()"))
            {
                // Goes through startDummyEpgTimer, which clears the last-update time, so the next
                // dummy run is forced and treats every target type as changed.
                startDummyEpgTimer();
                mio.Result("");
            }
        }

        void startStbEpgTimer()
        {
            using (var mio = new MethodInOut("[StbAndDummyEpgHelper] startStbEpgTimer()"))
            {
                lock (this.syncStbEpg)
                {
                    // Clearing the result makes the next push count as a first attempt and hides
                    // the TalleLix device from the dummy side until a new result is stored.
                    this.isSucceededSetStbEpg = null;
                    if (this.stbEpgTimer == null)
                    {
                        this.stbEpgTimer = new Timer(new TimerCallback(this.stbEpgTimerCb), null, 0, 0);
                    }
                    else
                    {
                        stbEpgTimer.Change(0, 0);
                    }
                }
                mio.Result("");
            }
        }

        void startDummyEpgTimer()
        {
            lock (this.syncDummyEpgObj)
            {
                // MinValue makes the next run's elapsed time exceed five minutes, forcing an
                // update, and makes each targeted type count as changed whatever UpdateProgramName
                // returns.
                this.lastDtOfUpdateBroadcastingProgramName = DateTime.MinValue;
                if (dummyEpgTimer == null)
                {
                    this.dummyEpgTimer = new Timer(new TimerCallback(this.dummyEpgTimerCb), null, 0, 0);
                }
                else
                {
                    dummyEpgTimer.Change(0, 0);
                }
            }
        }

        void stbEpgTimerCb(object state)
        {
            using (var mio = new MethodInOut("[StbAndDummyEpgHelper] stbEpgTimerCb()"))
            {
                // Timer callbacks run on thread-pool threads, so the thread culture is set before
                // any work.
                OBRINIXUtil.SetCurrentThreadCultureInfo();
                lock (this.syncStbEpg)
                {
                    IDeviceManager dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                    var globalFunc = dm.IsEnabledGlobalFunc;
                    // Without an STB nothing is pushed and the timer is not re-armed; only another
                    // start runs this callback again.
                    if (globalFunc.existsSTB)
                    {
                        bool useNextInterval = true;
                        var hd = dm.TalleLixDevice;
                        try
                        {
                            // Any failed condition here, a null main device, or an empty STB
                            // channel list leaves useNextInterval true, so the attempt repeats in
                            // 5 seconds; the skip log is written for all three conditions, not
                            // just the window check.
                            if (dm.IsConnected(hd) && hd.ChannelService.NumberOfUpdatingFailures == 0 && canUpdateStbEpg())
                            {
                                var md = dm.MainDevice;
                                if (md != null)
                                {
                                    var ch = hd.ChannelService.Channels(BroadcastingType.STB);
                                    if (ch != null && 0 < ch.Count)
                                    {
                                        // True only when the stored result is true; right after a
                                        // start the result is null, so false is passed.
                                        bool flg = isSucceededSetStbEpg.GetValueOrDefault() && isSucceededSetStbEpg.HasValue;
                                        var exc = md.EpgService.SetSTBEPGData(flg, ch);
                                        // SetSTBEPGData reports failure by returning an exception
                                        // rather than throwing; a failure records false only when
                                        // no result was stored, so a stored true stays.
                                        if (exc != null)
                                        {
                                            if (!isSucceededSetStbEpg.HasValue)
                                                isSucceededSetStbEpg = false;
                                        }
                                        else
                                        {
                                            isSucceededSetStbEpg = true;
                                            // Success ends the retry loop; the timer then stays
                                            // idle until the next start.
                                            useNextInterval = false;
                                            if (Updated != null)
                                            {
                                                var x = new List<BroadcastingType>();
                                                x.Add(BroadcastingType.STB);
                                                Updated(this, new AsyncEventWithDataArgs<List<BroadcastingType>>(x, null, false, null, null));
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                mio.Info("skip! (canUpdateSTbEpg() is false)");
                            }
                        }
                        catch (Exception e)
                        {
                            // Thrown exceptions are logged and leave useNextInterval true, so they
                            // also lead to the 5-second retry.
                            mio.Error(e);
                        }
                        //STBEpg 取得中はauto reset taimerを一旦off にして、取得失敗した場合、次の５秒後に起動されます。
                        if (useNextInterval)
                        {
                            // An infinite period keeps this a single run, so each retry is
                            // scheduled explicitly.
                            stbEpgTimer.Change(5 * 1000, System.Threading.Timeout.Infinite);
                        }
                    }
                }
                mio.Result("");
            }
        }

        void dummyEpgTimerCb(object state)
        {
            using (var mio = new MethodInOut("[StbAndDummyEpgHelper] dummyEpgTimerCb()"))
            {
                OBRINIXUtil.SetCurrentThreadCultureInfo();
                try
                {
                    lock (this.syncDummyEpgObj)
                    {
                        IDeviceManager dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                        var md = dm.MainDevice;
                        // Failing either check skips all work, but the finally block still re-arms
                        // the timer for 10 seconds.
                        if (md != null && canUpdateDummyEpg())
                        {
                            //放送局テーブルを更新するデバイスサービスを取得します。
                            var devTbl = getDummyEpgTarget();
                            if (0 < devTbl.Count)
                            {
                                var nowTme = DateTime.Now;
                                bool forceUpdate = false;
                                // Example: last update 10:03:00, now 10:08:10, elapsed 5:10, so
                                // forceUpdate is true; after a start the elapsed time from
                                // MinValue always forces.
                                if (TimeSpan.FromMinutes(5) < nowTme - this.lastDtOfUpdateBroadcastingProgramName)
                                {
                                    forceUpdate = true;
                                }

                                // Between two and five minutes an update runs only when the minute
                                // ends in 0 or 5: last 10:03:00 and now 10:05:20 gives 2:20 at
                                // minute 5, so it runs; now 10:04:20 gives 1:20 and is skipped.
                                if (forceUpdate || TimeSpan.FromMinutes(2) < nowTme - this.lastDtOfUpdateBroadcastingProgramName)
                                {
                                    var lowestDigit = (nowTme.Minute % 10);
                                    // forceUpdate : 強制的(EPG取得の成否関わらず)に更新するならtrue
                                    // lowestDigit=="0":0分、lowestDigit=="5":5分 固定情報の時間整合性チェックを行う。
                                    if (forceUpdate || lowestDigit == 0 || lowestDigit == 5)
                                    {
                                        mio.Info("forceUpdate={0}, lowestDigit={1}", forceUpdate, lowestDigit);
                                        //放送局テーブルを更新します。
                                        //Key: BroadcastingType
                                        //Value: 放送局一覧
                                        var channelTbl = new Dictionary<BroadcastingType, List<Channel>>();
                                        //放送局テーブルを更新するデバイスサービスを巡回します。
                                        foreach (var kv in devTbl)
                                        {
                                            mio.Info("pos1 target [{0}, bct.Count={1}]", kv.Key.Properties.Name, kv.Value.Count);
                                            // A disconnected device, or one whose channel updates
                                            // have failed, contributes nothing this run.
                                            if (dm.IsConnected(kv.Key) && kv.Key.ChannelService.NumberOfUpdatingFailures == 0)
                                            {
                                                mio.Info("pos2 {0}", kv.Key.Properties.Name);
                                                //放送局テーブルが更新された型
                                                var changedBctTbl = kv.Key.ChannelService.UpdateProgramName(kv.Value);
                                                //CH変更時は、一旦クリアすることで、
                                                // 1.設定テーブルを見て、通信せずに即ダミーEPGを作る
                                                // 2.変わっていたら必要な情報だけ通信してEPGを入れる。
                                                if (this.lastDtOfUpdateBroadcastingProgramName == DateTime.MinValue)
                                                {
                                                    // After a start this also covers a null result from
                                                    // UpdateProgramName, so every target type of the
                                                    // device is still gathered.
                                                    changedBctTbl = kv.Value;
                                                }
                                                if (changedBctTbl != null)
                                                {
                                                    mio.Info("pos3 {0} changedBctTbl.Count={1}", kv.Key.Properties.Name, changedBctTbl.Count);
                                                    foreach (var bt in changedBctTbl)
                                                    {
                                                        mio.Info("pos4 {0}, {1}", kv.Key.Properties.Name, bt);
                                                        // channelTbl is keyed by broadcast type, so when two
                                                        // devices supply the same type only the first one
                                                        // enumerated contributes channels.
                                                        if (channelTbl.ContainsKey(bt))
                                                        {
                                                            mio.Info("skip! already exists {0}", bt);
                                                        }
                                                        else
                                                        {
                                                            var channels = kv.Key.ChannelService.Channels(bt);
                                                            mio.Info("[{0}] {1}, channels.Count={2}", kv.Key.Properties.Name, bt, channels.Count);
                                                            // Types with no channels are left out and do not
                                                            // count toward triggering an update.
                                                            if (0 < channels.Count)
                                                            {
                                                                channelTbl.Add(bt, channels);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        //放送局テーブルの更新に成功した放送波があったならEPGを再取得します。
                                        if (0 < channelTbl.Count)
                                        {
                                            //datamanagerの放送局テーブルを更新します。
                                            setDummyEpgData(channelTbl);
                                            // Advanced only when some channels were gathered;
                                            // otherwise the old time stays, so once past five
                                            // minutes every 10-second run keeps forcing an
                                            // attempt.
                                            this.lastDtOfUpdateBroadcastingProgramName = DateTime.Now;
                                            if (Updated != null)
                                            {
                                                // Unlike the STB event, this one carries no list of
                                                // broadcast types.
                                                Updated(this, new AsyncEventWithDataArgs<List<BroadcastingType>>(null, null, false, null, null));
                                            }
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    mio.Error(e);
                }
                finally
                {
                    // Runs after exceptions and skipped work alike, so this loop never stops;
                    // period 0 keeps each arming a single run 10 seconds later.
                    dummyEpgTimer.Change(10 * 1000/*10秒*/, 0);
                }

                mio.Result("");
            }
        }

        /// <summary>
        /// STBEPG取得可能な状態かどうかを返却します。「チャンネル設定」または「デバイス管理」が開かれていたら、falseを返却します。
        /// </summary>
        /// <returns></returns>
        bool canUpdateStbEpg()
        {
            // When this returns false the STB callback does nothing but wait 5 seconds and try
            // again.
            return
                !ObrinixActiveWnds.IsActive(
                    WindowID.WND_SETCH,
                    WindowID.WND_DEVICEMNG,
                    WindowID.None,
                    WindowID.None,
                    WindowID.None);
        }

        /// <summary>
        /// ダミーEPG取得可能な状態かどうかを返却します。[チャンネル設定]、[デバイス管理] のいずれかが開かれている場合や、
        /// 番組表プラグインで番組表ウィンドウがアクティブでない場合、その他対象外のプラグインがアクティブな場合は、falseを返却します。
        /// </summary>
        /// <returns></returns>
        bool canUpdateDummyEpg()
        {
            bool flg = true;
            var deviceMan = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            IUIPluginMgr pluginMan = PluginManager.Instance;
            // Open channel-settings or device-management windows block updates before the active
            // plugin is checked.
            if (ObrinixActiveWnds.IsActive(
                WindowID.WND_SETCH,
                WindowID.WND_DEVICEMNG,
                WindowID.None,
                WindowID.None,
                WindowID.None))
            {
                flg = false;
            }
            else
            {
                // The TV, schedule-detail and recording-settings plugins allow updates, the guide
                // plugin allows them only while the guide window is active, and any other plugin
                // blocks them.
                switch (pluginMan.ActivePluginID)
                {
                    case PLUGINID.PluginTv:
                    case PLUGINID.PluginSchedDetail:
                    case PLUGINID.PluginRecSet:
                        break;
                    case PLUGINID.PluginGuide:
                        flg = ObrinixActiveWnds.IsActive(
                            WindowID.WND_GUIDE,
                            WindowID.None,
                            WindowID.None,
                            WindowID.None,
                            WindowID.None);
                        break;
                    default:
                        flg = false;
                        break;
                }
            }
            return flg;


        }

        /// <summary>
        /// ダミーEPG設定対象の放送局サービスとその放送波一覧を取得します。
        /// </summary>
        /// <returns></returns>
        Dictionary<DeviceService, List<BroadcastingType>> getDummyEpgTarget()
        {
            Dictionary<DeviceService, List<BroadcastingType>> addTbl;
            using (var mio = new MethodInOut("[StbAndDummyEpgHelper] getDummyEpgTarget()"))
            {
                addTbl = new Dictionary<DeviceService, List<BroadcastingType>>();
                IDeviceManager dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                //メイン系

                var md = dm.MainDevice;
                // The main device is targeted only when it supports live viewing but has no EPG of
                // its own, with every broadcast type from its global-function table.
                if (md != null && md.Properties.IsLiveSupport && (!md.Properties.IsEpgSupport))
                {
                    addTbl.Add(md, md.Properties.IsEnabledGlobalFunc.bctTbl);
                }
                //メイン系・StbEpg

                if (this.isSucceededSetStbEpg.HasValue)
                {
                    // The TalleLix device is considered only once an STB push result has been
                    // stored since the last start.
                    var hd = dm.TalleLixDevice;
                    if (hd != null)
                    {
                        var bt = new List<BroadcastingType>();
                        if (dm.IsMainDeviceService(hd))
                        {
                            bt.Add(BroadcastingType.BS);
                            bt.Add(BroadcastingType.CS);
                        }
                        // Example: TalleLix is the main device and the last push failed, giving
                        // BS, CS and STB; not the main device and the push succeeded, giving an
                        // empty list, so it is not added.
                        if (!isSucceededSetStbEpg.GetValueOrDefault() && isSucceededSetStbEpg.HasValue)
                        {
                            //STBEpg設定に失敗している場合には、後系も地デジ放送局サービスから放送局情報を取り込み、
                            //STBEpg設定に成功するまで同じ処理を続けます
                            bt.Add(BroadcastingType.STB);
                        }
                        if (0 < bt.Count)
                        {
                            addTbl.Add(hd, bt);
                        }

                    }
                }


                // Logs one line per device and broadcast type pair so each run's targets can be
                // traced.
                foreach (var kv in addTbl)
                {
                    foreach (var bct in kv.Value)
                    {
                        mio.Info("{0}, {1}", kv.Key.Properties.Name, bct);
                    }
                }
                mio.Result(string.Format("dic.Count={0}", addTbl.Count));
            }
            return addTbl;
        }

        /// <summary>
        /// ダミーEPG情報をアップデートします。
        /// </summary>
        /// <param name="channelTbl"></param>
        void setDummyEpgData(Dictionary<BroadcastingType, List<Channel>> channelTbl)
        {
            using (var mio = new MethodInOut("[StbAndDummyEpgHelper] setDummyEpgData()"))
            {
                {
                    IDeviceManager dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                    var md = dm.MainDevice;
                    if (md != null)
                    {
                        // With no main device the data is dropped, yet the caller still advances
                        // the update time and raises Updated.
                        md.EpgService.SetSTBEPGDummyData(channelTbl);
                    }
                }
                mio.Result("");
            }
        }

    }
}
