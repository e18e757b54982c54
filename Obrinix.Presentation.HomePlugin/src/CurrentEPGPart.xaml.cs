using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Common.Telemetry;
using Obrinix.Presentation.ComDef;

namespace Obrinix.Presentation.HomePlugin
{
    /// <summary>
    /// The home screen's on-air part: one tab per enabled broadcasting type and the channels of
    /// the chosen type with the programme on air. The programmes are asked for through
    /// OnGetCurrentDetail and arrive in GetbackChannelDetail.
    /// </summary>
    public partial class CurrentEPGPart : UserControl, INotifyPropertyChanged
    {
        #region Delegates
        public DelegateForEPGDetail OnGetCurrentDetail;

        public DelegateForCurrentEPG OnPlayProgram;

        public DelegateForCurrentEPGInfo OnCurrentEPGInfo;

        public DelegateForKeyWord OnKeyWord;

        public DelegateForGuide OnGuide;

        public DelegateForSendClosedMessage SendClosedMessage;

        public DelegateForSetOPFlag SetOPFlag;

        public DelegateForGetOPFlag GetOPFlag;

        public DelegateForNoParameter CanExecuteChanged;
        #endregion

        /// <summary>
        /// True while the programme list has the keyboard focus.
        /// </summary>
        public bool IsGotFocus = false;

        private BroadcastingType _currentBroadcastingType = BroadcastingType.TD;

        private double _currentEPGOpacity = 0;

        private HomeKeyWordList _keywordlist;

        public CurrentEPGPart()
        {
            InitializeComponent();
        }

        #region Properties
        public ITelemetry Telemetry { get; set; }

        public DeviceService MainDevice { get; set; }

        /// <summary>
        /// The on-air lists per broadcasting type, as the model built them.
        /// </summary>
        public Dictionary<BroadcastingType, List<HomeCurrentEPG>> HomeCurrentEPGDictionary { get; set; }

        /// <summary>
        /// The programme the last click or key acted on.
        /// </summary>
        public HomeCurrentEPG RightFocus { get; set; }

        public HomeKeyWordList KeyWordList
        {
            get { return _keywordlist; }
            set
            {
                _keywordlist = value;
                OnPropertyChanged("KeyWordList");
            }
        }

        /// <summary>
        /// Zero means not read yet: the stored opacity is loaded on the next get, 0.9 when none is
        /// stored.
        /// </summary>
        public double CurrentEPGOpacity
        {
            get
            {
                if (0 == _currentEPGOpacity)
                {
                    object pValue;
                    if (AppSettingMgr.GetInstance().GetSettingValue(SettingPropertyKey.OpacityOption, out pValue))
                    {
                        AppOpacityValue pOpacity = pValue as AppOpacityValue;
                        this._currentEPGOpacity = pOpacity.OpacityValue;
                    }
                    else
                    {
                        this._currentEPGOpacity = 0.9;
                    }
                }
                return _currentEPGOpacity;
            }
            set
            {
                _currentEPGOpacity = value;
                OnPropertyChanged("CurrentEPGOpacity");
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Shows a tab for each enabled broadcasting type. When the chosen type is no longer
        /// enabled, the first enabled one is chosen.
        /// </summary>
        public void SetHomeDeviceList()
        {
            IsEnabledGlobalFunc func = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.IsEnabledGlobalFunc;
            BroadCastTD.Visibility = func.bctTd ? Visibility.Visible : Visibility.Collapsed;
            BroadCastBS.Visibility = func.bctBs ? Visibility.Visible : Visibility.Collapsed;
            BroadCastCS.Visibility = func.bctCs ? Visibility.Visible : Visibility.Collapsed;
            BroadCastCS12x.Visibility = func.bctCs12x ? Visibility.Visible : Visibility.Collapsed;
            BroadCastTalleLix.Visibility = func.bctTalleLix ? Visibility.Visible : Visibility.Collapsed;

            if (!func.bctTbl.Contains(_currentBroadcastingType) && 0 < func.bctTbl.Count)
            {
                GetBroadCastButton(func.bctTbl[0]).IsChecked = true;
            }
        }

        /// <summary>
        /// Shows the list of the chosen broadcasting type and asks for its programmes on air.
        /// </summary>
        public void SetCurrentEPG()
        {
            List<HomeCurrentEPG> list = null;
            if (HomeCurrentEPGDictionary != null)
            {
                HomeCurrentEPGDictionary.TryGetValue(_currentBroadcastingType, out list);
            }
            homeCurrentEPGContent.ItemsSource = list;

            if (list != null && 0 < list.Count && OnGetCurrentDetail != null)
            {
                OnGetCurrentDetail(_currentBroadcastingType);
            }
        }

        /// <summary>
        /// Loads the channel logos of every listed channel from the main device. The argument is
        /// not used.
        /// </summary>
        public void LoadChannelLogo(DeviceService device)
        {
            if (HomeCurrentEPGDictionary == null || MainDevice == null)
            {
                return;
            }

            IDeviceManager deviceManager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            foreach (KeyValuePair<BroadcastingType, List<HomeCurrentEPG>> item in HomeCurrentEPGDictionary)
            {
                if (item.Value == null)
                {
                    continue;
                }
                foreach (HomeCurrentEPG currentEPG in item.Value)
                {
                    if (currentEPG.ChannelItem != null && currentEPG.ChannelItem.channel != null)
                    {
                        ChannelLogo logo = deviceManager.GetChannelLogo(MainDevice, item.Key, (uint)currentEPG.ChannelItem.channel.serviceId);
                        currentEPG.ChannelItem.BitmapSource = logo != null ? logo.BitmapSource : null;
                    }
                }
            }
        }

        /// <summary>
        /// Called back with the programmes on air: each listed channel of the chosen type takes the
        /// programme with its service id.
        /// </summary>
        public void GetbackChannelDetail(List<EPGItem> epgItemList)
        {
            if (epgItemList == null || HomeCurrentEPGDictionary == null)
            {
                return;
            }

            List<HomeCurrentEPG> list;
            if (!HomeCurrentEPGDictionary.TryGetValue(_currentBroadcastingType, out list) || list == null)
            {
                return;
            }

            foreach (HomeCurrentEPG currentEPG in list)
            {
                if (currentEPG.ChannelItem == null || currentEPG.ChannelItem.channel == null)
                {
                    continue;
                }
                EPGItem item = epgItemList.FindMatched(e => e.ServiceId == currentEPG.ChannelItem.channel.serviceId);
                if (item != null)
                {
                    currentEPG.Title = item.Title;
                    currentEPG.Detail = item.Detail;
                    currentEPG.StartDate = item.StartDate;
                    currentEPG.EndDate = item.EndDate;
                    currentEPG.EPGItem = item;
                }
            }

            if (CanExecuteChanged != null)
            {
                CanExecuteChanged();
            }
        }

        /// <summary>
        /// Puts the analysed keywords on the chosen programme.
        /// </summary>
        public void SetRelationEPGKeyWord()
        {
            if (RightFocus == null || KeyWordList == null)
            {
                return;
            }

            List<string> keywords = new List<string>();
            foreach (HomeKeyWord keyword in KeyWordList)
            {
                keywords.Add(keyword.Keyword);
            }
            RightFocus.KeyWordList = keywords;
        }

        /// <summary>
        /// Another part opened a programme: this part lets its own choice go.
        /// </summary>
        public void ReceiveClosedMessage()
        {
            if (RightFocus != null)
            {
                RightFocus.IsSelected = false;
            }
            homeCurrentEPGContent.SelectedIndex = -1;
        }

        /// <summary>
        /// Opens the context menu of the chosen programme: the recording one while it records.
        /// Shift+F10 (Home's EVENTID_ShortcutkeyCancel) and a right click on a row open it.
        /// </summary>
        public void SetContextMenuByShortcutkeys()
        {
            if (RightFocus == null)
            {
                return;
            }

            if (null != this.CanExecuteChanged)
            {
                this.CanExecuteChanged();
            }

            ContextMenu menu = (1 == RightFocus.IsRecording)
                ? this.FindResource("CurrentEPGSystemMenuRecord") as ContextMenu
                : this.FindResource("CurrentEPGSystemMenu") as ContextMenu;

            ListBoxItem container = homeCurrentEPGContent.ItemContainerGenerator.ContainerFromItem(RightFocus) as ListBoxItem;
            if (null != menu && null != container)
            {
                menu.PlacementTarget = container;
                menu.Placement = PlacementMode.Center;
                menu.IsOpen = true;
            }
        }

        private RadioButton GetBroadCastButton(BroadcastingType type)
        {
            switch (type)
            {
                case BroadcastingType.BS:
                    return BroadCastBS;
                case BroadcastingType.CS:
                    return BroadCastCS;
                case BroadcastingType.CS12x:
                    return BroadCastCS12x;
                case BroadcastingType.TalleLix:
                    return BroadCastTalleLix;
                default:
                    return BroadCastTD;
            }
        }

        private ScrollViewer FindScrollViewer(DependencyObject parent)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                ScrollViewer viewer = child as ScrollViewer ?? FindScrollViewer(child);
                if (viewer != null)
                {
                    return viewer;
                }
            }
            return null;
        }
        #endregion

        #region Events
        private void BroadCast_Checked(object sender, RoutedEventArgs e)
        {
            if (sender == BroadCastBS) _currentBroadcastingType = BroadcastingType.BS;
            else if (sender == BroadCastCS) _currentBroadcastingType = BroadcastingType.CS;
            else if (sender == BroadCastCS12x) _currentBroadcastingType = BroadcastingType.CS12x;
            else if (sender == BroadCastTalleLix) _currentBroadcastingType = BroadcastingType.TalleLix;
            else _currentBroadcastingType = BroadcastingType.TD;

            SetCurrentEPG();
        }

        /// <summary>
        /// Choosing a programme tells the other parts to close theirs, asks for its keywords and
        /// refreshes the commands.
        /// </summary>
        private void homeCurrentEPGContent_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            HomeCurrentEPG currentEPG = homeCurrentEPGContent.SelectedItem as HomeCurrentEPG;
            if (currentEPG == null)
            {
                return;
            }

            if (RightFocus != null)
            {
                RightFocus.IsSelected = false;
            }
            RightFocus = currentEPG;
            RightFocus.IsSelected = true;

            if (SetOPFlag != null)
            {
                SetOPFlag(Optype.CurrentEPG);
            }
            if (SendClosedMessage != null)
            {
                SendClosedMessage(Optype.CurrentEPG);
            }
            if (OnKeyWord != null && !string.IsNullOrEmpty(currentEPG.Title))
            {
                OnKeyWord(currentEPG.Title);
            }
            if (CanExecuteChanged != null)
            {
                CanExecuteChanged();
            }
        }

        private void homeCurrentEPGContent_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (RightFocus != null && OnPlayProgram != null)
            {
                OnPlayProgram(RightFocus, _currentBroadcastingType);
            }
        }

        /// <summary>
        /// A right click chooses the row (SelectionChanged makes it RightFocus) and opens its menu
        /// there, as Shift+F10 opens it on the chosen row.
        /// </summary>
        private void CurrentEPGItem_RightButtonDown(object sender, MouseButtonEventArgs e)
        {
            ListBoxItem item = sender as ListBoxItem;
            if (item != null && item.Content is HomeCurrentEPG)
            {
                homeCurrentEPGContent.SelectedItem = item.Content;
                SetContextMenuByShortcutkeys();
                e.Handled = true;
            }
        }

        /// <summary>
        /// The row's details button: Home opens the programme's detail dialog (OnCurrentEPGInfo).
        /// </summary>
        private void CurrentEPGInfo_Click(object sender, RoutedEventArgs e)
        {
            HomeCurrentEPG currentEPG = ((FrameworkElement)sender).DataContext as HomeCurrentEPG;
            if (currentEPG != null && OnCurrentEPGInfo != null)
            {
                OnCurrentEPGInfo(currentEPG);
            }
            e.Handled = true;
        }

        private void homeCurrentEPGContent_GotFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            IsGotFocus = true;
        }

        private void homeCurrentEPGContent_LostFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            IsGotFocus = false;
        }

        private void UpScroll_Click(object sender, RoutedEventArgs e)
        {
            ScrollViewer viewer = FindScrollViewer(homeCurrentEPGContent);
            if (viewer != null)
            {
                viewer.LineUp();
            }
        }

        private void DownScroll_Click(object sender, RoutedEventArgs e)
        {
            ScrollViewer viewer = FindScrollViewer(homeCurrentEPGContent);
            if (viewer != null)
            {
                viewer.LineDown();
            }
        }
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }
    }
}
