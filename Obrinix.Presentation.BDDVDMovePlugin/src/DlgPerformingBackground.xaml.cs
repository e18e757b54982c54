/*
 * Yes/No dialog shown while a task runs in the background: either button disables the buttons and
 * raises ButtonPressed, and listeners tell the answers apart by Good, which only Yes sets to true.
 * Escape and the exit command act like No, and Close ends the dialog with ActionType.No.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using Obrinix.Common;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.UISharedControl;
using System.ComponentModel;

namespace Obrinix.Presentation.BDDVDMovePlugin
{
    /// <summary>
    /// Interaction logic for DlgPerformingBackground.xaml
    /// </summary>
    public partial class DlgPerformingBackground : ObrinixAnimationDialogBase, INotifyPropertyChanged
    {
        #region INotifyPropertyChanged메서드
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            // 프로퍼티명을 매개변수로 하면서 OnPropertyChanged 메서드를 호출
        }
        #endregion

        /// <summary>
        /// Starts true; it is set false by the constructor when isNoBtnDisabled is passed and by
        /// either button click.
        /// </summary>
        private bool _btnEnabled = true;

        /// <summary>
        /// errorText fills ErrorDescription, the dialog is centred on owner when one is given, and
        /// focus starts on the No button.
        /// </summary>
        public DlgPerformingBackground(string errorText = "", Window owner = null, bool isNoBtnDisabled = false)
            : base(ActionType.Cancel)
        {
            InitializeComponent();
            Title = GetString.GetResourceFromResourceDictionary("APP_NAME");
     
            this.ErrorDescription.Text = errorText;

            Good = false;

            if (owner != null)
            {
                this.Owner = owner;
            }
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            YesButton.Click += new RoutedEventHandler(YesButton_Click);
            NoButton.Click += new RoutedEventHandler(NoButton_Click);

            if (isNoBtnDisabled)
            {
                BtnEnabled = false;
            }

            NoButton.Focus();
        }

        public bool BtnEnabled
        {
            get { return _btnEnabled; }
            set
            {
                _btnEnabled = value;
                OnPropertyChanged("BtnEnabled");
            }
        }

        /// <summary>
        /// Raised with the same empty arguments by both buttons; sender is the clicked button or
        /// the command source, so listeners read Good to learn the answer.
        /// </summary>
        public event EventHandler<AsyncEventWithNoDataArgs> ButtonPressed;

        private void YesButton_Click(object sender, RoutedEventArgs e)
        {
            BtnEnabled = false;
            // Good is set before the event is raised so that handlers already see the Yes answer.
            Good = true;
            if (ButtonPressed != null)
            {
                ButtonPressed(sender, new AsyncEventWithNoDataArgs(null, false, null));
            }
        }

        private void NoButton_Click(object sender, RoutedEventArgs e)
        {
            BtnEnabled = false;
            if (ButtonPressed != null)
            {
                ButtonPressed(sender, new AsyncEventWithNoDataArgs(null, false, null));
            }
        }

        public bool Good { get; set; }

        public void Close()
        {
            // The close type is set to No before closing, whichever button was pressed earlier.
            _enumCloseType = Presentation.UISharedControl.ActionType.No;
            this.CloseDialog();
        }

        private void ExitApp_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void ExitApp_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Passes null event arguments, which NoButton_Click does not read.
            this.NoButton_Click(sender, null);
        }

        private void ESCExit_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void ESCExit_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.NoButton_Click(sender, null);
        }

        private void Window_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Dragging with the left mouse button moves the dialog.
            this.DragMove();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
