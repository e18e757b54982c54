/*
 * Shows a list of records to alert the user about, with a theme-dependent alert icon and either a
 * single OK button or a yes/no pair, and keeps in ReturnButton which button ended it. The dialog
 * binds to itself, so the list and the icon path are read through its own properties. The button
 * handlers and both commands end the dialog through the class's own Close, which sets the close
 * type to CLOSE before the base CloseDialog.
 */
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Obrinix.Common;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.UISharedControl;

namespace Obrinix.Presentation.HDDMovePlugin
{
    /// <summary>
    ///     HDDMoveListDialog.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class HDDMoveListDialog : ObrinixAnimationDialogBase
    {
        #region Definitions

        public enum ReturnButtonEnum
        {
            OK,
            YES,
            NO
        }

        #endregion

        #region Fields

        /// <summary>
        /// Starts at OK, the enum's first value, so closing by Escape or the exit command leaves
        /// the caller reading OK.
        /// </summary>
        private ReturnButtonEnum _returnButton;

        private ObservableCollection<Record> recordsToAlertUser;

        #endregion

        #region Properties

        public ReturnButtonEnum ReturnButton
        {
            get { return _returnButton; }
        }

        public ObservableCollection<Record> RecordsToAlertUser
        {
            get { return recordsToAlertUser; }
            set { recordsToAlertUser = value; }
        }

        public string AlertImage
        {
            get
            {
                // Any theme mode other than light gets the icon from the dark dictionary.
                if (AppSettingMgr.GetInstance().GetApplicationThemeMode() == ApplicationThemeMode.APP_THEME_MODE_LIGHT)
                {
                    return "/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/SchedulePlugin/icon_dialog_alert.png";
                }
                else
                {
                    return "/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary_Dark/SchedulePlugin/icon_dialog_alert.png";
                }
            }
        }

        #endregion

        public HDDMoveListDialog(ObservableCollection<Record> list, Window owner, string text, bool bOkMode = true) : base(ActionType.SHOW)
        {
            RecordsToAlertUser = list;
            // Set before InitializeComponent so the XAML bindings find this object as their source
            // as soon as they are created.
            DataContext = this;
            InitializeComponent();

            this.Title = GetString.GetResourceFromResourceDictionary("APP_NAME");
            OkBtn.Focus();

            if (owner != null)
            {
                this.Owner = owner;
            }

            // OK mode hides Cancel; otherwise both buttons take their texts from the resource
            // dictionary.
            if (bOkMode == true)
            {
                CancelBtn.Visibility = Visibility.Collapsed;
            }
            else
            {
                OkBtn.Content = GetString.GetResourceFromResourceDictionary("SET_COMMON_1");
                CancelBtn.Visibility = Visibility.Visible;
                CancelBtn.Content = GetString.GetResourceFromResourceDictionary("SET_COMMON_2");
            }

            // An empty text keeps whatever description the XAML sets.
            if (text != string.Empty)
            {
                DescriptionText.Text = text;
            }
        }


        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();

            // The Cancel button's visibility tells which mode the constructor chose: collapsed
            // means OK mode, so the result is OK, otherwise YES.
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
            this.Close();
            _returnButton = ReturnButtonEnum.NO;
        }

        /// <summary>
        /// Both button handlers and both commands end the dialog through this method.
        /// </summary>
        public void Close()
        {
            _enumCloseType = ActionType.CLOSE;
            this.CloseDialog();
        }


        private void ExitApp_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void ExitApp_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Close();
        }

        private void ESCExit_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void ESCExit_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Close();
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // With Alt held, WPF reports the key as Key.System and puts the real key in SystemKey;
            // every Alt combination except Alt+F4 is swallowed here, so Alt+F4 can still close the
            // window.
            if (e.KeyboardDevice.Modifiers == ModifierKeys.Alt && e.SystemKey != Key.F4)
            {
                e.Handled = true;
            }
        }
    }
}
