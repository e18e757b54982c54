/*
 * Provides the message menu: a root sheet with no settings of its own, and a mail sheet that reads
 * mails from the device and deletes them. Load starts MailListGet, which requests the mail list
 * and then passes a copy of it to MailInfoGet. MailInfoGet fetches each mail's details one request
 * at a time and appends each result to MailCollection. Deletion is chained the same way, one
 * MailDelete per selected mail. Every request uses a handler that removes itself from the view
 * model's event when it fires, so each response is handled once. Any HTTP error or nonzero
 * errorcode shows a message and stops the chain.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Obrinix.Common;
using Obrinix.Common.Setting.WebApi;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.SettingMsgBoxDialog;

namespace Obrinix.Presentation.DeviceSettingPlugin.MessageSheet
{
    /// <summary>
    /// Root entry of the message menu; Load and Save do nothing, and its only job is to name the
    /// two sheets beneath it.
    /// </summary>
    public class MessageBodySheet : SettingSheetBase
    {
        private UserControl _control;
        public override int Id
        {
            get { return (int)SheetCategoryId.Message_Body; }
        }

        public override string Name
        {
            get { return GetString.GetResourceFromResourceDictionary("D_SET_CMENU_01_16"); }
        }

        public override bool IsRoot
        {
            get { return true; }
        }

        public override UserControl Control
        {
            get { return _control; }
        }

        public override void Save(bool isSave = true)
        {
        }

        public override void Load(bool isReload = false)
        {
        }

        public override Type[] GetChildTypes()
        {
            return new Type[] { typeof(MailSheet), typeof(CsBoardSheet) };
        }
    }

    // mail設定画面のロジック
    public class MailSheet : SettingSheetBase
    {
        private UserControl _control;
        /// <summary>
        /// Starts non-null and is cleared in place on reload rather than replaced, so the list
        /// bound to it keeps the same instance.
        /// </summary>
        private ObservableCollection<MailInfoGetResponse.Mail> _mailCollection = new ObservableCollection<MailInfoGetResponse.Mail>();
        private MailInfoGetResponse.Mail _selectitem;
        private string _mailMsg = string.Empty;

        public override int Id
        {
            get { return (int)SheetCategoryId.Message_Mail; }
        }

        public override string Name
        {
            get { return GetString.GetResourceFromResourceDictionary("D_SET_CMENU_01_17"); }
        }

        public override bool IsRoot
        {
            get { return false; }
        }

        public override UserControl Control
        {
            get
            {
                // The control is built only on first access; later calls return the same instance
                // with the same command bindings.
                if (_control == null)
                {
                    _control = new MailUC();
                    MailDeleteBtnCmd = new RoutedCommand();
                    MailDeleteBtnCmdBinding = new CommandBinding(MailDeleteBtnCmd,
                                                        MailDeleteBtnExecute,
                                                        MailDeleteBtnCacnExecute);
                    CheckBoxCmd = new RoutedCommand();
                    CheckBoxCmdBinding = new CommandBinding(CheckBoxCmd,
                                                        CheckBoxCmdBinding_Executed,
                                                        CheckBoxCmdBinding_CanExecute);
                    // Bindings are added to the control itself, so routed commands raised inside
                    // MailUC reach these handlers.
                    _control.CommandBindings.Add(MailDeleteBtnCmdBinding);
                    _control.CommandBindings.Add(CheckBoxCmdBinding);

                    // The control's bindings resolve against this sheet's properties and commands.
                    _control.DataContext = this;
                }
                return _control;
            }
        }

        /// <summary>
        /// Deletions are sent to the device as soon as they are requested, so there is nothing left
        /// to store here.
        /// </summary>
        public override void Save(bool isSave = true)
        {
        }

        public ObservableCollection<MailInfoGetResponse.Mail> MailCollection
        {
            get { return _mailCollection; }
            // Replacing the collection raises a change notification so a bound list switches to
            // the new instance.
            set
            {
                _mailCollection = value;
                OnPropertyChanged("MailCollection");
            }
        }

        /// <summary>
        /// MailListGetのレスポンステストデータ セットする場合は以下の表をベースにセットすること
        /// errorcode =0 (正常) mailcount = 3 履歴0:cardid  = TEST_12345678901_1
        ///                                                                 履歴1:cardid  = TEST_CSE123456789_0 
        ///                                                                 履歴2:cardid  = TEST_CSE12345678901
        /// errorCode = 301(BCAS_IO_ERROR) ,　mailcount = 0
        /// errorCode = 302(BCAS_COMMON_ERROR) ,　mailcount = 0　　　　　　　　　　　
        /// errorCode = 303(BCAS_EEPROM_ERROR), 　mailcount = 0
        /// errorCode = 304(BCAS_INTERNAL_ERROR) , 　mailcount = 0　　　　　　　　　　 
        /// errorCode = 309(BCAS_UNCONNECT_ERROR), 　mailcount = 0
        /// </summary>        
        private void TestDataForMailList(ref MailListGetResponse res)
        {
        }

        /// <summary>
        /// MailInfoGetのレスポンステストデータ
        /// 以下の表をベースにセットすること
        /// ※注意：両方ともエラーのセットをしないこと
        /// errcode =0 (正常) as below
        /// mail履歴0 : cardid  = TEST_12345678901_1 textが入る
        /// mail履歴1 : cardid  = TEST_CSE123456789_0 textが入る
        /// mail履歴2 : cardid  = TEST_CSE12345678901　textが入る
        ///   
        /// errorCode = 301(BCAS_IO_ERROR)
        /// errorCode = 302(BCAS_COMMON_ERROR)　　　　　　　　　　　
        /// errorCode = 303(BCAS_EEPROM_ERROR)
        /// errorCode = 304(BCAS_INTERNAL_ERROR) 　　　　　　　　　　
        /// errorCode = 309(BCAS_UNCONNECT_ERROR)
        /// </summary>        
        private void TestDataForMailInfo(ref MailInfoGetResponse res)
        {
        }

        private void MailListGet()
        {
            // Declared as null first so the lambda can refer to itself and unsubscribe.
            EventHandler<AsyncEventWithDataArgs<Object>> maillistgetHandler = null;
            // Removes itself before doing anything else, so a later MailListGetUpdate does not run
            // this handler again.
            maillistgetHandler = (s, e) =>
            {
                // ハンドラを解除
                _settingViewModel.MailListGetUpdate -= maillistgetHandler;

                // 制御情報取得レスポンス
                MailListGetResponse maillist = e.Data as MailListGetResponse;
                // Data that is not a MailListGetResponse ends the load quietly, without a message.
                if (maillist == null)
                {
                    return;
                }

                maillist.errorcode = TestErrorCode(maillist.errorcode);
                TestDataForMailList(ref maillist);
                // キャンセルを確認する
                if (e.Error != null)
                {
                    // A transport error shows the generic communication message whatever errorcode
                    // holds. It is checked only after the null test, so an error with no response
                    // object shows nothing.
                    MailListOrInfoGetError(maillist.errorcode, true);
                    return;
                }

                // Card errors such as 301 get their own message, and no mails are fetched.
                if (maillist.errorcode != 0)
                {
                    MailListOrInfoGetError(maillist.errorcode, false);
                    return;
                }

                if (maillist.mail != null)
                {
                    // A copy is passed because MailInfoGet removes entries as it goes, which
                    // leaves maillist.mail intact for the logging loop below.
                    List<MailListGetResponse.Mail> newmaillist = new List<MailListGetResponse.Mail>(maillist.mail);
                    // Emptied before refilling so a reload does not add the same mails twice.
                    _mailCollection.Clear();
                    MailInfoGet(newmaillist);
                    _log.Info("MailListGet:e.data.mail count=" + maillist.mail.Count().ToString(), this);

                    foreach (MailListGetResponse.Mail mailtemp in maillist.mail)
                    {
                        string strInfo = "mail:date=" + mailtemp.date + " readFlag=" + mailtemp.readFlag.ToString() + " messageId=" + mailtemp.messageId.ToString();
                        _log.Info(strInfo, this);
                    }
                }
                else
                {
                    _log.Info("MailListGet:e.data.mail = null", this);
                }
            };

            // 当前ページのイベントを登録
            _settingViewModel.MailListGetUpdate += maillistgetHandler;

            // we read the information from the device
            _settingViewModel.MailListGet();
        }

        /// <summary>
        /// Turns a failure into a message box. Codes 301, 302, 303, 304 and 309 each map to their
        /// own text with an info icon, and any other code gets a general text with the code filled
        /// in and an error icon; for example, 305 shows EAS_ERR_008 formatted with "305". When
        /// httperror is true the code is ignored.
        /// </summary>
        private void MailListOrInfoGetError(int errorcode, bool httperror = false)
        {
            string strshowtext = string.Empty;
            SettingMsgBoxImg mbi = SettingMsgBoxImg.Info;

            if (httperror)
            {
                // The "\r\n" argument fills a placeholder in the resource text, splitting the
                // message over lines.
                strshowtext = string.Format(GetString.GetResourceFromResourceDictionary("E_SET_INIT_02_02"), "\r\n");
            }
            else
            {
                switch (errorcode)
                {
                    case 301:
                        strshowtext = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_002"), "\r\n");
                        break;

                    case 302:
                        strshowtext = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_003"), "\r\n");
                        break;

                    case 303:
                        strshowtext = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_004"), "\r\n");
                        break;

                    case 304:
                        strshowtext = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_005"), "\r\n");
                        break;

                    case 309:
                        strshowtext = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_006"), "\r\n");
                        break;

                    default:
                        strshowtext = string.Format(GetString.GetResourceFromResourceDictionary("EAS_ERR_008"), errorcode.ToString());
                        mbi = SettingMsgBoxImg.Error;
                        break;
                }
            }

            SettingMsgBox.Show(strshowtext,
                                   string.Empty,
                                   SettingMsgBoxBtn.OK,
                                   mbi,
                                   _ownerWnd);
        }

        /// <summary>
        /// Fetches the first mail's details; the response handler removes that mail from the list
        /// and calls this method again with what remains. The requests are therefore strictly one
        /// after another, and an empty list ends the chain. With three mails the collection grows
        /// to 1, then 2, then 3 entries.
        /// </summary>
        private void MailInfoGet(List<MailListGetResponse.Mail> maillist)
        {
            if (maillist == null || maillist.Count() == 0)
            {
                return;
            }

            // Kept in a local so the handler removes and logs the same entry this request was made
            // for.
            MailListGetResponse.Mail itemtemp = maillist.ElementAt(0);

            EventHandler<AsyncEventWithDataArgs<Object>> mailinfogetHandler = null;
            mailinfogetHandler = (s, e) =>
            {
                // unhook handler
                _settingViewModel.MailInfoGetUpdate -= mailinfogetHandler;

                // remove temp
                maillist.Remove(itemtemp);

                // get response object
                MailInfoGetResponse mailinfo = e.Data as MailInfoGetResponse;
                // The entry is already removed by this point, and returning here stops the chain,
                // so the remaining mails are not fetched.
                if (mailinfo == null)
                {
                    return;
                }

                mailinfo.errorcode = TestErrorCode(mailinfo.errorcode);
                TestDataForMailInfo(ref mailinfo);
                // キャンセルを確認する
                if (e.Error != null)
                {
                    MailListOrInfoGetError(mailinfo.errorcode, true);
                    return;
                }

                // A failure on one mail leaves the earlier mails shown and skips the later ones.
                if (mailinfo.errorcode != 0)
                {
                    MailListOrInfoGetError(mailinfo.errorcode, false);
                    return;
                }
                // Mails are appended in list order because each request waits for the one before
                // it.
                _mailCollection.Add(mailinfo.mail);
                string strInfo = "e.Data.mail:cardId=" + mailinfo.mail.cardId.ToString() + " messageId=" + mailinfo.mail.messageId.ToString() + " text=" + mailinfo.mail.text + " caBroadcasterGroupId=" + mailinfo.mail.caBroadcasterGroupId.ToString();
                _log.Info(strInfo, this);
                // Recursing from inside the handler is what requests the next mail.
                MailInfoGet(maillist);
            };

            // hook to device
            _settingViewModel.MailInfoGetUpdate += mailinfogetHandler;

            // we read the information from the device
            _settingViewModel.MailInfoGet(itemtemp.cardId, itemtemp.caBroadcasterGroupId, itemtemp.messageId);
        }

        /// <summary>
        /// The first call loads; later calls do nothing unless isReload is true.
        /// </summary>
        public override void Load(bool isReload = false)
        {
            if (_isLoaded && isReload == false)
            {
                return;
            }
            // Set before the request is sent, so a failed fetch still counts as loaded until a
            // reload is asked for.
            _isLoaded = true;
            MailListGet();
        }

        public MailInfoGetResponse.Mail SelectMailItem
        {
            get { return _selectitem; }
            set 
            { 
                _selectitem = value; 
                OnPropertyChanged("SelectMailItem");
                // The text pane follows the selection and is emptied when nothing is selected.
                MailMsg = _selectitem != null ? _selectitem.text : string.Empty;
            }
        }

        public String MailMsg
        {
            get { return _mailMsg; }
            set
            {
                _mailMsg = value;
                OnPropertyChanged("MailMsg");
            }
        }

        // 削除ボタンコマンド定義
        /// <summary>
        /// 削除ボタンコマンド
        /// </summary>
        public RoutedCommand MailDeleteBtnCmd { get; set; }

        /// <summary>
        /// 削除ボタンイベント
        /// </summary>
        private CommandBinding MailDeleteBtnCmdBinding { get; set; }

        /// <summary>
        /// Sends one delete request for the first of the given mails, and on success the next.
        /// Any nonzero errorcode shows one fixed message that does not include the code, and the
        /// mails after it are not sent.
        /// </summary>
        private void DeleteMail(List<MailInfoGetResponse.Mail> deleteitems)
        {
            // Expects a non-empty list, since it reads the first element without checking.
            MailInfoGetResponse.Mail deleteitem = deleteitems[0];
            EventHandler<AsyncEventWithDataArgs<MailDeleteResponse>> maildeleteHandler = null;
            maildeleteHandler = (s, e) =>
            {
                // unhook handler
                _settingViewModel.MailDeleteUpdate -= maildeleteHandler;
                // On failure the chain stops; the failed mail and every mail after it stay in the
                // collection.
                if (e.Data.errorcode != 0)
                {
                    MessageBox.Show("MailDeleteResponse Error", "Error");
                }
                else
                {
                    // The row is removed only after the device confirms the delete.
                    _mailCollection.Remove(deleteitem);
                    deleteitems.Remove(deleteitem);
                    // Each success starts the next delete, so at most one delete request is
                    // outstanding at a time.
                    if (deleteitems.Count > 0) DeleteMail(deleteitems);
                }
            };

            // hook
            _settingViewModel.MailDeleteUpdate += maildeleteHandler;
            _settingViewModel.MailDelete(deleteitem.cardId, deleteitem.caBroadcasterGroupId, deleteitem.messageId);
        }

        /// <summary>
        /// Deletes every selected row (all of them after the header check box); the CanExecute
        /// handler keeps the button disabled while nothing is selected.
        /// </summary>
        private void MailDeleteBtnExecute(Object sender, ExecutedRoutedEventArgs e)
        {
            // ToList takes a snapshot, so removing rows from MailCollection as deletes succeed
            // does not change the list being worked through.
            DeleteMail(((MailUC)this._control).MailListView.SelectedItems.Cast<MailInfoGetResponse.Mail>().ToList());
        }

        private void MailDeleteBtnCacnExecute(Object sender, CanExecuteRoutedEventArgs e)
        {
            // The delete button is enabled only while SelectMailItem is non-null.
            e.CanExecute = SelectMailItem != null;
        }

        // 選択ボタンコマンド定義
        /// <summary>
        /// 選択ボタンコマンド
        /// </summary>
        public RoutedCommand CheckBoxCmd { get; set; }

        /// <summary>
        /// 選択ボタンイベント
        /// </summary>
        private CommandBinding CheckBoxCmdBinding { get; set; }

        /// <summary>
        /// Only the header check box has an effect: checking it selects every row and unchecking it
        /// clears the selection. Other check boxes that raise this command are ignored.
        /// </summary>
        private void CheckBoxCmdBinding_Executed(Object sender, ExecutedRoutedEventArgs e)
        {
            MailUC mailUC = this._control as MailUC;
            if (mailUC != null)
            {
                CheckBox cb = e.OriginalSource as CheckBox;
                if (cb != null && cb.Equals(mailUC.HeaderCheckBox))
                {
                    if (cb.IsChecked.Value)
                        mailUC.MailListView.SelectAll();
                    else 
                        mailUC.MailListView.UnselectAll();
                }
            }
        }

        private void CheckBoxCmdBinding_CanExecute(Object sender, CanExecuteRoutedEventArgs e)
        {
            // The check box command is always allowed.
            e.CanExecute = true;
        }
    }
}
