/*
 * Backs a settings sheet that switches a player on or off and maps each terrestrial digital
 * channel to an entry in a channel combo box. Pending edits collect in SheetModifiedValue, keyed
 * by setting category, and Save passes them to ViewMode.ApplySettings. The Control getter builds
 * the panel on first access, wires its routed commands and combo event, and calls PrepareData.
 * PrepareData either reads stored channel setting values or starts an asynchronous channel list
 * fetch; the fetch's one-shot completion handler reloads TDChannelCollection and appends to
 * CurrentChannelList. Lock/Release pairs on the panel mute its change events while this code
 * rewrites the collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Obrinix.Common;
using Obrinix.Presentation.ComDef;
using System.Windows.Media.Animation;
using System.Collections.ObjectModel;

namespace Obrinix.Presentation.AppSettingPlugin
{
    public class AppSettingNicoNicoPlayerSheet : AppSettingSheetBase
    {
        /// <summary>
        /// Stays null until the Control getter first runs; most methods cast it to the panel type
        /// and skip their work while it is null.
        /// </summary>
        private UserControl _control = null;
        /// <summary>
        /// Set by the refresh command so that PrepareData takes the PrepareChannelList(true) path
        /// instead of reading stored setting values.
        /// </summary>
        private bool _isRefreshChannellist = false;

        /// <summary>
        /// Pairs of broadcasting type and display channel that UpdateChannelDefaultValue walks to
        /// reassign combo indices. PrepareChannelDisplayChannel and PrepareCurrentChannelList
        /// append to it, and only the default command clears it, so entries build up across calls.
        /// </summary>
        private List<KeyValuePair<BroadcastingType, DisplayChannel>> CurrentChannelList = new List<KeyValuePair<BroadcastingType, DisplayChannel>>();
        /// <summary>
        /// The dictionary must exist before any property setter runs, because the
        /// AS_EnableNicoNicoPlayer and AS_DisableNicoNicoPlayer setters write into it.
        /// </summary>
        public AppSettingNicoNicoPlayerSheet()
        {
            if (SheetModifiedValue == null)
            {
                SheetModifiedValue = new Dictionary<AppSettingCategoryID, object>();
            }
        }

        public override int SheetID
        {
            get { return (int)AppSettingID.AppSet_NicoNicoPlayer; }
        } 
        
        public override string SheetName
        {
            get { return GetString.GetResourceFromResourceDictionary("D_SET_CMENU_02_15"); }
        }        
        
        /// <summary>
        /// Restores defaults. Clearing SheetModifiedValue first lets the radio setters and
        /// UpdateChannelDefaultValue put back fresh entries for the play state and the channel
        /// mapping. CurrentChannelList is rebuilt from the current collection so that each channel
        /// gets a combo index from its service name. The sheet then reports itself as modified,
        /// because the defaults differ from the saved state until Save runs.
        /// </summary>
        private void AS_Default_CmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SheetModifiedValue.Clear();
            AS_EnableNicoNicoPlayer = false;
            AS_DisableNicoNicoPlayer = true;
            CurrentChannelList.Clear();
            PrepareCurrentChannelList();
            UpdateChannelDefaultValue();
            base.FireValueModified(this, null);
        }

        private void AS_Default_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        public RoutedCommand AS_Refresh_Command { get; set; }

        public CommandBinding AS_Refresh_CmdBinding { get; set; }

        /// <summary>
        /// Discards the stored channel values and refetches. The button stays disabled until the
        /// completion handler in PrepareChannelList re-enables it. The collection is cleared inside
        /// Lock/Release so that removing the rows raises no combo change. After the stored values
        /// are deleted and the flag is set, PrepareData refetches with refresh turned on.
        /// </summary>
        private void AS_Refresh_CmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ASNicoNicoPlayerSettingPanel panel = _control as ASNicoNicoPlayerSettingPanel;

            if (panel != null)
            {
                panel.RefreshButton.IsEnabled = false;
                panel.LockChannelChangedFromData();
                SheetModifiedValue.Clear();
                base.FireValueNoModified(this, null);
                panel.TDListView.SelectedItems.Clear();
                TDChannelCollection.Clear();
                panel.ReleaseChannelChangedFromData();
                ViewMode.DeleteChannelSettingValue();
                AppSettingMgr.GetInstance().NotDisplayChannelList = null;
                _isRefreshChannellist = true;
                ViewMode.RaiseEvent(AppSettingValueChanged.ChannelDataNeedRefresh);
                PrepareData();
            }
        }

        private void AS_Refresh_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Builds the panel lazily on first access and returns the same instance afterward.
        /// </summary>
        public override UserControl Control
        {
            get
            {
                if (_control == null)
                {
                    LOG.Info("Create EPGListSheet control:", this);
                    ASNicoNicoPlayerSettingPanel panel = new ASNicoNicoPlayerSettingPanel();

                    // Each command is paired with its Executed and CanExecute handlers, and its
                    // binding is added to the panel so commands raised inside the panel reach this
                    // sheet.
                    AS_Default_Command = new RoutedCommand();
                    AS_Default_CmdBinding = new CommandBinding(AS_Default_Command, new ExecutedRoutedEventHandler(AS_Default_CmdBinding_Executed), new CanExecuteRoutedEventHandler(AS_Default_CmdBinding_CanExecute));

                    AS_EnableNicoNicoPlayer_Radio_Command = new RoutedCommand();

                    AS_EnableNicoNicoPlayer_Radio_CmdBinding = new CommandBinding(AS_EnableNicoNicoPlayer_Radio_Command, new ExecutedRoutedEventHandler(AS_EnableNicoNicoPlayer_CmdBinding_Executed), new CanExecuteRoutedEventHandler(AS_EnableNicoNicoPlayer_CmdBinding_CanExecute));

                    AS_DisableNicoNicoPlayer_Radio_Command = new RoutedCommand();

                    AS_DisableNicoNicoPlayer_Radio_CmdBinding = new CommandBinding(AS_DisableNicoNicoPlayer_Radio_Command, new ExecutedRoutedEventHandler(AS_DisableNicoNicoPlayer_CmdBinding_Executed), new CanExecuteRoutedEventHandler(AS_DisableNicoNicoPlayer_CmdBinding_CanExecute));

                    AS_Refresh_Command = new RoutedCommand();
                    AS_Refresh_CmdBinding = new CommandBinding(AS_Refresh_Command, new ExecutedRoutedEventHandler(AS_Refresh_CmdBinding_Executed), new CanExecuteRoutedEventHandler(AS_Refresh_CmdBinding_CanExecute));




                    panel.CommandBindings.Add(AS_Default_CmdBinding);
                    panel.CommandBindings.Add(AS_EnableNicoNicoPlayer_Radio_CmdBinding);
                    panel.CommandBindings.Add(AS_DisableNicoNicoPlayer_Radio_CmdBinding);

                    panel.CommandBindings.Add(AS_Refresh_CmdBinding);

                    // Every combo selection change in the panel is routed to
                    // AS_ChannelComboBoxChanged, which rebuilds the pending channel mapping.
                    panel.UIComboBoxChanged += AS_ChannelComboBoxChanged;

                    if (panel != null)
                    {
                        // The resource string is used as a format string, and "\r\n" fills its
                        // placeholder so the note breaks onto a new line.
                        panel.NicoNicoPlayerNoteTextBlock.Text = string.Format(GetString.GetResourceFromResourceDictionary("D_SET_APP_NICONICOPLAYER_07"), "\r\n");
                        panel.NicoNicoPlayerNoteTextBlock.FontSize = 12;
                    }

                    // Assigned before PrepareData because the loading methods cast _control and do
                    // nothing while it is null.
                    _control = panel;

                    // The channel combo boxes list the comment service's channels.
                    ViewMode.LoadNicoChannels();
                    PrepareData();

                    // Set last so the panel's bindings resolve against this sheet's properties
                    // only after the data has been prepared.
                    _control.DataContext = this;
                }
                return _control;
            }
        }

        /// <summary>
        /// Chooses how channel data is obtained: a refresh fetch, a plain fetch when no terrestrial
        /// setting values are stored, or loading the stored values directly.
        /// </summary>
        public override void PrepareData()
        {
            PrepareNicoNicoPlayer();

            if (_isRefreshChannellist)
            {
                PrepareChannelList(true);
            }
            else
            {
                // No stored terrestrial values, so the channel list is requested without refresh
                // and the completion handler fills the collection.
                if ((ViewMode.CheckChannelSettingValueExist(BroadcastingType.TerrestrialDigital)) == false)
                {
                    PrepareChannelList(false);
                }
                else 
                {
                    // Stored values exist and are loaded. If the load yields nothing,
                    // IsBCTypeAllExist is set false so the completion handler keeps the pending
                    // changes and does not report the sheet unmodified. The fetch is also started,
                    // with ignoreTDChannel false so the handler reloads the collection.
                    bool isLoadTdSetValue = LoadTDChannelValue();

                    if (!isLoadTdSetValue)
                    {
                        IsBCTypeAllExist = false;
                        PrepareChannelList(false, isLoadTdSetValue);
                    }

                    // This block runs right after the load, even when a fetch has just started, so
                    // CurrentChannelList receives pairs from whatever the collection holds at this
                    // point.
                    ASNicoNicoPlayerSettingPanel panel = new ASNicoNicoPlayerSettingPanel();
                    if (panel != null)
                    {    
                        List<DisplayChannel> _tdDisplayedChannel = null;

                        panel.LockChannelChangedFromData();
                        TDChannelCollection.Sort(t => t.ChannelNumber);
                        PrepareChannelDisplayChannel(out _tdDisplayedChannel);                       
                        panel.ReleaseChannelChangedFromData();
                    }                    
                }
            }           
        }


        /// <summary>
        /// Copies the stored play state into the two radio properties. Each setter also records
        /// NicoNicoPlayerPlay in SheetModifiedValue, so calling this always leaves that entry
        /// behind.
        /// </summary>
        private void PrepareNicoNicoPlayer()
        {
            if (ViewMode.GetNicoNicoPlayerStateValue())
            {
                AS_EnableNicoNicoPlayer = true;
                AS_DisableNicoNicoPlayer = false;
            }
            else
            {
                AS_EnableNicoNicoPlayer = false;
                AS_DisableNicoNicoPlayer = true;
            }
        }


        /// <summary>
        /// Shows the searching animation and subscribes a completion handler, then asks ViewMode
        /// for the channel list. The handler ignores the event's data and reloads the collection
        /// from ViewMode's setting values through LoadTDChannelValue.
        /// </summary>
        private void PrepareChannelList(bool isRefreshData, bool ignoreTDChannel = false)
        {
            ShowSearchingAnimation_Begin(true);
            
            EventHandler<AsyncEventWithDataArgs<Dictionary<BroadcastingType, List<Channel>>>> listComplete = null;
            listComplete = (
                object s,
                AsyncEventWithDataArgs<Dictionary<BroadcastingType, List<Channel>>>
                e) =>
            {
                // The handler removes itself first, so each call gets exactly one completion and
                // handlers from earlier calls do not pile up.
                ViewMode.ChannelListCompleteHandler -= listComplete;


                ASNicoNicoPlayerSettingPanel panel = _control as ASNicoNicoPlayerSettingPanel;
                if (panel != null)
                {
                    // Both lock kinds are held while the collection is rebuilt, so the panel does
                    // not treat the rewrite as a user edit.
                    panel.LockChannelChangedFromData();
                    panel.LockChannelComboBoxChanged();
                    if (!ignoreTDChannel)
                    {
                        LoadTDChannelValue();
                    }
                    panel.ReleaseChannelChangedFromData();
                    panel.ReleaseChannelComboBoxChanged();
                }

                if (panel != null)
                {
                    List<DisplayChannel> _tdDisplayedChannel = null;

                    panel.LockChannelChangedFromData();
                    panel.LockChannelComboBoxChanged();
                    TDChannelCollection.Sort(t => t.ChannelNumber);

                    PrepareChannelDisplayChannel(out _tdDisplayedChannel);



                    // When IsBCTypeAllExist is true, the loaded list counts as the saved state, so
                    // pending changes are cleared and the sheet is reported unmodified. The
                    // property starts false, which means the first completion keeps pending
                    // changes. In both cases it is then reset to true for the next fetch.
                    if (IsBCTypeAllExist)
                    {
                        // 内容変更リストをクリアする
                        SheetModifiedValue.Clear();
                    }

                    panel.ReleaseChannelChangedFromData();
                    panel.ReleaseChannelComboBoxChanged();
                    if(IsBCTypeAllExist)
                    {
                        FireValueNoModified(this, null);
                    }
                    IsBCTypeAllExist = true;
                }
               


                // Only a refresh fetch re-enables the button and announces that the refresh has
                // finished.
                if (isRefreshData)
                {
                    panel.RefreshButton.IsEnabled = true;
                    ViewMode.RaiseEvent(AppSettingValueChanged.ChannelDataRefreshCompleted);
                }
                ShowSearchingAnimation_End();
            };
            ViewMode.ChannelListCompleteHandler += listComplete;
            ViewMode.GetChannelList(isRefreshData);
        }

        /// <summary>
        /// For each collection item, adds the item to the out list and appends a terrestrial pair
        /// to CurrentChannelList. The pair holds the item that FindMatched returns for the same
        /// ChannelDisplayNumber, not necessarily the loop variable itself.
        /// </summary>
        private void PrepareChannelDisplayChannel(out List<DisplayChannel> tdDisplayedChannel)
        {
            tdDisplayedChannel = new List<DisplayChannel>();
            DisplayChannel matchedDisplayChannel;
            KeyValuePair<BroadcastingType, DisplayChannel> pair;
            foreach (DisplayChannel tdItem in _tdChannelCollection)
            {
                tdDisplayedChannel.Add(tdItem);
                matchedDisplayChannel = _tdChannelCollection.FindMatched(t => t.ChannelDisplayNumber.Equals(tdItem.ChannelDisplayNumber));
                pair = new KeyValuePair<BroadcastingType, DisplayChannel>(BroadcastingType.TerrestrialDigital, matchedDisplayChannel);
                CurrentChannelList.Add(pair);
            }
        }


        /// <summary>
        /// Works like PrepareChannelDisplayChannel but without the out list. The default command
        /// calls it after clearing CurrentChannelList, so the list ends up holding exactly one pair
        /// per collection item.
        /// </summary>
        private void PrepareCurrentChannelList()
        {
            DisplayChannel matchedDisplayChannel;
            KeyValuePair<BroadcastingType, DisplayChannel> pair;

            foreach (DisplayChannel tdItem in _tdChannelCollection)
            {
                matchedDisplayChannel = _tdChannelCollection.FindMatched(t => t.ChannelDisplayNumber.Equals(tdItem.ChannelDisplayNumber));
                pair = new KeyValuePair<BroadcastingType, DisplayChannel>(BroadcastingType.TerrestrialDigital, matchedDisplayChannel);
                CurrentChannelList.Add(pair);
            }
        }

        /// <summary>
        /// Restores the radio state from storage and then reloads the channel rows.
        /// UndoChannelLastValue clears SheetModifiedValue, including the entry
        /// PrepareNicoNicoPlayer just wrote, but only when the panel exists.
        /// </summary>
        public override void UndoDefaultValueModified()
        {
            PrepareNicoNicoPlayer();
            UndoChannelLastValue();
        }

        /// <summary>
        /// Does nothing when there are no pending edits. Otherwise it applies them, reports the
        /// sheet unmodified, and empties the dictionary, so a second Save applies nothing.
        /// </summary>
        public override void Save()
        {
            if (SheetModifiedValue.Count > 0)
            {
                ViewMode.ApplySettings(this, SheetModifiedValue);
                FireValueNoModified(this, null);
                SheetModifiedValue.Clear();
            }
        }








        #region NicoNicoPlayerPlay

        /// <summary>
        /// Command for the enable radio button. Its binding is created in the Control getter.
        /// </summary>
        public RoutedCommand AS_EnableNicoNicoPlayer_Radio_Command { get; set; }
        private CommandMessageArgs AS_EnableNicoNicoPlayer_Radio_CommandParam { get; set; }
        public CommandBinding AS_EnableNicoNicoPlayer_Radio_CmdBinding { get; private set; }

        /// <summary>
        /// The value itself is changed by the property setters; this handler only raises the
        /// modified notification.
        /// </summary>
        private void AS_EnableNicoNicoPlayer_CmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            FireValueModified(this, null);
        }

        private void AS_EnableNicoNicoPlayer_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Command for the disable radio button, wired the same way as the enable command.
        /// </summary>
        public RoutedCommand AS_DisableNicoNicoPlayer_Radio_Command { get; set; }
        private CommandMessageArgs AS_DisableNicoNicoPlayer_Radio_CommandParam { get; set; }
        public CommandBinding AS_DisableNicoNicoPlayer_Radio_CmdBinding { get; private set; }

        /// <summary>
        /// As with the enable command, this only reports that the sheet has changed.
        /// </summary>
        private void AS_DisableNicoNicoPlayer_CmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            FireValueModified(this, null);
        }

        private void AS_DisableNicoNicoPlayer_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private bool _as_Enable_NicoNicoPlayer = false;
        /// <summary>
        /// Writing the other backing field directly keeps the two radio values complementary, but
        /// PropertyChanged is raised only for this property. The entry is removed before Add so
        /// that Dictionary.Add does not throw on the existing key. Each set records an entry, even
        /// when the value has not changed.
        /// </summary>
        public bool AS_EnableNicoNicoPlayer
        {
            get { return _as_Enable_NicoNicoPlayer; }
            set
            {
                _as_Enable_NicoNicoPlayer = value;
                _as_Disable_NicoNicoPlayer = !_as_Enable_NicoNicoPlayer;
                if (SheetModifiedValue.ContainsKey(AppSettingCategoryID.NicoNicoPlayerPlay))
                {
                    SheetModifiedValue.Remove(AppSettingCategoryID.NicoNicoPlayerPlay);
                }
                AppSettingNicoNicoPlayState niconicoState = new AppSettingNicoNicoPlayState();
                if (_as_Enable_NicoNicoPlayer)
                {
                    niconicoState.IsPlay = true;
                }
                else
                {
                    niconicoState.IsPlay = false;
                }
                SheetModifiedValue.Add(AppSettingCategoryID.NicoNicoPlayerPlay, niconicoState.IsPlay);

                OnPropertyChanged("AS_EnableNicoNicoPlayer");
            }
        }

        /// <summary>
        /// Starts true, matching the disabled state that the enable field's false default implies.
        /// </summary>
        private bool _as_Disable_NicoNicoPlayer = true;
        /// <summary>
        /// Mirror of AS_EnableNicoNicoPlayer: setting this to true stores IsPlay false under the
        /// same NicoNicoPlayerPlay key.
        /// </summary>
        public bool AS_DisableNicoNicoPlayer
        {
            get { return _as_Disable_NicoNicoPlayer; }
            set
            {
                _as_Disable_NicoNicoPlayer = value;
                _as_Enable_NicoNicoPlayer = !_as_Disable_NicoNicoPlayer;
                if (SheetModifiedValue.ContainsKey(AppSettingCategoryID.NicoNicoPlayerPlay))
                {
                    SheetModifiedValue.Remove(AppSettingCategoryID.NicoNicoPlayerPlay);
                }
                AppSettingNicoNicoPlayState niconicoState = new AppSettingNicoNicoPlayState();
                if (_as_Disable_NicoNicoPlayer)
                {
                    niconicoState.IsPlay = false;
                }
                else
                {
                    niconicoState.IsPlay = true;
                }
                SheetModifiedValue.Add(AppSettingCategoryID.NicoNicoPlayerPlay, niconicoState.IsPlay);
                OnPropertyChanged("AS_DisableNicoNicoPlayer");
            }
        }
        #endregion



        /// <summary>
        /// Rows of the terrestrial list. Internal code mutates this instance in place, so UI bound
        /// to it sees the changes without the setter running.
        /// </summary>
        private ObservableCollection<DisplayChannel> _tdChannelCollection = new ObservableCollection<DisplayChannel>();
        public ObservableCollection<DisplayChannel> TDChannelCollection
        {
            get { return _tdChannelCollection; }
            set
            {
                _tdChannelCollection = value;
                OnPropertyChanged("TDChannelCollection");
            }
        }

        /// <summary>
        /// Tells the completion handler whether to treat the fetched list as the saved state. It is
        /// false until the first handler run sets it true, and PrepareData sets it false when
        /// stored values fail to load.
        /// </summary>
        public bool IsBCTypeAllExist
        {
            get;
            set; 
        }

        /// <summary>
        /// Loads the terrestrial rows into TDChannelCollection and logs. It returns
        /// loadChannelValue's result.
        /// </summary>
        private bool LoadTDChannelValue()
        {
            bool result = loadChannelValue(BroadcastingType.TerrestrialDigital, TDChannelCollection);
            LOG.Info("AppSetting * NicoNicoPlayerSheet * Load TD ChannelData From ViewMode Cache", this);
            return result;
        }

        /// <summary>
        /// Rebuilds the given collection from ViewMode's stored setting values. It returns true
        /// only when the panel exists and at least one value came back. The collection is cleared
        /// first, so an empty result leaves it empty. Each dictionary key becomes ChannelServiceId,
        /// and the item's fields are copied into a new DisplayChannel.
        /// </summary>
        private bool loadChannelValue(BroadcastingType bct, ObservableCollection<DisplayChannel> channelCollection)
        {
            bool result = false;
            bool isNicoNicoChannelSetExist = false;
            ASNicoNicoPlayerSettingPanel panel = _control as ASNicoNicoPlayerSettingPanel;
            if (panel != null)
            {
                panel.LockChannelComboBoxChanged();

                if (panel != null)
                {
                    panel.LockChannelChangedFromData();
                    channelCollection.Clear();

                    Dictionary<int, AppChannelValueItem> channelSetValue = new Dictionary<int, AppChannelValueItem>();

                    channelSetValue = ViewMode.GetChannelListSettingValue(bct);
                    Dictionary<int, NicoNicoChannelNumber> niconicoChannelSetValue = GetNicoNicoChannelPair(bct);
                    // A null mapping means no combo assignments are stored.
                    // LoadNicoNicoChannelComboBoxIndex then derives each index from the service
                    // name instead.
                    isNicoNicoChannelSetExist = niconicoChannelSetValue == null ? false : true;
                    if (channelSetValue.Count > 0)
                    {
                        result = true;
                        DisplayChannel item;
                        foreach (KeyValuePair<int, AppChannelValueItem> pair in channelSetValue)
                        {
                            item = new DisplayChannel();
                            item.ChannelDisplayNumber = pair.Value.DN;
                            item.ChannelNumber = pair.Value.CN;
                            item.ChannelIsDisplay = pair.Value.IDP;
                            item.ChannelServiceId = pair.Key;
                            item.ChannelServiceName = pair.Value.CSN;
                            item.ChannelServiceType = pair.Value.CST;
                            item.ChTransportStreamId = pair.Value.TSI;
                            item.ChRemoteControlKeyId = pair.Value.RCK;
                            // Whether a row is enabled depends only on its service type, checked
                            // by OBRINIXTool.IsValidChannel.
                            item.ChannelEnabled = CheckChannelIsEnabled(pair.Value.CST);
                            // The index returned here is also written onto the item by
                            // LoadNicoNicoChannelComboBoxIndex itself.
                            item.NicoNicoChannelComboBoxIndex = LoadNicoNicoChannelComboBoxIndex(isNicoNicoChannelSetExist, niconicoChannelSetValue, item);
                            channelCollection.Add(item);
                        }
                    }
                    panel.ReleaseChannelChangedFromData();
                }


                panel.ReleaseChannelComboBoxChanged();
            }
            return result;
        }

        private bool CheckChannelIsEnabled(int serviceType)
        {
            return OBRINIXTool.IsValidChannel(serviceType);
        }

        /// <summary>
        /// Returns the branch-number-to-channel dictionary stored for the given broadcasting type,
        /// or null when ViewMode has no mapping at all.
        /// </summary>
        private Dictionary<int, NicoNicoChannelNumber> GetNicoNicoChannelPair(BroadcastingType type)
        {
            KeyValuePair<BroadcastingType, Dictionary<int, NicoNicoChannelNumber>> pair;
            Dictionary<BroadcastingType, Dictionary<int, NicoNicoChannelNumber>> niconicoChannelSetValue = ViewMode.GetNicoNicoChannelSettingValue();
            Dictionary<int, NicoNicoChannelNumber> result = null;
            if (niconicoChannelSetValue != null)
            {
                pair = niconicoChannelSetValue.FindMatched(t => t.Key.Equals(type));
                if (!pair.Equals(null))
                {
                    result = pair.Value;
                }
            }
            return result;
        }

        /// <summary>
        /// Works out a row's combo index, sets it on the row and returns it. With stored mappings,
        /// the row's three-digit branch number is the key. The stored value, converted to int, is
        /// used as a position in NicoNicoChannelToComboBoxTable: ElementAt counts entries by order,
        /// not by key. For example, a stored value of 3 selects the fourth entry's Value. Without
        /// stored mappings, the service name prefix decides the index.
        /// </summary>
        private int LoadNicoNicoChannelComboBoxIndex(bool isNicoNicoChannelSetExist, Dictionary<int, NicoNicoChannelNumber> niconicoChannelDicValue, DisplayChannel disChannel)
        {
            if (isNicoNicoChannelSetExist)
            {
                KeyValuePair<int, NicoNicoChannelNumber> pair;
                int threeDigitBranch = DisplayChannel.ToThreeDigitBranchNumber(disChannel);
                if (niconicoChannelDicValue.Keys.Contains(threeDigitBranch))
                {
                    pair = niconicoChannelDicValue.FindMatched(t => t.Key.Equals(threeDigitBranch));
                    if (pair.Key.Equals(threeDigitBranch))
                    {
                        disChannel.NicoNicoChannelComboBoxIndex = ViewMode.NicoNicoChannelToComboBoxTable.ElementAt(Convert.ToInt32(pair.Value)).Value;
                    }
                    else
                    {
                        disChannel.NicoNicoChannelComboBoxIndex = 0;
                    }
                }
                else
                {
                    // A row with no stored mapping gets index 0, the entry that
                    // getUINicoNicoChannel leaves out of the saved mapping.
                    disChannel.NicoNicoChannelComboBoxIndex = 0;
                }
            }
            else
            {
                /*
                 * ＮＨＫ総合・東京 
                 * ＮＨＫＥテレ１東京 
                 * 日テレ １
                 * テレビ朝日 
                 * ＴＢＳ 
                 * テレビ東京 
                 * フジテレビ 
                 * ＴＯＫＹＯ ＭＸ 
                 * テレ玉 
                 * ｔｖｋ 
                 * チバテレ
                 */
                if (disChannel.ChannelServiceName.StartsWith("ＮＨＫ総合"))
                {
                    // Prefixes are tested in order and the first match wins, giving 1 through 11
                    // in the order of the list above, or 0 when none match.
                    // UpdateChannelDefaultValue repeats this chain, and the two must stay in step.
                    disChannel.NicoNicoChannelComboBoxIndex = 1;
                }
                else if (disChannel.ChannelServiceName.StartsWith("ＮＨＫＥテレ"))
                {
                    disChannel.NicoNicoChannelComboBoxIndex = 2;
                }
                else if (disChannel.ChannelServiceName.StartsWith("日テレ"))
                {
                    disChannel.NicoNicoChannelComboBoxIndex = 3;
                }
                else if (disChannel.ChannelServiceName.StartsWith("テレビ朝日"))
                {
                    disChannel.NicoNicoChannelComboBoxIndex = 4;
                }
                else if (disChannel.ChannelServiceName.StartsWith("ＴＢＳ"))
                {
                    disChannel.NicoNicoChannelComboBoxIndex = 5;
                }
                else if (disChannel.ChannelServiceName.StartsWith("テレビ東京"))
                {
                    disChannel.NicoNicoChannelComboBoxIndex = 6;
                }
                else if (disChannel.ChannelServiceName.StartsWith("フジテレビ"))
                {
                    disChannel.NicoNicoChannelComboBoxIndex = 7;
                }
                else if (disChannel.ChannelServiceName.StartsWith("ＴＯＫＹＯ"))
                {
                    disChannel.NicoNicoChannelComboBoxIndex = 8;
                }
                else if (disChannel.ChannelServiceName.StartsWith("テレ玉"))
                {
                    disChannel.NicoNicoChannelComboBoxIndex = 9;
                }
                else if (disChannel.ChannelServiceName.StartsWith("ｔｖｋ"))
                {
                    disChannel.NicoNicoChannelComboBoxIndex = 10;
                }
                else if (disChannel.ChannelServiceName.StartsWith("チバテレ"))
                {
                    disChannel.NicoNicoChannelComboBoxIndex = 11;
                }
                else
                {
                    disChannel.NicoNicoChannelComboBoxIndex = 0;
                }
            }
            return disChannel.NicoNicoChannelComboBoxIndex;
        }

        /// <summary>
        /// Handles a combo selection change by rebuilding the mapping for the whole terrestrial
        /// collection, not just the changed row. The result is stored under the category key
        /// carried by the event. It is ignored until the panel is loaded. Broadcasting types other
        /// than terrestrial digital pass a null dictionary.
        /// </summary>
        private void AS_ChannelComboBoxChanged(object sender, AsyncEventWithDataArgs<KeyValuePair<AppSettingCategoryID, KeyValuePair<BroadcastingType, DisplayChannel>>> e)
        {
            ASNicoNicoPlayerSettingPanel panel = _control as ASNicoNicoPlayerSettingPanel;
            if (panel == null || !panel.IsLoaded)
            {
                return;
            }
            panel.LockChannelComboBoxChanged();
            KeyValuePair<AppSettingCategoryID, KeyValuePair<BroadcastingType, DisplayChannel>> ChannelComboBoxChangedData = e.Data;
            if (ChannelComboBoxChangedData.Equals(null))
            {
                return;
            }
            KeyValuePair<BroadcastingType, DisplayChannel> dcPair = ChannelComboBoxChangedData.Value;
            if (dcPair.Equals(null) || dcPair.Value.Equals(null))
            {
                return;
            }

            Dictionary<int, NicoNicoChannelNumber> niconicoChannelDic = null;

            switch (dcPair.Key)
            {
                case BroadcastingType.TerrestrialDigital:
                    niconicoChannelDic = getUINicoNicoChannel(TDChannelCollection);
                    break;

                default:
                    break;
            }

            // The mapping is stored before the lock is released and the modified notification is
            // raised, so listeners see the updated pending value.
            saveNicoNicoChannelSetValue(ChannelComboBoxChangedData.Key, dcPair.Key, niconicoChannelDic);
            panel.ReleaseChannelComboBoxChanged();
            FireValueModified(this, null);
        }

        /// <summary>
        /// Keeps one AppNicoNicoChannelSetting per category in SheetModifiedValue. An existing
        /// entry has this broadcasting type's dictionary replaced, or removed when channelDic is
        /// null, and is then re-added. A missing entry is created with an empty NNC, plus
        /// channelDic when it is not null.
        /// </summary>
        private void saveNicoNicoChannelSetValue(AppSettingCategoryID categoryType, BroadcastingType bcType, Dictionary<int, NicoNicoChannelNumber> channelDic)
        {
            AppNicoNicoChannelSetting cNicoNicoChannelSetting = null;
            if (SheetModifiedValue.ContainsKey(categoryType))
            {
                KeyValuePair<AppSettingCategoryID, object> pair = SheetModifiedValue.FindMatched(t => t.Key.Equals(categoryType));

                if (pair.Value != null)
                {
                    cNicoNicoChannelSetting = pair.Value as AppNicoNicoChannelSetting;
                    if (cNicoNicoChannelSetting != null)
                    {
                        if (cNicoNicoChannelSetting.NNC.ContainsKey(bcType))
                        {
                            cNicoNicoChannelSetting.NNC.Remove(bcType);
                        }
                        if (channelDic != null)
                        {
                            cNicoNicoChannelSetting.NNC.Add(bcType, channelDic);
                        }
                    }
                    // The entry is removed here so that the Add below does not hit a duplicate
                    // key.
                    SheetModifiedValue.Remove(categoryType);
                }
            }
            else
            {
                cNicoNicoChannelSetting = new AppNicoNicoChannelSetting();
                cNicoNicoChannelSetting.NNC = new Dictionary<BroadcastingType, Dictionary<int, NicoNicoChannelNumber>>();
                if (cNicoNicoChannelSetting != null)
                {
                    if (cNicoNicoChannelSetting.NNC != null)
                    {
                        if (channelDic != null)
                        {
                            cNicoNicoChannelSetting.NNC.Add(bcType, channelDic);
                        }
                    }
                }
            }
            SheetModifiedValue.Add(categoryType, cNicoNicoChannelSetting);
        }

        /// <summary>
        /// Builds a branch-number-to-channel map from rows with a non-zero combo index and a
        /// non-zero branch number. The combo index is a position in ComboBoxToNicoNicoChannelTable,
        /// so index 5 takes the sixth entry's Value. It returns null when no row qualifies. Two
        /// qualifying rows with the same branch number make Add throw.
        /// </summary>
        private Dictionary<int, NicoNicoChannelNumber> getUINicoNicoChannel(ObservableCollection<DisplayChannel> channelCollection)
        {
            Dictionary<int, NicoNicoChannelNumber> channelDic = null;
            int threeDigitBranch;
            foreach (DisplayChannel dChannel in channelCollection)
            {
                if (dChannel.NicoNicoChannelComboBoxIndex != 0)
                {
                    if (channelDic == null)
                    {
                        channelDic = new Dictionary<int, NicoNicoChannelNumber>();
                    }
                    threeDigitBranch = DisplayChannel.ToThreeDigitBranchNumber(dChannel);
                    if (threeDigitBranch != 0)
                    {
                        channelDic.Add(threeDigitBranch, (NicoNicoChannelNumber)ViewMode.ComboBoxToNicoNicoChannelTable.ElementAt(dChannel.NicoNicoChannelComboBoxIndex).Value);
                    }
                }
            }
            return channelDic;
        }

        /// <summary>
        /// When this row has a mapping, resets to 0 the first other row found with the same combo
        /// index.
        /// </summary>
        private void sameNicoNicoChannelSet(DisplayChannel dChannel, ObservableCollection<DisplayChannel> channelCollection)
        {
            if (dChannel.NicoNicoChannelComboBoxIndex != 0)
            {
                List<DisplayChannel> dcList = findSameChannel(channelCollection, dChannel);
                if (dcList != null && dcList.Count > 0)
                {
                    channelCollection.ToList().Find(t => t == dcList[0]).NicoNicoChannelComboBoxIndex = 0;
                }
            }
        }

        /// <summary>
        /// Lists the other rows whose combo index equals this row's, excluding the one with the
        /// same ChannelDisplayNumber. It returns an empty list when this row's index is 0.
        /// </summary>
        private List<DisplayChannel> findSameChannel(ObservableCollection<DisplayChannel> channelCollection, DisplayChannel currentChannel)
        {
            List<DisplayChannel> result = new List<DisplayChannel>();

            if (currentChannel.NicoNicoChannelComboBoxIndex != 0)
            {
                result = channelCollection.ToList().FindAll(t => t.NicoNicoChannelComboBoxIndex == currentChannel.NicoNicoChannelComboBoxIndex);
                DisplayChannel removeObject = result.Find(t => t.ChannelDisplayNumber == currentChannel.ChannelDisplayNumber);
                if (removeObject != null)
                {
                    result.Remove(removeObject);
                }
            }
            return result;
        }


        /// <summary>
        /// Reassigns each terrestrial row's combo index from its service name, then stores the
        /// resulting mapping as pending NicoNicoChannelSetting. The lookup compares by reference,
        /// so every pair in CurrentChannelList must hold an object that is still in
        /// TDChannelCollection. If it does not, Find returns null and the assignment throws.
        /// </summary>
        private void UpdateChannelDefaultValue()
        {
            ASNicoNicoPlayerSettingPanel panel = _control as ASNicoNicoPlayerSettingPanel;
            if (panel == null)
            {
                return;
            }
            ListView uiChannelListView;
            ObservableCollection<DisplayChannel> uiChannelCollection;
            foreach (KeyValuePair<BroadcastingType, DisplayChannel> dcItemPair in CurrentChannelList)
            {
                uiChannelListView = null;
                uiChannelCollection = null;
                switch (dcItemPair.Key)
                {
                    case BroadcastingType.TerrestrialDigital:
                        uiChannelListView = panel.TDListView;
                        uiChannelCollection = TDChannelCollection;
                        break;
                    default:
                        break;
                }

                if (uiChannelListView != null)
                {
                    // Pairs without a display number are skipped and keep their current combo
                    // index.
                    if (!string.IsNullOrEmpty(dcItemPair.Value.ChannelDisplayNumber))
                    {
                        panel.LockChannelComboBoxChanged();
                        if (dcItemPair.Value.ChannelServiceName.StartsWith("ＮＨＫ総合"))
                        {
                            uiChannelCollection.ToList().Find(t => t == dcItemPair.Value).NicoNicoChannelComboBoxIndex = 1;
                        }
                        else if (dcItemPair.Value.ChannelServiceName.StartsWith("ＮＨＫＥテレ"))
                        {
                            uiChannelCollection.ToList().Find(t => t == dcItemPair.Value).NicoNicoChannelComboBoxIndex = 2;
                        }
                        else if (dcItemPair.Value.ChannelServiceName.StartsWith("日テレ"))
                        {
                            uiChannelCollection.ToList().Find(t => t == dcItemPair.Value).NicoNicoChannelComboBoxIndex = 3;
                        }
                        else if (dcItemPair.Value.ChannelServiceName.StartsWith("テレビ朝日"))
                        {
                            uiChannelCollection.ToList().Find(t => t == dcItemPair.Value).NicoNicoChannelComboBoxIndex = 4;
                        }
                        else if (dcItemPair.Value.ChannelServiceName.StartsWith("ＴＢＳ"))
                        {
                            uiChannelCollection.ToList().Find(t => t == dcItemPair.Value).NicoNicoChannelComboBoxIndex = 5;
                        }
                        else if (dcItemPair.Value.ChannelServiceName.StartsWith("テレビ東京"))
                        {
                            uiChannelCollection.ToList().Find(t => t == dcItemPair.Value).NicoNicoChannelComboBoxIndex = 6;
                        }
                        else if (dcItemPair.Value.ChannelServiceName.StartsWith("フジテレビ"))
                        {
                            uiChannelCollection.ToList().Find(t => t == dcItemPair.Value).NicoNicoChannelComboBoxIndex = 7;
                        }
                        else if (dcItemPair.Value.ChannelServiceName.StartsWith("ＴＯＫＹＯ"))
                        {
                            uiChannelCollection.ToList().Find(t => t == dcItemPair.Value).NicoNicoChannelComboBoxIndex = 8;
                        }
                        else if (dcItemPair.Value.ChannelServiceName.StartsWith("テレ玉"))
                        {
                            uiChannelCollection.ToList().Find(t => t == dcItemPair.Value).NicoNicoChannelComboBoxIndex = 9;
                        }
                        else if (dcItemPair.Value.ChannelServiceName.StartsWith("ｔｖｋ"))
                        {
                            uiChannelCollection.ToList().Find(t => t == dcItemPair.Value).NicoNicoChannelComboBoxIndex = 10;
                        }
                        else if (dcItemPair.Value.ChannelServiceName.StartsWith("チバテレ"))
                        {
                            uiChannelCollection.ToList().Find(t => t == dcItemPair.Value).NicoNicoChannelComboBoxIndex = 11;
                        }
                        else
                        {
                            uiChannelCollection.ToList().Find(t => t == dcItemPair.Value).NicoNicoChannelComboBoxIndex = 0;
                        }
                        panel.ReleaseChannelComboBoxChanged();
                    }
                }           
            }
            // The mapping is rebuilt from the whole collection after all rows have been updated,
            // so the pending value reflects every reassignment.
            Dictionary<int, NicoNicoChannelNumber> niconicoChannelDic = null;
            niconicoChannelDic = getUINicoNicoChannel(TDChannelCollection);
            saveNicoNicoChannelSetValue(AppSettingCategoryID.NicoNicoChannelSetting, BroadcastingType.TerrestrialDigital, niconicoChannelDic);
            panel.ReleaseChannelComboBoxChanged();
        }

        /// <summary>
        /// Reloads the stored rows and rebuilds CurrentChannelList, then drops all pending edits.
        /// The reload and the clearing both depend on the panel existing.
        /// </summary>
        private void UndoChannelLastValue()
        {
            LoadTDChannelValue();
            ASNicoNicoPlayerSettingPanel panel = _control as ASNicoNicoPlayerSettingPanel;

            if (panel != null)
            {
                List<DisplayChannel> _tdDisplayedChannel = null;

                panel.LockChannelChangedFromData();
                // Sorting by ChannelNumber before the pairs are appended makes CurrentChannelList
                // follow that order.
                TDChannelCollection.Sort(t => t.ChannelNumber);
                PrepareChannelDisplayChannel(out _tdDisplayedChannel);
                SheetModifiedValue.Clear();                

                panel.ReleaseChannelChangedFromData();
            }
        }
        /// <summary>
        /// Disables the refresh button while a fetch runs and starts the panel's search animation,
        /// passing whether a terrestrial channel list exists in the database.
        /// </summary>
        private void ShowSearchingAnimation_Begin(bool isshow)
        {
            ASNicoNicoPlayerSettingPanel panel = _control as ASNicoNicoPlayerSettingPanel;
            if (panel != null)
            {
                panel.RefreshButton.IsEnabled = false;
                panel.SetAnimationForSearch_Begin(AppSettingMgr.GetInstance().IsTDChannelListExistInDB, 'T');
            }
        }

        /// <summary>
        /// Counterpart of ShowSearchingAnimation_Begin. It re-enables the refresh button and ends
        /// the animation using the same flag and type character.
        /// </summary>
        private void ShowSearchingAnimation_End()
        {
            ASNicoNicoPlayerSettingPanel panel = _control as ASNicoNicoPlayerSettingPanel;
            if (panel != null)
            {
                panel.RefreshButton.IsEnabled = true;
                panel.SetAnimationForSearch_End(AppSettingMgr.GetInstance().IsTDChannelListExistInDB, 'T');
            }
        }
    }
}
