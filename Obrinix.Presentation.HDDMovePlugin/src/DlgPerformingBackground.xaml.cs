/*
 * Shows a themed yes/no alert dialog whose two buttons both raise one ButtonPressed event, so
 * callers tell the answer apart by the Good flag. Good starts false in the constructor, and only
 * the Yes handler sets it true. Either button also clears BtnEnabled, raising PropertyChanged so
 * bound buttons can disable after one press. The exit and Escape commands go through the No path
 * and so count as a refusal, while the close button skips the event and closes the dialog
 * directly.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Markup;
using Obrinix.Presentation.UISharedControl;
using Obrinix.Presentation.ComDef;
using System.ComponentModel;
using Obrinix.Common;

namespace Obrinix.Presentation.HDDMovePlugin
{
    public partial class DlgPerformingBackground : ObrinixAnimationDialogBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Starts true; the constructor clears it when isNoBtnDisabled is set, and every button
        /// press clears it again.
        /// </summary>
        private bool _btnEnabled = true;

        public String AlertImage
        {
            get
            {
                String ImgPath = String.Empty;
                ApplicationThemeMode thememode = AppSettingMgr.GetInstance().GetApplicationThemeMode();
                // Only LIGHT picks the light-theme icon; every other theme mode falls through to
                // the dark dictionary path.
                if (thememode == ApplicationThemeMode.LIGHT)
                {
                    ImgPath = "/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary/VideoExport/icon_dialog_alert.png";
                }
                else
                {
                    ImgPath = "/Obrinix.Presentation.UIPartsResource;component/UIPartsDictionary_Dark/VideoExport/icon_dialog_alert.png";
                }

                return ImgPath;
            }
        }

        public DlgPerformingBackground(string errorText = "", Window owner = null, bool isNoBtnDisabled = false)
            : base(ActionType.CANCELEXIT)
        {
            this.InitializeComponent();
            Title = GetString.GetResourceFromResourceDictionary("APP_NAME");
            ErrorDescription.Text = errorText;
            // Reset so that any answer other than Yes, including Escape and exit, leaves Good
            // false.
            Good = false;
            if (null != owner)
            {
                this.Owner = owner;
            }
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            this.YesButton.Click += new RoutedEventHandler(YesButton_Click);
            this.NoButton.Click += new RoutedEventHandler(NoButton_Click);
            if (isNoBtnDisabled)
            {
                this.BtnEnabled = false;
            }
            this.NoButton.Focus();
            // Measures the content with no size limit to get its natural height, then sizes the
            // window to fit: a desired height of 140 gives a window 200 high.
            this.MainBorder.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            this.Height = this.MainBorder.DesiredSize.Height + 60;
        }

        public bool BtnEnabled
        {
            get
            {
                return _btnEnabled;
            }
            set
            {
                _btnEnabled = value;
                OnPropertyChanged("BtnEnabled");
            }
        }
		
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        public event EventHandler<AsyncEventWithNoDataArgs> ButtonPressed;
        private void YesButton_Click(object sender, RoutedEventArgs e)
        {
            BtnEnabled = false;
            Good = true;
            if (null != this.ButtonPressed)
            {
                this.ButtonPressed(sender, new AsyncEventWithNoDataArgs(null));
            }
        }

        private void NoButton_Click(object sender, RoutedEventArgs e)
        {
            BtnEnabled = false;
            if (null != this.ButtonPressed)
            {
                this.ButtonPressed(sender, new AsyncEventWithNoDataArgs(null));
            }
        }

        public bool Good { get; set; }

        public override void CloseDialog()
        {
            // Replaces the CANCELEXIT close type given to the base constructor before delegating
            // to the base close.
            _enumCloseType = ActionType.IGNOREEXIT;
            base.CloseDialog();
        }

        protected override void ExitApp_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Passes a null event argument; NoButton_Click never reads it.
            this.NoButton_Click(sender, null);
        }

        protected override void ESCExit_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            NoButton_Click(sender, null);
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {               
            // Closes without raising ButtonPressed, so subscribers are not told of this close.
            CloseDialog();
        }
    }
}
