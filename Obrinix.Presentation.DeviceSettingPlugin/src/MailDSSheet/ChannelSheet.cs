/*
 * Drives the settings page for terrestrial television channels: it lists the received channels,
 * starts a fresh or merged channel scan, and shows the reception level of a chosen physical
 * channel. Load asks a ChannelInfoWarpper for the channel list asynchronously, and the completion
 * handler fills ChannelCollection sorted by channel number and then rebuilds two physical-info
 * lists from it. Both scan commands confirm with the user, hide this page's window, run the
 * initialization window and copy its terrestrial result back into ChannelCollection. The
 * physical-info command opens an AntennaLevelConfirmWindow bound to this object, where each
 * selection asks the wrapper for that item's level and the wrapper's events write it back. Control
 * should be read before Load runs, because Control creates ChannelPhysicalInfoGetBtnCmd and the
 * list rebuild calls RaiseCanExecuteChanged on it; the selection setters also need the wrapper
 * that Load creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Obrinix.Common;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.InitializeSettingPlugin;
using Obrinix.Presentation.SettingMsgBoxDialog;
using System.Collections.ObjectModel;
using Microsoft.Practices.Prism.Commands;
using System.Windows.Input;


namespace Obrinix.Presentation.DeviceSettingPlugin.MailDSSheet
{
    public class ChannelSheet : SettingSheetBase
    {
        /// <summary>
        /// The scan and load paths clear and refill this same instance instead of assigning a new
        /// one, so the view's binding keeps the same collection.
        /// </summary>
        private ObservableCollection<ChannelItem> _channelCollection = new ObservableCollection<ChannelItem>();

        public ChannelSheet()
		{
            
		}

        /// <summary>
        /// Built on the first read of Control and returned unchanged after that.
        /// </summary>
        private UserControl _control;

		#region 设置窗口属性

        /// <summary>
        /// 产品设置菜单项索引
        /// </summary>
		public override Int32 Id
		{
			get { return (int)SheetCategoryId.EpgBroadcast_Channel; }
		}

		/// <summary>
		/// 菜单项名称
		/// </summary>
		public override String Name
		{
			get { return GetString.GetResourceFromResourceDictionary("D_SET_CMENU_01_11").ToString(); }
		}

        /// <summary>
        /// 根结点菜单项标志
        /// </summary>
        public override Boolean IsRoot
        {
            get { return false; }
        }

        /// <summary>
        /// UserControl对象
        /// </summary>
        public override UserControl Control
        {
            get
            {
                // Commands, bindings and DataContext are set up only once, together with the
                // control.
                if (_control == null)
                {
                    ChannelUC control = new ChannelUC();
                    this.PrimaryScanBtnCmd = new RoutedCommand();
                    this.NextScanBtnCmd = new RoutedCommand();
                    // The CanExecute delegate for this command enables it once either the
                    // per-channel list or the default list holds entries.
                    this.ChannelPhysicalInfoGetBtnCmd = new DelegateCommand(this.ChannelPhysicalInfoGetBtnCmdExcute, this.ChannelPhysicalInfoGetBtnCmdCanExcute);

                    // RoutedCommands only reach these handlers through CommandBindings, so the
                    // bindings are added to ChannelUC, where its buttons route their commands.
                    this.PrimaryScanBtnCmdBinding = new CommandBinding(this.PrimaryScanBtnCmd, this.PrimaryScanBtnCmdExcute, this.PrimaryScanBtnCmdCanExcute);
                    this.NextScanBtnCmdBinding = new CommandBinding(this.NextScanBtnCmd, this.NextScanBtnCmdExcute, this.NextScanBtnCmdCanExcute);
                    control.CommandBindings.Add(this.PrimaryScanBtnCmdBinding);
                    control.CommandBindings.Add(this.NextScanBtnCmdBinding);

                    _control = control;
                    // DataContext is this sheet, so the XAML binds straight to the properties and
                    // commands below.
                    _control.DataContext = this;
                }

                return _control;
            }
        }

		#endregion

        #region 设置改变

        #region Save

        public override void Save(Boolean isSave = true)
        {
 
        }
        #endregion

        # region Load
        /// <summary>
        /// Created once by the first Load and then reused by reloads, by the selection setters and
        /// by the physical-info window.
        /// </summary>
        ChannelInfoWarpper _tdPhysicalInfoWarpper = null;

        public override void Load(Boolean isReload = false)
        {
            // A second Load does nothing unless isReload is true; a reload asks the wrapper for
            // the list again.
            if (_isLoaded && !isReload)
            {
                return;
            }

            if (_tdPhysicalInfoWarpper == null)
            {
                _tdPhysicalInfoWarpper = new ChannelInfoWarpper(_settingViewModel, BroadcastingType.TerrestrialTelevision);
            }

            #region ChannelListGetComplete事件响应处理函数

            // The handler is declared as null first so the lambda can refer to itself and
            // unsubscribe on its first call, which keeps repeated reloads from stacking handlers.
            EventHandler<AsyncEventWithDataArgs<object>> channellistComplete = null;
            channellistComplete = (s, e) =>
                {
                    _tdPhysicalInfoWarpper.ChannelListGetComplete -= channellistComplete;
                    // If Data is not a dictionary keyed by BroadcastingType, the handler returns
                    // without rebuilding the physical-info lists.
                    Dictionary<BroadcastingType, List<Channel>> tdChannelList = e.Data as Dictionary<BroadcastingType, List<Channel>>;
                    if (tdChannelList == null)
                        return;

                    // When Error is set, ChannelCollection is left as it was, but both
                    // physical-info lists are still rebuilt from it.
                    if (e.Error == null && tdChannelList != null)
                    {
                        foreach (var item in tdChannelList)
                        {
                            // Only the first TerrestrialTelevision entry is used; the loop stops
                            // after it.
                            if (item.Key == BroadcastingType.TerrestrialTelevision)
                            {
                                ObservableCollection<ChannelItem> tdchannelCollection = new ObservableCollection<ChannelItem>();
                                foreach (var listitem in item.Value)
                                {
                                    string msg = "TDChannelListGet:" + "serviceName=" + listitem.serviceName + " serviceId=" + listitem.serviceId.ToString() + " channelNumber=" + listitem.channelNumber;
                                    _log.Info(msg, this);
                                    ChannelItem channelItem = new ChannelItem(listitem, BroadcastingType.TerrestrialTelevision);
                                    tdchannelCollection.Add(channelItem);
                                 }

                                // The new items are put in ascending order of
                                // channel.channelNumber before they replace the old ones.
                                tdchannelCollection.Sort(Comparer<ChannelItem>.Create((x, y) => x.channel.channelNumber.CompareTo(y.channel.channelNumber)), System.ComponentModel.ListSortDirection.Ascending);

                                // The old contents are removed only once a terrestrial entry has
                                // been found; without one the previous list stays.
                                ChannelCollection.Clear();
                                tdchannelCollection.ExecuteForEach(h => ChannelCollection.Add(h));
                                break;
                            }
                        }
                    }

                    // The per-channel list is rebuilt from ChannelCollection first, and then the
                    // default list is rebuilt from _TdPhysicalChannels.
                    PrepareDataCollectionEx();
                    SetDefaultDataCollection();

                    // PrepareDataCollectionEx has already re-queried CanExecute, but on the first
                    // load the default list was still null at that moment; when no channel gave a
                    // per-channel entry the command is queried again now that the default list is
                    // filled.
                    if (this._channelphysicalinfo == null || this._channelphysicalinfo.Count == 0)
                    {
                        this.ChannelPhysicalInfoGetBtnCmd.RaiseCanExecuteChanged();
                    }
                };
            #endregion

            // The handler is attached before GetChannelList is called, so a completion raised
            // during that call is not missed.
            _tdPhysicalInfoWarpper.ChannelListGetComplete += channellistComplete;
            _tdPhysicalInfoWarpper.GetChannelList();
            // The flag is set as soon as the request starts, so a non-reload Load that comes
            // before the reply still returns early.
            _isLoaded = true;
        }
        #endregion

        public ObservableCollection<ChannelItem> ChannelCollection
        {
            get { return _channelCollection; }
            set
            {
                _channelCollection = value;
                this.OnPropertyChanged("ChannelCollection");
            }
        }


        private Channel _channelSelectedItem;
        public Channel ChannelSelectedItem
        {
            get { return _channelSelectedItem; }
            set
            {
                _channelSelectedItem = value;
                this.OnPropertyChanged("ChannelSelectedItem");
            }
        }

        private string _ChannelPhysicalFreq = string.Empty;

        #region 初次扫描

        public RoutedCommand PrimaryScanBtnCmd 
        { get; set; }
        private CommandBinding PrimaryScanBtnCmdBinding { get; set; }
        private void PrimaryScanBtnCmdExcute(object sender, ExecutedRoutedEventArgs e)
        {
            // Any answer other than OK cancels before the window is hidden; "\r\n" fills the
            // placeholder in the message text.
            if (SettingMsgBoxResult.OK != SettingMsgBox.Show(String.Format(GetString.GetResourceFromResourceDictionary("E_SET_DEV_03_08_01").ToString(), "\r\n"), String.Empty, SettingMsgBoxBtn.CancelOK, SettingMsgBoxImg.WarnInfo, this._ownerWnd))
                return;

            // The page's window is hidden before the initialization window opens.
            this.HideCurrentWnd();
 
            // The panel id chooses the scan mode; the next-scan command passes the merge id
            // instead.
            this.StartInitWndToScan(PanelID.TUNER_MATCHDEVCHECK_SCAN);
        }

        /// <summary>
        /// Opens the initialization window at the given panel and, after ShowInitDlg, reads its
        /// channel list. If the result is null or has no terrestrial entry, ChannelCollection is
        /// left unchanged. Otherwise the terrestrial items replace its contents in the order
        /// returned, without the channel-number sort that Load applies, and the per-channel
        /// physical list is rebuilt. The default list is not touched here.
        /// </summary>
        private void StartInitWndToScan(Obrinix.Presentation.InitializeSettingPlugin.PanelID id)
        {
            InitializeSettingPluginWindow initWnd = new InitializeSettingPluginWindow(id);
            // The owner is the hidden window's own owner, not the hidden window itself.
            initWnd.Owner = _ownerWnd.Owner;
            initWnd.ShowInitDlg();

            Dictionary<BroadcastingType, List<ChannelItem>> channelList = initWnd.GetChannelList();
            if (channelList != null)
            {
                foreach (var item in channelList)
                {
                    if (item.Key == BroadcastingType.TerrestrialTelevision)
                    {
                        ChannelCollection.Clear();
                        foreach (var listitem in item.Value)
                        {
                            this.ChannelCollection.Add(listitem);
                        }
                        PrepareDataCollectionEx();
                        break;

                    }
                }
            }            
        }

        private void PrimaryScanBtnCmdCanExcute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        #endregion




        #region 追加扫描
        public RoutedCommand NextScanBtnCmd { get; set; }
        private CommandBinding NextScanBtnCmdBinding { get; set; }
        /// <summary>
        /// Same steps as the first scan, but with the panel id that merges new results into the
        /// existing ones.
        /// </summary>
        private void NextScanBtnCmdExcute(object sender, ExecutedRoutedEventArgs e)
        {
            if (SettingMsgBoxResult.OK != SettingMsgBox.Show(String.Format(GetString.GetResourceFromResourceDictionary("E_SET_DEV_03_08_01").ToString(), "\r\n"), String.Empty, SettingMsgBoxBtn.CancelOK, SettingMsgBoxImg.WarnInfo, this._ownerWnd))
                return;

            this.HideCurrentWnd();

            this.StartInitWndToScan(PanelID.TUNER_MATCHDEVCHECK_SCAN_MERGE);
        }

        private void NextScanBtnCmdCanExcute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        #endregion

        #region 信道物理参数获取

        public DelegateCommand ChannelPhysicalInfoGetBtnCmd { get; set; }
        private CommandBinding ChannelPhysicalInfoGetBtnCmdBinding { get; set; }

        /// <summary>
        /// Non-null only while the window is open; the error handler uses it to decide whether to
        /// show a message and which window owns the message.
        /// </summary>
        private AntennaLevelConfirmWindow _physicalinfownd = null;
        private ObservableCollection<ChannelPhysicalInfo> _defaultphysicalinfo = null;

        /// <summary>
        /// Opens the physical-info window in one of two modes. With no per-channel entries it binds
        /// the default list and selects through the combo item. Otherwise it swaps which controls
        /// are visible, binds the per-channel list and selects through the number item. Setting the
        /// selection starts a level query through the setter, so the collection is assigned first.
        /// The wrapper events are attached before the modal ShowDialog and detached in Closed, so
        /// they do not pile up over repeated openings.
        /// </summary>
        private void ShowChannelPhysicalInfoWnd()
        {
            AntennaLevelConfirmWindow wnd = new AntennaLevelConfirmWindow();

            // Example: if every channel lacked freqChannelNo, PrepareDataCollectionEx left the
            // per-channel list empty and this default branch runs.
            if (this._channelphysicalinfo == null || this._channelphysicalinfo.Count == 0)
            {
                this.ChannelPhysicalInfoCollection = this._defaultphysicalinfo;
                this.ChannelSelectedCBItem   = this._defaultphysicalinfo.First();
            }
            else
            {
                wnd.ChannelCBFreq.Visibility = Visibility.Visible;
                wnd.ChannelCBList.Visibility = Visibility.Hidden;

                wnd.ChannelNumTB.Visibility = Visibility.Hidden;
                wnd.ChannelNumTBList.Visibility = Visibility.Visible;

                this.ChannelPhysicalInfoCollection = this._channelphysicalinfo;
                this.ChannelSelectedNumTBItem   = this._channelphysicalinfo.First();
            }
            
            wnd.DataContext = this;

            wnd.Owner = this._ownerWnd;

            this._physicalinfownd = wnd;
            // Both handlers must be attached before ShowDialog, which blocks until the window
            // closes.
            this._tdPhysicalInfoWarpper.PropertyChangedEvent += this.ChannelInfoWarpper_PropertyChangedEvent;
            this._tdPhysicalInfoWarpper.PhysicalInfoGetError += this.ChannelInfoWarpper_GetError;

            wnd.Closed += (s, e) =>
                {
                   // The window reference is cleared first so an error that arrives after closing
                   // shows no message, then the wrapper's query is stopped and its handlers are
                   // removed.
                   this._physicalinfownd = null;
                   this._tdPhysicalInfoWarpper.ChannelPhysicalInfoGetStop();
                   this._tdPhysicalInfoWarpper.PropertyChangedEvent -= this.ChannelInfoWarpper_PropertyChangedEvent;
                   this._tdPhysicalInfoWarpper.PhysicalInfoGetError -= this.ChannelInfoWarpper_GetError;
                }; 

            wnd.ShowDialog();
        }

        /// <summary>
        /// The last selection in each mode is kept between openings of the window, and the level
        /// handler reads it.
        /// </summary>
        ChannelPhysicalInfo _channelselectedcbitem = null;
        ChannelPhysicalInfo _channelselectednumtbitem = null;
        /// <summary>
        /// The level is copied from whichever item is selected. The combo box selection is used
        /// only while the default list is shown; in number-list mode the number item is used.
        /// </summary>
        private void ChannelInfoWarpper_PropertyChangedEvent(object sender, AsyncEventWithDataArgs<string> e)
        {
            if (e.Data.Equals("ChannelReceptionLevel")) // TD信道时为ChannelReceptionLevel
            {
                if (this._channelselectedcbitem != null && this.ChannelPhysicalInfoCollection == this._defaultphysicalinfo)
                    this.ReceptionLevel = this._channelselectedcbitem.ChannelReceptionLevel;
                else
                    this.ReceptionLevel = this._channelselectednumtbitem.ChannelReceptionLevel;
            }                
        }

        /// <summary>
        /// Picks the message for a failed physical-info query. An exception gives one general
        /// message. Otherwise Data is matched against fixed codes: 302, 304 and 309 share one text,
        /// and any code not listed falls to the default text. The icon stays Ok in every case.
        /// </summary>
        private void ChannelInfoWarpper_GetError(object sender, AsyncEventWithDataArgs<int> e)
        {
            string msg = string.Empty;
            SettingMsgBoxImg img = SettingMsgBoxImg.Ok;
            if (e.Error != null)
            {
                _log.Info("PhysicalInfoGet Exception:" + e.Error.Message, this);
                msg = String.Format(GetString.GetResourceFromResourceDictionary("E_SET_INIT_02_02").ToString(), "\r\n");
            }
            else
            {
                _log.Info("PhysicalInfoGet Error:" + e.Data.ToString(), this);
                switch (e.Data)
                {
                    case 100:
                        msg = String.Format(GetString.GetResourceFromResourceDictionary("E_SET_DEV_03_09_01").ToString(), "\r\n");
                        break;
                    case 120:
                        msg = String.Format(GetString.GetResourceFromResourceDictionary("E_SET_DEV_03_09_07").ToString(), "\r\n");
                        break;
                    case 300:
                        msg = String.Format(GetString.GetResourceFromResourceDictionary("E_SET_DEV_03_09_02").ToString(), "\r\n");
                        break;
                    case 301:
                        msg = String.Format(GetString.GetResourceFromResourceDictionary("E_SET_DEV_03_09_03").ToString(), "\r\n");
                        break;
                    case 302:
                        msg = String.Format(GetString.GetResourceFromResourceDictionary("E_SET_DEV_03_09_04").ToString(), "\r\n");
                        break;
                    case 303:
                        msg = String.Format(GetString.GetResourceFromResourceDictionary("E_SET_DEV_03_09_05").ToString(), "\r\n");
                        break;
                    case 304:
                        msg = String.Format(GetString.GetResourceFromResourceDictionary("E_SET_DEV_03_09_04").ToString(), "\r\n");
                        break;
                    case 306:
                        msg = String.Format(GetString.GetResourceFromResourceDictionary("E_SET_DEV_03_09_06").ToString(), "\r\n");
                        break;
                    case 309:
                        msg = String.Format(GetString.GetResourceFromResourceDictionary("E_SET_DEV_03_09_04").ToString(), "\r\n");
                        break;
                    default:
                        msg = String.Format(GetString.GetResourceFromResourceDictionary("E_SET_DEV_03_09_08").ToString(), "\r\n");
                        break;
                }
            }
            // The message is shown only while the physical-info window is open, and that window
            // owns it.
            if (this._physicalinfownd != null)
                SettingMsgBox.Show(msg, String.Empty, SettingMsgBoxBtn.OK, img, this._physicalinfownd);
         }

        private void ChannelPhysicalInfoGetBtnCmdExcute(object sender, ExecutedRoutedEventArgs e)
        {
            GetChannelPhysicalInfoThenShowInfoWnd();
        }

        /// <summary>
        /// The parameterless overload is the one the DelegateCommand created in Control runs.
        /// </summary>
        private void ChannelPhysicalInfoGetBtnCmdExcute()
        {
            GetChannelPhysicalInfoThenShowInfoWnd();
        }

        private ObservableCollection<ChannelPhysicalInfo> _channelinfo;
        /// <summary>
        /// Holds a reference to either _defaultphysicalinfo or _channelphysicalinfo; the level
        /// handler compares references to tell which mode is shown.
        /// </summary>
        public ObservableCollection<ChannelPhysicalInfo> ChannelPhysicalInfoCollection
        {
            get { return _channelinfo; }
            set
            {
                _channelinfo = value;
                this.OnPropertyChanged("ChannelPhysicalInfoCollection");
            }
        }

        #region 信道物理信息

        private void GetChannelPhysicalInfoThenShowInfoWnd()
        {
            ShowChannelPhysicalInfoWnd();
        }

        private ObservableCollection<ChannelPhysicalInfo> _channelphysicalinfo = null;
        private void PrepareDataCollection()
        {
            if (this._channelphysicalinfo == null)
            {
                this._channelphysicalinfo = new ObservableCollection<ChannelPhysicalInfo>();
                foreach (string phyinfo in ChannelPhysicalInfo._TdPhysicalChannels )
                {
                    this._channelphysicalinfo.Add(
                        new ChannelPhysicalInfo(BroadcastingType.TerrestrialTelevision, phyinfo,
                            string.Empty, string.Empty, string.Empty,0,
                            ChannelPhysicalInfo.ChannelListType.ChannelList_Default)); 
                }
            }
            this.ChannelSelectedCBItem = this._channelphysicalinfo.First();
        }

        /// <summary>
        /// Rebuilds the default list with one ChannelList_Default entry per string in
        /// _TdPhysicalChannels, each with empty number and service name and a level of 0. It clears
        /// the old entries instead of replacing the instance, so reloads do not duplicate entries
        /// and a bound view keeps the same collection.
        /// </summary>
        private void SetDefaultDataCollection()
        {

            if (this._defaultphysicalinfo == null)
            {
                this._defaultphysicalinfo = new ObservableCollection<ChannelPhysicalInfo>();
            }
            else
            {
                _defaultphysicalinfo.Clear();
            }

            foreach (string phyinfo in ChannelPhysicalInfo._TdPhysicalChannels)
            {
                this._defaultphysicalinfo.Add(
                    new ChannelPhysicalInfo(BroadcastingType.TerrestrialTelevision, phyinfo,
                        string.Empty, string.Empty, string.Empty, 0,
                        ChannelPhysicalInfo.ChannelListType.ChannelList_Default));
            }
        }

        /// <summary>
        /// Rebuilds the per-channel list with one ChannelList_Normal entry per ChannelCollection
        /// item, in collection order. Items with a null or empty freqChannelNo are skipped, and two
        /// channels that share a frequency give two entries. It ends by re-querying the command's
        /// CanExecute.
        /// </summary>
        private void PrepareDataCollectionEx()
        {
            if (this._channelphysicalinfo == null)
            {
                this._channelphysicalinfo = new ObservableCollection<ChannelPhysicalInfo>();
            }
            else
            {
                _channelphysicalinfo.Clear();
            }

            string freq;
            bool isdefault;
            foreach (ChannelItem nchannelItem in ChannelCollection)
            {
                 if (string.IsNullOrEmpty(nchannelItem.channel.freqChannelNo))
                {
                    continue;
                }

                freq = string.Empty;
                // A frequency containing "C" gets the CATV prefix and any other gets UHF: "C23"
                // becomes "CATV-C23" and "27" becomes "UHF-27".
                if (nchannelItem.channel.freqChannelNo.Contains("C"))
                    freq = "CATV-" + nchannelItem.channel.freqChannelNo;
                else
                    freq = "UHF-" + nchannelItem.channel.freqChannelNo;
                
                
                isdefault = false;
                
                if (!isdefault)
                {
                    this._channelphysicalinfo.Add(
                        new ChannelPhysicalInfo(BroadcastingType.TerrestrialTelevision, freq,
                        string.Empty, nchannelItem.ChannelNumber, nchannelItem.channel.serviceName, 0,
                        ChannelPhysicalInfo.ChannelListType.ChannelList_Normal));
                }
            }

            this.ChannelPhysicalInfoGetBtnCmd.RaiseCanExecuteChanged();
        }

        private void SortChannelPhysicalinfo()
        {
            if ( _channelphysicalinfo == null || _channelphysicalinfo.Count == 0 )
                return;
            ObservableCollection<ChannelPhysicalInfo> temp = new ObservableCollection<ChannelPhysicalInfo>();
            foreach ( string phyinfo in ChannelPhysicalInfo._TdPhysicalChannels )
            {
                foreach (ChannelPhysicalInfo info in _channelphysicalinfo )
                {
                    if (phyinfo.Equals(info.ChannelPhysicalFreq))
                        temp.Add(info);
                }
            }
 
            _channelphysicalinfo.Clear();
            _channelphysicalinfo = temp;
        }

        private void ChannelPhysicalInfoGetBtnCmdCanExcute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

       /// <summary>
       /// Returns true when either list has at least one entry. Before the first Load reply both
       /// lists are null, so the command stays disabled.
       /// </summary>
       private bool ChannelPhysicalInfoGetBtnCmdCanExcute()
        {
            bool isExcute = false;
            if ((_channelphysicalinfo != null && _channelphysicalinfo.Count > 0)||
                (_defaultphysicalinfo != null && _defaultphysicalinfo.Count > 0))
            {
                isExcute = true;
            }

            return isExcute;
        }

        #endregion

        #endregion

        #region 信道物理信息

        /// <summary>
        /// A null value is ignored, so the last selection and the values shown stay. A real value
        /// copies its number and service name, sets the level to 0, and asks the wrapper for this
        /// item's physical info; the new level comes later through PropertyChangedEvent.
        /// </summary>
        public ChannelPhysicalInfo ChannelSelectedCBItem
        {
            get
            {
                return _channelselectedcbitem;
            }
            set
            {
                if (value == null)
                    return;

                this._channelselectedcbitem = value;
                this.OnPropertyChanged("ChannelSelectedCBItem");
                this.ChannelNum = this._channelselectedcbitem.ChannelNumber;
                this.ChannelServiceName = this._channelselectedcbitem.ChannelServiceName;
                this.ReceptionLevel = 0;
                this._tdPhysicalInfoWarpper.GetChannelListPhysicalInfo(this._channelselectedcbitem);
            }
        }

        /// <summary>
        /// Works like the combo selection, but copies the physical frequency instead of the channel
        /// number.
        /// </summary>
        public ChannelPhysicalInfo ChannelSelectedNumTBItem
        {
            get
            {
                return _channelselectednumtbitem;
            }
            set
            {
                if (value == null)
                    return;

                this._channelselectednumtbitem = value;
                this.OnPropertyChanged("ChannelSelectedNumTBItem");
                this.ChannelPhysicalFreq = this._channelselectednumtbitem.ChannelPhysicalFreq;
                this.ChannelServiceName = this._channelselectednumtbitem.ChannelServiceName;
                this.ReceptionLevel = 0;
                this._tdPhysicalInfoWarpper.GetChannelListPhysicalInfo(this._channelselectednumtbitem);
            }
        }
       

        public string ChannelPhysicalFreq
        {
            get { return _ChannelPhysicalFreq; }
            set
            {
                _ChannelPhysicalFreq = value;
                this.OnPropertyChanged("ChannelPhysicalFreq");
            }
        }

        private string _channelNum = string.Empty;
        public string ChannelNum
        {
            get { return _channelNum; }
            set
            {
                _channelNum = value;
                this.OnPropertyChanged("ChannelNum");
            }
        }

        private string _channelServiceName = string.Empty;
        public string ChannelServiceName
        {
            get { return _channelServiceName; }
            set
            {
                _channelServiceName = value;
                this.OnPropertyChanged("ChannelServiceName");
            }
        }

        private Int32 _receptionLevel = 0;
        /// <summary>
        /// Each set also rebuilds ReceptionLevelstr from the new number.
        /// </summary>
        public Int32 ReceptionLevel
        {
            get { return _receptionLevel; }
            set
            {
                _receptionLevel = value;
                this.OnPropertyChanged("ReceptionLevel");
                this.ReceptionLevelstr = value.ToString();
            }
        }

        /// <summary>
        /// Starts as the resource text with "%d" replaced by "0", so the text before any query
        /// reads as level 0.
        /// </summary>
        private String _receptionLevelstr = GetString.GetResourceFromResourceDictionary("D_SET_DEV_07_01_06").ToString().Replace("%d", "0");
        public String  ReceptionLevelstr 
        {
            get { return _receptionLevelstr; }
            set
            { 
                // The text is rebuilt from the resource on each set: with a value of "45", "%d"
                // becomes "45". If the resource has no "%d", the text is shown without the number.
                _receptionLevelstr= GetString.GetResourceFromResourceDictionary("D_SET_DEV_07_01_06").ToString();
                if ( _receptionLevelstr.Contains("%d"))
                    _receptionLevelstr = _receptionLevelstr.Replace("%d", value.ToString());
                this.OnPropertyChanged("ReceptionLevelstr");
            }
        }

        #endregion
    }
    
    #endregion
}
