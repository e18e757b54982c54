/*
 * Shows a message dialog in one of two modes: a single OK button, or two buttons relabelled from
 * resources that answer YES or NO. Clicking a button closes the dialog and records the choice,
 * which callers read from ReturnButton. Esc and Ctrl+Q close the dialog without recording
 * anything.
 */
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.UISharedControl;

namespace Obrinix.Presentation.BDDVDMovePlugin
{
    public partial class BDDVDRecordListDialog : ObrinixAnimationDialogBase
    {
        /// <summary>
        /// Defaults to OK (0), so a dialog dismissed with Esc or Ctrl+Q reports OK in either mode.
        /// </summary>
        private ReturnButtonEnum _returnButton;
        /// <summary>
        /// 取得使用者點選哪一個按鈕
        /// </summary>
        public ReturnButtonEnum ReturnButton
        {
            get
            {
                return _returnButton;
            }
        }

        public BDDVDRecordListDialog(Window owner, string text, bool bOkMode = true)
            : base(ActionType.Closed)
        {
            this.InitializeComponent();
            this.Title = Obrinix.Presentation.ComDef.GetString.GetResourceFromResourceDictionary("APP_NAME");
            OkBtn.Focus();
            //設定owner
            if (owner != null)
            {
                Owner = owner;
            }
            //因為UnplugFull需要OKNO兩按鈕選擇，未完成之工作需要OK CANCEL模式
            if (bOkMode)
            {
                // If bOkMode is true, only OK is shown. If it is false, OK and Cancel are
                // relabelled from SET_COMMON_1 and SET_COMMON_2 and act as YES and NO.
                CancelBtn.Visibility = Visibility.Collapsed;
            }
            else
            {
                OkBtn.Content = Obrinix.Presentation.ComDef.GetString.GetResourceFromResourceDictionary("SET_COMMON_1");
                CancelBtn.Visibility = Visibility.Visible;
                CancelBtn.Content = Obrinix.Presentation.ComDef.GetString.GetResourceFromResourceDictionary("SET_COMMON_2");
            }
            // An empty text keeps the description defined in the markup.
            if (text != string.Empty)
            {
                DescriptionText.Text = text;
            }
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
            // The mode is read back from Cancel's visibility: collapsed (bOkMode true) gives OK,
            // and visible gives YES.
            if (CancelBtn.Visibility == Visibility.Collapsed)
            {
                _returnButton = ReturnButtonEnum.OK;
            }
            else
            {
                _returnButton = ReturnButtonEnum.YES;
            }
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
            _returnButton = ReturnButtonEnum.NO;
        }

        public void Close()
        {
            // Switches the base close type from Closed, passed in the constructor, to Hide before
            // the base CloseDialog runs; both button handlers and both key commands close through
            // here.
            _enumCloseType = ActionType.Hide;

            CloseDialog();
        }

        #region ExitCmdKey
        /// <summary>
        /// ctrl+q判斷式
        /// </summary>
        /// <param name="sender">連結</param>
        /// <param name="e">CanExecuteRoutedEventArgs</param>
        private void ExitApp_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Both exit commands are always available here, unlike in BDDVDMoveProgress, which
            // gates them on its stop button.
            e.CanExecute = true;
        }

        /// <summary>
        /// ctrl+q
        /// </summary>
        /// <param name="sender">連結</param>
        /// <param name="e">事件</param>
        private void ExitApp_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.Close();
        }
        #endregion
        #region ESCKey
        /// <summary>
        /// ESC判示式
        /// </summary>
        /// <param name="sender">連結</param>
        /// <param name="e">CanExecuteRoutedEventArgs</param>
        private void ESCExit_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void ESCExit_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.Close();
        }
        #endregion

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Swallows Alt+key combinations other than Alt+F4, the same as the progress dialog.
            if (e.KeyboardDevice.Modifiers == ModifierKeys.Alt)
            {
                if (e.SystemKey != Key.F4)
                {
                    e.Handled = true;
                }
            }
        }
        /// <summary>
        /// 記錄哪一個按鈕被按了
        /// </summary>
        public enum ReturnButtonEnum
        {
            /// <summary>
            /// OK belongs to the single-button mode, and YES and NO to the two-button mode.
            /// </summary>
            OK = 0,
            YES = 1,
            NO = 2,
        }
    }
}
