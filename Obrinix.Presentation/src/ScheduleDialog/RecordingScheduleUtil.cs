/*
 * Static helpers that change or delete one recording schedule through a new ScheduleEditor and
 * show a modal MessageDialog when the result is a failure. Each method subscribes a handler to the
 * editor's result event before it starts the edit, so a result raised during the call is still
 * handled. Modify looks the device up by the schedule's DeviceId and calls ModifyRecordSchedule
 * with it. Delete needs no device lookup and calls DeleteRecordSchedule with a one-item list.
 */
using System.Collections.Generic;
using System.Windows;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Common.Setting.WebApi;
using Obrinix.Common.Utility;
using Obrinix.Presentation.ComDef;

namespace Obrinix.Presentation.ScheduleDialog
{
	/// <summary>
	/// 予約録画に関するユーティリティです。
	/// </summary>
	public class RecordingScheduleUtil
    {
        /// <summary>
        /// 録画予約を修正します。
        /// </summary>
        /// <param name="recordingSchedule">予約</param>
        /// <param name="request">HTTPリクエスト</param>
        public static void Modify(
            Obrinix.Common.RecordingSchedule recordingSchedule
            , ReservedInfoUpdateRequest request
            ,Window ownerForErrorMsg = null) 
        {
            using (var Log = new MethodInOut("[RecordingScheduleUtil] Modify()"))
            {
                // The inputs are logged before the device lookup, so they are recorded even when
                // the edit is skipped.
                Log.Info("rs.DeviceId={0}", recordingSchedule.DeviceId.ToString());
                Log.Info("rs.id={0}", recordingSchedule.id.ToString());
                Log.Info("rs.title={0}", recordingSchedule.title.ToString());
                Log.Info("request.id={0}", request.id.ToString());
                Log.Info("request.quality={0}", request.quality.ToString());
                Log.Info("request.conditionId={0}", request.conditionId.ToString());
                Log.Info("request.priorityChange={0}", request.priorityChange.ToString());
                Log.Info("request.forceFlag={0}", request.forceFlag.ToString());
                Log.Info("request.storageId={0}", request.storageId.ToString());

                // 予約するデバイスを取得
                var dm = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                // The search runs over all devices. When none matches, no handler is attached and
                // no request is sent, so the user sees no message.
                var ds = dm.GetDeviceServiceFromAllDeviceByID(recordingSchedule.DeviceId);
                if (ds == null) {
                    Log.Info("skip (ds is null)");
                }
                else
                {
                    // スケジュールを編集するクラスを生成
                    var scheduleEditor = new ScheduleEditor();
                    // スケジュール編集イベントの登録
                    scheduleEditor.RecordScheduleModified +=
                        (s, e) =>
                        {
                            using (var Log2 = new MethodInOut("[RecordingScheduleUtil] Modify() - scheduleEditor.RecordScheduleModified"))
                            {
                                // An empty message means success and nothing is shown. Any other
                                // text comes from the parser with the Modify source and is shown
                                // as is.
                                string message = ObrinixErrorParser.GetErrorWords(null, e, ERRORSOURCE.Modify);
                                if (!string.IsNullOrEmpty(message))
                                {
                                    var mdlg = new MessageDialog();
                                    // The warning icon is used when the reply has no data or
                                    // carries an error. A reply with data and no error, but with a
                                    // non-empty message, gets the information icon.
                                    mdlg.ObrinixMessageDialog(message, DialogType.Infomation, e.Data == null || e.Error != null ? IconType.Warning : IconType.Information, true);
                                    // With no owner window given, the dialog is owned by
                                    // OBRINIXUtil.DefaultOrner so it still opens modally over the
                                    // application.
                                    mdlg.Owner = ownerForErrorMsg == null ? OBRINIXUtil.DefaultOrner : ownerForErrorMsg;
                                    mdlg.ShowDialog();
                                }
                                Log2.Result("");
                            }
                        };
                    // スケジュールを編集
                    scheduleEditor.ModifyRecordSchedule(ds, request);
                }
                Log.Result("");
            }
        }

        /// <summary>
        /// 録画予約を削除します。
        /// </summary>
        /// <param name="recordingSchedule">予約</param>
        public static void Delete(RecordingSchedule recordingSchedule, Window ownerForErrorMsg = null) 
        {
            using (var Log = new MethodInOut("[RecordingScheduleUtil] Delete()"))
            {
                // スケジュールを編集するクラスを生成
                var scheduleEditor = new ScheduleEditor();
                // スケジュール編集イベントの登録
                scheduleEditor.RecordScheduleDeleted += 
                    (s, e) =>
                    {
                        using (var Log2 = new MethodInOut("[RecordingScheduleUtil] Delete() - scheduleEditor.RecordScheduleDeleted"))
                        {
                            // The event args are checked for null, and a reply without data is
                            // reported as a failure.
                            if (e != null)
                            {
                                if (e.Data.Value != null)
                                {
                                    // A reply counts as failed when its inner Data is missing or
                                    // its errorcode is not zero. For example, errorcode 0 shows
                                    // nothing, and errorcode 5 shows the dialog.
                                    if (e.Data.Value.Data == null || e.Data.Value.Data.errorcode != 0)
                                    {
                                        // 失敗時 削除に失敗で報告
                                        string message = "Delete Failed!";
                                        var mdlg = new MessageDialog();
                                        // Unlike Modify, a fixed text is shown here instead of a
                                        // parsed message.
                                        mdlg.ObrinixMessageDialog(message, DialogType.Infomation, IconType.Warning,false);
                                        mdlg.Owner = ownerForErrorMsg == null ? OBRINIXUtil.DefaultOrner : ownerForErrorMsg;
                                        mdlg.ShowDialog();
                                     }
                                }
                            }
                            Log2.Result("");
                        }
                    };
                // The editor takes a list of schedules, so the single schedule is wrapped in a
                // one-item list.
                List<RecordingSchedule> list = new List<RecordingSchedule>();
                list.Add(recordingSchedule);
                // The flag is true only when recordingFlag equals RecordingFlag.RECORDING, that
                // is, the schedule is recording now. Every other state passes false to
                // DeleteRecordSchedule.
                bool ignoreTimeMargin = recordingSchedule.recordingFlag == (int)RecordingFlag.RECORDING;
                scheduleEditor.DeleteRecordSchedule(list, ignoreTimeMargin);
                Log.Result("");
            }
        }
    }
}
