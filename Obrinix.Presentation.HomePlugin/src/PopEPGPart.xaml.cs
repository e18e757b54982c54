/*
 * Shows a ranked list of upcoming programs taken from ResultCollection and lets the user expand
 * one entry and move among its keyword and action buttons with the arrow keys. SetAttationEPG,
 * once ResultCollection is set, calls GetSettingAppFilter, which filters by the stored interest
 * and exclusion settings, sorts with the comparer supplied through GetPopCompareMethodDelegate and
 * publishes the result as FilterCollection; UpdateAttationEPG later prunes programs that have
 * ended. The expanded entry is tracked twice: AttationEPGSelectd and AttationEPGPreviewSelected
 * hold the current and previous list containers, and _popEPGCurrent and _popEPGPreview hold their
 * items, whose IsDefaultStyle flag records whether each is expanded. _selectedIndex and
 * _indexCount carry the keyboard position between the key and focus handlers. User actions leave
 * the control through delegate fields, several of which are called without a null check, so the
 * host must assign them before the list is filled or clicked.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Obrinix.Business;
using Obrinix.Common;
using Obrinix.Common.Telemetry;
using Obrinix.Common.Utility;
using Obrinix.Presentation.ComDef;
using static Obrinix.Presentation.ComDef.EPGItem;
using static Obrinix.Presentation.ComDef.QueryLocalDataBase.FutureItem;
using Obrinix.Presentation.ComDef.Utility;
using Obrinix.Presentation.ScheduleDialog;
using Obrinix.Presentation.UISharedControl;

namespace Obrinix.Presentation.HomePlugin
{
    public partial class PopEPGPart : UserControl, INotifyPropertyChanged
    {
        //scroll
        ObrinixScrollViewer _obrinixScrollViewer;

        /// <summary>
        /// Vertical bar of the list's scroll viewer, captured in ObrinixScrollViewer_Loaded;
        /// FadeAnimation animates its opacity, so it must be set before the mouse enters or leaves
        /// the viewer.
        /// </summary>
        ScrollBar _obrinixVerticalScrollBar;

        //Selected AttationEPGSelectd
        ObrinixListBoxItem AttationEPGSelectd;

        /// <summary>
        /// Container expanded before the current one; OpenItemClick shifts AttationEPGSelectd into
        /// it, SetRelationEPGKeyWord collapses it, and ReceiveClosedMessage clears it together with
        /// AttationEPGSelectd.
        /// </summary>
        ObrinixListBoxItem AttationEPGPreviewSelected;

        ///<summary>
        /// Notify other parts to do something because position is pressed.
        /// </summary>
        public DelegateForKeyWord OnKeyWord;

        ///<summary>
        /// Notify other parts to do something because detail is pressed.
        /// </summary>
        public DelegateForPopEPG OnDetail;

        ///<summary>
        /// Notify other parts to do something because reservation is pressed.
        /// </summary>
        public DelegateForPopEPG OnReserved;

        ///<summary>
        /// Notify other parts to do something because reservation is delete.
        /// </summary>
        public DelegateForPopEPG OnReservedDel;

        ///<summary>
        /// Notify other parts to do something because Item is pressed.
        /// </summary>
        public DelegateForPopEPG OnPlayProgram;

        ///<summary>
        /// Notify other parts to do something because KeyWord is pressed.
        /// </summary>
        public DelegateForGuide OnGuide;

        ///<summary>
        /// Notify other parts to do something because same item is attended.
        /// </summary>
        public DelegateForSendClosedMessage SendClosedMessage;

        ///<summary>
        /// Notify other parts to do something because ChangeCondition is pressed.
        /// </summary>
        public DelegateForNoParameter OnChangeCondition;

        /// <summary>
        /// delegate for CanExecuteChanged,which is used to refresh CommandParameter.
        /// </summary>
        public DelegateForNoParameter CanExecuteChanged;

        /// <summary>
        /// Notify other parts to do something to get pop epg compare method.
        /// </summary>
        public DelegateForGetPopCompare GetPopCompareMethodDelegate;

        /// <summary>
        /// Notify whether current item is playing or not.
        /// </summary>
        public DelegateForJudgeIsPlaying IsPlayingPopEPGDelegate;

        int _keyWordCount = 0;
        /// <summary>
        /// Gets and sets KeyWord count.
        /// </summary>
        public int KeyWordCount
        {
            get
            {
                return _keyWordCount;
            }
            set
            {
                _keyWordCount = value;
                OnPropertyChanged("KeyWordCount");
            }
        }

        /// <summary>
        /// Unfiltered input list. Setting it does not refilter; SetAttationEPG must be called
        /// afterwards to rebuild FilterCollection.
        /// </summary>
        ObservableCollection<NetEPGItem> _resultCollection;
        /// <summary>
        /// Gets and Sets ResultCollection.
        /// </summary>
        public ObservableCollection<NetEPGItem> ResultCollection
        {
            get
            {

                return _resultCollection;
            }
            set
            {
                _resultCollection = value;
                OnPropertyChanged("ResultCollection");
            }
        }

        /// <summary>
        /// After a filter pass this holds the same List instance as _filterCollectionList, so
        /// clearing or pruning either one changes both.
        /// </summary>
        List<NetEPGItem> _FilterCollection;
        /// <summary>
        /// Gets and Sets Filter Result Collection.
        /// </summary>
        public List<NetEPGItem> FilterCollection
        {
            get
            {
                return _FilterCollection;
            }
            set
            {
                _FilterCollection = value;
                OnPropertyChanged("FilterCollection");
            }
        }

        /// <summary>
        /// Keywords that SetRelationEPGKeyWord copies, as plain strings, into the expanded item's
        /// own KeyWordList.
        /// </summary>
        HomeKeyWordList _keywordlist;
        /// <summary>
        /// Gets and sets the HomeKeyWordList.
        /// </summary>
        public HomeKeyWordList KeyWordList
        {
            get
            {
                return _keywordlist;
            }
            set
            {
                _keywordlist = value;
                OnPropertyChanged("KeyWordList");
            }
        }

        /// <summary>
        /// Filled by GetAreaInfo from the W_M_HOME_013 format string and the matching area's
        /// display text; it stays empty while the area is unknown.
        /// </summary>
        string _areaName = string.Empty;
        /// <summary>
        /// Gets and Sets the AreaName.
        /// </summary>
        public string AreaName
        {
            get
            {
                return _areaName;
            }
            set
            {
                _areaName = value;
                OnPropertyChanged("AreaName");

            }
        }

        double _popOpacity = 0;
        /// <summary>
        /// Gets and Sets the PopOpacity.
        /// </summary>
        public double PopOpacity
        {
            get
            {
                // A zero backing value means not yet loaded, so the first read pulls OpacityOption
                // from the settings and falls back to 0.9 when the read fails. Setting the
                // property to 0 makes the next read load it from the settings again.
                if (0 == _popOpacity)
                {
                    object pValue;
                    if (AppSettingMgr.GetInstance().GetSettingValue(SettingPropertyKey.OpacityOption, out pValue))
                    {
                        AppOpacityValue pOpacity = pValue as AppOpacityValue;
                        this._popOpacity = pOpacity.OpacityValue;
                    }
                    else
                    {
                        this._popOpacity = 0.9;
                    }
                }

                return this._popOpacity;
            }
            set
            {
                this._popOpacity = value;
                OnPropertyChanged("PopOpacity");
            }
        }

        //
        // popEPG dialog current object
        //
        NetEPGItem _netEPGItem;
        /// <summary>
        /// Item last opened by OpenItemClick. Every action button passes this item to its delegate,
        /// whichever row the button was in. The setter raises no change notification.
        /// </summary>
        public NetEPGItem NetEPGItem
        {
            get
            {
                return _netEPGItem;
            }
            set
            {
                _netEPGItem = value;
            }
        }

        /// <summary>
        /// Item expanded before _popEPGCurrent; SetRelationEPGKeyWord sets its IsDefaultStyle back
        /// to true when it collapses that item's container.
        /// </summary>
        NetEPGItem _popEPGPreview;

        /// <summary>
        /// Item currently expanded. ExtendAttationEPGStyle_Loaded sets its IsDefaultStyle to false,
        /// and ReceiveClosedMessage only collapses it while that flag is false.
        /// </summary>
        NetEPGItem _popEPGCurrent;

        /// <summary>
        /// Public backing field; assigning it directly skips the play check in the RightFocus
        /// setter.
        /// </summary>
        public NetEPGItem _rightFocus;

        /// <summary>
        /// When focus moving to Item, the digView will change the Focus.
        /// </summary>
        public NetEPGItem RightFocus
        {
            get
            {
                return this._rightFocus;
            }
            set
            {
                this._rightFocus = value;
                // IsPlayingPopEPGDelegate must be assigned before a non-null value is set here.
                // The setter only ever turns IsPlayEnabled on; it never clears it for an item that
                // is not playing.
                if (null != _rightFocus && IsPlayingPopEPGDelegate(_rightFocus.Item))
                {
                    RightFocus.IsPlayEnabled = true;
                }
            }
        }

        /// <summary>
        /// Starts as Digital and is overwritten from the opened item in OpenItemClick; every action
        /// delegate receives it alongside NetEPGItem.
        /// </summary>
        BroadcastingType _currentBroadcastingType = BroadcastingType.Digital;

        /// <summary>
        /// Gets and sets CurrentBroadcastingType.
        /// </summary>
        public BroadcastingType CurrentBroadcastingType
        {
            get
            {
                return _currentBroadcastingType;
            }
            set
            {
                _currentBroadcastingType = value;
            }
        }

        bool _isOnLine = true;
        /// <summary>
        /// Get and Set Network connection condition.
        /// </summary>
        public bool IsOnLine
        {
            get
            {
                return _isOnLine;
            }
            set
            {
                _isOnLine = value;
                OnPropertyChanged("IsOnLine");

                // A change in connectivity recomputes the schedule and play flags of the opened
                // item, so its buttons follow the new state.
                IsCurrentEPGEnabled();
            }
        }

        DeviceService _MainDevice;

        ///<summary>
        /// Gets and set or Notify other parts to do something to get  Device.
        /// </summary>
        public DeviceService MainDevice
        {
            get
            {
                return _MainDevice;
            }
            set
            {
                _MainDevice = value;
                OnPropertyChanged("MainDevice");
            }
        }

        PresentationLog _log;

        /// <summary>
        /// Log.
        /// </summary>
        PresentationLog Log
        {
            get
            {
                // Logger is created on first use and then reused.
                if (_log == null)
                {
                    _log = new PresentationLog(LoggerConfig.HomePlugin);
                }
                return _log;
            }
        }

        /// <summary>
        /// Method to send OP message
        /// </summary>
        public DelegateForSetOPFlag SetOPFlag
        {
            get;
            set;
        }

        /// <summary>
        /// Gets and sets ITelemetry to save data.
        /// </summary>
        public ITelemetry Telemetry
        {
            get;
            set;
        }

        /// <summary>
        /// Called once for each item in FilterCollection by ChangeClassificationColor without a
        /// null check, so it must be assigned before GetSettingAppFilter runs.
        /// </summary>
        public DelegateForPopEPGChangeGenerColor ChangeGenerColor
        {
            get;
            set;
        }

        /// <summary>
        /// Working list reused across filter passes: it is cleared rather than replaced, then
        /// published through FilterCollection.
        /// </summary>
        List<NetEPGItem> _filterCollectionList;

        /// <summary>
        /// Index of the item last opened through OpenItemClick; -1 means nothing has been opened
        /// yet. ReceiveClosedMessage clears the list's own selection but not this field, so the
        /// arrow keys resume from the last opened index.
        /// </summary>
        int _selectedIndex = -1;

        /// <summary>
        /// Index that homeAttationEPGContentListBoxGotFocus has already moved focus to; it blocks
        /// repeat refocusing until _selectedIndex changes or Tab resets it to -1.
        /// </summary>
        int _indexCount = -1;

        /// <summary>
        /// True while the list holds keyboard focus; set by the got-focus and lost-focus handlers
        /// of the list.
        /// </summary>
        public bool IsGotFocus = false;

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the given name whether or not the value actually changed.
        /// </summary>
        public void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion

        #region public delegator
        /// <summary>
        /// Raised before an item is opened or given right focus by a click.
        /// </summary>
        public event DelegateForRecoverPluginAndNaviAnimation RecoverPluginAndNaviAnimationEvent;
        #endregion


        /// <summary>
        /// DataContext is set to the control itself before InitializeComponent so that bindings in
        /// the markup resolve against these properties. MainDevice is still null at this point, so
        /// GetAreaInfo can only fill AreaName when an area id is already stored; otherwise no
        /// device request is made here.
        /// </summary>
        public PopEPGPart()
        {
            this.DataContext = this;
            InitializeComponent();

            GetAreaInfo();
        }

        /// <summary>
        /// Re-initialize DetailPlugin model if it is opened before.
        /// </summary>
        public void InitPopEPG()
        {
            // After a filter pass FilterCollection and _filterCollectionList are the same list, so
            // this empties both. No change notification is raised for the clear.
            if (FilterCollection != null)
            {
                FilterCollection.Clear();
            } 
        }

        /// <summary>
        /// Get Area info.
        /// </summary>
        public void GetAreaInfo()
        {
            // Asks the device for the area id only when none is stored and MainDevice is set. The
            // reply is stored only when it has no error and a non-zero value, and GetAreaInfo then
            // runs again and takes the lookup branch.
            AreaId dbarea = AppSettingMgr.GetInstance().DBAreaID;
            if (dbarea == AreaId.NotSetup)
            {
                if (null != MainDevice)
                {
                    AreaInfo areaInfo = new AreaInfo(this.MainDevice);
                    // Declared as null first so the lambda can refer to itself and unsubscribe
                    // after the first completion.
                    EventHandler<AsyncEventWithDataArgs<int>> dataHandle = null;
                    dataHandle = (s, e) =>
                    {
                        // Completed only one time.
                        areaInfo.Completed -= dataHandle;
                        if (null != e && null == e.Error && e.Data != 0)
                        {
                            AppSettingMgr.GetInstance().DBAreaID = (AreaId)e.Data;
                            // Recursion ends after one level, because the stored id no longer
                            // equals NotSetup unless the device reports a value that maps to it.
                            GetAreaInfo();
                        }
                    };
                    areaInfo.Completed += dataHandle;
                    areaInfo.GetAreaInfo();
                }
            }
            else
            {
                // Linear search of the known areas; if no entry matches, AreaName keeps its
                // previous value.
                foreach (AreaIdItem areaItem in AreaIdItem.AreaIds)
                {
                    if (areaItem.Id == dbarea)
                    {
                        this.AreaName =
                            string.Format((string)GetString.GetResourceFromResourceDictionary("W_M_HOME_013"),
                                          areaItem.Display);
                        break;
                    }
                }
            }

            // When a device request is still pending, this logs the AreaName from before the
            // reply.
            Log.Info(string.Format("<PopEPGPart> [GetAreaInfo] AreaName = {0}", this.AreaName), this);
        }

        /// <summary>
        /// Set the Attation EPG.
        /// </summary>
        public void SetAttationEPG()
        {
            // Entry point after ResultCollection changes. A non-empty result is filtered and the
            // message text is hidden. Otherwise the message text is shown and FilterCollection is
            // set to null, leaving _filterCollectionList as it was.
            if (null != this.ResultCollection && this.ResultCollection.Count != 0)
            {
                GetSettingAppFilter();
                this.homeAttationEPGContentText.Visibility = Visibility.Collapsed;
            }
            else
            {
                bool isNetwork = CheckMoudle.Instance.CheckNetworkState();
                if(!isNetwork)
                {
                    // Offline: two resource strings joined by a newline; online with no result: a
                    // single message.
                    this.homeAttationEPGContentText.Text = string.Format("{0}\n{1}",(string)GetString.GetResourceFromResourceDictionary("W_M_HOME_107"),
                                                                                       (string)GetString.GetResourceFromResourceDictionary("W_M_HOME_108"));
                }
                else
                {
                     this.homeAttationEPGContentText.Text = (string)GetString.GetResourceFromResourceDictionary("W_M_HOME_024");
                }
               
                this.FilterCollection = null;
                this.homeAttationEPGContentText.Visibility = Visibility.Visible;
            }
        }


        /// <summary>
        /// Get the setting app filter.
        /// </summary>
        public void GetSettingAppFilter()
        {
            // interestList is used with Contains below, so the settings must return a non-null
            // list whenever ResultCollection has items.
            List<ContentSort> interestList;
            AppSettingMgr.GetInstance().GetAppSettingInterestedRecordContent(out interestList);// get interest type by setting

            object value;
            // exceptFlg only reports whether the read succeeded; exceptSetting is null when the
            // stored value is not an AppSettingPopEPGExcept, and the check below then skips the
            // exclusion filter.
            bool exceptFlg = AppSettingMgr.GetInstance().GetSettingValue(SettingPropertyKey.ExceptOption, out value);// get except setting by setting
            AppSettingPopEPGExcept exceptSetting = value as AppSettingPopEPGExcept;
           

            // FilterCollection may point at this same list, so clearing it also empties what the
            // list shows until the reassignment below.
            if (null == _filterCollectionList)
            {
                _filterCollectionList = new List<NetEPGItem>();
            }
            else
            {
                _filterCollectionList.Clear();
            }

            if (null != this.ResultCollection && this.ResultCollection.Count != 0)
            {
                bool interestFlg = false;

                // Device time, not the PC clock, decides whether a program has ended. An item
                // whose EndDate equals this time is kept.
                DateTime dt = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.GetDeviceTime(MainDevice);

                foreach (NetEPGItem netepgitem in this.ResultCollection)
                {
                    if (netepgitem.Item.EndDate < dt)//processed
                    {
                        continue;
                    }

                    // Reset for each item so a match on an earlier item does not carry over.
                    interestFlg = false;

                    #region interest filter
                    //interest filter
                    if (!interestList.Contains(ContentSort.DataBroadcast) && netepgitem.Item.BroadcastingType == BroadcastingType.Data)
                    {
                        continue;
                    }
                    if (!interestList.Contains(ContentSort.VideoBroadcast)
                        && netepgitem.Item.BroadcastingType == BroadcastingType.Video)
                    {
                        continue;
                    }
                    if (!interestList.Contains(ContentSort.VoiceBroadcast)
                     && netepgitem.Item.BroadcastingType == BroadcastingType.Voice)
                    {
                        continue;
                    }


                    // Free_CA_mode of 0 counts as Public and any value above 0 as ValuablePublic;
                    // each needs its own interest entry for the item to survive.
                    if (!interestList.Contains(ContentSort.Public)
                        && netepgitem.Item.Free_CA_mode == 0)
                    {
                        continue;
                    }

                    if (!interestList.Contains(ContentSort.ValuablePublic)
                        && netepgitem.Item.Free_CA_mode > 0)
                    {
                        continue;
                    }

                    #endregion

                    #region except filter

                    // Exclusion words are applied only after the read succeeded and a list of
                    // words exists; any match drops the item.
                    if (exceptFlg)
                    {
                        if (null != exceptSetting && null != exceptSetting.ExceptString
                        && ItemContainsExceptString(exceptSetting.ExceptString, netepgitem))
                        {
                            continue;
                        }
                    }
                    #endregion

                    // An item with content descriptors is kept when any descriptor's
                    // ContentNibbleLevel1 equals the numeric value of a selected ContentSort, or
                    // when ContentAll is selected. For example, a descriptor with level 3 matches
                    // if the interest list holds a ContentSort whose value is 3. An item without
                    // descriptors is kept only when Infomation is selected.
                    if (null != netepgitem.Item.ContentList && netepgitem.Item.ContentList.Count > 0)
                    {
                        foreach (ContentDescriptor cd in netepgitem.Item.ContentList)
                        {
                            foreach (ContentSort interstSort in interestList)
                            {
                                if (cd.ContentNibbleLevel1 == (int)interstSort || interstSort == ContentSort.ContentAll)
                                {
                                    interestFlg = true;
                                    // Stops scanning interests once one matches this descriptor.
                                    break;
                                }
                            }
                            if (interestFlg)
                            {
                                this._filterCollectionList.Add(netepgitem);
                                // Stops after the first matching descriptor so the item is added
                                // only once.
                                break;
                            }
                        }
                    }
                    else if (interestList.Contains(ContentSort.Infomation))
                    {
                        this._filterCollectionList.Add(netepgitem);
                    }
                }
            }

            #region get rank logic and set filter collection
            // The host supplies the ranking through GetPopCompareMethodDelegate, which must be
            // assigned. List.Sort is not stable, so items the comparer ranks equal may change
            // their relative order.
            IComparer<NetEPGItem> comparer = this.GetPopCompareMethodDelegate();
            this._filterCollectionList.Sort(comparer);

            // The same list instance is published again; going through null first makes the
            // property value actually differ, so a bound target rebuilds instead of seeing an
            // unchanged reference.
            this.FilterCollection = null;

            this.FilterCollection = this._filterCollectionList;

            // Colours are applied after publishing because ChangeClassificationColor walks
            // FilterCollection.
            ChangeClassificationColor();
            #endregion
        }

        /// <summary>
        /// Match ItemContainsExceptString.
        /// </summary>
        /// <param name="exceptString">exceptString</param>
        /// <param name="item">item</param>
        /// <returns>true: contains; false: not contain</returns>
        bool ItemContainsExceptString(List<string> exceptString, NetEPGItem item)
        {
            // Returns true when any non-empty word occurs as a case-sensitive substring of the
            // detail, the title, the service name or the formatted channel number. For example,
            // with channel 101 branch 2 the number text is "101-2", so the word "01-" matches. A
            // null list or a list of only empty words returns false.
            bool isContain = false;
            if (null != exceptString)
            {
                string channelNumberString;
                foreach (string exceptWord in exceptString)
                {
                    if (!string.IsNullOrEmpty(exceptWord))
                    {
                        channelNumberString = ChannelNumConveter(item);
                        if ((!string.IsNullOrEmpty(item.Item.Detail) && item.Item.Detail.Contains(exceptWord)) ||
                            (!string.IsNullOrEmpty(item.Item.Title) && item.Item.Title.Contains(exceptWord)) ||
                            (!string.IsNullOrEmpty(item.Channel.serviceName) && item.Channel.serviceName.Contains(exceptWord)) ||
                            (!string.IsNullOrEmpty(channelNumberString) && channelNumberString.Contains(exceptWord)))
                        {
                            isContain = true;
                            break;
                        }
                    }
                }
            }
            return isContain;
        }

        /// <summary>
        /// Channel number con verter.
        /// </summary>
        /// <param name="item">item</param>
        /// <returns>channnel num</returns>
        string ChannelNumConveter(NetEPGItem item)
        {
            // Pads the channel number to at least three digits and adds the branch only when it is
            // non-null and non-zero. Example: 5 gives "005", 5 with branch 1 gives "005-1", 1234
            // stays "1234". A null channel number gives an empty string, which never matches an
            // exclusion word.
            string num = string.Empty;
            int? channelNumber = item.Channel.channelNumber;
            int? branchNumber = item.Channel.branchNumber;
            if (channelNumber != null)
            {
                if (branchNumber != null && branchNumber != 0)
                {
                    num = string.Format("{0:D3}-{1}", channelNumber.Value, branchNumber.Value);
                }
                else
                {
                    num = string.Format("{0:D3}", channelNumber.Value);
                }
            }

            return num;
        }

        /// <summary>
        /// Update the Attation EPG.
        /// </summary>
        public void UpdateAttationEPG()
        {
            // Drops programs whose end time has passed on the device clock. Nothing happens until
            // a filter pass has created the list and MainDevice is set. The remaining items keep
            // their sorted order, so no new sort or colouring is needed.
            if (this._filterCollectionList != null && null != this.MainDevice)
            {
                bool needUpdateFlg = false;

                DateTime nowSystemDateTime = ObrinixPCommonFactory.GetPCommonFactoryInstance().Devicemanager.GetDeviceTime(MainDevice);

                // Matches are collected first and removed in a second loop, so the list being
                // searched is not changed while it is scanned.
                List<NetEPGItem> listEPGItem = this._filterCollectionList
                    .FindMatchedAll(e => e.Item != null && e.Item.EndDate < nowSystemDateTime);

                if (listEPGItem != null)
                {
                    foreach (NetEPGItem removeItem in listEPGItem)
                    {
                        Log.Info(string.Format("<PopEPGPart.xaml.cs> [UpdateAttationEPG] Remove[{0}]", removeItem.Item.Title), this);
                        this._filterCollectionList.Remove(removeItem);
                        needUpdateFlg = true;
                    }
                }

                // FilterCollection is published again, through null, only when at least one item
                // was removed.
                if (needUpdateFlg)
                {
                    this.FilterCollection = null;
                    this.FilterCollection = this._filterCollectionList;
                }
            }
        }

        /// <summary>
        /// Select a home item ,change the style
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OpenItemClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // Runs for a mouse click and also from the keyboard handlers with a null event
            // argument, which is never read. Any sender that is not an ObrinixListBoxItem holding
            // a NetEPGItem is ignored, including a null container that was not generated.
            ObrinixListBoxItem item = sender as ObrinixListBoxItem;
            if (null == item)
            {
                return;
            }

            NetEPGItem clickedItem = item.Content as NetEPGItem;
            if (null == clickedItem)
            {
                return;
            }

            //Send recover plugin and animation message.
            if (null != this.RecoverPluginAndNaviAnimationEvent)
            {
                this.RecoverPluginAndNaviAnimationEvent();
            }

            // While the previous container still has its open style, focus and selection are sent
            // back to it and nothing else changes, including _selectedIndex.
            if ((null != AttationEPGPreviewSelected) && true == AttationEPGPreviewSelected.IsOpenStyle)
            {
                AttationEPGPreviewSelected.Focus();
                AttationEPGPreviewSelected.IsSelected = true;
                return;
            }
            else
            {
                item.Focus();
                item.IsSelected = true;
                // Read after IsSelected is set, so it is the list index of the clicked container.
                _selectedIndex = this.homeAttationEPGContent.SelectedIndex;
            }
            NetEPGItem = clickedItem;
            IsCurrentEPGEnabled();

            CurrentBroadcastingType = NetEPGItem.Item.BroadcastingType;
            // The current item becomes the preview before being replaced, so SetRelationEPGKeyWord
            // can reset the item it collapses.
            _popEPGPreview = _popEPGCurrent;
            _popEPGCurrent = this.NetEPGItem;
            RightFocus = this._popEPGCurrent;

            // Same shift for containers; the open and closed styles are attached to the newly
            // current container.
            AttationEPGPreviewSelected = this.AttationEPGSelectd;
            AttationEPGSelectd = item;
            AttationEPGSelectd.OpenStyle = this.FindResource("ClickAttationEPGStyle") as Style;
            AttationEPGSelectd.ClosedStyle = this.FindResource("AttationEPGStyle") as Style;
            // SetOPFlag, OnKeyWord and SendClosedMessage are called without null checks, so all
            // three must be assigned.
            SetOPFlag(Optype.AttionEPG);

            string extDescription = string.Empty;
            // Each extended descriptor adds its description and text, each followed by a newline;
            // for example ("Cast", "A") adds "Cast\nA\n".
            foreach (ExtendedEventDescriptor extendedDescriptor in NetEPGItem.Item.ExtendList)
            {
                extDescription += string.Format("{0}\n{1}\n", extendedDescriptor.ItemDescriptionChar, extendedDescriptor.ItemChar);
            }

            // Title, detail and extended text joined by spaces, e.g. "News Today Cast\nA\n", are
            // handed to OnKeyWord so the host can derive keywords for the item.
            string detail = string.Format("{0} {1} {2}", NetEPGItem.Item.Title, NetEPGItem.Item.Detail, extDescription);
            OnKeyWord(detail);
            SendClosedMessage(Optype.AttionEPG);
        }

        /// <summary>
        /// close a home item ,change the style
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void CloseItemClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // A close click is handled exactly like a close message from another part.
            ReceiveClosedMessage();
        }

        /// <summary>
        /// Sets the attation EPG's current state.
        /// </summary>
        void IsCurrentEPGEnabled()
        {
            // Recomputes the three button flags of the opened item. Play is enabled only when both
            // play checks pass, the second with its first flag set to true; nothing happens if no
            // item has been opened.
            if (null != NetEPGItem)
            {
                NetEPGItem.IsEnabled =
                CanExecCommon.CanExecuteCreateOrModifySchedule(NetEPGItem.Item, true, true);

                NetEPGItem.IsPlayButtonEnabled =
                    CanExecCommon.CanExecutePlayChannel(NetEPGItem.Item, false, true);

                NetEPGItem.IsPlayEnabled = NetEPGItem.IsPlayButtonEnabled &&
                    CanExecCommon.CanExecutePlayChannel(NetEPGItem.Item, true, true);
            }
        }

        /// <summary>
        /// Set ItemRelatedKeyword.
        /// </summary>
        public void SetRelationEPGKeyWord()
        {
            // NetEPGItem and KeyWordList must both be set. The item's keywords are replaced, not
            // merged.
            NetEPGItem.KeyWordList.Clear();
            foreach (HomeKeyWord keyword in this.KeyWordList)
            {
                NetEPGItem.KeyWordList.Add(keyword.Keyword);
            }


            // The previous container is collapsed with its Tag set to "false" before the
            // animation, the same order used in ReceiveClosedMessage, and its item is marked as
            // default style again.
            if (null != AttationEPGPreviewSelected)
            {
                (AttationEPGPreviewSelected).Tag = "false";
                AttationEPGPreviewSelected.ReduceAnimation();
                this._popEPGPreview.IsDefaultStyle = true;
            }

            if (null != AttationEPGSelectd)
            {
                // Re-applies the open style to the current container.
                AttationEPGSelectd.Style = this.FindResource("ClickAttationEPGStyle") as Style;
            }
        }

        /// <summary>
        /// Receive close message.
        /// </summary>
        public void ReceiveClosedMessage()
        {
            // Acts only on an expanded item, one whose IsDefaultStyle is false; _popEPGCurrent
            // must be set whenever AttationEPGSelectd is. Clearing both container fields means a
            // later OpenItemClick skips the redirect to a previous item.
            if (null != AttationEPGSelectd && false == this._popEPGCurrent.IsDefaultStyle)
            {
                (AttationEPGSelectd).Tag = "false";
                AttationEPGSelectd.ReduceAnimation();
                this._popEPGCurrent.IsDefaultStyle = true;
                homeAttationEPGContent.SelectedIndex = -1;
                this.AttationEPGSelectd = null;
                this.AttationEPGPreviewSelected = null;
            }
        }

        private void ListBoxItemGotFocus(object sender, RoutedEventArgs e)
        {
        }

        //Just for keyword changed
        public void SetAttationEPGFocus(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Up and Down move the selection between rows; Left and Right move focus among the
            // buttons inside the row. Both cases mark the key handled; other keys pass through.
            ListBoxItem currentEPG = sender as ListBoxItem;
            if (null == currentEPG || null == currentEPG.Content)
            {
                return;
            }

            switch (e.Key)
            {
                case Key.Up:
                case Key.Down:
                    SetCurrentEPGKeyUpOrDown(this.homeAttationEPGContent, currentEPG, e);
                    e.Handled = true;
                    break;

                case Key.Left:
                case Key.Right:
                    SetAttationEPGKeyLeftOrRightForButton(currentEPG, e);
                    e.Handled = true;
                    break;

                default:
                    break;
            }
        }

        //Set popEpgList current focus Item when Item is up or down.
        void SetCurrentEPGKeyUpOrDown(ListBox listBoxName, ListBoxItem currentEPG, System.Windows.Input.KeyEventArgs e)
        {
            // Walks the generated containers to find the sender's index. A container that has not
            // been generated comes back null and is skipped. The loop keeps running after a move,
            // but later indexes are still compared with the original row, so focus moves only one
            // step. Up on the first row and Down on the last do nothing.
            for (int i = 0; i < listBoxName.Items.Count; i++)
            {
                ListBoxItem item = (listBoxName.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem);
                if (null != item)
                {
                    if (item == currentEPG)    //find the selected program
                    {
                        if (e.Key == Key.Up && i != 0)
                        {
                            ListBoxItem preItem = (listBoxName.ItemContainerGenerator.ContainerFromIndex(i - 1) as ListBoxItem);
                            preItem.IsSelected = true;
                            preItem.Focus();
                        }
                        if (e.Key == Key.Down && i != (listBoxName.Items.Count - 1))
                        {
                            ListBoxItem nextItem = (listBoxName.ItemContainerGenerator.ContainerFromIndex(i + 1) as ListBoxItem);
                            nextItem.IsSelected = true;
                            nextItem.Focus();
                        }
                    }
                }
            }
        }

        //Set the PopEPG focus change, which is trigger for key left or right and for button.
        void SetAttationEPGKeyLeftOrRightForButton(ListBoxItem currentEPG, System.Windows.Input.KeyEventArgs e)
        {
            // All four named parts must be found in the row's visual tree, otherwise the key is
            // ignored. Focus travels in a ring: keywords from left to right, then reserve,
            // reserve-delete and info, and back to the first keyword; disabled buttons and a
            // hidden reserve-delete button are skipped. The play button is not part of this ring.
            var keyWordListBox = VisualTreeUtilities.FindVisualChildByName(currentEPG, "KeyWord") as ListBox;
            var reserveBtn = VisualTreeUtilities.FindVisualChildByName(currentEPG, "ReservedButton") as Button;
            var reserveDelBtn = VisualTreeUtilities.FindVisualChildByName(currentEPG, "ReservedDelButton") as Button;
            var infoBtn = VisualTreeUtilities.FindVisualChildByName(currentEPG, "ReservedInfoButton") as Button;
            if (null == keyWordListBox || null == reserveBtn || null == reserveDelBtn || null == infoBtn)
            {
                return;
            }

            bool isFocusInKeyWordList = false;

            // The index arithmetic below treats the list's position as left-to-right order of the
            // keyword buttons.
            List<ListBoxItem> keyWordItems = VisualTreeUtilities.GetAllOfChild_T_NodesFromVisualTree<ListBoxItem>(keyWordListBox);
            //find which button is focused, in order to change the focus each time
            for (int itemIndex = 0; itemIndex < keyWordItems.Count; itemIndex++)
            {
                Button keyWordBtn = VisualTreeUtilities.FindVisualChild<Button>(keyWordItems[itemIndex]);
                if ((null != keyWordBtn) && (keyWordBtn.IsFocused))
                {
                    int nextItemIndex = 0;
                    if (e.Key == Key.Left)
                    {
                        // -1 marks leaving the keyword row: Left from the first keyword goes to
                        // info, Right from the last goes to the first available of reserve,
                        // reserve-delete and info.
                        nextItemIndex = (itemIndex == 0) ? -1 : (itemIndex - 1);
                    }
                    else
                    {
                        nextItemIndex = (keyWordItems.Count - 1 == itemIndex) ? -1 : (itemIndex + 1);
                    }

                    if (-1 == nextItemIndex && e.Key == Key.Left)
                    {
                        infoBtn.Focus();
                    }
                    else if (-1 == nextItemIndex && e.Key == Key.Right && reserveBtn.IsEnabled)
                    {
                        reserveBtn.Focus();
                    }
                    else if (-1 == nextItemIndex && e.Key == Key.Right && reserveDelBtn.IsEnabled && reserveDelBtn.Visibility == Visibility.Visible)
                    {
                        reserveDelBtn.Focus();
                    }
                    else if (-1 == nextItemIndex && e.Key == Key.Right)
                    {
                        infoBtn.Focus();
                    }
                    else
                    {
                        Button tmpKeyWordBtn = VisualTreeUtilities.FindVisualChild<Button>(keyWordItems[nextItemIndex]);
                        if (null != tmpKeyWordBtn)
                        {
                            tmpKeyWordBtn.Focus();
                        }
                    }
                    // Set even when no keyword button could be focused, so the button branch below
                    // does not run for this key.
                    isFocusInKeyWordList = true;
                    break;
                }
            }

            if (!isFocusInKeyWordList)
            {
                // Reserve: Left goes to the last keyword, or to info when there are none; Right
                // goes to reserve-delete if visible and enabled, otherwise to info.
                if (reserveBtn.IsFocused)
                {
                    if (e.Key == Key.Left && keyWordItems.Count > 0)
                    {
                        Button tmpKeyWordBtn1 = VisualTreeUtilities.FindVisualChild<Button>(keyWordItems[keyWordItems.Count - 1]);
                        if (null != tmpKeyWordBtn1)
                        {
                            tmpKeyWordBtn1.Focus();
                            return;
                        }
                    }

                    if (e.Key == Key.Right && reserveDelBtn.IsEnabled && reserveDelBtn.Visibility == Visibility.Visible)
                    {
                        reserveDelBtn.Focus();
                    }
                    else
                    {
                        infoBtn.Focus();
                    }
                }
                else if (reserveDelBtn.IsFocused)
                {
                    // Reserve-delete: Left tries reserve, then the last keyword; every other case
                    // ends on info.
                    if (e.Key == Key.Left)
                    {
                        if (reserveBtn.IsEnabled)
                        {
                            reserveBtn.Focus();
                            return;
                        }
                        else if (keyWordItems.Count > 0)
                        {
                            Button tmpKeyWordBtn1 = VisualTreeUtilities.FindVisualChild<Button>(keyWordItems[keyWordItems.Count - 1]);
                            if (null != tmpKeyWordBtn1)
                            {
                                tmpKeyWordBtn1.Focus();
                                return;
                            }
                        }
                    }

                    infoBtn.Focus();
                }
                else if (infoBtn.IsFocused)
                {
                    // Info: Left goes back through reserve-delete, reserve and the last keyword;
                    // Right goes to the first keyword, or to reserve or reserve-delete when there
                    // are no keywords; when nothing else qualifies focus stays on info.
                    if (e.Key == Key.Left)
                    {
                        if (reserveDelBtn.IsEnabled && reserveDelBtn.Visibility == Visibility.Visible)
                        {
                            reserveDelBtn.Focus();
                            return;
                        }
                        else if (reserveBtn.IsEnabled)
                        {
                            reserveBtn.Focus();
                            return;
                        }
                        else if (keyWordItems.Count > 0)
                        {
                            Button tmpKeyWordBtn1 = VisualTreeUtilities.FindVisualChild<Button>(keyWordItems[keyWordItems.Count - 1]);
                            if (null != tmpKeyWordBtn1)
                            {
                                tmpKeyWordBtn1.Focus();
                                return;
                            }
                        }
                    }
                    else
                    {
                        if (keyWordItems.Count > 0)
                        {
                            Button tmpKeyWordBtn1 = VisualTreeUtilities.FindVisualChild<Button>(keyWordItems[0]);
                            if (null != tmpKeyWordBtn1)
                            {
                                tmpKeyWordBtn1.Focus();
                                return;
                            }
                        }
                        else
                        {
                            if (reserveBtn.IsEnabled)
                            {
                                reserveBtn.Focus();
                                return;
                            }
                            else if (reserveDelBtn.IsEnabled && reserveDelBtn.Visibility == Visibility.Visible)
                            {
                                reserveDelBtn.Focus();
                                return;
                            }
                        }

                    }
                    infoBtn.Focus();
                }
                else
                {
                    // Focus in any other part of the row lands on info.
                    infoBtn.Focus();
                }
            }
        }

        /// <summary>
        /// Right focused change to mouse clicked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void SetRightFocusClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // Used for a click that only moves right focus without opening the item.
            // CanExecuteChanged is called without a null check here, so it must be assigned.
            ObrinixListBoxItem item = sender as ObrinixListBoxItem;
            if (null != item)
            {
                //Send recover plugin and animation message.
                if (null != this.RecoverPluginAndNaviAnimationEvent)
                {
                    this.RecoverPluginAndNaviAnimationEvent();
                }

                NetEPGItem netEPGItem = item.Content as NetEPGItem;
                if (null != netEPGItem)
                {
                    RightFocus = netEPGItem;
                    CanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Reservation
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ReservedBut_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The reservation, delete, detail and play handlers all pass NetEPGItem with
            // CurrentBroadcastingType and mark the routed event handled, so the click does not
            // bubble further to the containing list item.
            if (null != OnReserved)
            {
                OnReserved(NetEPGItem, this.CurrentBroadcastingType);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Delete reservation or recording schedule. 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ReservedDel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (null != OnReservedDel)
            {
                OnReservedDel(NetEPGItem, this.CurrentBroadcastingType);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Detail info
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ReservedInfo_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (null != OnDetail)
            {
                OnDetail(NetEPGItem, this.CurrentBroadcastingType);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Play a channel that the program is playing
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void PlayButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (null != OnPlayProgram)
            {
                OnPlayProgram(NetEPGItem, this.CurrentBroadcastingType);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Change a popEPG with a new keyword
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ChangeKeyWord(object sender, System.Windows.RoutedEventArgs e)
        {
            // The keyword is the button's string Content; any other content is ignored, yet the
            // event is still marked handled.
            Button btn = sender as Button;
            if (null == btn)
            {
                return;
            }

            string keyWord = btn.Content as string;
            if (null != keyWord)
            {
                if (null != OnGuide)
                {
                    OnGuide(keyWord, this.CurrentBroadcastingType);
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Change the PopEPG dialog setting.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ChangeCondition_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Usage is reported to two channels before the host is notified; Telemetry must be
            // assigned.
            ImprovementTools.SubmitEventAsync(
                                   HomePhilateCommon.PhilateHome,
                                   HomePhilateCommon.PhilateClick,
                                   "SettingChumoku");
            this.Telemetry.TrackEvent("HomeSetting", TriggerType.Click,
                                      "From", "PopEPG", null, null, null, null);

            if (null != OnChangeCondition)
            {
                OnChangeCondition();
            }

            e.Handled = true;
        }

        /// <summary>
        /// Scrool up the program list.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void UpScroll_Click(object sender, RoutedEventArgs e)
        {
            // Scroll buttons do nothing until the scroll viewer has loaded.
            if (_obrinixScrollViewer != null)
            {
                _obrinixScrollViewer.LineUp();
            }
        }

        /// <summary>
        /// Scrool down the program list.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void DownScroll_Click(object sender, RoutedEventArgs e)
        {
            if (_obrinixScrollViewer != null)
            {
                _obrinixScrollViewer.LineDown();
            }
        }

        /// <summary>
        /// Is item's style changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ExtendAttationEPGStyle_Loaded(object sender, RoutedEventArgs e)
        {
            // When the expanded part of an item's template loads while the item is still marked
            // default style, the current container runs its extend animation and the item is
            // marked as expanded. The animation runs on AttationEPGSelectd, not on the sender's
            // container, so AttationEPGSelectd and _popEPGCurrent must already be set.
            Border selectedItemExtendStyle = sender as Border;
            if (null != selectedItemExtendStyle)
            {
                ObrinixListBoxItem selectedItem = VisualTreeUtilities.FindVisualParent<ObrinixListBoxItem>(selectedItemExtendStyle);
                if (null != selectedItem)
                {
                    NetEPGItem selectedRightFocusItem = selectedItem.Content as NetEPGItem;

                    if (null != selectedRightFocusItem && true == selectedRightFocusItem.IsDefaultStyle)
                    {
                        this.AttationEPGSelectd.ExtendAnimation();
                        this._popEPGCurrent.IsDefaultStyle = false;
                    }
                }
            }
        }

        /// <summary>
        /// Is item's style lost.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void AttationEPGStyle_loaded(object sender, RoutedEventArgs e)
        {
            // When the collapsed part of a template loads for an item still marked as expanded,
            // the open style is applied again and that container becomes AttationEPGSelectd with
            // fresh open and closed styles.
            Border selectedItemExtendStyle = sender as Border;
            if (null != selectedItemExtendStyle)
            {
                ObrinixListBoxItem selectedItem = VisualTreeUtilities.FindVisualParent<ObrinixListBoxItem>(selectedItemExtendStyle);
                if (null != selectedItem)
                {
                    NetEPGItem selectedRightFocusItem = selectedItem.Content as NetEPGItem;
                    if (false == selectedRightFocusItem.IsDefaultStyle)
                    {
                        selectedItem.Style = this.FindResource("ClickAttationEPGStyle") as Style;
                        AttationEPGSelectd = selectedItem;
                        AttationEPGSelectd.OpenStyle = this.FindResource("ClickAttationEPGStyle") as Style;
                        AttationEPGSelectd.ClosedStyle = this.FindResource("AttationEPGStyle") as Style;
                    }
                }
            }
        }

        /// <summary>
        /// ScrollViewer creation event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ObrinixScrollViewer_Loaded(object sender, RoutedEventArgs e)
        {
            // Only the first load is used. If several vertical bars are found, the last one found
            // is kept.
            if (null == _obrinixScrollViewer)
            {
                _obrinixScrollViewer = sender as ObrinixScrollViewer;
                List<ScrollBar> scrollbars = VisualTreeUtilities.GetAllOfChild_T_NodesFromVisualTree<ScrollBar>(_obrinixScrollViewer);
                foreach (ScrollBar scroll in scrollbars)
                {
                    if (scroll.Orientation == Orientation.Vertical)
                    {
                        _obrinixVerticalScrollBar = scroll;
                    }
                }
            }
        }

        /// <summary>
        /// Keyeow down.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnKeyDown(object sender, KeyEventArgs e)
        {
            // Up and Down open the neighbouring row through OpenItemClick, using _selectedIndex as
            // the current row. Example: with _selectedIndex 3 and ten items, Down opens row 4;
            // OpenItemClick updates _selectedIndex to 4 and _indexCount follows it. Up on row 0 or
            // Down on the last row does nothing, but the key is still marked handled.
            switch (e.Key)
            {
                case Key.Up:
                    if (_selectedIndex != 0)
                    {
                        ListBoxItem ExtendItemUp
                                 = (homeAttationEPGContent.ItemContainerGenerator.ContainerFromIndex(_selectedIndex - 1) as ListBoxItem);
                        OpenItemClick(ExtendItemUp, null);
                        // Records the index as already focused so the next got-focus event does
                        // not pull focus back to it.
                        _indexCount = _selectedIndex;
                    }
                    e.Handled = true;
                    break;
                case Key.Down:
                    if (_selectedIndex != homeAttationEPGContent.Items.Count - 1)
                    {
                        ListBoxItem ExtendItemDown
                                = (homeAttationEPGContent.ItemContainerGenerator.ContainerFromIndex(_selectedIndex + 1) as ListBoxItem);
                        OpenItemClick(ExtendItemDown, null);
                        _indexCount = _selectedIndex;
                    }
                    e.Handled = true;
                    break;

                case Key.Left:
                case Key.Right:
                    // Left and Right are not marked handled here; SetCurrentItemButtonFocus does
                    // that when the row's parts are found.
                    ListBoxItem currentListBoxItem = sender as ListBoxItem;
                    if (null != currentListBoxItem)
                    {
                        SetCurrentItemButtonFocus(currentListBoxItem, e);
                    }
                    break;
                case Key.Enter:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Tracks the active button with the ObrinixButton IsSelected flag as well as keyboard
        /// focus. The ring here runs through keywords, reserve, reserve-delete, play and info,
        /// skipping disabled buttons and a hidden reserve-delete button. All five named parts must
        /// exist, otherwise the key is left unhandled.
        /// </summary>
        void SetCurrentItemButtonFocus(ListBoxItem currentListBoxItem, System.Windows.Input.KeyEventArgs e)
        {
            if (null != currentListBoxItem)
            {
                var reserveBtn = VisualTreeUtilities.FindVisualChildByName(currentListBoxItem, "ReservedButton") as ObrinixButton;
                var reserveDelBtn = VisualTreeUtilities.FindVisualChildByName(currentListBoxItem, "ReservedDelButton") as ObrinixButton;
                var playBtn = VisualTreeUtilities.FindVisualChildByName(currentListBoxItem, "PlayButton") as ObrinixButton;
                var infoBtn = VisualTreeUtilities.FindVisualChildByName(currentListBoxItem, "ReservedInfoButton") as ObrinixButton;
                var keyWordListBox = VisualTreeUtilities.FindVisualChildByName(currentListBoxItem, "KeyWord") as ListBox;
                if (null == keyWordListBox || null == reserveBtn || null == reserveDelBtn || null == playBtn || null == infoBtn)
                {
                    return;
                }

                bool isFocusInKeyWordList = false;

                // The keyword buttons are collected directly from the keyword list; their index
                // order is used as left-to-right order.
                List<Button> keyWordItems = VisualTreeUtilities.GetAllOfChild_T_NodesFromVisualTree<Button>(keyWordListBox);
                for (int itemIndex = 0; itemIndex < keyWordItems.Count; itemIndex++)
                {
                    if (keyWordItems[itemIndex].IsFocused)
                    {
                        int nextItemIndex = 0;
                        // Left on the first keyword leaves isFocusInKeyWordList false, so the loop
                        // breaks and the button branch below decides focus from whichever button
                        // is still flagged IsSelected.
                        if (e.Key == Key.Left && 0 != itemIndex)
                        {
                            nextItemIndex = itemIndex - 1;
                            isFocusInKeyWordList = true;
                        }
                        if (e.Key == Key.Right)
                        {
                            if (keyWordItems.Count - 1 != itemIndex)
                            {
                                nextItemIndex = itemIndex + 1;
                                isFocusInKeyWordList = true;
                            }
                            else
                            {
                                // Right on the last keyword picks the first available of reserve,
                                // reserve-delete and play, falling back to info, and marks that
                                // button selected.
                                if (reserveBtn.IsEnabled)
                                {
                                    reserveBtn.IsSelected = true;
                                    reserveBtn.Focus();
                                }
                                else if (reserveDelBtn.IsVisible && reserveDelBtn.IsEnabled)
                                {
                                    reserveDelBtn.IsSelected = true;
                                    reserveDelBtn.Focus();
                                }
                                else if (playBtn.IsEnabled)
                                {
                                    playBtn.IsSelected = true;
                                    playBtn.Focus();
                                }
                                else
                                {
                                    infoBtn.IsSelected = true;
                                    infoBtn.Focus();
                                }
                                e.Handled = true;
                                return;
                            }
                        }

                        if (!isFocusInKeyWordList)
                        {
                            break;
                        }
                        keyWordItems[nextItemIndex].Focus();
                        e.Handled = true;
                        return;
                    }
                }

                // Moving right clears the selected flag on the button being left and sets it on
                // the target. From info the move wraps to the first keyword; if there are no
                // keywords and no enabled button, info stays selected.
                if (e.Key == Key.Right)
                {
                    if (true == reserveBtn.IsSelected)
                    {
                        reserveBtn.IsSelected = false;
                        if (reserveDelBtn.IsVisible && reserveDelBtn.IsEnabled)
                        {
                            reserveDelBtn.IsSelected = true;
                            reserveDelBtn.Focus();
                        }
                        else if (playBtn.IsEnabled)
                        {
                            playBtn.IsSelected = true;
                            playBtn.Focus();
                        }
                        else
                        {
                            infoBtn.IsSelected = true;
                           infoBtn.Focus();
                        }
                    }
                    else if (reserveDelBtn.IsVisible && true == reserveDelBtn.IsSelected)
                    {
                        reserveDelBtn.IsSelected = false;
                        if (playBtn.IsEnabled)
                        {
                            playBtn.IsSelected = true;
                            playBtn.Focus();
                        }
                        else
                        {
                            infoBtn.IsSelected = true;
                            infoBtn.Focus();
                        }
                    }
                    else if (true == playBtn.IsSelected)
                    {
                        playBtn.IsSelected = false;
                        infoBtn.IsSelected = true;
                        infoBtn.Focus();
                    }
                    else if (true == infoBtn.IsSelected)
                    {
                        // Keyword buttons are focused without any IsSelected flag, so leaving info
                        // for a keyword clears every flag.
                        if (0 < keyWordItems.Count)
                        {
                            infoBtn.IsSelected = false;
                            keyWordItems[0].Focus();
                        }
                        else if (reserveBtn.IsEnabled)
                        {
                            infoBtn.IsSelected = false;
                            reserveBtn.IsSelected = true;
                            reserveBtn.Focus();
                        }
                        else if (reserveDelBtn.IsVisible && reserveDelBtn.IsEnabled)
                        {
                            infoBtn.IsSelected = false;
                            reserveDelBtn.IsSelected = true;
                            reserveDelBtn.Focus();
                        }
                        else if (playBtn.IsEnabled)
                        {
                            infoBtn.IsSelected = false;
                            playBtn.IsSelected = true;
                            playBtn.Focus();
                        }
                    }
                    else
                    {
                        // With no button flagged, Right starts at info.
                        infoBtn.IsSelected = true;
                        infoBtn.Focus();
                    }
                }
                else
                {
                    // Left walks the same ring backwards: play, reserve-delete, reserve, then the
                    // last keyword, with info as the fallback when no keywords exist.
                    if (true == playBtn.IsSelected)
                    {
                        playBtn.IsSelected = false;
                        if (reserveDelBtn.IsVisible && reserveDelBtn.IsEnabled)
                        {
                            reserveDelBtn.IsSelected = true;
                            reserveDelBtn.Focus();
                        }
                        else if (reserveBtn.IsEnabled)
                        {
                            reserveBtn.IsSelected = true;
                            reserveBtn.Focus();
                        }
                        else
                        {
                            if (0 < keyWordItems.Count)
                            {
                                keyWordItems[keyWordItems.Count - 1].Focus();
                            }
                            else
                            {
                                infoBtn.IsSelected = true;
                                infoBtn.Focus();
                            }
                        }
                    }
                    else if (reserveDelBtn.IsVisible && true == reserveDelBtn.IsSelected)
                    {
                        reserveDelBtn.IsSelected = false;
                        if (reserveBtn.IsEnabled)
                        {
                            reserveBtn.IsSelected = true;
                            reserveBtn.Focus();
                        }
                        else
                        {
                            if (0 < keyWordItems.Count)
                            {
                                keyWordItems[keyWordItems.Count - 1].Focus();
                            }
                            else
                            {
                                infoBtn.IsSelected = true;
                                infoBtn.Focus();
                            }
                        }
                    }
                    else if (true == reserveBtn.IsSelected)
                    {
                        reserveBtn.IsSelected = false;
                        if (0 < keyWordItems.Count)
                        {
                            keyWordItems[keyWordItems.Count - 1].Focus();
                        }
                        else
                        {
                            infoBtn.IsSelected = true;
                            infoBtn.Focus();
                        }
                    }
                    else if (true == infoBtn.IsSelected)
                    {
                        // Left from info wraps to play, reserve-delete or reserve, whichever is
                        // first available, otherwise to the last keyword; if nothing qualifies,
                        // info stays selected.
                        if (true == playBtn.IsEnabled)
                        {
                            infoBtn.IsSelected = false;
                            playBtn.IsSelected = true;
                            playBtn.Focus();
                        }
                        else if (reserveDelBtn.IsVisible && reserveDelBtn.IsEnabled)
                        {
                            infoBtn.IsSelected = false;
                            reserveDelBtn.IsSelected = true;
                            reserveDelBtn.Focus();
                        }
                        else if (reserveBtn.IsEnabled)
                        {
                            infoBtn.IsSelected = false;
                            reserveBtn.IsSelected = true;
                            reserveBtn.Focus();
                        }
                        else if (0 < keyWordItems.Count)
                        {
                            keyWordItems[keyWordItems.Count - 1].Focus();
                        }
                    }
                    else
                    {
                        infoBtn.IsSelected = true;
                        infoBtn.Focus();
                    }
                }
                // Reached on every path through the button branch, so the key never reaches other
                // handlers once the row's parts were found.
                e.Handled = true;
            }
        }

        ///<summary>
        /// Scroll-viewer change for mouse events.
        ///</summary>
        void PopScrollViewer_MouseEnter(object sender, MouseEventArgs e)
        {
            // Fades the vertical scroll bar in when the mouse enters the viewer and out when it
            // leaves.
            this.FadeAnimation(0, 1, AnimateDurationDef.Animation_Duration_300);
        }

        /// <summary>
        /// Scroll-viewer change for mouse events.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void PopScrollViewer_MouseLeave(object sender, MouseEventArgs e)
        {
            FadeAnimation(1, 0, AnimateDurationDef.Animation_Duration_300);
        }

        /// <summary>
        ///Show scroll's param-fade. Scroll's emergence and disappearance can be set.
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <param name="duration"></param>
        public void FadeAnimation(double from, double to, double duration)
        {
            // From is set explicitly, so the opacity jumps to the start value even when the
            // previous fade had not finished. The duration is truncated to an int before lookup,
            // and the scroll bar must already have been captured.
            DoubleAnimation ani = new DoubleAnimation();
            ani.To = to;
            ani.From = from;
            ani.Duration = AnimateDurationDef.QuaryAnimateDuration((int)duration);
            _obrinixVerticalScrollBar.BeginAnimation(System.Windows.Controls.Primitives.ScrollBar.OpacityProperty, ani);
        }

        /// <summary>
        /// Lets the host recolour every visible item; ChangeGenerColor must be assigned when
        /// FilterCollection is non-null.
        /// </summary>
        public void ChangeClassificationColor()
        {
            if (null != FilterCollection)
            {
                foreach (NetEPGItem item in FilterCollection)
                {
                    this.ChangeGenerColor(item);
                }
            }
        }

        /// <summary>
        /// Set right-menu's shortcut key.
        /// </summary>
        public void SetContextMenuByShortcutkeys()
        {
            // Only opens when an item is expanded. Command state is refreshed first so the menu
            // entries reflect the current item.
            if (null != AttationEPGSelectd)
            {
                if (null != this.CanExecuteChanged)
                {
                    this.CanExecuteChanged();
                }
                ContextMenu menu = null;

                // Menu precedence: IsRecording equal to 1 picks the recording menu, otherwise a
                // playable item picks the playing menu, otherwise IsScheduled decides between the
                // plain menu and the delete menu.
                if (1 == NetEPGItem.IsRecording)
                {
                    menu = this.FindResource("PopSystemMenuRecord") as ContextMenu;
                }
                else if(NetEPGItem.IsPlayEnabled)
                {
                    menu = this.FindResource("PopSystemMenuPlaying") as ContextMenu;
                }
                else 
                {
                    if (NetEPGItem.IsScheduled == 0)
                    {
                        menu = this.FindResource("PopSystemMenu") as ContextMenu;
                    }
                    else
                    {
                        menu = this.FindResource("PopSystemMenuDel") as ContextMenu;
                    }
                }

                // The menu is centred on the container at _selectedIndex; if that container has
                // not been generated, no menu opens.
                ListBoxItem tmp = (homeAttationEPGContent.ItemContainerGenerator.ContainerFromIndex(_selectedIndex) as ListBoxItem);
                if ((null != menu) && (null != tmp))
                {
                    menu.PlacementTarget = tmp;
                    menu.Placement = PlacementMode.Center;
                    menu.IsOpen = true;
                } 
            }
        }

        /// <summary>
        /// listbox got focus event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void homeAttationEPGContentListBoxGotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            // When focus enters the list and an opened row has not been refocused yet, focus moves
            // to that row. _indexCount is updated before the Focus call, so the got-focus event
            // raised by that call does not refocus again.
            this.IsGotFocus = true;
            if (null != this.homeAttationEPGContent && 0 < this.homeAttationEPGContent.Items.Count &&
                (-1 != this._selectedIndex) && this._indexCount != this._selectedIndex)
            {
                _indexCount = _selectedIndex;
                ListBoxItem PreItemDown = (homeAttationEPGContent.ItemContainerGenerator.ContainerFromIndex(_selectedIndex) as ListBoxItem);
                if (null != PreItemDown)
                {
                    PreItemDown.Focus();
                }
            }
        }

        /// <summary>
        /// listbox lost focus event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void homeAttationEPGContentListBoxLostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            this.IsGotFocus = false;
        }
        
        /// <summary>
        /// preview keydown event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void homeAttationEPGContentPreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // While nothing has been opened, the first Up or Down opens row 0. The key is not
            // marked handled, so it continues to the other key handlers.
            if (-1 == this._selectedIndex)
            {
                if (e.Key == Key.Up || e.Key == Key.Down)
                {
                    //only once work
                    int selectedIndex = 0;

                    // With an empty list nothing is opened and _selectedIndex stays -1.
                    if (0 < this.homeAttationEPGContent.Items.Count)
                    {
                        ListBoxItem Openitem
                                = (homeAttationEPGContent.ItemContainerGenerator.ContainerFromIndex(selectedIndex) as ListBoxItem);
                        this._selectedIndex = 0;
                        this.OpenItemClick(Openitem, null);
                    }
                }
            }

            if (e.Key == Key.Tab)
            {
               // Tab clears the record of the refocused row, so the next time focus enters the
               // list it goes back to the opened row.
               this._indexCount = -1;
            }
        }
    }
}
