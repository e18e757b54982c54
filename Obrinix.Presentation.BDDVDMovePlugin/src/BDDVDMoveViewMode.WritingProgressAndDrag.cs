/*
 * Runs the disc-writing phase of the BD/DVD move dialog and the drag reordering of its export
 * list. StartWritingDisc builds its event handlers once, subscribes them to
 * DiscMoveInterface.instance, and opens a modal progress dialog. The actual BD, DVD or SeeQVault
 * write starts from that dialog's show-animation callback. Progress, remaining-time and per-record
 * events update bound properties. Completion or medium ejection detaches the handlers, closes the
 * progress dialog, then runs the follow-up step (message, deletion request, main-dialog close)
 * through the dispatcher. The drag helpers reorder MoveRecordCol by matching Record.id rather than
 * by object identity.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Common.Move;
using Obrinix.Common.Utility;
using Obrinix.Presentation.ComDef;
using static Obrinix.Presentation.ComDef.DiscMoveInterface;
using Obrinix.Presentation.ScheduleDialog;
using Obrinix.Presentation.UISharedControl;
using System.Security.Cryptography.X509Certificates;
using Obrinix.UIPluginManager;

namespace Obrinix.Presentation.BDDVDMovePlugin
{
    internal partial class BDDVDMoveViewMode : INotifyPropertyChanged, ExtensionsInterfaceToHandleStringResource
    {
        /// <summary>
        /// Starts writing targetRecordsList to the inserted disc. It picks a disc type for
        /// telemetry, wires the DiscMoveInterface events, and shows the progress dialog. The write
        /// call itself runs later, once the dialog has finished animating in.
        /// </summary>
        private void StartWritingDisc(List<MediaWritingParam> targetRecordsList)
        {
            // Used as the "Count" measurement in both the start and the end telemetry events.
            this._writingVideoCount = targetRecordsList.Count;
            // Provisional start time. It is reset when the write really starts, so an ejection
            // before that point measures its duration from here.
            this._writingStartDateTime = DateTime.UtcNow;

            // The branch order matches the one that chooses the write call below. The SeeQVault
            // check wins first, then a bitrate of -1 means BD. For example, a non-SeeQVault disc
            // with _selectedBitrate 4000 is reported as "DVD".
            this._writingDiscType = null;
            if (DiscMoveInterface.instance.IsSeeQVault(ValidDiscInfo))
            {
                this._writingDiscType = "SeeQVault";
            }
            else if (this._selectedBitrate == -1)
            {
                this._writingDiscType = "BD";
            }
            else
            {
                this._writingDiscType = "DVD";
            }

            // Each handler is created only once and kept in a field. That way the same delegate
            // instance can later be removed with -=, which a freshly built lambda would not match.
            if (this.writingProgressHandler == null)
            {
                this.writingProgressHandler = (s, e) =>
                {
                    _logger.Info(string.Format("disc writing progress {0}", e.Data));
                    UpdateProgress(e.Data);
                };
            }

            if (this.writingEventHandler == null)
            {
                this.writingEventHandler = (s, e) =>
                {
                    _logger.Info("disc writing event: " + e.Data.WritingEve.ToString());
                };
            }

            if (this.writingRemainingTimeHandler == null)
            {
                this.writingRemainingTimeHandler = (s, e) =>
                {
                    // Null or empty remaining-time strings are ignored, so the last shown value
                    // stays on screen.
                    if (!(e.Data == null || e.Data == ""))
                    {
                        _logger.Info("disc writing remaining time " + e.Data);
                        // updateRequireTime stays false for the first 5 seconds after the dialog
                        // opens (see ShowBDDVDProgressDlg). Until then a value is only stored, and
                        // OnTimeWait publishes the latest one when the timer fires.
                        if (updateRequireTime == true) //5秒毎に模様残時間を更新する。
                        {
                            ArrangeTBLocation(e.Data);
                            RequireTime = e.Data;
                        }
                        // The newest string is stored on every update, whether or not it was
                        // shown, so OnTimeWait has something to publish.
                        requireTimeStr = e.Data;//リモート施策、DVD焼き行の残時間表示しない対応
                    }
                };
            }


            if (this.mediumEjectedHandler == null)
            {
                this.mediumEjectedHandler = (s, e) =>
                {
                    // Handlers are detached before cancelling so that the writing events stop
                    // reaching this view while it tears down.
                    HelperRemoveAllWritingEventHandler();

                    // The handler is declared as null first so that the lambda can refer to itself
                    // and unsubscribe after its first call.
                    EventHandler<AsyncEventWithNoDataArgs> abortReturnedHandler = null;
                    abortReturnedHandler = (s0, e0) =>
                    {
                        DiscMoveInterface.instance.UserAbortFinished -= abortReturnedHandler;
                        _logger.Info("WritingEvent.WritingUserAbort returned");

                        // Marks this close as not initiated by the user before the progress dialog
                        // is closed.
                        this._progresswnd.ProgressbarClosedNoByUser = true;
                        // The message only appears after the progress dialog has closed. The main
                        // dialog is closed only when the message returns OK.
                        CloseBDDVDProgressDlg(() =>
                        {
                            if (new MessageDialog().ObrinixMessageDialog(this.S("M_EXPORT_116"), DialogType.OK, _mainwnd, IconType.NONE, true) == MessageReturn.OK)
                            {
                                CloseBDDVDMainDlg();
                            }
                        });
                    };
                    // Subscribed before CancelWriting is called, so an abort-finished notification
                    // raised during or right after the call is not missed.
                    DiscMoveInterface.instance.UserAbortFinished += abortReturnedHandler;

                    try
                    {
                        var tt = DateTime.UtcNow;

                        Dictionary<string, double> measurements = new Dictionary<string, double>();
                        measurements.Add("Count", (double)this._writingVideoCount);
                        // Seconds from the recorded start time to the ejection.
                        measurements.Add("Duration", (tt - this._writingStartDateTime).TotalSeconds);

                        Dictionary<string, string> properties = new Dictionary<string, string>();
                        properties.Add("Status", "Ejected");
                        properties.Add("DiscType", this._writingDiscType);

                        // Reports the run with status "Ejected".
                        Telemetry.TrackEvent(@"VideoExporterEndWritingDisc", properties, measurements);

                        _logger.Warning("CancelWriting() started(disc ejected, cancel is invoked automatically)");
                        // The rest of the teardown runs in abortReturnedHandler when
                        // UserAbortFinished fires, not here.
                        DiscMoveInterface.instance.CancelWriting();
                        _logger.Info("CancelWriting() returned");
                    }
                    catch (InvalidOperationException)
                    {
                        // When CancelWriting throws InvalidOperationException, no abort result is
                        // awaited, so the one-shot handler is removed again.
                        DiscMoveInterface.instance.UserAbortFinished -= abortReturnedHandler;
                        _logger.Info("CancelWriting() throws InvalidOperationException");
                    }
                };
            }

            if (this.writingCompleteHandler == null)
            {
                // Runs when the whole write finishes. e.Error decides between the error report and
                // the success path.
                this.writingCompleteHandler = (s, e) =>
                {
                    // Remove WritingEventHandler
                    HelperRemoveAllWritingEventHandler();

                    _logger.Info("writingCompleteHandler returned");

                    this._progresswnd.ProgressbarClosedNoByUser = true;
                    // Everything in this callback runs after the progress window's Closed event,
                    // queued on the main window's dispatcher.
                    CloseBDDVDProgressDlg(() =>
                    {
                        this.StopTouchDrive();
                        // Passing false closes every window owned by the main window but leaves
                        // the main window itself open until CloseBDDVDMainDlg.
                        CloseChildDialogsWithoutAnimation(_mainwnd, false);
                        updateTitlesForCopyCountUnknownDevices();   //copyCount解析後のデバイス名送信処理
                        bool bret = false;
                        // A non-null e.Error counts as failure: Disc_Writing_Error reports it and
                        // telemetry records "Failed".
                        if (e.Error != null)
                        {
                            bret = false;

                            Disc_Writing_Error discwriter = new Disc_Writing_Error(e, _mainwnd);
                            discwriter.NotifyUser();
                        }
                        else
                        {
                            bret = true;
                            // Recordings are deleted after export only when the user confirmed the
                            // delete (dres OK) and there are recordings queued in
                            // _needMoverecordcol; otherwise the plain completion message is shown.
                            if (dres == DeleteConfirmReturn.OK && _needMoverecordcol.Count > 0)
                            {
                                // Collects the underlying Record of each queued item into the
                                // payload for the deletion request.
                                List<Record> recordlist = new List<Record>();
                                foreach (BDDVDMoveRecord item in _needMoverecordcol)
                                {
                                    recordlist.Add(item.RecordItem.Record);
                                }
                                KeyValuePair<PROGRESSTYPE, List<Record>> deleterecordlist = new KeyValuePair<PROGRESSTYPE, List<Record>>(PROGRESSTYPE.EXPORT_DELETE, recordlist);
                                // The event is raised only when something is subscribed. In that
                                // branch no completion message is shown here.
                                if (this.BDDVDdeleterecord != null)
                                {
                                    this.BDDVDdeleterecord(this, new AsyncEventWithDataArgs<KeyValuePair<PROGRESSTYPE, List<Record>>>(deleterecordlist, null, false, null, null));
                                }
                            }
                            else
                            {
                                new MessageDialog().ObrinixMessageDialog(this.S("M_EXPORT_81"), DialogType.OK, _mainwnd, IconType.INFO, true);
                            }
                        }
                        // Resets the per-run state, so the next write marks progress starting from
                        // the first row again.
                        WritingStarted = false;
                        _currentIndex = 0;
                        var tt = DateTime.UtcNow;

                        Dictionary<string, double> measurements = new Dictionary<string, double>();
                        measurements.Add("Count", (double)this._writingVideoCount);
                        measurements.Add("Duration", (tt - this._writingStartDateTime).TotalSeconds);

                        Dictionary<string, string> properties = new Dictionary<string, string>();
                        // bret is true only on the branch where e.Error was null.
                        properties.Add("Status", bret ? "Succeeded" : "Failed");
                        properties.Add("DiscType", this._writingDiscType);

                        Telemetry.TrackEvent(@"VideoExporterEndWritingDisc", properties, measurements);

                        // The main dialog is closed whether the write succeeded or failed.
                        CloseBDDVDMainDlg();
                    });
                };
            }

            if (this.writingOneCompletedHandler == null)
            {
                // Assumes WritingOneCompleted arrives once per record, in _movingRecordList order.
                // For example, with 3 rows the first event marks row 0 as "100%" and labels row 1.
                // The third event leaves _currentIndex at 3 and labels nothing.
                this.writingOneCompletedHandler = (s, e) =>
                {
                    _movingRecordList[_currentIndex].MovingProgress = "100%";
                    _currentIndex++;
                    if (_currentIndex < _movingRecordList.Count)
                    {
                        _movingRecordList[_currentIndex].MovingProgress = "処理中";
                    }
                };
            }

            // Each call adds the stored delegates again. They must be removed before
            // StartWritingDisc runs a second time, or every event would be handled twice.
            DiscMoveInterface.instance.ProgessPercentageUpdated += this.writingProgressHandler;
            DiscMoveInterface.instance.WritingEventRaised += this.writingEventHandler;
            DiscMoveInterface.instance.RemainingTimeUpdated += this.writingRemainingTimeHandler;
            DiscMoveInterface.instance.Completed += this.writingCompleteHandler;
            DiscMoveInterface.instance.DiscMediumEjected += this.mediumEjectedHandler;
            DiscMoveInterface.instance.WritingOneCompleted += this.writingOneCompletedHandler;


                // ShowBDDVDProgressDlg calls ShowDialog, so this method does not return until the
                // progress dialog closes.
                this.ShowBDDVDProgressDlg(() =>
                {
                    // The chapter timer is stopped before the drive is handed to the writer.
                    chapterTimer.Stop();

                    // Applies the user's eject option before the write begins.
                    DiscMoveInterface.instance.IsAutomaticDiscEjectEnabled = this.DiscEjectChecked;
                    if (DiscMoveInterface.instance.IsSeeQVault(ValidDiscInfo))
                    {
                        DiscMoveInterface.instance.StartSeeQVaultWriting(ValidDiscInfo.DiscType, targetRecordsList, this.NeedFormatChecked, _selectedEncodeType);
                    }
                    else if (_selectedBitrate == -1)
                    {
                        _logger.Info("StartWriting() to bd");
                        DiscMoveInterface.instance.StartBDWriting(ValidDiscInfo.DiscType, targetRecordsList, this.NeedFormatChecked, _selectedEncodeType);
                    }
                    else
                    {
                        _logger.Info("StartWriting() to dvd");
                        DiscMoveInterface.instance.StartDVDWriting(ValidDiscInfo.DiscType, targetRecordsList, this.NeedFormatChecked, _selectedBitrate);
                    }

                    // Resets the start time to the moment the write call was issued. End-event
                    // durations count from here.
                    this._writingStartDateTime = DateTime.UtcNow;
                    // Local time is used for the readable start text, while durations use UTC.
                    var nn = DateTime.Now;

                    Telemetry.TrackEvent(
                            "VideoExporterStartWritingDisc",
                            "Count", this._writingVideoCount,
                            "StartDateTime", nn.ToShortDateString() + " " + nn.ToShortTimeString(),
                            "DiscType", this._writingDiscType
                            );
                });
        }

        //copyCount解析後のデバイス名送信処理
        internal void updateTitlesForCopyCountUnknownDevices()
        {
            // Takes the IDs of devices whose copy count was unknown and asks the video plugin to
            // refresh each matching device's titles.
            using (MethodInOut mio = new MethodInOut("[BDDVDMoveViewMode] updateTitlesForCopyCountUnknownDevices()"))
            {
                try
                {
                    List<string> copycountUnknownDevices = new List<string>();
                    // Copying and clearing happen together under lockObj. Any other code that also
                    // locks lockObj therefore cannot add an ID between the copy and the clear.
                    lock (lockObj)
                    {
                        copycountUnknownDevices.AddRange(BusinessFactoryGetter.Instance.PcMove.CopyCountUnknownDevices);
                        BusinessFactoryGetter.Instance.PcMove.CopyCountUnknownDevices.Clear();
                    }

                    // The list is always created above, so only the count matters. An empty list
                    // skips the loop entirely.
                    if (copycountUnknownDevices != null && 0 < copycountUnknownDevices.Count)
                    {
                        mio.Info("copycountUnknownDevices.Count={0}", copycountUnknownDevices.Count);
                        var deviceManager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
                        var allDeviceCollection = deviceManager.AllDeviceCollection;
                        foreach (string deviceId in copycountUnknownDevices)
                        {
                            // A device is matched by Properties.Id. IDs with no current device are
                            // skipped without any log entry.
                            var device = allDeviceCollection.FindMatched(d => ((d.Properties != null) && (d.Properties.Id == deviceId)));
                            if (device != null)
                            {
                                mio.Info("[{0}][{1}] exec SendMassMessage(PLUGINID.VIDEOPLUGIN, EVENTID.EVENT_TITLE_UPDATE)", deviceId, device.Properties.Name);
                                // Each device gets its own try block, so one failed message does
                                // not stop the remaining devices.
                                try
                                {
                                    object[] paras = { device };
                                    object[] outparas = null;
                                    PluginManager.Instance.SendMassMessage(PLUGINID.VIDEOPLUGIN, paras, out outparas, EVENTID.EVENT_TITLE_UPDATE);
                                }
                                catch (Exception ex)
                                {
                                    mio.Error(ex, "SendMassMessage(PLUGINID.VIDEOPLUGIN, EVENTID.EVENT_TITLE_UPDATE)");
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    mio.Error(ex);
                }
                // Reached after either success or a logged exception, because the outer catch
                // swallows the error.
                mio.Result();
            }
        }

        /// <summary>
        /// Closes windows depth-first: each owned window's children close before it does. With
        /// alsoKillMyself false the root stays open. For example, main → A → B closes B, then A,
        /// and leaves main open.
        /// </summary>
        void CloseChildDialogsWithoutAnimation(Window wnd, bool alsoKillMyself = true)
        {
            foreach (Window z in wnd.OwnedWindows)
                CloseChildDialogsWithoutAnimation(z, true);

            if (alsoKillMyself)
            {
                // A DlgPerformingBackground has its Good flag cleared before it is closed.
                var dlgPerformingBackground = wnd as DlgPerformingBackground;
                if (dlgPerformingBackground != null)
                    dlgPerformingBackground.Good = false;

                wnd.Close();

            }
        }


        /// <summary>
        /// Creates a new progress window and its cancel command, arms the 5-second remaining-time
        /// timer, blocks system sleep, and shows the window modally. onDialogShowUp runs once the
        /// show animation completes.
        /// </summary>
        private void ShowBDDVDProgressDlg(Action onDialogShowUp)
        {
            // prepare
            this._progresswnd = new BDDVDMoveProgress(this.S("M_EXPORT_52"), true, true);
            // Owned by and centred on the application's main window.
            this._progresswnd.Owner = Application.Current.MainWindow;
            this._progresswnd.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // The window binds to this view model, so properties such as WorkProgressValue and
            // RequireTime drive its display.
            this._progresswnd.DataContext = this;

            // create command
            this.WritingProgress_CancelCommand = new RoutedCommand();

            // Cancel is routed to WritingProgress_CancelCommandBinding_Executed, with its
            // availability decided by the CanExecute handler.
            this.WritingProgress_CancelCommandBinding = new CommandBinding(
            this.WritingProgress_CancelCommand,
            WritingProgress_CancelCommandBinding_Executed, WritingProgress_CancelCommandBinding_CanExecute);

            // set command
            this._progresswnd.CommandBindings.Add(this.WritingProgress_CancelCommandBinding);

            // show
            this._progresswnd.ShowAnimationCompleted += (s, e) =>
            {
                // Runs the write start only after the dialog is fully visible, because ShowDialog
                // blocks until the window closes.
                if (onDialogShowUp != null)
                {
                    onDialogShowUp();
                }
            };

            // Closes the gate on remaining-time updates. OnTimeWait reopens it when this 5-second
            // timer first ticks.
            updateRequireTime = false;//リモート施策、DVD焼き行の残時間表示しない対応
            dispatcherTimer.Tick += new EventHandler(OnTimeWait);//リモート施策、DVD焼き行の残時間表示しない対応
            dispatcherTimer.Interval = new TimeSpan(0, 0, 5);//リモート施策、DVD焼き行の残時間表示しない対応
            dispatcherTimer.Start();//リモート施策、DVD焼き行の残時間表示しない対応

            this._logger.Info("* BDDVDMove * MoveProgressDlg Show * SuppressionSleeping().");
            // Paired with PermissionSleeping in the Closed handler that CloseBDDVDProgressDlg
            // attaches.
            ObrinixSleepingController.SuppressionSleeping(); //for computer cannot hibernation

            this._progresswnd.ShowInTaskbar = true;
            // Blocks here until the window closes. Writing and progress happen in event callbacks
            // while it is open.
            this._progresswnd.ShowDialog();



        }
        /// <summary>
        /// DateTimerのイベント処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTimeWait(Object sender, EventArgs e)
        {
            // Acts as a one-shot: it opens the gate for live updates, stops the timer, and shows
            // the newest stored remaining time.
            updateRequireTime = true;
            dispatcherTimer.Stop();
            ArrangeTBLocation(requireTimeStr);
            RequireTime = requireTimeStr;
        }
        /// <summary>
        /// Chooses which sub-element of the progress window is visible from the largest unit in the
        /// text. "時" is checked first, then "分", then "秒". For example, text containing both 時 and
        /// 分 shows only FirstSub. Text with none of the three leaves visibility unchanged.
        /// </summary>
        void ArrangeTBLocation(String time)
        {

            // Remaining-time events that arrive after the window has been cleared are ignored.
            if (this._progresswnd == null)
            {
                return;
            }

            if (time.Contains("時"))
            {
                this._progresswnd.FirstSub.Visibility = Visibility.Visible;
                this._progresswnd.WaitTB.Visibility = Visibility.Collapsed;
                this._progresswnd.SecondSub.Visibility = Visibility.Collapsed;
                this._progresswnd.ThirdSub.Visibility = Visibility.Collapsed;
            }
            else if (time.Contains("分"))
            {
                this._progresswnd.SecondSub.Visibility = Visibility.Visible;
                this._progresswnd.ThirdSub.Visibility = Visibility.Collapsed;
                this._progresswnd.FirstSub.Visibility = Visibility.Collapsed;
                this._progresswnd.WaitTB.Visibility = Visibility.Collapsed;
            }
            else if (time.Contains("秒"))
            {
                this._progresswnd.ThirdSub.Visibility = Visibility.Visible;
                this._progresswnd.FirstSub.Visibility = Visibility.Collapsed;
                this._progresswnd.SecondSub.Visibility = Visibility.Collapsed;
                this._progresswnd.WaitTB.Visibility = Visibility.Collapsed;
            }

        }




        /// <summary>
        /// Both the numeric and the string-bound progress receive the same integer.
        /// </summary>
        void UpdateProgress(int progress)
        {
            WorkProgressValue = progress;
            WorkProgressValueStr = progress;


            // From 99 percent onward, DVD writes only switch the description text to resource
            // M_EXPORT_52_03. BD and SeeQVault keep their description.
            if (WorkProgressValue >= 99 && DiscMoveInterface.instance.IsDVD(ValidDiscInfo))
            {
                ProgressDescription = GetString.GetResourceFromResourceDictionary("M_EXPORT_52_03"); 
            }
        }

        /// <summary>
        /// Attaches close handlers, then closes the progress window. If _progresswnd is already
        /// null, nothing happens and onClosed is never run.
        /// </summary>
        void CloseBDDVDProgressDlg(Action onClosed)
        {
            if (this._progresswnd != null)
            {
                this._progresswnd.Closing += (s, e) =>
                {
                    // Owned windows of the progress dialog are closed while it is closing, but the
                    // dialog itself is not closed again.
                    CloseChildDialogsWithoutAnimation(_progresswnd, false);
                };

                // Closed handlers run in subscription order. This one re-allows sleep and queues
                // onClosed with BeginInvoke. onClosed therefore runs after the next handler has
                // set WritingStarted to false and cleared _progresswnd.
                this._progresswnd.Closed += (s, e) =>
                {
                    this._logger.Info("* BDDVDMove * MoveProgressDlg Show * PermissionSleeping().");
                    ObrinixSleepingController.PermissionSleeping();//for computer cannot hibernation

                    if (onClosed != null)
                    {
                        Application.Current.MainWindow.Dispatcher.BeginInvoke(onClosed);
                    }
                };

                this._progresswnd.Closed += (s, e) =>
                {
                    this.WritingStarted = false;
                    this._progresswnd = null;
                };


                this._progresswnd.Close();
            }
        }

        /// <summary>
        /// Closes the main move window. Its Closed handler frees the DiscMoveInterface instance and
        /// clears _mainwnd, and a fallback path covers the case where the close does not happen.
        /// </summary>
        void CloseBDDVDMainDlg()
        {
            using (MethodInOut mio = new MethodInOut("[223039][BDDVDMoveViewMode] CloseBDDVDMainDlg()"))
            {
                chapterTimer.Stop();

                if (this._mainwnd != null)
                {
                    mio.Info("root (_mainwnd != null)");
                    // Owned dialogs are closed first, so none outlives the main window.
                    this._mainwnd.Closing += (s, e) =>
                    {
                        using (MethodInOut mio3 = new MethodInOut("[223039][BDDVDMoveViewMode] CloseBDDVDMainDlg() - _mainwnd.Closing"))
                        {
                            CloseChildDialogsWithoutAnimation(_mainwnd, false);
                            mio3.Result();
                        }
                    };

                    // _mainwnd becomes null only here. The check after Close uses that to tell
                    // whether the window really closed.
                    this._mainwnd.Closed += (s, e) =>
                    {
                        using (MethodInOut mio2 = new MethodInOut("[223039][BDDVDMoveViewMode] CloseBDDVDMainDlg() - _mainwnd.Closed .2"))
                        {
                            this._logger.Info("Uninit DiscMoveService started");
                            DiscMoveInterface.FreeInstance();
                            this._logger.Info("Uninit DiscMoveService finished");
                            this._mainwnd = null;
                            mio2.Result();
                        }
                    };

                    // Captured before Close, which may change isMainWndClosed through other
                    // handlers.
                    bool alreadyClosed = isMainWndClosed;	//for caref #7931

                    this._mainwnd.Close();
                    // A non-null _mainwnd here means the Closed handler did not run during Close.
                    if (this._mainwnd != null)
                    {
                        // 終了できなかった場合
                        if (alreadyClosed)
                        {
                            // Only when the window was already marked closed is cleanup done by
                            // hand. Each step has its own try block, and _mainwnd is cleared in
                            // finally whatever happens.
                            mio.Info("root (_mainwnd != null && alreadyClosed)");
                            try
                            {
                                CloseChildDialogsWithoutAnimation(_mainwnd, false);
                            }
                            catch (Exception ex)
                            {
                                mio.Error(ex, "CloseChildDialogsWithoutAnimation");
                            }
                            try
                            {
                                DiscMoveInterface.FreeInstance();
                            }
                            catch (Exception ex2)
                            {
                                mio.Error(ex2, "FreeInstance");
                            }
                            finally
                            {
                                this._mainwnd = null;
                            }
                        }
                    }
                }
                mio.Result();
            }
        }

        /// <summary>
        /// _mainwndのListViewの表示順のリフレッシュを行ってもらう。
        /// </summary>
        public void ReFreshBDDVDSort()
        {
            // Does nothing when the main window is gone.
            if (_mainwnd != null)
            {
                this._mainwnd.ReFreshBDDVDSort();
            }
        }

        /// <summary>
        /// 追加用選択リスト内の掴むとドロップ行為時に起きるイベント。ドロップの行為を受け取るListView用のイベントハンドラーの実装。
        /// </summary>
        void InitMoveWindowDragEvent()
        {
            // The handler is built once. It is attached to ItemDragOver only if _mainwnd exists at
            // that moment.
            if (this.dragHandler == null)
            {
                this.dragHandler = (s, e) =>
                {
                    // The payload is an object[] of {selected records, drop target, Direction,
                    // dragged record}. Any other shape is ignored.
                    object[] args = e.Data as object[];
                    if (args == null)
                    {
                        return;
                    }
                    List<BDDVDMoveRecord> RecordList = args[0] as List<BDDVDMoveRecord>;
                    BDDVDMoveRecord DropTargetItem = args[1] as BDDVDMoveRecord;
                    Direction derection = (Direction)args[2];
                    BDDVDMoveRecord DraggingItem = args[3] as BDDVDMoveRecord;

                    // A missing element, Direction.None, or a closed main window abandons the drop
                    // without changing the list.
                    if (RecordList == null || DropTargetItem == null || derection == Direction.None || DraggingItem == null || _mainwnd == null)
                    {
                        return;
                    }

                    SwapExportListDragData(DropTargetItem, RecordList, derection, DraggingItem);

                    // After the reorder, the list's selection moves to wherever the dragged record
                    // now sits.
                    int DragItemNewIndex = FindDragItemNewIndex(DraggingItem);
                    _mainwnd.UpdateHDDMoveListSelectedIndex(DragItemNewIndex);
                };
                if (_mainwnd != null)
                {
                    _mainwnd.ItemDragOver += dragHandler;
                }
            }
        }

        /// <summary>
        /// ドラッグイベントの登録を解除する。
        /// </summary>
        public void ReleaseDragEvent()
        {
            // Removes the same stored delegate that InitMoveWindowDragEvent attached.
            if (_mainwnd != null && _mainwnd.ItemDragOver != null)
            {
                _mainwnd.ItemDragOver -= dragHandler;
            }
        }

        /// <summary>
        ///  DragItemのNewIndexを探す
        /// </summary>
        private int FindDragItemNewIndex(BDDVDMoveRecord dragRecord)
        {
            // Returns the position of the first row whose Record.id matches. If none matches, it
            // returns MoveRecordCol.Count. For example, with 4 rows and no match the result is 4.
            int index = 0;
            foreach (var item in this.MoveRecordCol)
            {
                if (item != null && item.RecordItem.Record.id == dragRecord.RecordItem.Record.id)
                {
                    return index;
                }
                index++;
            }
            return index;
        }



        /// <summary>
        /// BDDVD視聴へ移動ListViewが行うソート時に通知を受けるイベントハンドラー。
        /// </summary>
        /// <param name="firstVideo">ソート比較を行う第一映像</param>
        /// <param name="secondVideo">ソート比較を行う第ニ映像</param>
        /// <returns>-1:firstVideoが小さい、0:同じ、1:firstVideoが大きい</returns>
        public int CompareVideoListItem(BDDVDMoveRecord firstVideo, BDDVDMoveRecord secondVideo)
        {
            // Orders rows by their current position in MoveRecordCol. The result is the raw
            // difference of the two positions, not just -1, 0 or 1: positions 5 and 2 give 3. A
            // record that is not found has position -1, so it sorts first.
            int val = 0;

            val = IndexOfByContentID(this.MoveRecordCol, firstVideo) - IndexOfByContentID(this.MoveRecordCol, secondVideo);

            return val;
        }

        #region ドラッグ操作時の処理

        /// <summary>
        /// エクスポートリストのドラッグアンドドロップデータを移し替える。
        /// 
        /// </summary>
        /// <param name="targetitem"></param>
        /// <param name="selectItems"></param>
        /// <param name="derection"></param>
        /// <param name="draggingItem"></param>
        internal void SwapExportListDragData(BDDVDMoveRecord targetitem, List<BDDVDMoveRecord> selectItems, Direction derection, BDDVDMoveRecord draggingItem)
        {
            // Moves draggingItem next to targetitem. Every other selected record moves to the
            // front of the list, in selectItems order. Example with [A,B,C,D,E]: dragging C DOWN
            // onto E gives index 4. C sits at 2, which is ≤ 4, so index becomes 3. Removing C
            // leaves 4 rows, DOWN adds 1 back to 4, and C is inserted last, giving [A,B,D,E,C].
            int index = 0;
            int selectItemIndex = 0;
            List<BDDVDMoveRecord> innerList = new List<BDDVDMoveRecord>();
            if (targetitem != null)
            {
                index = IndexOfByContentID(this.MoveRecordCol, targetitem);
                // A target that is not in the list yields -1, and the list is left untouched.
                if (index < 0 || index >= this.MoveRecordCol.Count)
                {
                    return;
                }

                foreach (var dmi in selectItems)
                {
                    // Each position is read from the list as it stands after earlier removals, so
                    // index tracks the target's shifting position.
                    selectItemIndex = IndexOfByContentID(this.MoveRecordCol, dmi);
                    // Moving up: only records above the target shift it. Moving down: a record at
                    // the target's own position also counts, since the final +1 places the dragged
                    // record below the target.
                    if (derection == Direction.UP)
                    {
                        if (selectItemIndex < index)
                        {
                            index--;
                            if (index < 0)
                            {
                                index = 0;
                            }
                        }
                    }
                    else
                    {
                        if (selectItemIndex <= index)
                        {
                            index--;
                            if (index < 0)
                            {
                                index = 0;
                            }
                        }
                    }

                    RemoveByContentID(this.MoveRecordCol, dmi);
                    // Compared by reference, while removal matches by id. The dragged record is
                    // removed from the list either way but is never added to innerList.
                    if (dmi != draggingItem)
                    {
                        // Insert(0) reverses innerList. The later Insert(0) pass reverses it
                        // again, restoring the original order at the front of the list.
                        innerList.Insert(0, dmi);
                    }
                }

                if (derection == Direction.DOWN)
                {
                    index++;
                }
                // A position past the end wraps to the top of the list.
                if (index > this.MoveRecordCol.Count)
                {
                    index = 0;
                }

                // Removal by id. This does nothing if the dragged record was already removed as
                // part of selectItems.
                RemoveByContentID(this.MoveRecordCol, draggingItem);

                // For an empty list, index can only be 0 by now, so both branches insert at the
                // top.
                if (this.MoveRecordCol.Count > 0)
                {
                    this.MoveRecordCol.Insert(index, draggingItem);
                }
                else
                {
                    this.MoveRecordCol.Insert(0, draggingItem);
                }

                foreach (BDDVDMoveRecord item in innerList)
                {
                    this.MoveRecordCol.Insert(0, item);
                }

            }
        }


        /// <summary>
        /// 指定したリストから指定したContentIDのVideoRecordを削除する。
        /// </summary>
        /// <param name="VideoList"></param>
        /// <param name="Item"></param>
        /// <returns></returns>
        private bool RemoveByContentID(ObservableCollection<BDDVDMoveRecord> VideoList, BDDVDMoveRecord Item)
        {
            // Removes the first row whose Record.id equals the item's. It returns false for a null
            // or empty list, a null item or RecordItem, or no match.
            bool bln = false;

            if (VideoList != null && VideoList.Count > 0 && Item != null && Item.RecordItem != null)
            {
                BDDVDMoveRecord existitem = null;
                for (int i = 0; i < VideoList.Count; i++)
                {
                    if (VideoList[i] != null && VideoList[i].RecordItem != null
                        && VideoList[i].RecordItem.Record.id == Item.RecordItem.Record.id)
                    {
                        existitem = VideoList[i];
                        break;
                    }
                }
                if (existitem != null)
                {
                    bln = VideoList.Remove(existitem);
                }

            }

            return bln;
        }

        /// <summary>
        /// 指定されたリストから指定したContentIDのIndexを取得する。
        /// </summary>
        /// <param name="MoveList"></param>
        /// <param name="Item"></param>
        /// <returns></returns>
        private int IndexOfByContentID(ObservableCollection<BDDVDMoveRecord> MoveList, BDDVDMoveRecord Item)
        {
            // Returns the first position whose Record.id equals the item's. It returns -1 when
            // there is no match, or when the list, the item, its RecordItem or its id is null.
            int foundIdx = -1;

            if (MoveList != null && Item != null && Item.RecordItem != null && Item.RecordItem.Record.id != null)
            {
                for (int i = 0; i < MoveList.Count; i++)
                {
                    if (MoveList[i] != null && MoveList[i].RecordItem != null && MoveList[i].RecordItem.Record.id == Item.RecordItem.Record.id)
                    {
                        foundIdx = i;
                        break;
                    }
                }
            }

            return foundIdx;

        }

        #endregion



        //BDDVD視聴へ、チャプターが書込可能かどうかの情報
        public bool CanWriteChapter
        {
            get;
            set;
        }

        public bool IsAllRecordChapterLoaded
        {
            get;
            set;
        }

    }


}
