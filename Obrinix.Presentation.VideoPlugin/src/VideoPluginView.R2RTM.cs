/*
 * Handles the video list's keyboard focus, right-click menu placement, switching between grouped
 * and ungrouped list display, the refresh button's spinning image, and the condition filter.
 * Grouping builds or reuses mRealDatasource, filters and sorts it on a worker thread, then sets it
 * as ItemsSource on the UI thread and restores the selection from each record's IsSelected flag.
 * Refresh starts a storyboard and a 2.5-second DispatcherTimer that polls every current device's
 * title service. The timer stops only after two consecutive polls find nothing updating. Several
 * flags link calls made at different times: isMoveToVideoList, fromSetDefaultFocus,
 * beforeUpdatingTitleServices and isRunningRefreshVideoImageAnimation.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Common.Utility;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.UISharedControl;
using Obrinix.Presentation.ScheduleDialog;

namespace Obrinix.Presentation.VideoPlugin
{
    public partial class VideoPluginView : UserControl
    {
        #region 5way
        /// <summary>
        /// A new list is built on every call. Each entry pairs two consecutive integers with a
        /// control, in a fixed order: the video list, the five command buttons, and then the four
        /// filter combo boxes.
        /// </summary>
        public List<ObrinixFocusElement> GetFiveWayFocusElementsList()
        {
            return new List<ObrinixFocusElement>()
                       {
                          new ObrinixFocusElement(0, 1, MainVideoListViewControl),
                          new ObrinixFocusElement(1, 2, PlayButton),
                          new ObrinixFocusElement(2, 3, HDDOutButton),
                          new ObrinixFocusElement(3, 4, BDDVDOutButton),
                          new ObrinixFocusElement(4, 5, DeleteButton),
                          new ObrinixFocusElement(5, 6, VideoInformationCommandButton),
                          new ObrinixFocusElement(6, 7, DeviceFilterComBox),
                          new ObrinixFocusElement(7, 8, ConditionFilterComBox),
                          new ObrinixFocusElement(8, 9, GenreFilterComBox),
                          new ObrinixFocusElement(9, 10, VideoFilterComBox) 
                       };
        }

        /// <summary>
        /// 録画一覧にフォーカスをあてる
        /// </summary>
        /// <param name="listview"></param>
        public void setVideoListDefaultFoucus(ListView listview)
        {
            // ListViewItem_Onloaded reads this flag while containers are being realized. It can
            // call back into this method and clears the flag once the first or selected item has
            // loaded.
            isMoveToVideoList = true; // 録画一覧へフォーカスをあてることを示すフラグ

            // 録画一覧表示件数が0件の場合
            if (MainVideoListViewControl.Items.Count <= 0)
            {
                // With an empty list, neither branch below runs because both require at least one
                // item. Focus goes to the video filter combo box and the flag stays set.
                Keyboard.Focus(VideoFilterComBox);
            }
            #region 1.06 InRelease Test#682:録画一覧の移動フォーカスが前回選択した位置になっていない

            // 前回の選択情報がない場合
            if (MainVideoListViewControl.Items.Count > 0 && MainVideoListViewControl.SelectedItems.Count == 0)
            {
                // Deferred to Background priority so pending layout and container generation can
                // run first. Without the deferral, ContainerFromIndex may return null for an item
                // that is not yet realized.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(()=>
                {
                    int itemIndex = 0;
                    ListviewItemWithIsPressed item = MainVideoListViewControl.ItemContainerGenerator.ContainerFromIndex(itemIndex) as ListviewItemWithIsPressed;

                    // Scrolling realizes the first container. If it was still null, nothing is
                    // focused in this pass, but that container's Loaded event reaches
                    // ListViewItem_Onloaded while isMoveToVideoList is still true, which can call
                    // back here.
                    MainVideoListViewControl.ScrollIntoView(MainVideoListViewControl.Items[0]);

                    if (item != null)
                    {
                        // The container is explicitly deselected before it takes keyboard focus,
                        // so focus lands on the first row without selecting it.
                        item.IsSelected = false;
                        Keyboard.Focus(item);
                        // Detaching with a new delegate works because delegate equality compares
                        // the target and the method. The handler is removed only when a container
                        // was found.
                        MainVideoListViewControl.ItemContainerGenerator.StatusChanged -= new EventHandler(ItemContainerGenerator_StatusChanged);
                    }
                }));
            }
            else if (MainVideoListViewControl.Items.Count > 0 && MainVideoListViewControl.SelectedItems.Count > 0) // 前回の録画選択情報がある場合
            {
                // Picks the last entry of SelectedItems, not the lowest list index. For example,
                // with three selected records the index is 2, the last one in SelectedItems order.
                int itemIndex = MainVideoListViewControl.SelectedItems.Count - 1; //録画一覧選択順 01

                if (itemIndex < 0)
                {
                    return;
                }

                // ContainerFromItem returns null for a record whose row is not realized, such as
                // one scrolled out of a virtualized view. In that case no focus is set and the
                // flags are left unchanged.
                ListviewItemWithIsPressed item = MainVideoListViewControl.ItemContainerGenerator.ContainerFromItem(MainVideoListViewControl.SelectedItems[itemIndex]) as ListviewItemWithIsPressed;

                if (item != null)
                {
                    // Set just before focusing so that OnGotKeyboardFocus swallows the focus event
                    // this call produces.
                    fromSetDefaultFocus = true; //#911 for FiveWayKeyController.EventRouter
                    Keyboard.Focus(item);
                }
            }

            #endregion 1.06 InRelease Test#682:録画一覧の移動フォーカスが前回選択した位置になっていない
        }

        /// <summary>
        /// Acts as a one-shot filter. Only the first focus event after fromSetDefaultFocus was set
        /// is marked handled and kept from the base class. Every later event passes through
        /// normally.
        /// </summary>
        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {

            if (fromSetDefaultFocus)
            {
                fromSetDefaultFocus = false;
                e.Handled = true;
                return;
            }

            base.OnGotKeyboardFocus(e);
        }

        /// <summary>
        /// For Release-R2-971 ニュー画面の右クリック項目「#まで削除する」がサイズが小さいウィーンドウだったら画面の下に出ています。#3418
        /// </summary>
        /// <param name="popupSize"></param>
        /// <param name="targetSize"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        private CustomPopupPlacement[] SetContextMenuLocation(Size popupSize, Size targetSize, Point offset)
        {
            // Has the signature of a CustomPopupPlacementCallback and returns a single placement.
            // The popup therefore has only the point from GetMenuPosition to use, with vertical as
            // its primary axis.
            CustomPopupPlacement popPos;

            Point point = GetMenuPosition(popupSize);

            popPos = new CustomPopupPlacement(point, PopupPrimaryAxis.Vertical);
            CustomPopupPlacement[] ttplaces = new CustomPopupPlacement[] { popPos };

            return ttplaces;
        }

        /// <summary>
        /// 获取右键菜单的位置
        /// </summary>
        /// <param name="popupSize"></param>
        /// <returns></returns>
        private Point GetMenuPosition(Size popupSize)
        {
            // GetCursorPos gives the cursor's screen position in device pixels. Mouse.GetPosition
            // below gives the position relative to the list in device-independent units.
            POINT p = new POINT(0, 0);
            NativeMethods.GetCursorPos(out p);

            //   For Issue#3420 A-990 ニュー画面の右クリック項目「選択項目を削除する」がサイズ小さいウィーンドウだったら画面の下に出ています。指定した位置と全然違いました
            //   960屏的情况下第一次也是按照1440的缩放比处理，所以需要动态获取缩放比，并计算坐标。
            var dpi = PresentationSource.FromVisual(System.Windows.Application.Current.MainWindow).CompositionTarget.TransformToDevice;
            // The returned point is relative to the list control, not to the screen.
            Point pos = Mouse.GetPosition(MainVideoListViewControl);

            //当鼠标处于最下边的位置时，这样绘制菜单总是超出边界
            if (p.Y + popupSize.Height > SystemParameters.PrimaryScreenHeight * dpi.M22)
            {
                pos.Y -= popupSize.Height / dpi.M22;
            }

            // Both coordinates are scaled to pixels after any upward shift, so the shift is
            // applied in device-independent units.
            pos.Y *= dpi.M22;
            pos.X *= dpi.M11;
            return pos;
        }

        /// <summary>
        /// Starts or stops the LoadingDataAnimation storyboard on VideoLoadingImage. The check uses
        /// the image's own Visibility, not the sender or the event values. A missing resource makes
        /// the handler do nothing.
        /// </summary>
        private void Image_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.TryFindResource("LoadingDataAnimation") == null)
            {
                return;
            }

            if (VideoLoadingImage.Visibility == Visibility.Visible)
            {
                ((Storyboard)this.TryFindResource("LoadingDataAnimation")).Begin(VideoLoadingImage, true);
            }
            else
            {
                ((Storyboard)this.TryFindResource("LoadingDataAnimation")).Stop(VideoLoadingImage);
            }
        }

        /// <summary>
        /// Maps the current device filter to an index from 0 to 5. Grouped and ungrouped IDs share
        /// an index. TIMESHIFTMANAGER has no grouped variant, and any other value falls back to 0,
        /// the same as DEVICEALL.
        /// </summary>
        public int GetCurrentNaviItemIndex()
        {
            switch (FilterTargetPropertyName)
            {
                case FILTERLISTID.DEVICEALL:
                case FILTERLISTID.GROUP_DEVICEALL:
                    return 0;
                case FILTERLISTID.HDD:
                case FILTERLISTID.GROUP_HDD:
                    return 1;
                case FILTERLISTID.DVD:
                case FILTERLISTID.GROUP_DVD:
                    return 2;
                case FILTERLISTID.BD:
                case FILTERLISTID.GROUP_BD:
                    return 3;
                case FILTERLISTID.IMPORTED:
                case FILTERLISTID.GROUP_IMPORTED:
                    return 4;
                case FILTERLISTID.TIMESHIFTMANAGER:
                    return 5;
                default:
                    return 0;
            }
        }

        #region set List Group
        /// <summary>
        /// Does nothing unless group mode is on and the DataContext is a VideoPluginViewModel. The
        /// keyword refresh runs on the calling thread. Filtering and sorting run on a new thread,
        /// and the results are applied back on the UI thread.
        /// </summary>
        private void VideoCollectionUpdateForGroup()
        {
            //If for VideoGroup Mode
            if (GroupToggleBtn.IsChecked == true)
            {
                ThreadStart GroupThreadStart = null;
                VideoPluginViewModel viewmode = this.DataContext as VideoPluginViewModel;
                if (viewmode != null)
                {
                    if(mRealDatasource == null)
                    {
                        mRealDatasource = new VideoListGroupDataSource(MainVideoListViewControl, viewmode.VideoCollection);
                    }
                    else
                    {
                        // When the data source is reused, its record list is replaced with a
                        // ToList snapshot of the current VideoCollection, so the worker iterates a
                        // separate list.
                        mRealDatasource.mRecordList = viewmode.VideoCollection.ToList();
                    }

                    // Runs synchronously, before the worker thread starts, so keywords are current
                    // when FilterBy and SortBy use them.
                    mRealDatasource.RefreshKeywordsForGroup();   
                    //タイトルリストのアイテムが多いので、Jobの中で処理を行う             
                    if (GroupThreadStart == null)
                    {
                        // The delegate captures viewmode and reads mRealDatasource and
                        // _VideoSortInfo when it runs on the worker, not when it is created.
                        GroupThreadStart = delegate
                        {
                            //クリティカル対応
                            OBRINIXUtil.SetCurrentThreadCultureInfo();
                            //From CreateGroupSortDataSource
                            ObservableCollection<ObrinixRecord> mRecordAfterFilted = new ObservableCollection<ObrinixRecord>();
                            foreach (ObrinixRecord record_temp in mRealDatasource.mRecordList)
                            {
                                // Only records accepted by ShowOnlyBargainsFilter reach FilterBy.
                                // If none pass, FilterBy receives an empty collection.
                                if (ShowOnlyBargainsFilter(record_temp))
                                {
                                    mRecordAfterFilted.Add(record_temp);
                                }
                            }

                            mRealDatasource.FilterBy(mRecordAfterFilted);
                            // Sorts with whatever key and mode _VideoSortInfo holds at the moment
                            // the worker reaches this line.
                            mRealDatasource.SortBy(_VideoSortInfo.sortKey, _VideoSortInfo.sortMode);
                            // Invoke blocks the worker until the UI thread runs this delegate at
                            // Background priority. ItemsSource and SelectedItems may only be
                            // touched on the UI thread.
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                //After Process
                                MainVideoListViewControl.ItemsSource = mRealDatasource.mVideoListDataSource;
                                RefreshDataSourceCurrentCount();


                                //Add Selected Item
                                foreach (ObrinixRecord record in viewmode.VideoCollection)
                                {
                                    // Replacing ItemsSource loses the list's selection, so it is
                                    // rebuilt from each record's IsSelected flag. The Contains
                                    // check keeps a record from being added twice.
                                    if (record.IsSelected && !MainVideoListViewControl.SelectedItems.Contains(record))
                                    {
                                        MainVideoListViewControl.SelectedItems.Add(record);
                                    }
                                }
                            }), DispatcherPriority.Background);
                        };
                    }

                    // A new Thread is created and started on every call. It is a foreground
                    // thread, because IsBackground is never set.
                    Thread GroupingThread = new Thread(GroupThreadStart);
                    GroupingThread.Start();
                }
            }
        }
        #endregion

        #region set Genre Color
        /// <summary>
        /// Saves group mode as the startup mode, restyles the scrollbar, then builds the grouped
        /// source synchronously. Assigning ItemsSource directly replaces any binding on it.
        /// </summary>
        private void ToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            ProgramInfoSaver.Instance.SetVideoPluginStartupMode(true);
            VideoPluginViewModel viewmode = this.DataContext as VideoPluginViewModel;

            SetVerticalScrollBarStyle(true);

            if (viewmode != null)
            {
                if (mRealDatasource == null)
                {
                    mRealDatasource = new VideoListGroupDataSource(MainVideoListViewControl, viewmode.VideoCollection);
                }
                else
                {
                    mRealDatasource.mRecordList = viewmode.VideoCollection.ToList();
                }

                // GroupByKeywords must run before CreateRealGroupDataSource, because the list
                // shows mVideoListDataSource, the result of the second call.
                mRealDatasource.GroupByKeywords();
                mRealDatasource.CreateRealGroupDataSource();
                MainVideoListViewControl.ItemsSource = mRealDatasource.mVideoListDataSource;

                // Re-runs the device and genre filters with null arguments so the current filter
                // choices apply to the newly assigned source. Both handlers must therefore accept
                // null sender and args.
                DeviceFilterComBox_SelectionChanged(null, null);
                GenreFilterComBox_SelectionChanged(null, null);
            }
        }
        private void ToggleButton_Unchecked(object sender, RoutedEventArgs e)
        {
            // The reverse of ToggleButton_Checked. Records are reset, a one-shot sort handler is
            // attached, and the ItemsSource binding to VideoCollection is restored.
            ProgramInfoSaver.Instance.SetVideoPluginStartupMode(false);
            VideoPluginViewModel viewmode = this.DataContext as VideoPluginViewModel;

            SetVerticalScrollBarStyle(false);
            //重置下ItemType，否则切换回未归组时缩略图不正确，此处仅重置ItemType=Normal，其他的类型会在下面的转换器中重新计算
            if (viewmode != null)
            {
                // resetting ObrinixRecord.ItemType
                for (int i = 0; i < viewmode.VideoCollection.Count; i++)
                {
                    viewmode.VideoCollection[i].ItemType = VideoItemType.Normal;
                    // Visibility is reset as well, so records hidden while grouped appear again in
                    // the flat list.
                    viewmode.VideoCollection[i].ItemVisibility = Visibility.Visible;
                }

                // check whether we should execute SortBy
                MainVideoListViewControl.ItemContainerGenerator.StatusChanged += new EventHandler(ItemContainerGenerator_StatusChanged_ForUngrouped);

                #region ForUnGroup
                // The path is resolved against the DataContext. This replaces the grouped
                // ItemsSource that ToggleButton_Checked assigned directly.
                Binding bind = new Binding("VideoCollection");
                MainVideoListViewControl.SetBinding(ItemsControl.ItemsSourceProperty, bind);
                #endregion

                DeviceFilterComBox_SelectionChanged(null, null);
                GenreFilterComBox_SelectionChanged(null, null);
            }
        }

        /// <summary>显示为Group为灰黑色设置，显示未归组时则正常色设置。</summary>
        /// <param name="isGroupMode"></param>
        private void SetVerticalScrollBarStyle(bool isGroupMode)
        {
            //RefreshData 后 MainVideoListViewControl.ItemsSource仍然是一个null, 此时Style都不对
            //Group->UnGroup, MainVideoListViewControl.ItemsSource是正常的一个ObservableCollection<ObrinixRecord>
            ScrollBar vertical = VisualTreeUtilities.FindVisualChildByName(MainVideoListViewControl, "PART_VerticalScrollBar") as ScrollBar;
            if(vertical != null)
            {
                if (isGroupMode)
                {
                    vertical.Style = this.FindResource("VideoScheduleScrollBarStyleForVideoGroup") as Style;
                }
                else
                {
                    vertical.Style = this.FindResource("VideoScheduleScrollBarStyle") as Style;
                }
            }
        }

        /// <summary>
        /// Runs once per ungroup. It detaches itself first, then re-sorts the default view of the
        /// restored collection with the saved sort key and mode. Nothing is sorted unless that view
        /// is a ListCollectionView.
        /// </summary>
        private void ItemContainerGenerator_StatusChanged_ForUngrouped(object sender, EventArgs e)
        {
            // remove the event handler
            MainVideoListViewControl.ItemContainerGenerator.StatusChanged -= new EventHandler(ItemContainerGenerator_StatusChanged_ForUngrouped);

            //For Release-R2-1331 運動速報 - 録画一覧要求から日本代表は最後の位置ではなくて、#RORONORO#に入るところに位置を移して
            ListCollectionView lcv = CollectionViewSource.GetDefaultView(MainVideoListViewControl.ItemsSource) as ListCollectionView;
            if (lcv != null)
            {
                Sort(_VideoSortInfo.sortKey, _VideoSortInfo.sortMode, lcv, false);
            }
        }

        private void ListViewItem_Onloaded(object sender, RoutedEventArgs e)
        {
            // Each row that loads queues additional info for its record. ListViewItem_Unloaded
            // cancels that request when the row goes away.
            ObrinixRecord obrinixRecord = (sender as ListViewItem).DataContext as ObrinixRecord;
            VideoInfoAdditionalQueue.GetInstance().GetAsync(obrinixRecord, VideoInfoAdditionalQueue.UseType.VideoPlugin);

            FrameworkElement focused = Keyboard.FocusedElement as FrameworkElement;
            ListviewItemWithIsPressed itemFocused = focused as ListviewItemWithIsPressed;
            // While focus is being moved to the list, an already focused list row means the move
            // is done, so nothing further happens.
            if (isMoveToVideoList && itemFocused != null)
                return;

            //録画一覧検索時
            if (isVideoSearch) return;

            // 録画一覧で（変更後一番目、または選択情報が登録された）のアイテムがUnloaded、Loadされている場合
            if (obrinixRecord == MainVideoListViewControl.Items[0] || obrinixRecord == MainVideoListViewControl.SelectedItem)
            {
                // 録画一覧にフォーカスをあてる場合
                if (isMoveToVideoList)
                {
                    // Sets the list's own FromSetDefaultFocus flag before refocusing. Clearing
                    // isMoveToVideoList afterwards ensures later row loads do not take focus
                    // again.
                    MainVideoListViewControl.FromSetDefaultFocus = true; //#911 for FiveWayKeyController.EventRouter
                    setVideoListDefaultFoucus(null);
                    isMoveToVideoList = false;
                }
            }
        }

        private void ListViewItem_Unloaded( object sender, RoutedEventArgs e )
        {
            ListviewItemWithIsPressed item = sender as ListviewItemWithIsPressed;
            if( item != null ) 
            {
                // The record is read from ListItemData rather than DataContext. Clearing
                // ListItemData means a second Unloaded for the same container cancels nothing.
                ObrinixRecord record = item.ListItemData as ObrinixRecord;
                if( record != null )
                {
                    VideoInfoAdditionalQueue.GetInstance().CancelForegroundTask( record );
                    item.ListItemData = null;
                }
            }
        }

        /// <summary>
        /// Requires mRealDatasource to exist, which happens only after a grouping method has
        /// created it.
        /// </summary>
        public void UpdateGroupGenreColor() { mRealDatasource.UpdateGroupGenreColor(); }
        #endregion

        #region for VideoGroup
        //For Release-R2-968 一覧のグループ名はでない場合があります #3409
        public void RefreshGroupHeaderDataType()
        {
            //If for VideoGroup Mode
            if (GroupToggleBtn.IsChecked == true)
            {
                // Also relies on mRealDatasource already existing. It is skipped entirely in
                // ungrouped mode.
                mRealDatasource.UpdateHeaderDataType();
            }
        }

        #endregion

        #region Five WayKey Control ver5.3.8


        #region FilterNavigation
        private void VideoFilterComBox_Loaded(object sender, RoutedEventArgs e)
        {
            if (VideoFilterComBox == null)
                return;
            VideoPluginViewModel viewModel = this.DataContext as VideoPluginViewModel;
            // The six entries are added only to an empty list, so reloading the combo box does not
            // duplicate them. The resource keys are added in a fixed, non-numeric order. The view
            // model is assumed to be present.
            if (viewModel.VideoFilterList.Count == 0)
            {
                viewModel.VideoFilterList.Add(new VideoFilterItem((string)GetString.GetResourceFromResourceDictionary("W_G_COMMON_VIDEO_01")));
                viewModel.VideoFilterList.Add(new VideoFilterItem((string)GetString.GetResourceFromResourceDictionary("W_G_COMMON_VIDEO_02")));
                viewModel.VideoFilterList.Add(new VideoFilterItem((string)GetString.GetResourceFromResourceDictionary("W_G_COMMON_VIDEO_05")));
                viewModel.VideoFilterList.Add(new VideoFilterItem((string)GetString.GetResourceFromResourceDictionary("W_G_COMMON_VIDEO_04")));
                viewModel.VideoFilterList.Add(new VideoFilterItem((string)GetString.GetResourceFromResourceDictionary("W_G_COMMON_VIDEO_06")));
                viewModel.VideoFilterList.Add(new VideoFilterItem((string)GetString.GetResourceFromResourceDictionary("W_G_COMMON_VIDEO_09")));
            }
            // Runs on every Loaded, so each reload resets the video filter to its first entry.
            VideoFilterComBox.SelectedIndex = 0;
        }

        #endregion

        #region Refresh Button Command

        //ストレージ情報取得（最大6回：30～60秒）して
        //2.5秒間隔で見て全ての機器が取得完了したら
        //更新中表示を消して完了メッセージを表示する
        private System.Windows.Threading.DispatcherTimer refreshVideoWatchTimer
        {
            get
            {
                // Created lazily on first access with a 2.5-second interval. The Tick handler is
                // attached only at creation, so it fires once per tick. If creation throws, the
                // field stays null.
                if (_refreshVideoWatchTimer == null)
                {
                    try
                    {
                        _refreshVideoWatchTimer = new System.Windows.Threading.DispatcherTimer();
                        _refreshVideoWatchTimer.Interval = TimeSpan.FromSeconds(2.5);
                        _refreshVideoWatchTimer.Tick += new EventHandler(refreshVideoWatchTimer_Tick);
                    }
                    catch (Exception)
                    {
                        // nop
                    }
                }

                return _refreshVideoWatchTimer;
            }
        }

        private System.Windows.Controls.Image refreshVideoImage
        {
            get
            {
                if (_refreshVideoImage == null)
                {
                    try
                    {
                        // Finds the first Image in the refresh button's visual tree. A null result
                        // is not cached, so the lookup runs again on the next access.
                        _refreshVideoImage = VisualTreeUtilities.FindVisualChild<System.Windows.Controls.Image>(RefreshButton);
                    }
                    catch (Exception)
                    {
                    }
                }

                return _refreshVideoImage;
            }
        }

        private System.Windows.Media.Animation.Storyboard refreshVideoImageAnimation
        {
            get
            {
                if (_refreshVideoImageAnimation == null)
                {
                    try
                    {
                        // A missing resource makes FindResource throw. The exception is swallowed
                        // and the lookup repeats on the next access.
                        _refreshVideoImageAnimation = (System.Windows.Media.Animation.Storyboard)this.FindResource("RefreshImageAnimation");
                    }
                    catch (Exception)
                    {
                    }
                }

                return _refreshVideoImageAnimation;
            }
        }

        private void RefreshVideoCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.ExecuteRefreshCommand();
        }

        internal void ExecuteRefreshCommand()
        {
            // The spinner and the polling timer start before the refresh request. Even if
            // RefreshData throws and is only logged, the timer later stops the spinner once no
            // device reports updating.
            this.StartRefreshVideoImageAnimation();

            var viewModel = this.DataContext as VideoPluginViewModel;
            if (viewModel != null)
            {
                try
                {
                    DeviceService device = null;
                    // With no device filter selected or an empty DeviceId, device stays null and
                    // RefreshData receives null.
                    if (_deviceFilterSelectedItem != null && !string.IsNullOrEmpty(_deviceFilterSelectedItem.DeviceId))
                    {
                        if (_deviceFilterSelectedItem.DeviceId == "Local")
                        {
                            // The "Local" ID selects the first local device. An empty
                            // LocalDeviceCollection throws, which the catch below logs.
                            device = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.LocalDeviceCollection[0];
                        }
                        else
                        {
                            device = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.AllDeviceCollection
                                .FindMatched(d => d.Properties != null && d.Properties.Id == _deviceFilterSelectedItem.DeviceId);
                        }
                    }

                    viewModel.RefreshData(UPDATESERVICE.TITLESERVICE, device);
                }
                catch (Exception ex)
                {
                    LogUtil.WriteInfo(string.Format("[VideoPluginView] RefreshVideoCommand_Executed() Exception! {0}", ex));
                }
            }
        }

        /// <summary>
        /// Returns true if any current device has no title service, is updating, or has at least
        /// one update failure. As a side effect it rebuilds the refresh button's tooltip and may
        /// show a warning dialog.
        /// </summary>
        private bool isUpdatingTitleServices()
        {
            var result = false;

            string newTooltip = null;

            foreach (var x in ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.CurrentDeviceCollection)
            {
                if (x.TitleService == null || x.TitleService.IsUpdating || 0 < x.TitleService.NumberOfUpdatingFailures)
                {
                    result = true;
                    // The tooltip is a fixed header line followed by one device name per line. For
                    // example, with devices A and B busy, it is the header, then A, then B.
                    if (string.IsNullOrEmpty(newTooltip))
                    {
                        newTooltip = "取得中の機器\n";
                    }
                    else
                    {
                        newTooltip += "\n";
                    }

                    newTooltip += x.Properties.Name;

                    #region Bug #7966 MACアドレスが0となっているNiceJukeBoxにアクセスしたため、MRS接続が失敗し、取得失敗している

                    // The dialog path requires more than two failures, a recorded reason with
                    // exactly this message, the RDD window not active, and polling allowed by
                    // BoxStatusChecker.
                    if (x.TitleService != null && 2 < x.TitleService.NumberOfUpdatingFailures && x.TitleService.ReasonForUpdatingFailure != null)
                    {
                        if (x.TitleService.ReasonForUpdatingFailure.Message != null
                            && x.TitleService.ReasonForUpdatingFailure.Message.Equals("DMX_Err:0x1A.")
                            && !ObrinixActiveWnds.IsActive(WindowID.RDD)//RR２中有4个弹出窗口,只有 InitialSettingsRDDWindow.xaml 关联了VntActiveWnds
                            && BoxStatusChecker.Instance.CanDoPolling)
                        {
                            //更新中間は処理中断通知処理を行わないとDVD10秒待ちのThreadから
                            //ElectronicProgramGuideJobがひたすらDequeueしている問題対応として
                            //優先キューリングできるようにClearProcessingQueueを承認。
                            if (x.TitleService.IsUpdating)
                            {
                                x.TitleService.CancelUpdateAsync();
                            }

                            // Setting the count to -2 fails both the "0 <" and "2 <" tests, so the
                            // device stops counting as busy and stops raising this dialog until
                            // its failure count grows again.
                            x.TitleService.NumberOfUpdatingFailures = -2;

                            // This computer's MAC address is one of the values passed into the
                            // message format.
                            string MacAddress = OBRINIXUtil.GetMyComputerMACAddress();
                            string title = (string)GetString.GetResourceFromResourceDictionary("MSG_APP_NAME");
                            //「複数台の機器をつないだ場合はMACアドレス設定が被ったりして正常動作しないので、機器毎にMACアドレスを変えてください\nUSBで接続している機器：#0#\nこのパソコンのMACアドレス：#1#\nこのパソコンからの切断を試みます」
                            MessageDialog dlg = new MessageDialog();
                            // The dialog is modeless and owned by the first window the main window
                            // owns, the panels' window (Obrinix.UITopWindow ObrinixPanelWindow).
                            dlg.ObrinixMessageModelessDialog(string.Format((string)GetString.GetResourceFromResourceDictionary("D_SET_INIT_DMP_MACEMPTY_BDR"),
                                            "\r\n", x.Properties.Name, title, MacAddress), System.Windows.Application.Current.MainWindow.OwnedWindows[0], IconType.IconInformation);
                        }
                    }

                    #endregion
                }
            }

            var vm = this.DataContext as VideoPluginViewModel;
            if (vm != null)
            {
                // Assigned on every poll. When nothing is busy it becomes null, which clears the
                // earlier tooltip.
                vm.RefreshButtonTooTipTetxt = newTooltip;
            }

            return result;
        }

        /// <summary>
        /// Can be called while a refresh is already showing. The start call does nothing if the
        /// spinner is running, and a running timer is stopped, polled once immediately, and
        /// restarted.
        /// </summary>
        public void StartRefreshVideoImageAnimation()
        {
            using (MethodInOut timeWatcher
                    = new MethodInOut("[refresh] StartRefreshVideoImageAnimation()"))
            {
                this.startRefreshVideoImageAnimation();

                if (this.refreshVideoWatchTimer.IsEnabled)
                {
                    // Stopping and restarting the DispatcherTimer restarts its 2.5-second
                    // interval. Polling here updates the tooltip without waiting for the next
                    // tick.
                    this.refreshVideoWatchTimer.Stop();
                    this.isUpdatingTitleServices();
                }

                // Forcing this to true means the first tick can never stop the timer. Trace: tick
                // at 2.5 s busy leaves it true; tick at 5 s idle does not stop and sets it false;
                // tick at 7.5 s idle stops. So the timer runs at least two ticks.
                this.beforeUpdatingTitleServices = true;

                this.refreshVideoWatchTimer.Start();

                timeWatcher.Result("");
            }
        }

        private void refreshVideoWatchTimer_Tick(object sender, EventArgs e)
        {
            bool processingTitleServices = this.isUpdatingTitleServices();

            //VmxのUpdate中だけでなく、更新完了のメッセージを確認して表示するできるように
            //以前のUpdate状態を見る必要有り。
            if (!processingTitleServices && !this.beforeUpdatingTitleServices)
            {
                this.refreshVideoWatchTimer.Stop();

                this.stopRefreshVideoImageAnimation();
            }

            this.beforeUpdatingTitleServices = processingTitleServices;
        }

        private void startRefreshVideoImageAnimation()
        {
            try
            {
                // The isRunning flag prevents a second Begin on an already spinning image. The
                // image and storyboard are each resolved lazily by their properties.
                if (!this.isRunningRefreshVideoImageAnimation
                    && this.refreshVideoImage != null
                    && this.refreshVideoImageAnimation != null)
                {
                    LogUtil.WriteInfo("refreshVideoImageAnimation.Begin");
                    // Begin with isControllable true is required for
                    // stopRefreshVideoImageAnimation's Stop call to affect the running storyboard.
                    this.refreshVideoImageAnimation.Begin(this.refreshVideoImage, true);
                    this.isRunningRefreshVideoImageAnimation = true;
                }
            }
            catch (Exception)
            {
            }
        }

        private void stopRefreshVideoImageAnimation()
        {
            try
            {
                if (this.isRunningRefreshVideoImageAnimation)
                {
                    if (this.refreshVideoImage != null
                        && this.refreshVideoImageAnimation != null)
                    {
                        LogUtil.WriteInfo("refreshVideoImageAnimation.Stop");
                        this.refreshVideoImageAnimation.Stop(this.refreshVideoImage);
                    }

                    // The flag is cleared even when the image or storyboard could not be resolved,
                    // so a later start can try again.
                    this.isRunningRefreshVideoImageAnimation = false;
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region ConditionFilter
        //{ConditionFilter}
        public FILTERLISTID ConditionFilterTargetPropertyName
        {
            // A plain field wrapper that ConditionFilterComBox_SelectionChanged sets.
            get { return _ConditionFilterTargetPropertyName; }
            set { _ConditionFilterTargetPropertyName = value; }
        }
        private void ChangeConditionFilter_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Advances the condition filter by one entry and wraps around. Nothing happens when
            // the box is empty or nothing is selected (index -1).
            if (0 < ConditionFilterComBox.Items.Count)
            {
                int newSelectedIndex = ConditionFilterComBox.SelectedIndex;

                if (0 <= newSelectedIndex
                     && newSelectedIndex < ConditionFilterComBox.Items.Count)
                {
                    // Example with three items and index 2: (3 + 3) % 3 = 0, so the selection
                    // wraps to the first entry. Setting SelectedIndex raises SelectionChanged,
                    // which applies the filter.
                    ConditionFilterComBox.SelectedIndex = (++newSelectedIndex + ConditionFilterComBox.Items.Count)
                        % ConditionFilterComBox.Items.Count;
                    _conditionFilterSelectedItem = ConditionFilterComBox.Items[ConditionFilterComBox.SelectedIndex] as ConditionFilterItem;
                }
            }
        }
        private void ConditionFilterComBox_Loaded(object sender, RoutedEventArgs e)
        {
            if (ConditionFilterComBox != null)
            {
                VideoPluginViewModel viewModel = this.DataContext as VideoPluginViewModel;
                // The three entries are added only when the list is empty. Every Loaded resets the
                // selection to the first entry.
                if (viewModel.ConditionFilterList.Count == 0)
                {
                    viewModel.ConditionFilterList.Add(new ConditionFilterItem((string)GetString.GetResourceFromResourceDictionary("W_G_COMMON_FILTER_01")));
                    viewModel.ConditionFilterList.Add(new ConditionFilterItem((string)GetString.GetResourceFromResourceDictionary("W_G_COMMON_VIDEO_07")));
                    viewModel.ConditionFilterList.Add(new ConditionFilterItem((string)GetString.GetResourceFromResourceDictionary("W_G_COMMON_VIDEO_08")));
                }
                ConditionFilterComBox.SelectedIndex = 0;
            }
        }
        private void ConditionFilterComBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int currentIndex = ConditionFilterComBox.SelectedIndex;
            // An index of -1, such as after the selection is cleared, skips everything.
            // ConditionFilterTargetPropertyName then keeps its previous value and no sort or
            // filter runs.
            if (0 <= currentIndex && currentIndex < ConditionFilterComBox.Items.Count)
            {
                switch (ConditionFilterComBox.SelectedIndex)
                {
                    case 0:// アップロード可
                        {
                            ConditionFilterTargetPropertyName = FILTERLISTID.UPLOADOK;
                            break;
                        }

                    case 1:// 準新着
                        {
                            ConditionFilterTargetPropertyName = FILTERLISTID.RECENTLYRECORDED2;
                            break;
                        }

                    case 2:// お買い得
                        {
                            ConditionFilterTargetPropertyName = FILTERLISTID.GARGAIN;
                            break;
                        }
                } //end switch (ConditionFilterComBox.SelectedIndex)

                // The second and third entries order the list, as a column header does.
                SortInfo sortInfo;
                // Only filter IDs for which VideoListRules provides a SortInfo reorder the list,
                // and they do so before the filter is applied.
                if (VideoListRules.TryGetSort(ConditionFilterTargetPropertyName, out sortInfo))
                {
                    SortAndKeep(sortInfo);
                }

                // Applies the filter whether or not a sort was found.
                filterComBox_SelectionChanged();
            }
        }
        #endregion

        #region VideoFilter

        #endregion
        #endregion
        #endregion


    }
}
