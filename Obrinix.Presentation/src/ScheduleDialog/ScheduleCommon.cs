/*
 * Finds whether an EPG programme already has a recording reservation on any connected device that
 * supports scheduling, and handles the schedule actions the dialogs run on such reservations.
 * IsScheduledEPGItem is the single matching rule behind both IsExistsTargetSchedule and
 * GetTargetSchedule, and getTargetScheduleCompare picks the best of several matches on one device.
 * RaisePriority builds an update request and hands it to Modify, which sends it asynchronously and
 * reports the outcome in a dialog. Delete checks STB sync state, gets a token through
 * GetTokenForStb and, after a token error, prompts again and re-enters itself. No state is kept
 * between calls: every method asks the factory's device manager for devices afresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Common.Setting.WebApi;
using Obrinix.Common.Utility;
using Obrinix.Presentation.ComDef;
using System.Windows.Threading;


namespace Obrinix.Presentation.ScheduleDialog
{
    /// <summary>
    /// ScheduleDialogでの共通仕様でのスケジュール操作について
    /// </summary>
    public class ScheduleCommon
    {
        /// <summary>
        /// * epgItemで指定したプログラムの予約（録音または録画）があるかをチェックする
        ///
        /// * 同じサービスで複数の予約がある場合は、優先度の高い予約を優先する。
        ///
        /// * 同じサービス、優先度で複数の予約がある場合は、以下の優先で予約を探す
        ///
        /// <list type="number">
        /// <item>
        /// <description>予約名での予約</description>
        /// </item>
        /// <item>
        /// <description>番組指定での予約</description>
        /// </item>
        /// <item>
        /// <description>時刻指定での予約</description>
        /// </item>
        /// </list>
        ///
        /// </summary>
        /// <param name="epgItem">プログラム情報 (マージンは無視する)</param>
        /// <param name="withoutTimeSchedule">時刻指定予約無視するかどうか</param>
        /// <returns>あり:true, なし:false</returns>
        public static bool IsExistsTargetSchedule(EPGItem epgItem, bool withoutTimeSchedule=true)
        {
            // The scope logs entry, and mio.Result records the outcome. A null epgItem skips the
            // search and returns false.
            using (MethodInOut mio = new MethodInOut("[ScheduleCommon] IsExistsTargetSchedule({0}, {1})",
                epgItem == null ? "null" : epgItem.ToString(), withoutTimeSchedule))
            {
                var rs = false;
                if (epgItem != null)
                {
                    // The device manager is fetched on every call, so devices that connected or
                    // disconnected since the last call are seen.
                    var dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                    // Only devices that support scheduling and are connected right now are
                    // searched, so a reservation held by an offline device is not found.
                    var dslist = dm.AllDeviceCollection.FindMatchedAll(t =>
                        t.Properties.IsScheduleSupport && dm.IsConnected(t));
                    if (dslist != null)
                    {
                        // Devices are searched in collection order and the loop stops at the first
                        // device with a match. Unlike GetTargetSchedule, the list is not
                        // reordered, because only a yes/no answer is needed.
                        foreach (var ds in dslist)
                        {
                            rs = isExistsTargetSchedule(ds, epgItem, withoutTimeSchedule);
                            if (rs)
                            {
                                break;
                            }
                        }
                    }
                }
                mio.Result(rs.ToString());
                return rs;
            }
        }

        private static bool isExistsTargetSchedule(DeviceService ds, EPGItem epgItem, bool withoutTimeSchedule)
        {
            // FindMatched yields the first schedule on this device that passes IsScheduledEPGItem,
            // or null when none does, so a non-null result means a matching reservation exists.
            var rs = ds.RecordingScheduleService.Items.FindMatched(t => IsScheduledEPGItem(epgItem, t, withoutTimeSchedule));
            return rs != null;
        }

        /// <summary>
        /// epgItemで指定したプログラムの予約（録音または録画）を取得する
        /// </summary>
        /// <param name="epgItem">プログラム情報 (マージンは無視する)</param>
        /// <param name="withoutTimeSchedule">時刻指定予約無視するかどうか</param>
        /// <returns>予約情報</returns>
        public static RecordingSchedule GetTargetSchedule(EPGItem epgItem, bool withoutTimeSchedule=true)
        {
            using (MethodInOut mio = new MethodInOut("[ScheduleCommon] GetTargetSchedule({0})",
                epgItem == null ? "null" : epgItem.ToString()))
            {
                // Stays null when epgItem is null, when no device qualifies, or when no device
                // holds a matching schedule; callers must handle a null result.
                RecordingSchedule rs = null;
                if (epgItem != null)
                {
                    var dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                    // Uses the same device filter as IsExistsTargetSchedule: schedule support and
                    // a live connection.
                    var dslist = dm.AllDeviceCollection.FindMatchedAll(t =>
                        t.Properties.IsScheduleSupport && dm.IsConnected(t));
                    if (dslist != null)
                    {
                        // The order of these two moves matters. The TalleLix device goes to the
                        // front first and the main device is then put in front of it. The search
                        // order becomes main device, TalleLix device, then the rest. If both are
                        // the same device, it simply stays first.
                        var hds = dm.TalleLixDevice;
                        if (hds != null && dslist.Contains(hds))
                        {
                            dslist.Remove(hds);
                            dslist.Insert(0, hds);
                        }

                        var mainds = dm.MainDevice;
                        if (dslist.Contains(mainds))
                        {
                            dslist.Remove(mainds);
                            dslist.Insert(0, mainds);
                        }

                        // The first device that yields a match wins, so the reordering above
                        // decides which device's reservation is returned when several devices hold
                        // one.
                        foreach (var ds in dslist)
                        {
                            rs = getTargetSchedule(ds, epgItem, withoutTimeSchedule);
                            if (rs != null)
                            {
                                break;
                            }
                        }
                    }
                }
                mio.Result(rs == null ? "null" :
                    string.Format("rs [deviceId={0}, id={1}]", rs.DeviceId, rs.id));
                return rs;
            }
        }

        /// <summary>
        /// 予約登録対象となる録画ないし録写の予約情報を取得する
        /// </summary>
        /// <param name="ds">DeviceService</param>
        /// <param name="epgItem">プログラム情報</param>
        /// <param name="withoutTimeSchedule">時刻指定予約無視するかどうか</param>
        /// <returns>予約情報</returns>
        private static RecordingSchedule getTargetSchedule(DeviceService ds, EPGItem epgItem, bool withoutTimeSchedule)
        {
            RecordingSchedule trs = null;

            // Collects every schedule on this device that matches the programme, so that one can
            // be chosen by rank rather than by list order.
            var slist = ds.RecordingScheduleService.Items.FindMatchedAll(t => IsScheduledEPGItem(epgItem, t, withoutTimeSchedule));
            if (slist != null)
            {
                // 優先順位の高い予約情報を探す
                if (1 < slist.Count)
                {
                    // Sorting is skipped for a single entry; a list of one is already in order.
                    slist.Sort(getTargetScheduleCompare);
                }
                // An empty list leaves trs null, and the caller then moves on to the next device.
                if (0 < slist.Count)
                {
                    trs = slist[0];
                }
            }
            return trs;
        }

        /// <summary>
        /// Orders schedules for getTargetSchedule, which takes the first entry after sorting.
        /// Priority strings compare as integers in ascending order. A ranking of event ids breaks
        /// ties.
        /// </summary>
        public static int getTargetScheduleCompare(RecordingSchedule x, RecordingSchedule y)
        {
            int px;
            // A priority that is null or not an integer counts as -1. It therefore sorts ahead of
            // any parsed value of 0 or more.
            if (!int.TryParse(x.priority, out px))
            {
                px = -1;
            }
            int py;
            if (!int.TryParse(y.priority, out py))
            {
                py = -1;
            }
            // Example: priorities "3" and "1" give 3.CompareTo(1) = 1, so the "1" schedule sorts
            // first and becomes slist[0].
            int rs = px.CompareTo(py);
            if (rs != 0)
            {
                return rs;
            }
            // Tie-break ranks: eventId 65536 scores 100, eventId 0 scores 10 and any other id
            // scores 1. Lower scores sort first, so with equal priority an event-id reservation
            // comes before an eventId 0 one. Example: eventIds 1234 and 0 give 1.CompareTo(10) =
            // -1, so 1234 wins.
            var sx = x.eventId == 65536 ? 100 : (x.eventId == 0 ? 10 : 1);
            var sy = y.eventId == 65536 ? 100 : (y.eventId == 0 ? 10 : 1);
            return sx.CompareTo(sy);
        }

        /// <summary>
        /// A programme's IsScheduled value: 0 no reservation, 1 reserved.
        /// </summary>
        public enum reserveState
        {
            NoReserved = 0,
            Reserved = 1,
        }

        /// <summary>
        /// EPG の番組が、予約情報に登録済みかどうかを判定する.
        /// </summary>
        /// <param name="epgItem">チェック対象の EPG の番組情報</param>
        /// <param name="rs">チェック対象の 予約情報</param>
        /// <param name="withoutTimeSchedule">時刻指定予約無視するかどうか</param>
        /// <returns></returns>
        public static bool IsScheduledEPGItem(EPGItem epgItem, RecordingSchedule rs, bool withoutTimeSchedule = true)
        {
            bool rs2 = false;
            // A schedule with eventId 65536 never matches, whatever the other flags are, so the
            // comparer's score of 100 is never reached through getTargetSchedule.
            if (epgItem != null && rs != null && rs.eventId != 65536)
            {
                // 手動予約は、チェックの対象外（節約モード判定対応）
                if (withoutTimeSchedule && rs.eventId == 0)
                {
                    // 時刻指定予約は無視する
                }
                else if (rs.eventId == 0)
                {
                    // 時刻指定予約
                    if (rs.deviceType != DeviceType.HDD &&
                        rs.serviceId == epgItem.ServiceId &&
                        rs.broadcastingType == (int)epgItem.BroadcastingType)
                    {
                        // イベントID指定がない場合は時刻チェックだけ行う
                        DateTime start = DateTime.Parse(rs.startDateTime);
                        // rs.duration is read as seconds. startDateTime goes through
                        // DateTime.Parse, and nothing here catches a FormatException when the
                        // string cannot be parsed.
                        DateTime end = start.AddSeconds(rs.duration);
                        // The schedule counts when its span overlaps the programme. Example:
                        // programme 10:00–11:00 and schedule 10:30 for 3600 s (end 11:30) match
                        // through the second test. A schedule from 09:00 for 3600 s ends exactly
                        // at 10:00 and fails all four tests, so spans that only touch do not
                        // count.
                        if ((epgItem.StartDate < end && end <= epgItem.EndDate) ||
                            (epgItem.StartDate <= start && start < epgItem.EndDate) ||
                            (start <= epgItem.StartDate && epgItem.EndDate <= end) ||
                            (epgItem.StartDate < start && end < epgItem.EndDate))
                        {
                            rs2 = true;
                        }
                    }
                }
                else if (epgItem.EventId == rs.eventId &&
                         epgItem.ServiceId == rs.serviceId &&
                         (int)epgItem.BroadcastingType == rs.broadcastingType)
                {
                    // 手動予約を除く予約すべて
                    rs2 = true;
                }
            }
            return rs2;
        }


        /// <summary>
        /// tokenForSTB取得対象であれば、フォーム表示してトークン取得する
        /// </summary>
        /// <param name="ds">対象デバイスサービス</param>
        /// <param name="mode">メッセージの表記モード</param>
        /// <param name="tokenForStb">[out] トークン</param>
        /// <returns>ポップアップを閉じる際に「OK」が押されたかどうか</returns>
        public static bool GetTokenForStb(DeviceService ds, StbLoginDialog.Mode mode, out string tokenForStb)
        {
            using (MethodInOut mio = new MethodInOut("[ScheduleCommon] GetTokenForStb({0}, {1})",
                ds == null ? "null" : ds.Properties.Name, mode))
            {
                // The token starts as null, so callers on the non-STB path and on a cancelled
                // dialog get null back.
                tokenForStb = null;
                var rs = false;
                // Devices that are not STBs need no token, so the call succeeds at once and
                // tokenForStb stays null.
                if (ds.Properties.DeviceType != DeviceType.STB)
                {
                    rs = true;
                }
                else
                {
                    // A token already held by the device's schedule service is reused and no
                    // dialog appears.
                    tokenForStb = ds.RecordingScheduleService.GetStbToken();
                    if (!string.IsNullOrEmpty(tokenForStb))
                    {
                        rs = true;
                    }
                    else
                    {
                        // In every mode except NoTokenManualGetList, a missing token always brings
                        // up the login dialog.
                        var show = true;
                        if (mode == StbLoginDialog.Mode.NoTokenManualGetList)
                        {
                            var tokenHolderFound = false;
                            var dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                            // The dialog is suppressed only when more than one STB device exists
                            // and any one of them holds a token. Example: two STBs, and the other
                            // one already has a token: no dialog, and the method returns false
                            // with a null token. With a single STB the dialog is always shown.
                            var dslist = dm.AllDeviceCollection.FindMatchedAll(t => t.Properties.DeviceType == DeviceType.STB);
                            if (dslist != null && 1 < dslist.Count)
                            {
                                foreach (var dsitem in dslist)
                                {
                                    var dstoken = dsitem.RecordingScheduleService.GetStbToken();
                                    if (!string.IsNullOrEmpty(dstoken))
                                    {
                                        tokenHolderFound = true;
                                        break;
                                    }
                                }
                            }
                            if (tokenHolderFound)
                            {
                                // 表示しない
                                show = false;
                            }
                        }
                        // When the dialog is suppressed, rs stays false, so callers treat the
                        // outcome the same way as a cancelled login.
                        if (show)
                        {
                            var dfspautologin = new StbLoginDialog();
                            // ShowLoginDialog blocks until the user closes it. The token is read
                            // from the dialog only on OK, and any other button leaves rs false.
                            var mbrtn = dfspautologin.ShowLoginDialog(mode, ds);
                            if (mbrtn == MessageReturn.OK)
                            {
                                tokenForStb = dfspautologin.Token;
                                rs = true;
                            }
                        }
                    }
                }
                mio.Result(string.Format("{0}, {1}", rs, tokenForStb));
                return rs;
            }
        }

        /// <summary>
        /// tokenForSTB取得対象であれば、フォーム表示してトークン取得する
        /// </summary>
        /// <param name="ds">対象デバイスサービス</param>
        /// <param name="tokenForStb">[out] トークン</param>
        /// <returns>ポップアップを閉じる際に「OK」が押されたかどうか</returns>
        public static bool GetTokenForStbForTokenErrorMode(DeviceService ds, out string tokenForStb)
        {
            using (MethodInOut mio = new MethodInOut("[ScheduleCommon] GetTokenForStbForTokenErrorMode({0})",
                ds == null ? "null" : ds.Properties.Name))
            {
                tokenForStb = null;
                var rs = false;
                // As in GetTokenForStb, non-STB devices return true with a null token.
                if (ds.Properties.DeviceType != DeviceType.STB)
                {
                    rs = true;
                }
                else
                {
                    // Unlike GetTokenForStb, any token already stored is ignored and the
                    // TokenError dialog always appears. Delete uses this after the device has
                    // refused a token.
                    var dfspautologin = new StbLoginDialog();
                    var mbrtn = dfspautologin.ShowLoginDialog(StbLoginDialog.Mode.TokenError, ds);
                    if (mbrtn == MessageReturn.OK)
                    {
                        tokenForStb = dfspautologin.Token;
                        rs = true;
                    }
                }
                mio.Result(string.Format("{0}, {1}", rs, tokenForStb));
                return rs;
            }
        }

        /// <summary>
        /// 予約情報変更要求を行う
        /// </summary>
        /// <param name="recordingSchedule">recordingSchedule</param>
        /// <param name="request">予約情報変更要求</param>
        /// <param name="ownerForErrorMsg">エラーメッセージのオーナー、nullならデフォルトのオーナー</param>
        public static void Modify(RecordingSchedule recordingSchedule, ReservedInfoUpdateRequest request, Window ownerForErrorMsg=null)
        {
            using (MethodInOut mio = new MethodInOut("[ScheduleCommon] Modify()"))
            {
                mio.Info("rs.DeviceId={0}", recordingSchedule.DeviceId.ToString());
                mio.Info("rs.id={0}", recordingSchedule.id.ToString());
                mio.Info("rs.title={0}", recordingSchedule.title.ToString());
                mio.Info("request.id={0}", request.id.ToString());
                mio.Info("request.quality={0}", request.quality.ToString());
                mio.Info("request.conditionId={0}", request.conditionId.ToString());
                mio.Info("request.priorityChange={0}", request.priorityChange.ToString());
                mio.Info("request.forceFlag={0}", request.forceFlag.ToString());
                mio.Info("request.storageId={0}", request.storageId.ToString());

                // The device is looked up by the schedule's DeviceId among all devices, not just
                // connected ones.
                var dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                var ds = dm.GetDeviceServiceFromAllDeviceByID(recordingSchedule.DeviceId);
                // An unknown DeviceId means no request is sent and no dialog is shown; this branch
                // only logs.
                if (ds == null)
                {
                    mio.Info("skip (ds is null)");
                }
                else
                {
                    mio.Info("ds={0}", ds.Properties.Name);
                    var scheduleService = ds.RecordingScheduleService;
                    // The handler runs when this ModifyAsync completes, then removes itself. An
                    // outcome that carries another call's handle is left to that call's handler. A
                    // dialog is shown only when the error parser yields text. The icon is Error
                    // when there is no data or an error is set, and Warning otherwise.
                    object handle = null;
                    // Declared as null first so that the lambda can refer to its own variable and
                    // unsubscribe itself.
                    EventHandler<AsyncEventWithDataArgs<ReservedInfoUpdateResponse>> handler = null;
                    handler = (s, e) =>
                    {
                        if (e.UserState != null && e.UserState != handle)
                        {
                            return;
                        }
                        // Unsubscribing before any dialog opens means a handler never stays
                        // attached to the shared service event after the outcome of its own call
                        // has arrived.
                        scheduleService.Modified -= handler;
                        using (MethodInOut mio2 = new MethodInOut("[ScheduleCommon] Modify() - RecordingScheduleService.Modified"))
                        {
                            var errMsg = ObrinixErrorParser.GetErrorWords(ds, e, ERRORSOURCE.RECORDINGSCHEDULESERVICE);
                            if (!string.IsNullOrEmpty(errMsg))
                            {
                                var dlg = new MessageDialog();
                                dlg.ObrinixMessageDialog(errMsg, DialogType.Infomation,
                                    e.Data == null || e.Error != null ? IconType.Error : IconType.Warning, isBackgroundShow: true);
                                dlg.Owner = ownerForErrorMsg == null ? OBRINIXUtil.DefaultOrner : ownerForErrorMsg;
                                dlg.ShowDialog();
                            }
                            mio2.Result("");
                        }
                    };
                    // Subscribed before ModifyAsync starts, so a completion raised as soon as the
                    // request finishes still reaches this handler. Modify returns without waiting;
                    // the result appears only through the handler's dialog.
                    scheduleService.Modified += handler;
                    // The value that ModifyAsync returns is stored in handle, which the lambda
                    // captures and compares against e.UserState to recognise this call's outcome.
                    handle = ds.RecordingScheduleService.ModifyAsync(request);
                }
                mio.Result("");
            }
        }

        /// <summary>
        /// 優先度上げる
        /// </summary>
        /// <param name="rs">録画録写の予約情報</param>
        public static void RaisePriority(RecordingSchedule rs)
        {
            using (MethodInOut mio = new MethodInOut("[ScheduleCommon] RaisePriority({0})",
                rs == null ? "null" : rs.title))
            {
                try
                {
                    // A null rs does nothing apart from logging.
                    if (rs != null)
                    {
                        // Only the HDD recorder's (Nvr) schedules can be raised here, and only after
                        // the user confirms. Other device types just get an informational message
                        // naming the device.
                        if (rs.deviceType == DeviceType.Nvr)
                        {
                            // 通常の場合
                            var tmp = (string)GetString.GetResourceFromResourceDictionary("E_SCH_ERR_01");
                            // The confirmation dialog blocks. Only OK sends the update; any other
                            // answer leaves the schedule unchanged.
                            MessageDialog dlg = new MessageDialog();
                            if (dlg.ObrinixMessageDialog(tmp, DialogType.WarningYes, OBRINIXUtil.DefaultOrner, isBackgroundShow: true)
                                == MessageReturn.OK)
                            {
                                // OK ボタンなら優先順位を上げる
                                int forceFlag = rs.conflictId == 0 ? 0 : 1;
                                // Arguments follow Modify's logging order: id, quality,
                                // conditionId, priorityChange (1 here), forceFlag and storageId.
                                // forceFlag is 0 when conflictId is 0 and 1 otherwise; for example
                                // conflictId 7 gives 1.
                                var request = new ReservedInfoUpdateRequest(
                                    rs.id, rs.quality, rs.conditionId, 1, forceFlag, rs.storageId);
                                Modify(rs, request);
                            }
                        }
                        else
                        {
                            var dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                            var ds = dm.GetDeviceServiceFromAllDeviceByID(rs.DeviceId);
                            // The E_SCH_ERR_07 resource takes the device name as {0} and a newline
                            // as {1}. Any exception thrown here or above is caught below and only
                            // logged.
                            var tmp = string.Format((string)GetString.GetResourceFromResourceDictionary("E_SCH_ERR_07"), ds.Properties.Name, "\n");
                            MessageDialog dlg = new MessageDialog();
                            dlg.ObrinixMessageDialog(tmp, DialogType.Infomation, OBRINIXUtil.DefaultOrner, isBackgroundShow: true);
                        }
                    }
                }
                catch (Exception ee)
                {
                    mio.Error(ee);
                }
                mio.Result("");
            }
        }

        /// <summary>
        /// ビット数を除く(BDRの場合)
        /// </summary>
        /// <param name="ds">デバイスサービス</param>
        /// <param name="orgQ">orgQ</param>
        /// <returns>新しいbitrate</returns>
        public static int AdjustQuality(DeviceService ds, int orgQ)
        {
            // -1 means no remap applies. The return line then gives back orgQ unchanged, and a
            // null ds also returns orgQ.
            int changeq = -1;
            if (ds != null)
            {
                // Remaps a quality code that the target device type may not accept. Example: 101
                // on a BDR becomes 230, and 230 on an Nvr becomes 101. Any other code, or a device
                // type that no case names, is left as it is.
                switch (orgQ)
                {
                    case 101: // 録画4
                        if (ds.Properties.DeviceType == DeviceType.BDR)
                        {
                            changeq = 230;
                        }
                        break;
                    case 210: // ピ17(予約)
                    case 220: // ピ20(予約)
                    case 230: // ピ24(予約)
                    case 240: // ピ25(予約)
                    case 250: // ピ27(予約)
                    case 260: // ピ28(予約)
                        // Codes 210 to 260 are remapped only for Nvr devices; every other device
                        // type keeps them unchanged.
                        if (ds.Properties.DeviceType == DeviceType.Nvr)
                        {
                            changeq = 101;
                        }
                        break;
                    case 270: // ロング25(予約)
                        // Code 270 becomes 101 on an Nvr. For any other device type it becomes 260
                        // when BdrGenerations is below 120. Example: BdrGenerations 110 gives 260,
                        // and 120 keeps 270.
                        if (ds.Properties.DeviceType == DeviceType.Nvr)
                        {
                            changeq = 101;
                        }
                        else if(ds.Properties.BdrGenerations < 120)
                        {
                            changeq = 260;
                        }
                        break;
                    default:
                        break;
                }
            }
            return changeq == -1 ? orgQ : changeq;
        }

        /// <summary>
        /// 【予約編集ダイアログ】起動処理
        /// </summary>
        /// <param name="rs">予約情報</param>
        /// <param name="setRecordFocusDelegate">録再開始（EditScheduleDLG.SetRecordFocusDelegate）に登録するデリゲート</param>
        public static void ModifyRecordingSchedule(RecordingSchedule rs, EditScheduleDLG.DelegateSetRecordFocus setRecordFocusDelegate=null)
        {
            using (MethodInOut mio = new MethodInOut("[ScheduleCommon] ModifyRecordingSchedule(rs={0})",
                rs == null ? "null" :
                string.Format("[{0}, {1}, {2}, {3}, {4}, {5}]", rs.DeviceId, rs.id, rs.broadcastingType, rs.serviceId, rs.eventId, rs.title)))
            {
                if (rs == null)
                {
                    mio.Info("skip (rs == null)");
                }
                else
                {
                    // Opens the edit dialog with only the schedule; no programme or channel item
                    // is passed.
                    var dfsp = new EditScheduleDLG(rs, null, null);
                    if (setRecordFocusDelegate != null)
                    {
                        // The delegate must be attached before ShowDialog, because ShowDialog
                        // blocks until the dialog closes.
                        dfsp.SetRecordFocusDelegate += setRecordFocusDelegate;
                    }
                    dfsp.ShowDialog();
                }
                mio.Result("");
            }
        }

        /// <summary>
        /// 【予約編集ダイアログ】起動処理
        /// </summary>
        /// <param name="rs">予約情報</param>
        /// <param name="epgItem">番組情報</param>
        /// <param name="chItem">チャンネル情報</param>
        /// <param name="setRecordFocusDelegate">録再開始（EditScheduleDLG.SetRecordFocusDelegate）に登録するデリゲート</param>
        public static void CreateRecordingSchedule(RecordingSchedule rs, EPGItem epgItem, ChannelItem chItem, EditScheduleDLG.DelegateSetRecordFocus setRecordFocusDelegate=null)
        {
            using (MethodInOut mio = new MethodInOut("[ScheduleCommon] CreateRecordingSchedule(rs={0}, epgItem={1}, chItem={2})",
                rs == null ? "null" : string.Format("[{0}, {1}]", rs.DeviceId, rs.id),
                epgItem == null ? "null" : string.Format("[{0}, {1}, {2}, {3}]", epgItem.BroadcastingType, epgItem.ServiceId, epgItem.EventId, epgItem.Title),
                chItem == null ? "null" : string.Format("[{0}, {1}]", chItem.broadcastingType, chItem.ChannelNumber)))
            {
                if (epgItem == null)
                {
                    mio.Info("skip (epgItem == null)");
                }
                else
                {
                    // Any error message is chosen before the dialog opens; when errmsg is set,
                    // only the message dialog appears.
                    var dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                    var ig = dm.IsEnabledGlobalFunc;
                    // BCT_DAMMY9 programmes prefer the TalleLix device and fall back to the main
                    // device. Everything else uses the main device. If both are null, any
                    // schedule-capable device is used, connected or not.
                    var ds = epgItem.BroadcastingType == BroadcastingType.BCT_DAMMY9 ?
                        dm.TalleLixDevice ?? dm.MainDevice : dm.MainDevice;
                    // Falls back to the first schedule-capable device in the collection, connected
                    // or not. It is used only to supply the device name for the error text below.
                    if (ds == null)
                    {
                        ds = dm.AllDeviceCollection.FindMatched(d => d.Properties.IsScheduleSupport);
                    }
                    // サービスを取得できなかった場合は空欄を表示する
                    var devicename = ds == null ? "" : ds.Properties.Name;

                    string errmsg = null;
                    string errcode = null;

                    // Sampled once, so the in-progress test below compares against a single
                    // instant.
                    DateTime nowDt = DateTime.Now;
                    // A programme that starts in 2015 and ends in 2040 is always refused, and the
                    // message depends on the device setup. STB-only setups and BCT_DAMMY9
                    // programmes get STB_E_SCH_121 naming the TalleLix device, or STB_E_SCH_122
                    // when there is none. Others get VID_ERR_041 with the device name.
                    if (epgItem.StartDate.Year == 2015 && epgItem.EndDate.Year == 2040)
                    {
                        if (ig.IsOnlySTB || epgItem.BroadcastingType == BroadcastingType.BCT_DAMMY9)
                        {
                            var hds = dm.TalleLixDevice;
                            if (hds == null)
                            {
                                errcode = "STB_E_SCH_122";
                                errmsg = (string)GetString.GetResourceFromResourceDictionary("STB_E_SCH_122");
                            }
                            else
                            {
                                errcode = "STB_E_SCH_121";
                                errmsg = string.Format((string)GetString.GetResourceFromResourceDictionary("STB_E_SCH_121"), hds.Properties.Name);
                            }
                        }
                        else
                        {
                            errcode = "VID_ERR_041";
                            errmsg = string.Format((string)GetString.GetResourceFromResourceDictionary("VID_ERR_041"), devicename, "\r\n");
                        }
                    }
                    else if (dm.AllDeviceCollection.FindMatched(d => d.Properties.IsScheduleSupport) == null)
                    {
                        // 便宜上、VID_ERR_041を使う
                        errcode = "VID_ERR_041";
                        // Reached only when no device at all supports scheduling. devicename is
                        // then empty, because the fallback lookup above found nothing either.
                        errmsg = string.Format((string)GetString.GetResourceFromResourceDictionary("VID_ERR_041"), devicename, "\r\n");
                    }
                    else if (!CheckStartDateTimeOfProgramForStb(epgItem))
                    {
                        // Reached for BCT_DAMMY9 programmes starting within the next hour or
                        // already started. The message also depends on whether a TalleLix device
                        // exists.
                        var hds = dm.TalleLixDevice;
                        // A programme airing now gets STB_E_SCH_121 or 122. One that starts within
                        // the hour gets STB_E_SCH_020 or 021. Example: now 20:00, programme
                        // 20:40–21:40 takes the else branch.
                        if (epgItem.StartDate <= nowDt && nowDt <= epgItem.EndDate)
                        {
                            if (hds == null)
                            {
                                errcode = "STB_E_SCH_122";
                                errmsg = (string)GetString.GetResourceFromResourceDictionary("STB_E_SCH_122");
                            }
                            else
                            {
                                errcode = "STB_E_SCH_121";
                                errmsg = string.Format((string)GetString.GetResourceFromResourceDictionary("STB_E_SCH_121"), hds.Properties.Name);
                            }
                        }
                        else
                        {
                            if (hds == null)
                            {
                                errcode = "STB_E_SCH_021";
                                errmsg = (string)GetString.GetResourceFromResourceDictionary("STB_E_SCH_021");
                            }
                            else
                            {
                                errcode = "STB_E_SCH_020";
                                errmsg = string.Format((string)GetString.GetResourceFromResourceDictionary("STB_E_SCH_020"), hds.Properties.Name);
                            }
                        }

                    }

                    // When no error text was chosen, the edit dialog path runs; the error and the
                    // dialog never both appear.
                    if (!string.IsNullOrEmpty(errmsg))
                    {
                        // エラーメッセージ表示
                        MessageDialogUtil.ShowMessageDialog(errcode, errmsg, DialogType.Infomation, IconType.Error);
                    }
                    else
                    {
                        // When no channel was passed, one is looked up in the ALL guide channel
                        // list, matching the programme's broadcasting type and service id.
                        if (chItem == null)
                        {
                            mio.Info("root (chItem == null)");
                            var chlist = dm.GetAllChannelItem(GuideChannelMode.ALL);
                            if (chlist != null && chlist.ContainsKey(epgItem.BroadcastingType))
                            {
                                foreach (var chit in chlist[epgItem.BroadcastingType])
                                {
                                    // The first channel whose serviceId matches wins; later
                                    // channels with the same service id are ignored.
                                    if (epgItem.ServiceId == chit.channel.serviceId)
                                    {
                                        chItem = chit;
                                        break;
                                    }
                                }
                            }
                        }
                        // When no channel is found, nothing is shown to the user and the attempt
                        // is only logged.
                        if (chItem == null)
                        {
                            mio.Info("skip (chItem == null)");
                        }
                        else
                        {
                            // Receives rs as passed, which may be null when a new reservation is
                            // being created from the programme.
                            var dfspeditdlg = new EditScheduleDLG(rs, epgItem, chItem);
                            if (setRecordFocusDelegate != null)
                            {
                                dfspeditdlg.SetRecordFocusDelegate += setRecordFocusDelegate;
                            }
                            dfspeditdlg.ShowDialog();
                        }
                    }
                }
                mio.Result("");
            }
        }

        /// <summary>
        /// Returns false for a BCT_DAMMY9 programme that starts less than an hour from now or has
        /// already started, and true in all other cases, including a null epgItem or another
        /// broadcasting type.
        /// </summary>
        public static bool CheckStartDateTimeOfProgramForStb(EPGItem epgItem)
        {
            var rs = true;
            if (epgItem != null && epgItem.BroadcastingType == BroadcastingType.BCT_DAMMY9)
            {
                DateTime nowDt = DateTime.Now;
                // Example: now 20:00. A start of 20:45 gives 19:45 <= 20:00, so false. A start of
                // 21:30 gives 20:30, later than now, so true. A start exactly one hour away also
                // gives false.
                if (epgItem.StartDate - TimeSpan.FromHours(1) <= nowDt)
                {
                    rs = false;
                }
            }
            return rs;
        }

        /// <summary>
        /// 削除を実行
        /// </summary>
        /// <param name="rs">RecordingSchedule</param>
        public static void Delete(RecordingSchedule rs)
        {
            using (MethodInOut mio = new MethodInOut("[ScheduleCommon] Delete({0})",
                rs == null ? "null" : string.Format("[{0}, {1}]", rs.id, rs.title)))
            {
                // A null schedule still tells the user through VID_ERR_008 instead of failing
                // silently.
                if (rs == null)
                {
                    mio.Info("skip! (rs is null)");
                    ShowMessageAsync((string)GetString.GetResourceFromResourceDictionary("VID_ERR_008"), DialogType.Infomation, IconType.Error);
                }
                else
                {
                    var dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                    var ds = dm.GetDeviceServiceFromAllDeviceByID(rs.DeviceId);
                    string token = null;
                    // Only STB schedules need the sync-state checks and a token; for other devices
                    // token stays null in the request.
                    if (rs.deviceType == DeviceType.STB)
                    {
                        var errer = string.Empty;
                        // stbSyncStatus 2 or 3 blocks the deletion with an error message. Any
                        // other value continues to the token step. Status 3's message names the
                        // device, so ds must be resolvable there.
                        switch (rs.stbSyncStatus)
                        {
                            case 2:// 番組同期済み
                                errer = (string)GetString.GetResourceFromResourceDictionary("STB_E_SCH_142");
                                break;
                            case 3:// 登録中
                                errer = string.Format((string)GetString.GetResourceFromResourceDictionary("STB_E_SCH_143"), ds.Properties.Name);
                                break;
                            default:
                                break;
                        }
                        if (!string.IsNullOrEmpty(errer))
                        {
                            ShowMessageAsync(errer, DialogType.Infomation, IconType.Error);
                            mio.Result("root (show error)");
                            return;
                        }

                        // Stops when there is no stored token and the login dialog is cancelled or
                        // suppressed; nothing is sent to the device.
                        if (!GetTokenForStb(ds, StbLoginDialog.Mode.FirstLogin, out token))
                        {
                            mio.Result("root (no token)");
                            return;
                        }
                    }
                    // The request runs on a worker thread, so Delete returns before the device
                    // answers. Every message from here on goes through ShowMessageAsync.
                    Task.Run(() =>
                    {
                        OBRINIXUtil.SetCurrentThreadCultureInfo();

                        // The second argument is 0 when the schedule is recording now or its
                        // conditionId is "1", and 1 otherwise. Example: not recording and
                        // conditionId "2" gives 1.
                        var ret = rs.recordingFlag == (int)RecordingFlag.RECORDING ? 0 :
                              rs.conditionId.Equals("1") ? 0 : 1;

                        var request = new ReservedInfoDeleteRequest(rs.id, ret, token);

                        // StopRecordAsync runs only when CheckStopRecordForBDR returns true;
                        // otherwise the task ends without sending the request and without a
                        // message.
                        if (MessageDialogUtil.CheckStopRecordForBDR(ds, rs))
                        {
                            ScheduleEditor.StopRecordAsync(ds, request, rs, (e) =>
                            {
                                // A token error from an STB is handled differently from other
                                // failures: the user is asked again for a token, and no error text
                                // is shown.
                                if (ds.Properties.DeviceType == DeviceType.STB && e != null && e.Data != null
                                    && e.Data.errorcode == (int)StbScheduleErrorNo.Del_TokenError)
                                {
                                    // The retry dialog runs on the UI context, because this
                                    // callback does not run there. On OK, Delete starts over from
                                    // the top, sync-state checks included.
                                    Task.Factory.ExecuteOnUIContext(() => {
                                        if (ScheduleCommon.GetTokenForStbForTokenErrorMode(ds, out token))
                                        {
                                            ScheduleCommon.Delete(rs);
                                        }
                                    }, DispatcherPriority.Background);
                                }
                                else
                                {
                                    // Every outcome other than an STB token error reaches this
                                    // branch, and the parsed text is shown with an error icon.
                                    var errorMessage = ObrinixErrorParser.GetErrorWords(ds, e, ERRORSOURCE.OPERATINGSERVICE);
                                    ShowMessageAsync(errorMessage, DialogType.Infomation, IconType.Error);
                                }
                            });
                        }
                    });
                }
                mio.Result("");
            }
        }

        /// <summary>
        /// メッセージダイアログの表示
        /// </summary>
        /// <param name="errmsg">errmsg</param>
        /// <param name="dialogtye">dialogtye</param>
        /// <param name="icontype">icontype</param>
        public static void ShowMessageAsync(string errmsg, DialogType dialogtye, IconType icontype = IconType.Warning)
        {
            // Hands ShowMessage to ExecuteOnUIContext at Background dispatcher priority, so worker
            // code such as Delete's task can raise a dialog through it.
            Task.Factory.ExecuteOnUIContext(() =>
            {
                ShowMessage(errmsg, dialogtye, icontype);
            }, DispatcherPriority.Background);
        }

        /// <summary>
        /// メッセージダイアログの表示
        /// </summary>
        /// <param name="errmsg">errmsg</param>
        /// <param name="dialogtye">dialogtye</param>
        /// <param name="icontype">icontype</param>
        public static void ShowMessage(string errmsg, DialogType dialogtye, IconType icontype = IconType.Warning)
        {
            // Builds a modal dialog, which must be created on the UI thread; code off that thread
            // should call ShowMessageAsync instead.
            var dlg = new MessageDialog();
            dlg.ObrinixMessageDialog(errmsg, dialogtye, icontype, isBackgroundShow: true);
            // The owner is set before ShowDialog so that the dialog is tied to the default owner
            // window.
            dlg.Owner = OBRINIXUtil.DefaultOrner;
            dlg.ShowDialog();
        }
    }
}
