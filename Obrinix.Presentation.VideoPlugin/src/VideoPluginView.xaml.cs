/*
 * Handles the routed commands of the video list: context-menu and toolbar actions (play, stop,
 * delete, lock, new flag, watch later, export, details, group variants), key and double-click
 * handling for group header rows (Div items), inline title rename, and telemetry. Most handlers
 * collect records through getSelectedRecords or getSelectedGroupRecords, report usage through
 * ImprovementTools.SubmitEventAsync and TrackEvent, then pass the records to commandHandler with a
 * Command_Enum value. Flag edits instead pass index-aligned source and target Record lists to
 * modifyUnderlyingDataHandler. Rename takes two steps: RenameTitleTextBoxShow_Executed inserts the
 * shared RenameTextBox into the title cell, and RenameTitle later removes it and, on confirmation,
 * calls renameHandler. While the box is attached, CanShortCutKeySwitchPlugin returns false, and
 * VideoListViewSourceChanged detaches the box whenever the list changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Interop;
using System.Timers;
using System.Threading;
using Obrinix.Common;
using Obrinix.Common.Utility;
using Obrinix.Business;
using System.Windows.Controls.Primitives;
using System.Diagnostics.CodeAnalysis;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.ScheduleDialog;
using Obrinix.Presentation.UISharedControl;
using Telemetry = Obrinix.Common.Telemetry;

namespace Obrinix.Presentation.VideoPlugin
{
    /// <summary>
    /// VideoPluginView.xaml 的交互逻辑
    /// </summary>
    public partial class VideoPluginView : UserControl
    {
        /// <summary>
        /// Unlock from the row context menu. Usage is reported before the
        /// modifyUnderlyingDataHandler null check, so the event is sent even when no handler is
        /// registered and nothing changes.
        /// </summary>
        private void UnLock_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            string action = "Unlock";
            string commandName = "unLock";

            // Always reported as "Right Click", because this handler is reached only through the
            // context-menu path.
            ImprovementTools.SubmitEventAsync("Videolist", "Right Click", commandName);

            List<ObrinixRecord> _;
            List<ObrinixRecord> selectedRecords;
            // Only the second list is used. The first is discarded through the "_" variable.
            getSelectedRecords(action, out _, out selectedRecords);

            List<Record> source = new List<Record>();
            List<Record> target = new List<Record>();
            foreach (ObrinixRecord vr in selectedRecords)
            {
                Record r = vr.Record;
                Record nowRecord;
                // Each target copy is built from its source record for ProtectFlag. source and
                // target stay index-aligned for modifyUnderlyingDataHandler.
                CopyRecordasCondition(ModifyField.ProtectFlag, r, out nowRecord);

                source.Add(r);
                target.Add(nowRecord);
            }

            // The Count metric is the number of records handed on. For example, three selected
            // rows give source.Count = 3, which converts to the double overload of TrackEvent.
            TrackEvent(action, Telemetry.TriggerType.RightClickMenu, "Count", source.Count);

            // Without a registered handler, the copies built above are dropped and no record is
            // changed.
            if(null!=modifyUnderlyingDataHandler)
            {
                modifyUnderlyingDataHandler(source, target, ModifyField.ProtectFlag, false);
            }
        }

        /// <summary>
        /// WatchLater and UnWatchLater both pass ModifyField.IsWatchLater. They differ only in the
        /// cmd string given to the selection lookup, and neither string matches the New-icon cases
        /// in modifyUnderlyingData.
        /// </summary>
        private void WatchLater_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            modifyUnderlyingData("WatchLater", ModifyField.IsWatchLater, false);
        }

        private void UnWatchLater_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            modifyUnderlyingData("UnWatchLater", ModifyField.IsWatchLater, false);
        }

        /// <summary>
        /// The same handler serves the toolbar button and the context menu. The origin is told
        /// apart only by whether OriginalSource is a Button. A null e is tolerated and counts as
        /// the context menu.
        /// </summary>
        private void HddWriteout_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            string commandName = "";
            string designation = "";
            Button bt = (e != null ? e.OriginalSource as Button : null);
            if(null!=bt) //toolstrip
            {
                commandName = "Click"; designation = "HDD Exporter";
            }
            else //context menu button
            {
                commandName = "Right Click"; designation = "HDD Exporter";
            }
            ImprovementTools.SubmitEventAsync("Videolist", commandName, designation);

            string action = "HDDExporter";
            // Maps the origin string onto the telemetry trigger type: "Click" becomes Click,
            // anything else becomes RightClickMenu.
            var triggerType = (commandName == "Click") ? Telemetry.TriggerType.Click : Telemetry.TriggerType.RightClickMenu;

            if (commandHandler != null)
            {
                List<ObrinixRecord> srcRecords;
                List<ObrinixRecord> targetRecords;
                // The selection action "DiskWriteOut" differs from the telemetry name
                // "HDDExporter". Only the second out list goes to the handler. Unlike
                // UnLock_Executed, telemetry here runs only when commandHandler is set.
                getSelectedRecords("DiskWriteOut", out srcRecords, out targetRecords);
                TrackEvent(action, triggerType, "Count", targetRecords.Count);

                commandHandler(targetRecords, Command_Enum.HDD_Writeout, String.Empty);
            }
        }

        /// <summary>
        /// The command is always enabled. ExpandOrShrink_Executed itself does nothing unless a
        /// focused group header row exists.
        /// </summary>
        private void ExpandOrShrink_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Toggles the expanded state of the focused group header (Div) row.
        /// </summary>
        private void ExpandOrShrink_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (MainVideoListViewControl.Items != null && MainVideoListViewControl.Items.Count > 0)
            {
                for (int i = 0; i < MainVideoListViewControl.Items.Count; i++)
                {
                    // ContainerFromIndex returns null for rows without a generated container, for
                    // example when the list is virtualized, so those rows are skipped.
                    ListViewItem divItem = MainVideoListViewControl.ItemContainerGenerator.ContainerFromIndex(i) as ListViewItem;
                    if (divItem != null && true == divItem.IsFocused)
                    {
                        ObrinixRecord divrecord = MainVideoListViewControl.Items[i] as ObrinixRecord;
                        if (divrecord != null && divrecord.ItemType == VideoItemType.Div)
                        {
                            // Only the first focused Div row is toggled. The loop stops there, so
                            // at most one header changes per call.
                            divrecord.IsExpaned = !divrecord.IsExpaned;
                            break;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Group删除
        /// </summary>
        private void GroupDeleteCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            List<ObrinixRecord> groupTitleRecords;
            List<ObrinixRecord> recordsToBeDelete;
            ObrinixRecord groupTitleExecutingRecord;
            // Only the edit list is used. The group titles and the executing record are discarded.
            getSelectedGroupRecords("DeleteVideo", out groupTitleRecords, out recordsToBeDelete, out groupTitleExecutingRecord);

            // An empty selection skips DoDelete, so neither the protection dialog nor
            // commandHandler runs.
            if (0 < recordsToBeDelete.Count)
            {
                DoDelete(recordsToBeDelete);
            }

            // Marked handled on both paths, so the routed command does not bubble further.
            e.Handled = true;
        }

        /// <summary>
        /// Group更新有效区间
        /// </summary>
        private void GroupUpdateValidPeriodCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            List<ObrinixRecord> groupTitleRecords;
            List<ObrinixRecord> recordsToBeEdit;
            ObrinixRecord groupTitleExecutingRecord;
            // The action "UpdateValidPeriod" is used for the selection, and the resulting list
            // goes to the view model rather than to commandHandler.
            getSelectedGroupRecords("UpdateValidPeriod", out groupTitleRecords, out recordsToBeEdit, out groupTitleExecutingRecord);

            //RULE: ^R[23]: 分组单元选中多条数据时，用户可对视频信息执行‘更改有效区间’操作，弹出的属性页面内展示的内容与分组单元选中单条视频时的展示一致。
            (this.DataContext as VideoPluginViewModel).DoUpdateValidPeriod(recordsToBeEdit);

            e.Handled = true;
        }

        /// <summary>
        /// 删除记录，存在被保护的记录时提示错误并中止
        /// </summary>
        /// <param name="records"></param>
        private void DoDelete(List<ObrinixRecord> records)
        {
            // The whole batch is checked before anything is deleted. A single record with
            // protectFlag == 1 shows the error and aborts, so no record is deleted. Entries whose
            // Record is null pass the check.
            foreach (ObrinixRecord record in records)
            {
                if (null != record.Record && 1 == record.Record.protectFlag)
                {
                    MessageDialog dialog = new MessageDialog();
                    dialog.Owner = Application.Current.MainWindow.OwnedWindows[0];
                    // The resource text is formatted with "\n" as its only argument.
                    dialog.ObrinixMessageDialog(string.Format(GetString.GetResourceFromResourceDictionary("E_VIDEOLIST_03") as string, "\n"), DialogType.OK, IconType.Error);
                    dialog.ShowDialog();
                    return;
                }
            }

            // Without a registered commandHandler, an unprotected batch is silently ignored.
            if (null != commandHandler)
            {
                commandHandler(records, Command_Enum.Delete, String.Empty);
            }
        }

        /// <summary>
        /// Group相关操作菜单控制单元
        /// </summary>
        private void GroupCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Disabled by default. It stays disabled unless at least one group title record is
            // found for the action carried in e.Parameter.
            e.CanExecute = false;

            string action = (e != null) ? e.Parameter as string : null;

            List<ObrinixRecord> groupTitleRecords;
            List<ObrinixRecord> recordsToBeEdit;
            ObrinixRecord groupTitleExecutingRecord;
            List<ObrinixRecord> selectedItems = getSelectedGroupRecords(action, out groupTitleRecords, out recordsToBeEdit, out groupTitleExecutingRecord);

            if (0< groupTitleRecords.Count)
            {
                // The final decision is left to command_CanExecute, which receives the action, the
                // full selection, the group titles and the records to edit.
                e.CanExecute = command_CanExecute(action, selectedItems, groupTitleRecords, recordsToBeEdit);
            }
        }

        /// <summary>
        /// Group开始播放
        /// </summary>
        private void GroupStartPlayVideo_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (null != commandHandler)
            {
                List<ObrinixRecord> groupTitleRecords;
                List<ObrinixRecord> recordsToBeEdit;
                ObrinixRecord groupTitleExecutingRecord;
                // A null action is passed, so the selection is not narrowed by any action name.
                getSelectedGroupRecords(null, out groupTitleRecords, out recordsToBeEdit, out groupTitleExecutingRecord);
                
                //选中的视频按开始时间升序排序
                recordsToBeEdit.Sort((item1, item2) =>
                {
                    return item1.StartDateTime.CompareTo(item2.StartDateTime);
                });
                commandHandler(recordsToBeEdit, Command_Enum.NovoPlay, String.Empty);
            }

            e.Handled = true;
        }

        /// <summary>
        /// Group触发PC Move功能菜单
        /// </summary>
        private void GroupPcMove_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (null != commandHandler)
            {
                List<ObrinixRecord> groupTitleRecords;
                List<ObrinixRecord> recordsToBeEdit;
                ObrinixRecord groupTitleExecutingRecord;
                // Same selection action and command as the toolbar HDD export in
                // HddWriteout_Execute, but no usage is reported.
                getSelectedGroupRecords("DiskWriteOut", out groupTitleRecords, out recordsToBeEdit, out groupTitleExecutingRecord);
                commandHandler(recordsToBeEdit, Command_Enum.HDD_Writeout, String.Empty);
            }

            e.Handled = true;
        }

        /// <summary>
        /// Group触发Media Move功能
        /// </summary>
        private void GroupMediaMove_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (null != commandHandler)
            {
                List<ObrinixRecord> groupTitleRecords;
                List<ObrinixRecord> recordsToBeEdit;
                ObrinixRecord groupTitleExecutingRecord;
                // Selects with "WriteOut" and sends Disk_Writeout, which is distinct from the HDD
                // path above.
                getSelectedGroupRecords("WriteOut", out groupTitleRecords, out recordsToBeEdit, out groupTitleExecutingRecord);
                commandHandler(recordsToBeEdit, Command_Enum.Disk_Writeout, String.Empty);
            }

            e.Handled = true;
        }

        /// <summary>
        /// Shared handler for flag changes. Each selected Record is paired with a copy built by
        /// CopyRecordasCondition for modifyField, and modifyUnderlyingDataHandler receives the old and new lists in matching
        /// order. For group commands the group header's New icon is updated at once for SetNewFlag
        /// and ResetNewFlag. That update happens only when modifyUnderlyingDataHandler is set, and before modifyUnderlyingDataHandler runs.
        /// </summary>
        private void modifyUnderlyingData(string cmd, ModifyField modifyField, bool isGroupCmd)
        {
            List<ObrinixRecord> groupRecords;
            List<ObrinixRecord> records;
            ObrinixRecord groupExecutingRecord;

            if (isGroupCmd)
            {
                // The group path also yields the executing group header record, which the New-icon
                // update below needs.
                getSelectedGroupRecords(cmd, out groupRecords, out records, out groupExecutingRecord);
            }
            else
            {
                // Set explicitly for the non-group path, so the header switch below never runs
                // there.
                groupExecutingRecord = null;
                getSelectedRecords(cmd, out groupRecords, out records);
            }

            List<Record> nowSource = new List<Record>();
            List<Record> nowTarget = new List<Record>();

            foreach (ObrinixRecord vr in records)
            {
                Record s = vr.Record;
                Record t;
                CopyRecordasCondition(modifyField, s, out t);
                nowTarget.Add(t);
                nowSource.Add(s);
            }

            if(null!=modifyUnderlyingDataHandler)
            {
                if (null != groupExecutingRecord)
                {
                    // Only the two new-flag commands touch the header icon. Lock, Unlock and the
                    // watch-later commands fall through to default.
                    switch (cmd)
                    {
                        case "SetNewFlag":
                            groupExecutingRecord.NewImageVisibility = Visibility.Visible;
                            break;
                        case "ResetNewFlag":
                            groupExecutingRecord.NewImageVisibility = Visibility.Collapsed;
                            break;
                        default:
                            break;
                    }
                }
                // The final argument is always false for every caller of this method.
                modifyUnderlyingDataHandler(nowSource, nowTarget, modifyField, false);
            }
        }

        private void GroupResetNewFlag_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            modifyUnderlyingData("ResetNewFlag", ModifyField.NewFlag, true);
        }

        private void GroupSetNewFlag_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            modifyUnderlyingData("SetNewFlag", ModifyField.NewFlag, true);
        }

        private void GroupLock_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Lock and Unlock share ModifyField.ProtectFlag. Only the cmd string passed to the
            // group selection differs.
            modifyUnderlyingData("Lock", ModifyField.ProtectFlag, true);
        }

        private void GroupUnLock_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            modifyUnderlyingData("Unlock", ModifyField.ProtectFlag, true);
        }

        /// <summary>
        /// Opens the detail view of the selected records. It is reported as "Detail" to both
        /// telemetry channels.
        /// </summary>
        private void VideoInformationCommand_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            ImprovementTools.SubmitEventAsync("Videolist", "Right Click", "Detail");
            if (null != commandHandler)
            {
                List<ObrinixRecord> _;
                List<ObrinixRecord> selectedRecords;
                getSelectedRecords("Information", out _, out selectedRecords);
                TrackEvent("Detail", Telemetry.TriggerType.RightClickMenu, "Count", selectedRecords.Count);

                commandHandler(selectedRecords, Command_Enum.Information, String.Empty);
            }
        }

        /// <summary>
        /// 获取选中顺序中未被删除的记录
        /// </summary>
        /// <returns></returns>
        public List<ObrinixRecord> GetRecordsFromList()
        {
            // Returns an empty list rather than null when DataContext is not a
            // VideoPluginViewModel.
            using (MethodInOut m = new MethodInOut("[148889] GetRecordsFromList()"))
            {
                List<ObrinixRecord> items = null;
                VideoPluginViewModel vm = this.DataContext as VideoPluginViewModel;
                if (null == vm)
                {
                    items = new List<ObrinixRecord>();
                }
                else
                {
                    // Refreshes the selection-order table first, so SelectionOrderItems reflects
                    // the current selection before it is filtered.
                    updateSelectedOrderTbl();
                    items = vm.SelectionOrderItems.FindMatchedAll(r =>
                    {
                        // Keeps entries with no Record and entries whose Record is not deleted.
                        // For example, three entries with one deleted give two.
                        return (null == r.Record)
                            || (null != r.Record && false == r.Record.deleted);
                    });
                }
                m.Result("");
                return items;
            }
        }

        /// <summary>
        /// 进行播放操作
        /// </summary>
        private void PlayCommand_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            // OnVideoItemMouseDoubleClick calls this method with e == null. That leaves bt null,
            // so double-clicks are reported as "Right Click" / RightClickMenu.
            Button bt = (e != null ? e.OriginalSource as Button : null);
            string commandName = (bt != null) ? "Click" : "Right Click";
            ImprovementTools.SubmitEventAsync("Videolist", commandName, "Play");

            string action = "Play";
            var triggerType = (commandName == "Click") ? Telemetry.TriggerType.Click : Telemetry.TriggerType.RightClickMenu;

            if (commandHandler != null)
            {
                List<ObrinixRecord> _;
                List<ObrinixRecord> selectedRecords;
                getSelectedRecords(null, out _, out selectedRecords);
                TrackEvent(action, triggerType, "Count", selectedRecords.Count);
                // Plays with ContinuePlay. StartPlayVideoCommand_Execute uses NovoPlay instead.
                commandHandler(selectedRecords, Command_Enum.ContinuePlay, String.Empty);
            }
        }

        /// <summary>
        /// Sends StopRecord for the records selected under the "StopRecord" action. No usage is
        /// reported.
        /// </summary>
        private void StopRecord_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            if (commandHandler != null)
            {
                List<ObrinixRecord> _;
                List<ObrinixRecord> selectedRecords;
                getSelectedRecords("StopRecord", out _, out selectedRecords);
                commandHandler(selectedRecords, Command_Enum.StopRecord, String.Empty);
            }
        }

        /// <summary>
        /// 从头播放
        /// </summary>
        private void StartPlayVideoCommand_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            ImprovementTools.SubmitEventAsync("Videolist", "Right Click", "Play from Begin");
            if (null != commandHandler)
            {
                List<ObrinixRecord> groupTitleRecords;
                List<ObrinixRecord> recordsToBeEdit;
                ObrinixRecord groupTitleExecutingRecord;
                // Uses the group-aware selection even from the row context menu. Unlike
                // GroupStartPlayVideo_Executed, the records are not sorted by start time before
                // being sent.
                getSelectedGroupRecords(null, out groupTitleRecords, out recordsToBeEdit, out groupTitleExecutingRecord);
                TrackEvent("PlayFromBegin", Telemetry.TriggerType.RightClickMenu, "Count", recordsToBeEdit.Count);

                commandHandler(recordsToBeEdit, Command_Enum.NovoPlay, String.Empty);
            }
        }

        /// <summary>
        /// The command is always enabled. PressEnterKey_Execute decides from the focused element
        /// what Enter does.
        /// </summary>
        private void PressEnterKey_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        private void PressEnterKey_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            // On a focused group header, Enter only toggles expansion and returns. In every other
            // case, including focus outside the list, it plays the current selection with
            // ContinuePlay.
            ListviewItemWithIsPressed lwi = Keyboard.FocusedElement as ListviewItemWithIsPressed;
            if(null!=lwi)
            {
                if(lwi.DataContext is ObrinixRecord && (lwi.DataContext as ObrinixRecord).ItemType == VideoItemType.Div)
                {
                    (lwi.DataContext as ObrinixRecord).IsExpaned = !(lwi.DataContext as ObrinixRecord).IsExpaned;
                    return;
                }
            }
            if (null != commandHandler)
            {
                List<ObrinixRecord> _;
                List<ObrinixRecord> selectedRecords;
                getSelectedRecords(null, out _, out selectedRecords);

                commandHandler(selectedRecords, Command_Enum.ContinuePlay, String.Empty);
            }
        }
        /// <summary>
        /// Shared by the Left and Right key commands and always enabled. Both handlers ignore rows
        /// that are not Div headers.
        /// </summary>
        private void PressLRKey_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        /// <summary>
        /// Left always collapses and Right always expands, unlike Enter and the ExpandOrShrink
        /// command, which toggle.
        /// </summary>
        private void PressLeftKey_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            ListviewItemWithIsPressed lwi = Keyboard.FocusedElement as ListviewItemWithIsPressed;
            if (null != lwi)
            {
                if (lwi.DataContext is ObrinixRecord && (lwi.DataContext as ObrinixRecord).ItemType == VideoItemType.Div)
                {
                     (lwi.DataContext as ObrinixRecord).IsExpaned = false;
                    return;
                }
            }
        }
        private void PressRightKey_Execute(object sender, ExecutedRoutedEventArgs e)
        {
            ListviewItemWithIsPressed lwi = Keyboard.FocusedElement as ListviewItemWithIsPressed;
            if (null != lwi)
            {
                if (lwi.DataContext is ObrinixRecord && (lwi.DataContext as ObrinixRecord).ItemType == VideoItemType.Div)
                {
                    (lwi.DataContext as ObrinixRecord).IsExpaned = true;
                    return;
                }
            }
        }
        /// <summary>
        /// 记录埋点事件
        /// </summary>
        private void TrackEvent(string action, Telemetry.TriggerType triggerType, string prop1key = null, string prop1value = null, string prop2key = null, string prop2value = null)
        {
            // Telemetry is skipped silently when there is no view model. The action is prefixed,
            // so "Rename" is sent as "VideolistRename".
            VideoPluginViewModel vm = this.DataContext as VideoPluginViewModel;
            if (null != vm)
            {
                vm.Telemetry.TrackEvent("Videolist" + action, triggerType, prop1key, prop1value, prop2key, prop2value);
            }
        }

        /// <summary>
        /// Metric overload. Calls with a numeric fourth argument, such as the Count calls above,
        /// bind here.
        /// </summary>
        private void TrackEvent(string action, Telemetry.TriggerType triggerType, string metric1key, double metric1value, string prop1key = null, string prop1value = null, string prop2key = null, string prop2value = null)
        {
            VideoPluginViewModel vm = this.DataContext as VideoPluginViewModel;
            if (null != vm)
            {
                Dictionary<string, string> props = null;
                // The props dictionary is created when either key is non-null, but entries are
                // added only for non-empty keys. A key of "" therefore sends an empty dictionary
                // rather than null. The two keys must differ, because Dictionary.Add throws on a
                // duplicate key.
                if (prop1key != null || prop2key != null)
                {
                    props = new Dictionary<string, string>();
                    if (!string.IsNullOrEmpty(prop1key)) props.Add(prop1key, prop1value);
                    if (!string.IsNullOrEmpty(prop2key)) props.Add(prop2key, prop2value);
                }

                Dictionary<string, double> metrics = null;
                // With no metric key, metrics stays null. For example, ("Detail", RightClickMenu,
                // "Count", 2) sends props = null and metrics = {Count: 2}.
                if (!string.IsNullOrEmpty(metric1key))
                {
                    metrics = new Dictionary<string, double>();
                    metrics.Add(metric1key, metric1value);
                }

                vm.Telemetry.TrackEvent("Videolist" + action, triggerType, props, metrics);
            }
        }

        #region 32项修改实装

        /// <summary>
        /// VideoList发生变化时的处理函数，
        /// 主要是排序和VideoList记录移除处理
        /// </summary>
        public void VideoListViewSourceChanged(bool needSort)
        {
            // Runs after the bound video collection changes. It re-sorts or re-syncs the selection
            // and then refreshes every dependent status display.
            using (MethodInOut m = new MethodInOut("[220433] VideoListViewSourceChanged(needSort={0})", needSort))
            {
                // An open rename box is detached first, which discards any pending edit without
                // calling renameHandler.
                if (null != MainVideoListViewControl.RenameTextBox.Parent)
                {
                    OBRINIXGrid tmpGrid = MainVideoListViewControl.RenameTextBox.Parent as OBRINIXGrid;
                    tmpGrid.Children.Remove(MainVideoListViewControl.RenameTextBox);
                }

                // The cast yields null when the default view is not a ListCollectionView. The
                // filter step below is then skipped.
                ListCollectionView lstcolView = CollectionViewSource.GetDefaultView(MainVideoListViewControl.ItemsSource) as ListCollectionView;

                if (true == needSort)
                {
                    // Grouped mode rebuilds the collection through VideoCollectionUpdateForGroup.
                    // Ungrouped mode re-sorts with the stored _VideoSortInfo key and mode.
                    if (true == GroupToggleBtn.IsChecked)
                    {
                        VideoCollectionUpdateForGroup();
                    }
                    else
                    {
                        Sort(_VideoSortInfo.sortKey, _VideoSortInfo.sortMode, lstcolView, false);
                        //Add new records in video list may seem as unselected.
                        //Because new records generated because of con and buffering.
                        //They are unselectd when added.
                        if (null != lstcolView)
                        {
                            // The handler is unhooked while the filter is reassigned, so selection
                            // changes caused by the view refresh do not reach
                            // MainVideoListViewControl_SelectionChanged.
                            this.MainVideoListViewControl.SelectionChanged -= MainVideoListViewControl_SelectionChanged;
                            lstcolView.Filter = ShowOnlyBargainsFilter;
                            this.MainVideoListViewControl.SelectionChanged += MainVideoListViewControl_SelectionChanged;
                        }
                    }
                }
                else
                {
                    VideoPluginViewModel vm = this.DataContext as VideoPluginViewModel;
                    // Without sorting, the view-model IsSelected flags are pushed into
                    // SelectedItems. Items are only added, never removed, and Contains prevents
                    // duplicates.
                    foreach (ObrinixRecord item in vm.VideoCollection)
                    {
                        if (true == item.IsSelected && !MainVideoListViewControl.SelectedItems.Contains(item))
                        {
                            MainVideoListViewControl.SelectedItems.Add(item);
                        }
                    }
                }

                // These refreshes run on every path, so the status text, header checkbox and
                // counts follow the new list.
                SetDataStatusDes();

                {
                    List<ObrinixRecord> selectedItems = GetSelectedRecords();
                    SetSelectedItemsCDC(selectedItems);
                    SetColumnHeaderCheckBoxStatus();
                    RefreshDataSourceCurrentCount();
                    m.Result("");
                }
            }
        }

        #region Rename
        /// <summary>
        /// Rename触发函数，显示文本编辑框，此函数不会在特典列表上被触发，具体可参看相关的PSD文件
        /// </summary>
        private void RenameTitleTextBoxShow_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Proceeds only when exactly one item is selected. Zero or several selections show no
            // rename box.
            if (0 == MainVideoListViewControl.SelectedItems.Count || 1 < MainVideoListViewControl.SelectedItems.Count)//对多个选择视频进行rename时，不出现输入条
            {
                return;
            }
            
            ImprovementTools.SubmitEventAsync("Videolist", "Right Click", "Rename");

            TrackEvent("Rename", Telemetry.TriggerType.RightClickMenu);

            ObrinixRecord selectedRecord = MainVideoListViewControl.SelectedItems[0] as ObrinixRecord;

            DeviceService dev = selectedRecord.CurrentDevice;
            // A record with no current device is allowed to rename. Only a device that reports no
            // title-update support, or the NonSuportBdr type, blocks it.
            if (null != dev)
            {
                if (dev.Properties.IsUpdateTitleSupport == false
                    || dev.Properties.DeviceType == Common.DeviceType.NonSuportBdr)
                {
                    LogUtil.WriteInfo("[VideoPluginView] skip RenameTitleTextBoxShow_Executed! (IsUpdateTitleSupport or NonSupportBdr)");
                    return;
                }
            }

            //定位到Title列上
            double widthOfTitleColumn = VideoGridView.Columns[2].ActualWidth;
            // The box takes the width of the third grid column and a fixed height of 30, and
            // starts with the current title.
            MainVideoListViewControl.RenameTextBox.Width = widthOfTitleColumn;
            MainVideoListViewControl.RenameTextBox.Height = 30;
            MainVideoListViewControl.RenameTextBox.Text = selectedRecord.Record.title;

            // The rename box is placed by walking a fixed visual tree: item, child 0 (Grid),
            // Children[1] (Grid), child 0 (row presenter), child 2 (title cell), child 0
            // (OBRINIXGrid). Any template change that shifts these positions makes one of the
            // casts below yield null. The method then returns without showing the box.
            ListviewItemWithIsPressed selectedItem = MainVideoListViewControl.ItemContainerGenerator.ContainerFromItem(MainVideoListViewControl.SelectedItems[0]) as ListviewItemWithIsPressed;
            if (null != selectedItem)
            {
                Grid classicGrid = VisualTreeHelper.GetChild(selectedItem, 0) as Grid;
                if (null != classicGrid)
                {
                    classicGrid = classicGrid.Children[1] as Grid;
                    if (null == classicGrid)
                    {
                        return;
                    }
                    OBRINIXGridViewRowPresenter vntgridViewRowPresenter = VisualTreeHelper.GetChild(classicGrid, 0) as OBRINIXGridViewRowPresenter;
                    
                    if (null == vntgridViewRowPresenter)
                    {
                        return;
                    }
                    ContentPresenter tempPresenter = VisualTreeHelper.GetChild(vntgridViewRowPresenter, 2) as ContentPresenter;//下标为2是根据VideoList的样式得来的
                    if (null == tempPresenter)
                    {
                        return;
                    }
                    OBRINIXGrid tmpGrid = VisualTreeHelper.GetChild(tempPresenter, 0) as OBRINIXGrid;
                    if (null == tmpGrid)
                    {
                        return;
                    }

                    // The box is added only when it has no parent, so invoking rename again while
                    // it is open does not re-parent it.
                    if (null == MainVideoListViewControl.RenameTextBox.Parent)
                    {
                        tmpGrid.Children.Add(MainVideoListViewControl.RenameTextBox);
                        MainVideoListViewControl.RenameTextBox.Focus();
                    }
                }

            }
        }

        /// <summary>
        /// 对Title进行rename
        /// </summary>
        /// <param name="bSure"></param>
        private void RenameTitle(bool bSure)
        {
            // Called with bSure true to commit or false to cancel. Both paths remove the box from
            // its cell.
            OBRINIXGrid parent = (MainVideoListViewControl.RenameTextBox.Parent as OBRINIXGrid);
            if (null == parent)
            {
                return;
            }

            // The box is expected as the second child of the title grid. With one child or fewer,
            // nothing is removed and nothing is renamed.
            if (1 >= parent.Children.Count)
            {
                return;
            }

            string newTitleName = MainVideoListViewControl.RenameTextBox.Text;
            // Removal happens before the confirmation dialog, so the box is gone even when the
            // user answers No.
            parent.Children.RemoveAt(1);//1的下标确保开始生成的时候、或者上一次已经清理之后为正确值
            if (bSure)
            {
                List<Record> source = new List<Record>();
                List<Record> target = new List<Record>();
                ObrinixRecord record = MainVideoListViewControl.SelectedItems[0] as ObrinixRecord;
                if (null == record)
                {
                    return;
                }

                //when rename is "" or same with before, do nothing
                if (string.Empty != newTitleName && record.Record.title != newTitleName)
                {
                    MessageDialog dialog = new MessageDialog();
                    dialog.Owner = Application.Current.MainWindow;
                    // The message shows the old and new titles, separated by "\r\n". Only YES
                    // continues.
                    if (MessageReturn.YES == dialog.ObrinixMessageDialog(string.Format(GetString.GetResourceFromResourceDictionary("E_VIDEOLIST_RENAMECONFIRM") as string, "\r\n", record.Record.title, newTitleName), DialogType.YesNo, Application.Current.MainWindow))
                    {
                        // Builds a fresh Record carrying only the id, flags, device identity and
                        // the new title. Any field not copied here is left at its default in the
                        // record passed to renameHandler.
                        Record r = new Record();
                        r.id = record.Record.id;
                        r.protectFlag = record.Record.protectFlag;
                        r.newFlag = record.Record.newFlag;
                        r.IsFavorite = record.Record.IsFavorite;
                        r.IsWatchLater = record.Record.IsWatchLater;
                        r.title = newTitleName;
                        r.DeviceId = record.Record.DeviceId;
                        r.deviceType = record.Record.deviceType;
                        // Only the single original and new Record pair is passed to renameHandler.
                        // The source and target lists are filled but not passed on.
                        source.Add(record.Record);
                        target.Add(r);

                        if (null != renameHandler)
                        {
                            renameHandler(record.Record, r);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 快捷方式等切换插件时使用
        /// </summary>
        public bool CanShortCutKeySwitchPlugin()
        {
            // Plugin switching by shortcut is refused while a rename is in progress, that is,
            // while the box has a parent.
            if (null != MainVideoListViewControl.RenameTextBox.Parent)
            {
                return false;
            }
            return true;
             
        }

        #endregion


        #endregion


        /// <summary>
        /// 为Content Menu的命令绑定的执行函数
        /// </summary>
        private void ContextMenu_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The command is always enabled. ContextMenu_Executed returns early when there is no
            // selected row or menu.
            e.CanExecute = true;
        }

        private void ContextMenu_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ItemContainerGenerator icg = MainVideoListViewControl.ItemContainerGenerator; //ItemContainerGenerator
            // SelectedIndex is -1 when nothing is selected, which ends the method below.
            int selectedIndex = MainVideoListViewControl.SelectedIndex;

            // Opens the context menu of the row at SelectedIndex, which is the first selected row,
            // at the mouse position (SetContextMenuLocation).
            if (selectedIndex < 0)
            {
                return;
            }
            ListviewItemWithIsPressed focusedItem = icg.ContainerFromIndex(selectedIndex) as ListviewItemWithIsPressed;
            // A row that has no generated container, or whose container has no ContextMenu, opens
            // nothing.
            if (null == focusedItem || null == focusedItem.ContextMenu)
            {
                return;
            }

            focusedItem.ContextMenu.PlacementTarget = MainVideoListViewControl;
            focusedItem.ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Custom;
            focusedItem.ContextMenu.CustomPopupPlacementCallback = SetContextMenuLocation;
            // The menu is opened before it is enabled, so it appears in an enabled state.
            focusedItem.ContextMenu.IsOpen = true;
            focusedItem.ContextMenu.IsEnabled = true;
        }


        private void OnVideoItemMouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Reuses the play command path. The null argument makes PlayCommand_Execute report the
            // event as "Right Click".
            PlayCommand_Execute(sender, null);
        }

        private void OnGroupHeaderMouseDoubleClick(object sender, MouseEventArgs e)
        {
            // The sender is the header row itself. Anything that is not a ListViewItem bound to an
            // ObrinixRecord is ignored.
            ListViewItem divItem = sender as ListViewItem;
            ObrinixRecord divRecord = null;
            if (null != divItem)
            {
                divRecord = divItem.DataContext as ObrinixRecord;
            }
            if (null != divRecord)
            {
                divRecord.IsExpaned = !divRecord.IsExpaned;
            }
        }
    }
}
