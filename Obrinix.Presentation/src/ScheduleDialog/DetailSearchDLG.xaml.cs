/*
 * Provides a detailed program-search dialog. The user enters keywords in AND or OR mode and can
 * narrow the search by genre, time slot, broadcast type, channel and paid broadcasts. Search packs
 * these choices into a DetailSearchEventArgs, raises it through StartDetailSearchEvent and then
 * closes the window. The channel combo box is filled from DetailSearchDLGViewMode, which asks the
 * common factory's device manager for the main device's channel list of the selected broadcast
 * type. The same list is fetched again at search time, so the selected channel index maps back to
 * a ChannelItem by position. Several handlers keep the Search button enabled only while some
 * condition is set.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Presentation.ComDef;

namespace Obrinix.Presentation.ScheduleDialog
{
    /// <summary>
    /// Fetches channel lists per broadcast type for the dialog. Each Get*ChannelList call first
    /// looks up the main device again and then replaces its cached list. When no device is found,
    /// the previously cached list is returned unchanged, and that list is empty before any
    /// successful fetch.
    /// </summary>
    internal class DetailSearchDLGViewMode
    {
        #region

        /// <summary>
        /// Cached results of the last fetch per type; they start as empty lists, so enumerating
        /// them before any fetch yields nothing.
        /// </summary>
        public IList<ChannelItem> tdChannelList = new List<ChannelItem>();
        public IList<ChannelItem> bsChannelList = new List<ChannelItem>();
        public IList<ChannelItem> csChannelList = new List<ChannelItem>();

        /// <summary>
        /// The last main device found by GetDevice; a later lookup that finds nothing does not
        /// clear it, so the earlier device stays in use.
        /// </summary>
        private DeviceService deviceService;

        #endregion
        /// <summary>
        /// Stores the main device only when both the device manager and its MainDevice are
        /// non-null.
        /// </summary>
        public void GetDevice()
        {

            IDeviceManager devicemanager = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager;
            if (null != devicemanager)
            {
                DeviceService ds = devicemanager.MainDevice;
                if (null != ds)
                {
                    string id = ds.Properties.Id;
                    deviceService = ds;
                }
            }
        }
        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public IList<ChannelItem> GetTDChannelList()
        {
            this.GetDevice();
            if (null != deviceService)
            {
                // Replaces the cached list with the terrestrial digital channels of the current
                // device; the BS and CS getters below follow the same steps with their own
                // broadcast type.
                tdChannelList = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.GetChannelItemList(deviceService, BroadcastingType.TerrestrialDigital);
            }
            return tdChannelList;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public IList<ChannelItem> GetBSChannelList()
        {
            this.GetDevice();
            if (null != deviceService)
            {
                bsChannelList = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.GetChannelItemList(deviceService, BroadcastingType.BS);
            }
            return bsChannelList;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public IList<ChannelItem> GetCSChannelList()
        {
            this.GetDevice();
            if (null != deviceService)
            {
                csChannelList = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.GetChannelItemList(deviceService, BroadcastingType.CS);
            }
            return csChannelList;
        }


    }


    /// <summary>
    /// DetailSearchDLG.xaml
    /// </summary>
    /// <seealso cref="System.Windows.Window"/>
    public partial class DetailSearchDLG : Window
    {
        #region

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public delegate void StartDetailSearchEventHandler(object sender, DetailSearchEventArgs e);

        /// <summary>
        /// Raised only by SearchBtn_Click, with the built criteria, just before the dialog closes;
        /// Clear and Cancel do not raise it.
        /// </summary>
        public event StartDetailSearchEventHandler StartDetailSearchEvent;

        /// <summary>
        /// One instance serves both for filling ChannelName and for resolving the selected channel
        /// at search time.
        /// </summary>
        DetailSearchDLGViewMode mode = new DetailSearchDLGViewMode();

        #endregion
        public DetailSearchDLG()
        {
            InitializeComponent();
            // Filling ChannelName waits for Loaded, so it uses whatever BroadCasting selection the
            // window starts with.
            this.Loaded+=new RoutedEventHandler(DetailSearchDLG_Loaded);
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void DetailSearchDLG_Loaded(object sender, RoutedEventArgs e)
        {
            //画面表示時
            ChannelList();
        }

        /// <summary>
        /// ComboBox_SelectionChanged
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Any selection change reaching this handler enables Search, since a chosen value
            // counts as a condition; only a change of broadcast type rebuilds the channel names.
            this.SearchBtn.IsEnabled = true;
            if (sender.Equals(BroadCasting))
            {
                this.ChannelName.Items.Clear(); 
                ChannelList();
               
            }
        }

        /// <summary>
        /// 加载频道名
        /// </summary>
        private void ChannelList()
        {
            // ChannelName is rebuilt from scratch. BroadCasting index 0, 1 and 2 select the
            // terrestrial digital, BS and CS lists, and any other index, such as -1 with nothing
            // selected, leaves it empty. Names are added in list order, and SearchBtn_Click relies
            // on that order to map the selected index back to a ChannelItem.
            this.ChannelName.Items.Clear();
            switch(BroadCasting.SelectedIndex)
            { 
                case 0:
                    foreach (ChannelItem item in mode.GetTDChannelList())
                    {
                        ComboBoxItem tdcomboBoxItem = new ComboBoxItem();
                        tdcomboBoxItem.Content = item.channel.serviceName.ToString();
                        this.ChannelName.Items.Add(tdcomboBoxItem);
                    }
                    break;

                case 1:
                    foreach (ChannelItem item in mode.GetBSChannelList())
                    {
                        ComboBoxItem bscomboBoxItem = new ComboBoxItem();
                        bscomboBoxItem.Content = item.channel.serviceName.ToString();
                        this.ChannelName.Items.Add(bscomboBoxItem);
                    }
                    break;

                case 2:
                    foreach (ChannelItem item in mode.GetCSChannelList())
                    {
                        ComboBoxItem cscomboBoxItem = new ComboBoxItem();
                        cscomboBoxItem.Content = item.channel.serviceName.ToString();
                        this.ChannelName.Items.Add(cscomboBoxItem);
                    }
                    break;

                default:
                    break;
            
            }
        }

        /// <summary>
        /// Window_MouseLeftButtonDown
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Lets the user drag the window by pressing the left button anywhere that raises this
            // event.
            this.DragMove();
        }


        /// <summary>
        /// CancelBtn_Click
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            //キャンセルボタンをクリック
            this.Close();
        }

        /// <summary>
        /// SearchBtn_Click
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void SearchBtn_Click(object sender, RoutedEventArgs e)
        {
            // Starts from the widest search: all genres, all day, all broadcast types, no channel,
            // IsChargingBroadcast false, AND mode. Each block below overrides one field only when
            // its control holds a value other than 指定なし.
            DetailSearchEventArgs dse = new DetailSearchEventArgs();
            dse.SearchKey = new List<string>();
            dse.Mode = SearchMode.AND;
            dse.Category = ContentSort.AllGenre;
            dse.TimeSlot = TimePeriod.AllDay;
            dse.Broadcasting = BroadcastingType.All;
            dse.ChannelItemInfo = null;
            dse.IsChargingBroadcast = false;

            //タイトル取得
            if (true == this.ANDOption.IsEnabled)
            {
                // With the AND box enabled, its text becomes the single key even when it is empty.
                // Otherwise each non-empty OR box adds a key in box order, so text only in boxes 2
                // and 4 gives two keys.
                dse.SearchKey.Add(this.ANDOption.Text);
            }
            else
            {
                if (this.OROption1.Text != string.Empty)
                {
                    dse.SearchKey.Add(this.OROption1.Text);
                }
                if (this.OROption2.Text != string.Empty)
                {
                    dse.SearchKey.Add(this.OROption2.Text);
                }
                if (this.OROption3.Text != string.Empty)
                {
                    dse.SearchKey.Add(this.OROption3.Text);
                }
                if (this.OROption4.Text != string.Empty)
                {
                    dse.SearchKey.Add(this.OROption4.Text);
                }
                if (this.OROption5.Text != string.Empty)
                {
                    dse.SearchKey.Add(this.OROption5.Text);
                }
                if (this.OROption1.Text == string.Empty &&
                    this.OROption2.Text == string.Empty &&
                    this.OROption3.Text == string.Empty &&
                    this.OROption4.Text == string.Empty &&
                    this.OROption5.Text == string.Empty)
                {
                    // With every OR box empty, one empty key is added, so SearchKey holds at least
                    // one entry in either mode.
                    dse.SearchKey.Add(string.Empty);
                }
            }


            //オプション取得
            IList<ChannelItem> ChannelItemList;

            // The mode follows the ORLogic radio button, while the key source above follows which
            // text box is enabled; ANDLogic_Click, ORLogic_Click and ClearBtn_Click keep the two
            // in step.
            if (true == (bool)this.ORLogic.IsChecked)
            {
                dse.Mode = SearchMode.OR;
            }
            //ジャンル
            if ("指定なし" != this.Category.Text)
            {
                // Genre indexes below 12 cast straight to ContentSort, so index 5 gives
                // (ContentSort)5. Index 12 maps to ContentSort.Others, and any higher index keeps
                // AllGenre.
                if (this.Category.SelectedIndex < 12)//ジャンルはindex　12まで
                {
                    dse.Category = (ContentSort)this.Category.SelectedIndex;
                }
                if (12 == this.Category.SelectedIndex)
                {
                    dse.Category = ContentSort.Others;
                }
            }

            //放送時間取得
            if ("指定なし" != this.TimeSlot.Text)
            {
                // Each time-slot index becomes a power of two: index 0 gives 1, index 2 gives 4
                // and index 3 gives 8.
                dse.TimeSlot = (TimePeriod)(Math.Pow(2, this.TimeSlot.SelectedIndex));
            }
            //放送波取得
            if ("指定なし" != this.BroadCasting.Text)
            {
                // BroadCasting indexes are offset by two to reach the BroadcastingType values, so
                // index 1 becomes (BroadcastingType)3.
                dse.Broadcasting = (BroadcastingType)(this.BroadCasting.SelectedIndex + 2);
            }
            //チャンネル取得
            if ("指定なし" != this.ChannelName.Text)
            {
                ChannelItemList = null;
                // The list is fetched again for the current broadcast type. ChannelList added
                // names in this same order, so ChannelName.SelectedIndex points at the matching
                // ChannelItem. When no broadcast index matches, the list stays null and no channel
                // is set.
                switch (this.BroadCasting.SelectedIndex)
                {
                    case 0:
                        ChannelItemList = mode.GetTDChannelList();
                        break;

                    case 1:
                        ChannelItemList = mode.GetBSChannelList();
                        break;

                    case 2:
                        ChannelItemList = mode.GetCSChannelList();
                        break;

                    default:
                        break;
                }
                if (null != ChannelItemList)
                {
                    dse.ChannelItemInfo = ChannelItemList[this.ChannelName.SelectedIndex];
                }
            }
            //PAID
            if (true == (bool)(this.PaidCheck.IsChecked))
            {
                dse.IsChargingBroadcast = true;
            }

            if (null != this.StartDetailSearchEvent)
            {
                // Handlers run synchronously before Close, while the dialog's controls still hold
                // the user's input.
                this.StartDetailSearchEvent(this, dse);
            }
            this.Close();
        }

        /// <summary>
        /// ANDLogic_Click
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void ANDLogic_Click(object sender, RoutedEventArgs e)
        {
            // Only the box matching the chosen logic is editable; SearchBtn_Click picks between
            // the AND text and the OR texts by this enabled state.
            this.ANDOption.IsEnabled = true;
            this.OROption1.IsEnabled = false;
            this.OROption2.IsEnabled = false;
            this.OROption3.IsEnabled = false;
            this.OROption4.IsEnabled = false;
            this.OROption5.IsEnabled = false;
        }
        
        /// <summary>
        /// ORLogic_Click
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void ORLogic_Click(object sender, RoutedEventArgs e)
        {
            // Mirror of ANDLogic_Click: the five OR boxes become the key source.
            this.ANDOption.IsEnabled = false;
            this.OROption1.IsEnabled = true;
            this.OROption2.IsEnabled = true;
            this.OROption3.IsEnabled = true;
            this.OROption4.IsEnabled = true;
            this.OROption5.IsEnabled = true;
        }
        
        /// <summary>
        /// 清除按钮
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void ClearBtn_Click(object sender, RoutedEventArgs e)
        {
            // Returns the controls to their starting state: AND logic, empty keywords, 指定なし in
            // each combo box, paid unchecked and no channel names. Search is then disabled because
            // no condition remains.
            this.ANDLogic.IsChecked = true;
            this.ORLogic.IsChecked = false;
            this.ANDOption.IsEnabled = true;
            this.OROption1.IsEnabled = false;
            this.OROption2.IsEnabled = false;
            this.OROption3.IsEnabled = false;
            this.OROption4.IsEnabled = false;
            this.OROption5.IsEnabled = false;
            this.ANDOption.Text = string.Empty;
            this.OROption1.Text = string.Empty;
            this.OROption2.Text = string.Empty;
            this.OROption3.Text = string.Empty;
            this.OROption4.Text = string.Empty;
            this.OROption5.Text = string.Empty;
            this.Category.Text = "指定なし";
            this.TimeSlot.Text = "指定なし";
            this.BroadCasting.Text = "指定なし";
            this.ChannelName.Text = "指定なし";
            this.PaidCheck.IsChecked = false;
            if (null != this.ChannelName && null != this.ChannelName.Items)
            {
                this.ChannelName.Items.Clear();
            }

            DetailSearchEventArgs dse = new DetailSearchEventArgs();
            dse.SearchKey = new List<string>();
            dse.SearchKey.Add(string.Empty);
            dse.Mode = SearchMode.AND;
            dse.Category = ContentSort.AllGenre;
            dse.TimeSlot = TimePeriod.AllDay;
            dse.Broadcasting = BroadcastingType.All;
            dse.ChannelItemInfo = null;
            dse.IsChargingBroadcast = false;
            this.SearchBtn.IsEnabled = false;
        }

        /// <summary>
        /// Search is disabled only while every keyword box is empty and every combo box shows 指定なし;
        /// any other state enables it.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.ANDOption.Text == string.Empty && 
                this.OROption1.Text == string.Empty &&
                this.OROption2.Text == string.Empty && 
                this.OROption3.Text == string.Empty &&
                this.OROption4.Text == string.Empty && 
                this.OROption5.Text == string.Empty && 
                this.Category.Text == "指定なし" && 
                this.TimeSlot.Text == "指定なし" && 
                this.BroadCasting.Text == "指定なし" && 
                this.ChannelName.Text == "指定なし")
            {
                this.SearchBtn.IsEnabled = false;
            }
            else
            {
                this.SearchBtn.IsEnabled = true;
            }
        }

        private void CheckBox_Clicked(object sender, RoutedEventArgs e)
        {
            // Checking paid broadcasts alone is enough to allow a search. Unchecking disables
            // Search only when no other condition remains, and otherwise leaves the button as it
            // was.
            if (true == (bool)this.PaidCheck.IsChecked)
            {
                this.SearchBtn.IsEnabled = true;
            }
            else if (this.ANDOption.Text == string.Empty && 
                this.OROption1.Text == string.Empty &&
                this.OROption2.Text == string.Empty && 
                this.OROption3.Text == string.Empty &&
                this.OROption4.Text == string.Empty && 
                this.OROption5.Text == string.Empty && 
                this.Category.Text == "指定なし" && 
                this.TimeSlot.Text == "指定なし" && 
                this.BroadCasting.Text == "指定なし" && 
                this.ChannelName.Text == "指定なし")
            {
                this.SearchBtn.IsEnabled = false;
            }
        }
    }
}
