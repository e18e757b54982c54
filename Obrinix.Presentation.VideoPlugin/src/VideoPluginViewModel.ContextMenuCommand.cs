/*
 * Dispatches the video view's context-menu commands for a set of selected recordings to the
 * matching view-model action: playback, the schedule dialog, play via PlayAtBravia, HDD and disk
 * write-out, delete, information and stop-recording. For the two play commands, PlayAtBravia and
 * disk write-out, any local recording whose valid period has already passed must be renewed first.
 * In that case the command is deferred through a two-stage event chain: UpdateValidPeriod raises
 * UpdateValidPeriodCompletedEvent, which triggers a local-device SearchVideoList, whose
 * VideoCollectComplete event finally runs the original action with the same records. The shared
 * isValidPeriodUpdating flag allows only one such renewal at a time; a second request meanwhile is
 * rejected with a warning dialog. The play helpers check playability, pack the records into an
 * object array and send it to other plugins, first synchronously to the Control plugin and then as
 * a broadcast.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using Obrinix.Presentation.ComDef;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Common.Utility;
using Obrinix.Presentation.ScheduleDialog;
using Obrinix.Presentation.UISharedControl;

namespace Obrinix.Presentation.VideoPlugin
{
    /// <summary>
    /// ビデオメインビューモデル
    /// </summary>
    public partial class VideoPluginViewModel : IBasePlugin, INotifyPropertyChanged
    {
        #region Method

        /// <summary>
        /// Entry point for a context-menu choice: vntrecords are the selected recordings,
        /// commandsouse picks the action, and braviaUUID is used only by BRAVIA_Play. Lock, UnLock,
        /// ModityIsWatchLater and Rename fall through to an empty case, so nothing happens for them
        /// here.
        /// </summary>
        private void ContextMenuCommand(List<ObrinixRecord> vntrecords, Command_Enum commandsouse, string braviaUUID)
        {
            // An empty selection ends the method before any list is built or any dialog is shown,
            // whatever the command.
            if (vntrecords.Count <= 0)
            {
                return;
            }

            // Three views of the same selection: the bare Record objects for StopRecord, the full
            // ObrinixRecord list for the write-out commands, and the subset of expired local
            // records that gates the deferred commands.
            List<Record> recordlist = new List<Record>();
            List<ObrinixRecord> moverecords = new List<ObrinixRecord>();
            var localDatasOutOfValidPeriod = new List<ObrinixRecord>();

            foreach (ObrinixRecord item in vntrecords)
            {
                recordlist.Add(item.Record);
                moverecords.Add(item);

                // Only records whose DataType is Local are checked for expiry; records from other
                // sources never delay a command.
                if (item.DataType == DataSource.Local)
                {
                    // DateTime.Compare returns zero or more when Now is at or after ValidPeriod,
                    // so a record whose ValidPeriod is 10:00:00 counts as expired from 10:00:00
                    // on, not only after it.
                    if (DateTime.Compare(DateTime.Now, item.Record.ValidPeriod) >= 0)
                    {
                        localDatasOutOfValidPeriod.Add(item);
                    }
                }
            }

            // ContinuePlay, NovoPlay, Disk_Writeout and BRAVIA_Play share the expiry gate;
            // HDD_Writeout, Delete, Information and StopRecord act at once without it.
            switch (commandsouse)
            {
                case Command_Enum.ContinuePlay:
                    //コンテキストメニューのコマンドより、「Video」のコンティニュー再生を実行。

                    using (var method = new MethodInOut("[223507][VideoPluginViewModel] ContextMenuCommand(ContinuePlay)"))
                    {
                        // Nothing has expired, so playback starts right away and no event handlers
                        // are attached.
                        if (localDatasOutOfValidPeriod.Count == 0)
                        {
                            this.ContinuePlayVideo(vntrecords);
                        }
                        else
                        {
                            // ver.3.1.1値リソース：M-VIDEO-V-P-UPDATE-01で表示される文言の「有効期限が切れるリストの項目を表示してください。」の代替ログ
                            foreach (var data in localDatasOutOfValidPeriod)
                            {
                                // Writes a "Begin" log line with each expired record's current
                                // valid period; the matching "End" lines are written once the
                                // local list has been refreshed.
                                this.logger.Info(string.Format("Video : Function-->UpdateLocalDataValidPeriod Begin. {0}/{1}/{2} {3}:{4}:{5}", data.Record.ValidPeriod.Year, data.Record.ValidPeriod.Month, data.Record.ValidPeriod.Day, data.Record.ValidPeriod.Hour, data.Record.ValidPeriod.Minute, data.Record.ValidPeriod.Second));
                            }

                            // isValidPeriodUpdating is view-model state shared by all four
                            // deferred commands, so a renewal started by any of them blocks the
                            // others until its completion handler resets it.
                            if (!this.isValidPeriodUpdating)
                            {
                                method.Info("root (!this.isValidPeriodUpdating)");
                                // Set before the handler is attached and the update starts, so a
                                // second click while renewal runs lands in the warning branch
                                // below.
                                this.isValidPeriodUpdating = true;

                                // Declared as null first so the lambda can refer to its own
                                // variable and detach itself from the event.
                                Action handle = null;
                                handle = () =>
                                {
                                    using (var method2 = new MethodInOut("[223507][VideoPluginViewModel] ContextMenuCommand(ContinuePlay) - UpdateValidPeriodCompletedEvent"))
                                    {
                                        // Detaching first makes this handler run once; a later
                                        // UpdateValidPeriodCompletedEvent from another renewal
                                        // will not replay this command.
                                        this.UpdateValidPeriodCompletedEvent -= handle;
                                        // The flag is cleared as soon as renewal finishes, before
                                        // the list refresh, so a new renewal can start while the
                                        // refresh is still running.
                                        this.isValidPeriodUpdating = false;
                                        // 有効期限の更新完了後に今回の更新対象レコードを入れ替える
                                        var deviceManager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;

                                        // With no device manager, the flag is still cleared but no
                                        // refresh is started and the deferred action never runs.
                                        if (deviceManager != null)
                                        {
                                            // 有効期限の更新は、ローカルのレコード情報を対象とした情報を更新するため、ローカルレコードのみ再取得
                                            EventHandler<AsyncEventWithNoDataArgs> modelExCollectHandle = null;
                                            // Second stage: runs when the local video list has
                                            // been collected again, so the action uses data that
                                            // reflects the renewed valid periods.
                                            modelExCollectHandle = (s, e) =>
                                            {
                                                using (var ee = new MethodInOut("[223507][VideoPluginViewModel] ContextMenuCommand(ContinuePlay) - VideoCollectComplete"))
                                                {
                                                    // localDatasOutOfValidPeriod is captured by the
                                                    // closure, so these are the same record objects
                                                    // logged at the start, now read after the renewal.
                                                    foreach (var data in localDatasOutOfValidPeriod)
                                                    {
                                                        this.logger.Info(string.Format("Video : Function-->UpdateLocalDataValidPeriod End. {0}/{1}/{2} {3}:{4}:{5}", data.Record.ValidPeriod.Year, data.Record.ValidPeriod.Month, data.Record.ValidPeriod.Day, data.Record.ValidPeriod.Hour, data.Record.ValidPeriod.Minute, data.Record.ValidPeriod.Second));
                                                    }

                                                    // Detached before acting so that later list
                                                    // refreshes do not start playback again.
                                                    this.VideoCollectComplete -= modelExCollectHandle;
                                                    // Replays the command with the selection captured
                                                    // when the menu was used, not with a new selection.
                                                    this.ContinuePlayVideo(vntrecords);

                                                    ee.Result();
                                                }
                                            };
                                            // Attached before SearchVideoList is called, so the
                                            // completion event is caught even if the search raises
                                            // it before returning.
                                            this.VideoCollectComplete += modelExCollectHandle;

                                            method2.Info("exec SearchVideoList(LocalDevice)");
                                            // Refreshes only the first local device, because
                                            // renewal changes only local record data;
                                            // LocalDeviceCollection must hold at least one entry
                                            // for First to succeed.
                                            this.SearchVideoList(deviceManager.LocalDeviceCollection.First(), true);
                                        }

                                        method2.Result();
                                    }
                                };
                                // Attached before UpdateValidPeriod starts, for the same reason as
                                // the collect handler.
                                this.UpdateValidPeriodCompletedEvent += handle;

                                method.Info("exec UpdateValidPeriod()");
                                // Starts renewal of only the expired local records; the chosen
                                // action now runs from the handlers above rather than from this
                                // method.
                                this.UpdateValidPeriod(localDatasOutOfValidPeriod);
                            }
                            else
                            {
                                // A renewal is already in progress, so this request is neither
                                // queued nor retried; the user only gets a warning.
                                MessageDialog message = new MessageDialog();
                                // The owner here is the main window itself, while the other
                                // deferred commands use the main window's first owned window.
                                message.Owner = Application.Current.MainWindow;
                                // The resource text is a format string whose {0} receives a line
                                // break; the last argument's meaning is defined by
                                // ObrinixMessageDialog.
                                message.ObrinixMessageDialog(string.Format(GetString.GetResourceFromResourceDictionary("W_M_VIDEO_V_P_UPDATE_02") as string, System.Environment.NewLine), DialogType.OK, IconType.Warning, true);
                                // ShowDialog is modal, so this call returns only after the user
                                // closes the warning.
                                message.ShowDialog();
                            }
                        }

                        method.Result();
                    }
                    break;

                // Same deferred flow as ContinuePlay, ending in NovoPlayVideo; this branch writes
                // no "Begin" log lines before starting renewal.
                case Command_Enum.NovoPlay:
                    //コンテキストメニューのコマンドより、「Video」のNovoPlayを実行。

                    using (var method = new MethodInOut("[223507][VideoPluginViewModel] ContextMenuCommand(NovoPlay)"))
                    {
                        if (localDatasOutOfValidPeriod.Count == 0)
                        {
                            // Nothing has expired, so the schedule-dialog request is sent at once.
                            this.NovoPlayVideo(vntrecords);
                        }
                        else
                        {
                            if (!this.isValidPeriodUpdating)
                            {
                                method.Info("root (!this.isValidPeriodUpdating)");
                                this.isValidPeriodUpdating = true;

                                Action handle = null;
                                handle = () =>
                                {
                                    using (var method2 = new MethodInOut("[223507][VideoPluginViewModel] ContextMenuCommand(NovoPlay) - UpdateValidPeriodCompletedEvent"))
                                    {
                                        this.UpdateValidPeriodCompletedEvent -= handle;
                                        this.isValidPeriodUpdating = false;
                                        // 有効期限の更新完了後に今回の更新対象レコードを入れ替える
                                        var deviceManager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;

                                        if (deviceManager != null)
                                        {
                                            // 有効期限の更新は、ローカルのレコード情報を対象とした情報を更新するため、ローカルレコードのみ再取得
                                            EventHandler<AsyncEventWithNoDataArgs> modelExCollectHandle = null;
                                            modelExCollectHandle = (s, e) =>
                                            {
                                                using (var ee = new MethodInOut("[223507][VideoPluginViewModel] ContextMenuCommand(NovoPlay) - VideoCollectComplete"))
                                                {
                                                    foreach (var data in localDatasOutOfValidPeriod)
                                                    {
                                                        this.logger.Info(string.Format("Video : Function-->UpdateLocalDataValidPeriod End. {0}/{1}/{2} {3}:{4}:{5}", data.Record.ValidPeriod.Year, data.Record.ValidPeriod.Month, data.Record.ValidPeriod.Day, data.Record.ValidPeriod.Hour, data.Record.ValidPeriod.Minute, data.Record.ValidPeriod.Second));
                                                    }

                                                    this.VideoCollectComplete -= modelExCollectHandle;
                                                    this.NovoPlayVideo(vntrecords);

                                                    ee.Result();
                                                }
                                            };
                                            this.VideoCollectComplete += modelExCollectHandle;

                                            method2.Info("exec SearchVideoList(LocalDevice)");
                                            this.SearchVideoList(deviceManager.LocalDeviceCollection.First(), true);
                                        }

                                        method2.Result();
                                    }
                                };
                                this.UpdateValidPeriodCompletedEvent += handle;

                                method.Info("exec UpdateValidPeriod()");
                                this.UpdateValidPeriod(localDatasOutOfValidPeriod);
                            }
                            else
                            {
                                MessageDialog message = new MessageDialog();
                                // OwnedWindows[0] makes the warning belong to the main window's
                                // first owned window instead of the main window itself.
                                message.Owner = Application.Current.MainWindow.OwnedWindows[0];
                                message.ObrinixMessageDialog(string.Format(GetString.GetResourceFromResourceDictionary("W_M_VIDEO_V_P_UPDATE_02") as string, System.Environment.NewLine), DialogType.OK, IconType.Warning, true);
                                message.ShowDialog();
                            }
                        }

                        method.Result();
                    }
                    break;

                // Write-out to HDD runs without the expiry gate and receives the full selection.
                case Command_Enum.HDD_Writeout:
                    //コンテキストメニューのコマンドより、「Video」のHDD_Writeoutを実行。
                    HDDWriteOut(moverecords);       
                    break;

                // Deletion is handed to DeleteRecordConfirm with the selection; this switch does
                // no expiry check for it.
                case Command_Enum.Delete:
                    //コンテキストメニューのコマンドより、「Video」の削除を実行。
                    DeleteRecordConfirm(vntrecords);       
                    break;

                // Same deferred flow, ending in DiskWriteOut with moverecords; the warning shown
                // while a renewal runs uses the _03 resource rather than _02.
                case Command_Enum.Disk_Writeout:
                    //コンテキストメニューのコマンドより、「Video」の個別書出を実行。

                    using (var method = new MethodInOut("[223507][VideoPluginViewModel] ContextMenuCommand(Disk_Writeout)"))
                    {
                        if (localDatasOutOfValidPeriod.Count == 0)
                        {
                            this.DiskWriteOut(moverecords);
                        }
                        else
                        {
                            if (!this.isValidPeriodUpdating)
                            {
                                method.Info("root (!this.isValidPeriodUpdating)");
                                this.isValidPeriodUpdating = true;

                                Action handle = null;
                                handle = () =>
                                {
                                    using (var method2 = new MethodInOut("[223507][VideoPluginViewModel] ContextMenuCommand(Disk_Writeout) - UpdateValidPeriodCompletedEvent"))
                                    {
                                        this.UpdateValidPeriodCompletedEvent -= handle;
                                        this.isValidPeriodUpdating = false;
                                        // 有効期限の更新完了後に今回の更新対象レコードを入れ替える
                                        var deviceManager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;

                                        if (deviceManager != null)
                                        {
                                            // 有効期限の更新は、ローカルのレコード情報を対象とした情報を更新するため、ローカルレコードのみ再取得
                                            EventHandler<AsyncEventWithNoDataArgs> modelExCollectHandle = null;
                                            modelExCollectHandle = (s, e) =>
                                            {
                                                using (var ee = new MethodInOut("[223507][VideoPluginViewModel] ContextMenuCommand(Disk_Writeout) - VideoCollectComplete"))
                                                {
                                                    foreach (var data in localDatasOutOfValidPeriod)
                                                    {
                                                        this.logger.Info(string.Format("Video : Function-->UpdateLocalDataValidPeriod End. {0}/{1}/{2} {3}:{4}:{5}", data.Record.ValidPeriod.Year, data.Record.ValidPeriod.Month, data.Record.ValidPeriod.Day, data.Record.ValidPeriod.Hour, data.Record.ValidPeriod.Minute, data.Record.ValidPeriod.Second));
                                                    }

                                                    this.VideoCollectComplete -= modelExCollectHandle;
                                                    this.DiskWriteOut(moverecords);

                                                    ee.Result();
                                                }
                                            };
                                            this.VideoCollectComplete += modelExCollectHandle;

                                            method2.Info("exec SearchVideoList(LocalDevice)");
                                            this.SearchVideoList(deviceManager.LocalDeviceCollection.First(), true);
                                        }

                                        method2.Result();
                                    }
                                };
                                this.UpdateValidPeriodCompletedEvent += handle;

                                method.Info("exec UpdateValidPeriod()");
                                this.UpdateValidPeriod(localDatasOutOfValidPeriod);
                            }
                            else
                            {
                                MessageDialog message = new MessageDialog();
                                message.Owner = Application.Current.MainWindow.OwnedWindows[0];
                                // The text comes from W_M_VIDEO_V_P_UPDATE_03, the only deferred
                                // command that uses this resource.
                                message.ObrinixMessageDialog(string.Format(GetString.GetResourceFromResourceDictionary("W_M_VIDEO_V_P_UPDATE_03") as string, System.Environment.NewLine), DialogType.OK, IconType.Warning, true);
                                message.ShowDialog();
                            }
                        }

                        method.Result();
                    }
                    break;

                // Same deferred flow, ending in PlayAtBravia; braviaUUID is captured by the
                // closures and passed unchanged after renewal.
                case Command_Enum.BRAVIA_Play:
                    //コンテキストメニューのコマンドより、「Video」のBRAVIA Play。
                    //Braviaで再生メニューを選ばれたメニュー

                    using (var method = new MethodInOut("[223507][VideoPluginViewModel] ContextMenuCommand(BRAVIA_Play)"))
                    {
                        if (localDatasOutOfValidPeriod.Count == 0)
                        {
                            // Nothing has expired, so the play request is sent at once with the
                            // target UUID.
                            this.PlayAtBravia(vntrecords, braviaUUID);//Play at Bravia 3.2.3
                        }
                        else
                        {
                            if (!this.isValidPeriodUpdating)
                            {
                                method.Info("root (!this.isValidPeriodUpdating)");
                                this.isValidPeriodUpdating = true;

                                Action handle = null;
                                handle = () =>
                                {
                                    using (var method2 = new MethodInOut("[223507][VideoPluginViewModel] ContextMenuCommand(BRAVIA_Play) - UpdateValidPeriodCompletedEvent"))
                                    {
                                        this.UpdateValidPeriodCompletedEvent -= handle;
                                        this.isValidPeriodUpdating = false;
                                        // 有効期限の更新完了後に今回の更新対象レコードを入れ替える
                                        var deviceManager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;

                                        if (deviceManager != null)
                                        {
                                            // 有効期限の更新は、ローカルのレコード情報を対象とした情報を更新するため、ローカルレコードのみ再取得
                                            EventHandler<AsyncEventWithNoDataArgs> modelExCollectHandle = null;
                                            modelExCollectHandle = (s, e) =>
                                            {
                                                using (var ee = new MethodInOut("[223507][VideoPluginViewModel] ContextMenuCommand(BRAVIA_Play) - VideoCollectComplete"))
                                                {
                                                    foreach (var data in localDatasOutOfValidPeriod)
                                                    {
                                                        this.logger.Info(string.Format("Video : Function-->UpdateLocalDataValidPeriod End. {0}/{1}/{2} {3}:{4}:{5}", data.Record.ValidPeriod.Year, data.Record.ValidPeriod.Month, data.Record.ValidPeriod.Day, data.Record.ValidPeriod.Hour, data.Record.ValidPeriod.Minute, data.Record.ValidPeriod.Second));
                                                    }

                                                    this.VideoCollectComplete -= modelExCollectHandle;
                                                    this.PlayAtBravia(vntrecords, braviaUUID);

                                                    ee.Result();
                                                }
                                            };
                                            this.VideoCollectComplete += modelExCollectHandle;

                                            method2.Info("exec SearchVideoList(LocalDevice)");
                                            this.SearchVideoList(deviceManager.LocalDeviceCollection.First(), true);
                                        }

                                        method2.Result();
                                    }
                                };
                                this.UpdateValidPeriodCompletedEvent += handle;

                                method.Info("exec UpdateValidPeriod()");
                                this.UpdateValidPeriod(localDatasOutOfValidPeriod);
                            }
                            else
                            {
                                MessageDialog message = new MessageDialog();
                                message.Owner = Application.Current.MainWindow.OwnedWindows[0];
                                message.ObrinixMessageDialog(string.Format(GetString.GetResourceFromResourceDictionary("W_M_VIDEO_V_P_UPDATE_02") as string, System.Environment.NewLine), DialogType.OK, IconType.Warning, true);
                                message.ShowDialog();
                            }
                        }

                        method.Result();
                    }
                    break;

                // Shows details for the selection with no expiry check.
                case Command_Enum.Information:
                    DetailEpgInformation(vntrecords);
                    break;

                case Command_Enum.StopRecord:
                    // StopRecord takes plain Record objects, which is why recordlist was built
                    // above.
                    this.StopRecord(recordlist);
                    break;
                    
                // These commands are accepted without error, but this method takes no action for
                // them.
                case Command_Enum.Lock:
                    break;
                case Command_Enum.UnLock:
                    break;
                case Command_Enum.ModityIsWatchLater:
                    break;
                
                //BRAVIA_v3.1.3_Renameメニュー追加
                case Command_Enum.Rename:
                    break;
            }
        }

        //Video 3.2.1～
        private void ContinuePlayVideo(List<ObrinixRecord> obrinixRecords)
        {
            // A null list means the request came without a selection, so the records are taken
            // from the view's list; calls from ContextMenuCommand always pass a non-null list.
            if (obrinixRecords == null)
            {
                //コンテキストメニューの起動からの場合
                obrinixRecords = GetRecordsFromList();
            }

            ObrinixRecord usedRecord = null;
            // CanPlay returns a state for the whole set and, through usedRecord, the record that
            // caused any failure; the first argument is passed as false.
            var state = ObrinixRecord.CanPlay(false, obrinixRecords, out usedRecord);
            // For any state other than CanPlay, a dialog built from that state and record is shown
            // and no message is sent.
            if (state != ObrinixRecordState.CanPlay)
            {
                //not CanPlay.
                MessageDialogUtil.ProgramDataWaitDlgShow(state, usedRecord);
                return;
            }

            // The plugin messaging calls take an object array, so the records are copied one to
            // one in their original order.
            var message = new object[obrinixRecords.Count];
            for (var i = 0; i < obrinixRecords.Count; i++)
            {
                message[i] = obrinixRecords[i];
            }

            //take
            IUIPluginMgr plugInMgr = Obrinix.UIPluginManager.PluginManager.Instance;
            // retobjs receives the replies from SendMassMessage; this method does not read them.
            object[] retobjs = null;

            //add Video 3.2.1
            plugInMgr.SendMessageSync(PLUGINID.Video, message, EVENTID.VIDEO_CHANGE_TAKE, PLUGINID.Control);
            // The same VIDEO_CHANGE_TAKE payload goes out twice: first synchronously to the
            // Control plugin, then as a broadcast from the Video plugin.
            plugInMgr.SendMassMessage(PLUGINID.Video, message, out retobjs, EVENTID.VIDEO_CHANGE_TAKE);
        }

        /// <summary>
        /// Works like ContinuePlayVideo, including the null fallback and playability check, but
        /// sends VIDEO_OPEN_SCHEDULE_DIALOG instead of VIDEO_CHANGE_TAKE.
        /// </summary>
        private void NovoPlayVideo(List<ObrinixRecord> obrinixRecords)
        {
            if (obrinixRecords == null)
            {
                //コンテキストメニューの起動からの場合
                obrinixRecords = GetRecordsFromList();
            }

            ObrinixRecord usedRecord = null;
            // Same playability rule as ContinuePlayVideo, so a set that cannot be played never
            // opens the schedule dialog.
            var state = ObrinixRecord.CanPlay(false, obrinixRecords, out usedRecord);
            if (state != ObrinixRecordState.CanPlay)
            {
                //not CanPlay.
                MessageDialogUtil.ProgramDataWaitDlgShow(state, usedRecord);
                return;
            }

            var message = new object[obrinixRecords.Count];
            for (var i = 0; i < obrinixRecords.Count; i++)
            {
                message[i] = obrinixRecords[i];
            }

            //send
            object[] retobjs = null;
            IUIPluginMgr plugInMgr = Obrinix.UIPluginManager.PluginManager.Instance;

            //add Video 3.2.1
            plugInMgr.SendMessageSync(PLUGINID.Video, message, EVENTID.VIDEO_OPEN_SCHEDULE_DIALOG, PLUGINID.Control);
            // Broadcast sent after the synchronous message to Control, using the same array.
            plugInMgr.SendMassMessage(PLUGINID.Video, message, out retobjs, EVENTID.VIDEO_OPEN_SCHEDULE_DIALOG);
        }
        //Video 3.2.1～

        //Bravia 3.2.3～
        /// <summary>
        /// Bravia 3.2.3
        /// 再生可能な場合、指定したBraviaでの再生を要求する
        /// </summary>
        /// <param name="obrinixRecords">再生するレコード</param>
        /// <param name="braviaUUID">再生先BraviaのUUID</param>
        private void PlayAtBravia(List<ObrinixRecord> obrinixRecords, string braviaUUID)
        {
            // No null fallback here: the caller must pass the records, and the device manager is
            // used directly.
            ObrinixRecord usedRecord = null;
            var deviceManager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            // Playability is decided by the device manager's CanBraviaPlay rather than
            // ObrinixRecord.CanPlay, but the failure dialog is the same.
            var state = deviceManager.CanBraviaPlay(obrinixRecords, out usedRecord);
            if (state != ObrinixRecordState.CanPlay)
            {
                //not CanPlay.
                MessageDialogUtil.ProgramDataWaitDlgShow(state, usedRecord);
                return;
            }

            // One extra slot holds the target: with 2 records the array has length 3, records at 0
            // and 1 and braviaUUID at 2, so receivers find the UUID in the last element.
            var message = new object[obrinixRecords.Count + 1];
            for (var i = 0; i < obrinixRecords.Count; i++)
            {
                message[i] = obrinixRecords[i];
            }
            message[obrinixRecords.Count] = braviaUUID;

            object[] retobjs = null;
            IUIPluginMgr plugInMgr = Obrinix.UIPluginManager.PluginManager.Instance;
            // Like the other play helpers, this sends synchronously to Control first and then
            // broadcasts the same array.
            plugInMgr.SendMessageSync(PLUGINID.Video, message, EVENTID.VIDEO_REQEST_PLAY_BRAVIA, PLUGINID.Control);
            plugInMgr.SendMassMessage(PLUGINID.Video, message, out retobjs, EVENTID.VIDEO_REQEST_PLAY_BRAVIA);
        }
        //Bravia 3.2.3～

        #endregion
    }
}
