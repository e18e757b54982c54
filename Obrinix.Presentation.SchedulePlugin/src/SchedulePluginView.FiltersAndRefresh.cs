/*
 * Drives the filter combo boxes, keyboard focus, sizing, selection totals and the refresh spinner
 * of the schedule panel's two lists: the reservation list and the failed-recording list. Each
 * combo box change stores its choice in a field and then sets the list's collection view filter
 * again, so the filter predicate reads the new field on its next pass. The status text is redrawn
 * only when a view model with its collection is bound. Command handlers only move a combo box one
 * step, wrapping, and leave the work to the SelectionChanged handlers. The refresh button asks the
 * view model to reload and starts a 2.5 second timer that polls the schedule devices and stops the
 * spinner after two idle ticks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Security.Permissions;
using System.Windows.Interop;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.VideoPlugin;
using Obrinix.Presentation.ScheduleDialog;
using Obrinix.Common;
using Obrinix.Business;
using Obrinix.Common.Utility;

namespace Obrinix.Presentation.SchedulePlugin
{
    public partial class SchedulePluginView : UserControl
    {
        /// <summary>
        /// Runs as each row container of either list loads, and moves the keyboard focus to the
        /// list's first or selected row only when one of the move flags asks for it. While
        /// isScheduleSearch is set, every row is skipped and the focus is left alone.
        /// </summary>
        private void ListViewItem_Onloaded(object sender, RoutedEventArgs e)
        {
            if (isScheduleSearch) return;

            if (ScheduleListViewControl.Visibility == Visibility.Visible && ScheduleListViewControl.Items.Count > 0)
            {
                ObrinixRecordingSchedule dataContext = (sender as ListViewItem).DataContext as ObrinixRecordingSchedule;
                if (dataContext == ScheduleListViewControl.Items[0] || dataContext == ScheduleListViewControl.SelectedItem)
                {
                    // The flag is cleared at the first matching row, so rows that load after it do
                    // not pull the focus again. The return also skips the IsMoveToScheduleList
                    // check below for that row.
                    if (isMoveToErrorScheduleList)//番組表のエラーボタン押下時のみ
                    {
                        setScheduleListDefaultFocus(ScheduleListViewControl);
                        isMoveToErrorScheduleList = false;
                        return;
                    }
                }
                    // This check sits outside the one above, so it runs for any reservation row
                    // that did not return early, but it acts only on the first row.
                    // IsMoveToScheduleList is not cleared here, so while it stays true, each new
                    // load of the first row's container sets the focus again.
                    if (dataContext == ScheduleListViewControl.Items[0] && IsMoveToScheduleList)
                    {
                        setScheduleListDefaultFocus(ScheduleListViewControl);
                       
                    }

            }
            else if (ScheduleErrorListView.Visibility == Visibility.Visible && ScheduleErrorListView.Items.Count > 0)
            {
                // The failed-recording list answers only isMoveToErrorScheduleList; it has no
                // counterpart of IsMoveToScheduleList.
                ObrinixFailRecord dataContext = (sender as ListViewItem).DataContext as ObrinixFailRecord;
                if (dataContext == ScheduleErrorListView.Items[0] || dataContext == ScheduleErrorListView.SelectedItem)
                {
                    if (isMoveToErrorScheduleList)//エラーボタン押下時のみ
                    {
                        setScheduleListDefaultFocus(ScheduleErrorListView);
                        isMoveToErrorScheduleList = false;
                    }
                }
            }
            
        }

        /// <summary>
        /// Returns the result of the network check. When the check fails, an OK dialog with the
        /// _UnConnectedInternet text is shown, with the main window passed in, and false is
        /// returned. The dialog object is created either way but shown only on failure.
        /// </summary>
        private bool IsNetWorkConnected()
        {
            MessageDialog dialog = new MessageDialog();
            // Uses the first window owned by the main window, the panels' window (Obrinix.UITopWindow
            // ObrinixPanelWindow), as owner.
            dialog.Owner = Application.Current.MainWindow.OwnedWindows[0];
            bool isConnected = CheckMoudle.Instance.CheckNetworkState();

            if (isConnected == false)
            {
                dialog.ObrinixMessageDialog(_UnConnectedInternet, DialogType.OK, Application.Current.MainWindow, IconType.None, true);
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Restores the device filter choice after the combo box items change. The stored item is
        /// searched for with Equals. Index 0 is taken when nothing is stored or the stored item is
        /// no longer among the items. A change of index fires DeviceFilterComBox_SelectionChanged,
        /// which filters the list again.
        /// </summary>
        public void SetDeviceFilterSelectedIndex()
        {
            if (_deviceFilterSelectedItem == null)
            {
                DeviceFilterComBox.SelectedIndex = 0;
            }
            else
            {
                bool isFind = false;
                for (int i = 0; i < DeviceFilterComBox.Items.Count; i++)
                {
                    if (_deviceFilterSelectedItem.Equals(DeviceFilterComBox.Items[i]))
                    {
                        DeviceFilterComBox.SelectedIndex = i;
                        isFind = true;
                        break;
                    }
                }

                if (isFind == false)
                {
                    DeviceFilterComBox.SelectedIndex = 0;
                }
            }
        }

        /// <devdoc>
        ///     The handler for the "SelectionChanged" event of the "DeviceFilterComBox" combo box.
        /// </devdoc> 
        private void DeviceFilterComBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared selection (null item) returns at once, so the stored device id, item and
            // filter stay as they were.
            DeviceFilterItem item = DeviceFilterComBox.SelectedItem as DeviceFilterItem;
            if (item == null)
            {
                return;
            }

            // Both the id and the item are kept. SetDeviceFilterSelectedIndex and
            // ExecuteRefreshCommand read the item back, and ExecuteRefreshCommand uses its
            // DeviceId to pick the device to reload.
            _currentFilterDeviceID = item.DeviceId;
            _deviceFilterSelectedItem = item;

            ListCollectionView newView = CollectionViewSource.GetDefaultView(ScheduleListViewControl.ItemsSource) as ListCollectionView;
            if (newView != null)
            {
                // The list's one filter reads every choice (device, genre, order, condition,
                // keyword), so each handler sets it again; that also ends a detail search.
                newView.Filter = ShowNormalListOnlyBargainsFilter;
                if (ScheduleListViewControl.Items.IndexOf(ScheduleListViewControl.SelectedItem) < ScheduleListViewControl.Items.Count)
                {
                    ScheduleListViewControl.ScrollIntoView(ScheduleListViewControl.SelectedItem);
                }
            }

            // The filter is already set by this point. The status text below is redrawn only when
            // a SchedulePluginViewModel with a schedule collection is bound; otherwise the handler
            // ends here.
            SchedulePluginViewModel viewModel = this.DataContext as SchedulePluginViewModel;
            if (viewModel == null)
            {
                return;
            }

            if (viewModel.ScheduleCollection == null)
            {
                return;
            }
            SetScheduleDataListStatusDes();
        }

        /// <devdoc>
        /// The handler for the "Executed" event of the ChangeDeviceFilter command.
        /// ここでは、コンボボックスの選択状態を替える処理を行います。
        /// </devdoc>
        private void ChangeDeviceFilter_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Steps the device filter to the next entry and wraps from the last entry to the
            // first. For example, with 3 items at index 2, (3 + 3) % 3 gives 0. Nothing happens
            // when the box is empty or has no selection (index -1).
            if (DeviceFilterComBox.Items.Count == 0)
            {
                return;
            }
            int index = this.DeviceFilterComBox.SelectedIndex;

            if (index < 0 || index >= this.DeviceFilterComBox.Items.Count)
            {
                return;
            }

            this.DeviceFilterComBox.SelectedIndex = (++index + this.DeviceFilterComBox.Items.Count) % this.DeviceFilterComBox.Items.Count;

            _deviceFilterSelectedItem = DeviceFilterComBox.Items[DeviceFilterComBox.SelectedIndex] as DeviceFilterItem;
        }

        /// <devdoc>
        ///     The handler for the "SelectionChanged" event of the "GenreFilterComBox" combo box.
        /// </devdoc> 
        private void GenreFilterComBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListCollectionView newView = null;
            // An index outside the items, such as -1 while the selection is being cleared, returns
            // before any field or filter changes.
            int index = GenreFilterComBox.SelectedIndex;

            if (index < 0 || index > GenreFilterComBox.Items.Count - 1)
            {
                return;
            }

            // The entry's display text is converted to the genre filter id. The entry at index 0
            // is the one the constructor adds before the converter's genre strings, so the lists
            // stay aligned by position.
            GenreFilterPropertyName = StringContentSortAndFILTERLISTIDConverter.ConvertToFILTERLISTID(genreFilterList[index].GenreFilterString);
            newView = CollectionViewSource.GetDefaultView(ScheduleListViewControl.ItemsSource) as ListCollectionView;
            if (newView != null)
            {
                newView.Filter = ShowNormalListOnlyBargainsFilter;
                ScheduleListViewControl.ScrollIntoView(ScheduleListViewControl.SelectedItem);
            }
            SchedulePluginViewModel viewModel = this.DataContext as SchedulePluginViewModel;
            if (viewModel == null)
            {
                return;
            }

            if (viewModel.ScheduleCollection == null)
            {
                return;
            }

            SetScheduleDataListStatusDes();
        }

        /// <devdoc>
        ///     The handler for the "SelectionChanged" event of the "SheduleFilterComBox" combo box.
        /// </devdoc> 
        private void SheduleFilterComBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListCollectionView newView = null;
            int index = ScheduleFilterComBox.SelectedIndex;

            if (index < 0 || index > ScheduleFilterComBox.Items.Count - 1)
            {
                return;
            }
            // The order choice goes into NormalFilterTargetPropertyName, the same field
            // FilterListView sets for the reservation list, so whichever of the two runs last
            // decides that list's filter id.
            NormalFilterTargetPropertyName = StringContentSortAndFILTERLISTIDConverter.ConvertToFILTERLISTID(scheduleFilterList[index].ScheduleFilterString);

            // For entry 1 the device clock is read first. GetDeviceTime stores it in
            // _DeviceDateTime, falling back to the PC clock when there is no main device. The args
            // object built here is not read again.
            if (index == 1)
            {
                FilterPropertyArgs args = new FilterPropertyArgs()
                {
                    enPropertyID = FILTERLISTID.OBRINIX_ROW1_START_DATETIME_FILTER,
                    PropertyValue = String.Empty,
                };
                GetDeviceTime(args);
            }

            // As in the other handlers, setting the filter again also ends a detail search on the
            // reservation list.
            newView = CollectionViewSource.GetDefaultView(ScheduleListViewControl.ItemsSource) as ListCollectionView;
            if (newView != null)
            {
                newView.Filter = ShowNormalListOnlyBargainsFilter;
                ScheduleListViewControl.ScrollIntoView(ScheduleListViewControl.SelectedItem);
            }
            SchedulePluginViewModel viewModel = this.DataContext as SchedulePluginViewModel;
            if (viewModel == null)
            {
                return;
            }

            if (viewModel.ScheduleCollection == null)
            {
                return;
            }

            SetScheduleDataListStatusDes();

        }

        /// <devdoc>
        /// The handler for the "Executed" event of the ChangeGenreFilter command.
        /// ここでは、コンボボックスの選択状態を替える処理を行います。
        /// </devdoc>
        private void ChangeGenreFilter_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            int index = this.GenreFilterComBox.SelectedIndex;
            if (index < 0 || index > GenreFilterComBox.Items.Count - 1)
            {
                return;
            }
            // Steps the genre box forward and wraps. For example, with 5 entries, index 4 goes to
            // (4 + 1) % 5 = 0. The SelectionChanged handler then applies the new genre.
            this.GenreFilterComBox.SelectedIndex = (++index) % this.GenreFilterComBox.Items.Count;

        }

        /// <devdoc>
        /// The handler for the "Executed" event of the ChangeScheduleFilter command.
        /// ここでは、コンボボックスの選択状態を替える処理を行います。
        /// </devdoc>
        private void ChangeScheduleFilter_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            int index = this.ScheduleFilterComBox.SelectedIndex;
            if (index < 0 || index > ScheduleFilterComBox.Items.Count - 1)
            {
                return;
            }
            // Same stepping for the order box; the new index reaches
            // SheduleFilterComBox_SelectionChanged, which also reads the device clock when it
            // lands on entry 1.
            this.ScheduleFilterComBox.SelectedIndex = (++index) % this.ScheduleFilterComBox.Items.Count;
        }

        /// <summary>
        /// 現在のナビ項目インデックスを返す
        /// </summary>
        /// <returns>0:ジャンル指定,1:予約順,2:録画済順,3:検索,4:エラー</returns>
        public int GetCurrentNaviItemIndex()
        {
            // Starts from 0, the default result. The failed list (SelectIndex 1) gives 4 only when
            // the device manager enables both the schedule and the fail-record functions. The
            // reservation list gives 0 to 3 by its NormalFilterTargetPropertyName. Any other id, a
            // disabled schedule function or an exception leaves 0.
            int retIndex = 0;

            try
            {
                var IsEnableGlobalFunc = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.IsEnabledGlobalFunc;

                if (IsEnableGlobalFunc.schedule)
                {
                    // エラー番組表
                    if (SelectIndex == 1)
                    {
                        if (IsEnableGlobalFunc.failRecord)
                        {
                            retIndex = 4;
                        }
                    }
                    // 通常番組表
                    else
                    {
                        switch (NormalFilterTargetPropertyName)
                        {
                            // ジャンル検索
                            case FILTERLISTID.OBRINIX_GENRE1_1_FILTER:
                            case FILTERLISTID.OBRINIX_GENRE1_0_FILTER:
                                retIndex = 0;
                                break;

                            // 予約順
                            case FILTERLISTID.OBRINIX_ROW0_DATETIME_FILTER:
                            case FILTERLISTID.OBRINIX_ROW1_START_DATETIME_FILTER:
                                retIndex = 1;
                                break;

                            // 録画済み順
                            case FILTERLISTID.OBRINIX_ROW0_RECORDED_DATETIME_FILTER:
                            case FILTERLISTID.OBRINIX_ROW1_END_DATETIME_FILTER:
                                retIndex = 2;
                                break;

                            // 検索
                            case FILTERLISTID.OBRINIX_CONDITION_FILTER:
                            case FILTERLISTID.OBRINIX_CONDITION_RECORDED_FILTER:
                                retIndex = 3;
                                break;
                        }
                    }

                }

            }
            catch (Exception)
            {
                // 念のため落ちないようにのみ実装
            }

            return retIndex;
        }

        private void NormalListLoadingImage_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Both loading images share the one LoadingDataAnimation storyboard. Begin with
            // isControllable true keeps a controllable clock for each image, so Stop on one image
            // leaves the other running. When the resource is missing, nothing animates.
            if (TryFindResource("LoadingDataAnimation") == null)
            {
                return;
            }

            if (NormalListLoadingImage.Visibility == Visibility.Visible)
            {
                (TryFindResource("LoadingDataAnimation") as Storyboard).Begin(NormalListLoadingImage, true);
            }
            else
            {
                (TryFindResource("LoadingDataAnimation") as Storyboard).Stop(NormalListLoadingImage);
            }
        }

        private void ErrorLoadingImage_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (TryFindResource("LoadingDataAnimation") == null)
            {
                return;
            }

            if (ErrorLoadingImage.Visibility == Visibility.Visible)
            {
                (TryFindResource("LoadingDataAnimation") as Storyboard).Begin(ErrorLoadingImage, true);
            }
            else
            {
                (TryFindResource("LoadingDataAnimation") as Storyboard).Stop(ErrorLoadingImage);
            }
        }

        //デフォルトフォーカス用
        private void ScheduleListViewControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Hooks StatusChanged once the list has loaded, because the row containers that take
            // the focus exist only after generation. Each later ContainersGenerated status, after
            // any regeneration of the rows, moves the focus to the selected or first row again.
            ScheduleListViewControl.ItemContainerGenerator.StatusChanged += new EventHandler(ScheduleListItemContainerGenerator_StatusChanged);
        }

        //デフォルトフォーカス用
        private void ScheduleListItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
            if (ScheduleListViewControl.ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
            {
                setScheduleListDefaultFocus(ScheduleListViewControl);
            }
        }

        //デフォルトフォーカス用
        private void ScheduleErrorListView_Loaded(object sender, RoutedEventArgs e)
        {
            // Same hook for the failed list; each completed generation there moves the focus to
            // its selected or first row.
            ScheduleErrorListView.ItemContainerGenerator.StatusChanged += new EventHandler(ErrorListItemContainerGenerator_StatusChanged);
        }

        //デフォルトフォーカス用
        private void ErrorListItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
            if (ScheduleErrorListView.ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
            {
                setScheduleListDefaultFocus(ScheduleErrorListView);
            }
        }

        private void SchedulePluginView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            //サイズが1048未満なら、番組表フィルターを消す
            Visibility visible = (this.ActualWidth < 1048) ? Visibility.Collapsed : Visibility.Visible;

            // The order box's visibility serves as the test for both controls, because
            // DeviceFilterComBoxArrow and ScheduleFilterComBox are set together here.
            if (ScheduleFilterComBox.Visibility != visible)
            {
                DeviceFilterComBoxArrow.Visibility = visible;
                ScheduleFilterComBox.Visibility = visible;
            }

            // Below a width of 900, the two tab buttons shrink by 0.4 for each missing pixel. For
            // example, at a width of 800 they are 120 - 0.4 × 100 = 80 wide. At 900 or more they
            // are 120 wide.
            if (this.ActualWidth < 900)
            {
                //サイズが900を切ったらボタンサイズ調整をする
                NormalBtn.Width = 120 - 0.4 * (900 - this.ActualWidth);
                ErrorBtn.Width = 120 - 0.4 * (900 - this.ActualWidth);
            }
            else
            {
                NormalBtn.Width = 120;
                ErrorBtn.Width = 120;
            }

        }

        /// <summary>
        /// 可能録画を選択時の可能録画件数と可能録画保持
        /// </summary>
        /// <param name="selectedItems"></param>
        private void SetSelectedItemsCDC(List<ObrinixRecordingSchedule> selectedItems)
        {
            SchedulePluginViewModel viewModel = this.DataContext as SchedulePluginViewModel;

            if (viewModel != null)
            {
                // Sums the duration and estimated size of the selected reservations. The size is
                // multiplied by 1024 and then formatted by SizeToString with base 1024. The
                // duration goes through GenerateDuration, which reads it as seconds. An empty list
                // gives count 0, "00 時間 00 分" and the formatted zero size.
                int duration = 0;
                double estimatedSize = 0;
                for (int i = 0; i < selectedItems.Count; i++)
                {
                    duration += selectedItems[i].RecordingSchedule.duration;
                    estimatedSize += Convert.ToDouble(selectedItems[i].RecordingSchedule.estimatedSize * 1024); ;
                }
                viewModel.SeletedScheduleCount = selectedItems.Count;
                viewModel.SeletedScheduleDuration = GenerateDuration(duration);
                viewModel.SeletedScheduleContainerSize = Obrinix.Presentation.ComDef.FileSizeUtility.SizeToString(estimatedSize, 1024);
            }

        }

        /// <summary>
        /// 録画失敗を選択時の可能録画件数と可能録画保持
        /// </summary>
        /// <param name="selectedItems"></param>
        private void SetSelectedItemsCDC(List<ObrinixFailRecord> selectedItems)
        {
            SchedulePluginViewModel viewModel = this.DataContext as SchedulePluginViewModel;

            if (viewModel != null)
            {
                int duration = 0;
                for (int i = 0; i < selectedItems.Count; i++)
                {
                    duration += selectedItems[i].FailRecord.scheduledDuration;
                }
                // For the failed list, only the selection count is set on the view model.
                viewModel.SeletedErrorScheduleCount = selectedItems.Count;
            }
        }

        /// <summary>
        /// 番組表予約情報を時間と分に変換
        /// </summary>
        /// <param name="duration"></param>
        /// <returns></returns>
        public static string GenerateDuration(int duration)
        {
            // Splits seconds into hours and minutes, drops the leftover seconds, and pads each
            // part to two digits. For example, 3725 gives 3725 / 3600 = 1 hour and (3725 % 3600) /
            // 60 = 2 minutes, so "01 時間 02 分". Hours of 100 or more are written in full.
            int total = duration;
            //時
            int hour = total / 3600;
            //分
            int minute = (total % 3600) / 60;
            string hourString = hour.ToString();
            string minuteString = minute.ToString();
            //秒は1分未満は使用しない、切り捨て

            if (minute < 10)
            {
                minuteString = "0" + minuteString.ToString();
            }
            if (hour < 10)
            {
                hourString = "0" + hourString.ToString();
            }
            return string.Format("{0} 時間 {1} 分", hourString, minuteString);
        }

        /// <summary>
        /// 実行中のリフレッシュ番組Watch
        /// </summary>
        private System.Windows.Threading.DispatcherTimer refreshScheduleWatchTimer
        {
            get
            {
                // The timer is created once, on first use, with a 2.5 second interval and the tick
                // handler. Later reads return the same timer, so every Start and Stop acts on that
                // one timer.
                if (_refreshScheduleWatchTimer == null)
                {
                    try
                    {
                        _refreshScheduleWatchTimer = new System.Windows.Threading.DispatcherTimer();
                        _refreshScheduleWatchTimer.Interval = TimeSpan.FromSeconds(2.5);
                        _refreshScheduleWatchTimer.Tick += new EventHandler(refreshScheduleWatchTimer_Tick);
                    }
                    catch (Exception)
                    {
                    }
                }
                return _refreshScheduleWatchTimer;
            }
        }

        /// <summary>
        /// リフレッシュ番組画像
        /// </summary>
        private Image refreshScheduleImage
        {
            get
            {
                // Found in RefreshButton's visual tree and cached once found. While the button has
                // no Image child yet, the value stays null and the search runs again on the next
                // read.
                if (_refreshScheduleImage == null)
                {
                    try
                    {
                        _refreshScheduleImage = VisualTreeUtilities.FindVisualChild<Image>(RefreshButton);
                    }
                    catch (Exception)
                    {
                    }
                }
                return _refreshScheduleImage;
            }
        }

        /// <summary>
        /// リフレッシュ番組アニメーション
        /// </summary>
        private Storyboard refreshScheduleImageAnimation
        {
            get
            {
                if (_refreshScheduleImageAnimation == null)
                {
                    try
                    {
                        // FindResource throws when the resource is missing; the exception is
                        // swallowed and the field stays null, so the lookup is tried again on the
                        // next read.
                        _refreshScheduleImageAnimation = (Storyboard)FindResource("RefreshImageAnimation");
                    }
                    catch (Exception)
                    {
                    }
                }
                return _refreshScheduleImageAnimation;
            }
        }

        /// <summary>
        /// リフレッシュ押下時のイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RefreshButton_Click(object sender, RoutedEventArgs e)
        {
            ExecuteRefreshCommand();
        }

        internal void ExecuteRefreshCommand()
        {
            // The spinner starts before the view model is checked, so it also spins when no
            // SchedulePluginViewModel is bound. The watch timer then stops it after two idle
            // ticks.
            StartRefreshScheduleImageAnimation();   //アニメーション開始
            SchedulePluginViewModel viewModel = this.DataContext as SchedulePluginViewModel;
            if (viewModel != null)
            {
                try
                {
                    DeviceService targetDevice = null;
                    // A single device is chosen only when a device filter item is stored and its
                    // DeviceId is non-empty; it is the device whose Properties.Id matches.
                    // Otherwise targetDevice is passed to RefreshData as null.
                    if (_deviceFilterSelectedItem != null && !string.IsNullOrEmpty(_deviceFilterSelectedItem.DeviceId))
                    {
                        var devices = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.AllDeviceCollection;
                        targetDevice = devices.FindMatched(d => d.Properties != null && d.Properties.Id == _deviceFilterSelectedItem.DeviceId);
                    }
                    viewModel.RefreshData(UPDATESERVICE.VNTSRV_LOCAL_RECORDED, targetDevice);
                }
                catch (Exception err)
                {
                    // Exceptions from the device lookup or the reload are logged and not rethrown.
                    // The spinner keeps running until the watch timer stops it.
                    LogUtil.WriteInfo(string.Format("[SchedulePluginView] RefreshButton_Click() Exception! {0}", err));
                }
            }
        }

        /// <summary>
        /// スケジュール更新中かどうか確認する
        /// </summary>
        /// <returns></returns>
        private bool isUpdatingScheduleServices()
        {
            // 更新中または失敗中の機器があるか確認する
            bool isUpdating = false;
            string tipText = null;
            // A device counts as updating when its schedule service is absent, is updating, or has
            // a nonzero failure count, or when its fail-record service exists and is updating. The
            // names of such devices follow a header line, one per line. When none is updating,
            // tipText stays null and the tooltip text is set to null.
            foreach (DeviceService device in ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.CurrentScheduleSupportDeviceCollection)
            {
                // 録画予約未取得の場合、通常録画予約あるいはエラー録画予約のServiceがnullの場合は更新中とする（予約未取得で録画中になる事を防ぐ）
                if (device.RecordingScheduleService == null || device.RecordingScheduleService.IsUpdating || device.RecordingScheduleService.NumberOfUpdatingFailures != 0 ||
                   (device.FailRecordingService != null && device.FailRecordingService.IsUpdating))
                {
                    isUpdating = true;
                    if (string.IsNullOrEmpty(tipText))
                    {
                        tipText = "取得中の機器\n";
                    }
                    else
                    {
                        tipText += "\n";
                    }
                    tipText += device.Properties.Name;
                }
            }

            // 処理中の番組表取得デバイスをTooltipに設定する
            SchedulePluginViewModel viewModel = this.DataContext as SchedulePluginViewModel;
            if (viewModel != null)
            {
                viewModel.RefreshButtonTooTipTetxt = tipText;
            }

            return isUpdating;
        }

        /// <summary>
        /// リフレッシュ番組表画像アニメーション開始
        /// </summary>
        public void StartRefreshScheduleImageAnimation()
        {
            using (var inout = new MethodInOut("[refresh] StartRefreshScheduleImageAnimation()"))
            {
                // Does nothing when the spinner is already running; otherwise it begins the
                // animation on the refresh image.
                startRefreshScheduleImageAnimation();

                // アニメーションが停止しないので仕様変更（常に機器の更新を確認しアニメーションの停止タイミングを調整する）
                if (refreshScheduleWatchTimer.IsEnabled)
                {
                    // 処理を実行中なら一度リセットして改めて1セット（→2.5s開始）する
                    refreshScheduleWatchTimer.Stop();
                    // Stopping the running timer and starting it again below resets its 2.5 second
                    // wait. This call only refreshes the tooltip; its result is not used.
                    isUpdatingScheduleServices();
                }
                beforeUpdatingScheduleServices = true;     // 更新リクエスト送信直後は、まだServiceがIsUpdatingになっていないので、無条件にtrueにしておく
                refreshScheduleWatchTimer.Start();

                inout.Result("");
            }
        }

        /// <summary>
        /// 番組表更新タイマ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void refreshScheduleWatchTimer_Tick(object sender, EventArgs e)
        {
            using (var inout = new MethodInOut("[refresh] refreshScheduleWatchTimer_Tick()"))
            {
                // The timer stops only after two ticks in a row find no device updating. Trace: a
                // refresh at 0 s sets beforeUpdatingScheduleServices to true. At 2.5 s nothing is
                // updating, but the previous state is true, so the tick only records false. At 5 s
                // still nothing is updating, so the timer and the spinner stop. A tick that sees
                // an update restarts a stopped spinner and resets the count.
                bool isUpdating = isUpdatingScheduleServices();
                if (isUpdating)
                {
                    // 更新中の場合に、
                    if (!isRunningRefreshScheduleImageAnimation)
                    {
                        // アニメーション未開始の場合、開始する
                        startRefreshScheduleImageAnimation();
                    }
                }
                else
                {
                    // 更新されていない場合で、
                    if (!beforeUpdatingScheduleServices)
                    {
                        // 2回以上未更新であれば、更新完了するので処理を終了する
                        inout.Info("Timer.Stop");
                        refreshScheduleWatchTimer.Stop();

                        // アニメーションを停止する
                        stopRefreshScheduleImageAnimation();
                    }
                    // 次回のタイマ実行後も未更新であれば、2回連続であるので、更新完了とみなし、タイマを停止する
                }
                beforeUpdatingScheduleServices = isUpdating;     // 現在の状態を前回状態にしておく

                inout.Result("");
            }
        }

        /// <summary>
        /// リフレッシュ番組表画像のアニメーション開始
        /// </summary>
        private void startRefreshScheduleImageAnimation()
        {
            using (var inout = new MethodInOut("[refresh] startRefreshScheduleImageAnimation()"))
            {
                try
                {

                    // The flag keeps Begin from running twice on the image. It is set only after
                    // Begin returns, so a missing image, or a missing storyboard that makes Begin
                    // throw into the catch, leaves it false; a later start or an updating tick
                    // then tries again.
                    if (!isRunningRefreshScheduleImageAnimation)
                    {
                        if (refreshScheduleImage != null)
                        {
                            inout.Info("Animation.Begin");
                            refreshScheduleImageAnimation.Begin(refreshScheduleImage, true);
                            isRunningRefreshScheduleImageAnimation = true;
                        }
                    }
                }
                catch (Exception)
                {
                }

                inout.Result("");
            }
        }

        /// <summary>
        /// リフレッシュ番組表画像のアニメーションを停止する
        /// </summary>
        private void stopRefreshScheduleImageAnimation()
        {
            using (var inout = new MethodInOut("[refresh] stopRefreshScheduleImageAnimation()"))
            {
                if (isRunningRefreshScheduleImageAnimation)
                {
                    // The flag is cleared even when the image or the storyboard could not be
                    // found, so the next start calls Begin afresh.
                    if (refreshScheduleImage != null && refreshScheduleImageAnimation != null)
                    {
                        inout.Info("Animation.Stop");
                        refreshScheduleImageAnimation.Stop(refreshScheduleImage);
                    }
                    isRunningRefreshScheduleImageAnimation = false;     // 停止とみなす
                }

                inout.Result("");
            }
        }
        /// <summary>
        /// エラー候補番組表の機器フィルター名に
        /// 前回、機器フィルター選択中の機器を取得し
        /// 機器フィルターに設定をします。
        /// </summary>
        public void SetErrroDeviceFilterSelectedIndex()
        {
            // Same restore as SetDeviceFilterSelectedIndex, for the failed list: the stored item
            // is matched with Equals, with index 0 taken when nothing is stored or it is no longer
            // present.
            if (_errorDeviceFilterSelectedItem == null)
            {
                ErrorDeviceFilterComBox.SelectedIndex = 0;
            }
            else
            {
                bool isFind = false;
                for (int i = 0; i < ErrorDeviceFilterComBox.Items.Count; i++)
                {
                    if (_errorDeviceFilterSelectedItem.Equals(ErrorDeviceFilterComBox.Items[i]))
                    {
                        ErrorDeviceFilterComBox.SelectedIndex = i;
                        isFind = true;
                        break;
                    }
                }

                if (isFind == false)
                {
                    ErrorDeviceFilterComBox.SelectedIndex = 0;
                }
            }
        }

        /// <devdoc>
        ///     The handler for the "SelectionChanged" event of the "ErrorDeviceFilterComBox" combo box.
        /// </devdoc> 
        private void ErrorDeviceFilterComBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DeviceFilterItem item = ErrorDeviceFilterComBox.SelectedItem as DeviceFilterItem;
            if (item == null)
            {
                return;
            }

            // The stored item is read back by SetErrroDeviceFilterSelectedIndex; the failed list
            // gets its own device choice, apart from the reservation list's.
            _currentErrorFilterDeviceID = item.DeviceId;
            _errorDeviceFilterSelectedItem = item;

            ListCollectionView newView = CollectionViewSource.GetDefaultView(ScheduleErrorListView.ItemsSource) as ListCollectionView;
            if (newView != null)
            {
                newView.Filter = ShowErrorListOnlyBargainsFilter;
                if (ScheduleErrorListView.Items.IndexOf(ScheduleErrorListView.SelectedItem) < ScheduleErrorListView.Items.Count)
                {
                    ScheduleErrorListView.ScrollIntoView(ScheduleErrorListView.SelectedItem);
                }
            }

            SchedulePluginViewModel viewModel = this.DataContext as SchedulePluginViewModel;
            if (viewModel == null)
            {
                return;
            }

            // The redraw needs the failed-record collection, not the schedule collection the
            // reservation handlers check.
            if (viewModel.FailRecordCollection == null)
            {
                return;
            }
            SetErrorDataListDes();
        }

        /// <devdoc>
        /// The handler for the "Executed" event of the ChangeErrorDeviceFilter command.
        /// ここでは、コンボボックスの選択状態を替える処理を行います。
        /// </devdoc>
        private void ChangeErrorDeviceFilter_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (ErrorDeviceFilterComBox.Items.Count == 0)
            {
                return;
            }
            int index = this.ErrorDeviceFilterComBox.SelectedIndex;
            if (index < 0 || index >= this.ErrorDeviceFilterComBox.Items.Count)
            {
                return;
            }
            // Wraps like the reservation device filter. For example, with 2 items at index 1, (2 +
            // 2) % 2 gives 0.
            this.ErrorDeviceFilterComBox.SelectedIndex = (++index + this.ErrorDeviceFilterComBox.Items.Count) % this.ErrorDeviceFilterComBox.Items.Count;
            _errorDeviceFilterSelectedItem = ErrorDeviceFilterComBox.Items[ErrorDeviceFilterComBox.SelectedIndex] as DeviceFilterItem;
        }

        /// <summary>
        /// Holds a genre id until the condition box makes its first selection, after which
        /// ConditionFilterComBox_SelectionChanged sets one of its three ids.
        /// </summary>
        private FILTERLISTID _ConditionFilterTargetPropertyName = FILTERLISTID.OBRINIX_GENRE0_1_FILTER;

        /// <summary>
        /// 検索フィルター変更
        /// </summary>
        public FILTERLISTID ConditionFilterTargetPropertyName
        {
            get { return _ConditionFilterTargetPropertyName; }
            set { _ConditionFilterTargetPropertyName = value; }
        }

        /// <summary>
        /// The handler for the "Executed" event of the ChangeConditionFilter command.
        /// ここでは、コンボボックスの選択状態を替える処理を行います。
        /// </summary>
        private void ChangeConditionFilter_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Steps the condition box forward and wraps to 0 after the last entry. Nothing happens
            // when the box is empty or has no selection.
            if (0 < ConditionFilterComBox.Items.Count)
            {
                int index = ConditionFilterComBox.SelectedIndex;
                if (0 <= index && index < ConditionFilterComBox.Items.Count)
                {
                    ConditionFilterComBox.SelectedIndex = (++index) % ConditionFilterComBox.Items.Count;
                }
            }
        }

        /// <summary>
        /// 検索フィルター読込
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ConditionFilterComBox_Loaded(object sender, RoutedEventArgs e)
        {
            if (ConditionFilterComBox != null)
            {
                // The three entries are added only while the list is empty, so a later Loaded
                // event does not add them twice. Each load resets the selection to the first
                // entry.
                if (conditionFilterList.Count == 0)
                {
                    conditionFilterList.Add(new ConditionFilterItem(GetString.GetResourceFromResourceDictionary("W_G_COMMON_FILTER_01")));
                    conditionFilterList.Add(new ConditionFilterItem(GetString.GetResourceFromResourceDictionary("W_G_COMMON_SCHEDULE_07")));
                    conditionFilterList.Add(new ConditionFilterItem(GetString.GetResourceFromResourceDictionary("W_G_COMMON_SCHEDULE_08")));
                }
                ConditionFilterComBox.ItemsSource = conditionFilterList;
                ConditionFilterComBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// 検索フィルター変更
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ConditionFilterComBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = ConditionFilterComBox.SelectedIndex;

            if (index < 0 || ConditionFilterComBox.Items.Count <= index)
            {
                return;
            }

            // Entries map to ids by position, so a change in the order of the three entries added
            // in ConditionFilterComBox_Loaded must be matched here.
            switch (ConditionFilterComBox.SelectedIndex)
            {
                case 0:
                    ConditionFilterTargetPropertyName = FILTERLISTID.OBRINIX_ROW0_DATETIME_FILTER;   // 放送日（新しい順）
                    break;
                case 1:
                    ConditionFilterTargetPropertyName = FILTERLISTID.OBRINIX_RECORDED_FILTER_VALUE_DATETIME;// 録画日（新しい順） 
                    break;
                case 2:
                    ConditionFilterTargetPropertyName = FILTERLISTID.OBRINIX_TITLE_RECORDED_FILTER;// タイトル照合済み
                    break;
            }

            ListCollectionView newView = CollectionViewSource.GetDefaultView(ScheduleListViewControl.ItemsSource) as ListCollectionView;
            if (newView != null)
            {
                // The filter is set on the schedule list view, not on a separate condition list,
                // so the condition choice applies with the other filters of that view.
                newView.Filter = ShowNormalListOnlyBargainsFilter;
                ScheduleListViewControl.ScrollIntoView(ScheduleListViewControl.SelectedItem);
            }

            // The status text is redrawn only when a view model with a schedule collection is
            // bound. The filter change above takes effect either way.
            SchedulePluginViewModel viewModel = this.DataContext as SchedulePluginViewModel;
            if (viewModel != null)
            {
                if (viewModel.ScheduleCollection != null)
                {
                    SetScheduleDataListStatusDes();
                }
            }
        }
    }
}
