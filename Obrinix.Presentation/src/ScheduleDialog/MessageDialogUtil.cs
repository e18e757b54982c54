/*
 * Wraps MessageDialog for three uses: a stop-recording confirmation for a BDR device, a single
 * shared waiting/error notice about recording playback or export, and a plain modal message shown
 * over the main window. The notice is built on the application dispatcher. It is tracked in the
 * static programDataWaitDlg field, which is checked both before and after queuing so that at most
 * one such notice is shown at a time. The field is cleared once the notice's show call returns or
 * fails.
 */
using System;
using System.Windows;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Common.Utility;
using Obrinix.Presentation.UISharedControl;
using Obrinix.Presentation.ComDef;

namespace Obrinix.Presentation.ScheduleDialog
{
    public class MessageDialogUtil
    {
        #region メッセージダイアログ

        /// <summary>
        /// ストップ確認ダイアログ
        /// </summary>
        /// <param name="ds">デバイスサービス</param>
        /// <param name="rs">録画予約</param>
        public static bool CheckStopRecordForBDR(DeviceService ds, RecordingSchedule rs)
        {
            // This starts as true, so any device, recording state or condition outside the checked
            // combination allows the stop without asking.
            bool execStopRec = true;

            // The user is asked only when all three hold: the device is a BDR, the schedule is
            // currently recording, and its conditionId is not "1".
            if (ds.Properties.DeviceType == DeviceType.BDR &&
                rs.recordingFlag == (int)RecordingFlag.RECORDING &&
                rs.conditionId != "1")
            {
                var msg = string.Format(GetString.GetResourceFromResourceDictionary("W_M_TV_981") as string, Environment.NewLine);
                
                // The lambda writes to the captured local execStopRec. The value returned below
                // reflects the user's answer only if the action has finished by the time this call
                // returns.
                TaskExtension.SyncExecuteOnUIContext(System.Threading.Tasks.Task.Factory, () => {
                    var dlg = new MessageDialog();
                    var ret = dlg.ObrinixMessageDialog(msg, DialogType.WarningYes, Application.Current.MainWindow, IconType.Warning, true);

                    // Any answer other than Yes, including closing with Escape, blocks the stop.
                    if (ret != MessageReturn.Btn_Yes)
                    {
                        execStopRec = false;
                    }
                }, System.Windows.Threading.DispatcherPriority.Background);
                
            }

            return execStopRec;
        }

        /// <summary>
        /// Export waiting dialog
        /// </summary>
        private static ObrinixAnimationDialogBase programDataWaitDlg;

        /// <summary>
        /// ユーザーが処理できないため処理待ちのダイアログを表示する
        /// </summary>
        /// <param name="state">録画ファイルアクセス中※再生の場合はダイアログを表示しない場合はnull</param>
        /// <param name="obrinixRecord">録画アイテム（※再生の場合のみ設定）</param>
        public static void ProgramDataWaitDlgShow(ObrinixRecordState state, ObrinixRecord obrinixRecord = null)
        {
            using (MethodInOut objLog = new MethodInOut("[MessageDialogUtil] ProgramDataWaitDlgShow({0}, {1})", state, obrinixRecord == null ? "null" : obrinixRecord.Title))
            {
                // ObrinixRecordState.NULL shows nothing; only the entry and result are logged.
                if (state != ObrinixRecordState.NULL)
                {
                    // This first check runs on the calling thread and only avoids queuing work.
                    // The dispatcher action checks again, because another queued action may have
                    // shown a notice in the meantime.
                    if (programDataWaitDlg == null)
                    {
                        try
                        {
                            System.Windows.Threading.Dispatcher dispatcher = Application.Current.Dispatcher;
                            Action action = () =>
                            {
                                using (MethodInOut objLogInvoke = new MethodInOut("[MessageDialogUtil] ProgramDataWaitDlgShow({0}, {1}) - BeginInvoke",
                                    state, obrinixRecord == null ? "null" : obrinixRecord.Title))
                                {
                                    if (programDataWaitDlg == null)
                                    {
                                        try
                                        {
                                            string errorMsgID = string.Empty;
                                            string url = string.Empty;
                                            string text = string.Empty;
                                            // Maps the state to a resource message ID. Only
                                            // SWITCHING_TO_EXPORT also sets a help page path and
                                            // link text, which later selects the dialog with a
                                            // link. Any state not listed leaves the ID empty, so
                                            // no notice is shown.
                                            switch (state)
                                            {
                                                case ObrinixRecordState.NO_PREPARATION:
                                                    errorMsgID = "M_PLAYVIDEO_PREPARE";
                                                    break;
                                                case ObrinixRecordState.SWITCHING_TO_PLAYBACK:
                                                    errorMsgID = "M_PLAYVIDEO_PREPARE_MOVEBACK";
                                                    break;
                                                case ObrinixRecordState.NO_SUPPORT_PLAYBACK: 
                                                    errorMsgID = "M_PLAYVIDEO_NOTSUPPORTED";
                                                    break;
                                                case ObrinixRecordState.EXTINPUT_PLAYBACK:
                                                    errorMsgID = "M_PLAYVIDEO_EXTERNALINPUT";
                                                    break;
                                                case ObrinixRecordState.TIMESHIFT_PLAYBACK:
                                                    errorMsgID = "M_PLAYVIDEO_TIMESHIFT";
                                                    break;
                                                case ObrinixRecordState.SWITCHING_TO_EXPORT:
                                                    errorMsgID = "M_EXPORT_NO_MOVE_RES";
                                                    url = OBRINIXTool.GetObrinixExecutePath() + "\\Help\\contents\\qa601_export.html";
                                                    text = "録画した番組を書き出しできない";
                                                    break;
                                                case ObrinixRecordState.EXTINPUT_EXPORT:
                                                    errorMsgID = "M_EXPORT_EXTERNALINPUT";
                                                    break;
                                                case ObrinixRecordState.NOMOVING_EXPORT:
                                                    errorMsgID = "M_EXPORT_RECORDING";
                                                    break;
                                                case ObrinixRecordState.NO_SUPPORT_EXPORT: 
                                                    errorMsgID = "M_EXPORT_NOTSUPPORTED";
                                                    break;
                                                default: break;
                                            }
                                            if (!string.IsNullOrEmpty(errorMsgID))
                                            {
                                                string errorMsg;
                                                // Some messages take placeholders. TIMESHIFT and
                                                // EXPORT_NOTSUPPORTED use the device name,
                                                // PREPARE_MOVEBACK uses the device name and a line
                                                // break, and NO_MOVE_RES uses only a line break. For
                                                // the states that use the device name, obrinixRecord
                                                // and its CurrentDevice must be supplied.
                                                switch (errorMsgID)
                                                {
                                                    case "M_PLAYVIDEO_TIMESHIFT":
                                                    case "M_EXPORT_NOTSUPPORTED":
                                                    case "M_PLAYVIDEO_NOTSUPPORTED_MOVEBACK":
                                                        errorMsg = string.Format(GetString.GetResourceFromResourceDictionary(errorMsgID) as string, obrinixRecord.CurrentDevice.DeviceName);
                                                        break;
                                                    case "M_PLAYVIDEO_PREPARE_MOVEBACK":
                                                        errorMsg = string.Format(GetString.GetResourceFromResourceDictionary(errorMsgID) as string, obrinixRecord.CurrentDevice.DeviceName, "\n");
                                                        break;
                                                    case "M_EXPORT_NO_MOVE_RES":
                                                        errorMsg = string.Format(GetString.GetResourceFromResourceDictionary(errorMsgID) as string, "\n");
                                                        break;
                                                    default:
                                                        errorMsg = GetString.GetResourceFromResourceDictionary(errorMsgID) as string;
                                                        break;
                                                }

                                                // The notice is owned by the first window owned by
                                                // the main window, if there is one, so it appears
                                                // above an open child dialog. Otherwise the main
                                                // window owns it.
                                                var owner = Application.Current.MainWindow.OwnedWindows.Count > 0 ? Application.Current.MainWindow.OwnedWindows[0] : Application.Current.MainWindow;
                                                objLogInvoke.Info($"owner={(owner == null ? "null" : owner.Title)}");

                                                if (string.IsNullOrEmpty(url))
                                                {
                                                    MessageDialog md = new MessageDialog();
                                                    if (programDataWaitDlg == null)
                                                    {
                                                        // The field is set before the modal ShowDialog, so
                                                        // calls made while the notice is open see it and
                                                        // skip.
                                                        programDataWaitDlg = md;
                                                        md.Owner = owner;
                                                        md.ObrinixMessageDialog(errorMsg, DialogType.Infomation, IconType.None);
                                                        md.ShowDialog();
                                                    }
                                                }
                                                else
                                                {
                                                    MessageDialogWithURL md = new MessageDialogWithURL();
                                                    if (programDataWaitDlg == null)
                                                    {
                                                        programDataWaitDlg = md;
                                                        md.Show(errorMsg, url, text, DialogType.Infomation, owner, IconType.None, true);
                                                    }
                                                }
                                            }

                                            // Reached after the show call returns, and also when
                                            // no message ID was chosen. The field is cleared so
                                            // the next call can show a new notice.
                                            programDataWaitDlg = null;
                                        }
                                        catch (Exception ex)
                                        {
                                            objLogInvoke.Error(ex, null);
                                            // A failure while building or showing the notice is
                                            // logged, and the field is cleared so later calls are
                                            // not blocked.
                                            programDataWaitDlg = null;
                                        }
                                    }
                                    else
                                    {
                                        objLogInvoke.Info("skip! (programDataWaitDlg == null)");
                                    }
                                    objLogInvoke.Result("");
                                }
                            };
                            // The work is queued asynchronously, so this method returns before the
                            // notice appears. Any exception thrown while creating the action or
                            // queuing it is caught below.
                            dispatcher.BeginInvoke(action);
                        }
                        catch (Exception ex)
                        {
                            objLog.Error(ex, null);
                        }
                    }
                    else
                    {
                        objLog.Info("skip! (programDataWaitDlg == null)");
                    }
                }
                objLog.Result("");
            }
        }

        #endregion

        /// <summary>
        /// 前面に表示することのできるシンプルなメッセージボックスを表示させる。
        /// </summary>
        /// <param name="messageId">エラーログ用のメッセージID</param>
        /// <param name="errmsg">表示するメッセージ</param>
        public static void ShowMessageDialog(string messageId, string errmsg, DialogType dialogtye, IconType icontype = IconType.Warning)
        {
            // The dialog is configured, given the main window as owner, and shown modally. The
            // button chosen is not returned to the caller.
            MessageDialog md = new MessageDialog();
            md.ObrinixMessageDialog(errmsg, dialogtye, icontype);
            md.Owner = Application.Current.MainWindow;
            md.ShowDialog();
        }
    }
}
