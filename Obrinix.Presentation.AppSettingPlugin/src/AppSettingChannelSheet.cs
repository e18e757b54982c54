/*
 * Drives the channel-display settings sheet. Five ObservableCollection<DisplayChannel> lists, one
 * per broadcasting type, are filled either from ViewMode's cached channel settings or from an
 * asynchronous ViewMode.GetChannelList request, and they are bound to an
 * ISAppChannelDispSettingPanel that the Control getter creates once. Command bindings and panel
 * events update the collections in place. Each one then rebuilds a derived value (hidden-channel
 * list, my-channel id table or digital-key table) and stores it in SheetModifiedValue under its
 * category, replacing any earlier pending entry. Save hands that dictionary to
 * ViewMode.ApplySettings and empties it, and programmatic panel changes are bracketed by the
 * panel's Lock/Release call pairs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Obrinix.Common;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.UISharedControl;
using Obrinix.Presentation.SettingMsgBoxDialog;
using System.Windows.Threading;

using ComDefString = Obrinix.Presentation.ComDef.GetString;


namespace Obrinix.Presentation.AppSettingPlugin
{
    /// <summary>
    /// チャンネル情報設定Sheet
    /// </summary>
    public class AppSettingChannelSheet : AppSettingSheetBase
    {
        #region フィールド

        /// <summary>
        /// Pairs of broadcasting type and channel that the Check*ChannelDefaultIsChecked methods
        /// mark as displayed during a reset to defaults. UpdateChannelDefaultValue walks this list
        /// afterwards to select each channel in its list view and assign its combo index.
        /// AS_Default clears it first; otherwise channels collected by an earlier reset would be
        /// selected again.
        /// </summary>
        private List<KeyValuePair<BroadcastingType, DisplayChannel>> _enabled_Checked_ChannelList = new List<KeyValuePair<BroadcastingType, DisplayChannel>>();
        /// <summary>
        /// Panel returned by the Control getter, and null until that getter first runs. Methods
        /// that touch the UI test `_control is ISAppChannelDispSettingPanel`, so while it is null
        /// they skip the UI work, and several of them skip their collection work as well.
        /// </summary>
        private UserControl _control;
        /// <summary>
        /// Backing values of the five my-channel header checkboxes, one per list. They change only
        /// through the matching properties, which raise PropertyChanged so the bound header
        /// checkboxes follow.
        /// </summary>
        private bool _tDMyChannelHeaderCB = false;
        private bool _bSMyChannelHeaderCB = false;
        private bool _cSMyChannelHeaderCB = false;
        private bool _cs12xMyChannelHeaderCB = false;
        private bool _talleLixMyChannelHeaderCB = false;
        /// <summary>
        /// Set true only by the refresh command, just before it calls PrepareData. While it is
        /// true, PrepareData goes straight to PrepareChannelList(true) instead of reading the
        /// cached settings.
        /// </summary>
        private bool _isRefreshChannellist = false;
        /// <summary>
        /// Set true by PrepareData when channel settings are cached but AppSettingMgr reports no
        /// my-channel value in the DB. PrepareChannelList reads it to pick the _Ex animation pair,
        /// which passes fixed flags to the panel instead of the per-list DB flags.
        /// </summary>
        private bool _isMyChannelNotExist = false;
        /// <summary>
        /// Enable state of the five my-channel header checkboxes. They start true and are set false
        /// while a search animation runs. CheckMyChannelHeaderCheckBoxState then sets each one to
        /// whether its list has any displayed channel.
        /// </summary>
        private bool _tdMyChannelIsEnabled = true;
        private bool _bsMyChannelIsEnabled = true;
        private bool _csMyChannelIsEnabled = true;
        private bool _cs12xMyChannelIsEnabled = true;
        private bool _talleLixMyChannelIsEnabled = true;
        /// <summary>
        /// One collection per broadcasting type: td with BCT_TERRA, bs with BCT_BSCS, cs with
        /// BCT_CS, cs12x with BCT_CS12CS3 and talleLix with BCT_HIKARI. The loaders Clear and
        /// refill these same instances. Several methods pick a list by comparing references against
        /// these fields, so the per-list branches run only when the caller passes one of these
        /// instances.
        /// </summary>
        private ObservableCollection<DisplayChannel> _tdChannelCollection = new ObservableCollection<DisplayChannel>();
        private ObservableCollection<DisplayChannel> _bsChannelCollection = new ObservableCollection<DisplayChannel>();
        private ObservableCollection<DisplayChannel> _csChannelCollection = new ObservableCollection<DisplayChannel>();
        private ObservableCollection<DisplayChannel> _cs12xChannelCollection = new ObservableCollection<DisplayChannel>();
        private ObservableCollection<DisplayChannel> _talleLixChannelCollection = new ObservableCollection<DisplayChannel>();
        /// <summary>
        /// Timer used by SearchChannelTimeControl as a 30-second timeout; OnTimedEvent stops it on
        /// its first tick and ends the search animation. A DispatcherTimer raises Tick on the
        /// dispatcher of the thread that created it, so the handler runs on that thread.
        /// </summary>
        System.Windows.Threading.DispatcherTimer searchChannelDispatcher = new System.Windows.Threading.DispatcherTimer();
        #endregion

        /// <summary>
        /// ctor
        /// </summary>
        public AppSettingChannelSheet()
        {
            // SheetModifiedValue belongs to the base class. It is created here only if the base
            // left it null, because every handler below calls ContainsKey, Remove and Add on it
            // without a null check.
            if(SheetModifiedValue == null)
                this.SheetModifiedValue = new Dictionary<AppSettingCategoryID, object>();


        }


        #region Abstract Property

        /// <summary>
        /// シートIDを取得する
        /// </summary>
        public override int SheetID
        {
            // Identifies the sheet by the AppSet_DisplayChannel value cast to int.
            get { return (int)AppSettingID.AppSet_DisplayChannel; }
        }

        /// <summary>
        /// シート名を取得する
        /// </summary>
        public override string SheetName
        {
            // Looked up in the resource dictionary on every read rather than cached.
            get { return GetString.GetResourceFromResourceDictionary("D_SET_CMENU_02_04"); }
        }

        #endregion

        #region CommandBinding

        #region AS_Refresh(テレビ視聴の設定を再取得)
        /// <summary>
        /// [テレビ視聴の設定を再取得]ボタンコマンド
        /// </summary>
        public RoutedCommand AS_Refresh_Command { set; get; }

        /// <summary>
        /// [テレビ視聴の設定を再取得]ボタンコマンドバインド
        /// </summary>
        public CommandBinding AS_Refresh_CmdBinding { set; get; }

        #endregion

        #region チェックボックス

        #region プロパティ

        /// <summary>
        /// 地デジマイトー表示リスト-ヘッダ部チェック ボックス
        /// </summary>
        public bool TDMyChannelHeaderCB
        {
            get { return _tDMyChannelHeaderCB; }
            // The setter raises PropertyChanged even when the value is unchanged, so the bound
            // header checkbox is refreshed on every assignment; the header recount methods below
            // assign it after each recount.
            set
            {
                _tDMyChannelHeaderCB = value;
                this.OnPropertyChanged("TDMyChannelHeaderCB");

            }
        }

        /// <summary>
        /// BSマイトー表示リスト-ヘッダ部チェック ボックス
        /// </summary>
        public bool BSMyChannelHeaderCB
        {
            get { return _bSMyChannelHeaderCB; }
            set
            {
                _bSMyChannelHeaderCB = value;
                this.OnPropertyChanged("BSMyChannelHeaderCB");
            }
        }

        /// <summary>
        /// CSマイトー表示リスト-ヘッダ部チェック ボックス
        /// </summary>
        public bool CSMyChannelHeaderCB
        {
            get { return _cSMyChannelHeaderCB; }
            set
            {
                _cSMyChannelHeaderCB = value;
                this.OnPropertyChanged("CSMyChannelHeaderCB");
            }
        }

        /// <summary>
        /// CS12xマイトー表示リスト-ヘッダ部チェック ボックス
        /// </summary>
        public bool CS12xMyChannelHeaderCB
        {
            get { return _cs12xMyChannelHeaderCB; }
            set
            {
                _cs12xMyChannelHeaderCB = value;
                this.OnPropertyChanged("CS12xMyChannelHeaderCB");
            }
        }

        /// <summary>
        /// TalleLixマイトー表示リスト-ヘッダ部チェック ボックス
        /// </summary>
        public bool TalleLixMyChannelHeaderCB
        {
            get { return _talleLixMyChannelHeaderCB; }
            set
            {
                _talleLixMyChannelHeaderCB = value;
                this.OnPropertyChanged("TalleLixMyChannelHeaderCB");
            }
        }

        #endregion

        #region プロパティ

        /// <summary>
        /// 地デジマイトー表示リスト-ヘッダ部チェック ボックスのイネーブル属性
        /// </summary>
        public bool TDMyChannelIsEnabled
        {
            get { return _tdMyChannelIsEnabled; }
            // Bound to the enable state of the terrestrial my-channel header.
            // ShowSearchingAnimation_Begin turns it off, and the header recount turns it back on
            // when the list has a displayed channel; the four properties below follow the same
            // pattern for their lists.
            set
            {
                _tdMyChannelIsEnabled = value;
                this.OnPropertyChanged("TDMyChannelIsEnabled");
            }
        }

        /// <summary>
        /// BSマイトー表示リスト-ヘッダ部チェック ボックスのイネーブル属性
        /// </summary>
        public bool BSMyChannelIsEnabled
        {
            get { return _bsMyChannelIsEnabled; }
            set
            {
                _bsMyChannelIsEnabled = value;
                this.OnPropertyChanged("BSMyChannelIsEnabled");
            }
        }

        /// <summary>
        /// CSマイトー表示リスト-ヘッダ部チェック ボックスのイネーブル属性
        /// </summary>
        public bool CSMyChannelIsEnabled
        {
            get { return _csMyChannelIsEnabled; }
            set
            {
                _csMyChannelIsEnabled = value;
                this.OnPropertyChanged("CSMyChannelIsEnabled");
            }
        }

        /// <summary>
        /// CS12xマイトー表示リスト-ヘッダ部チェック ボックスのイネーブル属性
        /// </summary>
        public bool CS12xMyChannelIsEnabled
        {
            get { return _cs12xMyChannelIsEnabled; }
            set
            {
                _cs12xMyChannelIsEnabled = value;
                this.OnPropertyChanged("CS12xMyChannelIsEnabled");
            }
        }

        /// <summary>
        /// TalleLixマイトー表示リスト-ヘッダ部チェック ボックスのイネーブル属性
        /// </summary>
        public bool TalleLixMyChannelIsEnabled
        {
            get { return _talleLixMyChannelIsEnabled; }
            set
            {
                _talleLixMyChannelIsEnabled = value;
                this.OnPropertyChanged("TalleLixMyChannelIsEnabled");
            }
        }

        #endregion

        #region AS_チャンネルセル-表示チェック ボックス

        /// <summary>
        /// [AS_チャンネルセル-表示チェック ボックス]ボタンコマンド
        /// </summary>
        public RoutedCommand CheckBoxCheckedChanged_Command { set; get; }

        /// <summary>
        /// [AS_チャンネルセル-表示チェック ボックス]ボタンコマンドバインド
        /// </summary>
        public CommandBinding CheckBoxCheckedChanged_CmdBinding { set; get; }

        /// <summary>
        /// [AS_チャンネルセル-表示チェック ボックス]ボタンコンテナメソッド
        /// </summary>
        private void CheckBoxCheckedChanged_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Lets the row display checkbox command run in every state.
            e.CanExecute = true;
        }

        #endregion

        #endregion

        #region 地デジチャンネルチェックボックス

        /// <summary>
        /// [地デジチャンネル-ヘッダ部チェック ボックス]ボタンコマンド
        /// </summary>
        public RoutedCommand TDHeaderCheckBox_Command { set; get; }

        /// <summary>
        /// [地デジチャンネル-ヘッダ部チェック ボックス]ボタンコマンドバインド
        /// </summary>
        public CommandBinding TDHeaderCheckBox_CmdBinding { set; get; }

        /// <summary>
        /// [地デジチャンネル-ヘッダ部チェック ボックス]ボタンコンテナメソッド
        /// </summary>
        private void TDHeaderCheckBox_CmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {

            #region ISDebug

            // Runs when the terrestrial header checkbox is clicked. It shows or hides every
            // enabled terrestrial channel, rebuilds the terrestrial digital-key table and stores
            // it in the pending remote-control setting, then marks the sheet modified. Without a
            // panel nothing happens.
            if (_control is ISAppChannelDispSettingPanel)
            {
                ISAppChannelDispSettingPanel uc = (ISAppChannelDispSettingPanel)_control;
               
                // Returns while the panel reports a data-driven change. Methods in this class wrap
                // programmatic header and list updates in
                // LockChannelChangedFromData/ReleaseChannelChangedFromData, and this check keeps
                // the handler from acting during such updates.
                if (uc.GetChannelChangeFromDataState())
                    return;

                // A null IsChecked (indeterminate) gives false through GetValueOrDefault, so it
                // hides the list like an unchecked box; only a definite true shows all enabled
                // channels. SetListViewChannelItemState also records the hidden-channel list and
                // the my-channel table as pending edits.
                SetListViewChannelItemState(uc.TDListView, this._tdChannelCollection, uc.TDHeaderCheckBox.IsChecked.GetValueOrDefault() && uc.TDHeaderCheckBox.IsChecked.HasValue);            
                Dictionary<DigitalKey, int> dTD = null;
                // Rebuilt after the state change. Unchecking zeroes every combo index, so the
                // table then comes back null and saveRemoteCtrlValue drops BCT_TERRA from the
                // pending remote-control setting; checking leaves the existing indexes and
                // re-reads them.
                dTD = getUIRemoterCtrl(this._tdChannelCollection);
                saveRemoteCtrlValue(AppSettingCategoryID.AS_24001_RemocontrolAssignTerraFirst, BroadcastingType.BCT_TERRA, dTD);



                // Raised after both pending entries are stored, so listeners see the sheet as
                // modified with its values already in place.
                FireValueModified(this, null);
            }

            #endregion
        }

        /// <summary>
        /// [地デジチャンネル-ヘッダ部チェック ボックス]ボタンコンテナメソッド
        /// </summary>
        private void TDHeaderCheckBox_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #endregion


        #region BSチャンネルチェックボックス

        /// <summary>
        /// [BSチャンネル-ヘッダ部チェック ボックス]ボタンコマンド
        /// </summary>
        public RoutedCommand BSHeaderCheckBox_Command { set; get; }

        /// <summary>
        /// [BSチャンネル-ヘッダ部チェック ボックス]ボタンコマンドバインド
        /// </summary>
        public CommandBinding BSHeaderCheckBox_CmdBinding { set; get; }

        /// <summary>
        /// [BSチャンネル-ヘッダ部チェック ボックス]ボタンコンテナメソッド
        /// </summary>
        private void BSHeaderCheckBox_CmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {

            #region ISDebug

            // Same flow as the terrestrial header handler, applied to the BS list and its
            // collection.
            if (_control is ISAppChannelDispSettingPanel)
            {
                ISAppChannelDispSettingPanel uc = (ISAppChannelDispSettingPanel)_control;

                if (uc.GetChannelChangeFromDataState())
                    return;

                SetListViewChannelItemState(uc.BSListView, this._bsChannelCollection, uc.BSHeaderCheckBox.IsChecked.GetValueOrDefault() && uc.BSHeaderCheckBox.IsChecked.HasValue);            
                Dictionary<DigitalKey, int> dBS = null;
                dBS = getUIRemoterCtrl(this._bsChannelCollection);
                // BS keys go into the shared AS_24001 setting under BCT_BSCS, the same inner key
                // that loadChannelValue reads for this list.
                saveRemoteCtrlValue(AppSettingCategoryID.AS_24001_RemocontrolAssignTerraFirst, BroadcastingType.BCT_BSCS, dBS);

                FireValueModified(this, null);
            }
            #endregion
        }

        /// <summary>
        /// [BSチャンネル-ヘッダ部チェック ボックス]ボタンコンテナメソッド
        /// </summary>
        private void BSHeaderCheckBox_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #endregion

        #region CSチャンネルチェックボックス

        /// <summary>
        /// [CSチャンネル-ヘッダ部チェック ボックス]ボタンコマンド
        /// </summary>
        public RoutedCommand CSHeaderCheckBox_Command { set; get; }

        /// <summary>
        /// [CSチャンネル-ヘッダ部チェック ボックス]ボタンコマンドバインド
        /// </summary>
        public CommandBinding CSHeaderCheckBox_CmdBinding { set; get; }

        /// <summary>
        /// [CSチャンネル-ヘッダ部チェック ボックス]ボタンコンテナメソッド
        /// </summary>
        private void CSHeaderCheckBox_CmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {

            #region ISDebug

            // Same flow for the CS list; its digital-key table is stored under BCT_CS.
            if (_control is ISAppChannelDispSettingPanel)
            {
                ISAppChannelDispSettingPanel uc = (ISAppChannelDispSettingPanel)_control;
                
                if (uc.GetChannelChangeFromDataState())
                    return;

                SetListViewChannelItemState(uc.CSListView, this._csChannelCollection, uc.CSHeaderCheckBox.IsChecked.GetValueOrDefault() && uc.CSHeaderCheckBox.IsChecked.HasValue);
                Dictionary<DigitalKey, int> dCS = null;
                dCS = getUIRemoterCtrl(this._csChannelCollection);
                saveRemoteCtrlValue(AppSettingCategoryID.AS_24001_RemocontrolAssignTerraFirst, BroadcastingType.BCT_CS, dCS);


                FireValueModified(this, null);
            }
            #endregion
        }

        /// <summary>
        /// [CSチャンネル-ヘッダ部チェック ボックス]ボタンコンテナメソッド
        /// </summary>
        private void CSHeaderCheckBox_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #endregion

        #region CS12xチャンネルチェックボックス

        /// <summary>
        /// [CS12xチャンネル-ヘッダ部チェック ボックス]ボタンコマンド
        /// </summary>
        public RoutedCommand CS12xHeaderCheckBox_Command { set; get; }

        /// <summary>
        /// [CS12xチャンネル-ヘッダ部チェック ボックス]ボタンコマンドバインド
        /// </summary>
        public CommandBinding CS12xHeaderCheckBox_CmdBinding { set; get; }

        /// <summary>
        /// [CS12xチャンネル-ヘッダ部チェック ボックス]ボタンコンテナメソッド
        /// </summary>
        private void CS12xHeaderCheckBox_CmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {

            #region ISDebug

            // Same flow for the CS12x list; its digital-key table is stored under BCT_CS12CS3.
            if (_control is ISAppChannelDispSettingPanel)
            {
                ISAppChannelDispSettingPanel uc = (ISAppChannelDispSettingPanel)_control;

                if (uc.GetChannelChangeFromDataState())
                    return;

                SetListViewChannelItemState(uc.CS12xListView, this._cs12xChannelCollection, uc.CS12xHeaderCheckBox.IsChecked.GetValueOrDefault() && uc.CS12xHeaderCheckBox.IsChecked.HasValue);
                Dictionary<DigitalKey, int> dCS12x = null;
                dCS12x = getUIRemoterCtrl(this._cs12xChannelCollection);
                saveRemoteCtrlValue(AppSettingCategoryID.AS_24001_RemocontrolAssignTerraFirst, BroadcastingType.BCT_CS12CS3, dCS12x);


                FireValueModified(this, null);
            }
            #endregion
        }

        /// <summary>
        /// [CS12xチャンネル-ヘッダ部チェック ボックス]ボタンコンテナメソッド
        /// </summary>
        private void CS12xHeaderCheckBox_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #endregion

        #region TalleLixチャンネルチェックボックス

        /// <summary>
        /// [TalleLixチャンネル-ヘッダ部チェック ボックス]ボタンコマンド
        /// </summary>
        public RoutedCommand TalleLixHeaderCheckBox_Command { set; get; }

        /// <summary>
        /// [TalleLixチャンネル-ヘッダ部チェック ボックス]ボタンコマンドバインド
        /// </summary>
        public CommandBinding TalleLixHeaderCheckBox_CmdBinding { set; get; }

        /// <summary>
        /// [TalleLixチャンネル-ヘッダ部チェック ボックス]ボタンコンテナメソッド
        /// </summary>
        private void TalleLixHeaderCheckBox_CmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {

            #region ISDebug

            // Same flow as the other header handlers, applied to the TalleLix list and its
            // collection.
            if (_control is ISAppChannelDispSettingPanel)
            {
                ISAppChannelDispSettingPanel uc = (ISAppChannelDispSettingPanel)_control;

                if (uc.GetChannelChangeFromDataState())
                    return;

                SetListViewChannelItemState(uc.TalleLixListView, this._talleLixChannelCollection, uc.TalleLixHeaderCheckBox.IsChecked.GetValueOrDefault() && uc.TalleLixHeaderCheckBox.IsChecked.HasValue);
                Dictionary<DigitalKey, int> dTalleLix = null;
                dTalleLix = getUIRemoterCtrl(this._talleLixChannelCollection);
                // TalleLix keys are stored under the shared AS_24001 category with BCT_HIKARI as
                // the inner key.
                saveRemoteCtrlValue(AppSettingCategoryID.AS_24001_RemocontrolAssignTerraFirst, BroadcastingType.BCT_HIKARI, dTalleLix);


                FireValueModified(this, null);
            }
            #endregion
        }

        /// <summary>
        /// [TalleLixチャンネル-ヘッダ部チェック ボックス]ボタンコンテナメソッド
        /// </summary>
        private void TalleLixHeaderCheckBox_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #endregion

        #region マイチャンネルチェックボックス

        /// <summary>
        /// [マイチャンネル-ヘッダ部チェック ボックス]ボタンコマンド
        /// </summary>
        public RoutedCommand MyChannelHeaderCB_Command { set; get; }

        /// <summary>
        /// [マイチャンネル-ヘッダ部チェック ボックス]ボタンコマンドバインド
        /// </summary>
        public CommandBinding MyChannelHeaderCB_CmdBinding { set; get; }

        /// <summary>
        /// [マイチャンネル-ヘッダ部チェック ボックス]ボタンコンテナメソッド
        /// </summary>
        private void MyChannelHeaderCB_CmdBinding_Exected(object sender, ExecutedRoutedEventArgs e)
        {
            #region ISDebug

            // One command serves all five my-channel header checkboxes, and the list is found from
            // the clicked checkbox itself. The handler sets the my-channel flag on every enabled,
            // displayed channel of that list, stores a fresh my-channel table as a pending edit
            // and marks the sheet modified.
            if (_control is ISAppChannelDispSettingPanel)
            {
                ISAppChannelDispSettingPanel ucSetting = (ISAppChannelDispSettingPanel)_control;

                CheckBox activeCheckBox = (CheckBox)e.OriginalSource;
                // Walks up the visual tree from the clicked checkbox to its ListView. That
                // ListView is compared by reference with the panel's five list views to choose the
                // collection.
                ListView activeList = VisualTreeUtilities.FindVisualParent<ListView>(activeCheckBox);

                // Starts as an empty collection, so a ListView that matches none of the five panel
                // lists is passed with no items and only the my-channel table is re-stored. A null
                // ListView makes SetListViewMyChannelItemState return at once.
                ObservableCollection<DisplayChannel> chCollection = new ObservableCollection<DisplayChannel>();

                if(activeList != null)
                {
                    if(activeList == ucSetting.TDListView)
                    {
                        chCollection = _tdChannelCollection;
                    }
                    else if(activeList == ucSetting.BSListView)
                    {
                        chCollection = _bsChannelCollection;

                    }
                    else if(activeList == ucSetting.CSListView)
                    {
                        chCollection = _csChannelCollection;
                    }
                    else if(activeList == ucSetting.CS12xListView)
                    {
                        chCollection = _cs12xChannelCollection;
                    }                    
                    else if (activeList == ucSetting.TalleLixListView)
                    {
                        chCollection = _talleLixChannelCollection;
                    }
                }

                SetListViewMyChannelItemState(activeList, chCollection, activeCheckBox.IsChecked.Value);
                              

                // Raised for every click while a panel exists, including when no list matched.
                FireValueModified(this, null);
            }
            #endregion
        }

        /// <summary>
        /// [マイチャンネル-ヘッダ部チェック ボックス]ボタンコンテナメソッド
        /// </summary>
        private void MyChannelHeaderCB_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// マイチャンネルリストの選択状態を変更
        /// </summary>
        /// <param name="listview">リストビュー</param>
        /// <param name="chCollection">リストビューの値</param>
        /// <param name="state">チェック状態</param>
        private void SetListViewMyChannelItemState(ListView listview, ObservableCollection<DisplayChannel> chCollection, bool state)
        {
            // A null list view means the clicked checkbox was not inside a ListView; nothing is
            // changed or stored then.
            if (listview == null) return;

            if (_control is ISAppChannelDispSettingPanel)
            {
                // Only enabled and displayed channels take the new state; hidden or disabled
                // channels keep their flag. For example, in a list of five where one channel is
                // hidden and another is disabled, three channels change.
                updateMyChannelCollectionState(chCollection, listview, state);

                AppMyChannelSetting myChannelSetting = new AppMyChannelSetting();
                myChannelSetting.myChannel = new Dictionary<BroadcastingType, List<int>>();
                // The table is rebuilt from all five collections, not just the changed one,
                // because the pending AS_22007 entry holds every type and replaces any earlier
                // entry.
                myChannelSetting.myChannel = FindMyChannelChangedDict();

                ModifiedMyChannelValue(AppSettingCategoryID.AS_22007_MyChannelList, myChannelSetting);
            }
        }

        /// <summary>
        /// マイチャンネル設定値を変更物品DICに格納
        /// </summary>
        private void ModifiedMyChannelValue(AppSettingCategoryID categoryID, AppMyChannelSetting myChannelDic)
        {
            // Remove-then-Add keeps one pending entry per category holding the newest value; a
            // plain Add would throw on the second edit of the same category.
            if (SheetModifiedValue.ContainsKey(categoryID))
            {
                SheetModifiedValue.Remove(categoryID);
            }
            SheetModifiedValue.Add(categoryID, myChannelDic);
        }

        /// <summary>
        /// 表示中のチャンネルのマイチャンネル状態を変更
        /// </summary>
        /// <param name="channelCollection">リストビューの値</param>
        /// <param name="listView">リストビュー</param>
        /// <param name="state">チェック状態</param>
        private void updateMyChannelCollectionState(ObservableCollection<DisplayChannel> channelCollection, ListView listView, bool state)
        {
            // Null or empty collections are left alone.
            if (channelCollection != null && channelCollection.Count > 0)
            {
                foreach (var item in channelCollection)
                {
                    if (item.ChannelEnabled && item.ChannelIsDisplay)
                    {
                        item.MyChannelDisplay = state;
                    }
                }
            }
        }


        #endregion

        #endregion

        #region 設定済み値ファイル

        /// <summary>
        /// チャンネル関連値優先ファイル
        /// </summary>
        public bool IsBCTypeAllExist { get; set; }

        #endregion

        #region プロパティ

        /// <summary>
        /// 放送型式-手動地デジチャンネル情報コレクション
        /// </summary>
        public ObservableCollection<DisplayChannel> TDChannelCollection
        {
            get
            {
                return this._tdChannelCollection;
            }
            // The setter stores the new instance in the same field that the rest of the class
            // reads and compares against, so replacing the collection keeps the per-list branches
            // matching. The loaders in this class clear and refill the collection instead of
            // replacing it.
            set
            {
                this._tdChannelCollection = value;
                this.OnPropertyChanged("TDChannelCollection");
                
            }
        }

        /// <summary>
        /// 放送型式-手動BSチャンネル情報コレクション
        /// </summary>
        public ObservableCollection<DisplayChannel> BSChannelCollection
        {
            get
            {
                return this._bsChannelCollection;
            }
            set
            {
                this._bsChannelCollection = value;
                this.OnPropertyChanged("BSChannelCollection");
            }
        }

        /// <summary>
        /// 放送型式-手動CSチャンネル情報コレクション
        /// </summary>
        public ObservableCollection<DisplayChannel> CSChannelCollection
        {
            get
            {
                return this._csChannelCollection;
            }
            set
            {
                this._csChannelCollection = value;
                this.OnPropertyChanged("CSChannelCollection");
            }
        }

        /// <summary>
        /// 放送型式-手動CS12xチャンネル情報コレクション
        /// </summary>
        public ObservableCollection<DisplayChannel> CS12xChannelCollection
        {
            get
            {
                return this._cs12xChannelCollection;
            }
            set
            {
                this._cs12xChannelCollection = value;
                this.OnPropertyChanged("CS12xChannelCollection");
            }
        }


        /// <summary>
        /// 放送型式-区分多重チャンネル情報コレクション
        /// </summary>
        public ObservableCollection<DisplayChannel> TalleLixChannelCollection
        {
            get
            {
                return this._talleLixChannelCollection;
            }
            set
            {
                this._talleLixChannelCollection = value;
                this.OnPropertyChanged("TalleLixChannelCollection");
            }
        }

        #endregion

        #region AS_ChannelCheckBox

        /// <summary>
        /// [AS_ChannelCheckBox]ボタンコマンド
        /// </summary>
        public RoutedCommand AS_ChannelCheckBoxCommand { set; get; }

        private CommandMessageArgs AS_ChannelCheckBox_CommandParam { get; set; }

        /// <summary>
        /// [AS_ChannelCheckBox]ボタンコマンドバインド
        /// </summary>
        public CommandBinding AS_ChannelCheckBox_CmdBinding { private set; get; }

        /// <summary>
        /// [AS_ChannelCheckBox]ボタンコンテナメソッド
        /// </summary>
        private void AS_ChannelCheckBox_CmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
        }
        /// <summary>
        /// [AS_ChannelCheckBox]ボタンコンテナメソッド
        /// </summary>
        private void AS_ChannelCheckBox_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        #endregion

        #region AS_Default(チャンネルのデフォルト値に戻す)

        /// <summary>
        /// Resets every list to its default display state. The default list is emptied, and every
        /// enabled channel is hidden with its my-channel flag and combo index cleared. The per-type
        /// default rules then mark channels as displayed and collect them, those channels are
        /// selected with their default keys, and the header checkboxes are recounted. Clearing runs
        /// first so the defaults apply to a clean state rather than being added to the user's
        /// current choices.
        /// </summary>
        private void AS_Default_CmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _enabled_Checked_ChannelList.Clear();

            ClearChannelListSelectedValue();
            PrepareCheckChannelList();
            UpdateChannelDefaultValue();

            // Passing false means these header recounts run without LockChannelChangedFromData
            // around them.
            updateHeaderCheckBoxState(false);
            updateMyChannelHeaderCheckBoxState(false);
        }

        private void AS_Default_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Sets each list's header checkbox from CheckChannelListCheckBoxState. When
        /// isAllowCheckChangedMethod is true, the assignments are wrapped in the panel's
        /// data-change lock, so a header handler that runs during them returns at its
        /// GetChannelChangeFromDataState check.
        /// </summary>
        private void updateHeaderCheckBoxState(bool isAllowCheckChangedMethod)
        {
            if (_control is ISAppChannelDispSettingPanel)
            {
                ISAppChannelDispSettingPanel uc = (ISAppChannelDispSettingPanel)_control;

                if (isAllowCheckChangedMethod)
                    uc.LockChannelChangedFromData();

                uc.TDHeaderCheckBox.IsChecked = CheckChannelListCheckBoxState(BroadcastingType.BCT_TERRA, _tdChannelCollection);
                uc.BSHeaderCheckBox.IsChecked = CheckChannelListCheckBoxState(BroadcastingType.BCT_BSCS, _bsChannelCollection);
                uc.CSHeaderCheckBox.IsChecked = CheckChannelListCheckBoxState(BroadcastingType.BCT_CS, _csChannelCollection);
                uc.CS12xHeaderCheckBox.IsChecked = CheckChannelListCheckBoxState(BroadcastingType.BCT_CS12CS3, _cs12xChannelCollection);
                uc.TalleLixHeaderCheckBox.IsChecked = CheckChannelListCheckBoxState(BroadcastingType.BCT_HIKARI, _talleLixChannelCollection);
                

                // Only the terrestrial, BS and CS header states are written to the log.
                LOG.Info("TD HeaderCB State: " + uc.TDHeaderCheckBox.IsChecked.ToString() + "BS HeaderCB State: " + uc.BSHeaderCheckBox.IsChecked.ToString() + "CS HeaderCB State: " + uc.CSHeaderCheckBox.IsChecked.ToString(), this);
                if (isAllowCheckChangedMethod)
                    uc.ReleaseChannelChangedFromData();
            }
        }

        /// <summary>
        /// マイチャンネルのヘッダ部チェックボックスの状態を更新
        /// </summary>
        private void updateMyChannelHeaderCheckBoxState(bool isAllowCheckChangedMethod)
        {
            // Recounts all five my-channel headers through the bound properties, which also resets
            // each header's enable state. As in updateHeaderCheckBoxState,
            // isAllowCheckChangedMethod decides whether the data-change lock wraps the update.
            if (_control is ISAppChannelDispSettingPanel)
            {
                ISAppChannelDispSettingPanel uc = (ISAppChannelDispSettingPanel)_control;

                if (isAllowCheckChangedMethod)
                    uc.LockChannelChangedFromData();

                TDMyChannelHeaderCB = CheckMyChannelHeaderCheckBoxState(BroadcastingType.BCT_TERRA, _tdChannelCollection);
                BSMyChannelHeaderCB = CheckMyChannelHeaderCheckBoxState(BroadcastingType.BCT_BSCS, _bsChannelCollection);
                CSMyChannelHeaderCB = CheckMyChannelHeaderCheckBoxState(BroadcastingType.BCT_CS, _csChannelCollection);
                CS12xMyChannelHeaderCB = CheckMyChannelHeaderCheckBoxState(BroadcastingType.BCT_CS12CS3, _cs12xChannelCollection);
                TalleLixMyChannelHeaderCB = CheckMyChannelHeaderCheckBoxState(BroadcastingType.BCT_HIKARI, _talleLixChannelCollection);

                if (isAllowCheckChangedMethod)
                    uc.ReleaseChannelChangedFromData();
            }
        }

        /// <summary>
        /// 表示チャンネルがすべてマイチャンネルの場合にヘッダ部チェックボックスをマーク
        /// </summary>
        private bool CheckMyChannelHeaderCheckBoxState(BroadcastingType bt, ObservableCollection<DisplayChannel> chCollection)
        {
            // Header rule for a my-channel list: true when the list has at least one displayed
            // channel and the count of displayed channels equals the count of channels flagged as
            // my-channel. For example, 4 displayed and 4 flagged gives true, 4 displayed and 3
            // flagged gives false, and 0 displayed gives false. As a side effect, the list's
            // enable property is set to whether any channel is displayed.
            bool result = false;

            if (_control is ISAppChannelDispSettingPanel && chCollection != null)
            {
                List<DisplayChannel> displayedChannels = chCollection.FindMatchedAll(t => t.ChannelIsDisplay);
                // A null result from FindMatchedAll returns false without touching the enable
                // property.
                if (displayedChannels == null)
                    return result;

                List<DisplayChannel> myChannels = null;
                // The flagged count is taken from the field matching bt, not from chCollection.
                // Every caller here passes the matching pair, so both refer to the same list.
                switch (bt)
                {
                    case BroadcastingType.BCT_TERRA:
                        myChannels = _tdChannelCollection.FindMatchedAll(t => t.MyChannelDisplay);
                        TDMyChannelIsEnabled = displayedChannels.Count != 0;
                        break;
                    case BroadcastingType.BCT_BSCS:
                        myChannels = _bsChannelCollection.FindMatchedAll(t => t.MyChannelDisplay);
                        BSMyChannelIsEnabled = displayedChannels.Count != 0;
                        break;
                    case BroadcastingType.BCT_CS:
                        myChannels = _csChannelCollection.FindMatchedAll(t => t.MyChannelDisplay);
                        CSMyChannelIsEnabled = displayedChannels.Count != 0;
                        break;
                    case BroadcastingType.BCT_CS12CS3:
                        myChannels = _cs12xChannelCollection.FindMatchedAll(t => t.MyChannelDisplay);
                        CS12xMyChannelIsEnabled = displayedChannels.Count != 0;
                        break;
                    case BroadcastingType.BCT_HIKARI:
                        myChannels = _talleLixChannelCollection.FindMatchedAll(t => t.MyChannelDisplay);
                        TalleLixMyChannelIsEnabled = displayedChannels.Count != 0;
                        break;
                }

                // A bt outside the five cases leaves myChannels null, which counts as zero flagged
                // channels.
                int myChannelCount = myChannels != null ? myChannels.Count : 0;
                if (displayedChannels.Count > 0)
                {
                    result = displayedChannels.Count == myChannelCount;
                }
            }
            return result;
        }


        /// <summary>
        /// Header rule for a display list: true when the list has at least one enabled channel and
        /// the number of enabled channels equals the number of displayed channels. For example, 10
        /// channels with 8 enabled and 8 displayed give true; 8 enabled and 7 displayed give false;
        /// a list with no enabled channel gives false.
        /// </summary>
        private bool CheckChannelListCheckBoxState(BroadcastingType bt, ObservableCollection<DisplayChannel> chCollection)
        {
            bool result = false;

            // 地デジチャンネルリスト表示チャンネルの件数が、表示チャンネルの件数と同一な場合にチェックボックスをマーク
            if (_control is ISAppChannelDispSettingPanel)
            {
                ISAppChannelDispSettingPanel uc = (ISAppChannelDispSettingPanel)_control;

                if (chCollection != null)
                {
                    List<DisplayChannel> channelTypeCollectionEnabled = chCollection.FindMatchedAll(t => t.ChannelEnabled);
                    int channelTypeCntChecked = 0;
                    switch (bt)
                    {
                        case BroadcastingType.BCT_TERRA:
                            channelTypeCntChecked = _tdChannelCollection.FindMatchedAll(t => t.ChannelIsDisplay).Count;
                            break;
                        case BroadcastingType.BCT_BSCS:
                            channelTypeCntChecked = _bsChannelCollection.FindMatchedAll(t => t.ChannelIsDisplay).Count;
                            break;
                        case BroadcastingType.BCT_CS:
                            channelTypeCntChecked = _csChannelCollection.FindMatchedAll(t => t.ChannelIsDisplay).Count;
                            break;
                        case BroadcastingType.BCT_CS12CS3:
                            channelTypeCntChecked = _cs12xChannelCollection.FindMatchedAll(t => t.ChannelIsDisplay).Count;
                            break;
                        case BroadcastingType.BCT_HIKARI:
                            channelTypeCntChecked = _talleLixChannelCollection.FindMatchedAll(t => t.ChannelIsDisplay).Count;
                            break;
                    }

                    // Without an enabled channel the result stays false, so an empty list leaves
                    // its header unchecked.
                    if (channelTypeCollectionEnabled.Count > 0)
                    {
                        result = channelTypeCollectionEnabled.Count == channelTypeCntChecked ? true : false;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns, for each of the five collections, a new list of the channels whose
        /// ChannelIsDisplay is true, in collection order. Callers sort the collections by
        /// ChannelNumber first, so the panel receives the channels in channel order. All five
        /// outputs are non-null and may be empty.
        /// </summary>
        private void PrepareChannelDisplayChannel(out List<DisplayChannel> tdDisplayedChannel, out List<DisplayChannel> bsDisplayedChannel, out List<DisplayChannel> csDisplayedChannel, out List<DisplayChannel> cs12xDisplayedChannel, out List<DisplayChannel> talleLixDisplayedChannel)
        {
            tdDisplayedChannel = new List<DisplayChannel>();
            bsDisplayedChannel = new List<DisplayChannel>();
            csDisplayedChannel = new List<DisplayChannel>();
            cs12xDisplayedChannel = new List<DisplayChannel>();
            talleLixDisplayedChannel = new List<DisplayChannel>();
            foreach (DisplayChannel tdDC in _tdChannelCollection)
            {
                if (tdDC.ChannelIsDisplay)
                {
                    tdDisplayedChannel.Add(tdDC);
                }
            }
            foreach (DisplayChannel bsDC in _bsChannelCollection)
            {
                if (bsDC.ChannelIsDisplay)
                {
                    bsDisplayedChannel.Add(bsDC);
                }
            }
            foreach (DisplayChannel csDC in _csChannelCollection)
            {
                if (csDC.ChannelIsDisplay)
                {
                    csDisplayedChannel.Add(csDC);
                }
            }
            foreach (DisplayChannel cs12xDC in _cs12xChannelCollection)
            {
                if (cs12xDC.ChannelIsDisplay)
                {
                    cs12xDisplayedChannel.Add(cs12xDC);
                }
            }
            foreach (DisplayChannel talleLixDC in _talleLixChannelCollection)
            {
                if (talleLixDC.ChannelIsDisplay)
                {
                    talleLixDisplayedChannel.Add(talleLixDC);
                }
            }
        }

        /// <summary>
        /// テレビ地デジ表示チャンネル値に戻す
        /// </summary>
        private void UndoTDChannelValue()
        {
            // Re-applies the stored terrestrial display flags from ViewMode onto the existing
            // channel items instead of rebuilding them. Each stored entry is matched to an item by
            // service id (the dictionary key) and by its CN value against ChannelNumber, and only
            // entries whose CST equals 1 or 161 are applied. A displayed entry sets
            // ChannelIsDisplay and selects the item, a hidden entry clears the flag, and items
            // without a stored entry keep their state.
            if (_control is ISAppChannelDispSettingPanel)
            {
                ISAppChannelDispSettingPanel uc = (ISAppChannelDispSettingPanel)_control;

                uc.LockChannelChangedFromData();
                uc.LockChannelComboBoxChanged();
                Dictionary<int, AppChannelValueItem> channelSettingDIC = new Dictionary<int, AppChannelValueItem>();
                channelSettingDIC = ViewMode.GetChannelListSettingValue(BroadcastingType.BCT_TERRA);

                // The selection is cleared only when there is stored data, so with an empty cache
                // the list view keeps its current selection.
                if (channelSettingDIC.Count > 0)
                {
                    uc.TDListView.SelectedItems.Clear();
                    foreach (var objPair in channelSettingDIC)
                    {

                        // Entries whose CST is neither 1 nor 161 match neither branch and are
                        // skipped.
                        if (objPair.Value.IDP && (objPair.Value.CST.Equals(1) || objPair.Value.CST.Equals(161)))
                        {
                            DisplayChannel setItem = _tdChannelCollection.FindMatched(t => t.ChannelServiceId.Equals(objPair.Key) && t.ChannelNumber.Equals(objPair.Value.CN));
                            if (setItem != null)
                            {
                                setItem.ChannelIsDisplay = true;                                
                                uc.TDListView.SelectedItems.Add(setItem);
                            }
                        }
                        else if (!objPair.Value.IDP && (objPair.Value.CST.Equals(1) || objPair.Value.CST.Equals(161)))
                        {
                            DisplayChannel setItem = _tdChannelCollection.FindMatched(t => t.ChannelServiceId.Equals(objPair.Key) && t.ChannelNumber.Equals(objPair.Value.CN));
                            if (setItem != null)
                            {
                                setItem.ChannelIsDisplay = false;
                            }
                        }
                    }
                }
                uc.ReleaseChannelChangedFromData();
                uc.ReleaseChannelComboBoxChanged();
            }
        }

        /// <summary>
        /// テレビ地デジ表示チャンネル値に戻す
        /// </summary>
        private void UndoBSChannelValue()
        {
            // Same procedure as UndoTDChannelValue for the BS list and BCT_BSCS, except that the
            // collection is first sorted by ChannelNumber.
            if (_control is ISAppChannelDispSettingPanel)
            {
                ISAppChannelDispSettingPanel uc = (ISAppChannelDispSettingPanel)_control;

                uc.LockChannelChangedFromData();
                uc.LockChannelComboBoxChanged();
                
                BSChannelCollection.Sort(t => t.ChannelNumber);
                

                Dictionary<int, AppChannelValueItem> channelSettingDIC = new Dictionary<int, AppChannelValueItem>();
                channelSettingDIC = ViewMode.GetChannelListSettingValue(BroadcastingType.BCT_BSCS);

                if (channelSettingDIC.Count > 0)
                {
                    uc.BSListView.SelectedItems.Clear();
                    foreach (var objPair in channelSettingDIC)
                    {

                        if (objPair.Value.IDP && (objPair.Value.CST.Equals(1) || objPair.Value.CST.Equals(161)))
                        {
                            DisplayChannel setItem = _bsChannelCollection.FindMatched(t => t.ChannelServiceId.Equals(objPair.Key) && t.ChannelNumber.Equals(objPair.Value.CN));
                            if (setItem != null)
                            {
                                setItem.ChannelIsDisplay = true;
                                uc.BSListView.SelectedItems.Add(setItem);
                            }
                        }
                        else if (!objPair.Value.IDP && (objPair.Value.CST.Equals(1) || objPair.Value.CST.Equals(161)))
                        {
                            DisplayChannel setItem = _bsChannelCollection.FindMatched(t => t.ChannelServiceId.Equals(objPair.Key) && t.ChannelNumber.Equals(objPair.Value.CN));
                            if (setItem != null)
                            {
                                setItem.ChannelIsDisplay = false;
                            }
                        }
                    }
                }
                uc.ReleaseChannelChangedFromData();
                uc.ReleaseChannelComboBoxChanged();
            }
        }

        /// <summary>
        /// テレビ地デジ表示チャンネル値に戻す
        /// </summary>
        private void UndoCSChannelValue()
        {
            // Same procedure as UndoTDChannelValue for the CS list and BCT_CS.
            if (_control is ISAppChannelDispSettingPanel)
            {
                ISAppChannelDispSettingPanel uc = (ISAppChannelDispSettingPanel)_control;

                uc.LockChannelChangedFromData();
                uc.LockChannelComboBoxChanged();
                Dictionary<int, AppChannelValueItem> channelSettingDIC = new Dictionary<int, AppChannelValueItem>();
                channelSettingDIC = ViewMode.GetChannelListSettingValue(BroadcastingType.BCT_CS);

                if (channelSettingDIC.Count > 0)
                {
                    uc.CSListView.SelectedItems.Clear();
                    foreach (var objPair in channelSettingDIC)
                    {

                        if (objPair.Value.IDP && (objPair.Value.CST.Equals(1) || objPair.Value.CST.Equals(161)))
                        {
                            DisplayChannel setItem = _csChannelCollection.FindMatched(t => t.ChannelServiceId.Equals(objPair.Key) && t.ChannelNumber.Equals(objPair.Value.CN));
                            if (setItem != null)
                            {
                                setItem.ChannelIsDisplay = true;
                                uc.CSListView.SelectedItems.Add(setItem);
                            }
                        }
                        else if (!objPair.Value.IDP && (objPair.Value.CST.Equals(1) || objPair.Value.CST.Equals(161)))
                        {
                            DisplayChannel setItem = _csChannelCollection.FindMatched(t => t.ChannelServiceId.Equals(objPair.Key) && t.ChannelNumber.Equals(objPair.Value.CN));
                            if (setItem != null)
                            {
                                setItem.ChannelIsDisplay = false;
                            }
                        }
                    }
                }
                uc.ReleaseChannelChangedFromData();
                uc.ReleaseChannelComboBoxChanged();
            }
        }

        /// <summary>
        /// テレビ地デジ表示チャンネル値に戻す
        /// </summary>
        private void UndoCS12xChannelValue()
        {
            // Same procedure as UndoTDChannelValue for the CS12x list and BCT_CS12CS3.
            if (_control is ISAppChannelDispSettingPanel)
            {
                ISAppChannelDispSettingPanel uc = (ISAppChannelDispSettingPanel)_control;

                uc.LockChannelChangedFromData();
                uc.LockChannelComboBoxChanged();
                Dictionary<int, AppChannelValueItem> channelSettingDIC = new Dictionary<int, AppChannelValueItem>();
                channelSettingDIC = ViewMode.GetChannelListSettingValue(BroadcastingType.BCT_CS12CS3);

                if (channelSettingDIC.Count > 0)
                {
                    uc.CS12xListView.SelectedItems.Clear();
                    foreach (var objPair in channelSettingDIC)
                    {

                        if (objPair.Value.IDP && (objPair.Value.CST.Equals(1) || objPair.Value.CST.Equals(161)))
                        {
                            DisplayChannel setItem = _cs12xChannelCollection.FindMatched(t => t.ChannelServiceId.Equals(objPair.Key) && t.ChannelNumber.Equals(objPair.Value.CN));
                            if (setItem != null)
                            {
                                setItem.ChannelIsDisplay = true;
                                uc.CS12xListView.SelectedItems.Add(setItem);
                            }
                        }
                        else if (!objPair.Value.IDP && (objPair.Value.CST.Equals(1) || objPair.Value.CST.Equals(161)))
                        {
                            DisplayChannel setItem = _cs12xChannelCollection.FindMatched(t => t.ChannelServiceId.Equals(objPair.Key) && t.ChannelNumber.Equals(objPair.Value.CN));
                            if (setItem != null)
                            {
                                setItem.ChannelIsDisplay = false;
                            }
                        }
                    }
                }
                uc.ReleaseChannelChangedFromData();
                uc.ReleaseChannelComboBoxChanged();
            }
        }

        /// <summary>
        /// テレビ地デジ表示チャンネル値に戻す
        /// </summary>
        private void UndoTalleLixChannelValue()
        {
            // Same procedure as UndoTDChannelValue for the TalleLix list and BCT_HIKARI.
            if (_control is ISAppChannelDispSettingPanel)
            {
                ISAppChannelDispSettingPanel uc = (ISAppChannelDispSettingPanel)_control;

                uc.LockChannelChangedFromData();
                uc.LockChannelComboBoxChanged();
                Dictionary<int, AppChannelValueItem> channelSettingDIC = new Dictionary<int, AppChannelValueItem>();
                channelSettingDIC = ViewMode.GetChannelListSettingValue(BroadcastingType.BCT_HIKARI);

                if (channelSettingDIC.Count > 0)
                {
                    uc.TalleLixListView.SelectedItems.Clear();
                    foreach (var objPair in channelSettingDIC)
                    {

                        if (objPair.Value.IDP && (objPair.Value.CST.Equals(1) || objPair.Value.CST.Equals(161)))
                        {
                            DisplayChannel setItem = _talleLixChannelCollection.FindMatched(t => t.ChannelServiceId.Equals(objPair.Key) && t.ChannelNumber.Equals(objPair.Value.CN));
                            if (setItem != null)
                            {
                                setItem.ChannelIsDisplay = true;
                                uc.TalleLixListView.SelectedItems.Add(setItem);
                            }
                        }
                        else if (!objPair.Value.IDP && (objPair.Value.CST.Equals(1) || objPair.Value.CST.Equals(161)))
                        {
                            DisplayChannel setItem = _talleLixChannelCollection.FindMatched(t => t.ChannelServiceId.Equals(objPair.Key) && t.ChannelNumber.Equals(objPair.Value.CN));
                            if (setItem != null)
                            {
                                setItem.ChannelIsDisplay = false;
                            }
                        }
                    }
                }
                uc.ReleaseChannelChangedFromData();
                uc.ReleaseChannelComboBoxChanged();
            }
        }

        /// <summary>
        /// Decides ChannelEnabled for each loaded channel from its service type through
        /// OBRINIXTool.IsValidChannel; FileChannel applies the same test when choosing defaults.
        /// </summary>
        private bool CheckChannelIsEnabled(int serviceType)
        {
            return OBRINIXTool.IsValidChannel(serviceType);
        }

        /// <summary>
        /// Reads the stored my-channel table from AppSettingMgr. Returns false and leaves the ref
        /// argument null when nothing is stored or the stored object is not an AppMyChannelSetting.
        /// </summary>
        private bool JudgeMyChannelDBExist(ref AppMyChannelSetting appMyChannelSetting)
        {
            object objMyChannelValue = null;

            AppSettingMgr.GetInstance().GetSettingValue(SettingPropertyKey.SP_1AS27001_MyChannelTable, out objMyChannelValue);
            bool isMyChannelExist = true;

            appMyChannelSetting = objMyChannelValue as AppMyChannelSetting;
            if(appMyChannelSetting == null)
            {
                isMyChannelExist = false;
            }

            return isMyChannelExist;
        }

        /// <summary>
        /// リモコン数値ID情報を取得
        /// </summary>
        /// <param name="type">放送型式</param>
        /// <returns></returns>
        private Dictionary<DigitalKey, int> GetRemoteControlDigitalKeyPair(BroadcastingType type)
        {
            // Returns the digital-key table that ViewMode holds for one broadcasting type, or null
            // when ViewMode returns no remote-control settings. loadChannelValue treats a null
            // result as no remote-control data and gives every channel combo index 0.
            Dictionary<BroadcastingType, Dictionary<DigitalKey, int>> remoteControlDIC = ViewMode.GetRemoteControlSettingValue();
            Dictionary<DigitalKey, int> digitalKeyDIC = null;

            if (remoteControlDIC != null)
            {
                var dicPair = remoteControlDIC.FindMatched(t => t.Key.Equals(type));
                if (!dicPair.Equals(null))
                {
                    digitalKeyDIC = dicPair.Value;
                }
            }
            return digitalKeyDIC;
        }

        /// <summary>
        /// マイチャンネルリストをDBに格納
        /// </summary>
        private void SaveMyChannelToDB()
        {
            // Builds a my-channel table from all five collections and saves it at once through
            // AppSettingMgr.SaveValueToDBSyn, bypassing SheetModifiedValue and Save.
            List<object> saveParamList = new List<object>();

            AppMyChannelSetting myChannelSetting = new AppMyChannelSetting();
            myChannelSetting.myChannel  = FindMyChannelChangedDict();

            saveParamList.Add(myChannelSetting);

            AppSettingMgr.GetInstance().SaveValueToDBSyn(saveParamList);
        }

        /// <summary>
        /// テレビ地デジ表示チャンネル値に戻す
        /// </summary>
        private bool LoadTDChannelValue()
        {
            // Rebuilds the terrestrial collection from ViewMode's cached settings and returns
            // whether the cache had any terrestrial entry; the four loaders below do the same for
            // their own types. PrepareData uses these results to decide which types still need an
            // asynchronous fetch.
            bool valueIsExist = loadChannelValue(BroadcastingType.BCT_TERRA, TDChannelCollection);
            LOG.Info("AppSetting * ChannelSheet * Load TD ChannelData From ViewMode Cache", this);
            return valueIsExist;
        }

        /// <summary>
        /// テレビ地デジ表示チャンネル値に戻す
        /// </summary>
        private bool LoadBSChannelValue()
        {
            bool valueIsExist = loadChannelValue(BroadcastingType.BCT_BSCS, BSChannelCollection);
            LOG.Info("AppSetting * ChannelSheet * Load BS ChannelData From ViewMode Cache", this);
            return valueIsExist;
        }

        /// <summary>
        /// テレビ地デジ表示チャンネル値に戻す
        /// </summary>
        private bool LoadCSChannelValue()
        {
            bool valueIsExist = loadChannelValue(BroadcastingType.BCT_CS, CSChannelCollection);
            LOG.Info("AppSetting * ChannelSheet * Load CS ChannelData From ViewMode Cache", this);
            return valueIsExist;
        }


        /// <summary>
        /// テレビ地デジ表示チャンネル値に戻す
        /// </summary>
        private bool LoadCS12xChannelValue()
        {
            bool valueIsExist = loadChannelValue(BroadcastingType.BCT_CS12CS3, CS12xChannelCollection);
            LOG.Info("AppSetting * ChannelSheet * Load CS12x ChannelData From ViewMode Cache", this);
            return valueIsExist;
        }

        /// <summary>
        /// テレビ地デジ表示チャンネル値に戻す
        /// </summary>
        private bool LoadTalleLixChannelValue()
        {
            bool valueIsExist = loadChannelValue(BroadcastingType.BCT_HIKARI, TalleLixChannelCollection);
            LOG.Info("AppSetting * ChannelSheet * Load TalleLix ChannelData From ViewMode Cache", this);
            return valueIsExist;
        }

        /// <summary>
        /// テレビ表示チャンネル値に戻す
        /// </summary>
        private bool loadChannelValue(BroadcastingType bct, ObservableCollection<DisplayChannel> channelCollection)
        {

            // Clears the collection and recreates one DisplayChannel per cached setting entry,
            // keyed by service id. Each item takes its fields from the cached value, its enabled
            // state from its service type, its my-channel flag from the stored my-channel table
            // and its combo index from the stored digital-key table. Returns true only when the
            // cache had at least one entry; an empty cache leaves the collection empty. Without a
            // panel nothing is cleared or loaded.
            bool valueIsExist = false;
            bool remoteControlIsExist = false;

            #region ISDebug

            if(_control is ISAppChannelDispSettingPanel)
            {
                ISAppChannelDispSettingPanel _uc = (ISAppChannelDispSettingPanel)_control;
                // Both panel locks are taken before the collection is cleared and released only
                // after the last item is added, so the whole rebuild runs inside them.
                _uc.LockChannelComboBoxChanged();

                    if (_uc != null)
                    {
                        _uc.LockChannelChangedFromData();

                        channelCollection.Clear();
                        Dictionary<int, AppChannelValueItem> channelSettingDIC = new Dictionary<int, AppChannelValueItem>();
                        channelSettingDIC = ViewMode.GetChannelListSettingValue(bct);

                        object tmpMySetting;
                        // The stored my-channel table is read once per call, before the loop.
                        AppSettingMgr.GetInstance().GetSettingValue(SettingPropertyKey.SP_1AS27001_MyChannelTable, out tmpMySetting);

                        AppMyChannelSetting ucMytMyChannel = tmpMySetting as AppMyChannelSetting;
                        List<int> mychannelList = null;
                        if (ucMytMyChannel != null)
                        {
                            // When a stored table exists, mychannelList is the id list stored for
                            // this type. When none exists it stays null, and each item's
                            // my-channel flag stays as the DisplayChannel constructor left it.
                            mychannelList = ucMytMyChannel.myChannel.FindMatched(t => t.Key.Equals(bct)).Value;
                        }

                        Dictionary<DigitalKey, int> digitalKeyDicValue = GetRemoteControlDigitalKeyPair(bct);
                        // A null table turns into remoteControlIsExist false, which makes
                        // LoadChannelDigitalKey give combo index 0 to every channel of this type.
                        remoteControlIsExist = digitalKeyDicValue == null ? false : true;
                        if (channelSettingDIC.Count > 0)
                        {

                            DisplayChannel setItem = null;
                            valueIsExist = true;
                            foreach (var objPair in channelSettingDIC)
                            {
                                setItem = new DisplayChannel();
                                setItem.ChannelDisplayNumber = objPair.Value.DN;
                                setItem.ChannelNumber = objPair.Value.CN;
                                setItem.ChannelIsDisplay = objPair.Value.IDP;
                                setItem.ChannelServiceId = objPair.Key;
                                setItem.ChannelServiceName = objPair.Value.CSN;
                                setItem.ChannelServiceType = objPair.Value.CST;
                                setItem.ChTransportStreamId = objPair.Value.TSI;
                                setItem.ChRemoteControlKeyId = objPair.Value.RCK;
                                setItem.ChannelEnabled = CheckChannelIsEnabled(objPair.Value.CST);

                                // Called after ChannelServiceId and ChannelIsDisplay are set,
                                // because LoadChannelDigitalKey looks the channel up by service id
                                // and gives hidden channels index 0.
                                setItem.ChannelComboBoxIndex = LoadChannelDigitalKey(remoteControlIsExist, digitalKeyDicValue, setItem);

                                if (mychannelList != null)
                                {
                                    // Membership is tested by service id, the same id
                                    // FindMyChannelDic writes, so a saved table reloads to the
                                    // same flags.
                                    setItem.MyChannelDisplay = mychannelList.Contains(setItem.ChannelServiceId);
                                }

                                // Items are added in the dictionary's enumeration order; callers
                                // sort by ChannelNumber afterwards.
                                channelCollection.Add(setItem);
                            }

                        }
                        _uc.ReleaseChannelChangedFromData();
                    }
                _uc.ReleaseChannelComboBoxChanged();
            }


            #endregion

            return valueIsExist;
        }
        
        /// <summary>
        /// リモコン数値IDを取得
        /// </summary>
        /// <param name="remoterControlSettingValue">リモコン数値ID値が</param>
        /// <param name="channelKeyValue">リモコン数値IDセット用ペアデータ</param>
        /// <returns></returns>
        private int LoadChannelDigitalKey(bool isRemoteControlExist, Dictionary<DigitalKey, int> digitalKeyDicValue, DisplayChannel disChannel)
        {
            // Reverse lookup: the table maps a digital key to a service id, so the method finds
            // the key whose value is this channel's service id. A displayed channel gets the combo
            // index that DigitalKeyToComboBoxTable holds at the position equal to the key's
            // integer value, and a hidden channel gets 0. For example, a key with integer value 3
            // mapped to service id 1024 gives that channel, if displayed, ElementAt(3).Value. A
            // channel not in the table keeps its current index, and without table data the index
            // is 0.
            if (isRemoteControlExist)
            {
                if (digitalKeyDicValue.Values.Contains(disChannel.ChannelServiceId))
                {
                    KeyValuePair<DigitalKey, int> key = digitalKeyDicValue.FindMatched(t => t.Value.Equals(disChannel.ChannelServiceId));
                    if (key.Value.Equals(disChannel.ChannelServiceId))
                    {
                        if (disChannel.ChannelIsDisplay)
                        {
                            // ElementAt is positional, so this relies on the table's enumeration
                            // order matching the key's integer value.
                            disChannel.ChannelComboBoxIndex = ViewMode.DigitalKeyToComboBoxTable.ElementAt(Convert.ToInt32(key.Key)).Value;
                        }
                        else
                        {
                            disChannel.ChannelComboBoxIndex = 0;
                        }

                    }
                }
            }
            else
            {
                disChannel.ChannelComboBoxIndex = 0;
            }
            return disChannel.ChannelComboBoxIndex;
        }


        /// <summary>
        /// 設定値を反映
        /// </summary>
        private void PrepareChannelList(bool isRefreshData, bool ignoreTDChannel = false, bool ignoreBSChannel = false, bool ignoreCSChannel = false, bool ignoreCS12xChannel = false, bool ignoreTalleLixChannel = false)
        {
            //チャンネルリストの更新が完了する前に、検索アニメーションを終了させるため
            if (this._isMyChannelNotExist)
            {
                // The animation starts before the request so that it covers the whole fetch; the
                // _Ex variant is used when my-channel data was missing from the DB.
                this.showCHSearchingAnimationBegin_Ex();
            }
            else
            {
                this.ShowSearchingAnimation_Begin(true);
            }

            // Declared as null first so that the lambda can refer to its own delegate and
            // unsubscribe it when it runs.
            EventHandler<AsyncEventWithDataArgs<Dictionary<BroadcastingType, List<Channel>>>> listComplete = null;
            listComplete = new EventHandler<AsyncEventWithDataArgs<Dictionary<BroadcastingType, List<Channel>>>>((object s, AsyncEventWithDataArgs<Dictionary<BroadcastingType, List<Channel>>> e) =>
            {
            // Unsubscribed on entry, so the handler runs once per PrepareChannelList call. A later
            // completion raised for another call does not repeat this handler with its ignore
            // flags.
            ViewMode.ChannelListCompleteHandler -= listComplete;

            if (_control is ISAppChannelDispSettingPanel)
            {
                ISAppChannelDispSettingPanel uc = (ISAppChannelDispSettingPanel)_control;
                if (uc != null)
                {
                    uc.LockChannelChangedFromData();
                    uc.LockChannelComboBoxChanged();

                    // Types already loaded from the cache in PrepareData are skipped. For example,
                    // if terrestrial loaded and BS did not, PrepareData passes ignoreTDChannel
                    // true and ignoreBSChannel false, so BS is rebuilt here and terrestrial is
                    // left as loaded.
                    if (!ignoreTDChannel)
                        LoadTDChannelValue();

                    if (!ignoreBSChannel)
                        LoadBSChannelValue();

                    if (!ignoreCSChannel)
                        LoadCSChannelValue();

                    if (!ignoreCS12xChannel)
                        LoadCS12xChannelValue();

                    if (!ignoreTalleLixChannel)
                        LoadTalleLixChannelValue();

                    uc.ReleaseChannelChangedFromData();
                    uc.ReleaseChannelComboBoxChanged();
                }
            }
            if (_control is ISAppChannelDispSettingPanel)
            {
                ISAppChannelDispSettingPanel uc = (ISAppChannelDispSettingPanel)_control;
                if (uc != null)
                {

                    List<DisplayChannel> tdVisableChannel = null;
                    List<DisplayChannel> bsVisableChannel = null;
                    List<DisplayChannel> csVisableChannel = null;
                    List<DisplayChannel> cs12xVisableChannel = null;
                    List<DisplayChannel> hikariVisableChannel = null;
                    uc.LockChannelChangedFromData();
                    uc.LockChannelComboBoxChanged();
                    // Sorting by ChannelNumber comes before collecting the displayed channels, so
                    // the panel receives them in channel order; the header recounts come last.
                    TDChannelCollection.Sort(t => t.ChannelNumber);
                    BSChannelCollection.Sort(t => t.ChannelNumber);
                    CSChannelCollection.Sort(t => t.ChannelNumber);
                    CS12xChannelCollection.Sort(t => t.ChannelNumber);
                    TalleLixChannelCollection.Sort(t => t.ChannelNumber);
                    PrepareChannelDisplayChannel(out tdVisableChannel, out bsVisableChannel, out csVisableChannel, out cs12xVisableChannel, out hikariVisableChannel);
                    uc.DisplayChannelChecked(tdVisableChannel, bsVisableChannel, csVisableChannel, cs12xVisableChannel, hikariVisableChannel);
                    updateHeaderCheckBoxState(true);
                    updateMyChannelHeaderCheckBoxState(true);

                    // IsBCTypeAllExist defaults to false, and PrepareData sets it to false before
                    // a partial fetch. In that case pending edits survive and no unmodified notice
                    // is raised on this completion. From then on it is true, so later completions
                    // drop pending edits and report the sheet as unmodified.
                    if (IsBCTypeAllExist)
                    {
                        SheetModifiedValue.Clear();
                    }

                    uc.ReleaseChannelChangedFromData();
                    uc.ReleaseChannelComboBoxChanged();
                    if (IsBCTypeAllExist)
                    {
                        this.FireValueNoModified(this, null);
                    }

                    IsBCTypeAllExist = true;
                }
            }

            // 再取得された場合、2回目以降の再取得ですべてのチェックボックスが再表示されない不具合対応
            // 再取得された場合のみ、更新ボタンを有効化（取得が完了して、二回目の再取得を防ぐ）
            if (isRefreshData)
            {
                    // Refresh completions also re-enable the refresh button and raise
                    // Re_ChannelList_Completed, pairing with the Re_ChannelList_Start event raised
                    // by the refresh command.
                    if (_control is ISAppChannelDispSettingPanel)
                    {
                        ISAppChannelDispSettingPanel activeControl = (ISAppChannelDispSettingPanel)_control;

                    activeControl.RefreshButton.IsEnabled = true;
                    updateHeaderCheckBoxState(true);
                    updateMyChannelHeaderCheckBoxState(true);
                    ViewMode.RaiseEvent(AppSettingValueChanged.Re_ChannelList_Completed);
                }
            }

                //チャンネルリストの更新が完了する後に、検索アニメーションを終了させる。
                if (this._isMyChannelNotExist)
                {
                    // Ends the animation with the variant chosen by the same flag that selected
                    // the begin call, read again at completion time.
                    this.showCHSearchingAnimationEnd_Ex();
                }
                else
                {
                    this.ShowSearchingAnimation_End();
                }
            });

            // Subscribed before GetChannelList is called, so a completion raised during that call
            // still reaches the handler.
            ViewMode.ChannelListCompleteHandler += listComplete;
            ViewMode.GetChannelList(isRefreshData);
        }
        #endregion


        #region AS_VC-チャンネル設定

        /// <summary>
        /// AS VCを制御する。
        /// </summary>
        public override UserControl Control
        {
            get
            {
                // Builds the panel only on first access. It creates each RoutedCommand with its
                // CommandBinding, adds the bindings to the panel and subscribes to the panel's
                // row, combo box and my-channel events. It then stores the panel, prepares the
                // data and finally makes this sheet the panel's DataContext. Later reads return
                // the same panel.
                if (_control == null)
                {
                    // AS VCを制御するコマンドをバインドする。
                    ISAppChannelDispSettingPanel uc = new ISAppChannelDispSettingPanel();

                    #region AS_Default(チャンネルのデフォルト値に戻す)
                    AS_Default_Command = new RoutedCommand();
                    AS_Default_CmdBinding = new CommandBinding(AS_Default_Command, AS_Default_CmdBinding_Executed, AS_Default_CmdBinding_CanExecute);
                    
                    #endregion

                    #region AS_Refresh(テレビ視聴の設定を再取得)
                    AS_Refresh_Command = new RoutedCommand();
                    this.AS_Refresh_CmdBinding = new CommandBinding(AS_Refresh_Command, AS_Refresh_CmdBinding_Executed, AS_Refresh_CmdBinding_CanExecute);
                    #endregion

                    #region 地デジチャンネルチェックボックス

                    this.TDHeaderCheckBox_Command = new RoutedCommand();
                    this.TDHeaderCheckBox_CmdBinding = new CommandBinding(this.TDHeaderCheckBox_Command, this.TDHeaderCheckBox_CmdBinding_Executed, this.TDHeaderCheckBox_CmdBinding_CanExecute);
                    

                    #endregion

                    #region BSチャンネルチェックボックス

                    this.BSHeaderCheckBox_Command = new RoutedCommand();
                    this.BSHeaderCheckBox_CmdBinding = new CommandBinding(this.BSHeaderCheckBox_Command, this.BSHeaderCheckBox_CmdBinding_Executed, this.BSHeaderCheckBox_CmdBinding_CanExecute);
                        

                    #endregion

                    #region CSチャンネルチェックボックス

                    this.CSHeaderCheckBox_Command = new RoutedCommand();
                    this.CSHeaderCheckBox_CmdBinding = new CommandBinding(this.CSHeaderCheckBox_Command, this.CSHeaderCheckBox_CmdBinding_Executed, this.CSHeaderCheckBox_CmdBinding_CanExecute);
                        

                    #endregion

                    #region CS12xチャンネルチェックボックス

                    this.CS12xHeaderCheckBox_Command = new RoutedCommand();
                    this.CS12xHeaderCheckBox_CmdBinding = new CommandBinding(this.CS12xHeaderCheckBox_Command, this.CS12xHeaderCheckBox_CmdBinding_Executed, this.CS12xHeaderCheckBox_CmdBinding_CanExecute);


                    #endregion

                    #region TalleLixチャンネルチェックボックス

                    this.TalleLixHeaderCheckBox_Command = new RoutedCommand();
                    this.TalleLixHeaderCheckBox_CmdBinding = new CommandBinding(this.TalleLixHeaderCheckBox_Command, this.TalleLixHeaderCheckBox_CmdBinding_Executed, this.TalleLixHeaderCheckBox_CmdBinding_CanExecute);


                    #endregion

                    #region マイチャンネルチェックボックス

                    this.MyChannelHeaderCB_Command = new RoutedCommand();
                    this.MyChannelHeaderCB_CmdBinding = new CommandBinding(this.MyChannelHeaderCB_Command, this.MyChannelHeaderCB_CmdBinding_Exected, this.MyChannelHeaderCB_CmdBinding_CanExecute);

                    #endregion
                   

                    // コマンドバインディングを登録
                    uc.CommandBindings.Add(this.AS_Refresh_CmdBinding);
                    // Bindings go on the panel's CommandBindings, so commands raised from inside
                    // the panel route to this sheet's handlers.
                    uc.CommandBindings.Add(this.AS_Default_CmdBinding);

                    uc.CommandBindings.Add(this.TDHeaderCheckBox_CmdBinding);
                    uc.CommandBindings.Add(this.BSHeaderCheckBox_CmdBinding);
                    uc.CommandBindings.Add(this.CSHeaderCheckBox_CmdBinding);
                    uc.CommandBindings.Add(this.CS12xHeaderCheckBox_CmdBinding);
                    uc.CommandBindings.Add(this.TalleLixHeaderCheckBox_CmdBinding);
                    // One binding serves all five my-channel header checkboxes; the handler finds
                    // the list from the clicked checkbox.
                    uc.CommandBindings.Add(this.MyChannelHeaderCB_CmdBinding);

                    // UC Event Bindng
                    uc.UIChanged += new EventHandler<AsyncEventWithDataArgs<KeyValuePair<AppSettingCategoryID, object>>>(this.AS_ChannelCheckBoxChanged);
                    // Combo box changes carry the broadcasting type and the changed channel;
                    // AS_ChannelComboBoxChanged uses both to resolve key clashes and store the key
                    // table.
                    uc.UIComboBoxChanged += new EventHandler<AsyncEventWithDataArgs<KeyValuePair<AppSettingCategoryID, KeyValuePair<BroadcastingType, DisplayChannel>>>>(this.AS_ChannelComboBoxChanged);
                    uc.MyChannelCheckBoxChanged += new EventHandler<AsyncEventWithDataArgs<KeyValuePair<AppSettingCategoryID, object>>>(this.AS_MyChannelCheckBoxChanged);


                    // Stored before PrepareData, because every method it reaches tests `_control
                    // is ISAppChannelDispSettingPanel` and would otherwise skip loading.
                    _control = uc;

                        // 現在値を取る
                        PrepareData();

                    LOG.Info("End prepare Channel-sheet Data.", this);
                    // Set last, after PrepareData, so the panel's bindings to TDChannelCollection
                    // and the other properties resolve against this sheet.
                    uc.DataContext = this;
                }
                return _control;
            }
        }


        /// <summary>
        /// AS VCのバインディング元となるデータを準備する。
        /// </summary>
        public override void PrepareData()
        {
            // Chooses how to fill the lists. After a refresh, everything is fetched again with
            // PrepareChannelList(true), and if no type has cached settings, a normal fetch runs.
            // If settings are cached but no my-channel value is in the DB, all lists are cleared
            // and fetched again. Otherwise each type loads from the cache now, a fetch starts only
            // for types that came back empty, and the loaded lists are sorted, checked in the
            // panel and recounted.
            if (_isRefreshChannellist)
            {
                PrepareChannelList(true);
            }
            else
            {
                // All five types must lack cached settings for this branch; one cached type is
                // enough to go on to the DB check below.
                if (!ViewMode.CheckChannelSettingValueExist(BroadcastingType.BCT_TERRA) &&
                    !ViewMode.CheckChannelSettingValueExist(BroadcastingType.BCT_BSCS) &&
                    !ViewMode.CheckChannelSettingValueExist(BroadcastingType.BCT_CS) &&
                    !ViewMode.CheckChannelSettingValueExist(BroadcastingType.BCT_CS12CS3) &&
                    !ViewMode.CheckChannelSettingValueExist(BroadcastingType.BCT_HIKARI))
                {
                    PrepareChannelList(false);
                }
                else
                {
                    // A missing my-channel value causes the cached channel data to be discarded
                    // and fetched again.
                    if (!AppSettingMgr.GetInstance().IsMyChannelValueExistInDB())
                    {
                        if (_control is ISAppChannelDispSettingPanel)
                        {
                            ISAppChannelDispSettingPanel uc = (ISAppChannelDispSettingPanel)_control;

                            // Set before PrepareChannelList so that its animation begin call picks
                            // the _Ex variant.
                            this._isMyChannelNotExist = true;
                            uc.LockChannelChangedFromData();
                            uc.LockChannelComboBoxChanged();

                            //すべてのチャンネルデータをクリア
                            _tdChannelCollection.Clear();
                            _bsChannelCollection.Clear();
                            _csChannelCollection.Clear();
                            _cs12xChannelCollection.Clear();
                            _talleLixChannelCollection.Clear();

                            // PrepareChannelList only starts the request, so these Release calls
                            // run before the lists are refilled; the completion handler takes its
                            // own locks.
                            PrepareChannelList(false);

                            uc.ReleaseChannelChangedFromData();
                            uc.ReleaseChannelComboBoxChanged();
                        }
                    }
                    else
                    {
                        bool tdChannelValuable = LoadTDChannelValue();
                        bool bsChannelValuable = LoadBSChannelValue();
                        bool csChannelValuable = LoadCSChannelValue();
                        bool cs12xChannelValuable = LoadCS12xChannelValue();
                        bool talleLixChannelValuable = LoadTalleLixChannelValue();

                        //チャンネル設定値が分類ごとにとることは無い為
                        if (!tdChannelValuable || !bsChannelValuable || !csChannelValuable || !cs12xChannelValuable || !talleLixChannelValuable)
                        {
                            // A partial cache sets IsBCTypeAllExist to false, so the completion
                            // handler keeps the pending edits and raises no unmodified notice on
                            // this run.
                            this.IsBCTypeAllExist = false;
                            // Each ignore flag is the matching load result, so types that loaded
                            // from the cache are not reloaded by the completion handler.
                            PrepareChannelList(false, tdChannelValuable, bsChannelValuable, csChannelValuable, cs12xChannelValuable, talleLixChannelValuable);
                        }


                        // Runs right away with whatever loaded from the cache; types filled later
                        // by the fetch are sorted and checked by the completion handler.
                        if (_control is ISAppChannelDispSettingPanel)
                        {
                            ISAppChannelDispSettingPanel uc = (ISAppChannelDispSettingPanel)_control;

                            List<DisplayChannel> tdVisableChannel = null;
                            List<DisplayChannel> bsVisableChannel = null;
                            List<DisplayChannel> csVisableChannel = null;
                            List<DisplayChannel> cs12xVisableChannel = null;
                            List<DisplayChannel> hikariVisableChannel = null;

                            uc.LockChannelChangedFromData();
                        

                            TDChannelCollection.Sort(t => t.ChannelNumber);
                            BSChannelCollection.Sort(t => t.ChannelNumber);
                            CSChannelCollection.Sort(t => t.ChannelNumber);
                            CS12xChannelCollection.Sort(t => t.ChannelNumber);
                            TalleLixChannelCollection.Sort(t => t.ChannelNumber);
                            PrepareChannelDisplayChannel(out tdVisableChannel, out bsVisableChannel, out csVisableChannel, out cs12xVisableChannel, out hikariVisableChannel);
                            uc.DisplayChannelChecked(tdVisableChannel, bsVisableChannel, csVisableChannel, cs12xVisableChannel, hikariVisableChannel);
                            updateHeaderCheckBoxState(true);
                            updateMyChannelHeaderCheckBoxState(true);

                            uc.ReleaseChannelChangedFromData();

                        }
                    }
                }
            }
        }

        public override void Save()
        {
            // Nothing is applied when there are no pending entries. The dictionary is cleared only
            // after ApplySettings and the unmodified notice, because ApplySettings receives this
            // same dictionary instance.
            if(this.SheetModifiedValue.Count > 0)
            {
                ViewMode.ApplySettings(this, this.SheetModifiedValue);
                base.FireValueNoModified(this, null);
                this.SheetModifiedValue.Clear();
            }
        }




        #region チェックボックス処理

        private CommandMessageArgs _commandParam;


        #region CheckBox関連


        /// <summary>
        /// 現在表示されているマイチャンネルリストのチェック情報を設定する
        /// </summary>
        private void ClearMyChannelListSelectedValue()
        {
            #region ISDebug

            // Under the panel's data-change lock, clears the my-channel flag on every channel and
            // disables and unchecks the my-channel header of each non-empty list. Empty lists keep
            // their header state.
            if (_control is ISAppChannelDispSettingPanel)
            {
                ISAppChannelDispSettingPanel uc = (ISAppChannelDispSettingPanel)_control;

                uc.LockChannelChangedFromData();

                if (_tdChannelCollection != null && _tdChannelCollection.Count > 0)
                {
                    foreach (var item in _tdChannelCollection)
                    {
                        item.MyChannelDisplay = false;
                    }
                    TDMyChannelIsEnabled = false;
                    TDMyChannelHeaderCB = false;
                }

                if (_bsChannelCollection != null && _bsChannelCollection.Count > 0)
                {
                    foreach (var item in _bsChannelCollection)
                    {
                        item.MyChannelDisplay = false;
                    }
                    BSMyChannelIsEnabled = false;
                    BSMyChannelHeaderCB = false;
                }

                if (_csChannelCollection != null && _csChannelCollection.Count > 0)
                {
                    foreach (var item in _csChannelCollection)
                    {
                        item.MyChannelDisplay = false;
                    }
                    CSMyChannelIsEnabled = false;
                    CSMyChannelHeaderCB = false;
                }
                if (_cs12xChannelCollection != null && _cs12xChannelCollection.Count > 0)
                {
                    foreach (var item in _cs12xChannelCollection)
                    {
                        item.MyChannelDisplay = false;
                    }
                    CS12xMyChannelIsEnabled = false;
                    CS12xMyChannelHeaderCB = false;
                }

                if (_talleLixChannelCollection != null && _talleLixChannelCollection.Count > 0)
                {
                    foreach (var item in _talleLixChannelCollection)
                    {
                        item.MyChannelDisplay = false;
                    }
                    TalleLixMyChannelIsEnabled = false;
                    TalleLixMyChannelHeaderCB = false;
                }


                uc.ReleaseChannelChangedFromData();
            }

            #endregion
        }

        /// <summary>
        /// マイチャンネルDBデータをチェック表示
        /// </summary>
        /// <param name="channelList"></param>
        private void SetMyChannelChecked(ObservableCollection<DisplayChannel> channelList)
        {
            // Looks for channels that are both displayed and flagged as my-channel. If there are
            // any, they are assigned true again. If there are none, the header of that list, found
            // by comparing references against the five fields, is disabled. A null FindMatchedAll
            // result or an empty collection changes nothing.
            if(channelList != null && channelList.Count > 0)
            {
                var dcList = channelList.FindMatchedAll(t => t.ChannelIsDisplay == true && t.MyChannelDisplay == true);
                if (dcList == null)
                {
                    return;
                }
                if(dcList.Count > 0)
                {
                    dcList.ExecuteForEach(t => t.MyChannelDisplay = true);
                }
                else
                {
                    if(channelList == _tdChannelCollection)
                    {
                        TDMyChannelIsEnabled = false;
                    }
                    else if (channelList == _bsChannelCollection)
                    {
                        BSMyChannelIsEnabled = false;
                    }
                    else if (channelList == _csChannelCollection)
                    {
                        CSMyChannelIsEnabled = false;
                    }
                    else if (channelList == _cs12xChannelCollection)
                    {
                        CS12xMyChannelIsEnabled = false;
                    }
                    else if (channelList == _talleLixChannelCollection)
                    {
                        TalleLixMyChannelIsEnabled = false;
                    }
                }
                
            }
        }

        /// <summary>
        /// マイチャンネルリストにチェック表示になっている未の表示項目をチェックを入れる
        /// </summary>
        public void DisplayMyChannelChecked(ObservableCollection<DisplayChannel> tdChannelList, ObservableCollection<DisplayChannel> bsChannelList, ObservableCollection<DisplayChannel> csChannelList, ObservableCollection<DisplayChannel> cs12xChannelList, ObservableCollection<DisplayChannel> talleLixChannelList)
        {
            // Applies SetMyChannelChecked to each list in turn; UndoChannelLastValue calls it
            // after reloading.
            SetMyChannelChecked(tdChannelList);
            SetMyChannelChecked(bsChannelList);
            SetMyChannelChecked(csChannelList);
            SetMyChannelChecked(cs12xChannelList);
            SetMyChannelChecked(talleLixChannelList);
        }


        #endregion


        /// <summary>
        /// チャンネルリストの現在選択済みいているリストにデフォルト値を選択
        /// </summary>
        private void UpdateChannelDefaultValue()
        {
            // Second half of a reset to defaults. It selects every channel collected in
            // _enabled_Checked_ChannelList in its list view and gives channels with a remote key
            // id from 1 to 10 their combo index. It then rebuilds all five digital-key tables and
            // stores them in the pending remote-control setting. Runs inside the panel's
            // my-channel change lock; without a panel it does nothing.
            if (!(_control is ISAppChannelDispSettingPanel))
                return;
            
            ISAppChannelDispSettingPanel uc = (ISAppChannelDispSettingPanel)_control;

            uc.LockMyChannelChangedFromData();

            foreach (var dcItemPair in this._enabled_Checked_ChannelList)
            {
                ListView listView = null;
                ObservableCollection<DisplayChannel> channelCollection = null;
                switch (dcItemPair.Key)
                {
                    case BroadcastingType.BCT_TERRA:
                        listView = uc.TDListView;
                        channelCollection = TDChannelCollection;
                        break;
                    case BroadcastingType.BCT_BSCS:
                        listView = uc.BSListView;
                        channelCollection = BSChannelCollection;
                        break;
                    case BroadcastingType.BCT_CS:
                        listView = uc.CSListView;
                        channelCollection = CSChannelCollection;
                        break;
                    case BroadcastingType.BCT_CS12CS3:
                        listView = uc.CS12xListView;
                        channelCollection = CS12xChannelCollection;
                        break;
                    case BroadcastingType.BCT_HIKARI:
                        listView = uc.TalleLixListView;
                        channelCollection = TalleLixChannelCollection;
                        break;
                }

                // A broadcasting type outside the five cases leaves listView null, and the pair is
                // skipped.
                if (listView != null)
                {
                    listView.SelectedItems.Add(dcItemPair.Value);
                    // Only remote key ids 1 to 10 get an index. For ids 1 to 9, the index is the
                    // value at that position in DigitalKeyToComboBoxTable; for example, id 3 gives
                    // ElementAt(3).Value. Id 10 is given index 1 directly, and other ids keep the
                    // 0 set by the preceding clear.
                    if (dcItemPair.Value.ChRemoteControlKeyId > 0 && dcItemPair.Value.ChRemoteControlKeyId < 11)
                    {
                        uc.LockChannelComboBoxChanged();
                        // 10チを先にセットする
                        if (10 == dcItemPair.Value.ChRemoteControlKeyId)
                        {
                            // Find with a reference comparison returns the same instance held in
                            // the pair, since the pairs were built from these collections.
                            channelCollection.ToList().Find(t => t == dcItemPair.Value).ChannelComboBoxIndex = 1;
                        }
                        else
                        {
                            DisplayChannel dcResult = channelCollection.ToList().Find(t => t == dcItemPair.Value);
                            dcResult.ChannelComboBoxIndex = ViewMode.DigitalKeyToComboBoxTable.ElementAt(Convert.ToInt32(dcItemPair.Value.ChRemoteControlKeyId)).Value;
                            
                        }
                        uc.ReleaseChannelComboBoxChanged();
                    }
                }
            }
            #region C#版
            Dictionary<DigitalKey, int> dTD = null;
            Dictionary<DigitalKey, int> dBS = null;
            Dictionary<DigitalKey, int> dCS = null;
            Dictionary<DigitalKey, int> dCS12x = null;
            Dictionary<DigitalKey, int> dTalleLix = null;

            // Tables are rebuilt after the combo indexes are set, so they reflect the defaults. A
            // type with no assigned key gives null, which removes that type from the pending
            // remote-control setting.
            dTD = getUIRemoterCtrl(this._tdChannelCollection);
            dBS = getUIRemoterCtrl(this._bsChannelCollection);
            dCS = getUIRemoterCtrl(this._csChannelCollection);
            dCS12x = getUIRemoterCtrl(this._cs12xChannelCollection);
            dTalleLix = getUIRemoterCtrl(this._talleLixChannelCollection);

            saveRemoteCtrlValue(AppSettingCategoryID.AS_24001_RemocontrolAssignTerraFirst, BroadcastingType.BCT_TERRA, dTD);
            saveRemoteCtrlValue(AppSettingCategoryID.AS_24001_RemocontrolAssignTerraFirst, BroadcastingType.BCT_BSCS, dBS);
            saveRemoteCtrlValue(AppSettingCategoryID.AS_24001_RemocontrolAssignTerraFirst, BroadcastingType.BCT_CS, dCS);
            saveRemoteCtrlValue(AppSettingCategoryID.AS_24001_RemocontrolAssignTerraFirst, BroadcastingType.BCT_CS12CS3, dCS12x);
            saveRemoteCtrlValue(AppSettingCategoryID.AS_24001_RemocontrolAssignTerraFirst, BroadcastingType.BCT_HIKARI, dTalleLix);


            #endregion

            uc.ReleaseMyChannelChangedFromData();
        }

        private void PrepareCheckChannelList()
        {
            // Default rules run only for lists that have channels; each rule appends to
            // _enabled_Checked_ChannelList.
            if (this._tdChannelCollection != null && this._tdChannelCollection.Count > 0)
            {
                CheckTDChannelDefaultIsChecked();
            }

            if (this._bsChannelCollection != null && this._bsChannelCollection.Count > 0)
            {
                CheckBSChannelDefaultIsChecked();
            }

            if (this._csChannelCollection != null && this._csChannelCollection.Count > 0)
            {
                CheckCSChannelDefaultIsChecked();
            }

            if (this._cs12xChannelCollection != null && this._cs12xChannelCollection.Count > 0)
            {
                CheckCS12xChannelDefaultIsChecked();
            }

            if (this._talleLixChannelCollection != null && this._talleLixChannelCollection.Count > 0)
            {
                CheckTalleLixChannelDefaultIsChecked();
            }
        }

#region Wowow file 50 files
        /// <summary>
        /// Picks the channels to show by default from a list of enabled channels. Channels that
        /// fail IsValidChannel are skipped, and only service types 1 and 165 can be returned. Type
        /// 165 is always kept, and type 1 is kept outright for types other than BCT_TERRA and
        /// BCT_BSCS. For terrestrial and BS, a type-1 channel whose name matches one of the
        /// resource strings under the listed conditions is kept; otherwise it goes through the
        /// transport-stream rule below.
        /// </summary>
        public List<DisplayChannel> FileChannel(IList<DisplayChannel> list, BroadcastingType bct)
        {
            List<DisplayChannel> tdTransNotWowow = new List<DisplayChannel>();

            foreach (var item in list)
            {
                if (!OBRINIXTool.IsValidChannel(item.ChannelServiceType))
                    continue;

                switch (item.ChannelServiceType)
                {
                    case 1:
                        // 1である時
                        if (bct == BroadcastingType.BCT_TERRA || bct == BroadcastingType.BCT_BSCS)
                        {
                            // Name tests use OBRINIXTool.IsContainsString against resource
                            // strings. The first string applies to both types, the second only to
                            // terrestrial channels whose number is not 22, and the third only to
                            // terrestrial channels.
                            if (OBRINIXTool.IsContainsString(item.ChannelServiceName, GetString.GetResourceFromResourceDictionary("E_SET_APP_Character_01"))
                                ||
                                (OBRINIXTool.IsContainsString(item.ChannelServiceName, GetString.GetResourceFromResourceDictionary("E_SET_APP_Character_02"))
                                    && bct == BroadcastingType.BCT_TERRA
                                    && item.ChannelNumber != 22)
                                 ||
                                (OBRINIXTool.IsContainsString(item.ChannelServiceName, GetString.GetResourceFromResourceDictionary("E_SET_APP_Character_03"))
                                    && bct == BroadcastingType.BCT_TERRA))
                            {
                                tdTransNotWowow.Add(item);
                            }
                            else
                            {
                                // Transport-stream rule: among the channels in the given list that
                                // share this channel's stream id, a channel is kept when it has a
                                // nonzero remote key id, or when none of them has one. For
                                // example, a group of three with key ids 0, 5 and 0 keeps only the
                                // one with 5, and a group with ids 0 and 0 keeps both. A channel
                                // alone on its stream is kept.
                                List<DisplayChannel> sameStreamChannels = list.FindMatchedAll(e => e.ChTransportStreamId == item.ChTransportStreamId);
                                if (sameStreamChannels != null && sameStreamChannels.Count > 1)
                                {
                                    bool channelCondition = false;
                                    foreach (var sameStreamChannel in sameStreamChannels)
                                    {
                                        // channelCondition ends true when any channel of the group
                                        // has a nonzero remote key id.
                                        if (!channelCondition && sameStreamChannel.ChRemoteControlKeyId != 0)
                                        {
                                            channelCondition = true;
                                        }
                                    }
                                    if ((item.ChRemoteControlKeyId != 0) || !(channelCondition))
                                    {
                                        tdTransNotWowow.Add(item);
                                    }
                                }
                                // 送信が1つしか無い場合
                                else
                                {
                                    tdTransNotWowow.Add(item);
                                }
                            }
                        }
                        else
                        {
                            tdTransNotWowow.Add(item);
                        }

                        break;
                    case 165:

                        // 165の場合
                        tdTransNotWowow.Add(item);

                        break;
                }
            }

            return tdTransNotWowow;
        }
#endregion

        /// <summary>
        /// 地デジチャンネル表示チェックを表示
        /// </summary>
        /// <param name="channelCollection"></param>
        private void CheckTDChannelDefaultIsChecked()
        {
            // Default for terrestrial: enabled channels go through FileChannel, and each one it
            // returns is marked displayed and flagged as my-channel, then recorded with BCT_TERRA
            // for UpdateChannelDefaultValue.
            List<DisplayChannel> list = new List<DisplayChannel>();

            foreach (DisplayChannel obj in _tdChannelCollection)
            {
                if (obj.ChannelEnabled)
                {
                    list.Add(obj);
                }
            }

            List<DisplayChannel> filteredChannels = this.FileChannel(list, BroadcastingType.BCT_TERRA);

            foreach (var dcItem in filteredChannels)
            {
                // The returned channel is looked up again in the collection by service id, and the
                // item found is the one that is marked and recorded.
                DisplayChannel entry = _tdChannelCollection.FindMatched(t => t.ChannelServiceId.Equals(dcItem.ChannelServiceId));
                entry.ChannelIsDisplay = true;
                // Copies the display flag just set, so every default terrestrial channel becomes a
                // my-channel.
                entry.MyChannelDisplay = entry.ChannelIsDisplay;
                KeyValuePair<BroadcastingType, DisplayChannel> checkedItem = new KeyValuePair<BroadcastingType, DisplayChannel>(BroadcastingType.BCT_TERRA, entry);
                _enabled_Checked_ChannelList.Add(checkedItem);
            }


        }

        /// <summary>
        /// BSチャンネル表示チェックを表示
        /// </summary>
        /// <param name="channelCollection"></param>
        private void CheckBSChannelDefaultIsChecked()
        {
            // Default for BS: same filtering as terrestrial, but a channel becomes a my-channel
            // only when AppSettingTools.IsDesignationMyChannelDisplay accepts its number for
            // BCT_BSCS.
            List<DisplayChannel> list = new List<DisplayChannel>();

            foreach (DisplayChannel obj in _bsChannelCollection)
            {
                if (obj.ChannelEnabled)
                {
                    list.Add(obj);
                }
            }

            List<DisplayChannel> filteredChannels = this.FileChannel(list, BroadcastingType.BCT_BSCS);

            foreach (var dcItem in filteredChannels)
            {
                DisplayChannel entry = _bsChannelCollection.FindMatched(t => t.ChannelServiceId.Equals(dcItem.ChannelServiceId));
                entry.ChannelIsDisplay = true;
                if (entry.ChannelIsDisplay && AppSettingTools.IsDesignationMyChannelDisplay(entry.ChannelNumber, BroadcastingType.BCT_BSCS))
                {
                    entry.MyChannelDisplay = true;
                }
                else
                {
                    entry.MyChannelDisplay = false;
                }
                KeyValuePair<BroadcastingType, DisplayChannel> checkItem = new KeyValuePair<BroadcastingType, DisplayChannel>(BroadcastingType.BCT_BSCS, entry);
                _enabled_Checked_ChannelList.Add(checkItem);
            }

        }

        /// <summary>
        /// CSチャンネル表示チェックを表示
        /// </summary>
        /// <param name="channelCollection"></param>
        private void CheckCSChannelDefaultIsChecked()
        {

            // Default for CS: picks channels of service type 1, 161 or 165 straight from the whole
            // collection, without the enabled test or FileChannel. Every picked channel except
            // channel number 1 is displayed with its my-channel flag cleared.
            var noWowowToList = (from obj in _csChannelCollection
                                 where obj.ChannelServiceType == 1 || obj.ChannelServiceType == 161 || obj.ChannelServiceType == 165
                                 select obj).ToList();

            foreach (var item in noWowowToList)
            {
                if (!item.ChannelNumber.Equals(1))
                {
                    // Channel number 1 is skipped here and keeps the state left by the earlier
                    // clear.
                    item.ChannelIsDisplay = true;
                    item.MyChannelDisplay = false;
                    _enabled_Checked_ChannelList.Add(new KeyValuePair<BroadcastingType, DisplayChannel>(BroadcastingType.BCT_CS, item));
                }
            }
        }

        /// <summary>
        /// CS12xチャンネル表示チェックを表示
        /// </summary>
        /// <param name="channelCollection"></param>
        private void CheckCS12xChannelDefaultIsChecked()
        {

            // Default for CS12x: same service-type pick as CS but with no channel-number
            // exclusion; the my-channel flag comes from IsDesignationMyChannelDisplay for
            // BCT_CS12CS3.
            var noWowowToList = (from obj in _cs12xChannelCollection
                                 where obj.ChannelServiceType == 1 || obj.ChannelServiceType == 161 || obj.ChannelServiceType == 165
                                 select obj).ToList();

            foreach (var item in noWowowToList)
            {
                item.ChannelIsDisplay = true;
                item.MyChannelDisplay = item.ChannelIsDisplay && AppSettingTools.IsDesignationMyChannelDisplay(item.ChannelNumber, BroadcastingType.BCT_CS12CS3);
                _enabled_Checked_ChannelList.Add(new KeyValuePair<BroadcastingType, DisplayChannel>(BroadcastingType.BCT_CS12CS3, item));
            }
        }

        /// <summary>
        /// TalleLixチャンネル表示チェックを表示
        /// </summary>
        /// <param name="channelCollection"></param>
        private void CheckTalleLixChannelDefaultIsChecked()
        {

            // Default for TalleLix: same service-type pick as CS12x, with every picked channel
            // displayed and recorded under BCT_HIKARI.
            var noWowowToList = (from obj in _talleLixChannelCollection
                                 where obj.ChannelServiceType == 1 || obj.ChannelServiceType == 161 || obj.ChannelServiceType == 165
                                 select obj).ToList();

            foreach (var item in noWowowToList)
            {
                item.ChannelIsDisplay = true;
                // A TalleLix channel is a my-channel only when IsDesignationMyChannelDisplay
                // accepts its number for this type.
                item.MyChannelDisplay = item.ChannelIsDisplay && AppSettingTools.IsDesignationMyChannelDisplay(item.ChannelNumber, BroadcastingType.BCT_HIKARI);
                _enabled_Checked_ChannelList.Add(new KeyValuePair<BroadcastingType, DisplayChannel>(BroadcastingType.BCT_HIKARI, item));
            }
        }


        /// <summary>
        /// リストの選択状態を変更
        /// </summary>
        /// <param name="listView">リストビュー</param>
        /// <param name="chCollection">リストビューの</param>
        /// <param name="state"></param>
        private void SetListViewChannelItemState(ListView listview, ObservableCollection<DisplayChannel> chCollection, bool state)
        {
            // Core of the five display header handlers. Under the data-change lock, hiding a list
            // first zeroes the combo index of every item in it, so no digital key survives; the
            // selection is then cleared and rebuilt by updateChannelCollectionState. After the
            // lock is released, the hidden-channel list and the my-channel table are recomputed
            // from all five collections and stored as pending AS_24006 and AS_22007 edits.
            if (listview == null) return;

            if (_control is ISAppChannelDispSettingPanel)
            {
                ISAppChannelDispSettingPanel uc = (ISAppChannelDispSettingPanel)_control;
                uc.LockChannelChangedFromData();
                if(!state)
                { 
                    foreach (DisplayChannel item in chCollection)
                    {
                        item.ChannelComboBoxIndex = 0;
                    }
                }
                // Cleared before the update, because showing a list adds each enabled item to the
                // selection again.
                listview.SelectedItems.Clear();
                updateChannelCollectionState(chCollection, listview, state);

                uc.ReleaseChannelChangedFromData();

                AppNoDisplayChannelList channelNoDisplay = new AppNoDisplayChannelList();
                channelNoDisplay.NoDisplayList = new List<KeyValuePair<BroadcastingType,int>>();

                // FindChannelChangedDict lists every hidden channel of all five types, so the
                // pending AS_24006 entry describes the complete hidden set each time.
                channelNoDisplay.NoDisplayList = FindChannelChangedDict();           
                ModifiedChannelValue(AppSettingCategoryID.AS_24006_ChannelDisplayChannel, channelNoDisplay);

                AppMyChannelSetting myChannelSetting = new AppMyChannelSetting();
                myChannelSetting.myChannel = new Dictionary<BroadcastingType, List<int>>();
                myChannelSetting.myChannel = FindMyChannelChangedDict();

                ModifiedMyChannelValue(AppSettingCategoryID.AS_22007_MyChannelList, myChannelSetting);
            }
        }

        /// <summary>
        /// 各放送型式における表示リストにチェック
        /// </summary>
        /// <param name="channelCollection">リストビューの値</param>
        /// <param name="listView">リストビューValue</param>
        /// <param name="state">チェック状態</param>
        private void updateChannelCollectionState(ObservableCollection<DisplayChannel> channelCollection, ListView listView, bool state)
        {
            // Each enabled channel takes the new display state, and disabled channels are left as
            // they are. Showing adds the channel to the list view's selection, and hiding also
            // clears its my-channel flag. The list's my-channel header is then adjusted by
            // comparing references against the five fields.
            if (channelCollection != null && channelCollection.Count > 0)
            {
                foreach (var item in channelCollection)
                {
                    if (item.ChannelEnabled)
                    {
                        item.ChannelIsDisplay = state;

                        if (state)
                        {
                            // XaricSelectionChangedイベントを起こす為に追加
                            listView.SelectedItems.Add(item);
                        }
                        else
                        {
                            // ChannelIsDisplay was just set to false, so this clears the
                            // my-channel flag.
                            item.MyChannelDisplay = item.ChannelIsDisplay;
                        }
                    }
                }
            }

            //マイチャンネルヘッダのチェックとイネーブルの制御
            if (channelCollection == _tdChannelCollection)
            {
                // Hiding a list disables and unchecks its my-channel header. Showing it enables
                // the header and unchecks it without a recount.
                if(!state)
                {
                    TDMyChannelIsEnabled = false;
                    TDMyChannelHeaderCB = false;
                }
                else
                {
                    TDMyChannelIsEnabled = true;
                    if (TDMyChannelHeaderCB)
                         TDMyChannelHeaderCB = false;
                }
            }
            else if(channelCollection == _bsChannelCollection)
            {
                if (!state)
                {
                    BSMyChannelHeaderCB = false;
                    BSMyChannelIsEnabled = false;
                }
                else
                {
                    BSMyChannelIsEnabled = true;
                    if (BSMyChannelHeaderCB)
                        BSMyChannelHeaderCB = false;
                }
            }
            else if ( channelCollection == _csChannelCollection)
            {
                if (!state)
                {
                    CSMyChannelHeaderCB = false;
                    CSMyChannelIsEnabled = false;
                }
                else
                {
                    CSMyChannelIsEnabled = true;
                    if (CSMyChannelHeaderCB)
                        CSMyChannelHeaderCB = false;
                }
            }
            else if (channelCollection == _cs12xChannelCollection)
            {
                if (!state)
                {
                    CS12xMyChannelHeaderCB = false;
                    CS12xMyChannelIsEnabled = false;
                }
                else
                {
                    CS12xMyChannelIsEnabled = true;
                    if (CS12xMyChannelHeaderCB)
                        CS12xMyChannelHeaderCB = false;
                }
            }
            else if (channelCollection == _talleLixChannelCollection)
            {
                if (!state)
                {
                    TalleLixMyChannelHeaderCB = false;
                    TalleLixMyChannelIsEnabled = false;
                }
                else
                {
                    TalleLixMyChannelIsEnabled = true;
                    if (TalleLixMyChannelHeaderCB)
                        TalleLixMyChannelHeaderCB = false;
                }
            }

        }


        /// <summary>
        /// 各表示リストの選択状態をクリアにする
        /// </summary>
        private void ClearChannelListSelectedValue()
        {
            // Clears every list under the panel's data-change lock, passing each of the panel's
            // list views together with its collection.
            if (!(_control is ISAppChannelDispSettingPanel))
                return;

            ISAppChannelDispSettingPanel uc = (ISAppChannelDispSettingPanel)_control;
            uc.LockChannelChangedFromData();

            clearChannelListSelectedValue(uc.TDListView, _tdChannelCollection);
            clearChannelListSelectedValue(uc.BSListView, _bsChannelCollection);
            clearChannelListSelectedValue(uc.CSListView, _csChannelCollection);
            clearChannelListSelectedValue(uc.CS12xListView, _cs12xChannelCollection);
            clearChannelListSelectedValue(uc.TalleLixListView, _talleLixChannelCollection);

            uc.ReleaseChannelChangedFromData();
        }

        /// <summary>
        /// 各表示リスト選択状態の値をクリアにする
        /// </summary>
        /// <param name="listView">リストビュー</param>
        /// <param name="channelCollection">リストビューの値</param>
        private void clearChannelListSelectedValue(ListView listView, ObservableCollection<DisplayChannel> channelCollection)
        {
            // The whole selection is cleared, but only enabled channels lose their display flag,
            // my-channel flag and combo index; disabled channels keep their values.
            listView.SelectedItems.Clear();

            if (channelCollection != null && channelCollection.Count > 0)
            {
                foreach (var item in channelCollection)
                {
                    if (item.ChannelEnabled)
                    {
                        item.ChannelIsDisplay = false;
                        item.MyChannelDisplay = false;
                        item.ChannelComboBoxIndex = 0;
                    }
                }
            }

        }

        /// <summary>
        /// all設定初期値はチャンネル表示リストに出力チェック
        /// </summary>
        private void SetChannelDefaultValue()
        {
            // TD
            if (_tdChannelCollection != null && _tdChannelCollection.Count > 0)
            {
                // Marks every channel of every list as displayed, enabled or not, then passes the
                // displayed lists to the panel under its data-change lock. The my-channel flags
                // and headers are not touched.
                foreach (var item in _tdChannelCollection)
                {
                    item.ChannelIsDisplay = true;
                }
            }

            // BS
            if (_bsChannelCollection != null && _bsChannelCollection.Count > 0)
            {
                foreach (var item in _bsChannelCollection)
                {
                    item.ChannelIsDisplay = true;
                }
            }

            // CS
            if (_csChannelCollection != null && _csChannelCollection.Count > 0)
            {
                foreach (var item in _csChannelCollection)
                {
                    item.ChannelIsDisplay = true;
                }
            }

            // CS
            if (_cs12xChannelCollection != null && _cs12xChannelCollection.Count > 0)
            {
                foreach (var item in _cs12xChannelCollection)
                {
                    item.ChannelIsDisplay = true;
                }
            }

            // TalleLix
            if (_talleLixChannelCollection != null && _talleLixChannelCollection.Count > 0)
            {
                foreach (var item in _talleLixChannelCollection)
                {
                    item.ChannelIsDisplay = true;
                }
            }

            #region ISDebug

            if (_control is ISAppChannelDispSettingPanel)
            {
                ISAppChannelDispSettingPanel uc = (ISAppChannelDispSettingPanel)_control;

                    List<DisplayChannel> tdVisableChannel = null;
                    List<DisplayChannel> bsVisableChannel = null;
                    List<DisplayChannel> csVisableChannel = null;
                    List<DisplayChannel> cs12xVisableChannel = null;
                    List<DisplayChannel> hikariVisableChannel = null;

                    PrepareChannelDisplayChannel(out tdVisableChannel, out bsVisableChannel, out csVisableChannel, out cs12xVisableChannel, out hikariVisableChannel);

                    uc.LockChannelChangedFromData();
                    uc.DisplayChannelChecked(tdVisableChannel, bsVisableChannel, csVisableChannel, cs12xVisableChannel, hikariVisableChannel);
                    uc.ReleaseChannelChangedFromData();
                

            }

            #endregion
        }
        #endregion

        /// <summary>
        ///キ チャネルキ チャネルの中で値が変更されて
        /// </summary>
        private List<KeyValuePair<BroadcastingType, int>> FindChannelChangedDict()
        {
            // Despite its name, returns every hidden channel rather than only changed ones. It
            // holds one (type, service id) pair per channel whose ChannelIsDisplay is false, in
            // the order TERRA, BSCS, CS, CS12CS3, HIKARI. For example, terrestrial id 10 shown and
            // id 11 hidden, plus BS id 20 hidden, give [(BCT_TERRA, 11), (BCT_BSCS, 20)].
            List<KeyValuePair<BroadcastingType, int>> changedChannel = new List<KeyValuePair<BroadcastingType, int>>();

            findChannelChangedDict(BroadcastingType.BCT_TERRA, _tdChannelCollection, ref changedChannel);
            findChannelChangedDict(BroadcastingType.BCT_BSCS, _bsChannelCollection, ref changedChannel);
            findChannelChangedDict(BroadcastingType.BCT_CS, _csChannelCollection, ref changedChannel);
            findChannelChangedDict(BroadcastingType.BCT_CS12CS3, _cs12xChannelCollection, ref changedChannel);
            findChannelChangedDict(BroadcastingType.BCT_HIKARI, _talleLixChannelCollection, ref changedChannel);

            return changedChannel;
        }

        /// <summary>
        ///ッ 型式になっているチャネルの中で値が変更されて
        /// </summary>
        /// <param name="bct">型式</param>
        /// <param name="channelCollection">型式の中でコレクションの</param>
        /// <param name="changedChannel">変更品チャネルを返してDict復帰</param>
        private void findChannelChangedDict(BroadcastingType bct, ObservableCollection<DisplayChannel> channelCollection, ref List<KeyValuePair<BroadcastingType, int>> changedChannel)
        {
            // Appends to the caller's list; null or empty collections add nothing.
            if (channelCollection != null && channelCollection.Count > 0)
            {
                foreach (var item in channelCollection)
                {
                    if (!item.ChannelIsDisplay)
                    {
                        KeyValuePair<BroadcastingType, int> entry = new KeyValuePair<BroadcastingType, int>(bct, item.ChannelServiceId);
                        changedChannel.Add(entry);
                    }
                }
            }
        }

        /// <summary>
        /// マイチャンネル
        /// </summary>
        /// <param name="type">放送型式</param>
        /// <param name="collection">チャンネル情報</param>
        /// <param name="changedChannel">出力チャンネル情報</param>
        private void FindMyChannelDic(BroadcastingType type, ObservableCollection<DisplayChannel> collection, ref Dictionary<BroadcastingType, List<int>> changedChannel)
        {
            // Adds one entry for the type, holding the service ids of channels flagged as
            // my-channel in collection order; a list without flagged channels still adds an empty
            // entry. Dictionary.Add throws if the type is already present, so each type is added
            // once per fresh dictionary.
            List<int> myChannel = new List<int>();

            var myChannelCollection = collection.FindMatchedAll(t => t.MyChannelDisplay == true);
            if (myChannelCollection != null)
                myChannelCollection.ExecuteForEach(t => myChannel.Add(t.ChannelServiceId));

            changedChannel.Add(type, myChannel);
        }

        /// <summary>
        /// マイチャンネルの中で値が変更されて
        /// </summary>
        /// <returns>変更品マイチャンネルを返してDict</returns>
        private Dictionary<BroadcastingType, List<int>> FindMyChannelChangedDict()
        {
            // The result always has five entries, one per type, each possibly empty. This is the
            // full my-channel table that is stored as AS_22007 and saved by SaveMyChannelToDB.
            Dictionary<BroadcastingType, List<int>> changedChannel = new Dictionary<BroadcastingType, List<int>>();

            FindMyChannelDic(BroadcastingType.BCT_TERRA, _tdChannelCollection, ref changedChannel);
            FindMyChannelDic(BroadcastingType.BCT_BSCS, _bsChannelCollection, ref changedChannel);
            FindMyChannelDic(BroadcastingType.BCT_CS, _csChannelCollection, ref changedChannel);
            FindMyChannelDic(BroadcastingType.BCT_CS12CS3, _cs12xChannelCollection, ref changedChannel);
            FindMyChannelDic(BroadcastingType.BCT_HIKARI, _talleLixChannelCollection, ref changedChannel);

            return changedChannel;
        }

        /// <summary>
        /// チャネル ボックス表示リストの中でチェック状態を変更すると
        /// </summary>
        private void AS_ChannelCheckBoxChanged(object sender, AsyncEventWithDataArgs<KeyValuePair<AppSettingCategoryID, object>> e)
        {
            // Handles one row display checkbox. The my-channel headers are recounted first, even
            // when the panel is not loaded. With a loaded panel, the changed channel's display
            // flag is copied into its collection and its combo index reset, and the full
            // hidden-channel list is stored as a pending AS_24006 edit. Only the affected list's
            // display header is then recounted under the data-change lock before the sheet is
            // marked modified.
            ISAppChannelDispSettingPanel uc = (ISAppChannelDispSettingPanel)_control;
            updateMyChannelHeaderCheckBoxState(true);

            if (uc != null && uc.IsLoaded)
            {
                // The key names the list through its per-type AS_24006 category, and the value
                // carries the changed DisplayChannel.
                var valueChange = e.Data;

                UpdateChannelCollection(valueChange);
                AppNoDisplayChannelList channelNoDisplay = new AppNoDisplayChannelList();
                channelNoDisplay.NoDisplayList = new List<KeyValuePair<BroadcastingType, int>>();

                channelNoDisplay.NoDisplayList = FindChannelChangedDict();
                ModifiedChannelValue(AppSettingCategoryID.AS_24006_ChannelDisplayChannel, channelNoDisplay);

                uc.LockChannelChangedFromData();
                switch (valueChange.Key)
                {
                    case AppSettingCategoryID.AS_24006_TDChannelDisplayChannel:
                        uc.TDHeaderCheckBox.IsChecked = CheckChannelListCheckBoxState(BroadcastingType.BCT_TERRA, _tdChannelCollection);
                        break;
                    case AppSettingCategoryID.AS_24006_BSChannelDisplayChannel:
                        uc.BSHeaderCheckBox.IsChecked = CheckChannelListCheckBoxState(BroadcastingType.BCT_BSCS, _bsChannelCollection);
                        break;
                    case AppSettingCategoryID.AS_24006_CSChannelDisplayChannel:
                        uc.CSHeaderCheckBox.IsChecked = CheckChannelListCheckBoxState(BroadcastingType.BCT_CS, _csChannelCollection);
                        break;
                    case AppSettingCategoryID.AS_24006_CS12xChannelDisplayChannel:
                        uc.CS12xHeaderCheckBox.IsChecked = CheckChannelListCheckBoxState(BroadcastingType.BCT_CS12CS3, _cs12xChannelCollection);
                        break;
                    case AppSettingCategoryID.AS_24006_TalleLixChannelDisplayChannel:
                        uc.TalleLixHeaderCheckBox.IsChecked = CheckChannelListCheckBoxState(BroadcastingType.BCT_HIKARI, _talleLixChannelCollection);
                        break;
                }
                uc.ReleaseChannelChangedFromData();
                FireValueModified(this, null);
            }
        }

        private void AS_MyChannelCheckBoxChanged(object sender, AsyncEventWithDataArgs<KeyValuePair<AppSettingCategoryID, object>> e)
        {
            // Handles one row my-channel checkbox. With a loaded panel, it stores the full
            // my-channel table as a pending AS_22007 edit and recounts all five my-channel
            // headers.
            ISAppChannelDispSettingPanel uc = (ISAppChannelDispSettingPanel)_control;
            if (uc != null && uc.IsLoaded)
            { 
                AppMyChannelSetting myChannelSetting = new AppMyChannelSetting();
                myChannelSetting.myChannel = new Dictionary<BroadcastingType, List<int>>();
                myChannelSetting.myChannel = FindMyChannelChangedDict();

                if (SheetModifiedValue.ContainsKey(AppSettingCategoryID.AS_22007_MyChannelList))
                {
                    SheetModifiedValue.Remove(AppSettingCategoryID.AS_22007_MyChannelList);
                }
                SheetModifiedValue.Add(AppSettingCategoryID.AS_22007_MyChannelList, myChannelSetting);

                TDMyChannelHeaderCB = CheckMyChannelHeaderCheckBoxState(BroadcastingType.BCT_TERRA, _tdChannelCollection);
                BSMyChannelHeaderCB = CheckMyChannelHeaderCheckBoxState(BroadcastingType.BCT_BSCS, _bsChannelCollection);
                CSMyChannelHeaderCB = CheckMyChannelHeaderCheckBoxState(BroadcastingType.BCT_CS, _csChannelCollection);
                CS12xMyChannelHeaderCB = CheckMyChannelHeaderCheckBoxState(BroadcastingType.BCT_CS12CS3, _cs12xChannelCollection);
                TalleLixMyChannelHeaderCB = CheckMyChannelHeaderCheckBoxState(BroadcastingType.BCT_HIKARI, _talleLixChannelCollection);

            }
            // Outside the IsLoaded check, so the sheet is marked modified even when the panel is
            // not loaded.
            FireValueModified(this, null);
        }

        /// <summary>
        /// チャンネルリストスケジュールで表示していない項目を格納するDictオブジェクトを変更する
        /// </summary>
        /// <param name="channelNoDisplayDict">保存されている表示しない項目リスト</param>
        private void ModifiedChannelValue(AppSettingCategoryID categoryID, AppNoDisplayChannelList channelNoDisplayDict)
        {
            // Remove-then-Add, as in ModifiedMyChannelValue, so the category holds only the newest
            // hidden-channel list.
            if (SheetModifiedValue.ContainsKey(categoryID))
            {
                SheetModifiedValue.Remove(categoryID);
            }
            SheetModifiedValue.Add(categoryID, channelNoDisplayDict);
        }

        /// <summary>
        /// 区分のリモコン セル ボックスで値が変種化すれば保持
        /// </summary>
        private void AS_ChannelComboBoxChanged(object sender, AsyncEventWithDataArgs<KeyValuePair<AppSettingCategoryID, KeyValuePair<BroadcastingType, DisplayChannel>>> e)
        {
            // Handles a remote-key combo box change. Under the combo lock, another channel of the
            // same type holding the same index is reset to 0, so each key points to at most one
            // channel; the type's digital-key table is then rebuilt and stored. For example, if
            // channel A has index 3 and the user gives B index 3, A goes back to 0 and the table
            // maps the key for index 3 to B's service id.
            ISAppChannelDispSettingPanel uc = (ISAppChannelDispSettingPanel)_control;
            
            if (uc == null || !uc.IsLoaded)
                return;

            uc.LockChannelComboBoxChanged();
            //ユーザーインターフェースを変更すれば
            KeyValuePair<AppSettingCategoryID, KeyValuePair<BroadcastingType, DisplayChannel>> valuechange = e.Data;

            //セーフガード
            if (valuechange.Equals(null))
                return;
            // The inner pair holds the broadcasting type that selects the collection, and the
            // channel whose index changed.
            KeyValuePair<BroadcastingType, DisplayChannel> changePair = valuechange.Value;

            //セーフガード
            if (changePair.Equals(null) || changePair.Value.Equals(null))
                return;

            #region ISDebug

            Dictionary<DigitalKey, int> dTmp = null;
            // A type outside the five cases leaves dTmp null, and saveRemoteCtrlValue then removes
            // that type from the pending setting.
            switch (changePair.Key)
            {
                case BroadcastingType.BCT_TERRA:
                    sameDigitalKey(changePair.Value, this.TDChannelCollection);
                    dTmp = getUIRemoterCtrl(TDChannelCollection);

                    break;
                case BroadcastingType.BCT_BSCS:
                    sameDigitalKey(changePair.Value, this.BSChannelCollection);
                    dTmp = getUIRemoterCtrl(BSChannelCollection);
                    break;
                case BroadcastingType.BCT_CS:
                    sameDigitalKey(changePair.Value, this.CSChannelCollection);
                    dTmp = getUIRemoterCtrl(CSChannelCollection);
                    break;
                case BroadcastingType.BCT_CS12CS3:
                    sameDigitalKey(changePair.Value, this.CS12xChannelCollection);
                    dTmp = getUIRemoterCtrl(CS12xChannelCollection);
                    break;
                case BroadcastingType.BCT_HIKARI:
                    sameDigitalKey(changePair.Value, this.TalleLixChannelCollection);
                    dTmp = getUIRemoterCtrl(TalleLixChannelCollection);
                    break;
            }

            // Stored under the category carried by the event, with the broadcasting type as the
            // inner key.
            saveRemoteCtrlValue(valuechange.Key, changePair.Key, dTmp);
            uc.ReleaseChannelComboBoxChanged();


            #endregion

            FireValueModified(this, null);
        }

        /// <summary>
        /// テレビ受信機制御ボタンコンテナセットを変更物品DICに格納
        /// </summary>
        /// <param name="categoryType">リモコン番号変更リスト物品ID</param>
        /// <param name="bcType">放送型式</param>
        /// <param name="channelDic">テレビ受信機制御ボタンコンテナ放送型式の中で制御のチャンネル数値コレッセ</param>
        private void saveRemoteCtrlValue(AppSettingCategoryID categoryType, BroadcastingType bcType, Dictionary<DigitalKey, int> channelDic)
        {
            // Puts one type's digital-key table into a pending AppRemoteControlSetting. If the
            // category already has a pending entry, that entry's RC is updated; otherwise the
            // setting stored in AppSettingMgr is read and its RC is updated. The type is removed
            // first and re-added only with a non-null table, so a null table removes it. The entry
            // is then re-added under the category, holding null when neither source yielded an
            // AppRemoteControlSetting.
            AppRemoteControlSetting remoteCtrlSetting = null;

            #region ISDebug

            if (SheetModifiedValue.ContainsKey(categoryType))
            {
                // Reads the pending value. Its RC dictionary is updated through the same
                // reference, so it keeps the tables stored earlier for other types.
                KeyValuePair<AppSettingCategoryID, object> dicPair = SheetModifiedValue.FindMatched(t => t.Key.Equals(categoryType));

                if (dicPair.Value != null)
                {
                    remoteCtrlSetting = dicPair.Value as AppRemoteControlSetting;
                    if (remoteCtrlSetting != null)
                    {
                        if (remoteCtrlSetting.RC.ContainsKey(bcType))
                        {
                            remoteCtrlSetting.RC.Remove(bcType);
                        }
                        if(channelDic != null)
                        {
                            remoteCtrlSetting.RC.Add(bcType, channelDic);
                        }
                    }
                }
                // Removed here and added again below, so the category key is unique when Add runs.
                SheetModifiedValue.Remove(categoryType);
            }
            else
            {
                object objRemoteControlValue = null;

                // 格納対象ＤＩＣが存在するかを確認
                AppSettingMgr.GetInstance().GetSettingValue(SettingPropertyKey.SP_2AS24001_prTvControlRemoconButton, out objRemoteControlValue);

                // On the first edit, the stored setting is the starting point, so the pending
                // entry carries the stored tables of the other types along with this one.
                if (objRemoteControlValue != null)
                {
                    remoteCtrlSetting = objRemoteControlValue as AppRemoteControlSetting;
                    if (remoteCtrlSetting != null)
                    {
                        if (remoteCtrlSetting.RC.ContainsKey(bcType))
                        {
                            remoteCtrlSetting.RC.Remove(bcType);
                        }

                        if(channelDic != null)
                        {
                            remoteCtrlSetting.RC.Add(bcType, channelDic);
                        }
                    }
                }
            }
            #endregion


            SheetModifiedValue.Add(categoryType, remoteCtrlSetting);

        }

        /// <summary>
        /// テレビ受信機制御ボタンコンテナセットを抽出
        /// </summary>
        /// <param name="channelCollection">放送型式の中でコレクションのチャンネルテレビ受信機制御ボタンコンテナ数値</param>
        /// <returns>テレビ受信機制御ボタンセットコンテナ放送型式の中で制御のチャンネル情報返してDIC</returns>
        private Dictionary<DigitalKey, int> getUIRemoterCtrl(ObservableCollection<DisplayChannel> channelCollection)
        {
            // Builds the digital-key table of one list from the UI state. Each displayed channel
            // with a nonzero combo index adds the key found at that position in
            // ComboBoxToDigitalKeyTable, mapped to its service id; the method returns null when no
            // channel qualifies. Two displayed channels with the same index would make Add throw
            // on the duplicate key, and on the combo box path sameDigitalKey resets a clashing
            // channel before this runs. Example: A shown with index 2 and id 101, B with index 0,
            // and C hidden with index 4 give {key at position 2: 101}.
            Dictionary<DigitalKey, int> resultDIC = null;
            foreach (DisplayChannel dChannel in channelCollection)
            {
                if (dChannel.ChannelIsDisplay && dChannel.ChannelComboBoxIndex != 0)
                {
                    if (resultDIC == null)
                    {
                        resultDIC = new Dictionary<DigitalKey, int>();
                    }

                    // ElementAt is positional: the combo index selects the table entry by its
                    // position, and the entry's value is cast to DigitalKey.
                    resultDIC.Add((DigitalKey)ViewMode.ComboBoxToDigitalKeyTable.ElementAt(dChannel.ChannelComboBoxIndex).Value, dChannel.ChannelServiceId);
                }
            }
            return resultDIC;
        }
        
        /// <summary>
        /// 区分制御ボタンセットを放送型式に合わせて初期化
        /// </summary>
        /// <param name="dChannel">シリーズ番号を変更したチャンネル情報</param>
        /// <param name="channelCollection">放送型式コレクションの</param>
        private void sameDigitalKey(DisplayChannel dChannel, ObservableCollection<DisplayChannel> channelCollection)
        {
            // Index 0 means no key and is not checked for clashes. Otherwise the first other
            // channel with the same index is reset to 0, and only that one is changed.
            if (dChannel.ChannelComboBoxIndex != 0)
            {
                List<DisplayChannel> dcList = findSameChannel(channelCollection, dChannel);

                if (dcList != null && dcList.Count > 0)
                {
                    channelCollection.ToList().Find(t => t == dcList[0]).ChannelComboBoxIndex = 0;
                }
            }
        }
        
        /// <summary>
        /// の中で制御区分とmark型式でチャンネルに追加覚えています。
        /// </summary>
        /// <param name="channelCollection">放送型式コレクションの</param>
        /// <param name="currentChannel">制御区分を変更したチャンネル</param>
        /// <returns>重複することを発見したチャンネル第話</returns>
        private List<DisplayChannel> findSameChannel(ObservableCollection<DisplayChannel> channelCollection, DisplayChannel currentChannel)
        {
            // Returns every channel of the collection with the same combo index as currentChannel,
            // except the channel with currentChannel's service id; for index 0 the list is empty.
            List<DisplayChannel> channelList = new List<DisplayChannel>();
            if (currentChannel.ChannelComboBoxIndex != 0)
            {
                channelList = channelCollection.ToList().FindAll(t => t.ChannelComboBoxIndex == currentChannel.ChannelComboBoxIndex);
                DisplayChannel dcResult = channelList.Find(t => t.ChannelServiceId == currentChannel.ChannelServiceId);
                if (dcResult != null)
                {
                    channelList.Remove(dcResult);
                }
            }
            return channelList;
        }

        /// <summary>
        /// チャンネルレル表示状態の減量を更新
        /// <para>処理概要：　　Viewにコレクションを反映</para>
        /// </summary>
        /// <param name="valuechange">変更チャンネルコレクションの</param>
        private void UpdateChannelCollection(KeyValuePair<AppSettingCategoryID, object> valuechange)
        {

            // Routes a row change to the collection named by its per-type category. A value that
            // is not a DisplayChannel, or an unknown category, changes nothing.
            DisplayChannel entry = valuechange.Value as DisplayChannel;

            if (entry == null)
                return;

            switch (valuechange.Key)
            {
                case AppSettingCategoryID.AS_24006_TDChannelDisplayChannel:
                    UpdateChannelValue(entry, _tdChannelCollection);
                    break;
                case AppSettingCategoryID.AS_24006_BSChannelDisplayChannel:
                    UpdateChannelValue(entry, _bsChannelCollection);
                    break;
                case AppSettingCategoryID.AS_24006_CSChannelDisplayChannel:
                    UpdateChannelValue(entry, _csChannelCollection);
                    break;
                case AppSettingCategoryID.AS_24006_CS12xChannelDisplayChannel:
                    UpdateChannelValue(entry, _cs12xChannelCollection);
                    break;
                case AppSettingCategoryID.AS_24006_TalleLixChannelDisplayChannel:
                    UpdateChannelValue(entry, _talleLixChannelCollection);
                    break;
            }
        }

        /// <summary>
        /// 個別チャンネルの値
        /// </summary>
        /// <param name="dc">変更されたチャンネル情報</param>
        /// <param name="channelCollection">コレクション</param>
        private void UpdateChannelValue(DisplayChannel dc, ObservableCollection<DisplayChannel> channelCollection)
        {
            // Copies the display flag to the first channel with the same service id and resets its
            // combo index to 0, so every row toggle drops that channel's key choice.
            if (channelCollection != null && channelCollection.Count > 0)
            {
                foreach (var item in channelCollection)
                {
                    if (item.ChannelServiceId == dc.ChannelServiceId)
                    {
                        item.ChannelIsDisplay = dc.ChannelIsDisplay;
                        item.ChannelComboBoxIndex = 0;
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Undo for this sheet reloads the last cached values through UndoChannelLastValue.
        /// </summary>
        public override void UndoDefaultValueModified()
        {
            UndoChannelLastValue();
        }

        private void UndoChannelLastValue()
        {
            // Rebuilds all five lists from ViewMode's cache. Then, under the data-change lock, it
            // sorts them, passes the displayed channels to the panel, re-marks my-channels,
            // recounts both header sets and drops all pending edits, so the sheet returns to its
            // cached state. Without a panel, loadChannelValue does nothing and the rest is
            // skipped.
            LoadTDChannelValue();
            LoadBSChannelValue();
            LoadCSChannelValue();
            LoadCS12xChannelValue();
            LoadTalleLixChannelValue();

            if (_control is ISAppChannelDispSettingPanel)
            {
                ISAppChannelDispSettingPanel uc = (ISAppChannelDispSettingPanel)_control;

                List<DisplayChannel> tdVisableChannel = null;
                List<DisplayChannel> bsVisableChannel = null;
                List<DisplayChannel> csVisableChannel = null;
                List<DisplayChannel> cs12xVisableChannel = null;
                List<DisplayChannel> hikariVisableChannel = null;

                uc.LockChannelChangedFromData();
                TDChannelCollection.Sort(t => t.ChannelNumber);
                BSChannelCollection.Sort(t => t.ChannelNumber);
                CSChannelCollection.Sort(t => t.ChannelNumber);
                CS12xChannelCollection.Sort(t => t.ChannelNumber);
                TalleLixChannelCollection.Sort(t => t.ChannelNumber);
                PrepareChannelDisplayChannel(out tdVisableChannel, out bsVisableChannel, out csVisableChannel, out cs12xVisableChannel, out hikariVisableChannel);
                uc.DisplayChannelChecked(tdVisableChannel, bsVisableChannel, csVisableChannel, cs12xVisableChannel, hikariVisableChannel);

                DisplayMyChannelChecked(TDChannelCollection, BSChannelCollection, CSChannelCollection, CS12xChannelCollection, TalleLixChannelCollection);
                updateHeaderCheckBoxState(true);
                updateMyChannelHeaderCheckBoxState(true);
                SheetModifiedValue.Clear();
                uc.ReleaseChannelChangedFromData();
            }
        }

        /// <summary>
        /// リフレッシュボタンとバインドされたコンテナメソッド
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AS_Refresh_CmdBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // CanExecute is always true; the class controls refresh availability by setting
            // RefreshButton.IsEnabled around fetches.
            e.CanExecute = true;
        }

        private void AS_Refresh_CmdBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {

            #region ISDebug

            // Discards everything and fetches the channel lists again. The refresh button is
            // disabled and pending edits are dropped with an unmodified notice. Selections,
            // collections and all header checkboxes are then cleared under the data-change lock,
            // the cached channel settings and AppSettingMgr's not-display list are removed, and
            // PrepareData runs on the refresh path. The button comes back on through the fetch's
            // completion handling.
            if (_control is ISAppChannelDispSettingPanel)
            {
                ISAppChannelDispSettingPanel uc = (ISAppChannelDispSettingPanel)_control;
                // STのために一時にすべて デフォル最終ではなく現在値で付けDBスケジュールリスト余りすべて削除してチャンネルリストメモリ余りすべて削除と設定ファイルで削除する
                uc.RefreshButton.IsEnabled = false;
                uc.LockChannelChangedFromData();
                SheetModifiedValue.Clear();
                FireValueNoModified(this, null);

                uc.TDListView.SelectedItems.Clear();
                uc.BSListView.SelectedItems.Clear();
                uc.CSListView.SelectedItems.Clear();
                uc.CS12xListView.SelectedItems.Clear();
                uc.TalleLixListView.SelectedItems.Clear();


                //放送型式ごとにチャンネルデータをクリア
                this.TDChannelCollection.Clear();
                this.BSChannelCollection.Clear();
                this.CSChannelCollection.Clear();
                this.CS12xChannelCollection.Clear();
                this.TalleLixChannelCollection.Clear();

                uc.TDHeaderCheckBox.IsChecked = false;
                uc.BSHeaderCheckBox.IsChecked = false;
                uc.CSHeaderCheckBox.IsChecked = false;
                uc.CS12xHeaderCheckBox.IsChecked = false;
                uc.TalleLixHeaderCheckBox.IsChecked = false;

                TDMyChannelHeaderCB = false;
                BSMyChannelHeaderCB = false;
                CSMyChannelHeaderCB = false;
                CS12xMyChannelHeaderCB = false;
                TalleLixMyChannelHeaderCB = false;

                uc.ReleaseChannelChangedFromData();

                // Cache removal happens after the UI is cleared and before PrepareData, so the
                // fetch starts with no cached settings.
                ViewMode.DeleteChannelSettingValue();
                AppSettingMgr.GetInstance().NotDisplayChannelList = null;

                // Set before PrepareData so that PrepareData takes the PrepareChannelList(true)
                // branch.
                this._isRefreshChannellist = true;
                ViewMode.RaiseEvent(AppSettingValueChanged.Re_ChannelList_Start);
                PrepareData();
            }

            #endregion
        }

        /// <summary>
        /// チャンネル検索アニメ (Searching Animation)表示を変更するためめメソッド
        /// </summary>
        /// <param name="UC"></param>
        private void ShowSearchingAnimation_Begin(bool isshow)
        {
            // Disables the refresh button and all five my-channel headers, then starts one search
            // animation per list. Each call passes the AppSettingMgr flag telling whether that
            // list's channels exist in the DB, together with the character the panel uses for the
            // list.
            if(_control is ISAppChannelDispSettingPanel)
            {
                ISAppChannelDispSettingPanel uc = (ISAppChannelDispSettingPanel)_control;
                uc.RefreshButton.IsEnabled = false;
                TDMyChannelIsEnabled = false;
                BSMyChannelIsEnabled = false;
                CSMyChannelIsEnabled = false;
                CS12xMyChannelIsEnabled = false;
                TalleLixMyChannelIsEnabled = false;
                uc.SetAnimationForSearch_Begin(AppSettingMgr.GetInstance().IsTDChannelListExistInDB, 'T');
                uc.SetAnimationForSearch_Begin(AppSettingMgr.GetInstance().IsBSChannelListExistInDB, 'B');
                uc.SetAnimationForSearch_Begin(AppSettingMgr.GetInstance().IsCSChannelListExistInDB, 'C');
                uc.SetAnimationForSearch_Begin(AppSettingMgr.GetInstance().IsCS12xChannelListExistInDB, 'S');
                uc.SetAnimationForSearch_Begin(AppSettingMgr.GetInstance().IsTalleLixChannelListExistInDB, 'H');
            }
        }

        /// <summary>
        /// チャンネル検索アニメ (Searching Animation)非表示を変更する為めメソッド
        /// </summary>
        /// <param name="UC"></param>
        private void ShowSearchingAnimation_End()
        {
            // Re-enables the refresh button and ends each list's animation with the same DB flags.
            // It then recounts the my-channel headers, which also re-enables each header whose
            // list has a displayed channel.
            if (_control is ISAppChannelDispSettingPanel)
            {
                ISAppChannelDispSettingPanel activeControl = (ISAppChannelDispSettingPanel)_control;
                activeControl.RefreshButton.IsEnabled = true;

                activeControl.SetAnimationForSearch_End(AppSettingMgr.GetInstance().IsTDChannelListExistInDB, 'T');
                activeControl.SetAnimationForSearch_End(AppSettingMgr.GetInstance().IsBSChannelListExistInDB, 'B');
                activeControl.SetAnimationForSearch_End(AppSettingMgr.GetInstance().IsCSChannelListExistInDB, 'C');
                activeControl.SetAnimationForSearch_End(AppSettingMgr.GetInstance().IsCS12xChannelListExistInDB, 'S');
                activeControl.SetAnimationForSearch_End(AppSettingMgr.GetInstance().IsTalleLixChannelListExistInDB, 'H');
                updateMyChannelHeaderCheckBoxState(true);
            }
        }

        /// <summary>
        /// チャンネル検索アニメ (Searching Animation)表示を変更する為めメソッド
        /// </summary>
        /// <param name="UC"></param>
        private void showCHSearchingAnimationBegin_Ex()
        {
            // Variant used when my-channel data was missing: same disabling, but every list's
            // animation starts with the flag false rather than the DB flags.
            if (_control is ISAppChannelDispSettingPanel)
            {
                ISAppChannelDispSettingPanel uc = (ISAppChannelDispSettingPanel)_control;
                
                uc.RefreshButton.IsEnabled = false;
                TDMyChannelIsEnabled = false;
                BSMyChannelIsEnabled = false;
                CSMyChannelIsEnabled = false;
                CS12xMyChannelIsEnabled = false;
                TalleLixMyChannelIsEnabled = false;
                uc.SetAnimationForSearch_Begin(false, 'T');
                uc.SetAnimationForSearch_Begin(false, 'B');
                uc.SetAnimationForSearch_Begin(false, 'C');
                uc.SetAnimationForSearch_Begin(false, 'S');
                uc.SetAnimationForSearch_Begin(false, 'H');
            }
        }

        /// <summary>
        /// チャンネル検索アニメ (Searching Animation)非表示を変更する為めメソッド
        /// </summary>
        /// <param name="UC"></param>
        private void showCHSearchingAnimationEnd_Ex()
        {
            // Matching end for the _Ex begin: every list's animation ends with the flag true, then
            // the button and my-channel headers are restored as in ShowSearchingAnimation_End.
            if (_control is ISAppChannelDispSettingPanel)
            {
                ISAppChannelDispSettingPanel activeControl = (ISAppChannelDispSettingPanel)_control;
                

                activeControl.RefreshButton.IsEnabled = true;

                activeControl.SetAnimationForSearch_End(true, 'T');
                activeControl.SetAnimationForSearch_End(true, 'B');
                activeControl.SetAnimationForSearch_End(true, 'C');
                activeControl.SetAnimationForSearch_End(true, 'S');
                activeControl.SetAnimationForSearch_End(true, 'H');

                updateMyChannelHeaderCheckBoxState(true);
            }
        }

        /// <summary>
        /// Stopping the timer first makes the tick a one-shot timeout before the normal animation
        /// end runs.
        /// </summary>
        private void OnTimedEvent(object sender, EventArgs e)
        {
            searchChannelDispatcher.Stop();
            ShowSearchingAnimation_End();
       }

        private void SearchChannelTimeControl()
        {
            // Attaches the tick handler and starts a 30-second timer; OnTimedEvent stops it on the
            // first tick.
            searchChannelDispatcher.Tick += new EventHandler(OnTimedEvent);
            searchChannelDispatcher.Interval = new TimeSpan(0, 0, 30);
            
            searchChannelDispatcher.Start();
        }    
    }
}
#endregion
