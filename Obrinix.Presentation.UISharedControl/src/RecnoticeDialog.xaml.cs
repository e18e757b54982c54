using System;
using System.Windows;
using System.Windows.Controls;
using Obrinix.Common;
using Obrinix.Presentation.ComDef;

namespace Obrinix.Presentation.UISharedControl
{
    /// <summary>
    /// The notice shown on the home screen about a reservation (its title and a message). OK and
    /// close hide it and raise OkHandler or CloseHandler.
    /// </summary>
    public partial class RecnoticeDialog : UserControl
    {
        public event EventHandler OkHandler;
        public event EventHandler CloseHandler;

        public RecnoticeDialog()
        {
            this.InitializeComponent();
            OkButton.Content = GetString.GetResourceFromResourceDictionary("M_COMMON_013");
            CloseButton.Content = GetString.GetResourceFromResourceDictionary("D_RECERR_01_02");
        }

        /// <summary>
        /// Shows the notice for the schedule. A fade-out left on the control is cleared first.
        /// </summary>
        public void ObrinixRecnoticeDialog(RecordingSchedule schedule, string message)
        {
            TitleText.Text = schedule.title;
            MessageText.Text = message;
            BeginAnimation(OpacityProperty, null);
            Opacity = 1.0;
            Visibility = Visibility.Visible;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            Visibility = Visibility.Collapsed;
            if (OkHandler != null)
            {
                OkHandler(this, EventArgs.Empty);
            }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Visibility = Visibility.Collapsed;
            if (CloseHandler != null)
            {
                CloseHandler(this, EventArgs.Empty);
            }
        }
    }
}
