/*
 * Drives a device-settings sheet for the parental age rating and its password. Each view-model
 * request is asynchronous: the code subscribes a one-shot handler to a _settingViewModel event,
 * the handler removes itself when the first response arrives, and only then is the request issued.
 * Loading reads the stored rating and the stored password. The password button reads the password
 * and opens a set or change dialog, whose OK reads it again and checks the typed values before
 * writing. The rating button reads the password, asks for it in a confirm dialog when one is set,
 * then opens an age dialog bound to this same object, whose OK writes the rating. A stored
 * password of "0000" counts as none, and Control must be read before any rating response is
 * handled because it builds the age list.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Obrinix.Common;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.SettingMsgBoxDialog;
using System.Windows.Input;
using Obrinix.Common.Setting.WebApi;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Prism.Commands;

namespace Obrinix.Presentation.DeviceSettingPlugin.MailDSSheet
{
    /// <summary>
    /// 保護者による年齢規制の設定シート
    /// </summary>
    public class ParentalRatingSheet : SettingSheetBase
    {
        #region Property

        /// <summary>
        /// Lowest and highest age values that map to entries of _ageLimitTextArray; 19 - 4 + 1 = 16
        /// matches its 16 strings, so index 0 is age 4 and index 15 is age 19.
        /// </summary>
        private const int _minAgeLimit = 4;
        private const int _maxAgeLimit = 19;

        private UserControl _control = null;
        /// <summary>
        /// Text shown on the sheet for the current rating; replaced when the rating is read or
        /// successfully written.
        /// </summary>
        private string _ageLimitText = GetString.Inst["D_SET_DEV_10_06"]; //親の年齢規制
        private string _passWordButtonContent = GetString.Inst["D_SET_DEV_10_02"]; //暗証番号作成

        /// <summary>
        /// True when the stored password is neither null nor "0000"; drives PassWordButtonContent
        /// and decides which password dialog opens.
        /// </summary>
        private bool _isPSDSetted = false;
        /// <summary>
        /// Old password as typed by the user, or null when the first-time dialog is used;
        /// DoSetPSDAction compares it with the stored password before writing.
        /// </summary>
        private string _oldPSDuserinput = string.Empty;
        /// <summary>
        /// Rating value last read from the device, where 0 means no limit.
        /// </summary>
        private int _parentalRatingInfoOfOrgin = 0;

        /// <summary>
        /// Display strings for ages 4 to 19 in order, so index i stands for age i + 4; copied into
        /// _ageLimitCollection when Control is first built.
        /// </summary>
        private string[] _ageLimitTextArray =
            new string[]{
                GetString.Inst["D_SET_DEV_10_04_05"], 
                GetString.Inst["D_SET_DEV_10_04_06"], 
                GetString.Inst["D_SET_DEV_10_04_07"], 
                GetString.Inst["D_SET_DEV_10_04_08"], 
                GetString.Inst["D_SET_DEV_10_04_09"], 
                GetString.Inst["D_SET_DEV_10_04_10"],
                GetString.Inst["D_SET_DEV_10_04_11"], 
                GetString.Inst["D_SET_DEV_10_04_12"], 
                GetString.Inst["D_SET_DEV_10_04_13"], 
                GetString.Inst["D_SET_DEV_10_04_14"], 
                GetString.Inst["D_SET_DEV_10_04_15"], 
                GetString.Inst["D_SET_DEV_10_04_16"],
                GetString.Inst["D_SET_DEV_10_04_17"], 
                GetString.Inst["D_SET_DEV_10_04_18"], 
                GetString.Inst["D_SET_DEV_10_04_19"], 
                GetString.Inst["D_SET_DEV_10_04_20"]
            };

        /// <summary>
        /// Shared guard for both buttons: cleared when a password read is issued and set again when
        /// its response arrives, so clicks during a pending read are ignored.
        /// </summary>
        private bool _isPasswordSetBtnCanExecute = true;
        /// <summary>
        /// IsAgeLimit, IsAgeUnLimit and IsAgeSelectEnable are kept consistent by the IsAgeLimit
        /// setter.
        /// </summary>
        private bool _isAgeLimit = false;
        private bool _isAgeUnLimit = true;
        private string _ageLimitSelect = string.Empty;
        private bool _isAgeSelectEnable = true;

        /// <summary>
        /// Age dialog currently open, if any; closed after a successful write and used as the owner
        /// of rating error messages.
        /// </summary>
        private AgeControlChange _agechangewnd = null;

        /// <summary>
        /// Each open password dialog is kept with its OK handler, so the asynchronous handlers can
        /// parent messages to it, reset its flag and close it while it is shown modally.
        /// </summary>
        private ParentalControlVerifyWindow _parentalctrlverifywnd = null;
        private EventHandler<AsyncEventWithDataArgs<string>> _parentalctrlverifyhandler = null;
        private ParentalControlChangeWindow _parentalctrlchangewnd = null;
        private EventHandler<AsyncEventWithDataArgs<KeyValuePair<string, string>>> _parentalctrlchangehandler = null;
        private ParentalControlConfirmWindow _parentalctrlconfirmwnd = null;
        private EventHandler<AsyncEventWithDataArgs<string>> _parentalctrlconfirmhandler = null;
        #endregion

        #region Base member

        /// <summary>
        /// ID
        /// </summary>
        public override int Id
        {
            get { return (int)SheetCategoryId.EpgBroadcast_ParentalReating; }
        }

        /// <summary>
        /// 名称
        /// </summary>
        public override string Name
        {
            get { return GetString.Inst["D_SET_CMENU_01_15"]; }
        }

        /// <summary>
        /// ルートかどうか
        /// </summary>
        public override bool IsRoot
        {
            get { return false; }
        }

        /// <summary>
        /// 画面の取得
        /// </summary>
        public override UserControl Control
        {
            get
            {
                // Built on first access only; later reads return the same control and commands.
                if (_control == null)
                {
                    ParentalRatingUC control = new ParentalRatingUC();

                    //パスワード　作成・変更
                    this.PassWordSetButtonCmd = new RoutedCommand();
                    // The password button uses a routed command bound on the control, while the
                    // rating button uses a Prism DelegateCommand reached through the DataContext.
                    this.PassWordSetButtonCmdBinding = new CommandBinding(
                        PassWordSetButtonCmd,
                        PasswordSetExecute,
                        PasswordSetCanExecute);

                    //格付情報設定  
                    this.RatingInfoButtonCmd = new DelegateCommand(RatingInfoSetExecute, RatingInfoSetCanExecute);

                    //コマンドバインド設定
                    control.CommandBindings.Add(this.PassWordSetButtonCmdBinding);

                    this._control = control;
                    // The control's bindings resolve against this sheet, so property change
                    // notifications raised here update it.
                    this._control.DataContext = this;
                    // SelectAgeText and AgeOkBtnExecute index this collection, so it must exist
                    // before any rating response is handled.
                    _ageLimitCollection = new ObservableCollection<string>(_ageLimitTextArray);
                }

                return this._control;
            }
        }

        /// <summary>
        /// 年齢規制内容
        /// </summary>
        public string AgeLimitText
        {
            get { return _ageLimitText; }
            set
            {
                _ageLimitText = value;
                // Raises the change so updates made from the asynchronous response handlers reach
                // the sheet.
                this.OnPropertyChanged("AgeLimitText");
            }
        }

        /// <summary>
        /// パスワードのボタン
        /// </summary>
        public string PassWordButtonContent
        {
            // Recomputed from _isPSDSetted on each read: the D_SET_DEV_10_03 label when a password
            // exists, the D_SET_DEV_10_02 label otherwise.
            get
            {
                if (_isPSDSetted)
                {
                    _passWordButtonContent = GetString.Inst["D_SET_DEV_10_03"];
                }
                else
                {
                    _passWordButtonContent = GetString.Inst["D_SET_DEV_10_02"];
                }

                return _passWordButtonContent;
            }
        }

        /// <summary>
        /// Password-read continuation used by Load and the button handlers: records whether a real
        /// password is stored and refreshes the button text. A null value or "0000" counts as not
        /// set; the first argument is ignored.
        /// </summary>
        private void CheckIsPSDSetted(string str1, string psdGet)
        {
            if (psdGet != null && !psdGet.Equals("0000"))
            {
                _isPSDSetted = true;
            }
            else
            {
                _isPSDSetted = false;
            }

            this.OnPropertyChanged("PassWordButtonContent");
        }

        /// <summary>
        /// 表示
        /// </summary>
        public override void Load(bool isReload = false)
        {
            // A second call without isReload does nothing, so the device is queried once per sheet
            // unless a reload is requested.
            if (_isLoaded && !isReload)
            {
                return;
            }

            LoadParentalRatingInfo();

            _isLoaded = true;

            // Reads the stored password only to update the button label; isNeedErrorShow is false,
            // so a failed read is logged without a message box.
            GetPSDAndThenDoAction(string.Empty, CheckIsPSDSetted, false);
        }

        /// <summary>
        /// Reads the current rating from the device and fills IsAgeLimit, AgeLimitSelect and
        /// AgeLimitText from it; used on load and each time the age dialog opens.
        /// </summary>
        private void LoadParentalRatingInfo()
        {
            EventHandler<AsyncEventWithDataArgs<object>> ratinghandler = null;
            ratinghandler = delegate(object s, AsyncEventWithDataArgs<object> e)
            {

                // Detaches first so the handler runs for one response only, even when that
                // response is then discarded.
                this._settingViewModel.parentalratinginfogetUpdate -= ratinghandler;

                var response = e.Data as ParentalRatingInfoGetResponse;
                if (response == null)
                {
                    return;
                }

                // On failure the sheet text is cleared while the stored value and the selection
                // keep their previous values.
                if (e.Error != null || response.errorcode != 0)
                {
                    
                    ErrorOrErrorcodeLog(e.Error, response.errorcode, "ParentalRatingInfoGet");
                    AgeLimitText = string.Empty;

                    return;
                }

                _parentalRatingInfoOfOrgin = response.parentalRatingInfo;
                // A rating of 0 means no limit; any other value turns the limit on, which also
                // enables the age selection.
                IsAgeLimit = _parentalRatingInfoOfOrgin == 0 ? false : true;
                // For 0 the selection gets the first list entry, so the combo box has an entry to
                // show, while the sheet text gets the unlimited label; for 12 both get index 8.
                AgeLimitSelect = SelectAgeText(response.parentalRatingInfo, true);
                AgeLimitText = SelectAgeText(response.parentalRatingInfo, false);

            };
            this._settingViewModel.parentalratinginfogetUpdate += ratinghandler;

            this._settingViewModel.ParentalRatingInfoGet();
        }

        /// <summary>
        /// Maps a rating value to display text. 0 gives the first list entry when isSelect is true;
        /// 4 to 19 give index value - 4 (12 gives index 8); above 19 gives the last entry, index
        /// 15; anything else, including 0 for the sheet text, 1 to 3 and negatives, gives the
        /// D_SET_DEV_10_06 text.
        /// </summary>
        private string SelectAgeText(int agelimit, bool isSelect)
        {
            string unlimittext = GetString.Inst["D_SET_DEV_10_06"];

            if (agelimit == 0 && isSelect != false)
            {
                unlimittext = _ageLimitCollection.ElementAt<string>(0);
            }
            else if (agelimit >= _minAgeLimit && agelimit <= _maxAgeLimit)
            {
                unlimittext = _ageLimitCollection.ElementAt<string>(agelimit - _minAgeLimit);
            }
            else if (agelimit > _maxAgeLimit)
            {
                unlimittext = _ageLimitCollection.ElementAt<string>(_maxAgeLimit - _minAgeLimit);
            }

            return unlimittext;
        }

        /// <summary>
        /// 保存
        /// </summary>
        public override void Save(bool isSave = true)
        {
        }
        #endregion

        #region Password

        /// <summary>
        /// 親パスワードのセット
        /// </summary>
        /// <param name="strNewPSD"></param>
        /// <param name="strOldPSD"></param>
        private void DoSetPSDAction(string strNewPSD, string strOldPSD)
        {
            // Runs after the stored password is read: strOldPSD is the stored value and strNewPSD
            // the typed new one. A typed old password must match the stored one; the first-time
            // dialog leaves _oldPSDuserinput null, which skips this check.
            if (_oldPSDuserinput != null && !strOldPSD.Equals(_oldPSDuserinput))
            {
                SettingMsgBox.Show(
                    string.Format(GetString.Inst["E_SET_DEV_03_10_09"], MessageConst.VBCRLF),
                       string.Empty,
                       SettingMsgBoxBtn.BtnInfomationOK,
                       SettingMsgBoxImg.ImgInfomation,
                       GetOwnerWndOfPassword(),
                       0);

                // Each rejection resets the dialog flags and leaves the dialog open for another
                // attempt.
                RecoverWndFlag();
                return;
            }

            // An empty new password is rejected before any request is sent.
            if (strNewPSD == string.Empty)
            {
                SettingMsgBox.Show(
                    string.Format(GetString.Inst["E_SET_DEV_03_10_10"], MessageConst.VBCRLF),
                       string.Empty,
                       SettingMsgBoxBtn.BtnInfomationOK,
                       SettingMsgBoxImg.ImgInfomation,
                       GetOwnerWndOfPassword(),
                       0);

                RecoverWndFlag();
                return;
            }

            // A new password equal to the stored one is rejected as well, with its own message.
            if (strNewPSD.Equals(strOldPSD))
            {
                SettingMsgBox.Show(
                    string.Format(GetString.Inst["E_SET_DEV_03_08_03"], MessageConst.VBCRLF),
                       string.Empty,
                       SettingMsgBoxBtn.BtnInfomationOK,
                       SettingMsgBoxImg.ImgInfomation,
                       GetOwnerWndOfPassword(),
                       0);

                RecoverWndFlag();
                return;
            }

            // The write sends the stored password as the old one; the typed old password was only
            // compared above.
            EventHandler<AsyncEventWithDataArgs<object>> handler = null;
            handler = delegate(object s, AsyncEventWithDataArgs<object> e)
            {

                this._settingViewModel.parentalratingpasswordsetUpdate -= handler;

                var response = e.Data as ParentalRatingPasswordSetResponse;
                if (response == null)
                {
                    return;
                }

                // Flags are reset on both success and failure once a usable response arrives.
                RecoverWndFlag();

                if (e.Error != null || response.errorcode != 0)
                {
                    PSDSetError(response.errorcode, e.Error);

                    return;
                }

                // Writing "0000" puts the sheet back in the no-password state, matching
                // CheckIsPSDSetted.
                if (strNewPSD == "0000")
                {
                    _isPSDSetted = false;
                }
                else
                {
                    _isPSDSetted = true;
                }

                this.OnPropertyChanged("PassWordButtonContent");

                // Only a successful write closes the password dialogs.
                ClosePasswordSelectWnd();

            };
            this._settingViewModel.parentalratingpasswordsetUpdate += handler;

            this._settingViewModel.ParentalRatingPasswordSet(strOldPSD, strNewPSD);
        }

        /// <summary>
        /// Shows the error for a failed password request. A transport exception takes precedence
        /// over the code; codes 301 to 304 and 309 each have their own information message, and
        /// every other code shows EAS_ERR_008 formatted with the number and an error icon. The box
        /// is parented to an open password dialog when there is one.
        /// </summary>
        private void PSDSetError(int errorcode, Exception e)
        {
            string erroMessage = string.Empty;
            SettingMsgBoxImg errokind = SettingMsgBoxImg.ImgInfomation;

            if (e != null)
            {
                erroMessage = string.Format(GetString.Inst["E_SET_INIT_02_02"], MessageConst.VBCRLF);
            }
            else
            {
                switch (errorcode)
                {
                    case 301:
                        erroMessage = string.Format(GetString.Inst["EAS_ERR_002"], MessageConst.VBCRLF);
                        
                        break;

                    case 302:
                        erroMessage = string.Format(GetString.Inst["EAS_ERR_003"], MessageConst.VBCRLF);
                        
                        break;

                    case 303:
                        erroMessage = string.Format(GetString.Inst["EAS_ERR_004"], MessageConst.VBCRLF);

                        break;

                    case 304:
                        erroMessage = string.Format(GetString.Inst["EAS_ERR_005"], MessageConst.VBCRLF);
                        
                        break;

                    case 309:
                        erroMessage = string.Format(GetString.Inst["EAS_ERR_006"], MessageConst.VBCRLF);

                        break;

                    case 305:
                    case 306:
                    case 307:
                    case 308:
                    case 450:
                    case 451:
                    default:
                        erroMessage = string.Format(GetString.Inst["EAS_ERR_008"], errorcode.ToString());
                        errokind = SettingMsgBoxImg.ImgError;
                        break;
                }
            }

            SettingMsgBox.Show(
            erroMessage,
            string.Empty,
            SettingMsgBoxBtn.BtnInfomationOK,
            errokind,
            GetOwnerWndOfPassword(),
            0);
        }

        /// <summary>
        /// パスワードのセット
        /// </summary>
        /// <param name="oldPassword"></param>
        /// <param name="newPassword"></param>
        private void SetNewPSD(string oldPassword, string newPassword)
        {
            // Kept for DoSetPSDAction, which runs later from the password-read response, so the
            // check uses the device's current stored value.
            _oldPSDuserinput = oldPassword;

            GetPSDAndThenDoAction(newPassword, DoSetPSDAction, true);
        }
        #endregion

        #region Password

        /// <summary>
        /// パスワード変更コマンド
        /// </summary>
        public RoutedCommand PassWordSetButtonCmd { get; set; }

        /// <summary>
        /// パスワードコマンドバインド
        /// </summary>
        public CommandBinding PassWordSetButtonCmdBinding { get; set; }

        /// <summary>
        /// Handles the password button: reads the stored password and, when the response arrives,
        /// opens the dialog that fits whether one is already set.
        /// </summary>
        private void PasswordSetExecute(object sender, ExecutedRoutedEventArgs e)
        {
            // Ignored while an earlier password read is still pending.
            if (!_isPasswordSetBtnCanExecute)
            {
                return;
            }

            EventHandler<AsyncEventWithDataArgs<object>> handler = null;
            handler = delegate(object s, AsyncEventWithDataArgs<object> ee)
            {
                // Re-enables both buttons as soon as any response arrives, before the null check.
                _isPasswordSetBtnCanExecute = true;

                this._settingViewModel.parentalratingpasswordgetUpdate -= handler;

                var response = ee.Data as ParentalRatingPasswordGetResponse;
                if (response == null)
                {
                    return;
                }

                RecoverWndFlag();

                if (ee.Error != null || response.errorcode != 0)
                {
                    PSDSetError(response.errorcode, ee.Error);
                    
                    return;
                }

                // Refreshes the label and _isPSDSetted from the value just read, so the dialog
                // choice below uses it.
                CheckIsPSDSetted(string.Empty, response.password);

                ShowPSDSelectWnd(_isPSDSetted);

            }; this._settingViewModel.parentalratingpasswordgetUpdate += handler;

            this._settingViewModel.ParentalRatingPasswordGet();

            // Cleared after the request is issued; the response handler sets it back.
            _isPasswordSetBtnCanExecute = false;
        }

        /// <summary>
        /// Opens the first-time dialog when no password is stored and the change dialog otherwise,
        /// both modal and owned by the sheet's window. Each OK passes the typed values to
        /// SetNewPSD; the first-time dialog passes null as the old password.
        /// </summary>
        private void ShowPSDSelectWnd(bool ispasswordsetted)
        { 
            if (!ispasswordsetted)
            {
                ParentalControlVerifyWindow wnd = new ParentalControlVerifyWindow();
                EventHandler<AsyncEventWithDataArgs<string>> he = delegate(object s, AsyncEventWithDataArgs<string> ee)
                {
                    this.SetNewPSD(null, ee.Data);
                };
                wnd.OkEvent += he;
                wnd.Owner = Window.GetWindow(_control);
                _parentalctrlverifywnd = wnd;
                _parentalctrlverifyhandler = he;
                wnd.ShowDialog();
            }
            else
            {
                ParentalControlChangeWindow wnd = new ParentalControlChangeWindow();
                EventHandler<AsyncEventWithDataArgs<KeyValuePair<string, string>>> he =
                    delegate(object s, AsyncEventWithDataArgs<KeyValuePair<string, string>> ee)
                    {
                        // Key carries the old password typed by the user and Value the new one.
                        this.SetNewPSD(ee.Data.Key, ee.Data.Value);
                    };
                wnd.OkEvent += he;
                wnd.Owner = Window.GetWindow(_control);
                _parentalctrlchangewnd = wnd;
                _parentalctrlchangehandler = he;
                wnd.ShowDialog();
            }
        }

        /// <summary>
        /// Sets IsOkSave back to true on every password dialog still referenced; called on error
        /// and rejection paths, where the dialog stays open, and on success before closing.
        /// </summary>
        private void RecoverWndFlag()
        { 
            if(_parentalctrlchangewnd != null)
            {
                _parentalctrlchangewnd.IsOkSave = true;
            }

            if(_parentalctrlverifywnd != null)
            {
                _parentalctrlverifywnd.IsOkSave = true;
            }

            if (_parentalctrlconfirmwnd != null)
            {
                _parentalctrlconfirmwnd.IsOkSave = true;
            }
        }

        /// <summary>
        /// Detaches the OK handlers, closes the open password dialogs and forgets them, so later
        /// owner lookups fall back to the sheet's window.
        /// </summary>
        private void ClosePasswordSelectWnd()
        {
            if (_parentalctrlchangewnd != null)
            {
                _parentalctrlchangewnd.IsOkSave = true;
                _parentalctrlchangewnd.OkEvent -= _parentalctrlchangehandler;
                _parentalctrlchangewnd.Close();
                _parentalctrlchangewnd = null;
            }

            if (_parentalctrlverifywnd != null)
            {
                _parentalctrlverifywnd.IsOkSave = true;
                _parentalctrlverifywnd.OkEvent -= _parentalctrlverifyhandler;
                _parentalctrlverifywnd.Close();
                _parentalctrlverifywnd = null;
            }

            if (_parentalctrlconfirmwnd != null)
            {
                _parentalctrlconfirmwnd.IsOkSave = true;
                _parentalctrlconfirmwnd.OkEvent -= _parentalctrlverifyhandler;
                _parentalctrlconfirmwnd.Close();
                _parentalctrlconfirmwnd = null;
            }
        }

        /// <summary>
        /// Closes and forgets the age dialog after a successful rating write.
        /// </summary>
        private void CloseAgeChangeWnd()
        {
            if(_agechangewnd != null)
            {
                _agechangewnd.Close();
                _agechangewnd = null;
            }
        }

        /// <summary>
        /// Chooses the parent for password messages: the first loaded dialog among change, verify
        /// and confirm, in that order, otherwise the sheet's owner window.
        /// </summary>
        private Window GetOwnerWndOfPassword()
        {
            Window ownerwnd = null;

            if(_parentalctrlchangewnd!= null  && _parentalctrlchangewnd.IsLoaded)
            {
                ownerwnd = _parentalctrlchangewnd;
            }
            else if (_parentalctrlverifywnd != null && _parentalctrlverifywnd.IsLoaded)
            {
                ownerwnd = _parentalctrlverifywnd;
            }
            else if (_parentalctrlconfirmwnd != null && _parentalctrlconfirmwnd.IsLoaded)
            {
                ownerwnd = _parentalctrlconfirmwnd;
            }
            else
            {
                ownerwnd = _ownerWnd;
            }

            return ownerwnd;
        }

        private void PasswordSetCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Always enabled; repeat clicks are filtered by _isPasswordSetBtnCanExecute inside the
            // execute handler.
            e.CanExecute = true;
        }

        #endregion

        #region Age and AgeRating

        /// <summary>
        /// 格付情報変更コマンド
        /// </summary>
        public DelegateCommand RatingInfoButtonCmd { get; set; }

        /// <summary>
        /// 格付情報コマンドバインド
        /// </summary>
        public CommandBinding RatingInfoCmdBinding { get; set; }

        /// <summary>
        /// 年齢制限が有効かどうか
        /// </summary>
        public bool IsAgeLimit
        {
            get
            {
                return _isAgeLimit;
            }
            set
            {
                _isAgeLimit = value;
                this.OnPropertyChanged("IsAgeLimit");

                // Keeps IsAgeUnLimit as the opposite value and enables the age selection only
                // while a limit is on.
                IsAgeUnLimit = !value;
                IsAgeSelectEnable = value;
            }
        }

        /// <summary>
        /// 年齢制限が無効かどうか
        /// </summary>
        public bool IsAgeUnLimit
        {
            get
            {
                return _isAgeUnLimit;
            }
            set
            {
                _isAgeUnLimit = value;

                this.OnPropertyChanged("IsAgeUnLimit");
            }
        }

        /// <summary>
        /// 選択された年齢
        /// </summary>
        public string AgeLimitSelect
        {
            get
            {
                return _ageLimitSelect;
            }
            set
            {
                _ageLimitSelect = value;

                this.OnPropertyChanged("AgeLimitSelect");
            }
        }

        /// <summary>
        /// 年齢制限コンボボックス利用可否
        /// </summary>
        public bool IsAgeSelectEnable
        {
            get
            {
                return _isAgeSelectEnable;
            }
            set
            {
                _isAgeSelectEnable = value;

                this.OnPropertyChanged("IsAgeSelectEnable");
            }
        }

        private ObservableCollection<string> _ageLimitCollection;

        /// <summary>
        /// 年齢制限値の一覧
        /// </summary>
        public ObservableCollection<string> AgeLimitCollection
        {
            // Built in Control from _ageLimitTextArray; the setter raises no change notification.
            get { return _ageLimitCollection; }
            set { _ageLimitCollection = value; }
        }

        /// <summary>
        /// Continuation run after a successful password read: the first argument is the value
        /// passed to GetPSDAndThenDoAction, the second the stored password.
        /// </summary>
        private delegate void PasswordGetNextAction(string passwordVerfiy, string passwordGet);

        /// <summary>
        /// Continuation for the confirm dialog: opens the age dialog only when the typed password
        /// equals the stored one, closing the password dialogs first; otherwise shows the mismatch
        /// message and leaves the confirm dialog open.
        /// </summary>
        private void ShowAgeWnd(string passwordVerfiy, string passwordGet)
        {
            if (passwordGet != null && passwordGet.Equals(passwordVerfiy))
            {
                ClosePasswordSelectWnd();

                ShowAgeWnd();
            }
            else
            {
                SettingMsgBox.Show(
                    string.Format(GetString.Inst["E_SET_DEV_03_10_09"], MessageConst.VBCRLF),
                       string.Empty,
                       SettingMsgBoxBtn.BtnInfomationOK,
                       SettingMsgBoxImg.ImgInfomation,
                       GetOwnerWndOfPassword(),
                       0);

                RecoverWndFlag();
            }
        }

        /// <summary>
        /// Reads the stored password and, when the read succeeds, updates _isPSDSetted and calls
        /// action with pw and the stored value. On failure the error is logged, shown only when
        /// isNeedErrorShow is true, and the dialog flags are reset; a response of another type ends
        /// the flow without a message.
        /// </summary>
        private void GetPSDAndThenDoAction(string pw, PasswordGetNextAction action, bool isNeedErrorShow)
        {
            EventHandler<AsyncEventWithDataArgs<object>> passwordhandler = null;
            passwordhandler = delegate(object s, AsyncEventWithDataArgs<object> e)
            {
                // Any response re-enables the buttons, even one the handler then discards.
                _isPasswordSetBtnCanExecute = true;

                this._settingViewModel.parentalratingpasswordgetUpdate -= passwordhandler;

                var response = e.Data as ParentalRatingPasswordGetResponse;
                if (response == null)
                {
                    return;
                }

                if (e.Error != null || response.errorcode != 0)
                {
                    ErrorOrErrorcodeLog(e.Error, response.errorcode, "ParentalRatingPasswordGetResponse");

                    if (isNeedErrorShow)
                    {
                        PSDSetError(response.errorcode, e.Error);
                    }

                    RecoverWndFlag();

                    return;
                }

                CheckIsPSDSetted(string.Empty, response.password);

                action(pw, response.password);

            }; this._settingViewModel.parentalratingpasswordgetUpdate += passwordhandler;

            this._settingViewModel.ParentalRatingPasswordGet();

            // Disables the buttons until the response handler runs.
            _isPasswordSetBtnCanExecute = false;
        }

        /// <summary>
        /// Asks for the current password before the age dialog. Empty input is ignored; otherwise
        /// it is kept as the typed old password and checked against a freshly read stored password
        /// by ShowAgeWnd(string, string).
        /// </summary>
        private void ShowConfimWnd()
        {
            ParentalControlConfirmWindow wnd = new ParentalControlConfirmWindow();
            EventHandler<AsyncEventWithDataArgs<string>> he = delegate(object ss, AsyncEventWithDataArgs<string> e)
            {
                if (e.Data.Length > 0)
                {
                    _oldPSDuserinput = e.Data;
                    GetPSDAndThenDoAction(e.Data, ShowAgeWnd, true); 
                }
            };
            wnd.OkEvent += he;
            wnd.Owner = Window.GetWindow(_control);
            _parentalctrlconfirmwnd = wnd;
            _parentalctrlconfirmhandler = he;
            wnd.ShowDialog();
        }

        /// <summary>
        /// Continuation for the rating button: with a real stored password (not null and not
        /// "0000") the user must confirm it first, otherwise the age dialog opens directly. The
        /// first argument is unused.
        /// </summary>
        private void ShowPSDConfirmWnd(string str, string pw)
        {
            bool ispsdsetted = false;

            if (pw != null && !pw.Equals("0000"))
            {
                ispsdsetted = true;
            }

            if (ispsdsetted)
            {
                ShowConfimWnd();
            }
            else
            {
                ShowAgeWnd();
            }           
        }

        /// <summary>
        /// Opens the modal age dialog with this sheet as its DataContext, so the dialog edits
        /// IsAgeLimit and AgeLimitSelect directly. The rating is read again first; that read is
        /// asynchronous and may update those properties after the dialog appears.
        /// </summary>
        private void ShowAgeWnd()
        {
            this.LoadParentalRatingInfo();

            AgeControlChange wnd = new AgeControlChange();
            // A new command and binding are created for each dialog, replacing the previous
            // instances held by the properties.
            this.AgeOkBtnCommand = new RoutedCommand();
            this.AgeOkBtnCmdBinding = new CommandBinding(
                AgeOkBtnCommand,
                AgeOkBtnExecute,
                AgeOkBtnCanExecute);
            wnd.CommandBindings.Add(this.AgeOkBtnCmdBinding);
            wnd.DataContext = this;
            wnd.Owner = Window.GetWindow(_control);

            _agechangewnd = wnd;
            wnd.ShowDialog();
        }

        /// <summary>
        /// Handles the rating button; returns at once while a password read is pending.
        /// </summary>
        private void RatingInfoSetExecute()
        {
            if (!_isPasswordSetBtnCanExecute)
            {
                return;
            }

            // The password is read first so ShowPSDConfirmWnd can decide whether confirmation is
            // needed.
            GetPSDAndThenDoAction(string.Empty, ShowPSDConfirmWnd, true);
        }

        private bool RatingInfoSetCanExecute()
        {
            return true;
        }

        /// <summary>
        /// 年齢変更コマンド
        /// </summary>
        public RoutedCommand AgeOkBtnCommand { get; set; }

        /// <summary>
        /// 年齢変更コマンドバインド
        /// </summary>
        public CommandBinding AgeOkBtnCmdBinding { get; set; }

        /// <summary>
        /// 年齢変更実行
        /// </summary>
        private void AgeOkBtnExecute(object sender, ExecutedRoutedEventArgs e)
        {
            // 0 is sent for no limit. With a limit, the selected text's list index is turned back
            // into an age: index 8 gives 8 + 4 = 12, and text not found in the list gives -1 + 4 =
            // 3.
            int parentalratinginfo = 0;
            if (IsAgeLimit)
            {
                parentalratinginfo = _ageLimitCollection.IndexOf(AgeLimitSelect) + _minAgeLimit;
            }

            EventHandler<AsyncEventWithDataArgs<object>> handler = null;
            handler = delegate(object s, AsyncEventWithDataArgs<object> ee)
            {
                this._settingViewModel.parentalratinginfosetUpdate -= handler;

                var response = ee.Data as ParentalRatingInfoSetResponse;
                if (response == null)
                {
                    return;
                }

                // On failure the age dialog stays open and the sheet text is unchanged.
                if (ee.Error != null || response.errorcode != 0)
                {
                    ParentalRatingInfoSetError(response.errorcode, ee.Error);

                    return;
                }

                // On success the sheet text follows what was sent, without another read;
                // _parentalRatingInfoOfOrgin is not updated here.
                if (IsAgeLimit)
                {
                    AgeLimitText = AgeLimitSelect.ToString();
                }
                else
                {
                    AgeLimitText = GetString.Inst["D_SET_DEV_10_06"];
                }

                CloseAgeChangeWnd();

            };
            this._settingViewModel.parentalratinginfosetUpdate += handler;

            this._settingViewModel.ParentalRatingInfoSet(parentalratinginfo);
        }

        /// <summary>
        /// Same code-to-message mapping as PSDSetError, with code 450 reaching the default branch;
        /// the message is parented to the age dialog.
        /// </summary>
        private void ParentalRatingInfoSetError(int errorcode, Exception e)
        {
            string erroMessage = string.Empty;
            SettingMsgBoxImg errokind = SettingMsgBoxImg.ImgInfomation;

            if (e != null)
            {
                erroMessage = string.Format(GetString.Inst["E_SET_INIT_02_02"], MessageConst.VBCRLF);
            }
            else
            {
                switch (errorcode)
                {
                    case 301:
                        erroMessage = string.Format(GetString.Inst["EAS_ERR_002"], MessageConst.VBCRLF);

                        break;

                    case 302:
                        erroMessage = string.Format(GetString.Inst["EAS_ERR_003"], MessageConst.VBCRLF);

                        break;

                    case 303:
                        erroMessage = string.Format(GetString.Inst["EAS_ERR_004"], MessageConst.VBCRLF);

                        break;

                    case 304:
                        erroMessage = string.Format(GetString.Inst["EAS_ERR_005"], MessageConst.VBCRLF);

                        break;

                    case 309:
                        erroMessage = string.Format(GetString.Inst["EAS_ERR_006"], MessageConst.VBCRLF);

                        break;

                    case 305:
                    case 306:
                    case 307:
                    case 308:
                    case 451:
                    default:
                        erroMessage = string.Format(GetString.Inst["EAS_ERR_008"], errorcode.ToString());
                        errokind = SettingMsgBoxImg.ImgError;
                        break;
                }
            }

            SettingMsgBox.Show(
            erroMessage,
            string.Empty,
            SettingMsgBoxBtn.BtnInfomationOK,
            errokind,
            _agechangewnd,
            0);
        }

        /// <summary>
        /// 年齢変更の利用可否
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AgeOkBtnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Always enabled; the dialog's OK writes whatever the bound properties hold.
            e.CanExecute = true;
        }
        #endregion
    }
}
