/*
 * A modal message box for the HDD move plugin. The constructor takes the button and image enums
 * and uses them to choose the button captions, the focus and an optional icon, binds the message
 * text to itself, and sets the window height from its content. A button click, or the matching
 * command when shortcuts are enabled, records a yes/no result and closes the dialog. MsgBoxReslut
 * reports that result, which stays No unless the OK path ran.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
 
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.UISharedControl;

namespace Obrinix.Presentation.HDDMovePlugin
{
    // Interaction logic for HDDMessageDialog.xaml
    /// <summary>
    /// HDDMessageDialog.xaml 的交互逻辑
    /// </summary>
    public partial class HDDMessageDialog : ObrinixAnimationDialogBase, INotifyPropertyChanged
    {
        private string _message = string.Empty;
        private HDDMsgBoxResult _msgboxres = HDDMsgBoxResult.HDDMsgBoxRes_No;
        /// <summary>
        /// This is set only for the yes/no layout, so the command handlers below report the
        /// shortcuts as available only when both buttons exist.
        /// </summary>
        private bool bCanShortCut = false;

        public string Message
        {
            get
            {
                return _message;
            }
            private set
            {
                _message = value;
                // Raises the notification so the binding picks up the new text, because the
                // DataContext is the dialog itself.
                OnPropertyChanged("Message");
            }
        }

        public HDDMsgBoxResult MsgBoxReslut
        {
            get
            {
                return _msgboxres;
            }
        }
        public HDDMessageDialog(string content, string cation, HDDMsgBoxBtn btn, HDDMsgBoxImg img)
            : base(ActionType.ShowDialog)
        {
            this.InitializeComponent();

            this.CancelBtn.IsDefault = true;

            switch (btn)
            {
                case HDDMsgBoxBtn.HDDMsgBoxBtn_YesNo:
                    this.OkBtn.Content = GetString.GetResourceFromResourceDictionary("SET_COMMON_1");
                    this.CancelBtn.Content = GetString.GetResourceFromResourceDictionary("SET_COMMON_2");
                    this.bCanShortCut = true;
                    this.OkBtn.Focus();
                    break;
                // Any other button value gives a single-button layout: OK is hidden and cannot be
                // clicked, so the only possible result is No.
                default:
                    this.OkBtn.Visibility = Visibility.Hidden;
                    this.CancelBtn.Content = GetString.GetResourceFromResourceDictionary("M_COMMON_013");
                    this.CancelBtn.Focus();
                    break;
            }

            switch (img)
            {
                case HDDMsgBoxImg.HDDMsgBoxImg_Error_NEW:
                    this.MessageErrorImage.Visibility = Visibility.Visible;
                    break;

                case HDDMsgBoxImg.HDDMsgBoxImg_Warning_NEW:
                    this.MessageWarningImage.Visibility = Visibility.Visible;
                    break;

                // Any other image value collapses both icons, so no icon shows and takes no space.
                default:
                    this.MessageErrorImage.Visibility = Visibility.Collapsed;
                    this.MessageWarningImage.Visibility = Visibility.Collapsed;
                    break;
            }

            this.Message = content;
            this.Title = GetString.GetResourceFromResourceDictionary("APP_NAME");
            this.OkBtn.Click += new RoutedEventHandler(OkBtn_Click);
            this.CancelBtn.Click += new RoutedEventHandler(CancelBtn_Click);

            this.DataContext = this;
            // Measuring with unlimited space gives the border's natural size, and the window is 60
            // taller than that. For example, a desired height of 140 gives a window 200 high.
            this.MainBorder.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

            this.Height = this.MainBorder.DesiredSize.Height + 60;
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            _msgboxres = HDDMsgBoxResult.HDDMsgBoxRes_Yes;
            this.CloseDialog();
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            _msgboxres = HDDMsgBoxResult.HDDMsgBoxRes_No;
            this.CloseDialog();
        }

        /// <summary>
        /// CanExecute is left at its default of false unless shortcuts are enabled, so the command
        /// does nothing in the single-button layout.
        /// </summary>
        private void OKButton_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (bCanShortCut)
            {
                e.CanExecute = true;
            }
        }

        private void OKButton_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Routes through the click handler, so the shortcut records Yes and closes the dialog
            // in the same way as a click.
            this.OkBtn_Click(this, e);
        }

        private void CancelButton_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (bCanShortCut)
            {
                e.CanExecute = true;
            }
        }

        private void CancelButton_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.CancelBtn_Click(this, e);
        }

        #region INotifyPropertyChanged 成员

        public event PropertyChangedEventHandler PropertyChanged;


        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        public override void CloseDialog()
        {
            // Resets the inherited close type to ShowDialog before the base class closes the
            // window.
            _enumCloseType = ActionType.ShowDialog;
            base.CloseDialog();
        }

    }
}
