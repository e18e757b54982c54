/////////////////////////////////////////////////////////////////////////////////
/// ファイル概要：OBRINIXSettingアプリ用メッセージ表示画面
/////////////////////////////////////////////////////////////////////////////////
using System;
using System.Windows;
using Obrinix.Presentation.ComDef;

namespace Obrinix.Presentation.SettingMsgBoxDialog
{
    #region using_ButtonsAndImagesEnum

    /// <summary>
    /// YesNo and OkCancel get two buttons (OkCancel's OK returns Ok). Every other value shows a
    /// single close button, and only Ok makes that button return Ok.
    /// </summary>
    public enum SettingMsgBoxBtn
    {
        SettingMsgBoxBtn_Ok = 0,         //「memo：aplconnect」
        /// <summary>
        /// Cancel (1), Yes (3), No (4) and None (6) have no layout of their own in
        /// SettingMsgBoxWnd. Each falls to the single-button layout, and its close button returns
        /// SettingMsgBoxRes_No.
        /// </summary>
        SettingMsgBoxBtn_Cancel = 1,
        SettingMsgBoxBtn_OkCancel = 2,   //「memo：aplconnect」
        SettingMsgBoxBtn_Yes = 3,        //「memo：aplconnect」
        SettingMsgBoxBtn_No = 4,
        SettingMsgBoxBtn_YesNo = 5,
        /// <summary>
        /// Members with the same number are the same value. A check against SettingMsgBoxBtn_Ok in
        /// SettingMsgBoxWnd therefore also matches OK, Ok, BtnOK, ID_SETTING_MSGBOX_BTN_OK and
        /// BtnInfomationOK, and the aliases of 2 and 5 behave the same way.
        /// </summary>
        OK = 0,
        Ok = 0,
        BtnOK = 0,
        ID_SETTING_MSGBOX_BTN_OK = 0,
        BtnInfomationOK = 0,
        Cancel = 1,
        OKCancel = 2,
        CancelOK = 2,
        YesNo = 5,
        YESNO = 5,
        BtnYesNo = 5,
        ID_SETTING_MSGBOX_BTN_YES_NO = 5,
        None = 6
    }

    /// <summary>
    /// Only the three _NEW values (4, 5, 6) make SettingMsgBoxWnd show an icon. Values 0 to 3,
    /// every value from 7 up, and all their aliases collapse all three images.
    /// </summary>
    public enum SettingMsgBoxImg
    {
        SettingMsgBoxImg_Error = 0,
        SettingMsgBoxImg_Warning = 1,
        SettingMsgBoxImg_Question = 2,
        SettingMsgBoxImg_Info = 3,
        SettingMsgBoxImg_Error_NEW = 4,
        SettingMsgBoxImg_Warning_NEW = 5,
        SettingMsgBoxImg_Info_NEW = 6,
        /// <summary>
        /// Aliases share the numbers of the prefixed members above. Error, Fatal and FAILICON equal
        /// SettingMsgBoxImg_Error, so like it they show no icon.
        /// </summary>
        Error = 0,
        IMG_ERROR = 0,
        ImgError = 0,
        ID_SETTING_MSGBOX_IMG_ERROR = 0,
        FAILICON = 0,
        Fatal = 0,
        Warning = 1,
        WARNING = 1,
        Warn = 1,
        IMG_WARNING = 1,
        IMG_CAUTION = 1,
        WarningSign = 1,
        Alert = 1,
        Question = 2,
        QUESTION = 2,
        IconQuestion = 2,
        ID_SETTING_MSGBOX_IMG_QUESTION = 2,
        Info = 3,
        INFO = 3,
        Information = 3,
        ImgInfomation = 3,
        InformationMark = 3,
        IMG_INFORMATION_SHORT = 3,
        None = 7,
        NONE = 7,
        ID_SETTING_MSGBOX_IMG_UNKNOWN = 8,
        Normal = 9,
        Message = 10,
        Ok = 11,
        InfoNone = 12,
        WarnInfo = 13,
        Complete = 14,
        Tip = 15,
        MessageBoxMircoPhone = 16,
        MessageBoxMircoPhoneEx = 17
    }
    #endregion

    /// <summary>
    /// Results come from SettingMsgBoxWnd.MsgBoxReslut. OkBtn gives Ok or Yes, the close button
    /// gives Ok or No, and closing without a button leaves the starting value No.
    /// </summary>
    public enum SettingMsgBoxResult
    {
        //「comment:YesNoCancel」Yes, No, Cancelに拡張********************************
        SettingMsgBoxRes_Ok = 0,                //「memo:MsgBox」「memo：aplconnect」
        SettingMsgBoxRes_Cancel = 1,            //「memo:MsgBox」
        SettingMsgBoxRes_Yes = 2,
        SettingMsgBoxRes_No = 3,                //「memo:MsgBox」「memo：aplconnect」
        /// <summary>
        /// Value 4 is produced only by SettingMsgBox.Show. It replaces an Ok result when the
        /// don't-display checkbox was shown and ticked.
        /// </summary>
        SettingMsgBoxRes_Ok_and_CheckedDontDisplayMessage = 4,
        /// <summary>
        /// Aliases share numbers with the prefixed members, so comparing a returned
        /// SettingMsgBoxRes_Yes with Yes, YES, BtnYes or ID_SETTING_MSGBOX_RESULT_YES is true.
        /// </summary>
        OK = 0,
        Cancel = 1,
        Yes = 2,
        YES = 2,
        BtnYes = 2,
        ID_SETTING_MSGBOX_RESULT_YES = 2,
        No = 3
    }

    /// <summary>
    /// 「step」SettingMsgBox: コマンドとDepenpncyプロパティの定義
    /// </summary>
    public class SettingMsgBox
    {
        /// <summary>
        /// 「step」Messageの一般パターン:コマンド要求
        /// </summary>
        /// <param name="content">設定内容</param>
        /// <param name="cation">タイトル</param>
        /// <param name="btn">ボタンの種類</param>
        /// <param name="img">アイコンの種類</param>
        /// <param name="owner">親ウィンドウ(display on taskbar)</param>
        /// <returns></returns>
        public static SettingMsgBoxResult Show(string content, string cation, SettingMsgBoxBtn btn, SettingMsgBoxImg img, Window owner = null, int addwith = 0, bool isSupportURL = false, bool isDontDisplayMessage = false)
        {
            ///「step:1」Windowの生成
            var ctrl = new SettingMsgBoxWnd(content, cation, btn, img);

            ctrl.AddWith = addwith;
            // 「step:2」owner引数ありの場合は親ウィンドウ指定、指定無しの場合はデスクトップ上に表示
            if (owner != null)
            {
                // The owner must already have been shown, because WPF throws
                // InvalidOperationException when Owner is set to a window that has never been
                // shown.
                ctrl.Owner = owner;
            }
            else
            {
                // Without an owner the dialog gets its own taskbar button and opens in the centre
                // of the screen.
                ctrl.ShowInTaskbar = true;
                ctrl.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            // The support row and hyperlink1 keep the link and resource text set in the
            // SettingMsgBoxWnd constructor. When isSupportURL is false the row is Collapsed,
            // taking no layout space, and the link cannot take keyboard focus.
            ctrl.SupportTB.Visibility = isSupportURL ? Visibility.Visible : Visibility.Collapsed;
            ctrl.hyperlink1.Focusable = isSupportURL;

            // The checkbox row appears only when isDontDisplayMessage is true. Its state is read
            // after the dialog closes.
            ctrl.DontDisplayMessageGrid.Visibility = isDontDisplayMessage ? Visibility.Visible : Visibility.Collapsed;

            // ShowDialog blocks until the window closes, so MsgBoxReslut already holds the final
            // result. Closing from the title bar leaves the starting value SettingMsgBoxRes_No.
            ctrl.ShowDialog();

            SettingMsgBoxResult result = ctrl.MsgBoxReslut;
            // The checkbox is read only for an Ok result: btn Ok's close button or OkCancel's OK.
            // Yes, No or closing from the title bar ignore it.
            if (isDontDisplayMessage && (result == SettingMsgBoxResult.SettingMsgBoxRes_Ok)) {
                // IsChecked is a nullable bool, so an indeterminate (null) state counts as
                // unchecked. Example: btn Ok, box ticked, close button clicked gives Ok, which
                // becomes value 4 here.
                if (ctrl.DontDisplayMessageCheckBox.IsChecked == true)
                {
                    result = SettingMsgBoxResult.SettingMsgBoxRes_Ok_and_CheckedDontDisplayMessage;
                }
            }

            return result;
        }
    }

    /// <summary>
    ///  「step」Messageの一般パターン:コマンド要求(リンク追加)
    /// </summary>
    public class SettingMsgBoxWithLink
    {
        /// <summary>
        /// Handles the window and owner like SettingMsgBox.Show. Instead of the checkbox, it
        /// reveals one link row chosen by isWhichURL and can retarget that row with linkUri and
        /// linkText. The window's result is returned unchanged, so value 4 never comes from here.
        /// </summary>
        public static SettingMsgBoxResult Show(string content, string cation, SettingMsgBoxBtn btn, SettingMsgBoxImg img, HyperLinkTool isWhichURL,
                                               Window owner = null, Uri linkUri = null, string linkText = null)
        {
            // 「step:1」Windowの生成
            // 「step:2」owner引数ありの場合は親ウィンドウ指定、指定無しの場合はデスクトップ上に表示
            var ctrl = new SettingMsgBoxWnd(content, cation, btn, img);
            if (owner != null)
            {
                ctrl.Owner = owner;
            }
            else
            {
                ctrl.ShowInTaskbar = true;
                ctrl.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            // A HyperLinkTool value not listed here changes no row. For DeviceSearchSupport or an
            // unlisted value, linkUri and linkText are ignored.
            switch (isWhichURL)
            {
                case HyperLinkTool.DeviceSearchSupport:
                    ctrl.DeviceSearchSupportTB.Visibility = Visibility.Visible;
                    break;
                // Overwrites the link and resource text that the window constructor put on
                // hyperlink1. A null linkUri or linkText replaces them with null.
                case HyperLinkTool.About_PS4nasne_1:
                    ctrl.SupportTB.Visibility = Visibility.Visible;
                    ctrl.hyperlink1.NavigateUri = linkUri;
                    ctrl.hyperlink1Text.Text = linkText;
                    break;

                case HyperLinkTool.About_PS4nasne_2:
                    ctrl.SupportTB.Visibility = Visibility.Visible;
                    ctrl.AboutPC.Visibility = Visibility.Visible;
                    ctrl.hyperlink1.NavigateUri = linkUri;
                    ctrl.hyperlink1Text.Text = linkText;
                    break;

                // hyperlink3 gets no target in the window constructor, so its target comes only
                // from linkUri. This case and ConfirmYourPS4nasne2 do the same thing.
                case HyperLinkTool.ConfirmYourPS4nasne:
                    ctrl.CommonQATB.Visibility = Visibility.Visible;
                    ctrl.hyperlink3.NavigateUri = linkUri;
                    ctrl.hyperlink3Text.Text = linkText;
                    break;

                case HyperLinkTool.ConfirmYourPS4nasne2:
                    ctrl.CommonQATB.Visibility = Visibility.Visible;
                    ctrl.hyperlink3.NavigateUri = linkUri;
                    ctrl.hyperlink3Text.Text = linkText;
                    break;
            }

            ctrl.ShowDialog();

            return ctrl.MsgBoxReslut;
        }

        /// <summary>
        ///  「step」Messageの一般パターン:コマンド要求(リンク追加)
        /// </summary>
        public static SettingMsgBoxWnd CreateDialog(string content, string cation, SettingMsgBoxBtn btn, SettingMsgBoxImg img, HyperLinkTool isWhichURL,
                                               Window owner = null, Uri linkUri = null, string linkText = null)
        {
            // 「step:1」Windowの生成
            // 「step:2」owner引数ありの場合は親ウィンドウ指定、指定無しの場合はデスクトップ上に表示
            var ctrl = new SettingMsgBoxWnd(content, cation, btn, img);
            if (owner != null)
            {
                ctrl.Owner = owner;
            }
            else
            {
                ctrl.ShowInTaskbar = true;
                ctrl.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            switch (isWhichURL)
            {
                case HyperLinkTool.DeviceSearchSupport:
                    ctrl.DeviceSearchSupportTB.Visibility = Visibility.Visible;
                    break;
                case HyperLinkTool.About_PS4nasne_1:
                    ctrl.SupportTB.Visibility = Visibility.Visible;
                    ctrl.hyperlink1.NavigateUri = linkUri;
                    ctrl.hyperlink1Text.Text = linkText;
                    break;

                case HyperLinkTool.About_PS4nasne_2:
                    ctrl.SupportTB.Visibility = Visibility.Visible;
                    ctrl.AboutPC.Visibility = Visibility.Visible;
                    ctrl.hyperlink1.NavigateUri = linkUri;
                    ctrl.hyperlink1Text.Text = linkText;
                    break;

                case HyperLinkTool.ConfirmYourPS4nasne:
                    ctrl.CommonQATB.Visibility = Visibility.Visible;
                    ctrl.hyperlink3.NavigateUri = linkUri;
                    ctrl.hyperlink3Text.Text = linkText;
                    break;

                case HyperLinkTool.ConfirmYourPS4nasne2:
                    ctrl.CommonQATB.Visibility = Visibility.Visible;
                    ctrl.hyperlink3.NavigateUri = linkUri;
                    ctrl.hyperlink3Text.Text = linkText;
                    break;
            }

            // The window is returned unshown. The caller must call Show or ShowDialog and should
            // read MsgBoxReslut only after the window closes. Its startup stopwatch began in the
            // constructor, so the reported startup time includes any wait before the caller shows
            // it.
            return ctrl;
        }
    }
}
