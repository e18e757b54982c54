/*
 * Starts the loading animation on TVChannelLoadingImage whenever the control becomes visible, and
 * stops it when the control is hidden.
 */
using System.Windows;

namespace Obrinix.UITopWindow
{
    /// <summary>
    /// TVChannelLoading.xaml 的交互逻辑
    /// </summary>
    public partial class TVChannelLoading
    {
        public TVChannelLoading()
        {
            InitializeComponent();
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (Visibility == Visibility.Visible)
            {
                var sb = (System.Windows.Media.Animation.Storyboard)FindResource("TVChannelLoadingAnimation");
                // Passing true makes the storyboard controllable; without it, the Stop call in the
                // else branch would have no effect.
                sb.Begin(TVChannelLoadingImage, true);
            }
            else
            {
                var sb = (System.Windows.Media.Animation.Storyboard)FindResource("TVChannelLoadingAnimation");
                sb.Stop(TVChannelLoadingImage);
            }
        }
    }
}
