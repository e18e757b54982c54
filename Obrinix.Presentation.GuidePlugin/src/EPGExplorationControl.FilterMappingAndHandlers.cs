/*
 * Turns the guide search filter choices into the enum values a search uses, re-applies the filter
 * to saved search results and handles the search view's UI events. Video, audio, duration, period
 * and record-type choices are mapped by their position in the filter list through index switches.
 * Content genre is matched by comparing a display name against localized resource strings.
 * UpdateEPGSearchResultByFilter refills EPGSearchDate from _epgSearchSavedDate once a search has
 * completed, then sorts it and updates the result count. The handlers step through search history,
 * track the clicked item and whether it can still be acted on by device time, and reopen the
 * filter panel if it was left open.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Obrinix.Common;
using Obrinix.Common.Utility;
using Obrinix.Presentation.UIPluginManager;
using Obrinix.Presentation.UISharedControl;
using Obrinix.Presentation.ComDef;
using System.Windows.Controls.Primitives;
using System.Linq;
using Obrinix.Presentation.ScheduleDialog;
using System.Diagnostics;

namespace Obrinix.Presentation.GuidePlugin
{
    /// <summary>
    /// EPGExplorationControl.xaml 的交互逻辑
    /// </summary>
    public partial class EPGExplorationControl : UserControl, INotifyPropertyChanged
    {
        #region 方法

        /// <summary>
        /// ListVideoType转换为List【MP-2465】
        /// </summary>
        /// <returns></returns>
        private List<AppMSVideoType> FilterListVideoTypeToAppMSVideoTypeList()
        {
            // When nothing is selected the method returns this empty list, not null, so callers
            // always get a list to read.
            List<AppMSVideoType> appMSVideoTypeList = new List<AppMSVideoType>();

            // Only the checked filter entries are collected; the null check covers a lookup that
            // finds nothing.
            List<EPGFilter> selectList = FilterListVideoType.FindMatchedAll(f => f.IsSelected);
            if (selectList != null && selectList.Count != 0)
            {
                // When exactly four entries are checked, the result is the single AV_NULL value
                // instead of four separate types.
                if (selectList.Count == 4) //全选显示null
                {
                    appMSVideoTypeList.Add(AppMSVideoType.AV_NULL);
                }
                else
                {
                    for (int i = 0; i < selectList.Count; i++)
                    {
                        // The type comes from the entry's position in the full filter list, not in
                        // selectList. For example, checking the second and fourth entries gives
                        // indexes 1 and 3, which map to AV_HD and AV_4K.
                        int index = FilterListVideoType.IndexOf(selectList[i]);
                        appMSVideoTypeList.Add(FilterNameToVideoType(index));
                    }
                }
            }
            return appMSVideoTypeList;
        }

        /// <summary>
        /// ListAudioType转换为List【MP-2465】
        /// </summary>
        /// <returns></returns>
        private List<AppMSAudioType> FilterListAudioTypeToAppMSAudioTypeList()
        {
            // As with video, an empty list comes back when no audio entry is checked.
            List<AppMSAudioType> appMSAudioTypeList = new List<AppMSAudioType>();

            List<EPGFilter> selectList = FilterListAudioType.FindMatchedAll(f => f.IsSelected);
            if (selectList != null && selectList.Count != 0)
            {
                // Exactly four checked entries collapse into the single AA_NULL value.
                if (selectList.Count == 4) //全选显示null
                {
                    appMSAudioTypeList.Add(AppMSAudioType.AA_NULL);
                }
                else
                {
                    for (int i = 0; i < selectList.Count; i++)
                    {
                        // The position in the full list picks the type. For example, checking the
                        // first and third entries gives indexes 0 and 2, which map to AA_MONORAL
                        // and AA_DUAL.
                        int index = FilterListAudioType.IndexOf(selectList[i]);
                        appMSAudioTypeList.Add(FilterNameToAudioType(index));
                    }
                }
            }
            return appMSAudioTypeList;
        }

        /// <summary>
        /// FilterTimeLong转换为PlayTime【MP-2465】
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        private PlayTime FilterTimeLong(int index)
        {
            // Any index outside 0 to 4 returns default(PlayTime), the enum's zero value. Note that
            // index 3 gives Marathon and index 4 gives LONG.
            PlayTime playTime = default(PlayTime);
            switch (index)
            {
                case 0:
                    playTime = PlayTime.ALL;
                    break;
                case 1:
                    playTime = PlayTime.SHORT;
                    break;
                case 2:
                    playTime = PlayTime.MEDIUM;
                    break;
                case 3:
                    playTime = PlayTime.Marathon;
                    break;
                case 4:
                    playTime = PlayTime.LONG;
                    break;
            }

            return playTime;
        }

        private TimePeriod FilterNameToTimePeriod(int index)
        {
            // Index 0 means LatelyTime, not ALL. ALL is returned only for an index outside 0 to 3.
            TimePeriod timePeriod = TimePeriod.ALL;
            switch (index)
            {
                case 0:
                    timePeriod = TimePeriod.LatelyTime;
                    break;
                case 1:
                    timePeriod = TimePeriod.ThreeDays;
                    break;
                case 2:
                    timePeriod = TimePeriod.OneWeek; //【MP-2465】
                    break;
                case 3:
                    timePeriod = TimePeriod.MONTH; //【MP-2465】
                    break;
            }
            return timePeriod;
        }

        private AppMSRecordType FilterNameToRecordType(int index)
        {
            // Both index 0 and any index outside 0 to 5 give AR_NULL. Indexes 1 to 5 pick one
            // broadcast kind each.
            AppMSRecordType recordType = AppMSRecordType.AR_NULL;

            switch (index)
            {
                case 0:
                    recordType = AppMSRecordType.AR_NULL;
                    break;
                case 1:
                    recordType = AppMSRecordType.AR_TV;
                    break;
                case 2:
                    recordType = AppMSRecordType.AR_BS;
                    break;
                case 3:
                    recordType = AppMSRecordType.AR_CS;
                    break;
                case 4:
                    recordType = AppMSRecordType.AR_TDS;
                    break;
                case 5:
                    recordType = AppMSRecordType.AR_SKYANTENNA;
                    break;
            }
            return recordType;
        }

        /// <summary>
        /// VideoType转换为Filter【MP-2465】
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        private AppMSVideoType FilterNameToVideoType(int index)
        {
            // AV_SD is the result both for index 0 and for any unmatched index, so an out-of-range
            // index quietly gives SD.
            AppMSVideoType videoType = AppMSVideoType.AV_SD;

            switch (index)
            {
                case 0:
                    videoType = AppMSVideoType.AV_SD;
                    break;
                case 1:
                    videoType = AppMSVideoType.AV_HD;
                    break;
                case 2:
                    videoType = AppMSVideoType.AV_2K;
                    break;
                case 3:
                    videoType = AppMSVideoType.AV_4K;
                    break;
            }

            return videoType;
        }

        /// <summary>
        /// AudioType转换为Filter【MP-2465】
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        private AppMSAudioType FilterNameToAudioType(int index)
        {
            // AA_MONORAL is the result both for index 0 and for any unmatched index.
            AppMSAudioType audioType = AppMSAudioType.AA_MONORAL;

            switch (index)
            {
                case 0:
                    audioType = AppMSAudioType.AA_MONORAL;
                    break;
                case 1:
                    audioType = AppMSAudioType.AA_STEREO;
                    break;
                case 2:
                    audioType = AppMSAudioType.AA_DUAL;
                    break;
                case 3:
                    audioType = AppMSAudioType.AA_SURROUND;
                    break;
            }

            return audioType;
        }

        private ContentSort FilterNameToContentName(string filterName)
        {
            // The name is checked against the localized strings Filter_1 to Filter_14 in order,
            // and the first match wins. A name matching none of them, or matching Filter_1, gives
            // ALL. The name must equal the display text from the current resource dictionary
            // exactly.
            ContentSort contentSort = ContentSort.ALL;

            if (filterName == GetString.GetResourceFromResourceDictionary("M_GUIDE_SEARCHRESULT_Filter_1"))
            {
                contentSort = ContentSort.ALL; //すべて
            }
            else if (filterName == GetString.GetResourceFromResourceDictionary("M_GUIDE_SEARCHRESULT_Filter_2"))
            {
                contentSort = ContentSort.NEWS; //ニュース・報道
            }
            else if (filterName == GetString.GetResourceFromResourceDictionary("M_GUIDE_SEARCHRESULT_Filter_3"))
            {
                contentSort = ContentSort.SPORTS; //スポーツ
            }
            else if (filterName == GetString.GetResourceFromResourceDictionary("M_GUIDE_SEARCHRESULT_Filter_4"))
            {
                contentSort = ContentSort.INFORMATION;  //インフォメーション
            }
            else if (filterName == GetString.GetResourceFromResourceDictionary("M_GUIDE_SEARCHRESULT_Filter_5"))
            {
                contentSort = ContentSort.DRAMA;    //ドラマ
            }
            else if (filterName == GetString.GetResourceFromResourceDictionary("M_GUIDE_SEARCHRESULT_Filter_6"))
            {
                contentSort = ContentSort.MUSIC;    //音楽
            }
            else if (filterName == GetString.GetResourceFromResourceDictionary("M_GUIDE_SEARCHRESULT_Filter_7"))
            {
                contentSort = ContentSort.VARIETY;  //バラエティ
            }
            else if (filterName == GetString.GetResourceFromResourceDictionary("M_GUIDE_SEARCHRESULT_Filter_8"))
            {
                contentSort = ContentSort.MOVIE;    //映画
            }
            else if (filterName == GetString.GetResourceFromResourceDictionary("M_GUIDE_SEARCHRESULT_Filter_9"))
            {
                contentSort = ContentSort.TOKUSATSU_ANIMATION;  //アニメ・特撮
            }
            else if (filterName == GetString.GetResourceFromResourceDictionary("M_GUIDE_SEARCHRESULT_Filter_10"))
            {
                contentSort = ContentSort.DOCUMENTARY;  //ドキュメンタリー・教養
            }
            else if (filterName == GetString.GetResourceFromResourceDictionary("M_GUIDE_SEARCHRESULT_Filter_11"))
            {
                contentSort = ContentSort.THEATER_PERFORMANCE;  //劇場・公演
            }
            else if (filterName == GetString.GetResourceFromResourceDictionary("M_GUIDE_SEARCHRESULT_Filter_12"))
            {
                contentSort = ContentSort.EDUCATION_INTEREST;   //教育・趣味
            }
            else if (filterName == GetString.GetResourceFromResourceDictionary("M_GUIDE_SEARCHRESULT_Filter_13"))
            {
                contentSort = ContentSort.WELFARE;  //福祉
            }
            else if (filterName == GetString.GetResourceFromResourceDictionary("M_GUIDE_SEARCHRESULT_Filter_14"))
            {
                contentSort = ContentSort.OTHER;    //その他
            }
            return contentSort;
        }

        internal void UpdateEPGSearchResultByFilter()
        {
            using (MethodInOut m = new MethodInOut("[EPGExplorationControl] UpdateEPGSearchResultByFilter()"))
            {
                // Filtering is skipped until a search has finished, so it never runs on a partly
                // filled saved result set.
                if (!_isSearchComplate)
                {
                    m.Result("skip! (!this._isSearchComplate)");
                    return;
                }

                // The existing collection is cleared and refilled rather than replaced, so the
                // same instance stays in place for anything bound to it.
                EPGSearchDate.Clear();
                // The saved search results are the input, and the list that ReSelectEPGWithFilter
                // returns is what gets shown.
                var tempList = ReSelectEPGWithFilter(_epgSearchSavedDate);
                foreach (var item in tempList)
                {
                    this.EPGSearchDate.Add(item);
                }
                m.Info("EPGSearchDate.Count={0}", EPGSearchDate.Count);

                // The current sort direction is captured so that re-sorting the filtered list
                // keeps the order the user chose.
                ListSortDirection preDirection = this.SortDirection;
                // This action runs after the sort, so the panel and the count text reflect the
                // final list.
                Action actAtSortAfter = () =>
                {
                    using (MethodInOut m2 = new MethodInOut("[EPGExplorationControl] UpdateEPGSearchResultByFilter() - action at sort after"))
                    {
                        this.SearchTextPanel.Visibility = Visibility.Visible;
                        // A null result list is shown as a count of 0.
                        this.SearchContentCount.Text = this.EPGSearchDate == null
                            ? string.Format(GetString.GetResourceFromResourceDictionary("W_M_GUIDE_401_5"), 0)
                            : string.Format(GetString.GetResourceFromResourceDictionary("W_M_GUIDE_401_5"), this.EPGSearchDate.Count);
                        // The filter text is shown only while _isFilterStatus is true.
                        this.SearchFilterText.Visibility = _isFilterStatus == true ? Visibility.Visible : Visibility.Collapsed;
                        m2.Result("");
                    }
                };
                Sort(preDirection, actAtSortAfter);

                m.Result("");
            }
        }
        #endregion

        #region Property

        /// <summary>
        /// 检索结果的透明度
        /// </summary>
        public double SearchEPGOpacity
        {
            get
            {
                // A value of 0.0 means "not loaded yet", so the getter reads the setting on first
                // use. Because zero is never kept, a stored opacity of zero is read again on every
                // get.
                if (this._searchEPGOpacity == 0.0)
                {
                    object opacitySetting;
                    if (AppSettingMgr.GetInstance().GetSettingValue(SettingPropertyKey.SearchEPGOpacity, out opacitySetting) == true)
                    {
                        AppOpacityValue opacity = opacitySetting as AppOpacityValue;
                        this._searchEPGOpacity = opacity.OpacityValue;
                    }
                    else
                    {
                        // 0.9 is used when the setting cannot be read.
                        this._searchEPGOpacity = 0.9;
                    }
                }
                return this._searchEPGOpacity;
            }
            set
            {
                // Only the setter raises PropertyChanged. The lazy load in the getter does not
                // notify.
                this._searchEPGOpacity = value;
                this.OnPropertyChanged("SearchEPGOpacity");
            }
        }

        #endregion

        #region Event

        /// <summary>
        /// The clicked button's text becomes the new search keyword. It is passed to OnGuide
        /// together with the broadcasting type of the currently focused item, and only if a handler
        /// is attached.
        /// </summary>
        private void ChangeKeyWord(object sender, RoutedEventArgs e)
        {
            Button bt = sender as Button;
            if (bt == null) return;

            string keyword = bt.Content as string;
            if (keyword != null)
            {
                if (OnGuide != null) OnGuide(keyword, CurrentFouse.EpgItem.BroadcastingType);
            }

            // Marks the routed event as handled, so parent elements do not also respond to the
            // click.
            e.Handled = true;
        }

        private void PrevBtn_Click(object sender, RoutedEventArgs e)
        {
            // _histroyIndex points into _histroyList. Going back always leaves a later entry, so
            // Next is re-enabled, and Prev is disabled once the first entry is reached.
            _histroyIndex--;

            this.NextBtn.IsEnabled = true;

            if (_histroyIndex == 0)
            {
                this.PrevBtn.IsEnabled = false;
            }

            InitSearchDate(this._histroyList[_histroyIndex], true);
        }

        /// <summary>
        /// Moving forward re-enables Prev and disables Next at the last index. For example, with
        /// three entries, going from index 1 to 2 disables Next.
        /// </summary>
        private void NextBtn_Click(object sender, RoutedEventArgs e)
        {
            _histroyIndex++;

            this.PrevBtn.IsEnabled = true;

            if (_histroyIndex == this._histroyList.Count - 1)
            {
                this.NextBtn.IsEnabled = false;
            }

            InitSearchDate(this._histroyList[_histroyIndex], true);
        }

        private void EPGSearch_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // While the search filter is open, the panel's height animation is removed first
            // (BeginAnimation with null), so the local Height set next takes effect and the panel
            // matches ActualPanel after a resize.
            if (this.btn != null && this.btn.IsSearchFilter)
            {
                this.FilterStackPanel.BeginAnimation(FrameworkElement.HeightProperty, null);
                this.FilterStackPanel.Height = ActualPanel.ActualHeight;
            }
        }
        /// <summary>
        /// The item chosen by a click in the result list. Every assignment, including null,
        /// recomputes the item's enabled flags through SetRightFocusEnabled.
        /// </summary>
        private EPGSearchItem _rightFocus;/**选中的予約項目*/
        public EPGSearchItem RightFocus
        {
            get
            {
                return this._rightFocus;
            }
            set
            {
                this._rightFocus = value;
                this.SetRightFocusEnabled();
            }
        }
        /// <summary>
        /// 设置rightFocus单选
        /// </summary>
        private void SetRightFocusClick(object sender, RoutedEventArgs e)
        {
            // The sender is the list box item, and its Content holds the search item. Other
            // senders leave RightFocus unchanged.
            ObrinixListBoxItem result = sender as ObrinixListBoxItem;

            if (result != null)
            {
                var item = result.Content as EPGSearchItem;
                if (item != null)
                {
                    this.RightFocus = item;
                }
            }

            //发送事件 清空热键弹出框项目选中状态
            EPGExplorationRightClickDownDelegate();
        }
        /// <summary>
        /// 设置 this.RightFocus.IsEnabled
        /// </summary>
        private void SetRightFocusEnabled()
        {
            // With no item, or an item without EPG data, both flags are switched off on the item
            // that exists and nothing else is checked.
            if (this.RightFocus == null || this.RightFocus.EpgItem == null)
            {
                if (this.RightFocus != null)
                {
                    this.RightFocus.IsEnabled = false;
                    this.RightFocus.IsPlayEnabled = false;
                }
                return;
            }

            EPGItem epgItem = this.RightFocus.EpgItem;

            // The time is taken from the main device. DateTime.MinValue is treated as "no time",
            // which disables both flags.
            IDeviceManager deviceManager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            DateTime deviceTime = deviceManager.GetDeviceTime(deviceManager.MainDevice);

            // IsEnabled holds until the programme ends, while IsPlayEnabled holds only while it is
            // on air (start inclusive, end exclusive). For example, with a 20:00 to 21:00
            // programme: at 20:30 both are true, at 19:00 only IsEnabled is true, and at 21:00
            // both are false.
            this.RightFocus.IsEnabled = deviceTime != DateTime.MinValue && deviceTime < epgItem.EndDate;
            this.RightFocus.IsPlayEnabled = deviceTime != DateTime.MinValue && epgItem.StartDate <= deviceTime && deviceTime < epgItem.EndDate;
        }

        private void SearchComboBoxTouchDown(object sender, TouchEventArgs e)
        {
            // The touch keyboard program path is built from the SystemDrive environment variable.
            string tabTipPath = Environment.GetEnvironmentVariable("SystemDrive") + "\\Program Files\\Common Files\\microsoft shared\\ink\\TabTip.exe";
            OperatingSystem os = Environment.OSVersion;
            Version v = os.Version;

            // The keyboard is started only when Environment.OSVersion reports major 6, minor 2.
            // Any other version starts nothing.
            if (v.Major == 6 && v.Minor == 2)
            {
                Process.Start(tabTipPath);
            }
        }

        private void FilterPanelBottom_Loaded(object sender, RoutedEventArgs e)
        {
            // When the shared status says the filter panel was left open, the opening animations
            // are replayed once this panel loads.
            if (EPGUICommon.GuideTansakuFilterStatusIsOpen == true)
            {
                // The image is found once, as an Image in the SearchFilterButton's visual tree,
                // and then cached in FilterImage.
                if (null == this.FilterImage)
                {
                    this.FilterImage = VisualTreeUtilities.FindVisualChild<Image>(this.SearchFilterButton);
                }
                // If no image is found, neither the image rotation nor the panel expansion runs.
                if (this.FilterImage != null)
                {
                    // The image is rotated with the SearchFilterButtonOpen resource animation, and
                    // the panel grows from 0 to ActualPanel's current height, both with a duration
                    // argument of 500.
                    ChangeImageAngleAnimation(this.FilterImage, (ObrinixEaseInOutExpoDoubleAnimation)this.FindResource("SearchFilterButtonOpen"), 500);
                    ChangeFilterPanelAnimation(0, ActualPanel.ActualHeight, 500, true);
                }
            }
        }
        #endregion
    }
}
