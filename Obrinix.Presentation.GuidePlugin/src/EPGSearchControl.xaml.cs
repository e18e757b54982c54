/*
 * Runs an EPG search, shows the results in a list view, and turns the selected programs into
 * timer-reservation requests. GetEPGSearchDate fills EPGSearchDate through DoSearchDelegate and
 * binds it to the list. Row clicks and the header checkbox set each item's IsSelected flag, and
 * that flag drives both the schedule button and the selection for scheduling. EPGScheduleFunction
 * takes a snapshot of the selected items, builds one request per item, passes the list to
 * CreateEPGSearchList and shows a modal progress dialog. Outside code then calls
 * ScheduleDateCompleted once per result; after the last one, ScheduleComplete closes the dialog
 * and reports success or lists the failures.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Obrinix.Common.Setting.WebApi;
using Obrinix.Common.Utility;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.ComDef.Utility;
using Obrinix.Presentation.ScheduleDialog;
using Obrinix.Presentation.UISharedControl;

namespace Obrinix.Presentation.GuidePlugin
{
    /// <summary>
    /// EPG Search UI 
    /// </summary>
    public partial class EPGSearchControl : UserControl, INotifyPropertyChanged
    {
        private List<EPGSearchItem> _epgSearchDate = new List<EPGSearchItem>();                                     // EPGSearchItem List
        private int _epgScheduleCount;                                                                              // total number
        private int _epgScheduleFailNumber;                                                                         // fail total number
        /// <summary>
        /// Counts the results received so far in the current run and is also the index into
        /// _selectedEPGItem of the item the next result belongs to.
        /// </summary>
        private int _indexNum;                                                                                      // Executed number
        /// <summary>
        /// Progress dialog created for each scheduling run that has a selection; ScheduleComplete
        /// closes it and sets it to null.
        /// </summary>
        private ObrinixProgressBar _vPB;
        /// <summary>
        /// Maps each failed program to its error code. It is recreated at the start of every run
        /// and handed to the failure window.
        /// </summary>
        private Dictionary<ReservedEpgItem, int> _epgScheduleFailDictionary;    //最終的エラーリスト

        /// <summary>
        /// EPGUIコントロールが提供するデリゲート
        /// </summary>
        public DoSearch DoSearchDelegate { get; set; }

        /// <summary>
        /// EPGUIコントロールが提供するデリゲート
        /// </summary>
        public EPGDateCompleted CheckContextMenuStatusDelegate { get; set; }

        /// <summary>
        /// EPGUIコントロールが提供するデリゲート
        /// </summary>
        public EPGDateCompleted EPGSearchMouseDoubleClickDelegate { get; set; }

        /// <summary>
        /// EPGUIコントロールが提供するデリゲート
        /// </summary>
        public ScheduleDataCreatedMgr CreateEPGSearchList { get; set; }

        private List<EPGSearchItem> _epgScheduleFailList = new List<EPGSearchItem>();                               //「Schedule失敗」リスト
        /// <summary>
        /// Snapshot of the items selected when scheduling started; ScheduleDateCompleted matches
        /// results to it by position.
        /// </summary>
        List<EPGSearchItem> _selectedEPGItem = new List<EPGSearchItem>();                                           // 選択されているEPG情報
        private PresentationLog _log = new PresentationLog(LoggerConfig.EPGSearchControl);                          // ログ

        /// <summary>
        /// The setter replaces the whole list and raises PropertyChanged. Changes made inside the
        /// list raise nothing, so the list view is refreshed by reassigning ItemsSource.
        /// </summary>
        public List<EPGSearchItem> EPGSearchDate
        {
            get { return _epgSearchDate; }
            set
            {
                _epgSearchDate = value;
                OnPropertyChanged("EPGSearchDate");
            }
        }

        /// <summary>
        /// Rebuilt at each scheduling run with one request per selected item, in selection order.
        /// </summary>
        private List<ReservedInfoCreateRequest> reservedInfoCreateRequestList;

        /// <summary>
        /// Constructor.
        /// </summary>
        public EPGSearchControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// EPGSearchデータ取得
        /// </summary>
        public void GetEPGSearchDate(string keyWords,DetailSearchEventArgs keyObj)
        {
            // Clears the previous results, searches only when there is something to search for,
            // shows the search terms, then rebinds the list and updates the button.
            _log.Info(string.Format("[EPGSearchControl] GetEPGSearchDate Start keyWords=<{0}>", keyWords), this);

            //Search結果を初期化
            EPGSearchDate = new List<EPGSearchItem>();
            // With empty keywords and no structured key, the result list stays empty and the
            // SearchResult text keeps its earlier value.
            if ((keyWords != null && keyWords != string.Empty)|| keyObj.SearchKey != null)
            {
                //Search
                if (DoSearchDelegate != null)
                {
                    // The keywords are not passed here; the first argument is null, so the search
                    // criteria come from keyObj only.
                    List<EPGSearchItem> searchList = DoSearchDelegate(null,keyObj);
                    if (searchList != null)
                    {
                        EPGSearchDate = searchList;
                        _log.Info(string.Format("[EPGSearchControl] GetEPGSearchDate DoSearch return=<{0}>", searchList.Count), this);
                    }
                    else
                    {
                        _log.Info(string.Format("[EPGSearchControl] GetEPGSearchDate DoSearch return=null"), this);
                    }
                }
                //指定するキーワード
                if (keyWords != null)
                {
                    SearchResult.Text = keyWords;
                }
                else
                {
                    // Joins the structured keys with a trailing space after each one, so
                    // {"news","sports"} is shown as "news sports ".
                    string words = string.Empty;
                    foreach (string str in keyObj.SearchKey)
                    {
                        words = words + str + " ";	
                    }
                    SearchResult.Text = words;
                }
            }

            // Clears the header select-all check so a state left from the previous result list is
            // not carried over.
            CustomColumnCheckBox.IsChecked = false;

            // The list is assigned directly instead of through binding, so the view only changes
            // when ItemsSource is assigned again.
            MainVideoListViewControl.ItemsSource = EPGSearchDate;

            CheckButtonIsEnabled();

            _log.Info("[EPGSearchControl] GetEPGSearchDate End", this);
        }

        /// <summary>
        ///EPGスケジュールを作成ボタンクリックで
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnMouseClickEPGSchedule(object sender, RoutedEventArgs e)
        {
            EPGScheduleFunction();
        }

        /// <summary>
        ///EPGスケジュール登録する
        /// </summary>
        public void EPGScheduleFunction()
        {
            _log.Info("[EPGSearchControl] CreateScheduleRequest Start", this);

            // A fresh failure map is created for each run, so failures from an earlier run are
            // never reported again.
            _epgScheduleFailDictionary = new Dictionary<ReservedEpgItem, int>();

            //選択されている番組を取得する
            _selectedEPGItem.Clear();
            if (EPGSearchDate != null)
            {
                foreach (EPGSearchItem item in EPGSearchDate)
                {
                    if (item.IsSelected)
                    {
                        _selectedEPGItem.Add(item);
                    }
                }
            }

            //カウントを初期化
            _indexNum = 0;
            // Both counters are reset before any result can arrive; ScheduleDateCompleted compares
            // them to decide when the run is finished.
            _epgScheduleCount = _selectedEPGItem.Count;

            // With no selection the method returns before any request is built or any dialog is
            // created, so nothing reaches CreateEPGSearchList.
            if (_epgScheduleCount == 0)
            {
                _log.Info("[EPGSearchControl] CreateScheduleRequest End <SelectedItems=null>", this);
                return;
            }

            reservedInfoCreateRequestList = new List<Obrinix.Common.Setting.WebApi.ReservedInfoCreateRequest>();
            //ProgressBarは数量を設定してください
            _vPB = new ObrinixProgressBar();
            // The progress dialog is sized to the number of selected programs and owned by the
            // main window, so it stays in front as a modal dialog.
            _vPB.SetVPBMessage(PROGRESSTYPE.SCHEDULE, _epgScheduleCount);
            _vPB.Owner = Application.Current.MainWindow;
            // Cancel only closes the dialog; requests already handed to CreateEPGSearchList are
            // not withdrawn here.
            _vPB.Cancel += new EventHandler(CancelSchedule);

            _epgScheduleFailNumber = 0;


            // Requests are built in the same order as _selectedEPGItem, which keeps the result
            // index in ScheduleDateCompleted matched to the right program.
            foreach (EPGSearchItem epgItem in _selectedEPGItem)
            {
                CreateScheduleRequest(epgItem);
            }
            _log.Info(string.Format("[EPGSearchControl] CreateScheduleRequest CreateRequestList=<{0}>", reservedInfoCreateRequestList.Count), this);

            // Invoked without a null check, so CreateEPGSearchList must be set before scheduling.
            CreateEPGSearchList(reservedInfoCreateRequestList);

            // ShowDialog blocks until CancelSchedule or ScheduleComplete closes the dialog; only
            // then is the End log line written.
            _vPB.ShowDialog();

            _log.Info("[EPGSearchControl] CreateScheduleRequest End", this);
        }

        /// <summary>
        /// ProgressBarイベントのキャンセルボタン
        /// </summary>
        private void CancelSchedule(object sender, EventArgs e)
        {
            // Removing a newly created delegate works because delegate equality compares the
            // target object and the method, so this detaches the handler added in
            // EPGScheduleFunction.
            _vPB.Cancel -= new EventHandler(CancelSchedule);
            _vPB.Close();
        }

        /// <summary>
        /// ProgressBarのパーセンテージ
        /// </summary>
        public void ProgressCaculate(int allDeleteRecords)
        {
            // Forwards the value to the progress dialog, so it needs a dialog created by a run
            // that is still open.
            _vPB.F_Percentage(allDeleteRecords);
        }
        /// <summary>
        /// Scheduling
        /// </summary>
        public void ScheduleComplete()
        {
            // A single failure is enough to take the failure path; the success message appears
            // only when every result came back with code zero.
            if (_epgScheduleFailNumber != 0) // fail number Processing
            {
                _log.Info(string.Format("[EPGSearchControl] DeleteComplete epgScheduleFailNumber=<{0}>", _epgScheduleFailNumber), this);

                //プロセスを終了
                _vPB.Close();
                _vPB = null;

                // The failure count can be non-zero while the map is empty, because a failure
                // whose snapshot item is null is counted but not recorded; in that case the dialog
                // just closes.
                if (_epgScheduleFailDictionary != null && _epgScheduleFailDictionary.Count != 0) // 失敗EPG
                {
                    //失敗番組を表示する
                    DeleteFailedNotifyWindow dfw = new DeleteFailedNotifyWindow();
                    // The failure window receives the map itself, with titles as keys and error
                    // codes as values.
                    dfw.EPGScheduleFailList = _epgScheduleFailDictionary;
                    dfw.Initialize();
                    dfw.Owner = Application.Current.MainWindow;
                    dfw.ShowDialog();
                }
            }
            else//Success Number
            {
                _log.Info("[EPGSearchControl] ScheduleComplete success", this);
                //Scheduling successful
                MessageBox.Show("Schedule successful!", "OK", MessageBoxButton.OKCancel); //（Scheduling成功！）
                //プロセスを終了
                _vPB.Close();
                _vPB = null;
            }

        }
        /// <summary>
        /// EPGScheduling作成設定
        /// </summary>
        /// <param name="epgItem"></param>
        private void CreateScheduleRequest(EPGSearchItem epgItem)
        {
            // A null item produces no request, so the request list can be shorter than the
            // selection count.
            if (epgItem == null)
                return;

            int recModeAll = 100;               //全サービス
            int yobiDelete = 0;                 //対象の番組が重複する番組より、高い優先度の録画の有効
            int broadcastingType = 0;           //放送席（Default地デジ）
            int mgt = 2000;                     //マージン
            string videoQuNandum = "1";         //映像番組

            // title Settingが空い似た場合のTitle + start time Setting
            string title = epgItem.EpgItem.Title;
            // The broadcast type of the program replaces the default of 0. The request takes the
            // start time in a sortable format with a UTC offset, and the duration cut to whole
            // seconds, so 90.9 seconds becomes 90.
            broadcastingType = (int)epgItem.EpgItem.BroadcastingType;   //放送席（地デジ、BSデジ、CSデジ）

            // An empty title is replaced by the channel name, a space and the default string form
            // of the start date. A null title is kept as it is.
            if (title == string.Empty)
            {
                title = epgItem.ChannelName + " " + epgItem.EpgItem.StartDate;
            }

            // Value setting regulation
            ReservedInfoCreateRequest s = new ReservedInfoCreateRequest(
                                      title,                                                            // title 
                                      epgItem.EpgItem.StartDate.ToString("yyyy-MM-ddTHH:mm:sszzz"),     // start time 
                                      (int)epgItem.EpgItem.Duration.TotalSeconds,                       // duration
                                      videoQuNandum,                                                    // video  group
                                      recModeAll,                                                       // Service Mode 
                                      broadcastingType,                                                 // Broadcast Style
                                      (int)epgItem.EpgItem.ServiceId,                                   // service id 
                                      (int)epgItem.EpgItem.EventId,                                     // Event Id 
                                      1,                                                                // Timer Reservation On
                                      yobiDelete,                                                       // Preserve repeated programs
                                      mgt,                                                               // Buffer time
                                       1,                                                               // networkid
                                      null                                                              // no set-top box token
                                      );
            // Timer Reservation information Add to List
            reservedInfoCreateRequestList.Add(s);
        }

        /// <summary>
        /// Button This control is valid and invalid
        /// </summary>
        private void CheckButtonIsEnabled()
        {
            // The button is enabled only while online and only if at least one item is selected;
            // the loop stops at the first selected item.
            bool isButtonEnabled = false;

            if (EPGUICommon.IsOnLine)
            {
                foreach (EPGSearchItem item in EPGSearchDate)
                {
                    if (item.IsSelected)
                    {
                        isButtonEnabled = true;
                        break;
                    }
                }
            }

            ScheduleButton.IsEnabled = isButtonEnabled;
        }

        /// <summary>
        ///Scheduling Complete delegation
        /// </summary>
        /// <param name="errCode"></param>
        public void ScheduleDateCompleted(int errCode)
        {
            // Once every selected program has a result, further calls are ignored, so extra
            // results cannot push the index past the snapshot.
            if (_epgScheduleCount == _indexNum)
            {
                return;
            }

            //Update progress
            ProgressCaculate(_epgScheduleCount);

            // Scheduling失敗する
            if (errCode != 0 && _selectedEPGItem != null && _selectedEPGItem.Count >= _indexNum)
            {
                // The result is matched to a program only by arrival position, so results are
                // expected in the same order as the requests.
                EPGSearchItem selectedCheckItem = _selectedEPGItem[_indexNum];
                if (selectedCheckItem != null)
                {
                    // Each failure adds a new key that holds only the program title, so two failed
                    // programs with the same title are both listed.
                    ReservedEpgItem reservedEpg = new ReservedEpgItem();
                    reservedEpg.title = selectedCheckItem.EpgItem.Title;
                    _epgScheduleFailDictionary.Add(reservedEpg, errCode);
                    //Schedulingが失敗する
                    _log.Info(string.Format("[EPGSearchControl] ScheduleFailed sid=<{0}> eid=<{1}> err=<{2}>",
                    selectedCheckItem.EpgItem.ServiceId, selectedCheckItem.EpgItem.EventId, errCode), this);
                }

                // The failure is counted even when the snapshot item is null, which keeps the
                // count aligned with the results received.
                _epgScheduleFailNumber++;
            }
            _indexNum++;

            // Example: with 3 programs selected and results 0, 5, 0, the index goes 1, 2, 3. The
            // third call reaches the total and calls ScheduleComplete with one failure, so the
            // window lists that program with code 5.
            if (_epgScheduleCount == _indexNum)
            {
                //Scheduling
                ScheduleComplete();
            }
        }
        /// <summary>
        /// Scheduleするフォーカスのある番組に選ばれました
        /// </summary>
        public EPGItem GetEPGScheduleFouce()
        {
            //選択されている番組を取得する
            List<EPGSearchItem> selectedItems = new List<EPGSearchItem>();
            // Returns the program of the single selected item, and null when no item or more than
            // one item is selected.
            if (EPGSearchDate != null)
            {
                foreach (EPGSearchItem item in EPGSearchDate)
                {
                    if (item.IsSelected)
                    {
                        selectedItems.Add(item);
                    }
                }
            }

            //選択されている番組の数
            if (selectedItems.Count == 1)
            {
                //選択されている番組のEPGを取得する
                EPGSearchItem epgItem = selectedItems[0];
                if (epgItem != null)
                {
                    return epgItem.EpgItem;
                }
            }

            return null;
        }
        /// <summary>
        /// ListViewのHeaderのイベント処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GridViewColumnHeaderClickedHandler(object sender, RoutedEventArgs e)
        {
            // A click on the header checkbox checks or clears every row; a click on any other
            // checkbox recomputes the header check; a click on a column header sorts the list.
            CheckBox originalSource = e.OriginalSource as CheckBox;
            if (originalSource != null)
            {
                if (originalSource.Equals(CustomColumnCheckBox))
                {
                    // ItemsSource is EPGSearchDate, so this writes IsSelected on the same items
                    // that scheduling reads.
                    foreach (EPGSearchItem item in MainVideoListViewControl.ItemsSource)
                    {
                        item.IsSelected = originalSource.IsChecked.Value;
                    }

                    //ButtonSet
                    CheckButtonIsEnabled();

                    // Returning here skips sorting, because a checkbox click is not a sort
                    // request.
                    return;
                }
                else
                {
                    //フルメニュー選択された
                    bool isAllSelect = true ;
                    // The header is checked only when every row is selected; with 3 rows and one
                    // cleared, the loop breaks and the header is unchecked.
                    foreach (EPGSearchItem item in this.EPGSearchDate)
                    {
                        if (!item.IsSelected)
                        {
                            isAllSelect = false;
                            break;
                        }
                    }
                    CustomColumnCheckBox.IsChecked = isAllSelect;
                }
            }

            GridViewColumnHeader originalSource2 = e.OriginalSource as GridViewColumnHeader;
            if (originalSource2 != null)
            {
                // The returned view is not stored; sorting is done below on the list itself.
                CollectionViewSource.GetDefaultView(MainVideoListViewControl.ItemsSource);

                // The clicked column comes from the list view, and its sort state is read from
                // OBRINIXGridView attached values.
                DependencyObject selectedColumn = MainVideoListViewControl.SelectedColumn as DependencyObject;
                if (selectedColumn != null)
                {
                    //Sort direction
                    EnumGridViewColumnSortState columnHeaderSortState = OBRINIXGridView.GetColumnHeaderSortState(selectedColumn);
                    ListSortDirection direction = ListSortDirection.Descending;
                    // Only ASC gives ascending order; every other state, including an unset one,
                    // sorts descending.
                    if (columnHeaderSortState == EnumGridViewColumnSortState.ASC)
                    {
                        direction = ListSortDirection.Ascending;
                    }
                    else
                    {
                        direction = ListSortDirection.Descending;
                    }
                    //Sorting
                    string propertyPath = OBRINIXGridView.GetPropertyPath(selectedColumn);
                    // A column without a property path is not sorted.
                    if (propertyPath != string.Empty)
                    {
                        Sort(propertyPath, direction);
                    }
                }
            }

            //ButtonSet
            CheckButtonIsEnabled();
        }

        /// <summary>
        /// ソート
        /// </summary>
        /// <param name="sortPath"></param>
        /// <param name="direction"></param>
        private void Sort(string sortPath, ListSortDirection direction)
        {
            // Maps the column's binding path to a comparer for that field and sorts EPGSearchDate
            // in place.
            if (sortPath == null)
            {
                return;
            }

            IComparer<EPGSearchItem> comparer = null;
            switch (sortPath)
            {
                case "IsSelected":
                    comparer = new EPGSelectedComparer(null, direction);
                    break;
                case "ChannelName":
                    comparer = new EPGChannelComparer(null, direction);
                    break;
                case "EpgItem.Title":
                    comparer = new EPGNameComparer(null, direction);
                    break;
                case "DuringTime":
                    comparer = new EPGDateComparer(null, direction);
                    break;
                case "PlayTime":
                    comparer = new EPGPlayTimeComparer(null, direction);
                    break;
            }

            if (EPGSearchDate != null)
            {
                // List<T>.Sort reorders the list without any change notification, so ItemsSource
                // is set to null and back to make the view rebuild in the new order.
                EPGSearchDate.Sort(comparer);
                //Update list
                MainVideoListViewControl.ItemsSource = null;
                MainVideoListViewControl.ItemsSource = EPGSearchDate;
            }
        }

        /// <summary>
        /// Single or multiple condition
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Clicking a single row makes it the only selected item; while several rows are
            // selected, the IsSelected flags are left unchanged.
            OBRINIXListView selectedListViewControl = (sender as OBRINIXListView);
            if (selectedListViewControl == null || selectedListViewControl.SelectedItems.Count == 0)
            {
                return;
            }

            // A row click clears the header select-all check.
            if (selectedListViewControl.IsClicked == true)
            {
                CustomColumnCheckBox.IsChecked = false;
            }

            // All flags are cleared first, so the clicked row ends up as the only selected item.
            if (EPGSearchDate != null && selectedListViewControl.SelectedItems != null && selectedListViewControl.SelectedItems.Count == 1)
            {
                foreach (EPGSearchItem item in EPGSearchDate)
                {
                    item.IsSelected = false;
                }

                EPGSearchItem selectedItem = selectedListViewControl.SelectedItems[0] as EPGSearchItem;
                if (selectedItem != null)
                {
                    selectedItem.IsSelected = true;
                }
            }

            CheckButtonIsEnabled();

            // Lets the host update its context menu after the selection changed.
            if (CheckContextMenuStatusDelegate != null)
            {
                CheckContextMenuStatusDelegate();
            }
        }

        /// <summary>
        /// Mouse Double Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnMouseDoubleClick(object sender, RoutedEventArgs e)
        {
            // Double-clicks are ignored while offline, just as the schedule button is disabled
            // while offline.
            if (!EPGUICommon.IsOnLine)
            {
                return;
            }

            ListViewItem selectedListView = sender as ListViewItem;
            // The handler acts only on double-clicks that come from a list row and only if the
            // host set a delegate.
            if (selectedListView != null && EPGSearchMouseDoubleClickDelegate != null)
            {
                //ベース画面上の関数を呼び出す、Epgプログラムシュミレータイベント
                EPGSearchMouseDoubleClickDelegate();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// OnPropertyChanged.
        /// </summary>
        /// <param name="property">Property.</param>
        public void OnPropertyChanged(string property)
        {
            // The handler is copied only by the null check, so a subscriber removed between the
            // check and the call is not guarded against.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

    }
}
