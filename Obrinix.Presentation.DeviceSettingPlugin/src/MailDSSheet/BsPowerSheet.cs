/*
 * Backs a settings sheet for the BS antenna power-supply switch, a BS/CS channel scan and a
 * per-channel reception-level check. Load asks the view model for the current power setting and
 * asks a ChannelInfoWarpper for the BS/CS channel lists. Each request hooks a one-shot handler
 * that removes itself when its response event fires. The power value is held as an edited copy
 * plus the last value confirmed by the device, so Save(false) reverts and Save(true) sends the
 * edited value, with FireValueSaved reporting the outcome. Channel lists become per-type
 * physical-info collections for the reception-level window, whose selected item starts a
 * physical-info fetch whose level updates come back through ChannelInfoWarpper events.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Microsoft.Practices.Prism.Commands;
using Obrinix.Common;
using Obrinix.Common.Setting;
using Obrinix.Common.Setting.WebApi;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.SettingMsgBoxDialog;
using Obrinix.Presentation.InitializeSettingPlugin;

namespace Obrinix.Presentation.DeviceSettingPlugin.MailDSSheet
{
    public class BsPowerSheet : SettingSheetBase
    {
        #region << constructor >>

        public BsPowerSheet()
            : base()
        {
        }
        #endregion


        #region << prototype member variable >>

        /// <summary>
        /// Cached view, created once by the Control getter and returned on every later read.
        /// </summary>
        private UserControl _control;
        /// <summary>
        /// Created on the first Load and kept. It serves both the channel-list request and the
        /// physical-info fetches for the reception-level window.
        /// </summary>
        private ChannelInfoWarpper _channelInfoWarpper;
        /// <summary>
        /// Non-null only while the reception-level window is open; ChannelInfoWarpper_GetError uses
        /// it as the owner of its message box and skips the box when it is null.
        /// </summary>
        private AntennaLevelConfirmWindow _physicalinfownd;
        #endregion


        #region << OverRide >>

        /// <summary>
        /// ID
        /// </summary>
        public override int Id
        {
            get
            {
                // The enum member is cast to int, so the sheet's Id is that member's numeric
                // value.
                return (int)SheetCategoryId.EpgBroadcast_BsPower;
            }
        }
        /// <summary>
        /// 名称
        /// </summary>
        public override string Name
        {
            get
            {
                // The display name is read from the resource dictionary on every access rather
                // than cached.
                return GetString.GetResourceFromResourceDictionary("D_SET_CMENU_01_12");
            }
        }
        /// <summary>
        /// 予約名　or 画面名
        /// </summary>
        public override bool IsRoot
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// シートの制御コントロール
        /// </summary>
        public override UserControl Control
        {
            get
            {
                // The view, its commands and their bindings are built once.
                // ChannelPhysicalInfoGetBtnCmd exists only after this runs, and UpdateUIData,
                // PrepareDataCollectionEx and the IsBSSelected setter call RaiseCanExecuteChanged
                // on it, so Control must be read before any of them.
                if (_control == null)
                {
                    var view = new BsPowerUC();
                    BsCsScanBtnCmd = new RoutedCommand();
                    // Prism's parameterless overloads are picked here, so the command runs
                    // ChannelPhysicalInfoGetBtnCmdExcute() and is enabled only after the channel
                    // list has loaded.
                    ChannelPhysicalInfoGetBtnCmd = new DelegateCommand(ChannelPhysicalInfoGetBtnCmdExcute, ChannelPhysicalInfoGetBtnCmdCanExcute);

                    // The routed scan command only works inside this view, because its
                    // CommandBinding is added to the view's own CommandBindings.
                    BsCsScanBtnCmdBinding = new CommandBinding(BsCsScanBtnCmd, BsCsScanBtnCmdExcute, BsCsScanBtnCmdCanExcute);
                    view.CommandBindings.Add(BsCsScanBtnCmdBinding);

                    _control = view;
                    // The sheet itself is the binding source for the view, so every public
                    // property below is bound by name through OnPropertyChanged.
                    _control.DataContext = this;
                }
                return _control;
            }
        }
        /// <summary>
        /// オリジンクラスの各初期件情報を保存する。
        /// </summary>
        public override void Save(bool isSave = true)
        {
            // Cancel path: restores the last confirmed value. The loading flag is raised around
            // the assignment so the setter skips its Yes/No prompt, and success is reported at
            // once with no device call.
            if (isSave == false)
            {
                _isBsPowerSavedByLoaded = true;
                IsBsPowerSaved = _isBsPowerSavedOfOrgin;
                _isBsPowerSavedByLoaded = false;
                FireValueSaved(this, null, true);
                return;
            }
            // Save path: the result is reported later, from the response handler, not when this
            // method returns.
            SetBsPowerStatus();
        }
        /// <summary>
        /// BSアンテナ電源供給設定
        /// </summary>
        private void SetBsPowerStatus()
        {
            // The variable is declared before the lambda is assigned so the lambda can refer to
            // itself and unsubscribe. Each request is then handled by exactly one handler call.
            EventHandler<AsyncEventWithDataArgs<Object>> bspowersavesetHandler = null;    // 一時変数を定義する理由:C#のインスタンス特惠のため
            bspowersavesetHandler = (s, e) =>
                {
                    // Unsubscribing first means a later set request will not also run this
                    // handler.
                    _settingViewModel.BSPowerSupplySetUpdate -= bspowersavesetHandler;   // 一時変数を使用して、eventの削除を行う
                    //指定したBSアンテナ電源供給設定
                    BsPowerSupplySetResponse response = e.Data as BsPowerSupplySetResponse;
                    // A response of any other type ends handling without calling FireValueSaved.
                    if (response == null)
                    {
                        return;
                    }
                    // Either a transport exception or a nonzero device code counts as failure. The
                    // confirmed value is then left unchanged, so a later Save(false) returns to
                    // it.
                    if (e.Error != null || response.errorcode != 0)
                    {
                        BsPowerSetError(response.errorcode, e.Error);
                        FireValueSaved(this, null, false);
                        return;
                    }
                    // Only a successful set makes the edited value the new confirmed value that
                    // Load comparisons and Save(false) use.
                    _isBsPowerSavedOfOrgin = _isBsPowerSaved;
                    FireValueSaved(this, null, true);
                };
            _settingViewModel.BSPowerSupplySetUpdate += bspowersavesetHandler;

            // The flag is sent as text, so true becomes "1" and false becomes "0".
            var powersupply = _isBsPowerSaved ? 1 : 0;
            _settingViewModel.BSPowerSupplySet(powersupply.ToString());
        }

        /// <summary>
        /// Builds and shows one OK message box. An exception takes precedence over the code, and
        /// any code not listed leaves the message empty, though the box is still shown.
        /// </summary>
        private void BsPowerSetError(int errorcode, Exception e)
        {
            string sMessage = string.Empty;
            SettingMsgBoxImg imgType = SettingMsgBoxImg.ID_SETTING_MSGBOX_IMG_UNKNOWN;

            if (e != null)
            {
                // The "\r\n" argument fills a placeholder in the resource text, here and in the
                // similar calls below.
                sMessage = string.Format(GetString.GetResourceFromResourceDictionary("E_SET_INIT_02_02"), "\r\n");
            }
            else
            {
                switch (errorcode)
                {
                    case 199:
                        sMessage = GetString.GetResourceFromResourceDictionary("EAS_ERR_198");
                        break;
                    case 451:
                    // Codes 451 and 999 share one message that includes the numeric code. They are
                    // the only cases that switch the icon from unknown to error.
                    case 999:
                        sMessage = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_008"), errorcode.ToString());
                        imgType = SettingMsgBoxImg.ID_SETTING_MSGBOX_IMG_ERROR;
                        break;
                    case 300:
                        sMessage = GetString.GetResourceFromResourceDictionary("EAS_ERR_025");
                        break;
                    case 301:
                        sMessage = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_002"), "\r\n");
                        break;
                    case 302:
                        sMessage = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_003"), "\r\n");
                        break;
                    case 303:
                        sMessage = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_004"), "\r\n");
                        break;
                    case 304:
                        sMessage = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_005"), "\r\n");
                        break;
                    case 306:
                        sMessage = GetString.GetResourceFromResourceDictionary("EAS_ERR_031");
                        break;
                    case 309:
                        sMessage = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_006"), "\r\n");
                        break;
                    default:
                        break;
                }
            }

            // The box is owned by the sheet's owner window, not by any child window.
            SettingMsgBox.Show(sMessage, string.Empty, SettingMsgBoxBtn.ID_SETTING_MSGBOX_BTN_OK, imgType, _ownerWnd);
        }

        /// <summary>
        /// オリジンクラスから各情報をロードする。
        /// </summary>
        /// <param name="isReload"></param>
        public override void Load(bool isReload = false)
        {
            // A repeat Load does nothing unless isReload is true. _isLoaded is set as soon as the
            // requests are sent, not when their responses arrive.
            if (_isLoaded && !isReload)
            {
                return;
            }
            // Both requests are started one after the other without waiting, and their responses
            // can arrive in either order.
            LoadBsPowerStatus(isReload);
            LoadBsCsChannel();
            _isLoaded = true;
        }

        /// <summary>
        /// BSアンテナ電源供給状態取得
        /// </summary>
        /// <param name="isReload"></param>
        private void LoadBsPowerStatus(bool isReload = false)
        {
            // Same self-removing one-shot handler pattern as in SetBsPowerStatus, applied to the
            // get event.
            EventHandler<AsyncEventWithDataArgs<Object>> bspowersavegetHandler = null;    // 一時変数を定義する理由:C#のインスタンス特惠のため
            bspowersavegetHandler = (s, e) =>
            {
                _settingViewModel.BSPowerSupplyGetUpdate -= bspowersavegetHandler;   // 一時変数を使用して、eventの削除を行う
                //指定したBSアンテナ電源供給状態取得
                BsPowerSupplyGetResponse response = e.Data as BsPowerSupplyGetResponse;
                // A response of another type is dropped without any state change.
                if (response == null)
                {
                    return;
                }
                // On a failed first load, both values become false, so the switch shows off and
                // nothing is marked modified. On a failed reload, the current values and any
                // unsaved edit are kept.
                if (e.Error != null || response.errorcode != 0)
                {
                    ErrorOrErrorcodeLog(e.Error, response.errorcode, "BsPowerSupplyGetResponse");
                    if (!isReload)
                    {
                        // The right-hand assignment runs first, so the original is already false
                        // when the setter compares it with the new value, and no modification is
                        // fired.
                        IsBsPowerSaved = _isBsPowerSavedOfOrgin = false;
                        return;
                    }
                }
                else
                {
                    _log.Info("BsPowerSupplyGetResponse enable=" + response.enable.ToString(), this);
                    // enable 1 means on, and every other value reads as off. For example, enable=1
                    // sets the confirmed value to true.
                    _isBsPowerSavedOfOrgin = (response.enable == 1);
                    // The flag makes the setter take its plain branch even for true, so no prompt
                    // appears. Because the value equals the original, no modification is reported
                    // either.
                    _isBsPowerSavedByLoaded = true;
                    IsBsPowerSaved = _isBsPowerSavedOfOrgin;
                    _isBsPowerSavedByLoaded = false;
                    FireValueSaved(this, null, true);
                }
            };
            _settingViewModel.BSPowerSupplyGetUpdate += bspowersavegetHandler;
            _settingViewModel.BSPowerSupplyGet();
        }
        #endregion

        #region << Selected BsPowerStatus >>

        /// <summary>
        /// Edited value of the switch, bound to the view.
        /// </summary>
        private bool _isBsPowerSaved;
        /// <summary>
        /// Last value confirmed by the device, either loaded or saved successfully; the setter
        /// compares against it to decide whether the sheet is modified.
        /// </summary>
        private bool _isBsPowerSavedOfOrgin;
        /// <summary>
        /// True only while code, not the user, assigns IsBsPowerSaved, which suppresses the
        /// confirmation prompt.
        /// </summary>
        private bool _isBsPowerSavedByLoaded;
        /// <summary>
        /// _isBsPowerSaved
        /// </summary>
        public bool IsBsPowerSaved
        {
            get
            {
                return _isBsPowerSaved;
            }
            set
            {
                // Turning the switch on from the UI needs a Yes answer. On No, the field keeps its
                // old value.
                if (value && !_isBsPowerSavedByLoaded)
                {
                    var result = SettingMsgBox.Show(string.Format(GetString.GetResourceFromResourceDictionary("E_SET_DEV_03_08_02"), "\r\n"),
                                                    string.Empty,
                                                    SettingMsgBoxBtn.ID_SETTING_MSGBOX_BTN_YES_NO,
                                                    SettingMsgBoxImg.ID_SETTING_MSGBOX_IMG_QUESTION,
                                                    _ownerWnd);
                    if (result == SettingMsgBoxResult.ID_SETTING_MSGBOX_RESULT_YES)
                    {
                        _isBsPowerSaved = value;
                        FireValueModified(this, null);
                    }
                }
                else
                {
                    // Turning the switch off, or any assignment made while loading, is stored
                    // directly. The inverse is mirrored into IsBsPowerUnSaved, and a modification
                    // is reported only when the value differs from the confirmed one, e.g.
                    // original true and new false.
                    _isBsPowerSaved = value;
                    IsBsPowerUnSaved = !_isBsPowerSaved;
                    OnPropertyChanged("IsBsPowerSaved");
                    if (_isBsPowerSavedOfOrgin != _isBsPowerSaved)
                    {
                        FireValueModified(this, null);
                    }
                }
            }
        }

        /// <summary>
        /// Starts true to match the default false of _isBsPowerSaved; the IsBsPowerSaved setter
        /// keeps the two opposite.
        /// </summary>
        private bool _isBsPowerUnSaved = true; //設置を禁止にする
        /// <summary>
        /// _isBsPowerUnSaved
        /// </summary>
        public bool IsBsPowerUnSaved
        {
            get
            {
                return _isBsPowerUnSaved;
            }
            set
            {
                _isBsPowerUnSaved = value;
                OnPropertyChanged("IsBsPowerUnSaved");
            }
        }
        #endregion

        #region << Selected Bs and Cs Channel >>

        #region << define >>
        /// <summary>
        /// These collection instances are bound by the view, so they are refilled in place rather
        /// than replaced when data is reloaded.
        /// </summary>
        private ObservableCollection<ChannelItem> _bsChannelCollection = new ObservableCollection<ChannelItem>();
        private ObservableCollection<ChannelItem> _csChannelCollection = new ObservableCollection<ChannelItem>();
        /// <summary>
        /// Set once UpdateUIData finishes; it gates ChannelPhysicalInfoGetBtnCmd, and the default
        /// collections below are only built at that point.
        /// </summary>
        private bool bChannelListCompleted = false;
        /// <summary>
        /// Physical-info entries derived from the loaded or scanned channel list, one per channel
        /// with a non-empty tp.
        /// </summary>
        private ObservableCollection<ChannelPhysicalInfo> _bschannelphysicalinfo;
        private ObservableCollection<ChannelPhysicalInfo> _cschannelphysicalinfo;
        /// <summary>
        /// Entries built from the fixed physical-channel tables in ChannelPhysicalInfo, used when
        /// no channel-derived entries exist.
        /// </summary>
        private ObservableCollection<ChannelPhysicalInfo> _bsdefaultphysicalinfo;
        private ObservableCollection<ChannelPhysicalInfo> _csdefaultphysicalinfo;

        #endregion

        #region << method >>

        private void LoadBsCsChannel()
        {
            if (_channelInfoWarpper == null)
            {
                // The wrapper is created for the combined BS_CS type; the result dictionary is
                // split into BS and CS by UpdateUIData.
                _channelInfoWarpper = new ChannelInfoWarpper(_settingViewModel, BroadcastingType.BS_CS);
            }

            EventHandler<AsyncEventWithDataArgs<Object>> channellistComplete = null;		 //一時変数を定義する理由:C#のインスタンス特惠のため。
            channellistComplete = (s, e) =>
            {
                _channelInfoWarpper.ChannelListGetComplete -= channellistComplete;     //一時変数を使用して、eventの削除を行う

                var res = e.Data as Dictionary<BroadcastingType, List<Channel>>;
                // A failed or mistyped result leaves the collections untouched and the
                // physical-info command disabled.
                if (e.Error != null || res == null)
                {
                    return;
                }
                UpdateUIData(res);
            };
            _channelInfoWarpper.ChannelListGetComplete += channellistComplete;
            _channelInfoWarpper.GetChannelList();
        }

        /// <summary>
        /// Raised by the wrapper during a physical-info fetch; only the "ChannelReceptionLevel"
        /// notification is handled, by copying that level from the active selection into
        /// ReceptionLevel.
        /// </summary>
        private void ChannelInfoWarpper_PropertyChangedEvent(object sender, AsyncEventWithDataArgs<string> e)
        {
            if (e.Data.Equals("ChannelReceptionLevel"))
            {
                // The combo box selection takes precedence. The text box item is used only when no
                // combo item is set for the open window, and it must then be non-null.
                if (_channelselectedcbitem != null)
                {
                    ReceptionLevel = _channelselectedcbitem.ChannelReceptionLevel;
                }
                else
                {
                    ReceptionLevel = _channelselectednumtbitem.ChannelReceptionLevel;
                }
            }
        }


        /// <summary>
        /// Rebuilds both channel collections from the fetched dictionary, then derives the
        /// physical-info and default collections, then enables the reception-level command. Keys
        /// other than BS and CS are ignored.
        /// </summary>
        private void UpdateUIData(Dictionary<BroadcastingType, List<Channel>> res)
        {
            foreach (var channelInfo in res)
            {
                // Items are gathered and sorted in a scratch collection first, so the bound
                // collection gets a single clear followed by adds in final order.
                ObservableCollection<ChannelItem> tmpCollection = new ObservableCollection<ChannelItem>();
                if (channelInfo.Key == BroadcastingType.BS)  //BS
                {
                    _bsChannelCollection.Clear();

                    foreach (var item in channelInfo.Value)
                    {
                        String tmp = "BSChannelListGet:serviceName=" + item.serviceName +
                                     " serviceId=" + item.serviceId.ToString() +
                                     " channelNumber=" + item.channelNumber;
                        _log.Info(tmp, this);

                        tmpCollection.Add(new ChannelItem(item, BroadcastingType.BS));
                    }
                    // Sorts in ascending order by channelNumber, using that field's own CompareTo.
                    tmpCollection.Sort(Comparer<ChannelItem>.Create((x, y) => x.channel.channelNumber.CompareTo(y.channel.channelNumber)), System.ComponentModel.ListSortDirection.Ascending);
                    _bsChannelCollection.Clear();
                    tmpCollection.ExecuteForEach(t => _bsChannelCollection.Add(t));
                }
                if (channelInfo.Key == BroadcastingType.CS)  //CS
                {
                    tmpCollection.Clear();
                    foreach (var item in channelInfo.Value)
                    {
                        String tmp = "CSChannelListGet:serviceName=" + item.serviceName +
                                   " serviceId=" + item.serviceId.ToString() +
                                   " channelNumber=" + item.channelNumber;
                        _log.Info(tmp, this);

                        tmpCollection.Add(new ChannelItem(item, BroadcastingType.CS));
                    }
                    tmpCollection.Sort(Comparer<ChannelItem>.Create((x, y) => x.channel.channelNumber.CompareTo(y.channel.channelNumber)), System.ComponentModel.ListSortDirection.Ascending);

                    _csChannelCollection.Clear();
                    tmpCollection.ExecuteForEach(t => _csChannelCollection.Add(t));
                }
                tmpCollection = null;
            }

            // The ref arguments let the method create the field's collection on first use. Later
            // calls reuse and refill the same instance.
            PrepareDataCollectionEx(_bsChannelCollection, BroadcastingType.BS, ref _bschannelphysicalinfo);
            PrepareDataCollectionEx(_csChannelCollection, BroadcastingType.CS, ref _cschannelphysicalinfo);

            // The default tables are rebuilt on every channel-list load, so
            // ShowChannelPhysicalInfoWnd can call First() on them once the list has completed.
            this.SetDefaultDataCollection(true);
            this.SetDefaultDataCollection(false);

            bChannelListCompleted = true;
            // Tells the UI to re-read CanExecute, which is now true.
            ChannelPhysicalInfoGetBtnCmd.RaiseCanExecuteChanged();
        }
        #endregion

        #region << BsChannel  Properties >>
        /// <summary>
        /// 受信レベルアンテナ角度確認 BS
        /// </summary>
        public ObservableCollection<ChannelItem> BSChannelCollection
        {
            get
            {
                return _bsChannelCollection;
            }
            set
            {
                _bsChannelCollection = value;
                OnPropertyChanged("BSChannelCollection");
            }
        }
        /// <summary>
        /// チャンネルItem
        /// </summary>
        public Channel BSChannelSelectItem { get; set; }

        #endregion

        #region << CSChannel  Properties >>
        /// <summary>
        /// 受信レベルアンテナ角度確認 CS
        /// </summary>
        public ObservableCollection<ChannelItem> CSChannelCollection
        {
            get
            {
                return _csChannelCollection;
            }
            set
            {
                _csChannelCollection = value;
                OnPropertyChanged("CSChannelCollection");
            }
        }
        /// <summary>
        /// チャンネルItem
        /// </summary>
        public Channel CSChannelSelectItem { get; set; }

        #endregion

        #region << BsCsChannel Members >>
        /// <summary>
        /// BsCsScanBtnExecuteコマンド
        /// </summary>
        public RoutedCommand BsCsScanBtnCmd { get; set; }

        /// <summary>
        /// Kept so the binding created in the Control getter stays referenced by the sheet.
        /// </summary>
        private CommandBinding BsCsScanBtnCmdBinding { get; set; }

        private void BsCsScanBtnCmdExcute(object sender, ExecutedRoutedEventArgs e)
        {
            // The scan needs an explicit Yes; on No, nothing happens.
            var result = SettingMsgBox.Show(string.Format(GetString.GetResourceFromResourceDictionary("E_SET_DEV_03_08_04"), "\r\n"),
                                             string.Empty,
                                             SettingMsgBoxBtn.ID_SETTING_MSGBOX_BTN_YES_NO,
                                              SettingMsgBoxImg.ID_SETTING_MSGBOX_IMG_QUESTION,
                                             _ownerWnd);
            if (result == SettingMsgBoxResult.ID_SETTING_MSGBOX_RESULT_YES)
            {
                // The current window is hidden before the scan window opens.
                HideCurrentWnd();
                BsChannelScan();
            }
        }

        /// <summary>
        /// チャンネル取得
        /// </summary>
        private void BsChannelScan()
        {
            //BsCsチャンネルScan
            var initw = new InitializeSettingPluginWindow(PanelID.NTV_INIT_SCAN);
            // The scan window is owned by the owner of the sheet's window, not by that window
            // itself.
            initw.Owner = _ownerWnd.Owner;
            initw.ShowInitDlg();
            // The channel list is read from the scan window after ShowInitDlg returns; a null
            // result leaves the current collections as they are.
            var res = initw.GetChannelList();

            //Update UI
            if (res != null)
            {
                // Unlike UpdateUIData, scanned items are added in the order given, without
                // sorting, and the default tables and bChannelListCompleted are not changed.
                BSChannelCollection.Clear();
                CSChannelCollection.Clear();
                foreach (var channelInfo in res)
                {
                    if (channelInfo.Key == BroadcastingType.BS)//BS
                    {
                        foreach (var item in channelInfo.Value)
                        {
                            BSChannelCollection.Add(item);
                        }
                    }
                    else if (channelInfo.Key == BroadcastingType.CS)//CS
                    {
                        foreach (var item in channelInfo.Value)
                        {
                            CSChannelCollection.Add(item);
                        }
                    }
                }
                // The physical-info collections are refilled from the scanned channels so the
                // reception-level window shows the new list.
                PrepareDataCollectionEx(_bsChannelCollection, BroadcastingType.BS, ref _bschannelphysicalinfo);
                PrepareDataCollectionEx(_csChannelCollection, BroadcastingType.CS, ref _cschannelphysicalinfo);
            }
            if (initw != null)
            {
                // The scan window is closed here only if it has not closed itself already.
                if (!initw.S_IsInitWindowClosed)
                {
                    initw.Close();
                }
                initw = null;
            }
        }

        private void BsCsScanBtnCmdCanExcute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Scanning is always allowed, even before the channel list has loaded.
            e.CanExecute = true;
        }

        #endregion

        #endregion


        #region<< ChannelPhysicalInfo Command >>

        public DelegateCommand ChannelPhysicalInfoGetBtnCmd { get; set; }

        private CommandBinding ChannelPhysicalInfoGetBtnCmdBinding { get; set; }
        /// <summary>
        /// チャンネル物理情報取得ウィンドウ表示
        /// </summary>
        private void ShowChannelPhysicalInfoWnd()
        {
            // When channel-derived entries exist, the list controls are shown and the text-box
            // selection is used. Otherwise the default table and the combo-box selection are used.
            // Each selection setter starts a fetch before the window is shown.
            var infownd = new AntennaLevelConfirmWindow();
            if (IsBSSelected)
            {
                if (_bschannelphysicalinfo == null || _bschannelphysicalinfo.Count == 0)
                {
                    ChannelPhysicalInfoCollection = _bsdefaultphysicalinfo;
                    // First() needs a non-empty default table. That holds after UpdateUIData,
                    // which is also the point where the command calling this method becomes
                    // enabled.
                    ChannelSelectedCBItem = _bsdefaultphysicalinfo.First();
                }
                else
                {
                    infownd.ChannelCBTp.Visibility = Visibility.Visible;
                    infownd.ChannelCBList.Visibility = Visibility.Hidden;
                    infownd.ChannelNumTB.Visibility = Visibility.Hidden;
                    infownd.ChannelNumTBList.Visibility = Visibility.Visible;
                    ChannelPhysicalInfoCollection = _bschannelphysicalinfo;
                    ChannelSelectedNumTBItem = _bschannelphysicalinfo.First();
                }
            }
            else
            {
                if (_cschannelphysicalinfo == null || _cschannelphysicalinfo.Count == 0)
                {
                    ChannelPhysicalInfoCollection = _csdefaultphysicalinfo;
                    ChannelSelectedCBItem = _csdefaultphysicalinfo.First();
                }
                else
                {
                    infownd.ChannelCBTp.Visibility = Visibility.Visible;
                    infownd.ChannelCBList.Visibility = Visibility.Hidden;
                    infownd.ChannelNumTB.Visibility = Visibility.Hidden;
                    infownd.ChannelNumTBList.Visibility = Visibility.Visible;
                    ChannelPhysicalInfoCollection = _cschannelphysicalinfo;
                    ChannelSelectedNumTBItem = _cschannelphysicalinfo.First();
                }
            }
            // The window binds to this sheet, so the selection and level properties below drive
            // its content.
            infownd.DataContext = this;
            infownd.Owner = _ownerWnd;
            _physicalinfownd = infownd;

            //データ取得
            _channelInfoWarpper.PropertyChangedEvent += ChannelInfoWarpper_PropertyChangedEvent;
            // These handlers are added for each window opening and removed in Closed, so repeated
            // openings do not stack them.
            _channelInfoWarpper.PhysicalInfoGetError += ChannelInfoWarpper_GetError;

            infownd.Closed += (s, e) =>
            {
                // Clearing the combo-box item makes the next opening rely on the text-box item
                // unless a new combo item is set; the text-box item itself is not cleared.
                _physicalinfownd = null;
                _channelselectedcbitem = null;
                // Stops the physical-info fetch started by the selection setters.
                _channelInfoWarpper.ChannelPhysicalInfoGetStop();

                _channelInfoWarpper.PropertyChangedEvent -= ChannelInfoWarpper_PropertyChangedEvent;
                _channelInfoWarpper.PhysicalInfoGetError -= ChannelInfoWarpper_GetError;
            };
            // Modal: the method returns only after the window has closed and its Closed handler
            // has run.
            infownd.ShowDialog();
        }

        /// <summary>
        /// Maps a physical-info fetch failure to a message. An exception gives a generic message, a
        /// listed code gives its own message (302, 304 and 309 share one), and any other code gets
        /// a fallback message.
        /// </summary>
        private void ChannelInfoWarpper_GetError(object sender, AsyncEventWithDataArgs<int> e)
        {
            string sMessage = string.Empty;
            SettingMsgBoxImg imgType = SettingMsgBoxImg.ID_SETTING_MSGBOX_IMG_UNKNOWN;

            if (e.Error != null)
            {
                _log.Info("PhysicalInfoGet Exception:" + e.Error.Message, this);
                sMessage = string.Format(GetString.GetResourceFromResourceDictionary("E_SET_INIT_02_02"), "\r\n");
            }
            else
            {
                _log.Info("PhysicalInfoGet Error:" + e.Data.ToString(), this);
                switch (e.Data)
                {
                    case 100:
                        sMessage = string.Format(GetString.GetResourceFromResourceDictionary("E_SET_DEV_03_09_01"), "\r\n");
                        break;
                    case 300:
                        sMessage = string.Format(GetString.GetResourceFromResourceDictionary("E_SET_DEV_03_09_02"), "\r\n");
                        break;
                    case 301:
                        sMessage = string.Format(GetString.GetResourceFromResourceDictionary("E_SET_DEV_03_09_03"), "\r\n");
                        break;
                    case 302:
                    case 304:
                    case 309:
                        sMessage = string.Format(GetString.GetResourceFromResourceDictionary("E_SET_DEV_03_09_04"), "\r\n");
                        break;
                    case 303:
                        sMessage = string.Format(GetString.GetResourceFromResourceDictionary("E_SET_DEV_03_09_05"), "\r\n");
                        break;
                    case 306:
                        sMessage = string.Format(GetString.GetResourceFromResourceDictionary("E_SET_DEV_03_09_06"), "\r\n");
                        break;
                    case 120:
                        sMessage = string.Format(GetString.GetResourceFromResourceDictionary("E_SET_DEV_03_09_07"), "\r\n");
                        break;
                    default:
                        sMessage = string.Format(GetString.GetResourceFromResourceDictionary("E_SET_DEV_03_09_08"), "\r\n");
                        break;
                }
            }

            // The box only appears while the window is open and is owned by it; an error arriving
            // after close is logged only.
            if (_physicalinfownd != null)
            {
                SettingMsgBox.Show(sMessage, string.Empty, SettingMsgBoxBtn.ID_SETTING_MSGBOX_BTN_OK, imgType, _physicalinfownd);
            }
        }
        #endregion


        #region << Select Bs or Cs >>

        /// <summary>
        /// Starts on BS; the selection decides which collections ShowChannelPhysicalInfoWnd uses.
        /// </summary>
        private bool _isBSSelected = true;


        /// <summary>
        /// _isBSSelectedの抽象化
        /// </summary>
        public bool IsBSSelected
        {
            get
            {
                return _isBSSelected;
            }
            set
            {
                _isBSSelected = value;
                OnPropertyChanged("IsBSSelected");
                // The command is refreshed whenever the BS/CS choice changes; its enabled state
                // still depends only on the channel list having loaded.
                ChannelPhysicalInfoGetBtnCmd.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// DependecyPropertyToBindingExpression
        /// </summary>
        private ObservableCollection<ChannelItem> ChannelCollection
        {
            get
            {
                // Returns the collection for the BS/CS choice currently selected.
                if (_isBSSelected)
                {
                    return BSChannelCollection;
                }
                else
                {
                    return CSChannelCollection;
                }
            }
        }

        #endregion


        #region << Methods >>

        /// <summary>
        /// アンテナレベル確認ウィンドウの表示 ICommandの関数
        /// </summary>
        private void ChannelPhysicalInfoGetBtnCmdExcute(object sender, ExecutedRoutedEventArgs e)
        {
            ShowChannelPhysicalInfoWnd();
        }

        /// <summary>
        /// アンテナレベル確認ウィンドウの表示 プログラムの関数
        /// </summary>
        private void ChannelPhysicalInfoGetBtnCmdExcute()
        {
            // Parameterless overload, used by the DelegateCommand built in the Control getter.
            ShowChannelPhysicalInfoWnd();
        }

        /// <summary>
        /// BSまたCSのデータを準備する
        /// </summary>
        /// <param name="isBSSelected"></param>
        private void PrepareDataCollection(bool isBSSelected)
        {
            // Creates the physical-info collection for the chosen type from the fixed table only
            // if it does not exist yet, then selects its first entry, which starts a fetch through
            // the ChannelSelectedCBItem setter.
            if (isBSSelected)
            {
                if (_bschannelphysicalinfo == null)
                {
                    _bschannelphysicalinfo = new ObservableCollection<ChannelPhysicalInfo>();
                    foreach (var tp in ChannelPhysicalInfo._BsPhysicalChannels)
                    {
                        _bschannelphysicalinfo.Add(new ChannelPhysicalInfo(BroadcastingType.BS,
                                               string.Empty,
                                                tp,
                                               string.Empty,
                                               string.Empty,
                                               0,
                                               ChannelPhysicalInfo.ChannelListType.ChannelList_Default));
                    }
                }
                ChannelSelectedCBItem = _bschannelphysicalinfo.First();
                ChannelPhysicalInfoCollection = _bschannelphysicalinfo;
            }
            else
            {
                if (_cschannelphysicalinfo == null)
                {
                    _cschannelphysicalinfo = new ObservableCollection<ChannelPhysicalInfo>();
                    foreach (var tp in ChannelPhysicalInfo._CsPhysicalChannels)
                    {
                        _cschannelphysicalinfo.Add(new ChannelPhysicalInfo(BroadcastingType.CS,
                                               string.Empty,
                                               tp,
                                               string.Empty,
                                               string.Empty,
                                               0,
                                               ChannelPhysicalInfo.ChannelListType.ChannelList_Default));
                    }
                }
                ChannelSelectedCBItem = _cschannelphysicalinfo.First();
                ChannelPhysicalInfoCollection = _cschannelphysicalinfo;
            }
        }

        /// <summary>
        /// Refills the chosen default collection in place with one Default-type entry, level 0, for
        /// each string in the fixed table, so any existing binding to the instance stays valid.
        /// </summary>
        private void SetDefaultDataCollection(bool isBSCollection)
        {
            if (isBSCollection)
            {
                if (_bsdefaultphysicalinfo == null)
                {
                    _bsdefaultphysicalinfo = new ObservableCollection<ChannelPhysicalInfo>();
                }
                else
                {
                    _bsdefaultphysicalinfo.Clear();
                }
                foreach (var tp in ChannelPhysicalInfo._BsPhysicalChannels)
                {
                    _bsdefaultphysicalinfo.Add(new ChannelPhysicalInfo(BroadcastingType.BS,
                                               string.Empty,
                                                tp,
                                               string.Empty,
                                               string.Empty,
                                               0,
                                               ChannelPhysicalInfo.ChannelListType.ChannelList_Default));
                }
            }
            else
            {
                if (_csdefaultphysicalinfo == null)
                {
                    _csdefaultphysicalinfo = new ObservableCollection<ChannelPhysicalInfo>();
                }
                else
                {
                    _csdefaultphysicalinfo.Clear();
                }
                foreach (var tp in ChannelPhysicalInfo._CsPhysicalChannels)
                {
                    _csdefaultphysicalinfo.Add(new ChannelPhysicalInfo(BroadcastingType.CS,
                                           string.Empty,
                                           tp,
                                           string.Empty,
                                           string.Empty,
                                           0,
                                           ChannelPhysicalInfo.ChannelListType.ChannelList_Default));
                }
            }
        }
        /// <summary>
        /// BSまたCSのデータを準備する
        /// </summary>
        private void PrepareDataCollectionEx(ObservableCollection<ChannelItem> channelcollection, BroadcastingType type, ref ObservableCollection<ChannelPhysicalInfo> physicalinfocollection)
        {
            // A null reference is replaced with a new collection that reaches the caller's field
            // through ref; an existing one is cleared and refilled.
            if (physicalinfocollection == null)
            {
                physicalinfocollection = new ObservableCollection<ChannelPhysicalInfo>();
            }
            else
            {
                physicalinfocollection.Clear();
            }

            foreach (var item in channelcollection)
            {
                // Channels without a tp value get no physical-info entry.
                if (!string.IsNullOrEmpty(item.channel.tp))
                {
                    string strTp = string.Empty;
                    if (type == BroadcastingType.BS)
                    {
                        // BS entries are prefixed, e.g. tp "15" becomes "BS-15".
                        strTp = "BS-" + item.channel.tp;
                    }
                    else
                    {
                        strTp = item.channel.tp;
                        // CS tp values get a hyphen after their first two characters, e.g. "AB12"
                        // becomes "AB-12". Such a value must therefore have at least two
                        // characters.
                        strTp = strTp.Insert(2, "-");
                    }

                    bool existtp = false;
                    if (!existtp)
                    {
                        physicalinfocollection.Add(new ChannelPhysicalInfo(type,
                                                                             string.Empty,
                                                                             strTp,
                                                                             item.ChannelNumber,
                                                                             item.channel.serviceName,
                                                                             0,
                                                                             ChannelPhysicalInfo.ChannelListType.ChannelList_Normal));
                    }
                }
            }
            // Refreshes the command, since the collection feeding the reception-level window has
            // changed.
            ChannelPhysicalInfoGetBtnCmd.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Reorders the entries to follow the fixed table for the type. Entries whose tp is not in
        /// the table are dropped. The original instance is emptied, and the caller's variable is
        /// pointed at the new sorted collection.
        /// </summary>
        private void SortChannelPhysicalinfo(ref ObservableCollection<ChannelPhysicalInfo> collect, BroadcastingType type)
        {
            if (collect == null || collect.Count == 0)
            {
                return;
            }

            ObservableCollection<ChannelPhysicalInfo> sortCollection = new ObservableCollection<ChannelPhysicalInfo>();
            string[] physicals = null;
            if (type == BroadcastingType.BS)
            {
                physicals = ChannelPhysicalInfo._BsPhysicalChannels;
            }
            else if (type == BroadcastingType.CS)
            {
                physicals = ChannelPhysicalInfo._CsPhysicalChannels;
            }

            // Types other than BS and CS leave the collection unchanged.
            if (physicals == null)
            {
                return;
            }
            foreach (string tp in physicals)
            {
                foreach (var item in collect)
                {
                    if (tp.Equals(item.ChannelPhysicalTp))
                    {
                        sortCollection.Add(item);
                    }
                }
            }
            collect.Clear();
            collect = sortCollection;
        }

        private void ChannelPhysicalInfoGetBtnCmdCanExcute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private bool ChannelPhysicalInfoGetBtnCmdCanExcute()
        {
            // Enabled only after UpdateUIData has completed once; a scan alone does not set this
            // flag.
            bool canExcute = false;
            if (bChannelListCompleted)
            {
                canExcute = true;
            }
            return canExcute;
        }

        #endregion


        #region << Init of AntennaAngle Properties >>

        /// <summary>
        /// Collection currently shown in the reception-level window; it points at either a
        /// channel-derived or a default collection.
        /// </summary>
        private ObservableCollection<ChannelPhysicalInfo> _channelphysicalinfo;
        /// <summary>
        /// チャンネル番号 TpとNumber comboboxとItemSource
        /// </summary>
        public ObservableCollection<ChannelPhysicalInfo> ChannelPhysicalInfoCollection
        {
            get
            {
                return _channelphysicalinfo;
            }
            set
            {
                _channelphysicalinfo = value;
                OnPropertyChanged("ChannelPhysicalInfoCollection");
            }
        }

        /// <summary>
        /// Combo-box selection, set when the default table is shown. It is cleared when the window
        /// closes and takes precedence for reception-level updates.
        /// </summary>
        private ChannelPhysicalInfo _channelselectedcbitem;

        /// <summary>
        /// 選択したチャンネル TpとNumber　ComboBox項目
        /// </summary>
        public ChannelPhysicalInfo ChannelSelectedCBItem
        {
            get
            {
                return _channelselectedcbitem;
            }
            set
            {
                // A null selection, such as when the list source changes, is ignored, so the
                // previous item and the running fetch stay in place.
                if (value == null)
                {
                    return;
                }
                _channelselectedcbitem = value;
                OnPropertyChanged("ChannelSelectedCBItem");
                ChannelNum = _channelselectedcbitem.ChannelNumber;
                ChannelServiceName = _channelselectedcbitem.ChannelServiceName;
                // The level is reset to 0 before a new fetch so the old channel's value is not
                // shown for the new one.
                ReceptionLevel = 0;
                _channelInfoWarpper.GetChannelListPhysicalInfo(_channelselectedcbitem);
            }
        }

        /// <summary>
        /// Text-box selection, set when channel-derived entries are shown; it is used for level
        /// updates when no combo item is set.
        /// </summary>
        private ChannelPhysicalInfo _channelselectednumtbitem;
        /// <summary>
        /// 選択したチャンネル　TpとNumber　TextBox項目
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
                {
                    return;
                }
                _channelselectednumtbitem = value;
                OnPropertyChanged("ChannelSelectedNumTBItem");
                // Unlike the combo-box setter, this one fills ChannelPhysicalTp instead of
                // ChannelNum, because the list entries carry a channel number and the text box
                // shows the tp.
                ChannelPhysicalTp = _channelselectednumtbitem.ChannelPhysicalTp;
                ChannelServiceName = _channelselectednumtbitem.ChannelServiceName;
                ReceptionLevel = 0;
                _channelInfoWarpper.GetChannelListPhysicalInfo(_channelselectednumtbitem);
            }
        }

        private string _ChannelPhysicalTp = string.Empty;
        /// <summary>
        /// チャンネル物理TP
        /// </summary>
        public string ChannelPhysicalTp
        {
            get
            {
                return _ChannelPhysicalTp;
            }
            set
            {
                _ChannelPhysicalTp = value;
                OnPropertyChanged("ChannelPhysicalTp");
            }
        }

        private string _channelNum = string.Empty;
        /// <summary>
        /// チャンネル物理番号
        /// </summary>
        public string ChannelNum
        {
            get
            {
                return _channelNum;
            }
            set
            {
                _channelNum = value;
                OnPropertyChanged("ChannelNum");
            }
        }

        private string _channelServiceName = string.Empty;
        /// <summary>
        /// サービス名
        /// </summary>
        public string ChannelServiceName
        {
            get
            {
                return _channelServiceName;
            }
            set
            {
                _channelServiceName = value;
                OnPropertyChanged("ChannelServiceName");
            }
        }

        private int _receptionLevel;
        /// <summary>
        /// 受信レベル
        /// </summary>
        public int ReceptionLevel
        {
            get
            {
                return _receptionLevel;
            }
            set
            {
                _receptionLevel = value;
                OnPropertyChanged("ReceptionLevel");
                // Each level change also rebuilds the formatted display string.
                ReceptionLevelstr = value.ToString();
            }
        }

        /// <summary>
        /// Starts as the resource text with its "%d" placeholder replaced by 0.
        /// </summary>
        private string _receptionLevelstr = (GetString.GetResourceFromResourceDictionary("D_SET_DEV_07_01_06")).Replace("%d", "0");
        /// <summary>
        /// 受信レベル文字列
        /// </summary>
        public string ReceptionLevelstr
        {
            get
            {
                return _receptionLevelstr;
            }
            set
            {
                // The assigned text only supplies the number: the template is reloaded and "%d" is
                // replaced with it, e.g. "42" fills the placeholder. A template without "%d" is
                // shown as it is.
                _receptionLevelstr = GetString.GetResourceFromResourceDictionary("D_SET_DEV_07_01_06");
                if (_receptionLevelstr.Contains("%d"))
                {
                    _receptionLevelstr = _receptionLevelstr.Replace("%d", value.ToString());
                }
                OnPropertyChanged("ReceptionLevelstr");
            }
        }

        #endregion
    }
}
