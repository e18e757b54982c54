/*
 * Code-behind for the home page view, which arranges its search, device, unplayed-video,
 * current-EPG, MySearch and popular-EPG parts. The constructor passes one telemetry object to four
 * of the parts and copies the XAML-named parts into public properties. GetFiveWayFocusElementsList
 * reads those properties and the parts' current children to build a numbered focus order, and
 * UpDateHomeTabFocusElementsList hands that order to the shared focus manager. When the window is
 * not maximized, the size handler collapses parts once the control is smaller than the two
 * thresholds. Navigation click handlers are attached through the view model held in DataContext.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Obrinix.Common.Telemetry;
using Obrinix.Presentation.ComDef;
using ObrinixFocusManager = Obrinix.Presentation.ComDef.ObrinixFocusManager;

namespace Obrinix.Presentation.HomePlugin
{
    /// <summary>
    /// HomePluginView.xaml の相互作用ロジック
    /// </summary>
    public partial class HomePluginView
    {
        #region Region of Variable

        /// <summary>
        /// Minimum ActualWidth, used only when the window is not maximized. Below it, the
        /// popular-EPG part and the device part are collapsed and the right column shrinks to Auto.
        /// </summary>
        private const double ThresholdOfAllPartsDisplayOfWidth = 1024;

        /// <summary>
        /// Minimum height compared with ActualHeight + 80. For example, 700 + 80 = 780 keeps the
        /// top part, but 680 + 80 = 760 is below 768 and collapses it.
        /// </summary>
        private const double ThresholdOfAllPartsDisplayOfHeight = 768;

        #endregion Region of Variable


        #region Region of Property

        /// <summary>
        /// Set from the XAML-named parts in InitializeAllControl. If this or any other part
        /// property is null, GetFiveWayFocusElementsList returns an empty list.
        /// </summary>
        public CurrentEPGPart CurrentEPGPartControl
        {
            get;
            set;
        }

        public MySearchPart MySearchPartControl
        {
            get;
            set;
        }

        public PopEPGPart PopEPGPartControl
        {
            get;
            set;
        }

        public SearchControlPart SearchControlPartControl
        {
            get;
            set;
        }

        public DeviceControlPart DeviceControlPartControl
        {
            get;
            set;
        }

        public UnPlayedVideoPart UnPlayedVideoPartControl
        {
            get;
            set;
        }

        // HomePageのMySearch Itemのマウスオーバー背景色
        public System.Windows.Media.SolidColorBrush HomeMySearchItemMouseOverBackground
        {
            get;
            set;
        }


        #endregion Region of Property


        #region Constructor

        public HomePluginView(ITelemetry telemetry)
        {
            // InitializeComponent must run first, because the named parts used below are created
            // only by this call.
            InitializeComponent();
            this.UnPlayedVideoPart.Telemetry = telemetry;
            this.CurrentEPGPart.Telemetry = telemetry;
            this.MySearchPart.Telemetry = telemetry;
            this.PopEPGPart.Telemetry = telemetry;
            InitializeAllControl();
            // FindResource throws if the key is not found. The as cast yields null if the resource
            // is not a SolidColorBrush.
            this.HomeMySearchItemMouseOverBackground = this.FindResource("HomeMySearchItemMouseOverBackground") as System.Windows.Media.SolidColorBrush;
        }

        #endregion Constructor


        #region Region of Method

        /// <summary>
        /// The properties point to the same part instances as the generated fields, so the device
        /// part is reached through its XAML name DeviceControPart.
        /// </summary>
        private void InitializeAllControl()
        {
            this.SearchControlPartControl = this.SearchControlPart;
            this.DeviceControlPartControl = this.DeviceControPart;
            this.UnPlayedVideoPartControl = this.UnPlayedVideoPart;
            this.CurrentEPGPartControl = this.CurrentEPGPart;
            this.MySearchPartControl = this.MySearchPart;
            this.PopEPGPartControl = this.PopEPGPart;
        }

        /// <summary>
        /// Builds the focus order from the controls present at the time of the call, and passes the
        /// same running number as both constructor arguments. The five fixed search controls take 0
        /// to 4. With two history radio buttons, those buttons take 5 and 6, ClearHistoryButton
        /// takes 7, and the device buttons start at 8.
        /// </summary>
        public List<ObrinixFocusElement> GetFiveWayFocusElementsList()
        {
            int curIndex = 0;

            List<ObrinixFocusElement> fiveWayFocusList = new List<ObrinixFocusElement>();

            if (this.SearchControlPartControl != null && this.DeviceControlPartControl != null && this.UnPlayedVideoPartControl != null && this.CurrentEPGPartControl != null && this.MySearchPartControl != null && this.PopEPGPartControl != null)
            {
                fiveWayFocusList.Add(new ObrinixFocusElement(0, 0, this.SearchControlPartControl.OnSearchVideoButton));
                fiveWayFocusList.Add(new ObrinixFocusElement(1, 1, this.SearchControlPartControl.OnSearchGuideButton));
                fiveWayFocusList.Add(new ObrinixFocusElement(2, 2, this.SearchControlPartControl.OnSearchScheduleButton));
                fiveWayFocusList.Add(new ObrinixFocusElement(3, 3, this.SearchControlPartControl.SearchComboBox.ChildTextBox));
                fiveWayFocusList.Add(new ObrinixFocusElement(4, 4, this.SearchControlPartControl.OnSearchStartButton));

                curIndex = 5; // set first serial number of binded radiobutton

                // A child that is not a RadioButton is skipped without using up a number, so the
                // numbers stay consecutive.
                for (int i = 0; i < this.SearchControlPartControl.SearchHistoryDockPanel.Children.Count; i++)
                {
                    var searchHistoryRadioButton = this.SearchControlPartControl.SearchHistoryDockPanel.Children[i] as RadioButton;
                    if (searchHistoryRadioButton != null)
                    {
                        fiveWayFocusList.Add(new ObrinixFocusElement(curIndex, curIndex, searchHistoryRadioButton));
                        curIndex++;
                    }
                }
                // The clear history button takes the next number after the history buttons, and
                // the device buttons follow it.
                fiveWayFocusList.Add(new ObrinixFocusElement(curIndex, curIndex, this.SearchControlPartControl.ClearHistoryButton)); curIndex++;

                // Only Button children of DeviceNamePanel are added, each taking the next number.
                for (int i = 0; i < this.DeviceControlPartControl.DeviceNamePanel.Children.Count; i++)
                {
                    var deviceButton = this.DeviceControlPartControl.DeviceNamePanel.Children[i] as Button;
                    if (deviceButton != null)
                    {
                        fiveWayFocusList.Add(new ObrinixFocusElement(curIndex, curIndex, deviceButton));
                        curIndex++;
                    }
                }
                fiveWayFocusList.Add(new ObrinixFocusElement(curIndex, curIndex, this.UnPlayedVideoPartControl.OnUnPlayLeftButton)); curIndex++;
                fiveWayFocusList.Add(new ObrinixFocusElement(curIndex, curIndex, this.UnPlayedVideoPartControl.OnUnPlayRightButton)); curIndex++;

                // Each broadcast tab is added only when its flag is set. Every flag that is off
                // moves all later numbers down by one.
                Obrinix.Common.IsEnabledGlobalFunc checkItem = ComDef.ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.IsEnabledGlobalFunc;
                if (checkItem.bctTd)
                {
                    fiveWayFocusList.Add(new ObrinixFocusElement(curIndex, curIndex, this.CurrentEPGPartControl.BroadCastTD)); curIndex++;
                }
                if (checkItem.bctBs)
                {
                    fiveWayFocusList.Add(new ObrinixFocusElement(curIndex, curIndex, this.CurrentEPGPartControl.BroadCastBS)); curIndex++;
                }
                if (checkItem.bctCs)
                {
                    fiveWayFocusList.Add(new ObrinixFocusElement(curIndex, curIndex, this.CurrentEPGPartControl.BroadCastCS)); curIndex++;
                }
                if (checkItem.bctCs12x)
                {
                    fiveWayFocusList.Add(new ObrinixFocusElement(curIndex, curIndex, this.CurrentEPGPartControl.BroadCastCS12x)); curIndex++;
                }
                if (checkItem.bctTalleLix)
                {
                    fiveWayFocusList.Add(new ObrinixFocusElement(curIndex, curIndex, this.CurrentEPGPartControl.BroadCastTalleLix)); curIndex++;
                }
                // The current-EPG content and its up and down buttons always follow the broadcast
                // tabs that are present.
                fiveWayFocusList.Add(new ObrinixFocusElement(curIndex, curIndex, this.CurrentEPGPartControl.homeCurrentEPGContent)); curIndex++;
                fiveWayFocusList.Add(new ObrinixFocusElement(curIndex, curIndex, this.CurrentEPGPartControl.OnCurrentEPGUpButton)); curIndex++;
                fiveWayFocusList.Add(new ObrinixFocusElement(curIndex, curIndex, this.CurrentEPGPartControl.OnCurrentEPGDownButton)); curIndex++;

                // MySearch buttons are numbered in the order they appear as children. Non-Button
                // children are skipped.
                for (int i = 0; i < this.MySearchPartControl.MySearchBtn.Children.Count; i++)
                {
                    var MySearchBtn = this.MySearchPartControl.MySearchBtn.Children[i] as Button;
                    if (MySearchBtn != null)
                    {
                        fiveWayFocusList.Add(new ObrinixFocusElement(curIndex, curIndex, MySearchBtn));
                        curIndex++;
                    }
                }
                fiveWayFocusList.Add(new ObrinixFocusElement(curIndex, curIndex, this.MySearchPartControl.MySearch)); curIndex++;
                fiveWayFocusList.Add(new ObrinixFocusElement(curIndex, curIndex, this.MySearchPartControl.OnMySearchChangeConditionButton)); curIndex++;
                fiveWayFocusList.Add(new ObrinixFocusElement(curIndex, curIndex, this.MySearchPartControl.OnMySearchUpButton)); curIndex++;
                fiveWayFocusList.Add(new ObrinixFocusElement(curIndex, curIndex, this.MySearchPartControl.OnMySearchDownButton)); curIndex++;

                // The popular-EPG controls come last, so the highest number belongs to
                // OnPopEPGDownButton.
                fiveWayFocusList.Add(new ObrinixFocusElement(curIndex, curIndex, this.PopEPGPartControl.homeAttationEPGContent)); curIndex++;
                fiveWayFocusList.Add(new ObrinixFocusElement(curIndex, curIndex, this.PopEPGPartControl.OnPopEPGChangeConditionButton)); curIndex++;
                fiveWayFocusList.Add(new ObrinixFocusElement(curIndex, curIndex, this.PopEPGPartControl.OnPopEPGUpButton)); curIndex++;
                fiveWayFocusList.Add(new ObrinixFocusElement(curIndex, curIndex, this.PopEPGPartControl.OnPopEPGDownButton)); curIndex++;
            }

            // The list is empty if any part property is null. Otherwise it contains every control
            // added above, in order.
            return fiveWayFocusList;
        }

        /// <summary>
        /// The list is a snapshot of the children at call time. Call this again after the history,
        /// device or MySearch children change, so the rule passed to the focus manager matches what
        /// is on screen.
        /// </summary>
        public void UpDateHomeTabFocusElementsList()
        {
            ObrinixFocusManager.GetInstance().ReplaceRule(new ObrinixFocusElementsGroup(GetFiveWayFocusElementsList(), 1, 1), null);
        }

        #endregion Region of Method


        #region Region of Event

        /// <summary>
        /// When the main window is maximized, every part is shown and the thresholds are ignored.
        /// If there is no main window, the threshold branch runs.
        /// </summary>
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Window cur = Application.Current.MainWindow;

            if (cur != null && cur.WindowState == WindowState.Maximized)
            {
                this.TopPart.Height = new GridLength(110);
                this.SearchControlPart.Visibility = System.Windows.Visibility.Visible;
                this.RightPart.Width = new GridLength(1, GridUnitType.Star);
                this.PopEPGPart.Visibility = System.Windows.Visibility.Visible;
                this.DeviceControPart.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                // Starts as Visible and is switched to Collapsed if either threshold check fails.
                // The device part is shown only when both the height and width checks pass.
                Visibility otherPartsVisibility = System.Windows.Visibility.Visible;

                //// Size for Alert + Button
                if ((this.HomePlugin.ActualHeight + 80) < ThresholdOfAllPartsDisplayOfHeight)
                {
                    this.TopPart.Height = new GridLength(0);
                    this.SearchControlPart.Visibility = System.Windows.Visibility.Collapsed;
                    otherPartsVisibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    this.TopPart.Height = new GridLength(110);
                    this.SearchControlPart.Visibility = System.Windows.Visibility.Visible;
                }

                // For example, a width of 1000 is below 1024, so the popular-EPG part collapses
                // and the device part is hidden even if the height check passed.
                if (this.HomePlugin.ActualWidth < ThresholdOfAllPartsDisplayOfWidth)
                {
                    this.RightPart.Width = GridLength.Auto;
                    this.PopEPGPart.Visibility = System.Windows.Visibility.Collapsed;
                    otherPartsVisibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    this.RightPart.Width = new GridLength(1, GridUnitType.Star);
                    this.PopEPGPart.Visibility = System.Windows.Visibility.Visible;
                }

                this.DeviceControPart.Visibility = otherPartsVisibility;
            }
        }

        #endregion Region of Event


        #region Region of Other

        /// <summary>
        /// Does nothing if DataContext is not a HomePluginViewModel. It must therefore be called
        /// after DataContext is set, or the handler is dropped.
        /// </summary>
        public void AddNaviItemClickEvent(NaviItemClickEventHandler e)
        {
            var dataContext = this.DataContext as HomePluginViewModel;
            if (dataContext != null)
            {
                dataContext.NaviItemClickEvent += e;
            }
        }

        #endregion Region of Other
    }
}
