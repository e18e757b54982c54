/*
 * A WPF user control provides the program guide's top toolbar: combo boxes for date, channel,
 * broadcasting type and zoom, plus a refresh button with a spinning image. User selections are
 * written into the shared static state on EPGUICommon (current date, channel, guide broadcasting
 * type, zoom), and then the matching host-assigned delegate is invoked so the guide can redraw.
 * The host calls ChannelToDate or DateToChannel to choose which of the date and channel combos is
 * visible, and calls RefreshData, ChangeBroadcastRefreshChannel and GetScheduleFouce to bring the
 * combos back in line after the shared state or channel data changes. The refresh animation can be
 * started or stopped before the control has loaded, because the IsRefreshData flag carries the
 * wanted state into TopToolControlLoaded.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Collections.Generic;
using Obrinix.Common;
using Obrinix.Common.Utility;
using System.Windows.Media.Animation;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.ScheduleDialog;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using System.CodeDom.Compiler;
using Obrinix.Common.Telemetry;
using Obrinix.Presentation.UISharedControl;
using System.Windows.Input;
using System.Diagnostics;
using System.Windows.Markup;

namespace Obrinix.Presentation.GuidePlugin
{
    public partial class TopToolControl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Holds the combo box styles. The constructor points it at the pack URI below, and each
        /// UIShow* handler and the broadcasting-type setup read the "EPGComboBoxStyle" entry from
        /// it.
        /// </summary>
        private ResourceDictionary _styeResource = new ResourceDictionary();
        private String _styleResourcePath = @"pack://application:,,,/Obrinix.Presentation.GuidePlugin;component/GuidePluginUIStyle/EPGComboBoxStyle.xaml";

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public TopToolControl()
        {
            using (MethodInOut method = new MethodInOut("[epg3.4][GuidePlugin.TopToolControl] ctor()")) 
            {
                // DataContext is set to the control itself before InitializeComponent, so that
                // bindings declared in the XAML resolve against this control's own properties.
                this.DataContext = this;
                InitializeComponent();

                // The style dictionary is loaded only after InitializeComponent. The handlers that
                // read it apply the style to each combo box themselves.
                _styeResource.Source = new Uri(_styleResourcePath, UriKind.RelativeOrAbsolute);
                // This fills zoomList and seeds EPGUICommon's current and preview zoom during
                // construction. UIShowZoom binds the same list later, so the list must already be
                // filled by then.
                SetZoomList();
                method.Result("");
            }          
        }
        #endregion 构造函数

        #region Var Define 变量定义
        // Var
        public ITelemetry Telemetry { get; set; }
        /// <summary>
        /// This and the other selection callbacks are invoked by the UI*SelectionChanged handlers
        /// with no null check. The host must therefore assign them before the user can change a
        /// selection.
        /// </summary>
        public DelegateForNoParameter DateSelectionChanged { get; set; }
        public DelegateForNoParameter ChannelSelectionChanged { get; set; }
        public DelegateForNoParameter BroadcastingTypeSelectionChanged { get; set; }
        public DelegateForNoParameter ZoomSelectionChanged { get; set; }
        public DelegateForNoParameter RefreshButtonStatusForDateChannelChanging { get; set; }
        /// <summary>
        /// RefreshButton_Click invokes this with the button's sender and event arguments.
        /// </summary>
        public DelegateForRefreData DelegateRefreshDataByManual { get; set; }
        /// <summary>
        /// Assigning the dictionary also rebinds ChannelComboBox to the channel list for
        /// EPGUICommon.CurrentGuideBroadcastingType. If the dictionary is null or lacks that type,
        /// the combo's DataContext is cleared instead.
        /// </summary>
        public Dictionary<GuideBroadcastingType, List<ChannelItem>> ChannelGuideDictionary
        {
            get
            {
                return this._channelGuideDictionary;
            }
            set
            {
                this._channelGuideDictionary = value;
                if (this._channelGuideDictionary != null && this._channelGuideDictionary.ContainsKey(EPGUICommon.CurrentGuideBroadcastingType))
                {
                    ChannelComboBox.DataContext = _channelGuideDictionary[EPGUICommon.CurrentGuideBroadcastingType];
                }
                else
                {
                    ChannelComboBox.DataContext = null;
                }
            }
        }

        public Storyboard RefreshImageAnimation
        {
            get { return this._refreshImageAnimation; }
            set { this._refreshImageAnimation = value; }
        }

        /// <summary>
        /// Holds the eight consecutive days offered in DateComboBox. UIShowDate and RefreshData
        /// clear and refill it.
        /// </summary>
        internal EPGDateItemList EPGDataItemList
        {
            get
            {
                return this._epgDataItemList;
            }
        }

        /// <summary>
        /// In this file, only ChannelToDate writes the backing field, copying the combo's
        /// SelectedIndex into it.
        /// </summary>
        public int CurrentChannelIndex
        {
            get
            {
                return this._currentChannelIndex;
            }
            set
            {
                this._currentChannelIndex = value;
            }
        }

        /// <summary>
        /// A value of 0 means no remembered channel. ChannelToDate tries to reselect a nonzero id
        /// first, and UIChannelSelectionChanged compares against it before raising
        /// ChannelSelectionChanged.
        /// </summary>
        public int CurrentChannelServiceId
        {
            get
            {
                return this._currentChannelServiceId;
            }
            set
            {
                this._currentChannelServiceId = value;
            }
        }

        //Control
        public EPGBroadcastingTypeList _epgBroadcastingTypeList = new EPGBroadcastingTypeList();
        /// <summary>
        /// While this is false, UIChannelSelectionChanged returns at once. GetScheduleFouce clears
        /// it so that its own channel reselection does not fire ChannelSelectionChanged.
        /// </summary>
        private bool callBackChangeChannelFunc = true;
        /// <summary>
        /// Has three entries, at indices 0, 1 and 2, with heights 0.5, 1 and 2. The saved EPG zoom
        /// value is used directly as an index into this list.
        /// </summary>
        private ZoomList zoomList = new ZoomList();
        private Dictionary<GuideBroadcastingType, List<ChannelItem>> _channelGuideDictionary = new Dictionary<GuideBroadcastingType, List<ChannelItem>>();
        private EPGDateItemList _epgDataItemList = new EPGDateItemList();
        /// <summary>
        /// TopToolControlLoaded replaces this with the Image found inside RefreshButton's visual
        /// tree. The animation runs on that image.
        /// </summary>
        public Image RefreshImage = new Image();
        /// <summary>
        /// Starts out true, so the animation begins on load unless StopRefreshImageAnimation runs
        /// first.
        /// </summary>
        public bool IsRefreshData = true;
        private Storyboard _refreshImageAnimation;
        private int _currentChannelIndex = 0;
        private int _currentChannelServiceId = 0;
        #endregion 变量定义


        #region PrivateMethod 私有方法
        /// <summary>
        /// 设置缩放列表
        /// </summary>
        private void SetZoomList()
        {
            // The list is cleared first so that a second call does not append a duplicate set of
            // three zooms.
            this.zoomList.Clear();
            // The list order is narrow (0.5), standard (1), expand (2). UIZoomSelectionChanged
            // saves an index in this same order, so a saved 2 reads back as height 2.
            this.zoomList.Add(new Zoom() { ZoomRate = GetString.GetResourceFromResourceDictionary("W_M_GUIDE_004_01"), ZoomToHeight = 0.5 });
            this.zoomList.Add(new Zoom() { ZoomRate = GetString.GetResourceFromResourceDictionary("W_M_GUIDE_005_01"), ZoomToHeight = 1 });
            this.zoomList.Add(new Zoom() { ZoomRate = GetString.GetResourceFromResourceDictionary("W_M_GUIDE_006_01"), ZoomToHeight = 2 });
            // When zoom is not saved, only ZoomRate is set here, from the "W_M_GUIDE_005" key.
            // ZoomToHeight on CurrentZoom and PreviewZoom keeps whatever value it already had.
            if (!EPGUICommon.IsSaveZoom)
            {
                EPGUICommon.CurrentZoom.ZoomRate = GetString.GetResourceFromResourceDictionary("W_M_GUIDE_005");
                EPGUICommon.PreviewZoom.ZoomRate = GetString.GetResourceFromResourceDictionary("W_M_GUIDE_005");
            }
            else
            {
                // The stored index is used unchecked. A value outside 0..2 makes the list indexer
                // throw ArgumentOutOfRangeException.
                int epgZoom = ProgramInfoSaver.Instance.GetEPGZoom();
                EPGUICommon.CurrentZoom.ZoomRate = this.zoomList[epgZoom].ZoomRate;
                EPGUICommon.CurrentZoom.ZoomToHeight = this.zoomList[epgZoom].ZoomToHeight;
                EPGUICommon.PreviewZoom.ZoomRate = this.zoomList[epgZoom].ZoomRate;
                EPGUICommon.PreviewZoom.ZoomToHeight = this.zoomList[epgZoom].ZoomToHeight;
            }
        }

        #endregion PrivateMethod 私有方法

        #region EventMethod 自定义事件/回调方法

        #region ViewBinding 视图绑定
        /// <summary>
        /// 展示日期
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UIShowDate(object sender, RoutedEventArgs e)
        {
            // Builds the list of eight days from NowDay. For example, a NowDay of 3 March gives
            // items 03/03 through 03/10. The item labels are formatted with the Japanese culture,
            // so the day name in parentheses is Japanese.
            this.DateComboBox.Style = (Style)this._styeResource["EPGComboBoxStyle"];
            DateTime dateStart = EPGUICommon.NowDay;
            EPGDataItemList.Clear();
            for (int i = 0; i < 8; i++)
            {
                EPGDateItem dateItem = new EPGDateItem();
                // Each item keeps only the date part. StartDate and EndDate below, however, keep
                // NowDay's time of day.
                dateItem.ItemDateTime = dateStart.AddDays(i).Date;
                dateItem.ItemShowString = dateStart.AddDays(i).ToString("MM/dd (ddd)", OBRINIXUtil.CultureInfoJaJp);
                EPGDataItemList.Add(dateItem);
                if (i == 0)
                {
                    EPGUICommon.StartDate = dateStart.AddDays(i);
                }
                // Offset 7 is the last of the eight days, so EndDate is seven days after
                // StartDate.
                if (7 == i)
                {
                    EPGUICommon.EndDate = dateStart.AddDays(i);
                }
            }
            this.DateComboBox.ItemsSource = EPGDataItemList;
            this.DateComboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// 展示频道
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UIShowChannel(object sender, RoutedEventArgs e)
        {
            this.ChannelComboBox.Style = (Style)this._styeResource["EPGComboBoxStyle"];
        }

        /// <summary>
        /// 展示播送类型
        /// </summary>
        public void UIShowBroadcastingType()
        {
            // Rebuilds the broadcasting-type list only when the device's enabled table differs
            // from it. A difference is either a different count or, position by position, a
            // different BroadcastingType. This avoids resetting the combo's selection when nothing
            // has changed.
            if(this._epgBroadcastingTypeList != null)
            {
                bool isNotEqual = false;
                List<BroadcastingType> bctTbl = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.IsEnabledGlobalFunc.bctTbl;
                if (bctTbl.Count != this._epgBroadcastingTypeList.Count)
                {
                    isNotEqual = true;
                }
                else
                {
                    for (int i = 0; i < bctTbl.Count; i++)
                    {
                        if (bctTbl[i] != this._epgBroadcastingTypeList[i].BroadcastingType)
                        {
                            isNotEqual = true;
                            break;
                        }
                    }
                }
                if (isNotEqual)
                {
                    // Calls the private overload with null event arguments, which that overload
                    // never reads.
                    this.UIShowBroadcastingType(this, null);
                }
            }
            
        }

        /// <summary>
        /// 展示播送类型
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UIShowBroadcastingType(object sender, RoutedEventArgs e)
        {
            using (MethodInOut method = new MethodInOut("[TopToolControl] UIShowBroadcastingType()"))
            {
               
                if (this._epgBroadcastingTypeList != null)
                {
                    // The list is cleared and then refilled, starting with the fixed MYCHANNEL
                    // entry, which carries BroadcastingType.City.
                    this._epgBroadcastingTypeList.Clear();
                }
                this._epgBroadcastingTypeList.Add
                (
                    new EPGBroadcastingType
                    {
                        BroadcastingName = GetString.GetResourceFromResourceDictionary("W_G_COMMON_BROAD_SHORT_05"),
                        BroadcastingType = BroadcastingType.City, //地上
                        GuideBroadcastingType = GuideBroadcastingType.MYCHANNEL
                    }
                );
                this.BroadcastingTypeText.Style = (Style)this._styeResource["EPGComboBoxStyle"];

                // Maps each broadcasting type the combo can show to its resource key for the label
                // text. Enabled types that are not in this map get no entry.
                Dictionary<BroadcastingType, string> bctTblDic = new Dictionary<BroadcastingType, string>()
                {
                    { BroadcastingType.BS, @"W_G_COMMON_TV_01" },//BS
                    { BroadcastingType.CSNPPV, @"W_G_COMMON_TV_02" },//CS
                    { BroadcastingType.CSLPCM, @"W_G_COMMON_TV_03" },//CUI
                    { BroadcastingType.UPC, @"W_G_COMMON_TV_08" }, //UPC
                    { BroadcastingType.Custom, @"W_G_COMMON_TV_07" }//Custom
                };


                bool isContain = false;
                List<BroadcastingType> bctTbl = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.IsEnabledGlobalFunc.bctTbl;
                // Entries are added in the order of the device's enabled table, so the combo
                // follows that order after the MYCHANNEL entry.
                foreach (BroadcastingType bctype in bctTbl)
                {
                    // Terrestrial (TD) is the first entry already (City); a type the table above
                    // has no text for is not offered.
                    if (bctype == BroadcastingType.City || !bctTblDic.ContainsKey(bctype))
                    {
                        continue;
                    }
                    //Add判断
                    if (EPGUICommon.CurrentGuideBroadcastingType == (GuideBroadcastingType)bctype)
                    {
                        isContain = true;
                    }
                    this._epgBroadcastingTypeList.Add(new EPGBroadcastingType { BroadcastingName = GetString.GetResourceFromResourceDictionary(bctTblDic[bctype]), BroadcastingType = bctype, GuideBroadcastingType = (GuideBroadcastingType)bctype });
                }
                this.BroadcastingTypeText.ItemsSource = this._epgBroadcastingTypeList;

                // If the current type is present, its index is selected. If it is absent, the
                // first entry is selected. MYCHANNEL is never matched in the loop above, so a
                // current type of MYCHANNEL also falls to index 0, which is the MYCHANNEL entry.
                if (isContain)
                {
                    //Add判断
                    for (int j = 0; j < this._epgBroadcastingTypeList.Count; j++)
                    {
                        if (this._epgBroadcastingTypeList[j].GuideBroadcastingType == EPGUICommon.CurrentGuideBroadcastingType)
                        {
                            this.BroadcastingTypeText.SelectedIndex = j;
                        }
                    }
                }
                else
                {
                    if (0 < this._epgBroadcastingTypeList.Count)
                    {
                        this.BroadcastingTypeText.SelectedIndex = 0;
                        // The fallback is written back so that the shared current type agrees with
                        // what the combo shows.
                        EPGUICommon.CurrentGuideBroadcastingType = this._epgBroadcastingTypeList[0].GuideBroadcastingType;
                    }
                }

                method.Result("");
            }
        }

        /// <summary>
        /// 展示缩放比例
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UIShowZoom(object sender, RoutedEventArgs e)
        {
            this.ZoomButton.Style = (Style)this._styeResource["EPGComboBoxStyle"];
            this.ZoomButton.ItemsSource = this.zoomList;

            if (!EPGUICommon.IsSaveZoom)
            {
                // Index 1 is the standard height 1 entry. It is the default when zoom is not
                // saved.
                this.ZoomButton.SelectedIndex = 1;
            }
            else
            {
                int epgZoom = ProgramInfoSaver.Instance.GetEPGZoom();
                // This reads the same stored index as SetZoomList, so the combo and
                // EPGUICommon.CurrentZoom start out on the same entry.
                this.ZoomButton.SelectedIndex = epgZoom;
            }

        }

        /// <summary>
        /// 按频道展示
        /// </summary>
        public void ChannelToDate()
        {
            // Selects a channel from the current broadcasting type's list in up to three passes.
            // First it looks for the remembered _currentChannelServiceId with the same
            // broadcastingType as the current channel. Next it looks for the current channel's
            // serviceId alone. Last it falls back to index 0. It then shows the channel combo and
            // hides the date combo.
            bool isChannelSelected = false; //当前选中频道是否生效
            // With no list for the current type, the combo is cleared but the channel combo is
            // still made visible.
            if (ChannelGuideDictionary == null || !ChannelGuideDictionary.ContainsKey(EPGUICommon.CurrentGuideBroadcastingType))
            {
                ChannelComboBox.DataContext = null;
                DateComboBox.Visibility = Visibility.Hidden;
                ChannelComboBox.Visibility = Visibility.Visible;
                return;
            }
            ChannelComboBox.DataContext = ChannelGuideDictionary[EPGUICommon.CurrentGuideBroadcastingType];
            // A remembered id of 0 means nothing to look for, so the first pass is skipped.
            if (_currentChannelServiceId != 0)
            {
                for (int i = 0; i < ChannelGuideDictionary[EPGUICommon.CurrentGuideBroadcastingType].Count; i++)
                {
                    if (ChannelGuideDictionary[EPGUICommon.CurrentGuideBroadcastingType][i].channel.serviceId == _currentChannelServiceId
                        && ChannelGuideDictionary[EPGUICommon.CurrentGuideBroadcastingType][i].broadcastingType == EPGUICommon.CurrentChannel.broadcastingType)
                    {
                        ChannelComboBox.SelectedIndex = i;
                        // Only the first pass replaces EPGUICommon.CurrentChannel with the item
                        // from the new list. The second pass only moves the selection.
                        EPGUICommon.CurrentChannel = ChannelGuideDictionary[EPGUICommon.CurrentGuideBroadcastingType][i];
                        isChannelSelected = true;
                        break;
                    }
                }
            }
            if (!isChannelSelected)
            {
                //在新的频道集合里寻找当前频道
                for (int i = 0; i < ChannelGuideDictionary[EPGUICommon.CurrentGuideBroadcastingType].Count; i++)
                {
                    if (EPGUICommon.CurrentChannel != null
                        && ChannelGuideDictionary[EPGUICommon.CurrentGuideBroadcastingType][i].channel.serviceId == EPGUICommon.CurrentChannel.channel.serviceId)
                    {
                        ChannelComboBox.SelectedIndex = i;
                        isChannelSelected = true;
                        break;
                    }
                }
            }
            if (!isChannelSelected)
            {
                ChannelComboBox.SelectedIndex = 0;
            }
            // For example, with serviceIds [101, 102, 103] and a remembered id of 102, index 1 is
            // selected, and the index and id recorded here become 1 and 102.
            _currentChannelIndex = ChannelComboBox.SelectedIndex;
            // An empty list stores id 0 instead of indexing into it, so the next call skips the
            // first pass.
            if (ChannelGuideDictionary[EPGUICommon.CurrentGuideBroadcastingType].Count == 0)
            {
                _currentChannelServiceId = 0;
            }
            else
            {
                _currentChannelServiceId = ChannelGuideDictionary[EPGUICommon.CurrentGuideBroadcastingType][ChannelComboBox.SelectedIndex].channel.serviceId;
            }
            
            DateComboBox.Visibility = Visibility.Hidden;
            ChannelComboBox.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 按日期展示
        /// </summary>
        public void DateToChannel()
        {
            // Selects the day whose date equals EPGUICommon.CurrentDateTime's date. If no day
            // matches, the previous selection stays. It then shows the date combo and hides the
            // channel combo.
            for (int i = 0; i < this.EPGDataItemList.Count; i++)
            {
                DateTime dateSelected = EPGDataItemList[i].ItemDateTime;
                if (dateSelected.Date == EPGUICommon.CurrentDateTime.Date)
                {
                    DateComboBox.SelectedIndex = i;
                }
            }
            ChannelComboBox.Visibility = Visibility.Hidden;
            DateComboBox.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 日期发生改变时,只重绘日期相关的相关，不改变模式
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UIDateSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox comb = sender as ComboBox;
            if (comb != null && comb.SelectedValue != null)
            {
                EPGDateItem epgItem = (EPGDateItem)comb.SelectedItem;
                DateTime nowDate = EPGUICommon.CurrentDateTime;
                // Only the date parts are compared, so picking the day that is already current
                // does nothing. The new CurrentDateTime is the item's midnight value.
                if (nowDate.Date != epgItem.ItemDateTime.Date)
                {
                    EPGUICommon.CurrentDateTime = epgItem.ItemDateTime;
                    this.DateSelectionChanged();
                }
            }
        }

        /// <summary>
        /// 频道发生改变时，只重绘频道相关的相关，不改变模式
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UIChannelSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!this.callBackChangeChannelFunc)
            {
                return;
            }
            ComboBox comb = sender as ComboBox;
            if (comb != null && comb.SelectedValue != null)
            {
                ChannelItem epgItem = (ChannelItem)comb.SelectedItem;
                // EPGUICommon.CurrentChannel is updated whenever its serviceId differs. The
                // callback fires only if the new id also differs from _currentChannelServiceId,
                // for example not when ChangeBroadcastRefreshChannel has already recorded that id.
                if (EPGUICommon.CurrentChannel == null ||
                    EPGUICommon.CurrentChannel.channel.serviceId != epgItem.channel.serviceId)
                {
                    EPGUICommon.CurrentChannel = epgItem;
                    if (_currentChannelServiceId != epgItem.channel.serviceId)
                    {
                        _currentChannelServiceId = epgItem.channel.serviceId;
                        this.ChannelSelectionChanged();
                    }
                }
            }
        }

        /// <summary>
        /// 播送类型发生改变时，只重绘播送类型相关的相关，不改变模式
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UIBroadcastingTypeSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox comb = sender as ComboBox;
            if (comb != null && comb.SelectedValue != null)
            {
                EPGBroadcastingType epgItem = (EPGBroadcastingType)comb.SelectedItem;
                //保存当前的广播类型
                if (EPGUICommon.CurrentGuideBroadcastingType != epgItem.GuideBroadcastingType)
                {
                    // The previous type is saved before it is overwritten, so the
                    // BroadcastingTypeSelectionChanged callback can see both values.
                    EPGUICommon.BeforeGuideBroadcastingType = EPGUICommon.CurrentGuideBroadcastingType;
                    EPGUICommon.CurrentGuideBroadcastingType = epgItem.GuideBroadcastingType;
                    this.BroadcastingTypeSelectionChanged();
                    string broadcastingType = null;
                    // The telemetry label is "MY" for MYCHANNEL and the enum name for any other
                    // type. Telemetry is used without a null check, so the host must set it.
                    if (GuideBroadcastingType.MYCHANNEL == EPGUICommon.CurrentGuideBroadcastingType)
                    {
                        broadcastingType = "MY";
                    }
                    else
                    {
                        broadcastingType = EPGUICommon.CurrentGuideBroadcastingType.ToString();
                    }
                    ImprovementTools.SubmitEventAsync(EPGUICommon.PhilateGuide, EPGUICommon.PhilateClick, broadcastingType);
                    Telemetry.TrackEvent("GuideChangeBroadcastingType", TriggerType.Click, "BroadcastingType", broadcastingType, null, null, null, null);
                }
            }
        }

        /// <summary>
        /// 缩放模式发生改变时，由于缩放会影响左侧频道列表的布局，先还原左侧频道列表的缩放比例
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UIZoomSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox comb = sender as ComboBox;
            if (comb != null && comb.SelectedValue != null)
            {
                Zoom epgItem = (Zoom)comb.SelectedItem;
                // Zooms are compared by their ZoomRate text, not by height.
                if (epgItem.ZoomRate != EPGUICommon.CurrentZoom.ZoomRate)
                {
                    // The outgoing zoom is copied into PreviewZoom before CurrentZoom takes the
                    // new values. This lets the ZoomSelectionChanged callback see both the old and
                    // the new zoom.
                    EPGUICommon.PreviewZoom.ZoomRate = EPGUICommon.CurrentZoom.ZoomRate;
                    EPGUICommon.PreviewZoom.ZoomToHeight = EPGUICommon.CurrentZoom.ZoomToHeight;
                    EPGUICommon.CurrentZoom.ZoomRate = epgItem.ZoomRate;
                    EPGUICommon.CurrentZoom.ZoomToHeight = epgItem.ZoomToHeight;
                    this.ZoomSelectionChanged();
                    string zoomType = "Standard";
                    // Exact double comparison works here because the heights were assigned the
                    // literals 0.5, 1 and 2. Any other height keeps the label "Standard".
                    if (epgItem.ZoomToHeight == 0.5)
                    {
                        zoomType = "Narrow";
                    }
                    else if (epgItem.ZoomToHeight == 1)
                    {
                        zoomType = "Standard";
                    }
                    else if (epgItem.ZoomToHeight == 2)
                    {
                        zoomType = "Expand";
                    }
                    if (EPGUICommon.IsSaveZoom)
                    {
                        // Saves the index of the chosen zoom in zoomList's order (0 narrow, 1
                        // standard, 2 expand), so SetZoomList and UIShowZoom restore the same
                        // entry.
                        if (epgItem.ZoomToHeight == 0.5)
                        {
                            ProgramInfoSaver.Instance.UpdateEPGZoom(0);
                        }
                        else if (epgItem.ZoomToHeight == 1)
                        {
                            ProgramInfoSaver.Instance.UpdateEPGZoom(1);
                        }
                        else if (epgItem.ZoomToHeight == 2)
                        {
                            ProgramInfoSaver.Instance.UpdateEPGZoom(2);
                        }
                    }
                    ImprovementTools.SubmitEventAsync(EPGUICommon.PhilateGuide, EPGUICommon.PhilateClick, zoomType);
                    Telemetry.TrackEvent("GuideChangeView", TriggerType.Click, "ViewType", zoomType, null, null, null, null);
                }
            }
        }

        /// <summary>
        /// 控件加载完成事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TopToolControlLoaded(object sender, RoutedEventArgs e)
        {
            using (MethodInOut method = new MethodInOut("[epg3.4][GuidePlugin.TopToolControl] TopToolControlLoaded()"))
            {
                // FindResource throws if the key is missing. The animation starts only if
                // StopRefreshImageAnimation has not already set IsRefreshData to false.
                RefreshImage = VisualTreeUtilities.FindVisualChild<Image>(RefreshButton);
                _refreshImageAnimation = (Storyboard)FindResource("RefreshImageAnimation");
                if (null != RefreshImage && IsRefreshData == true)
                {
                    method.Info("exec _refreshImageAnimation.Begin()");
                    // Passing true makes the storyboard controllable. WPF requires this for the
                    // later Stop(RefreshImage) call to have any effect.
                    _refreshImageAnimation.Begin(RefreshImage, true);
                }
                method.Result("");
            }
        }
        
        /// <summary>
        /// 刷新按钮: the guide's manual refresh (the plugin hands in its model's RefreshDataByManual).
        /// </summary>
        private void RefreshButton_Click(object sender, RoutedEventArgs e)
        {
            this.DelegateRefreshDataByManual(sender, e);
        }

        /// <summary>
        /// 开始刷新按钮动画
        /// </summary>
        internal void StartRefreshAnimation()
        {
            using (MethodInOut method = new MethodInOut("[epg3.4][GuidePlugin.TopToolControl] StopRefreshImageAnimation()")) 
            {
                // Before the control has loaded, the image or storyboard may not exist yet. In
                // that case only the flag is set, and TopToolControlLoaded starts the animation
                // later.
                if (null != RefreshImage && null != _refreshImageAnimation)
                {
                    method.Info("exec _refreshImageAnimation.Begin()");
                    _refreshImageAnimation.Begin(RefreshImage, true);
                }
                IsRefreshData = true;
                method.Result("");
            } 
        }

        /// <summary>
        /// 停止刷新按钮动画
        /// </summary>
        public void StopRefreshImageAnimation()
        {
            using (MethodInOut method = new MethodInOut("[epg3.4][GuidePlugin.TopToolControl] StopRefreshImageAnimation()")) 
            {
                // Clearing IsRefreshData even when nothing is playing stops a later
                // TopToolControlLoaded from starting the animation.
                if (RefreshImageAnimation != null && null != RefreshImage)
                {
                    method.Info("exec _refreshImageAnimation.Stop()");
                    RefreshImageAnimation.Stop(RefreshImage);
                    EPGUICommon.Log.Info("<GudiePluginViewMode.cs> [CallBackRefreshError] RefreshImageAnimation.Stop", this);
                }
                IsRefreshData = false;
                method.Result("");
            }
        }

        /// <summary>
        /// 刷新数据
        /// </summary>
        public void RefreshData()
        {
            // Rebuilds the eight days in the same way as UIShowDate, except that the first day is
            // OldDay when EPGUICommon.IsMoveRefresh is set, and NowDay otherwise.
            this.EPGDataItemList.Clear();

            DateTime dateStart;
            if (EPGUICommon.IsMoveRefresh)
            {
                dateStart = EPGUICommon.OldDay;
            }
            else
            {
                dateStart = EPGUICommon.NowDay;
            }


            for (int i = 0; i < 8; i++)
            {
                EPGDateItem dateItem = new EPGDateItem();
                dateItem.ItemDateTime = dateStart.AddDays(i).Date;
                dateItem.ItemShowString = dateStart.AddDays(i).ToString("MM/dd (ddd)", OBRINIXUtil.CultureInfoJaJp);
                EPGDataItemList.Add(dateItem);
                if (i == 0)
                {
                    EPGUICommon.StartDate = dateStart.AddDays(i);
                }
                if (7 == i)
                {
                    EPGUICommon.EndDate = dateStart.AddDays(i);
                }
            }
            // The combo is rebound and reset to the first day only when EPGMode is ChannelMode. In
            // any other mode, only the list and the Start/End dates change.
            if(EPGMode.ChannelMode == EPGUICommon.EPGMode)
            {
                this.DateComboBox.ItemsSource = this.EPGDataItemList;
                this.DateComboBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// 更改广播类型刷新数据
        /// </summary>
        public void ChangeBroadcastRefreshChannel()
        {
            // The id is captured before any change, so the channel can be looked up again in the
            // new broadcasting type's list.
            int currentServiceId = CurrentChannelServiceId;     //记住当前频道服务Id

            if(ChannelGuideDictionary == null || !ChannelGuideDictionary.ContainsKey(EPGUICommon.CurrentGuideBroadcastingType))
            {
                ChannelComboBox.DataContext = null;
                return;
            }
            ChannelComboBox.DataContext = ChannelGuideDictionary[EPGUICommon.CurrentGuideBroadcastingType];
            if (ChannelGuideDictionary != null && ChannelGuideDictionary.ContainsKey(EPGUICommon.CurrentGuideBroadcastingType))
            {
                bool IsFindChannel = false;
                // A null or empty list leaves no current channel, and the stored id is reset to 0.
                if (ChannelGuideDictionary[EPGUICommon.CurrentGuideBroadcastingType] == null || ChannelGuideDictionary[EPGUICommon.CurrentGuideBroadcastingType].Count == 0)
                {
                    this.ChannelComboBox.SelectedIndex = 0;
                    EPGUICommon.CurrentChannel = null;
                    CurrentChannelServiceId = 0;
                    return;
                }

                // Channels are matched by serviceId alone. A match keeps the viewer on the same
                // channel, and a miss falls back to the first channel in the list.
                foreach (ChannelItem channelItem in ChannelGuideDictionary[EPGUICommon.CurrentGuideBroadcastingType])
                {
                    //检查刷新的分组中是否存在当前正在查看的频道
                    //基本思路就是寻找当前频道serviceId在新的频道集合中是否存在。
                    if (channelItem.channel.serviceId == currentServiceId)
                    {
                        this.ChannelComboBox.SelectedItem = channelItem;
                        EPGUICommon.CurrentChannel = channelItem;
                        CurrentChannelServiceId = channelItem.channel.serviceId;
                        IsFindChannel = true;
                        break;
                    }
                }
                //在新的频道集合里未寻找到当前频道，说明当前频道不在新的集合里
                if (!IsFindChannel)
                {
                    this.ChannelComboBox.SelectedIndex = 0;
                    EPGUICommon.CurrentChannel = ChannelGuideDictionary[EPGUICommon.CurrentGuideBroadcastingType][0];
                    CurrentChannelServiceId = ChannelGuideDictionary[EPGUICommon.CurrentGuideBroadcastingType][0].channel.serviceId;
                }
            }
            
        }

        /// <summary>
        /// 获取菜单栏鼠标焦点
        /// </summary>
        public void GetScheduleFouce()
        {
            // Turns the channel callback off while the combos are reselected to match the shared
            // state, so that ChannelSelectionChanged does not fire. The flag is checked only in
            // UIChannelSelectionChanged.
            this.callBackChangeChannelFunc = false;
            if(EPGUICommon.EPGMode == EPGMode.DateMode)
            {
                if (ChannelGuideDictionary != null && ChannelGuideDictionary.ContainsKey(EPGUICommon.CurrentGuideBroadcastingType))
                {
                    ChannelComboBox.DataContext = ChannelGuideDictionary[EPGUICommon.CurrentGuideBroadcastingType];
                    // The loop does not break, so the last item whose serviceId matches is the one
                    // selected.
                    for (int i = 0; i < ChannelGuideDictionary[EPGUICommon.CurrentGuideBroadcastingType].Count; i++)
                    {
                        if (EPGUICommon.CurrentChannel != null
                            && ChannelGuideDictionary[EPGUICommon.CurrentGuideBroadcastingType][i].channel.serviceId == EPGUICommon.CurrentChannel.channel.serviceId)
                        {
                            ChannelComboBox.SelectedIndex = i;
                        }
                    }
                }
            }
            // The broadcasting-type combo is matched on EPGUICommon.CurrentBroadcastingType, not
            // on CurrentGuideBroadcastingType.
            for (int i = 0; i < this._epgBroadcastingTypeList.Count; i++)
            {
                if (this._epgBroadcastingTypeList[i].BroadcastingType == EPGUICommon.CurrentBroadcastingType)
                {
                    this.BroadcastingTypeText.SelectedIndex = i;
                }
            }
            // The flag is turned back on so that later user selections in the channel combo are
            // handled again.
            this.callBackChangeChannelFunc = true;
        }
        #endregion ViewBinding 视图绑定

        #region UserOperation 用户操作通知(按键)(命令)

        /// <summary>
        /// 快捷键切换日期频道
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChangeDateOrChannel_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            switch (EPGUICommon.EPGMode)
            {
                case EPGMode.ChannelMode:
                    // Advances one item and wraps around. Adding Count keeps the result
                    // non-negative when nothing is selected. For example, with 8 days, index 7
                    // gives (7+1+8)%8 = 0, and index -1 gives 0.
                    this.DateComboBox.SelectedIndex = (this.DateComboBox.SelectedIndex + 1 + this.DateComboBox.Items.Count) % this.DateComboBox.Items.Count;
                    break;
                case EPGMode.DateMode:
                    // An empty channel combo would mean a modulo by zero, so the selection is
                    // cleared instead.
                    if (this.ChannelComboBox.Items.Count == 0)
                    {
                        this.ChannelComboBox.SelectedIndex = -1;
                    }
                    else{
                        this.ChannelComboBox.SelectedIndex = (this.ChannelComboBox.SelectedIndex + 1 + this.ChannelComboBox.Items.Count) % this.ChannelComboBox.Items.Count;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 快捷键切换广播类型
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChangeBroadcastType_Executed(object sender, ExecutedRoutedEventArgs e)
        {          
            // Uses the same wrap formula. For example, with three types, index 2 moves to 0, which
            // is the MYCHANNEL entry.
            this.BroadcastingTypeText.SelectedIndex = (this.BroadcastingTypeText.SelectedIndex + 1 + this.BroadcastingTypeText.Items.Count) % this.BroadcastingTypeText.Items.Count;
        }

        /// <summary>
        /// 快捷键切换放大缩小
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChangeZoomMode_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Cycles the zoom through narrow, standard, expand and back to narrow. Each step goes
            // through UIZoomSelectionChanged like a user's pick.
            this.ZoomButton.SelectedIndex = (this.ZoomButton.SelectedIndex + 1 + this.ZoomButton.Items.Count) % this.ZoomButton.Items.Count;
        }
        #endregion UserOperation 用户操作通知,按键
        #endregion EventMethod 自定义事件/回调方法

        #region NotiryPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given property name when there is at least one
        /// subscriber.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

    }
}
