using System;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Controls;
using System.Text.RegularExpressions;
using System.Windows.Input;

namespace Obrinix.Presentation.AppSettingPlugin
{
    public class OpacityTextBox : TextBox
    {
        /// <summary>
        /// The opacity value when the cursor is on the text box
        /// </summary>
        string orgOpacityValue = String.Empty;

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            this.GotFocus += new RoutedEventHandler(OpacityTextBox_GotFocus);
            this.LostKeyboardFocus += new KeyboardFocusChangedEventHandler(OpacityTextBox_LostKeyboardFocus);
            this.PreviewKeyDown += new KeyEventHandler(OpacityTextBox_PreviewKeyDown);
            this.PreviewTextInput += new TextCompositionEventHandler(OpacityTextBox_PreviewTextInput);
            this.TextChanged += new TextChangedEventHandler(OpacityTextBox_TextChanged);
        }

        /// <summary>
        /// This is the essential method to guarantee the OpacityTextBox can actually input what you want in the initialize step.
        /// Not only the length but also the format is qualified.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OpacityTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextChange[] c = new TextChange[e.Changes.Count];
            e.Changes.CopyTo(c, 0);
            // Catches changes that bypass text input, such as paste or assignment, and restores
            // the snapshot taken on focus.
            if (!IsInputOK(this.Text))
            {
                this.Text = orgOpacityValue;
            }
        }


        void OpacityTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Builds the text as it would look after the typed characters replace the selection,
            // so a bad keystroke is dropped before it lands. With "7" and the caret at the end,
            // "5" gives "75" and is kept; with "75", "5" gives "755" and is dropped.
            string str = this.Text.Remove(this.SelectionStart, this.SelectionLength);
            str = str.Insert(this.SelectionStart, e.Text);
            if (!IsInputOK(str))
            {
                e.Handled = true;
                return;
            }

            e.Handled = false;
        }

        void OpacityTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
          
        }

        void OpacityTextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            UpdateOpacityValue();
        }

        /// <summary>
        /// This is kind of a conclusion inspection to examine whether the value of the textBox is  an valid rate form or not.
        /// After examine the text's value, the process will go further by keeping the original format/handling illegal input.
        /// </summary>
        private void UpdateOpacityValue()
        {
            // Nothing was edited since focus, so the text is left as it is, including its format.
            if (orgOpacityValue.Equals(this.Text) == true)
            {
                return;
            }

            if (IsNumberMatch(this.Text) == false)
            {
                this.Text = orgOpacityValue;
                return;
            }

            int tmp = GetNumberInt(Text);
            if (tmp >= 64 && tmp <= 100)
            {
                // Normalizes the stored form, so "75" becomes "75%".
                Text = String.Format("{0}%", tmp.ToString());
            }
            else
            {
                this.Text = orgOpacityValue;
            }
        }

        void OpacityTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // This snapshot is the value every rejected edit and every out-of-range entry falls
            // back to.
            orgOpacityValue = this.Text;
            // Typing then replaces the whole value, and PreviewTextInput checks only the new
            // characters.
            SelectAll();
        }

        /// <summary>
        /// Examine whether the input is in the mod form such as 64, 7%, 100% or not
        /// </summary>
        /// <param name="_string"></param>
        /// <returns></returns>
        private bool IsInputOK(string _string)
        {
            // Accepts partial forms met while typing, such as "", "1", "10", "6" and 60 to 100,
            // each with an optional "%". Values like "60" pass here but are rejected on focus
            // loss.
            var regexRule = "^((6[0-9])|([7-9][0-9])|100|1|10|6|7|8|9|0|00)?%?$";
            Regex reg = new Regex(regexRule);
            return reg.IsMatch(_string);
        }



        /// <summary>
        /// Examine whether the input is in the number form such as 64, 89 ,100
        /// </summary>
        /// <param name="_string"></param>
        /// <returns></returns>
        private bool IsNumberMatch(string _string)
        {
            // The empty alternative lets "" and "%" match. They parse to 0, which fails the range
            // check below, so the previous value comes back.
            var regexRule = "^((6[4-9])|([7-9][0-9])|100|)%?$";
            Regex reg = new Regex(regexRule);
            return reg.IsMatch(_string);
        }

        /// <summary>
        /// In the end of the inspection of the rate form, the process will get into this method to change the value of the rate to be an int 
        /// than to be reset to be an qualified value.
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static int GetNumberInt(string str)
        {
            int result = 0;
            if (str != null && str != string.Empty)
            {
                // Removes everything except digits and dots, so "75%" becomes "75".
                str = System.Text.RegularExpressions.Regex.Replace(str, @"[^\d.\d]", "");
            }

            if (!str.Equals(string.Empty) && System.Text.RegularExpressions.Regex.IsMatch(str, @"^[+-]?\d*[.]?\d*$"))
                result = int.Parse(str);
            return result;
        }
    }
}
