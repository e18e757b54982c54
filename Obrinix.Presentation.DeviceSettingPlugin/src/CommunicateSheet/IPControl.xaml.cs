/*
 * An IP-address entry control made of four numeric text boxes. Each text change is sanitized to
 * ASCII digits and clamped to a range: the first box uses IPMinNumber/IPMaxNumber, the others
 * 0–255. The change then goes through the box's PreviewTextInput handler, which moves focus on
 * when a box holds three digits. Key handlers move focus between boxes on period, arrow and
 * backspace keys at the box edges, and KeyUp replays the KeyDown logic for the first three boxes.
 * IPText joins or splits the four parts with dots. The setter suppresses IPCtrl_TextChanged, so
 * the event reports only user edits.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Obrinix.Common;

namespace Obrinix.Presentation.DeviceSettingPlugin.CommunicateSheet
{
    /// <summary>
    /// Interaction logic for IPControl.xaml
    /// </summary>
    public partial class IPControl : UserControl
    {
        /// <summary>
        /// Holds the last value returned by or assigned to IPText. The getter rebuilds it from the
        /// boxes every time.
        /// </summary>
        private string _iPText;

        /// <summary>
        /// Cleared only while the IPText setter fills the boxes, so Txtbox_TextChanged does not
        /// raise IPCtrl_TextChanged for programmatic changes.
        /// </summary>
        private bool _isSetByUser = true;

        /// <summary>
        /// 文本改变事件
        /// </summary>
        public event EventHandler<AsyncEventWithNoDataArgs> IPCtrl_TextChanged;

        public IPControl()
        {
            this.InitializeComponent();
            // Hooks each box's digit-limit and auto-advance handler. The same handlers are also
            // called directly from TextboxTextCheck with a null event argument.
            this.txtboxFirstPart.PreviewTextInput += new TextCompositionEventHandler(txtboxFirstPart_PreviewTextInput);
            this.txtboxSecondPart.PreviewTextInput += new TextCompositionEventHandler(txtboxSecondPart_PreviewTextInput);
            this.txtboxThridPart.PreviewTextInput += new TextCompositionEventHandler(txtboxThridPart_PreviewTextInput);
            this.txtboxFourthPart.PreviewTextInput += new TextCompositionEventHandler(txtboxFourthPart_PreviewTextInput);
        }


        #region FocusManagement

        /// <summary>
        /// 当第一框输满后,焦点自动将转到第二框
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void txtboxFirstPart_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // With text selected, the input is let through so it replaces the selection, even in a
            // box that already holds three characters.
            if (txtboxFirstPart.SelectedText != string.Empty)
            {
                txtboxFirstPart.Focus();
                return;
            }

            // A full box with the caret inside it rejects the keystroke. When called from
            // TextboxTextCheck, e is null, so only the early return applies.
            if (txtboxFirstPart.Text.Length == 3 && txtboxFirstPart.CaretIndex != txtboxFirstPart.Text.Length)
            {
                if (e != null)
                {
                    e.Handled = true;
                }

                return;
            }
            else if (txtboxFirstPart.Text.Length == 3)
            {
                // A full box with the caret at its end passes focus on. For example, typing "1",
                // "9", "2" makes the text "192" with the caret at 3, and TextboxTextCheck then
                // routes here and focuses the second box.
                txtboxSecondPart.Focus();
                //只选中有内容的txbxSecondPart
                if (!string.IsNullOrEmpty(txtboxSecondPart.Text))
                {
                    txtboxSecondPart.SelectAll();
                }
            }
        }

        /// <summary>
        /// Same rules as the first box, advancing to the third box.
        /// </summary>
        public void txtboxSecondPart_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (txtboxSecondPart.SelectedText != string.Empty)
            {
                txtboxSecondPart.Focus();
                return;
            }

            if (txtboxSecondPart.Text.Length == 3 && txtboxSecondPart.CaretIndex != txtboxSecondPart.Text.Length)
            {
                if (e != null)
                {
                    e.Handled = true;
                }

                return;
            }
            else if (txtboxSecondPart.Text.Length == 3)
            {
                txtboxThridPart.Focus();
                //只选中有内容的txbxThridPart
                if (!string.IsNullOrEmpty(txtboxThridPart.Text))
                {
                    txtboxThridPart.SelectAll();
                }
            }
        }

        /// <summary>
        /// Same rules as the first box, advancing to the fourth box.
        /// </summary>
        public void txtboxThridPart_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (txtboxThridPart.SelectedText != string.Empty)
            {
                txtboxThridPart.Focus();
                return;
            }

            if (txtboxThridPart.Text.Length == 3 && txtboxThridPart.CaretIndex != txtboxThridPart.Text.Length)
            {
                if (e != null)
                {
                    e.Handled = true;
                }

                return;
            }
            else if (txtboxThridPart.Text.Length == 3)
            {
                txtboxFourthPart.Focus();
                //只选中有内容的txbxFourthPart
                if (!string.IsNullOrEmpty(txtboxFourthPart.Text))
                {
                    txtboxFourthPart.SelectAll();
                }
            }
        }

        public void txtboxFourthPart_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (txtboxFourthPart.SelectedText != string.Empty)
            {
                txtboxFourthPart.Focus();
                return;
            }

            // The last box has no box to advance to, so it only blocks input into a full box when
            // the caret is not at the end.
            if (txtboxFourthPart.Text.Length == 3 && txtboxFourthPart.CaretIndex != txtboxFourthPart.Text.Length)
            {
                if (e != null)
                {
                    e.Handled = true;
                }

                return;
            }
        }
        #endregion

        #region 自定义函数


        /// <summary>
        /// 数字检查
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="maxNumber"></param>
        /// <param name="minNumber"></param>
        private void TextboxTextCheck(object sender, int maxNumber = 255, int minNumber = 0)
        {
            // Runs from TextChanged. Assigning Text here changes the text again, so the sanitized
            // and clamped value is what the box ends up showing.
            TextBox thebox = (TextBox)sender;

            //仅含有数字
            thebox.Text = GetNumberFromString(thebox.Text);

            //数值范围
            if (!string.IsNullOrWhiteSpace(thebox.Text))
            {
                // An empty result skips clamping. For example, with max 255, "300" becomes "255"
                // and the caret moves to the end. With a minimum of 1, "0" becomes "1".
                if (Convert.ToInt32(thebox.Text) > maxNumber)
                {
                    thebox.Text = maxNumber.ToString();
                    thebox.CaretIndex = thebox.Text.Length;
                }
                else if (Convert.ToInt32(thebox.Text) < minNumber)
                {
                    thebox.Text = minNumber.ToString();
                    thebox.CaretIndex = thebox.Text.Length;
                }
            }

            // After each accepted change, the matching PreviewTextInput handler runs with a null
            // argument so that auto-advance also happens when the third digit is entered.
            if (thebox == this.txtboxFirstPart)
            {
                txtboxFirstPart_PreviewTextInput(sender, null);
            }
            if (thebox == this.txtboxSecondPart)
            {
                txtboxSecondPart_PreviewTextInput(sender, null);
            }
            if (thebox == this.txtboxThridPart)
            {
                txtboxThridPart_PreviewTextInput(sender, null);
            }
            if (thebox == this.txtboxFourthPart)
            {
                txtboxFourthPart_PreviewTextInput(sender, null);
            }
        }

        /// <summary>
        /// 仅含有数字
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private static string GetNumberFromString(string str)
        {
            // Keeps characters in order and drops the rest. For example, "1a2.3" becomes "123" and
            // "abc" becomes an empty string.
            StringBuilder sb = new StringBuilder();
            foreach (char c in str)
            {
                // Only ASCII digits are kept, since Convert.ToInt32 rejects other digit forms.
                if (c >= '0' && c <= '9')
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }
        #endregion

        #region EventHandles
        /// <summary>
        /// 文本框变更
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Txtbox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (textBox == null)
            {
                return;
            }
           
            // Only the first box honours IPMinNumber/IPMaxNumber. The other three use the default
            // 0–255.
            if (textBox == this.txtboxFirstPart)
            {
                TextboxTextCheck(sender, _ipmaxnumber, _ipminnumber);
            }
            else
            {
                TextboxTextCheck(sender);
            }

            // The event carries null arguments and is skipped while _isSetByUser is false, that
            // is, during the IPText setter.
            if (IPCtrl_TextChanged != null && _isSetByUser == true)
            {
                IPCtrl_TextChanged(this, null);

            }
        }
        #region Keydown
        
        /// <summary>
        /// Set when a period in the second box first moves focus to the third. Once set, no method
        /// here clears it, so later periods take the Decimal/OemPeriod branch below, which moves
        /// only from a non-empty box.
        /// </summary>
        private bool focusMoved = false;

        /// <summary>
        /// 在文本框中按下某键
        /// 1、如果是.则跳至下个文本框中
        /// 2、如果是.则跳至下个文本框中
        /// 3、如果是.则跳至下个文本框中
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TxtboxFirstPart_KeyDown(object sender, KeyEventArgs e)
        {
            // The main-keyboard period jumps to the next box only when this box already has text.
            // Either way, the method stops here without marking the key handled.
            if (e.Key == Key.OemPeriod && e.Key != Key.Tab)
            {
                if ((txtboxFirstPart.Text) != string.Empty)
                {
                    txtboxSecondPart.Focus();
                }

                return;
            }

            // Tab is left to the default focus navigation.
            if (e.Key == Key.Tab)
            {
                return;
            }

            // Reached by the numeric-keypad decimal key, since OemPeriod returned above. The next
            // box's contents are selected when non-empty so the next digits overwrite them.
            if (e.Key == Key.Decimal || e.Key == Key.OemPeriod)
            {
                if (txtboxFirstPart.Text != string.Empty)
                {
                    if (this.txtboxSecondPart.Text != string.Empty)
                    {
                        this.txtboxSecondPart.Focus();
                        this.txtboxSecondPart.SelectAll();
                    }
                    else
                    {
                        this.txtboxSecondPart.Focus();
                    }
                    e.Handled = true;
                }

                return;
            }

            // Right or Down with the caret at the end moves to the start of the next box and
            // swallows the key.
            if (e.Key == Key.Right || e.Key == Key.OemPeriod || e.Key == Key.Down)
            {
                if (txtboxFirstPart.CaretIndex == txtboxFirstPart.Text.Length)
                {
                    txtboxSecondPart.SelectionStart = 0;
                    this.txtboxSecondPart.Focus();
                    e.Handled = true;
                    return;
                }
            }

            // Inside the box, Up moves the caret one place left and Down one place right. Down
            // only gets here when the caret is not at the end.
            if (e.Key == Key.Up)
            {
                if (txtboxFirstPart.SelectionStart > 0)
                {
                    txtboxFirstPart.SelectionStart = txtboxFirstPart.SelectionStart - 1;
                    return;
                }
            }
            else if (e.Key == Key.Down)
            {
                txtboxFirstPart.SelectionStart++;
            }
        }

        private void TxtboxSecondPart_KeyDown(object sender, KeyEventArgs e)
        {
            // The first period in this box moves straight to the third box without checking
            // whether this box has text.
            if ((e.Key == Key.OemPeriod) && e.Key != Key.Tab && !focusMoved)
            {
                this.txtboxThridPart.Focus();
                focusMoved = true;
                return;
            }

            if (e.Key == Key.Tab)
            {
                return;
            }
            if (e.Key == Key.Decimal || e.Key == Key.OemPeriod)
            {
                if (this.txtboxSecondPart.Text != string.Empty)
                {
                    if (this.txtboxThridPart.Text != string.Empty)
                    {

                        this.txtboxThridPart.Focus();
                        this.txtboxThridPart.SelectAll();
                    }
                    else
                    {

                        this.txtboxThridPart.Focus();
                    }
                    e.Handled = true;
                }

                return;
            }
            // Unlike the first box, there is no Left/Up handling here for the first box, but the
            // following Left/Up branch moves back to the first box when the caret is at position
            // 0.
            if (e.Key == Key.Right || e.Key == Key.Down)
            {
                if (txtboxSecondPart.SelectionStart == txtboxSecondPart.Text.Length)
                {
                    txtboxThridPart.SelectionStart = 0;
                    this.txtboxThridPart.Focus();
                    e.Handled = true;
                    return;
                }
            }

            // Left or Up at position 0 moves back to the end of the previous box and swallows the
            // key.
            if (e.Key == Key.Left || e.Key == Key.Up)
            {
                if (txtboxSecondPart.SelectionStart == 0)
                {
                    txtboxFirstPart.SelectionStart = txtboxFirstPart.Text.Length;

                    this.txtboxFirstPart.Focus();
                    e.Handled = true;
                    return;
                }
            }

            if (e.Key == Key.Up)
            {
                if (txtboxSecondPart.SelectionStart > 0)
                {
                    txtboxSecondPart.SelectionStart = txtboxSecondPart.SelectionStart - 1;
                    return;
                }

            }
            else if (e.Key == Key.Down)
            {
                txtboxSecondPart.SelectionStart++;
                return;
            }

            // Backspace at the start with nothing selected moves to the end of the previous box.
            // The key is not marked handled.
            if (e.Key == Key.Back && txtboxSecondPart.SelectionStart == 0 && txtboxSecondPart.SelectedText == string.Empty)
            {
                txtboxFirstPart.SelectionStart = txtboxFirstPart.Text.Length;
                this.txtboxFirstPart.Focus();
            }
        }

        private void TxtboxThridPart_KeyDown(object sender, KeyEventArgs e)
        {
            // Same navigation rules as the first box, moving on to the fourth box and back to the
            // second.
            if (e.Key == Key.OemPeriod && e.Key != Key.Tab)
            {
                if ((txtboxThridPart.Text) != string.Empty)
                {
                    this.txtboxFourthPart.Focus();
                }
                return;
            }
            if (e.Key == Key.Tab)
            {
                return;
            }
            if (e.Key == Key.Decimal || e.Key == Key.OemPeriod)
            {
                if (txtboxThridPart.Text != string.Empty)
                {
                    if (this.txtboxFourthPart.Text != string.Empty)
                    {
                        this.txtboxFourthPart.Focus();
                        this.txtboxFourthPart.SelectAll();
                    }
                    else
                    {
                        this.txtboxFourthPart.Focus();
                    }
                    e.Handled = true;
                }

                return;
            }

            if (e.Key == Key.Right || e.Key == Key.OemPeriod || e.Key == Key.Down)
            {
                if (txtboxThridPart.SelectionStart == txtboxThridPart.Text.Length)
                {
                    txtboxFourthPart.SelectionStart = 0;
                    this.txtboxFourthPart.Focus();
                    e.Handled = true;
                    return;
                }
            }
            if (e.Key == Key.Left || e.Key == Key.Up)
            {
                if (txtboxThridPart.SelectionStart == 0)
                {
                    txtboxSecondPart.SelectionStart = txtboxSecondPart.Text.Length;
                    this.txtboxSecondPart.Focus();
                    e.Handled = true;
                    return;
                }
            }

            if (e.Key == Key.Up)
            {
                if (txtboxThridPart.SelectionStart > 0)
                {
                    txtboxThridPart.SelectionStart = txtboxThridPart.SelectionStart - 1;
                    return;
                }
            }
            else if (e.Key == Key.Down)
            {
                txtboxThridPart.SelectionStart++;
                return;
            }
            // Backspace at the very start of the third box steps back to the end of the second.
            if (e.Key == Key.Back && txtboxThridPart.SelectionStart == 0 && txtboxThridPart.SelectedText == string.Empty)
            {
                txtboxSecondPart.SelectionStart = txtboxSecondPart.Text.Length;
                this.txtboxSecondPart.Focus();
            }
        }

        private void TxtboxFourthPart_KeyDown(object sender, KeyEventArgs e)
        {
            // The fourth box has no next box, so only backward moves, caret stepping and backspace
            // are handled here.
            if (e.Key == Key.Left || e.Key == Key.Up)
            {
                if (txtboxFourthPart.SelectionStart == 0)
                {
                    txtboxThridPart.SelectionStart = txtboxThridPart.Text.Length;
                    this.txtboxThridPart.Focus();
                    e.Handled = true;
                    return;
                }
            }

            if (e.Key == Key.Up)
            {
                if (txtboxFourthPart.SelectionStart > 0)
                {
                    txtboxFourthPart.SelectionStart = txtboxFourthPart.SelectionStart - 1;
                    return;
                }
            }
            else if (e.Key == Key.Down)
            {
                txtboxFourthPart.SelectionStart++;
                return;
            }

            // Backspace at the very start of the fourth box steps back to the end of the third.
            if (e.Key == Key.Back && txtboxFourthPart.SelectionStart == 0 && txtboxFourthPart.SelectedText == string.Empty)
            {
                txtboxThridPart.SelectionStart = txtboxThridPart.Text.Length;
                this.txtboxThridPart.Focus();
            }
        }
        #endregion
        #endregion

        #region 自定义属性

        /// <summary>
        /// 得到或设置IPText属性
        /// </summary>
        public string IPText
        {
            get
            {
                // Only a fully empty control yields an empty string. Partial input still gets all
                // three dots; for example, "192", "168", "" and "1" give "192.168..1".
                if (this.txtboxFirstPart.Text == string.Empty && this.txtboxSecondPart.Text == string.Empty && this.txtboxThridPart.Text == string.Empty && this.txtboxFourthPart.Text == string.Empty)
                {
                    _iPText = string.Empty;
                }
                else
                {
                    _iPText = this.txtboxFirstPart.Text + "." + this.txtboxSecondPart.Text + "." + this.txtboxThridPart.Text + "." + this.txtboxFourthPart.Text;
                }

                return _iPText;
            }

            set
            {
                // Parts beyond the fourth are ignored and missing ones leave their boxes empty.
                // For example, "10.0.0" fills three boxes and clears the fourth.
                string[] ips = value.Split(new char[] { '.' });
                // Must be cleared before the Text assignments, since each one raises TextChanged.
                this._isSetByUser = false;
                // Each assignment still passes through TextboxTextCheck, so a part such as "300"
                // is shown as "255".
                if (ips.Length >= 1)
                {
                    this.txtboxFirstPart.Text = ips[0];
                }
                else
                {
                    this.txtboxFirstPart.Text = string.Empty;
                }
                if (ips.Length >= 2)
                {
                    this.txtboxSecondPart.Text = ips[1];
                }
                else
                {
                    this.txtboxSecondPart.Text = string.Empty;
                }
                if (ips.Length >= 3)
                {
                    this.txtboxThridPart.Text = ips[2];
                }
                else
                {
                    this.txtboxThridPart.Text = string.Empty;
                }

                if (ips.Length >= 4)
                {
                    this.txtboxFourthPart.Text = ips[3];
                }
                else
                {
                    this.txtboxFourthPart.Text = string.Empty;
                }
                this._isSetByUser = true;
                // Stores the raw assigned string, but the getter recomputes the value from the
                // boxes, so reads return the sanitized form.
                _iPText = value;
            }
        }



        /// <summary>
        /// Upper clamp applied to the first box only.
        /// </summary>
        private int _ipmaxnumber = 255;
        /// <summary>
        /// IP最大值
        /// </summary>
        public int IPMaxNumber
        {
            get { return _ipmaxnumber; }
            set { _ipmaxnumber = value; }
        }

        /// <summary>
        /// Lower clamp applied to the first box only.
        /// </summary>
        private int _ipminnumber = 0;
        /// <summary>
        /// IP最小值
        /// </summary>
        public int IPMinNumber
        {
            get { return _ipminnumber; }
            set { _ipminnumber = value; }
        }

        /// <summary>
        /// 数字型分隔符,目前固定一个小数点
        /// </summary>
        private string DecimalSeparator
        {
            get
            {
                return ".";
            }
        }
        #endregion

        #region Keyups
       /// <summary>
       /// 重写Keyup方法
       /// </summary>
       /// <param name="sender"></param>
       /// <param name="e"></param>
        private void TxtboxFirstPart_KeyUp(object sender, KeyEventArgs e)
        {
            // Replays the KeyDown rules on key release, so each navigation rule is checked on both
            // press and release for the first three boxes.
            this.TxtboxFirstPart_KeyDown(sender, e);
        }

        private void TxtboxSecondPart_KeyUp(object sender, KeyEventArgs e)
        {
            this.TxtboxSecondPart_KeyDown(sender, e);
        }

        private void TxtboxThridPart_KeyUp(object sender, KeyEventArgs e)
        {
            this.TxtboxThridPart_KeyDown(sender, e);
        }
        #endregion

    }
}
