/*
 * Backs a settings sheet that lists the DMPs known to the device, lets the user register or
 * release each one with its checkbox, and switches automatic DMP registration on or off. Load
 * sends two asynchronous requests through _settingViewModel, one for the auto-register flag and
 * one for the DMP list. Each reply arrives on an event whose handler removes itself before doing
 * anything else. The list reply is kept in _dmplistoforgin and copied into _dmpList, which the
 * view binds to and edits, and every change check compares the two lists by macAddr. Save sends
 * the auto-register flag first when it changed, then registers changed DMPs one at a time, then
 * releases them one at a time, and finally rebuilds the view list from the updated origin,
 * reporting results through FireValueModified and FireValueSaved.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Threading;
using Obrinix.Common;
using Obrinix.Common.Setting.WebApi;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.SettingMsgBoxDialog;

namespace Obrinix.Presentation.DeviceSettingPlugin.CommunicateSheet
{
    /// <summary>
    /// A settings page under the Communicate category; SettingSheetBase supplies _settingViewModel,
    /// _log, _ownerWnd and the modified/saved notifications used below.
    /// </summary>
    public class DMSSheet : SettingSheetBase
    {
        /// <summary>
        /// Created on the first read of Control and reused after that; SetPCMacItemDisable does
        /// nothing while it is still null.
        /// </summary>
        private UserControl _control;
        /// <summary>
        /// Bound to the view; true means automatic registration is on, which the device stores as
        /// 0.
        /// </summary>
        private bool _isDMPAutoRegister = true;//档到DMP　自動登録
        /// <summary>
        /// The auto-register value as last read from the device or accepted by it; Save compares
        /// against it to decide whether the flag must be sent, and a cancel restores it.
        /// </summary>
        private bool _isDMPAutoRegisterOfOrgin = true;
        /// <summary>
        /// Rebuilt on each save from rows whose flag changed and is now 1; RegisterDMP consumes it
        /// from the front.
        /// </summary>
        private List<DMPListGetResponse.DMP> _registerDMPS; //DMPにUnregisterDMPを登録する。DMP登録
        /// <summary>
        /// Rebuilt on each save from changed rows whose flag is now anything other than 1;
        /// ReleaseDMP consumes it from the front after all registrations succeed.
        /// </summary>
        private List<DMPListGetResponse.DMP> _releaseDMPS; //DMPにRegisterDMPを解除。　DMP登録解除
        //３）Setting⇒Communicate⇒DMS		DMSの登録・解除を行う
        //１．各項目の初期化を行う。
        //ＷＥＢＡＰＩ経由でハードウェア情報取得　DMPListGet
        private ObservableCollection<DMPListGetResponse.DMP> _dmpList;
        /// <summary>
        /// Device-side state as last loaded, updated entry by entry as registrations and releases
        /// succeed; _dmpList holds separate copies of these entries for the view to edit.
        /// </summary>
        private ObservableCollection<DMPListGetResponse.DMP> _dmplistoforgin; //origin a save
        //DMPチェックボックスのデフォルトはONにする。
        //画面起動後、DMPチェックボックスのＯＮ／ＯＦＦを書き限り時に処理を行う。
        //DMPチェックボックスON⇒OFFの場合は、SETTINGMSGBOX表示し、解除するかどうか、問い合わせる
        #region ListViewにアイテムのチェックボックスのON/OFFの変動を取る
        //ビヘイビアで通知を受ける
        private EventHandler<AsyncEventWithDataArgs<ListViewItem>> CheckBoxChangedValue; //ListViewアイテムのチェックボックスON/OFFの変化
        #endregion
        public override int Id
        {
            get { return (int)SheetCategoryId.Communicate_DMS; }
        }

        public override string Name
        {
            get
            {
                return GetString.GetResourceFromResourceDictionary("D_SET_CMENU_01_09"); //$Localize id="D_SET_CMENU_01_09"
            }
        }

        public override bool IsRoot
        {
            get { return false; }
        }

        public override UserControl Control
        {
            get
            {
                // The view is built once; its DataContext is this sheet, so it binds to
                // IsDMPAutoRegister and DMPList.
                if (_control == null)
                {
                    //ListViewアイテムのチェックボックスON/OFF通知

                    var uc = new DMSUC();
                    _control = uc;
                    _control.DataContext = this;

                    // Each checkbox toggle in the list passes its ListViewItem on to
                    // CompareIsChanged.
                    CheckBoxChangedValue = (s, e) =>
                    {
                        CompareIsChanged(e.Data);
                    };
                    uc.CheckBoxCheckedChanged += CheckBoxChangedValue;

                }
                return _control;
            }
        }

        /// <summary>
        /// Runs after a row's checkbox changes: it finds the origin entry with the same macAddr
        /// and, when the flags differ, marks the sheet modified. Unchecking a row the device has
        /// registered (origin 1, now 0) first asks for confirmation, and any answer but Yes puts
        /// the flag back to 1 without marking anything. Changing a row back to its original value
        /// does not clear an earlier modified state.
        /// </summary>
        private void CompareIsChanged(ListViewItem item)
        {
            // Events for rows that carry no DMP as content are ignored.
            if (item == null || item.Content == null)
            {
                return;
            }
            DMPListGetResponse.DMP mydmp = null;
            if (item.Content is DMPListGetResponse.DMP)
            {
                mydmp = item.Content as DMPListGetResponse.DMP;
            }
            if (mydmp == null)
            {
                return;
            }

            bool isChanged = false;

            if (_dmpList != null || _dmplistoforgin != null)
            {

                // Rows are matched on macAddr; a row with no origin entry counts as unchanged.
                DMPListGetResponse.DMP dmp = _dmplistoforgin.FindMatched(t => (t.macAddr == mydmp.macAddr));
                if (dmp != null && mydmp.registerFlag != dmp.registerFlag)
                {
                    isChanged = true;
                    if (dmp.registerFlag == 1 && mydmp.registerFlag == 0)
                    {
                        // The "\r\n" argument fills a placeholder in the resource text with a line
                        // break; only Yes keeps the release.
                        var result = SettingMsgBox.Show(String.Format(GetString.GetResourceFromResourceDictionary("D_SET_DEV_14_08"), "\r\n"), string.Empty,
                          SettingMsgBoxBtn.YesNo, SettingMsgBoxImg.Question, _ownerWnd, 0, false, false);

                        if (result != SettingMsgBoxResult.Yes)
                        {
                            // Restoring the flag on the row object itself means the save logic
                            // will find no difference for this row.
                            mydmp.registerFlag = 1;
                            isChanged = false;
                            // Deferred with BeginInvoke so it runs after the current checkbox
                            // event has finished; removing the same object and inserting it again
                            // at the same index makes the ObservableCollection raise change
                            // notifications, so the bound ListView redraws that row with its box
                            // checked again.
                            Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
                            {
                                int i = _dmpList.IndexOf(mydmp);
                                _dmpList.Remove(mydmp);
                                _dmpList.Insert(i, mydmp);
                            }));
                        }
                    }
                }
            }
            if (isChanged == true)
            {
                // Reached only for a real difference from the origin that the user kept.
                FireValueModified(this, null);
            }
        }
        /// <summary>
        /// With isSave false this is a cancel: the auto-register value and the view list are
        /// restored from the origin values and success is reported. Otherwise the auto-register
        /// flag is sent first, and only when it changed; its reply handler then chains into
        /// SetDmpRegisterOrRelease. When the flag did not change, registering and releasing start
        /// right away.
        /// </summary>
        public override void Save(bool isSave = true)
        {
            if (isSave == false)
            {
                IsDMPAutoRegister = _isDMPAutoRegisterOfOrgin; //restore before data,if cancel
                if (_dmplistoforgin != null)
                {
                    // Rebuilding the view copies from the origin discards unsaved checkbox edits,
                    // and the PC's own row must be disabled again because the list object was
                    // replaced.
                    CopyDataToUIBinding();
                    SetPCMacItemDisable();
                }
                FireValueSaved(this, null, true);
                return;
            }

            if (_isDMPAutoRegisterOfOrgin != _isDMPAutoRegister)
            {
                // The device value is the inverse of the checkbox: on sends 0 and off sends 1, so
                // unchecking auto-register when the original was true sends 1.
                int autoregister = _isDMPAutoRegister ? 0 : 1;
                SetDmpAutoRegisterInfo(autoregister);
            }
            else
            {
                SetDmpRegisterOrRelease();
            }
        }

        //WEBAPIからハードウェアに登録/解除する
        private void SetDmpAutoRegisterInfo(int autoregister)
        {
            // The handler removes itself first, so it handles only the first reply raised after
            // this request and repeated saves do not stack handlers.
            EventHandler<AsyncEventWithDataArgs<object>> dmpregisterinfosethandler = null;
            dmpregisterinfosethandler = (s, e) =>
            {
                _settingViewModel.dmpAutoRegisterInfosetUpdate -= dmpregisterinfosethandler;
                //3-3)AtomOS Communicate信号DMPAutoRegisterInfo
                var response = e.Data as DMPAutoRegisterInfoSetResponse;
                // A reply of the wrong type is only logged: no save result is fired and the DMP
                // changes are not sent.
                if (response == null)
                {
                    _log.Err("DMPAutoRegisterInfoSetResponse.Data as DMPAutoRegtisterInfoSetResponse Fail", this);
                    return;
                }

                // On failure the original value is not updated and no DMP changes are sent, so the
                // page stays modified, and the save is reported as failed.
                if (e.Error != null || response.errorcode != 0)
                {
                    DMPAutoRegisterInfoSetError(response.errorcode, e.Error);
                    FireValueSaved(this, null, false);
                    return;
                }
                // Accepting the new value as the origin before moving on means a later failure in
                // registering or releasing does not resend the flag on the next save.
                _isDMPAutoRegisterOfOrgin = IsDMPAutoRegister;
                SetDmpRegisterOrRelease();
            };
            _settingViewModel.dmpAutoRegisterInfosetUpdate += dmpregisterinfosethandler;
            _settingViewModel.DMPAutoRegisterInfoSet(autoregister);

        }

        /// <summary>
        /// Sorts a changed row by its new flag: 1 goes to the register list, any other value to the
        /// release list.
        /// </summary>
        private void AddDMPRegisterOrReleaseList(DMPListGetResponse.DMP dmp)
        {
            if (dmp.registerFlag == 1)
            {
                _registerDMPS.Add(dmp);
            }
            else
            {
                _releaseDMPS.Add(dmp);
            }
        }

        //最初にDMP登録状況を読み込み　DMPListGetResponse
        public override void Load(bool isReload = false)
        {
            // Repeat loads are skipped unless a reload is asked for.
            if (_isLoaded && !isReload)
            {
                return;
            }

            // Both requests are sent at once and their replies may arrive in either order;
            // _isLoaded is set as soon as they are sent, not when the replies come back.
            GetDMPAutoRegisterInfo(isReload);
            GetDMPRegisterList(isReload);

            _isLoaded = true;
        }

        /// <summary>
        /// Reads the auto-register setting from the device; a device value of 0 becomes true and
        /// any other value false.
        /// </summary>
        private void GetDMPAutoRegisterInfo(bool isReload = false)
        {
            EventHandler<AsyncEventWithDataArgs<object>> dmpregisterinfogethandler = null;
            dmpregisterinfogethandler = (s, e) =>
            {
                _settingViewModel.dmpAutoRegisterInfogetUpdate -= dmpregisterinfogethandler;
                //3-1)AtomOS信号Communicate登録先のWEBAPI取得
                var response = e.Data as DMPAutoRegisterInfoGetResponse;
                if (response == null)
                {
                    _log.Err("DMPAutoRegisterInfoGetResponse response Fatal Error!", this);
                    return;
                }

                if (e.Error != null || response.errorcode != 0)
                {
                    ErrorOrErrorcodeLog(e.Error, response.errorcode, "DMPAutoRegisterInfoGetResponse");
                    // On a failed first load both values default to true; on a failed reload the
                    // current values are kept.
                    if (!isReload)
                    {
                        // The chained assignment sets the origin before the property setter runs,
                        // so the setter sees equal values and does not mark the sheet modified.
                        IsDMPAutoRegister = _isDMPAutoRegisterOfOrgin = true;
                    }
                }
                else
                {

                    bool bAuto = (response.autoRegisterInfo == 0) ? true : false;
                    // Setting the origin before IsDMPAutoRegister keeps the setter from firing
                    // FireValueModified for a freshly loaded value.
                    _isDMPAutoRegisterOfOrgin = (response.autoRegisterInfo == 0) ? true : false;
                    IsDMPAutoRegister = bAuto;
                    FireValueSaved(this, null, true);
                }
            };
            _settingViewModel.dmpAutoRegisterInfogetUpdate += dmpregisterinfogethandler;
            _settingViewModel.DMPAutoRegisterInfoGet();
        }

        /// <summary>
        /// Reads the DMP list; errors here are only logged, with no dialog, and a reply whose dmp
        /// is null leaves both lists as they were.
        /// </summary>
        private void GetDMPRegisterList(bool isReload = false)
        {
            EventHandler<AsyncEventWithDataArgs<object>> dmplistgethandler = null;
            dmplistgethandler = (s, e) =>
            {
                _settingViewModel.dmpListGetUpdate -= dmplistgethandler;
                //3-1)AtomOS信号Communicate登録先のDMP取得

                var response = e.Data as DMPListGetResponse;
                if (e == null || response == null)
                {
                    _log.Err("DMPListGetResponse response Fatal error", this);
                    return;
                }

                if (e.Error != null || response.errorcode != 0)
                {
                    ErrorOrErrorcodeLog(e.Error, response.errorcode, "GetDMPRegisterList");
                    return;
                }
                if (response.dmp != null)
                {
                    // A new collection holds the device's entries; CopyDataToUIBinding then makes
                    // separate copies for the view, so edits there cannot change this origin.
                    _dmplistoforgin = new ObservableCollection<DMPListGetResponse.DMP>(response.dmp);
                    foreach (var t in response.dmp)
                    {
                        _log.Info("DMPRegisterList name=" + t.name + " macAddr=" + t.macAddr, this);
                    }
                    CopyDataToUIBinding();
                    SetPCMacItemDisable();
                    FireValueSaved(this, null, true);
                }
            };
            _settingViewModel.dmpListGetUpdate += dmplistgethandler;
            _settingViewModel.DMPListGet();
        }


        /// <summary>
        /// Disables the view row that matches this PC's MAC address. When the primary address is
        /// empty, each adapter address is tried in order and the first adapter with any matching
        /// row wins: with adapters [A, B] and rows [X, B, A], A is found at index 2 and B is never
        /// checked. Matching is exact string equality, so an address written in another format
        /// matches nothing and no row is disabled.
        /// </summary>
        private void SetPCMacItemDisable()
        {
            var pcMac = OBRINIXTool.GetPCMacAddress();
            int nindex = -1;
            if (!string.IsNullOrEmpty(pcMac))
            {
                for (int i = 0; i < _dmpList.Count; i++)
                {
                    if (_dmpList.ElementAt(i).macAddr == pcMac)
                    {
                        nindex = i;
                        break;
                    }
                }
            }
            else
            {
                //pc自身のmacアドレスを取得できない場合
                List<string> listMacs = OBRINIXTool.GetPCAllMacAddress();
                if (listMacs.Count > 0)
                {
                    //複数のネットワークカードを接続している場合、最初に取得したアドレスとDMSのアドレスが一致しているか
                    foreach (var s in listMacs)
                    {
                        for (int i = 0; i < _dmpList.Count; i++)
                        {
                            if (_dmpList.ElementAt(i).macAddr == s)
                            {
                                nindex = i;
                                break;
                            }
                        }
                        if (nindex != -1)
                        {
                            break;
                        }
                    }
                }
            }
            // The index refers to _dmpList order, which CopyDataToUIBinding keeps equal to the
            // origin order; nothing happens before the view has been created.
            if ((nindex != -1) && _control != null)
            {
                var uc = _control as DMSUC;
                if (uc != null)
                {
                    uc.SetDisableItem(nindex);
                }
            }

        }
        //UI binding data
        private void CopyDataToUIBinding()
        {
            // Replaces the bound collection with fresh DMP objects that copy only macAddr, name
            // and registerFlag, so toggling a row never changes the matching origin entry; other
            // DMP members are not copied.
            _dmpList = new ObservableCollection<DMPListGetResponse.DMP>();
            DMPListGetResponse.DMP doredmp;
            foreach (var sourcedmp in _dmplistoforgin) //origional source save
            {
                doredmp = new DMPListGetResponse.DMP();
                doredmp.macAddr = sourcedmp.macAddr;
                doredmp.name = sourcedmp.name;
                doredmp.registerFlag = sourcedmp.registerFlag;
                _dmpList.Add(doredmp);
            }
            // The field is assigned directly, bypassing the DMPList setter, so the replacement is
            // announced here.
            OnPropertyChanged("DMPList");
        }

        #region "Error"
        /// <summary>
        /// Shows one OK dialog for a failed auto-register write: an exception gives the generic
        /// message, otherwise the message follows errorcode. Codes 305 to 308, and codes not
        /// listed, leave the message empty, yet the dialog is still shown.
        /// </summary>
        private void DMPAutoRegisterInfoSetError(int errorcode, Exception e)
        {
            string msg = string.Empty;
            SettingMsgBoxImg img = SettingMsgBoxImg.Information;
            if (e != null)
            {
                msg = String.Format(
                    GetString.GetResourceFromResourceDictionary("E_SET_INIT_02_02"), "\r\n"); //$Localize id="E_SET_INIT_02_02" comment="DeviceSetting"
            }
            else
            {
                switch (errorcode)
                {
                    // Each "\r\n" argument puts a line break into the placeholder of the resource
                    // text.
                    case 301:
                        msg = String.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_002"), "\r\n"); //$Localize id="EAS_ERR_002" comment="3002:AtomOSから受信したレスポンスに対して異常が発生した。"
                        break;
                    case 302:
                        msg = String.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_003"), "\r\n"); //$Localize id="EAS_ERR_003" comment="3003:AtomOSから受信したレスポンスに異常が発生した。"
                        break;
                    case 303:
                        msg = String.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_004"), "\r\n"); //$Localize id="EAS_ERR_004" comment="3004:AtomOSからエラーレスポンスを受信した。"
                        break;
                    case 304:
                        msg = String.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_005"), "\r\n"); //$Localize id="EAS_ERR_005" comment="3008:タイムアウトが発生した。"
                        break;
                    case 305:
                    case 306:
                    case 307:
                    case 308:
                        break;
                    case 309:
                        msg = String.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_006"), "\r\n"); //$Localize id="EAS_ERR_006" comment="3009:キャンセルが呼び出された。"
                        break;
                    // Here the error code itself fills the placeholder, and the dialog uses the
                    // error icon instead of the information icon.
                    case 451:
                        msg = String.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_008"), errorcode.ToString());
                        img = SettingMsgBoxImg.Error;
                        break;
                }
            }
            SettingMsgBox.Show(msg, string.Empty,
               SettingMsgBoxBtn.OK, img, _ownerWnd, 0, false, false);

        }
        /// <summary>
        /// Same mapping for a failed auto-register read, without an exception branch; 450 is the
        /// code shown with the error icon.
        /// </summary>
        private void DMPAutoRegisterInfoGetError(int errorcode)
        {
            string msg = string.Empty;
            SettingMsgBoxImg img = SettingMsgBoxImg.Information;
            switch (errorcode)
            {
                case 301:
                    msg = String.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_002"), "\r\n"); //$Localize id="EAS_ERR_002" comment="3002:AtomOSから受信したレスポンスに対して異常が発生した。"
                    break;
                case 302:
                    msg = String.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_003"), "\r\n"); //$Localize id="EAS_ERR_003" comment="3003:AtomOSから受信したレスポンスに異常が発生した。"
                    break;
                case 303:
                    msg = String.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_004"), "\r\n"); //$Localize id="EAS_ERR_004" comment="3004:AtomOSからエラーレスポンスを受信した。"
                    break;
                case 304:
                    msg = String.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_005"), "\r\n"); //$Localize id="EAS_ERR_005" comment="3008:タイムアウトが発生した。"
                    break;
                case 305:
                case 306:
                case 307:
                case 308:
                    break;
                case 309:
                    msg = String.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_006"), "\r\n"); //$Localize id="EAS_ERR_006" comment="3009:キャンセルが呼び出された。"
                    break;
                case 450:
                    msg = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_008"), errorcode.ToString());
                    img = SettingMsgBoxImg.Error;
                    break;
            }
            SettingMsgBox.Show(msg, string.Empty,
                SettingMsgBoxBtn.OK, img, _ownerWnd, 0, false, false);

        }
        /// <summary>
        /// Same mapping for a failed list read; 999 is the code shown with the error icon.
        /// </summary>
        private void GetDmpListError(int errorcode)
        {
            string msg = string.Empty;
            SettingMsgBoxImg img = SettingMsgBoxImg.Information;
            switch (errorcode)
            {
                case 301:
                    msg = String.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_002"), "\r\n"); //$Localize id="EAS_ERR_002" comment="3002:AtomOSから受信したレスポンスに対して異常が発生した。"
                    break;
                case 302:
                    msg = String.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_003"), "\r\n"); //$Localize id="EAS_ERR_003" comment="3003:AtomOSから受信したレスポンスに異常が発生した。"
                    break;
                case 303:
                    msg = String.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_004"), "\r\n"); //$Localize id="EAS_ERR_004" comment="3004:AtomOSからエラーレスポンスを受信した。"
                    break;
                case 304:
                    msg = String.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_005"), "\r\n"); //$Localize id="EAS_ERR_005" comment="3008:タイムアウトが発生した。"
                    break;
                case 305:
                case 306:
                case 307:
                case 308:
                    break;
                case 309:
                    msg = String.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_006"), "\r\n"); //$Localize id="EAS_ERR_006" comment="3009:キャンセルが呼び出された。"
                    break;
                case 999:
                    msg = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_008"), errorcode.ToString());
                    img = SettingMsgBoxImg.Error;
                    break;
            }
            SettingMsgBox.Show(msg, string.Empty,
                 SettingMsgBoxBtn.OK, img, _ownerWnd, 0, false, false);

        }
        //１－３）Registerの解除に失敗
        private void DmpReleaseError(int errorcode, Exception e)
        {
            // Used when a release reply fails; same mapping as for a failed list read, with an
            // exception taking precedence over errorcode.
            string msg = string.Empty;
            SettingMsgBoxImg img = SettingMsgBoxImg.Information;
            if (e != null)
            {
                msg = String.Format(GetString.GetResourceFromResourceDictionary("E_SET_INIT_02_02"), "\r\n"); //$Localize id="E_SET_INIT_02_02" comment="DeviceSetting"
            }
            else
            {
                switch (errorcode)
                {
                    case 301:
                        msg = String.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_002"), "\r\n"); //$Localize id="EAS_ERR_002" comment="3002:AtomOSから受信したレスポンスに対して異常が発生した。"
                        break;
                    case 302:
                        msg = String.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_003"), "\r\n"); //$Localize id="EAS_ERR_003" comment="3003:AtomOSから受信したレスポンスに異常が発生した。"
                        break;
                    case 303:
                        msg = String.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_004"), "\r\n"); //$Localize id="EAS_ERR_004" comment="3004:AtomOSからエラーレスポンスを受信した。"
                        break;
                    case 304:
                        msg = String.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_005"), "\r\n"); //$Localize id="EAS_ERR_005" comment="3008:タイムアウトが発生した。"
                        break;
                    case 305:
                    case 306:
                    case 307:
                    case 308:
                        break;
                    case 309:
                        msg = String.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_006"), "\r\n"); //$Localize id="EAS_ERR_006" comment="3009:キャンセルが呼び出された。"
                        break;
                    case 999:
                        msg = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_008"), errorcode.ToString());
                        img = SettingMsgBoxImg.Error;
                        break;
                }
            }
            SettingMsgBox.Show(msg, string.Empty,
                SettingMsgBoxBtn.OK, img, _ownerWnd, 0, false, false);

        }
        //１－３）Registerの登録に失敗
        private void DmpRegisterError(int errorcode, Exception e)
        {
            // Used when a register reply fails; adds 400 with its own message and the error icon,
            // next to 999.
            string msg = string.Empty;
            SettingMsgBoxImg img = SettingMsgBoxImg.Information;
            if (e != null)
            {
                msg = String.Format(GetString.GetResourceFromResourceDictionary("E_SET_INIT_02_02"), "\r\n"); //$Localize id="E_SET_INIT_02_02" comment="DeviceSetting"
            }
            else
            {
                switch (errorcode)
                {
                    case 301:
                        msg = String.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_002"), "\r\n"); //$Localize id="EAS_ERR_002" comment="3002:AtomOSから受信したレスポンスに対して異常が発生した。"
                        break;
                    case 302:
                        msg = String.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_003"), "\r\n"); //$Localize id="EAS_ERR_003" comment="3003:AtomOSから受信したレスポンスに異常が発生した。"
                        break;
                    case 303:
                        msg = String.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_004"), "\r\n"); //$Localize id="EAS_ERR_004" comment="3004:AtomOSからエラーレスポンスを受信した。"
                        break;
                    case 304:
                        msg = String.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_005"), "\r\n"); //$Localize id="EAS_ERR_005" comment="3008:タイムアウトが発生した。"
                        break;
                    case 305:
                    case 306:
                    case 307:
                    case 308:
                        break;
                    case 309:
                        msg = String.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_006"), "\r\n"); //$Localize id="EAS_ERR_006" comment="3009:キャンセルが呼び出された。"
                        break;
                    case 400:
                        msg = String.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_007"), "\r\n"); //$Localize id="EAS_ERR_007" comment="4000:DMSの登録に失敗した。原因はDMS未接続。"
                        img = SettingMsgBoxImg.Error;
                        break;
                    case 999:
                        msg = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_008"), errorcode.ToString());
                        img = SettingMsgBoxImg.Error;
                        break;
                }
            }
            SettingMsgBox.Show(msg, string.Empty,
              SettingMsgBoxBtn.OK, img, _ownerWnd, 0, false, false);

        }
        #endregion

        #region AceessProp
        /// <summary>
        /// Always raises the property change, but marks the sheet modified only when the value
        /// differs from the origin; switching back to the original value does not clear a modified
        /// state raised earlier.
        /// </summary>
        public bool IsDMPAutoRegister
        {
            get { return _isDMPAutoRegister; }
            set
            {
                _isDMPAutoRegister = value;
                OnPropertyChanged("IsDMPAutoRegister");
                if (_isDMPAutoRegisterOfOrgin != _isDMPAutoRegister)
                {
                    FireValueModified(this, null);
                }
            }
        }
        /// <summary>
        /// The view binds to this list; assigning it through the setter announces the replacement.
        /// </summary>
        public ObservableCollection<DMPListGetResponse.DMP> DMPList
        {
            get { return _dmpList; }
            set
            {
                _dmpList = value;
                OnPropertyChanged("DMPList");
            }
        }
        #endregion

        #region SetDmpRegisterOrRelease
        /// <summary>
        /// Compares each view row with the origin entry that has the same macAddr and queues only
        /// rows whose flag differs; rows missing from the origin are ignored. All registrations are
        /// sent before any release.
        /// </summary>
        private void SetDmpRegisterOrRelease()
        {
            // With an empty UI list nothing is sent, and the save is reported as successful.
            if (_dmpList == null || _dmpList.Count == 0)
            {
                FireValueSaved(this, null, true);
                return;
            }
            // New lists on each save, so entries left over from an earlier failed save are not
            // sent again.
            _registerDMPS = new List<DMPListGetResponse.DMP>();
            _releaseDMPS = new List<DMPListGetResponse.DMP>();
            DMPListGetResponse.DMP dmp;

            foreach (var mydmp in _dmpList)
            {
                dmp = _dmplistoforgin.FindMatched(t => (t.macAddr == mydmp.macAddr));
                if ((dmp != null) && (mydmp.registerFlag != dmp.registerFlag))
                {
                    AddDMPRegisterOrReleaseList(mydmp);
                }
            }

            // RegisterDMP works through this list and then starts ReleaseDMP on _releaseDMPS.
            RegisterDMP(_registerDMPS);

        }
        //３－３）DMPにUnregisterDMPを登録する。
        private void RegisterDMP(List<DMPListGetResponse.DMP> dmplist)
        {
            // Once every registration is done, control passes to the release chain.
            if (dmplist.Count == 0)
            {
                ReleaseDMP(_releaseDMPS);
                return;
            }
            // Requests go out one at a time: the head is sent, and only its successful reply
            // removes it and recurses for the next, so this chain never has more than one register
            // request pending.
            var dmp = dmplist.ElementAt(0);
            EventHandler<AsyncEventWithDataArgs<object>> dmpregisterhandler = null;
            dmpregisterhandler = delegate(object s, AsyncEventWithDataArgs<object> e)
            {
                _settingViewModel.dmpRegsiterUpdate -= dmpregisterhandler;
                var data = e.Data as DMPRegisterResponse;
                if (data == null)
                {
                    _log.Err("DMPRegisterResponse response Fatal error!", this);
                    return;
                }
                // A failure stops the chain: the remaining registrations and every release are not
                // sent, and a failed save is reported; entries already registered stay updated in
                // the origin.
                if (e.Error != null || data.errorcode != 0)
                {
                    ErrorOrErrorcodeLog(e.Error, data.errorcode, "DMPRegister macaddress" + dmp.macAddr);
                    DmpRegisterError(data.errorcode, e.Error);
                    FireValueSaved(this, null, false);
                    return;
                }
                var mydmp = _dmplistoforgin.FindMatched(t => (t.macAddr == dmp.macAddr));
                if (mydmp != null)
                {
                    // Recording each success in the origin keeps it in step with the device, so a
                    // retry after a later failure sends only what still differs.
                    mydmp.registerFlag = dmp.registerFlag;
                }

                // Removing the head changes the list object passed in, which is _registerDMPS.
                dmplist.RemoveAt(0);
                RegisterDMP(dmplist);
            };
            _settingViewModel.dmpRegsiterUpdate += dmpregisterhandler;
            _settingViewModel.DMPRegister(dmp.macAddr);
        }

        //３－３）DMPにRegisterDMPを解除する。解除
        private void ReleaseDMP(List<DMPListGetResponse.DMP> dmplist)
        {
            // Once every release has succeeded, the view is rebuilt from the updated origin, the
            // PC row is disabled again and success is reported.
            if (dmplist.Count == 0)
            {
                CopyDataToUIBinding();
                SetPCMacItemDisable();
                FireValueSaved(this, null, true);
                return;
            }
            // Same one-at-a-time pattern as RegisterDMP; a failure stops the remaining releases.
            var dmp = dmplist.ElementAt(0);
            EventHandler<AsyncEventWithDataArgs<object>> dmpreleasehandler = null;
            dmpreleasehandler = delegate(object s, AsyncEventWithDataArgs<object> e)
            {
                _settingViewModel.dmpReleaseUpdate -= dmpreleasehandler;
                var data = e.Data as DMPReleaseResponse;
                if (data == null)
                {
                    _log.Err("DMPReleaseResponse response fatal error!", this);
                    return;
                }

                if (e.Error != null || data.errorcode != 0)
                {
                    ErrorOrErrorcodeLog(e.Error, data.errorcode, "DMPRelease macaddress" + dmp.macAddr);
                    DmpReleaseError(data.errorcode, e.Error);
                    FireValueSaved(this, null, false);
                    return;
                }

                var mydmp = _dmplistoforgin.FindMatched(t => (t.macAddr == dmp.macAddr));
                if (mydmp != null)
                {
                    // A released DMP is removed from the origin rather than having its flag
                    // changed, so the rebuilt view list no longer shows it.
                    _dmplistoforgin.Remove(mydmp);
                }
                dmplist.RemoveAt(0);
                ReleaseDMP(dmplist);
            };
            _settingViewModel.dmpReleaseUpdate += dmpreleasehandler;
            _settingViewModel.DMPRelease(dmp.macAddr);
        }
        #endregion
    }
}
