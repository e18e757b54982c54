/*
 * Shows a modal login dialog that collects a MAC address, a 10-character ID and a 16-digit code
 * typed as four hyphen-separated groups, then asks the device's recording schedule service for a
 * token. ShowLoginDialog fills and sizes the dialog for the chosen Mode, attaches the TextChanged
 * filters and blocks in ShowDialog until a close path records the pressed button in _clickbtn. The
 * MAC and ID boxes share a filter that keeps only ASCII letters and digits and converts full-width
 * forms. The code box regroups itself with hyphens, tracking the caret's distance from the end and
 * the previous text. Corrections are written back through ExecuteOnUIContext or
 * Dispatcher.BeginInvoke rather than assigned inside the handler, and the OK handler runs the
 * token request off the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Obrinix.Business;
using Obrinix.UIPluginManager;
using Obrinix.Common;
using Obrinix.Common.Utility;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.UISharedControl;
using System.Windows.Threading;

namespace Obrinix.Presentation.ScheduleDialog
{
    /// <summary>
    /// StbLoginDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class StbLoginDialog : ObrinixAnimationDialogBase
    {
        /// <summary>
        /// Yesボタン押下時のイベント
        /// </summary>
        public event EventHandler YesOrExecute;

        /// <summary>
        /// Noボタン押下時のイベント
        /// </summary>
        public event EventHandler NoOrCancel;

        /// <summary>
        /// Set only when GetStbToken reports SUCCESS; after a cancel or a failure it keeps its
        /// earlier value, which is null for a new dialog.
        /// </summary>
        public string Token { get; private set; }

        /// <summary>
        /// ShowLoginDialog's switch handles only the three distinct values; each alias shares the
        /// underlying value of one of them, so it reaches that value's case.
        /// </summary>
        public enum Mode
        {
            FirstLogin,
            TokenError,
            NoTokenManualGetList,
            // Names the schedule screens use: an unregistered client (error -4) logs in as at
            // first; an expired token as on a token error.
            Client = FirstLogin,
            EDIT = FirstLogin,
            TokenExpired = TokenError,
            NEW = TokenError,
            ExpireMsgAndLogin = TokenError,
        }

        /// <summary>
        /// 全活用プラグインマネージャ
        /// </summary>
        IUIPluginMgr _uiPluginMgr = PluginManager.Instance;
        /// <summary>
        /// Device passed to ShowLoginDialog. Its Properties supply the displayed name and the
        /// default MAC, and its RecordingScheduleService issues the token, so it must be set before
        /// OK is handled.
        /// </summary>
        DeviceService ds { get; set; }

        /// <summary>
        /// Result returned by ShowLoginDialog. Only onOkClose and onCancelClose change it, so
        /// closing the window any other way leaves Btn_None.
        /// </summary>
        private MessageReturn _clickbtn = MessageReturn.Btn_None;

        /// <summary> ライセンスキー、ログインパスワード入力用暫定キャレット位置退避用。  </summary>
        private int _caretindex;

        /// <summary> ライセンスキー、ログインパスワード入力時に自身が処理によりテキストボックス入力を変更したか。 </summary>
        private bool _issetbyinternal;

        /// <summary> ライセンスキー前回文字列 </summary>
        private string LastLic = string.Empty;

        public StbLoginDialog()
            : base(ActionType.Fade)
        {
            InitializeComponent();

            // Lets bindings declared in the XAML resolve against this dialog instance.
            DataContext = this;

        }

        /// <summary>
        /// ログインダイアログ表示
        /// </summary>
        /// <param name="mode">登録までの流れパターン</param>
        /// <param name="ds">スケジュール予約対象の番組表レコーダー</param>
        /// <returns>ダイアログのボタン押下結果(OK/CANCEL)</returns>
        public MessageReturn ShowLoginDialog(Mode mode, DeviceService ds)
        {
            this.ds = ds;

            // Measuring with unlimited space fills MainBorder.DesiredSize, and the mode switch
            // below adds a fixed margin to that size when it sets Height.
            MainBorder.Measure(new Size(
                double.PositiveInfinity, double.PositiveInfinity));

            // ダイアログの親ウィンドウ設定
            Owner = OBRINIXUtil.DefaultOrner;
            Topmost = true;

            // Stays disabled until setOkButtonEnabled sees all three fields at their full lengths.
            okButton.IsEnabled = false;

            bbanTextBox.MaxLength = 10;
            // The ID and MAC boxes share one filter; the code box gets the hyphen-aware handler
            // instead.
            bbanTextBox.TextChanged += bbanTextBox_TextChanged;
            e_codeTextBox.TextChanged += e_codeTextBox_TextChanged;

            tunerTextBlock.Text = ds.Properties.Name;

            macAddrTextBox.MaxLength = 12;

            //原名称が加工されて 端末名_MACアドレスとなっているかどうかを判断し、
            //なっていれば端末名_MACアドレスの中からMACアドレスを切り出して初期値に使用する。
            //なっていなければ、MACアドレスを初期値として使用する。
            string _macaddress = string.Empty;

            if (ds.Properties.OriginalName != null)
            {
                string[] temp = ds.Properties.OriginalName.Split('_');
                // Uses the last underscore-separated part only if it is 1 to 12 half-width letters
                // and digits. Comparing it with its filtered copy rejects any other character,
                // because the filter drops or converts it. For example "Tuner_0A1B2C3D4E5F" yields
                // "0A1B2C3D4E5F", while "Tuner_" or a name without '_' falls back to MacAddress.
                if (temp != null && 2 <= temp.Length
                    && false == string.IsNullOrEmpty(temp[temp.Length - 1])
                    && temp[temp.Length - 1].Length <= 12
                    && temp[temp.Length - 1] == extractAllowedString(temp[temp.Length - 1], true, true))
                {
                    _macaddress = temp[temp.Length - 1];
                }
            }

            if (string.IsNullOrEmpty(_macaddress)) { _macaddress = ds.Properties.MacAddress; }

            // Left-pads with zeros to the 12 characters that setOkButtonEnabled requires, so
            // "A1B2C3" becomes "000000A1B2C3". Longer values are left as they are.
            while (_macaddress.Length < 12)
            {
                _macaddress = _macaddress.Insert(0, "0");
            }

            macAddrTextBox.Text = _macaddress;
            // The handler is attached after the initial text is assigned, so the prefilled value
            // is not passed through the filter.
            macAddrTextBox.TextChanged += bbanTextBox_TextChanged;

            // Each case adds its own fixed amount (160, 136 or 220) to the measured height to fit
            // its texts. "\r\n" is passed as a format argument so the resource strings can place
            // line breaks.
            switch (mode)
            {
                case Mode.FirstLogin:
                    Height = MainBorder.DesiredSize.Height + 160;
                    mainTextBlock.Text = string.Format(
                        (string)GetString.GetResourceFromResourceDictionary("STB_M_SCH_001"), ds.Properties.Name);
                    subTextBlock.Text = string.Format(
                        (string)GetString.GetResourceFromResourceDictionary("STB_M_SCH_002"), "\r\n");
                    break;


                case Mode.TokenError:
                    Height = MainBorder.DesiredSize.Height + 136;
                    mainTextBlock.Text =
                        (string)GetString.GetResourceFromResourceDictionary("STB_M_SCH_003");
                    subTextBlock.Text = string.Format(
                        (string)GetString.GetResourceFromResourceDictionary("STB_M_SCH_004"), "\r\n");
                    break;

                case Mode.NoTokenManualGetList:
                    Height = MainBorder.DesiredSize.Height + 220;
                    mainTextBlock.Text = string.Format(
                        (string)GetString.GetResourceFromResourceDictionary("STB_M_SCH_005"), ds.Properties.Name);
                    subTextBlock.Text = string.Format(
                        (string)GetString.GetResourceFromResourceDictionary("STB_M_SCH_006"), ds.Properties.Name, "\r\n");
                    break;
            }
            bbanTextBox.Focus();

            // Blocks until the dialog closes; _clickbtn then holds whatever the close path
            // recorded.
            ShowDialog();

            return _clickbtn;
        }


        //OKボタンの制御　macアドレス、番加ﾍﾞｰｽID、ログインコードの文字数がすべて規定の文字数の場合に使用可
        private void setOkButtonEnabled()
        {
            // 19 is 16 digits plus the three hyphens that LicInputRule inserts. Only lengths are
            // checked here; the content is left to the input filters.
            okButton.IsEnabled = bbanTextBox.Text.Length == 10 && e_codeTextBox.Text.Length == 19 && macAddrTextBox.Text.Length == 12;
        }

        /// <summary>
        /// 入力を半角数字に制限したときの共通化したイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bbanTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {

            var tbox = (TextBox)sender;
            bool flag = false;
            
            // Only the first change in the event is examined. A deletion, which adds no
            // characters, breaks out before any edit, and the loop always breaks after one pass.
            if (e.Changes != null && 0 < e.Changes.Count)
            {
                foreach (var tc in e.Changes)
                {
                    if (tc.AddedLength <= 0) { break; }

                    // Room left under MaxLength before this insertion. With MaxLength 10, a box
                    // holding 8 characters after 2 were typed gives oldLength 6 and maxLengthLeft
                    // 4.
                    int oldLength = tbox.Text.Length - tc.AddedLength;
                    int maxLengthLeft = tbox.MaxLength - oldLength;

                    string allowedStr = string.Empty;
                    if ( 0 < maxLengthLeft)
                    {
                        // Keeps only the allowed characters of the inserted run and converts
                        // full-width forms. If no room was left, allowedStr stays empty and the
                        // whole insertion is dropped.
                        string strInTbox = tbox.Text.Substring(tc.Offset, tc.AddedLength);
                        allowedStr = extractAllowedString(strInTbox, true, true);
                        if (maxLengthLeft < allowedStr.Length)
                        {
                            allowedStr.Remove(maxLengthLeft - 1);
                        }
                    }

                    // Rebuilds the text with the inserted run replaced by its filtered form.
                    // Typing full-width "１" at offset 3 of "12345" gives editStr "123145" with a
                    // half-width 1, while typing "-" gives editStr equal to the old text.
                    string editStr = tbox.Text.Remove(tc.Offset, tc.AddedLength);
                    if (0 < allowedStr.Length)
                    {
                        editStr = editStr.Insert(tc.Offset, allowedStr);
                    }

                    // Only text that actually changed is rewritten. The rewrite raises TextChanged
                    // again; the filtered text then compares equal, so no further rewrite follows.
                    // The caret is placed just after the kept characters.
                    if (tbox.Text != editStr)
                    {
                        flag = true;

                        Task.Factory.ExecuteOnUIContext(() =>
                        {
                            tbox.Text = editStr;
                            tbox.SelectionStart = tc.Offset + allowedStr.Length;
                            setOkButtonEnabled();
                        }
                        , DispatcherPriority.Background);
                    }
                    break;

                }
            }
            // When no rewrite was scheduled, the button state is updated now; otherwise the
            // scheduled action updates it after correcting the text.
            if (false == flag) { setOkButtonEnabled(); }
        }


        /// <summary>
        /// Builds a copy of src holding only ASCII digits and letters, each kind only if its flag
        /// is set. Full-width digits and Latin letters are shifted by a fixed offset to their ASCII
        /// equivalents, so "Ａ１-b" becomes "A1b" with both flags set. Null or empty input returns an
        /// empty string.
        /// </summary>
        private string extractAllowedString(string src, bool isAlphabetAllowed, bool isNumberAllowed)
        {
            string allowedStr = string.Empty;
            if (null != src && 0 < src.Length)
            {
                foreach (char c in src.ToCharArray())
                {
                    if ('0' <= c && c <= '9')               //半角文字(数字)
                    {
                        if (isNumberAllowed) 
                        {
                            allowedStr += c;
                        }
                    }
                    else if (('A' <= c && c <= 'Z') || ('a' <= c && c <= 'z'))  //半角文字(英字)
                    {
                        if (isAlphabetAllowed)
                        {
                            allowedStr += c;
                        }
                    }
                    else if (0xFF10 <= c && c <= 0xFF19)    //全角文字(数字)
                    {
                        if (isNumberAllowed)
                        {
                            // Subtracting 0xFF10 and adding 0x30 maps the full-width digit range
                            // onto '0' to '9', so full-width '５' becomes '5'.
                            allowedStr += (char)(c - 0xFF10 + 0x30);
                        }
                    }
                    else if (0xFF21 <= c && c <= 0xFF3A)    //全角文字(英字大文字)
                    {
                        if (isAlphabetAllowed)
                        {
                            allowedStr += (char)(c - 0xFF21 + 0x41);
                        }
                    }
                    else if (0xFF41 <= c && c <= 0xFF5A)    //全角文字(英字小文字)
                    {
                        if (isAlphabetAllowed)
                        {
                            allowedStr += (char)(c - 0xFF41 + 0x61);
                        }
                    }
                }
            }
            return allowedStr;
        }



        /// <summary>
        /// e_code入力制御(hyphen入力を考慮する。)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void e_codeTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            textChanged(sender, e);
        }

        /// <summary>
        /// TextBoxのTextChanged 補正を入れる
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void textChanged(object sender, TextChangedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            // _caretindex holds the caret's distance from the end of the text and is recorded only
            // for user edits. This handler also runs while this method assigns tb.Text, and
            // _issetbyinternal stops those nested calls from overwriting the value. Measuring from
            // the end keeps the caret beside the same digits when hyphens are added or removed
            // before it; a caret at 5 in "1234-5678" stores 4.
            if (_issetbyinternal == false)
            {
                _caretindex = tb.Text.Length - tb.CaretIndex;
            }

            int subLen = 0;

            // Only the first change is considered, as in the other filter.
            TextChange[] tcs = new TextChange[e.Changes.Count];
            e.Changes.CopyTo(tcs, 0);
            //入力の検査
            if (tcs[0].AddedLength > 0)
            {
                //文字追加。検査して
                string input = tb.Text.Substring(tcs[0].Offset, tcs[0].AddedLength);
                // Returns the current text unchanged unless it holds more than 16 digits, so a
                // rewrite is queued only for overlong input.
                string splitT = this.RmAddStringForLic(input, tcs[0].Offset, tb.Text);

                if (!splitT.Equals(tb.Text))
                {
                    // Queued on the dispatcher so the text is not replaced inside its own
                    // TextChanged. The caret is restored at the stored distance from the end,
                    // clamped to 0.
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        //誤入力
                        _issetbyinternal = true;
                        tb.Text = splitT;
                        _issetbyinternal = false;

                        int pos = tb.Text.Length - _caretindex;

                        tb.CaretIndex = pos < 0 ? 0 : pos;
                    }));
                }
            }

            // A positive count means hyphens have disappeared since the previous pass.
            subLen = CompareLastlic(tb.Text);

            // A single removed character that took a hyphen with it means the user deleted a
            // hyphen. Regrouping would only put it back, so the character before the caret is
            // removed as well. Backspacing the hyphen in "1234-5" leaves "12345" with the caret at
            // 4, and the queued action removes index 3 to give "1235".
            if ((subLen > 0 && tcs[0].RemovedLength == 1) && tcs[0].AddedLength <= 0)
            {
                int caret = tb.CaretIndex;

                caret -= 1;

                if (caret >= 0)
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        _issetbyinternal = true;
                        tb.Text = tb.Text.Remove(caret, subLen);
                        _issetbyinternal = false;

                        // Moves the restored caret one further from the end to account for the
                        // extra removed character.
                        _caretindex++;

                        tb.CaretIndex = tb.Text.Length - _caretindex < 0 ? 0 : tb.Text.Length - _caretindex;

                    }));
                }

            }
            else
            {
                // Every other edit is normalised to hyphen-grouped digits; for example, "12345"
                // becomes "1234-5".
                string splitT = LicInputRule(tb.Text);

                if (!tb.Text.Equals(splitT))
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        _issetbyinternal = true;
                        tb.Text = splitT;
                        _issetbyinternal = false;

                        int pos = tb.Text.Length - _caretindex;

                        tb.CaretIndex = pos < 0 ? 0 : pos;

                    }));
                }
            }

            // Stored before any queued rewrite runs. The nested TextChanged raised by that rewrite
            // stores the rewritten text in turn, so the next CompareLastlic compares against it.
            LastLic = tb.Text;
            setOkButtonEnabled();
        }


        /// <summary>
        /// ライセンス入力ルール
        /// ルール
        /// 入力ルールを守り、入力できる文字は数値のみ。
        /// 1-2-3-4-5-6-7-8 
        /// 使われる文字を列挙
        ///		'-' とその他数値。
        /// </summary>
        /// <param name="input">入力文字</param>
        /// <returns>入力ルールに合わせたt</returns>
        private string LicInputRule(string input)
        {
            StringBuilder sb = new StringBuilder();

            // All hyphens are stripped first so they can be put back at fixed places, wherever the
            // user typed them.
            string[] t = input.Split('-');

            input = string.Empty;

            foreach (string tm in t)
            {
                input += tm;
            }

            char[] chs = input.ToCharArray();

            foreach (char ch in chs)
            {
                if ('0' <= ch && ch <= '9')
                {
                    sb.Append(ch);
                }
                else if (0xFF10 <= ch && ch <= 0xFF19)
                {
                    sb.Append((char)(ch - 0xFF10 + 0x30));
                }

                // Digits past the sixteenth are dropped.
                if (sb.Length == 16)
                {
                    break;
                }

            }

            // Inserting at indexes 4, 9 and 14 of the growing builder puts a hyphen after every
            // four digits, and only when a digit follows. "12345678" becomes "1234-5678" because
            // the loop ends before index 9, while 16 digits give the 19-character
            // "1234-5678-9012-3456".
            for (int i = 0; i < sb.Length; i++)
            {
                if (i == 4 || i == 9 || i == 14)
                {
                    sb.Insert(i, '-');
                }
            }
            return sb.ToString();
        }


        /// <summary>
        /// 現在の文字列と 前の文字列を比較し、削除された文数を求めます。
        /// </summary>
        /// <param name="current"></param>
        /// <returns></returns>
        private int CompareLastlic(string current)
        {
            // Counts the hyphens in LastLic minus those in current. "1234-5678" followed by
            // "12345678" gives 1, equal counts give 0, and added hyphens give a negative value.
            int lastcount = 0;

            foreach (char c in LastLic.ToCharArray())
            {
                if (c == '-')
                {
                    lastcount++;
                }
            }

            foreach (char c in current.ToCharArray())
            {
                if (c == '-')
                {
                    lastcount--;
                }
            }

            return lastcount;
        }


        /// <summary>
        /// スプリット文字を除いたソースを返します。
        /// </summary>
        /// <param name="source"></param>
        /// <param name="count"></param>
        /// <param name="splitstr"></param>
        /// <returns></returns>
        private string DelSplitStr(string source, ref int count, char splitstr = '-')
        {
            // count ends as the number of separators, which is one less than the number of pieces
            // from Split. "12-34-5" returns "12345" with count 2, and null or empty returns an
            // empty string with 0.
            count = -1;
            if (string.IsNullOrEmpty(source))
            {
                count = 0;
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder();

            string[] temp = source.Split(splitstr);

            foreach (string ts in temp)
            {
                count++;
                sb.Append(ts);
            }

            return sb.ToString();
        }


        /// <summary>
        /// スプリット文字とライセンス文字（数値）以外のスプリット文字を除いたソースを返します。
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        private string DelNotRuleStr(string input)
        {
            // Applies the same digit filter as LicInputRule without the 16-digit cap; hyphens and
            // every other character are dropped.
            StringBuilder sb = new StringBuilder();

            char[] chs = input.ToCharArray();

            foreach (char ch in chs)
            {
                if ('0' <= ch && ch <= '9')
                {
                    sb.Append(ch);
                }
                else if (0xFF10 <= ch && ch <= 0xFF19)
                {
                    sb.Append((char)(ch - 0xFF10 + 0x30));
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Handles an insertion that pushed the digit count past 16 by cutting the excess from the
        /// end of the inserted digits, and returns only digits, without hyphens. At 16 digits or
        /// fewer, current is returned unchanged.
        /// </summary>
        private string RmAddStringForLic(string addstr, int offset, string current)
        {
            string temp = current;
            int count = 0;

            temp = DelSplitStr(temp, ref count);

            temp = DelNotRuleStr(temp);

            if (temp.Length > 16)
            {
                addstr = DelSplitStr(addstr, ref count);

                addstr = DelNotRuleStr(addstr);

                // Each call overwrites count, so only this call's result is used: the number of
                // hyphens before offset. rmStart is therefore the digit index where the insertion
                // began.
                DelSplitStr(current.Substring(0, offset), ref count);

                int rmStart = offset - count;

                int rmLength = temp.Length - 16;

                // Removes the last rmLength of the inserted digits. Typing "7" at offset 5 of
                // "1234-5678-9012-3456" gives 17 digits. One hyphen comes before offset 5, so
                // rmStart is 4 and rmLength is 1, and Remove(4, 1) drops the '7', leaving
                // "1234567890123456".
                temp = temp.Remove(rmStart + addstr.Length - rmLength, rmLength);
            }
            else
            {
                return current;
            }

            return temp;
        }


        private void OnClickOkButton(object sender, RoutedEventArgs e)
        {
            // The box texts are read here on the UI thread, because the task below runs on another
            // thread.
            string macaddr = macAddrTextBox.Text;
            string bban = bbanTextBox.Text;
            // Hyphens are stripped so the service receives the 16 bare digits.
            string e_code = e_codeTextBox.Text.Replace("-", "");

            // The token request runs off the UI thread, and each outcome is shown through
            // ExecuteOnUIContext at Background priority.
            Task.Run(() =>
            {
                string token;
                StbScheduleErrorNo errno;

                try
                {
                    errno = ds.RecordingScheduleService.GetStbToken(macaddr, bban, e_code, out token);
                    Task.Factory.ExecuteOnUIContext(() =>
                    {
                        if (StbScheduleErrorNo.SUCCESS == errno)
                        {
                            Token = token;

                            string cautionMsgStr = string.Format(
                                (string)GetString.GetResourceFromResourceDictionary("STB_S_SCH_001"), "\r\n");
                            ScheduleCommon.ShowMessage(cautionMsgStr, DialogType.Infomation, IconType.None);

                            // Only success closes the dialog. On an error code or an exception it
                            // stays open with its inputs, ready for another attempt.
                            onOkClose(sender, e);
                        }
                        else
                        {
                            string cautionMsgStr;
                            //errorコード
                            switch (errno)
                            {
                                case StbScheduleErrorNo.INVALID_DEVICEINFO:
                                    cautionMsgStr = (string)
                                        GetString.GetResourceFromResourceDictionary("STB_E_SCH_001");
                                    break;
                                case StbScheduleErrorNo.SCHEDULE_STB_LIC_E005:
                                    cautionMsgStr = string.Format(
                                        (string)GetString.GetResourceFromResourceDictionary("STB_E_SCH_004"), "\r\n");
                                    break;
                                case StbScheduleErrorNo.NO_EPG_ENTRY:
                                    cautionMsgStr = string.Format(
                                        (string)GetString.GetResourceFromResourceDictionary("STB_E_SCH_005"), "\r\n");
                                    break;
                                default:
                                    cautionMsgStr = (string)
                                        GetString.GetResourceFromResourceDictionary("STB_E_SCH_003");
                                    break;
                            }
                            ScheduleCommon.ShowMessage(cautionMsgStr, DialogType.Infomation, IconType.Error);
                        }
                    }, System.Windows.Threading.DispatcherPriority.Background);
                }
                catch (Exception)
                {
                    // Any exception from the request shows the same generic message as an unlisted
                    // error code, and the dialog stays open.
                    Task.Factory.ExecuteOnUIContext(() =>
                    {
                        string cautionMsgStr = (string)
                            GetString.GetResourceFromResourceDictionary("STB_E_SCH_003");
                        ScheduleCommon.ShowMessage(cautionMsgStr, DialogType.Infomation, IconType.Error);
                    }, System.Windows.Threading.DispatcherPriority.Background);
                }

            });


        }

        private void OnClickCannelButton(object sender, RoutedEventArgs e)
        {
            onCancelClose(sender, e);
        }

        private void onCancelClose(object sender, EventArgs e)
        {
            // Recorded before Close so that ShowLoginDialog returns it once ShowDialog unblocks.
            // NoOrCancel is raised after the window has closed.
            _clickbtn = MessageReturn.Btn_No;
            this.Close();
            if (this.NoOrCancel != null)
            {
                this.NoOrCancel(sender, e);
            }
        }

        private void onOkClose(object sender, EventArgs e)
        {
            // Recorded before Close so that ShowLoginDialog returns Btn_Yes. YesOrExecute is
            // raised after the window has closed.
            _clickbtn = MessageReturn.Btn_Yes;
            this.Close();
            if (this.YesOrExecute != null)
            {
                this.YesOrExecute(sender, e);
            }
        }

        protected override void ExitApp_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {

            // The exit command takes the cancel path, so ShowLoginDialog returns Btn_No.
            onCancelClose(sender, e);
        }

        protected override void ESCExit_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {

            // ESC takes the same cancel path and also yields Btn_No.
            onCancelClose(sender, e);
        }

        #region ObrinixAnimationDialogBase 関連メソッド
        /// <summary>
        /// ObrinixAnimationDialogBase の Loaded ハンドラです。
        /// </summary>
        protected override void OnObrinixAnimationDialogBaseLoaded(object sender, RoutedEventArgs e)
        {
            // Cleared before the base handler runs, so the base handler sees the flag off.
            _isAnimationOnShow = false;
            base.OnObrinixAnimationDialogBaseLoaded(sender, e);
        }
        #endregion
    }
}
