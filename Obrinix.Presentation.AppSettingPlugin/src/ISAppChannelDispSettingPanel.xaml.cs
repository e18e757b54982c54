/*
 * A WPF settings panel that shows one channel list per broadcast type (TD, BS, CS, CS12x,
 * TalleLix) and only shows the tabs the device manager enables. It turns the user's row
 * selections, per-row combo box changes and header check boxes into the public UIChanged,
 * UIComboBoxChanged and MyChannelCheckBoxChanged delegates. The caller pushes data in with
 * DisplayChannelChecked and DisableChannel, and wraps those pushes in the Lock/Release flag pairs
 * so the handlers do not echo its own changes back as user edits. Width properties raise
 * PropertyChanged so bound columns can refresh. SetAnimationForSearch_Begin and _End show a
 * per-tab spinner, and all the spinners are driven by one shared rotation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Obrinix.Common;
using Obrinix.Presentation.ComDef;
using System.Windows.Media.Animation;

namespace Obrinix.Presentation.AppSettingPlugin
{
    /// <summary>
    /// Interaction logic for ISAppChannelDispSettingPanel.xaml
    /// </summary>
    public partial class ISAppChannelDispSettingPanel : System.Windows.Controls.UserControl, INotifyPropertyChanged 
    {
        /// <summary>
        /// A plain delegate field, not an event, so assigning it with = replaces every earlier
        /// subscriber. It is raised by CheckBoxValueChanged and by listView_SelectionChanged with a
        /// category ID and either the affected DisplayChannel or null.
        /// </summary>
        public EventHandler<AsyncEventWithDataArgs<KeyValuePair<AppSettingCategoryID, object>>> UIChanged;
        /// <summary>
        /// Raised only by comboBoxValue_SelectionChanged, with AstChannelDispServiceSelectedIndex
        /// and a pair holding the tab's broadcasting type and the row's channel.
        /// </summary>
        public EventHandler<AsyncEventWithDataArgs<KeyValuePair<AppSettingCategoryID, KeyValuePair<BroadcastingType, DisplayChannel>>>> UIComboBoxChanged;
        /// <summary>
        /// Raised on every handled deselection, on a selection only while
        /// isMyChannelChangedFromData is set, and by MyChannelCheckBox_ValueChanged.
        /// </summary>
        public EventHandler<AsyncEventWithDataArgs<KeyValuePair<AppSettingCategoryID, object>>> MyChannelCheckBoxChanged;
        /// <summary>
        /// While true, CheckBoxValueChanged, listView_SelectionChanged and
        /// comboBoxValue_SelectionChanged return at once, so changes made from data raise none of
        /// the delegates.
        /// </summary>
        private bool IsChannelChangedFromData = false;
        /// <summary>
        /// Unlike the other flag, this one suppresses nothing: while true it makes a newly selected
        /// channel also be reported through MyChannelCheckBoxChanged.
        /// </summary>
        private bool isMyChannelChangedFromData = false;
        /// <summary>
        /// Created on the first SetAnimationForSearch_Begin call and attached to all five searching
        /// images, so one animation turns every spinner at once.
        /// </summary>
        private RotateTransform _rtf;
        /// <summary>
        /// While true, the list and combo box selection handlers both return early; it is set and
        /// cleared by LockChannelComboBoxChanged and ReleaseChannelComboBoxChanged.
        /// </summary>
        private bool _bIsChannelComboBoxChanged;

        /// <summary>
        /// Call before changing the lists from data and pair it with ReleaseChannelChangedFromData.
        /// The flag is a plain bool with no count, so with nested pairs the first Release already
        /// re-enables the handlers.
        /// </summary>
        public void LockChannelChangedFromData()
        {
            IsChannelChangedFromData = true;
        }

        public void ReleaseChannelChangedFromData()
        {
            IsChannelChangedFromData = false;
        }

        /// <summary>
        /// Lets callers check whether a data push is in progress before they start another one or
        /// release it.
        /// </summary>
        public bool GetChannelChangeFromDataState()
        {
            return IsChannelChangedFromData;
        }

        /// <summary>
        /// Turns on the extra MyChannelCheckBoxChanged report for added selections in
        /// listView_SelectionChanged until ReleaseMyChannelChangedFromData is called.
        /// </summary>
        public void LockMyChannelChangedFromData()
        {
            isMyChannelChangedFromData = true;
        }

        public void ReleaseMyChannelChangedFromData()
        {
            isMyChannelChangedFromData = false;
        }

        public bool GetMyChannelChangeFromDataState()
        {
            return isMyChannelChangedFromData;
        }

        //Panel size--------------------------------
        private int _TDGridWidth = 90;
        private int _BSGridWidth = 90;
        private int _CSGridWidth = 90;
        private int _CS12xGridWidth = 90;
        private int _TalleLixGridWidth = 90;

        /// <summary>
        /// The my-channel column widths start at 117, the channel columns at 90 and the combo boxes
        /// at 75. Each value is exposed through a property below that raises PropertyChanged when
        /// set.
        /// </summary>
        private int _TDMyChannelGridWidth = 117;
        private int _BSMyChannelGridWidth = 117;
        private int _CSMyChannelGridWidth = 117;
        private int _CS12xMyChannelGridWidth = 117;
        private int _TalleLixMyChannelGridWidth = 117;
        private int _TDComboBoxWidth = 75;
        private int _BSComboBoxWidth = 75;
        private int _CSComboBoxWidth = 75;
        private int _CS12xComboBoxWidth = 75;
        private int _TalleLixComboBoxWidth = 75;
        //------------------------------------------

        public ISAppChannelDispSettingPanel()
        {
            // Must run first: the tab items, lists and images used below and in every other method
            // are created by it.
            InitializeComponent();

            //setting panel
            IsEnabledGlobalFunc isEnabledGlobalFunc = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.IsEnabledGlobalFunc;

            // A tab is shown only when its flag is true; Collapsed removes its header and keeps it
            // from taking any layout space.
            TDChannelTabItem.Visibility = (isEnabledGlobalFunc.bctTd == true) ? Visibility.Visible : Visibility.Collapsed;
            BSChannelTabItem.Visibility = (isEnabledGlobalFunc.bctBs == true) ? Visibility.Visible : Visibility.Collapsed;
            CSChannelTabItem.Visibility = (isEnabledGlobalFunc.bctCs == true) ? Visibility.Visible : Visibility.Collapsed;
            CS12xChannelTabItem.Visibility = (isEnabledGlobalFunc.bctCs12x == true) ? Visibility.Visible : Visibility.Collapsed;
            TalleLixChannelTabItem.Visibility = (isEnabledGlobalFunc.bctTalleLix == true) ? Visibility.Visible : Visibility.Collapsed;
        }

        #region 
        /// <summary>
        /// The setter does no equality check, so assigning the same value still raises
        /// PropertyChanged for "TDGridWidth".
        /// </summary>
        public int TDGridWidth
        {
            get
            {
                return this._TDGridWidth;
            }
            set
            {
                this._TDGridWidth = value;
                OnPropertyChanged("TDGridWidth");
            }
        }

        public int BSGridWidth
        {
            get
            {
                return this._BSGridWidth;
            }
            set
            {
                this._BSGridWidth = value;
                OnPropertyChanged("BSGridWidth");
            }
        }

        public int CSGridWidth
        {
            get
            {
                return this._CSGridWidth;
            }
            set
            {
                this._CSGridWidth = value;
                OnPropertyChanged("CSGridWidth");
            }
        }

        public int CS12xGridWidth
        {
            get
            {
                return this._CS12xGridWidth;
            }
            set
            {
                this._CS12xGridWidth = value;
                OnPropertyChanged("CS12xGridWidth");
            }
        }

        public int TalleLixGridWidth
        {
            get
            {
                return this._TalleLixGridWidth;
            }
            set
            {
                this._TalleLixGridWidth = value;
                OnPropertyChanged("TalleLixGridWidth");
            }
        }

        public int TDMyChannelGridWidth
        {
            get
            {
                return this._TDMyChannelGridWidth;
            }
            set
            {
                this._TDMyChannelGridWidth = value;
                OnPropertyChanged("TDGridWidth");
            }
        }

        public int BSMyChannelGridWidth
        {
            get
            {
                return this._BSMyChannelGridWidth;
            }
            set
            {
                this._BSMyChannelGridWidth = value;
                OnPropertyChanged("BSGridWidth");
            }
        }

        public int CSMyChannelGridWidth
        {
            get
            {
                return this._CSMyChannelGridWidth;
            }
            set
            {
                this._CSMyChannelGridWidth = value;
                OnPropertyChanged("CSGridWidth");
            }
        }

        public int CS12xMyChannelGridWidth
        {
            get
            {
                return this._CS12xMyChannelGridWidth;
            }
            set
            {
                this._CS12xMyChannelGridWidth = value;
                OnPropertyChanged("CS12xMyChannelGridWidth");
            }
        }

        public int TalleLixMyChannelGridWidth
        {
            get
            {
                return this._TalleLixMyChannelGridWidth;
            }
            set
            {
                this._TalleLixMyChannelGridWidth = value;
                OnPropertyChanged("TalleLixMyChannelGridWidth");
            }
        }

        /// <summary>
        /// Like the grid widths, each combo box width setter notifies under its own property name
        /// on every assignment.
        /// </summary>
        public int TDComboBoxWidth
        {
            get
            {
                return this._TDComboBoxWidth;
            }
            set
            {
                this._TDComboBoxWidth = value;
                OnPropertyChanged("TDComboBoxWidth");
            }
        }

        public int BSComboBoxWidth
        {
            get
            {
                return this._BSComboBoxWidth;
            }
            set
            {
                this._BSComboBoxWidth = value;
                OnPropertyChanged("BSComboBoxWidth");
            }
        }

        public int CSComboBoxWidth
        {
            get
            {
                return this._CSComboBoxWidth;
            }
            set
            {
                this._CSComboBoxWidth = value;
                OnPropertyChanged("CSComboBoxWidth");
            }
        }

        public int CS12xComboBoxWidth
        {
            get
            {
                return this._CS12xComboBoxWidth;
            }
            set
            {
                this._CS12xComboBoxWidth = value;
                OnPropertyChanged("CS12xComboBoxWidth");
            }
        }

        public int TalleLixComboBoxWidth
        {
            get
            {
                return this._TalleLixComboBoxWidth;
            }
            set
            {
                this._TalleLixComboBoxWidth = value;
                OnPropertyChanged("TalleLixComboBoxWidth");
            }
        }
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// With no subscribers nothing happens. Otherwise the given name is passed through exactly
        /// as written, so bindings only refresh when it matches the bound path.
        /// </summary>
        private void OnPropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Acts only once TDListView's containers have been generated, or its generator has
        /// reported Error; in any other status the call does nothing and must be repeated later. TD
        /// rows whose service type is 1 or 161 are disabled, while BS rows are disabled in the
        /// opposite case.
        /// </summary>
        public void DisableChannel(ObservableCollection<DisplayChannel> tdChannelCollection, ObservableCollection<DisplayChannel> bsChannelCollection, ObservableCollection<DisplayChannel> csChannelCollection, ObservableCollection<DisplayChannel> cs12xChannelCollection, ObservableCollection<DisplayChannel> talleLixChannelCollection)
        {
            ItemContainerGenerator icg = TDListView.ItemContainerGenerator;

            // Error is treated like ContainersGenerated, so any containers that do exist are still
            // disabled.
            switch (icg.Status)
            {
                case System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated:
                case System.Windows.Controls.Primitives.GeneratorStatus.Error:
                    foreach (DisplayChannel dc in tdChannelCollection)
                    {
                        if (dc.ChannelServiceType.Equals(1) || dc.ChannelServiceType.Equals(161))
                        {
                            // ContainerFromItem returns null for items that have no generated
                            // container, such as rows virtualized off screen, and rows not yet
                            // loaded are skipped too. Those rows stay enabled.
                            ListViewItem lvi = TDListView.ItemContainerGenerator.ContainerFromItem(dc) as ListViewItem;
                            if ((lvi != null) && lvi.IsLoaded)
                            {
                                lvi.IsEnabled = false;
                            }
                        }
                    }
                    foreach (DisplayChannel dc in BSListView.Items)
                    {
                        if (!(dc.ChannelServiceType.Equals(1) || dc.ChannelServiceType.Equals(161)))
                        {
                            // IndexOf finds the first equal item, so if the same channel appears
                            // twice only its first row's container is looked up.
                            int nNumber = BSListView.Items.IndexOf(dc);
                            ListViewItem lvi = BSListView.ItemContainerGenerator.ContainerFromIndex(nNumber) as ListViewItem;
                            if (lvi != null)
                            {
                                lvi.IsEnabled = false;
                            }


                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Rebuilds each list's selection from its channels' ChannelIsDisplay flags. Callers should
        /// hold LockChannelChangedFromData around it: otherwise clearing SelectedItems fires
        /// listView_SelectionChanged, which sets ChannelIsDisplay to false on the removed channel
        /// before the loop reads it, so that channel would not be reselected.
        /// </summary>
        public void DisplayChannelChecked(List<DisplayChannel> tdChannelList, List<DisplayChannel> bsChannelList, List<DisplayChannel> csChannelList, List<DisplayChannel> cs12xChannelList, List<DisplayChannel> talleLixChannelList)
        {
            displayChannelChecked(TDListView, tdChannelList);
            displayChannelChecked(BSListView, bsChannelList);
            displayChannelChecked(CSListView, csChannelList);
            displayChannelChecked(CS12xListView, cs12xChannelList);
            displayChannelChecked(TalleLixListView, talleLixChannelList);
        }

        private void displayChannelChecked(System.Windows.Controls.ListView listView, List<DisplayChannel> channelList)
        {
            // A null or empty list leaves the current selection as it is; an empty list does not
            // clear it.
            if (channelList != null && channelList.Count > 0)
            {
                listView.SelectedItems.Clear();
                foreach (DisplayChannel c in channelList)
                {
                    // Only channels flagged for display are selected. Each Add raises
                    // SelectionChanged with one added item, which matters when the panel is not
                    // locked.
                    if (c.ChannelIsDisplay)
                    {
                        listView.SelectedItems.Add(c);
                    }
                }
            }
        }

        /// <summary>
        /// Always reports AstChannelDispTdIsSpecific with a null value, whichever check box raised
        /// it and whatever its state, so the event carries no checked state.
        /// </summary>
        public void CheckBoxValueChanged(object sender, RoutedEventArgs e)
        {
            if (IsChannelChangedFromData)
            {
                return;
            }
            object obj = null;

            if (UIChanged != null)
            {
                KeyValuePair<AppSettingCategoryID, object> keyValue = new KeyValuePair<AppSettingCategoryID, object>(AppSettingCategoryID.AstChannelDispTdIsSpecific, obj);
                UIChanged(this, new AsyncEventWithDataArgs<KeyValuePair<AppSettingCategoryID, object>>(keyValue, null, false, null, null));
            }
        }

        private void TDListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // TD passes no header check box, so selecting a TD channel never unchecks a my-channel
            // header.
            listView_SelectionChanged(AppSettingCategoryID.AstChannelDispTdList, null, sender, e);
         }
       
        private void BSListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            listView_SelectionChanged(AppSettingCategoryID.AstChannelDispBsList, BSMyChannelHeaderCheckBox, sender, e);
        }

        private void CSListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            listView_SelectionChanged(AppSettingCategoryID.AstChannelDispCsList, CSMyChannelHeaderCheckBox, sender, e);
        }

        private void CS12xListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            listView_SelectionChanged(AppSettingCategoryID.AstChannelDispCs12xList, CS12xMyChannelHeaderCheckBox, sender, e);
        }

        private void TalleLixListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            listView_SelectionChanged(AppSettingCategoryID.AstChannelDispTalleLixList, TalleLixMyChannelHeaderCheckBox, sender, e);
        }

        /// <summary>
        /// Turns one selection change into events. Only the first removed item is looked at, or,
        /// when nothing was removed, only the first added item. A change that adds and removes in
        /// one event reports only the removal, and bulk changes report one channel.
        /// </summary>
        private void listView_SelectionChanged(AppSettingCategoryID categoryID, CheckBox myChHeaderCheckBox, object sender, SelectionChangedEventArgs e)
        {
            // Skips changes made before the panel is loaded, such as initial binding, and changes
            // pushed from data.
            if (this.IsLoaded == false || IsChannelChangedFromData)
            {
                return;
            }

            if (_bIsChannelComboBoxChanged)
            {
                return;
            }

            object obj = null;
            if (e.RemovedItems.Count > 0)
            {
                // A combo box inside a row raises the same routed SelectionChanged event, which
                // bubbles up to the list. When its items are ComboBoxItem instances it is dropped
                // here and handled by comboBoxValue_SelectionChanged instead.
                if (e.RemovedItems[0].GetType() == typeof(ComboBoxItem))
                {
                    return;
                }

                // If the removed item is not a DisplayChannel, dc is null and both events below
                // still fire, carrying null.
                DisplayChannel dc = e.RemovedItems[0] as DisplayChannel;
                if (null != dc)
                {
                    // Deselecting clears MyChannelDisplay as well, so a channel that is no longer
                    // shown cannot stay marked as a my channel.
                    dc.ChannelIsDisplay = false;
                    dc.MyChannelDisplay = dc.ChannelIsDisplay;
                }

                obj = dc;

                // On removal this fires with no flag check, unlike the added-item path below.
                if (MyChannelCheckBoxChanged != null)
                {
                    KeyValuePair<AppSettingCategoryID, object> keyValue = new KeyValuePair<AppSettingCategoryID, object>(categoryID, obj);
                    MyChannelCheckBoxChanged(this, new AsyncEventWithDataArgs<KeyValuePair<AppSettingCategoryID, object>>(keyValue, null, false, null, null));
                }

            }
            else if (e.AddedItems.Count > 0)
            {
                if (e.AddedItems[0].GetType() == typeof(ComboBoxItem))
                {
                    return;
                }

                DisplayChannel dc = e.AddedItems[0] as DisplayChannel;
                if (null != dc)
                {
                    // Selecting sets only ChannelIsDisplay and leaves MyChannelDisplay as it was,
                    // then unchecks the tab's my-channel header check box when the tab has one.
                    dc.ChannelIsDisplay = true;

                    if (null != myChHeaderCheckBox)
                    {
                        myChHeaderCheckBox.IsChecked = false;
                    }
                }

                obj = dc;

                // An added channel reaches MyChannelCheckBoxChanged only while
                // LockMyChannelChangedFromData is in effect.
                if (isMyChannelChangedFromData)
                {
                    if (MyChannelCheckBoxChanged != null)
                    {
                        KeyValuePair<AppSettingCategoryID, object> keyValue = new KeyValuePair<AppSettingCategoryID, object>(categoryID, obj);
                        MyChannelCheckBoxChanged(this, new AsyncEventWithDataArgs<KeyValuePair<AppSettingCategoryID, object>>(keyValue, null, false, null, null));
                    }
                }
            }

            // Fires for every change that got past the early returns, including one with neither
            // added nor removed items, in which case the value is null.
            if (UIChanged != null)
            {
                KeyValuePair<AppSettingCategoryID, object> keyValue = new KeyValuePair<AppSettingCategoryID, object>(categoryID, obj);
                UIChanged(this, new AsyncEventWithDataArgs<KeyValuePair<AppSettingCategoryID, object>>(keyValue, null, false, null, null));
            }


        }

        /// <summary>
        /// type selects the tab: 'T' TD, 'B' BS, 'C' CS, 'S' CS12x, 'H' TalleLix. With any other
        /// character no tab's image changes, yet the text blocks are still hidden and the rotation
        /// is still restarted.
        /// </summary>
        public void SetAnimationForSearch_Begin(bool isanimation, char type)
        {
            DoubleAnimation animation = null;
            // The transform is built once. Origin (0.5, 0.5) makes each image turn about its own
            // centre, and sharing one instance means every image shows the same angle.
            if(null == _rtf)
            {
                _rtf = new RotateTransform();

                SearchingImageTD.RenderTransform = _rtf;
                SearchingImageTD.RenderTransformOrigin = new Point(0.5, 0.5);

                SearchingImageBS.RenderTransform = _rtf;
                SearchingImageBS.RenderTransformOrigin = new Point(0.5, 0.5);

                SearchingImageCS.RenderTransform = _rtf;
                SearchingImageCS.RenderTransformOrigin = new Point(0.5, 0.5);

                SearchingImageCS12x.RenderTransform = _rtf;
                SearchingImageCS12x.RenderTransformOrigin = new Point(0.5, 0.5);

                SearchingImageTalleLix.RenderTransform = _rtf;
                SearchingImageTalleLix.RenderTransformOrigin = new Point(0.5, 0.5);
            }

            switch (type)
            {
                case 'T':
                    // Only when isanimation is false is the spinner shown and the header check box
                    // disabled; when it is true, just the shared rotation is restarted.
                    if (!isanimation)
                    {
                        SearchingImageTD.Visibility = Visibility.Visible;
                        TDHeaderCheckBox.IsEnabled = false;
                    }
                    break;

                case 'B':
                    if (!isanimation)
                    {
                        SearchingImageBS.Visibility = Visibility.Visible;
                        BSHeaderCheckBox.IsEnabled = false;
                    }
                    break;

                case 'C':
                    if (!isanimation)
                    {
                        SearchingImageCS.Visibility = Visibility.Visible;
                        CSHeaderCheckBox.IsEnabled = false;
                    }
                    break;

                case 'S':
                    if (!isanimation)
                    {
                        SearchingImageCS12x.Visibility = Visibility.Visible;
                        CS12xHeaderCheckBox.IsEnabled = false;
                    }
                    break;

                case 'H':
                    if (!isanimation)
                    {
                        SearchingImageTalleLix.Visibility = Visibility.Visible;
                        TalleLixHeaderCheckBox.IsEnabled = false;
                    }
                    break;
            }

            // Every tab's no-result text is hidden, not only the one for type, so starting any
            // search clears all earlier no-result messages.
            NoExistSearchingTextBlockTD.Visibility = Visibility.Hidden;
            NoExistSearchingTextBlockBS.Visibility = Visibility.Hidden;
            NoExistSearchingTextBlockCS.Visibility = Visibility.Hidden;
            NoExistSearchingTextBlockCS12x.Visibility = Visibility.Hidden;
            NoExistSearchingTextBlockTalleLix.Visibility = Visibility.Hidden;
            
            // One full turn per second, repeated forever. With FillBehavior.Stop the angle goes
            // back to its base value when the animation is removed.
            animation = new DoubleAnimation(0, 360, TimeSpan.FromSeconds(1), FillBehavior.Stop);

            animation.RepeatBehavior = RepeatBehavior.Forever;

            // SnapshotAndReplace drops any running rotation, so each Begin call restarts the turn
            // from 0 degrees for every image.
            _rtf.BeginAnimation(RotateTransform.AngleProperty, animation, HandoffBehavior.SnapshotAndReplace);
        }

        /// <summary>
        /// Hides the tab's spinner. When isExist is false it shows the no-result text and leaves
        /// the header check box disabled from Begin; when true it re-enables the check box. type
        /// defaults to 'T'.
        /// </summary>
        public void SetAnimationForSearch_End(bool isExist, char type = 'T')
        {
            switch (type)
            {
                case 'T':
                    SearchingImageTD.Visibility = Visibility.Hidden;
                    if (isExist == false)
                    {
                        NoExistSearchingTextBlockTD.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        NoExistSearchingTextBlockTD.Visibility = Visibility.Hidden;
                        TDHeaderCheckBox.IsEnabled = true;
                    }
                    break;

                case 'B':
                    SearchingImageBS.Visibility = Visibility.Hidden;
                    if (isExist == false)
                    {
                        NoExistSearchingTextBlockBS.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        NoExistSearchingTextBlockBS.Visibility = Visibility.Hidden;
                        BSHeaderCheckBox.IsEnabled = true;
                    }
                    break;

                case 'C':
                    SearchingImageCS.Visibility = Visibility.Hidden;
                    if (isExist == false)
                    {
                        NoExistSearchingTextBlockCS.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        NoExistSearchingTextBlockCS.Visibility = Visibility.Hidden;
                        CSHeaderCheckBox.IsEnabled = true;
                    }
                    break;

                case 'S':
                    SearchingImageCS12x.Visibility = Visibility.Hidden;
                    if (isExist == false)
                    {
                        NoExistSearchingTextBlockCS12x.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        NoExistSearchingTextBlockCS12x.Visibility = Visibility.Hidden;
                        CS12xHeaderCheckBox.IsEnabled = true;
                    }
                    break;

                case 'H':
                    SearchingImageTalleLix.Visibility = Visibility.Hidden;
                    if (isExist == false)
                    {
                        NoExistSearchingTextBlockTalleLix.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        NoExistSearchingTextBlockTalleLix.Visibility = Visibility.Hidden;
                        TalleLixHeaderCheckBox.IsEnabled = true;
                    }
                    break;
            }

            // The shared rotation is stopped only when type matches the last entry in bctTbl. Ends
            // reported for other types hide their image but leave the transform spinning.
            List<BroadcastingType> listBroacast = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.IsEnabledGlobalFunc.bctTbl;
            // Falls back to 'B' when the table is empty or its last entry is not one of the five
            // cases. For example, a table ending in BctCs gives 'C', so only an End call with 'C'
            // stops the spinner.
            char LastTabType = 'B';

            if (listBroacast.Count > 0)
            {
                switch (listBroacast[listBroacast.Count - 1])
                {
                    case BroadcastingType.BctTd:
                        LastTabType = 'T';
                        break;

                    case BroadcastingType.BctBs:
                        LastTabType = 'B';
                        break;

                    case BroadcastingType.BctCs:
                        LastTabType = 'C';
                        break;

                    case BroadcastingType.BctCs12:
                        LastTabType = 'S';
                        break;

                    case BroadcastingType.BctTalleLix:
                        LastTabType = 'H';
                        break;
                }
            }

            if (type == LastTabType)
            {
                // Passing null removes the animation, and the angle returns to its base value.
                // SetAnimationForSearch_Begin must have run at least once before this line is
                // reached, since _rtf is created only there.
                _rtf.BeginAnimation(RotateTransform.AngleProperty, null);
            }
        }
        
        /// <summary>
        /// Call around changes to a row's combo box made from data; while set, both the combo box
        /// and list selection handlers are silenced.
        /// </summary>
        public void LockChannelComboBoxChanged()
        {
            _bIsChannelComboBoxChanged = true;
        }

        public void ReleaseChannelComboBoxChanged()
        {
            _bIsChannelComboBoxChanged = false;
        }

        private void TDComboBoxValue_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            comboBoxValue_SelectionChanged(BroadcastingType.BctTd, sender, e);
        }

        private void BSComboBoxValue_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            comboBoxValue_SelectionChanged(BroadcastingType.BctBs, sender, e);
        }

        private void CSComboBoxValue_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            comboBoxValue_SelectionChanged(BroadcastingType.BctCs, sender, e);
        }

        private void CS12xComboBoxValue_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            comboBoxValue_SelectionChanged(BroadcastingType.BctCs12, sender, e);
        }

        private void TalleLixComboBoxValue_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            comboBoxValue_SelectionChanged(BroadcastingType.BctTalleLix, sender, e);
        }

        /// <summary>
        /// The sender must sit inside a ListViewItem, because item is dereferenced before any
        /// check. The suppression flags are read only after that lookup.
        /// </summary>
        private void comboBoxValue_SelectionChanged(BroadcastingType bct, object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            ListViewItem item = GetListViewItem(sender);

            if (IsChannelChangedFromData || _bIsChannelComboBoxChanged || false == item.IsLoaded)
            {
                return;
            }

            // A row's DataContext is its DisplayChannel. The event carries that channel and the
            // tab's broadcasting type, not the combo box's new selection.
            DisplayChannel dc = item.DataContext as DisplayChannel;
            if (dc != null)
            {

                if (UIComboBoxChanged != null)
                {
                    KeyValuePair<AppSettingCategoryID, KeyValuePair<BroadcastingType, DisplayChannel>> Content = new KeyValuePair<AppSettingCategoryID, KeyValuePair<BroadcastingType, DisplayChannel>>(
                                                                                                                    AppSettingCategoryID.AstChannelDispServiceSelectedIndex,
                                                                                                                    new KeyValuePair<BroadcastingType, DisplayChannel>(bct, dc));
                    UIComboBoxChanged(this, new AsyncEventWithDataArgs<KeyValuePair<AppSettingCategoryID, KeyValuePair<BroadcastingType, DisplayChannel>>>(Content, null, false, null, null));
                }
            }

                    
        }

        /// <summary>
        /// Walks up the visual tree from the sender to the enclosing row; a sender that is not a
        /// UIElement yields null.
        /// </summary>
        private ListViewItem GetListViewItem(object sender)
        {
            UIElement element = sender as UIElement;
            if (element == null) return null;

            return VisualTreeUtilities.FindVisualParent<ListViewItem>(element);

        }
        
        /// <summary>
        /// No lock flag is checked here, so this fires even during data pushes, always with
        /// AstChannelDispMyChannelIsSpecific and a null value.
        /// </summary>
        private void MyChannelCheckBox_ValueChanged(object sender, RoutedEventArgs e)
        {
            object obj = null;            
            if (MyChannelCheckBoxChanged != null)
            {
                KeyValuePair<AppSettingCategoryID, object> keyValue = new KeyValuePair<AppSettingCategoryID, object>(AppSettingCategoryID.AstChannelDispMyChannelIsSpecific, obj);
                MyChannelCheckBoxChanged(this, new AsyncEventWithDataArgs<KeyValuePair<AppSettingCategoryID, object>>(keyValue, null, false, null, null));
            }
        }
    }
}
