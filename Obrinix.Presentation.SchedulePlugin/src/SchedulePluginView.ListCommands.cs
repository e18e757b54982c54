/*
 * Handles mouse, selection and command events for two list views: the recording-schedule list and
 * the failed-recording (error) list. When the selection changes, the selected items are copied
 * into a list, handed to SetSelectedItemsCDC and then raised through ScheduleSelectionChangedEvent
 * or FailSelectionChangedEvent. The CanExecute handlers enable commands only for selections that
 * hold items whose DataType is not DataSource.RecordProcessing. The Executed handlers gather the
 * selection and drop offline items with FilterOffLineItems. Most of them also require
 * IsNetWorkConnected. They then pass the list with a SCHEDULELISTCOMMAND value to OnListCommand,
 * or call ScheduleCommon or the view model directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using Obrinix.Presentation.ComDef;
using Obrinix.Common;
using Obrinix.Presentation.ScheduleDialog;
using Obrinix.Presentation.ScheduleDialog.DeleteConfirm;
using Microsoft.Win32;
using Obrinix.Common.Utility;

using Obrinix.Common.Telemetry;

namespace Obrinix.Presentation.SchedulePlugin
{
    /// <summary>
    /// SchedulePluginView.xaml の相互作用ロジック
    /// </summary>
    public partial class SchedulePluginView : UserControl
    {
        /// <summary>
        /// A right button click on a schedule row closes the "SchduleListMenu" context menu
        /// resource if it is already open, so a second right click does not leave a stale menu
        /// showing.
        /// </summary>
        private void ScheduleListViewItem_MouseRigthButtonClick(Object sender, MouseButtonEventArgs e)
        {
            if ( null != TryFindResource( "SchduleListMenu" ) )
            {
                ContextMenu menu = TryFindResource( "SchduleListMenu" ) as ContextMenu;
                if ( menu.IsOpen )
                {
                    menu.IsOpen = false;
                }
            }
        }

        /// <summary>
        /// Same as the schedule list handler, but for the "ScheduleErrorListMenu" resource used by
        /// the failed-recording list.
        /// </summary>
        private void ScheduleErrorListViewItem_MouseRigthButtonClick(Object sender, MouseButtonEventArgs e)
        {
            if ( null != TryFindResource( "ScheduleErrorListMenu" ) )
            {
                ContextMenu menu = TryFindResource( "ScheduleErrorListMenu" ) as ContextMenu;

                if ( menu.IsOpen )
                {
                    menu.IsOpen = false;
                }
            }
        }

        /// <summary>
        /// Marking the left button press as handled stops it from reaching handlers further up the
        /// route that do not ask for handled events.
        /// </summary>
        private void ListViewItem_MouseLeftButtonDown( object sender, MouseButtonEventArgs e )
        {
            e.Handled = true;
        }

        /// <summary>
        /// Keeps the header checkbox, any row-selected listener and the selection subscribers in
        /// step with the schedule list selection.
        /// </summary>
        private void ScheduleListViewControl_SelectionChanged( object sender, SelectionChangedEventArgs e )
        {
            SetScheduleColumnHeaderCheckBoxStatus();

            // OnRowSelected runs only when something is selected, and it runs before the header checkbox
            // state and the selection lists go out.
            if ( OnRowSelected != null )
            {
                if ( 0 != this.ScheduleListViewControl.SelectedItems.Count )
                {
                    OnRowSelected();
                }
            }

            // The list is built even when nothing is selected. An empty list still reaches
            // SetSelectedItemsCDC and the event, so subscribers learn that the selection was
            // cleared.
            List<ObrinixRecordingSchedule> RecordingSchedules = new List<ObrinixRecordingSchedule>();

            if ( ScheduleListViewControl.SelectedItems.Count != 0 )
            {
                for ( int i = 0; i < ScheduleListViewControl.SelectedItems.Count; i++ )
                {
                    RecordingSchedules.Add( ScheduleListViewControl.SelectedItems[i] as ObrinixRecordingSchedule );
                }
            }

           // SetSelectedItemsCDC receives the selection before ScheduleSelectionChangedEvent
           // subscribers do.
           this.SetSelectedItemsCDC( RecordingSchedules );
           if ( null != this.ScheduleSelectionChangedEvent )
           {
               this.ScheduleSelectionChangedEvent( RecordingSchedules );
           }
        }

        /// <summary>
        /// Mirrors the schedule list handler for failed records. OnRowSelected fires for a
        /// non-empty selection in either list.
        /// </summary>
        private void ScheduleErrorListView_SelectionChanged( object sender, SelectionChangedEventArgs e )
        {
            SetErrorColumnHeaderCheckBoxStatus();

            if ( OnRowSelected != null )
            {
                if ( 0 != this.ScheduleErrorListView.SelectedItems.Count )
                {
                    OnRowSelected();
                }
            }

            List<ObrinixFailRecord> FailRecords = new List<ObrinixFailRecord>();

            if ( ScheduleErrorListView.SelectedItems.Count != 0 )
            {
                for ( int i = 0; i < ScheduleErrorListView.SelectedItems.Count; i++ )
                {
                    FailRecords.Add( ScheduleErrorListView.SelectedItems[i] as ObrinixFailRecord );
                }
            }

            this.SetSelectedItemsCDC( FailRecords );
            if ( null != this.FailSelectionChangedEvent )
            {
                this.FailSelectionChangedEvent( FailRecords );
            }
        }

        /// <summary>
        /// Decides schedule-list command availability from the command parameter. A null or empty
        /// parameter needs exactly one selected schedule that is not RecordProcessing. "delete"
        /// needs at least one such schedule anywhere in the selection. Any other parameter stays
        /// disabled. The early returns leave e.Handled false, so the routed query can still reach
        /// other bindings.
        /// </summary>
        private void CommandBinding_CanExecute( object sender, CanExecuteRoutedEventArgs e )
        {
            string parameter = e.Parameter as string;
            e.CanExecute = false;

            if ( ScheduleListViewControl == null )
            {
                return;
            }
            int selectCount = this.ScheduleListViewControl.SelectedItems.Count;
            if ( selectCount <= 0 )
            {
                return;
            }
            // The first selected item must be a schedule even for "delete". If it is not, the
            // command stays disabled before the loop looks at the other items.
            ObrinixRecordingSchedule schedule = this.ScheduleListViewControl.SelectedItems[0] as ObrinixRecordingSchedule;
            if ( schedule == null )
            {
                return;
            }
            if ( String.IsNullOrEmpty( parameter ) )
            {
                if ( selectCount == 1 )
                {
                    if ( DataSource.RecordProcessing != schedule.DataType )
                    {
                        e.CanExecute = true;
                    }
                }
            }
            else if ( parameter.Equals( "delete" ) )
            {
                // Example: three schedules are selected, the first two RecordProcessing and the
                // third not. The loop skips the first two and enables delete at the third.
                for ( int i = 0; i < selectCount; i++ )
                {
                    schedule = this.ScheduleListViewControl.SelectedItems[i] as ObrinixRecordingSchedule;
                    if ( schedule == null )
                    {
                        continue;
                    }
                    if ( DataSource.RecordProcessing != schedule.DataType )
                    {
                        e.CanExecute = true;
                        return;
                    }
                }
            }
            e.Handled = true;
        }


        /// <summary>
        /// Edit is enabled only for a single selected schedule that is not RecordProcessing. The
        /// query is always marked handled, whatever the result.
        /// </summary>
        private void EditScheduleCommand_CanExecuted( object sender, CanExecuteRoutedEventArgs e )
        {
            e.CanExecute = false;

            if ( ScheduleListViewControl != null )
            {
                int selectCount = this.ScheduleListViewControl.SelectedItems.Count;
                if ( selectCount == 1 )
                {
                    ObrinixRecordingSchedule schedule = this.ScheduleListViewControl.SelectedItems[0] as ObrinixRecordingSchedule;
                    if ( schedule != null && DataSource.RecordProcessing != schedule.DataType )
                    {
                        e.CanExecute = true;
                    }
                }
            }

            e.Handled = true;
        }

        /// <summary>
        /// Uses the same single-selection, not-RecordProcessing rule as edit, and also always marks
        /// the query handled.
        /// </summary>
        private void RaisePriorityCommand_CanExecuted( object sender, CanExecuteRoutedEventArgs e )
        {
            e.CanExecute = false;

            if ( ScheduleListViewControl != null )
            {

                int selectCount = this.ScheduleListViewControl.SelectedItems.Count;
                if ( selectCount == 1 )
                {
                    ObrinixRecordingSchedule schedule = this.ScheduleListViewControl.SelectedItems[0] as ObrinixRecordingSchedule;
                    if ( schedule != null && DataSource.RecordProcessing != schedule.DataType )
                    {
                        e.CanExecute = true;
                    }
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Failed-record counterpart of CommandBinding_CanExecute, with two differences. A
        /// non-"delete" parameter, null included, takes the single-selection rule. Only that branch
        /// marks the query handled.
        /// </summary>
        private void ErrorListCommandBinding_CanExecute( object sender, CanExecuteRoutedEventArgs e )
        {
            string parameter = e.Parameter as string;
            e.CanExecute = false;

            if ( ScheduleErrorListView == null )
            {
                return;
            }
            int selectCount = this.ScheduleErrorListView.SelectedItems.Count;
            if ( selectCount <= 0 )
            {
                return;
            }
            ObrinixFailRecord FailRecord = this.ScheduleErrorListView.SelectedItems[0] as ObrinixFailRecord;
            if ( FailRecord == null )
            {
                return;
            }

            if ( parameter == "delete" )
            {
                // Unlike the schedule version, a selected item that is not an ObrinixFailRecord
                // ends the scan with delete disabled instead of being skipped.
                for ( int i = 0; i < selectCount; i++ )
                {
                    FailRecord = this.ScheduleErrorListView.SelectedItems[i] as ObrinixFailRecord;
                    if ( FailRecord == null )
                    { return; }
                    if ( DataSource.RecordProcessing != FailRecord.DataType )
                    {
                        e.CanExecute = true;
                        return;
                    }
                }
            }
            else
            {
                if ( selectCount == 1 )
                {
                    if ( DataSource.RecordProcessing != FailRecord.DataType )
                    {
                        e.CanExecute = true;
                    }
                }
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// Raises the priority of the current SelectedItem only, even when several rows are
        /// selected. It calls ScheduleCommon.RaisePriority on the wrapped RecordingSchedule rather
        /// than going through OnListCommand.
        /// </summary>
        private void RaisePriorityCommand_Executed( object sender, ExecutedRoutedEventArgs e )
        {
            ImprovementTools.SubmitEventAsync( "Schedule", "Right Click", "Elevate Priority" );
            // スケジュール収集中はコマンドを行わない
            List<ObrinixRecordingSchedule> recordingSchedules = new List<ObrinixRecordingSchedule>();
            ObrinixRecordingSchedule recordingSchedule = this.ScheduleListViewControl.SelectedItem as ObrinixRecordingSchedule;
            if ( null != recordingSchedule )
            {
                recordingSchedules.Add( recordingSchedule );
            }
            // FilterOffLineItems may empty the list, and the count check that follows turns that
            // into a silent no-op.
            FilterOffLineItems( ref recordingSchedules );

            if ( 0 == recordingSchedules.Count )
            {
                return;
            }

            if ( !IsNetWorkConnected() )
            {
                return;
            }
            Telemetry.TrackEvent("ScheduleElevatePriority", TriggerType.Auto, "Count", (double)recordingSchedules.Count, null, null, null, null, null, null);
            ScheduleCommon.RaisePriority( recordingSchedules[0].RecordingSchedule );
        }

        /// <summary>
        /// Runs the edit command. It can come from a Button, which is logged as "Click" with a
        /// Manual trigger, or from the context menu, logged as "Right Click" with an Auto trigger.
        /// </summary>
        private void EditScheduleCommand_Executed( object sender, ExecutedRoutedEventArgs e )
        {
            Button button = e.OriginalSource as Button;
            string uiType = button != null ? "Click" : "Right Click";
            Obrinix.Common.Telemetry.TriggerType triggerType = button != null ? Obrinix.Common.Telemetry.TriggerType.Manual : Obrinix.Common.Telemetry.TriggerType.Auto;
            string uiExtend = "Change";

            ImprovementTools.SubmitEventAsync( "Schedule", uiType, uiExtend );
            // スケジュール収集中はコマンドを行わない
            ObrinixRecordingSchedule recordingSchedule = this.ScheduleListViewControl.SelectedItem as ObrinixRecordingSchedule;
            List<ObrinixRecordingSchedule> editRecordinglist = new List<ObrinixRecordingSchedule>();
            if ( null != recordingSchedule )
            {
                editRecordinglist.Add( recordingSchedule );
            }
            FilterOffLineItems( ref editRecordinglist );
            if ( 0 == editRecordinglist.Count )
            {
                return;
            }

            if ( !IsNetWorkConnected() )
            {
                return;
            }

            if ( OnListCommand != null )
            {
                // The telemetry event name is built from uiExtend, giving "ScheduleChange". It is
                // sent only when a listener exists.
                Telemetry.TrackEvent("Schedule" + uiExtend, triggerType);
                OnListCommand( editRecordinglist, SCHEDULELISTCOMMAND.EditSchedule );
            }
            // e.Handled is set only once the item has passed the offline and network checks. The
            // early returns leave the event unhandled.
            e.Handled = true;
        }

        // schedule delete
        private void DeleteRecordingCommand_Executed( object sender, ExecutedRoutedEventArgs e )
        {
            // Deletes the selected schedules through a confirmation dialog after several
            // pre-checks.
            ImprovementTools.SubmitEventAsync( "Schedule", "Right Click", "Delete" );
            // スケジュール収集中はコマンドを行わない
            List<ObrinixRecordingSchedule> deleteRecordinglist = new List<ObrinixRecordingSchedule>();
            if ( this.ScheduleListViewControl.SelectedItems != null )
            {
                foreach ( ObrinixRecordingSchedule vrs in this.ScheduleListViewControl.SelectedItems )
                {
                    if ( vrs != null )
                    {
                        deleteRecordinglist.Add( vrs );
                    }
                }
            }
            FilterOffLineItems( ref deleteRecordinglist );

            if ( 0 == deleteRecordinglist.Count )
            {
                return;
            }

            if ( !IsNetWorkConnected() )
            {
                return;
            }

            // Gathers the selected schedules whose current device is of type DR, to look for two
            // deletions aimed at the same DR device.
            List<ObrinixRecordingSchedule> Ites = deleteRecordinglist.FindMatchedAll( t => t.CurrentDevice != null && t.CurrentDevice.Properties.DeviceType == DeviceType.DR );

            if ( Ites != null )
            {
                foreach ( var rs in Ites )
                {
                    // Example: if two selected schedules share a DR device Id, tmp.Count is 2. A
                    // message naming that device is shown and the whole delete is abandoned, so
                    // nothing is removed.
                    var tmp = Ites.FindMatchedAll( t => t.CurrentDevice != null && t.CurrentDevice.Properties.Id == rs.CurrentDevice.Properties.Id );
                    if ( ( tmp != null ) && ( tmp.Count > 1 ) )
                    {
                        string message = String.Format(GetString.GetResourceFromResourceDictionary("STB_E_SCH_140"), rs.CurrentDevice.Properties.Name);
                        ScheduleCommon.ShowMessageAsync( message, DialogType.Normal, IconType.Information );
                        return;

                    }
                }
            }

            // The dialog is modal and owned by the main window. Deletion happens only if the
            // dialog invokes ExecuteDeleteFunc.
            ScheduleDeleteConfirmDlg dlg = new ScheduleDeleteConfirmDlg( deleteRecordinglist );
            dlg.Owner = Application.Current.MainWindow;
            dlg.SetRecordFocusDelegate += setScheduleListDefaultFocus;
            // The callback forwards deleteRecordinglist, the list built in this method, to
            // OnListCommand, and does not use its own parameter s.
            dlg.ExecuteDeleteFunc += ( List<ObrinixRecordingSchedule> s ) => {
                if ( OnListCommand != null )
                {
                    Telemetry.TrackEvent("ScheduleDelete", TriggerType.Auto, "Count", (double)deleteRecordinglist.Count, null, null, null, null, null, null);
                    OnListCommand( deleteRecordinglist, SCHEDULELISTCOMMAND.DeleteSchedule );
                }
            };
            dlg.ShowDialog();
            e.Handled = true;
        }

        // failed recording delete
        private void DeleteFailRecordCommand_Executed( object sender, ExecutedRoutedEventArgs e )
        {
            // OfType drops selected items that are not ObrinixFailRecord, and each remaining one
            // is unwrapped to its FailRecord. Deletion goes straight to the view model, with no
            // offline filter and no telemetry.
            List<FailRecord> deleteFailRecordlist = this.ScheduleErrorListView.SelectedItems.OfType<ObrinixFailRecord>().Select( t => t.FailRecord ).ToList();
            // Nothing happens when the selection holds no failed records or the network check
            // fails.
            if ( 0 == deleteFailRecordlist.Count || !IsNetWorkConnected() )
            {
                return;
            }
            ( this.DataContext as SchedulePluginViewModel ).DeleteFailRecord( deleteFailRecordlist );
            e.Handled = true;
        }

        /// <summary>
        /// The conditions of the detail search dialog filter the list shown.
        /// </summary>
        private void DetailSearchButton_Click( object sender, RoutedEventArgs e )
        {
            // The dialog is owned by the window that hosts this control. Its
            // StartDetailSearchEvent arguments are passed to SchedulePluginDetailSearch while it
            // is shown modally.
            DetailSearchDLG dialog = new DetailSearchDLG() { Owner = Window.GetWindow( this ) };
            dialog.StartDetailSearchEvent += ( s, args ) => SchedulePluginDetailSearch( args );
            dialog.ShowDialog();
        }

        /// <summary>
        /// Sends the single SelectedItem to OnListCommand as ConfirmEpg after offline filtering.
        /// Unlike edit and delete, it does not check IsNetWorkConnected.
        /// </summary>
        private void ConfirmEpgCommand_Execute( object sender, ExecutedRoutedEventArgs e )
        {
            ImprovementTools.SubmitEventAsync( "Schedule", "Right Click", "Confirm from Guide" );
            // スケジュール収集中はコマンドを行わない
            List<ObrinixRecordingSchedule> confimEpglist = new List<ObrinixRecordingSchedule>();
            ObrinixRecordingSchedule RecordingSchedule = this.ScheduleListViewControl.SelectedItem as ObrinixRecordingSchedule;
            if ( null == RecordingSchedule )
            {
                return;
            }
            confimEpglist.Add( RecordingSchedule );
            FilterOffLineItems( ref confimEpglist );

            if ( 0 == confimEpglist.Count )
            {
                return;
            }

            if ( OnListCommand != null )
            {
                Telemetry.TrackEvent("ScheduleConfirmFromGuide", TriggerType.Auto, "Count", (double)confimEpglist.Count, null, null, null, null, null, null);
                OnListCommand( confimEpglist, SCHEDULELISTCOMMAND.ConfirmEpg );
            }

        }


        /// <summary>
        /// Acts only when exactly one row is selected, because the count must be greater than 0 and
        /// less than 2. It also does not check the network.
        /// </summary>
        private void DetailInformationCommand_Executed( object sender, ExecutedRoutedEventArgs e )
        {
            ImprovementTools.SubmitEventAsync( "Schedule", "Right Click", "Detail" );
            // スケジュール収集中はコマンドを行わない
            if ( this.ScheduleListViewControl.SelectedItems.Count > 0 && this.ScheduleListViewControl.SelectedItems.Count < 2)
            {
                ObrinixRecordingSchedule recordingSchedule = this.ScheduleListViewControl.SelectedItem as ObrinixRecordingSchedule;
                List<ObrinixRecordingSchedule> detailRecordinglist = new List<ObrinixRecordingSchedule>();
                if ( null == recordingSchedule )
                {
                    return;
                }
                detailRecordinglist.Add( recordingSchedule );
                FilterOffLineItems( ref detailRecordinglist );

                if ( detailRecordinglist.Count == 0 )
                {
                    return;
                }

                if ( OnListCommand != null )
                {
                    Telemetry.TrackEvent("ScheduleDetail", TriggerType.Auto, "Count", (double)detailRecordinglist.Count, null, null, null, null, null, null);
                    OnListCommand( detailRecordinglist, SCHEDULELISTCOMMAND.DetailInformation );
                }
            }
        }

        /// <summary>
        /// A double click opens the edit command for the clicked row. It is ignored while the right
        /// button is pressed or when more than one row is selected.
        /// </summary>
        private void ScheduleListViewItem_MouseDoubleClick( object sender, MouseButtonEventArgs e )
        {
            if ( e.MouseDevice.RightButton == MouseButtonState.Pressed )
            {
                return;
            }
            if ( this.ScheduleListViewControl.SelectedItems.Count > 1 )
            {
                return;
            }

            // The schedule comes from the clicked ListViewItem's DataContext, not from the list
            // selection.
            ListViewItem lit = sender as ListViewItem;

            // スケジュール収集中はコマンドを行わない
            ObrinixRecordingSchedule recordingSchedule = lit.DataContext as ObrinixRecordingSchedule;
            List<ObrinixRecordingSchedule> editRecordinglist = new List<ObrinixRecordingSchedule>();
            if ( null == recordingSchedule )
            {
                return;
            }
            editRecordinglist.Add( recordingSchedule);
            FilterOffLineItems( ref editRecordinglist );
            if ( editRecordinglist.Count == 0 )
            {
                return;
            }

            if ( !IsNetWorkConnected() )
            {
                return;
            }
            // This path reaches OnListCommand as EditSchedule like EditScheduleCommand_Executed,
            // but it submits no telemetry and leaves the event unhandled.
            if ( OnListCommand != null )
            {
                OnListCommand( editRecordinglist, SCHEDULELISTCOMMAND.EditSchedule );
            }
        }
    }
}
