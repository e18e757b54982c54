/*
 * A loading indicator that spins a rotation endlessly. When the control is loaded, it builds one
 * storyboard that turns the element named LoadingRotate from 0 to 360 degrees every second,
 * forever. Callers then start and stop it through the begin and stop methods. Because the
 * storyboard exists only after Loaded fires, calls made earlier do nothing.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace Obrinix.UITopWindow
{
    /// <summary>
    /// ObrinixVideoLoading.xaml 的交互逻辑
    /// </summary>
    public partial class ObrinixVideoLoading
    {
        /// <summary>
        /// Stays null until the first Loaded event. Both animation methods check for null, so
        /// calling them before load is a no-op.
        /// </summary>
        private Storyboard loadStoryBoard = null;

        /// <summary>
        /// 构造函数
        /// </summary>
        public ObrinixVideoLoading()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(ObrinixVideoLoading_Loaded);
        }

        private void ObrinixVideoLoading_Loaded(object sender, RoutedEventArgs e)
        {
            DoubleAnimation doubleAnimation = new DoubleAnimation();
            doubleAnimation.Duration = TimeSpan.FromSeconds(1);
            doubleAnimation.From = 0;
            doubleAnimation.To = 360;
            doubleAnimation.FillBehavior = FillBehavior.HoldEnd;
            doubleAnimation.RepeatBehavior = RepeatBehavior.Forever;

            if (loadStoryBoard == null)
            {
                loadStoryBoard = new Storyboard();
            }

            // Loaded can fire again when the control is re-added to the visual tree. Clearing
            // first keeps exactly one rotation animation in the storyboard.
            if (null == loadStoryBoard.Children || 0 == loadStoryBoard.Children.Count)
            {
                loadStoryBoard.Children.Add(doubleAnimation);
            }
            else
            {
                loadStoryBoard.Children.Clear();
                loadStoryBoard.Children.Add(doubleAnimation);
            }

            // The target name is resolved against this control's name scope when Begin(this, ...)
            // runs, so setting it after the animation is added is enough.
            Storyboard.SetTargetName(doubleAnimation, "LoadingRotate");
            Storyboard.SetTargetProperty(doubleAnimation, new PropertyPath(RotateTransform.AngleProperty));
        }

        /// <summary>
        /// 开始播放动画
        /// </summary>
        public void BeginLoadingAnimation()
        {
            if (loadStoryBoard != null)
            {
                // Passing true makes the storyboard controllable. This is required for the later
                // Stop(this) call to affect it.
                loadStoryBoard.Begin(this, true);
            }
        }

        /// <summary>
        /// 停止播放动画
        /// </summary>
        public void StopLoadingAnimation()
        {
            if (loadStoryBoard != null)
            {
                // Stops the controllable storyboard begun on this control. The rotation returns to
                // its base angle, not the held end value.
                loadStoryBoard.Stop(this);
            }
        }
    }
}
