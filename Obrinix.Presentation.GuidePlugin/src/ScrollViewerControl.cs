/*
 * Adds drag-to-scroll to the scroll viewer: a left press inside the ScrollContentPresenter records
 * the pointer position, each move with the button held scrolls by the distance moved since the
 * last event, and releasing ends the drag. The mouse handlers are hooked on Loaded, after the
 * template has produced the presenter. AnimationVerticalOffset forwards its value to
 * ScrollToVerticalOffset, so the otherwise read-only vertical offset can be driven by an animation
 * or a binding.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.UISharedControl;
namespace Obrinix.Presentation.GuidePlugin
{
    /// <summary>
    /// GuidePlugin中使用的ScrollViewer控件的类
    /// </summary>
    public class ScrollViewerControl : ObrinixScrollViewer
    {
        #region Properties
        /// <summary>
        /// AnimationVerticalOffset是一个使用了动画特效的改变VerticalOffset的DependencyProperty
        /// </summary>
        public double AnimationVerticalOffset
        {
            get { return (double)GetValue(AnimationVerticalOffsetProperty); }
            set { SetValue(AnimationVerticalOffsetProperty, value); }
        }

        /// <summary>
        /// AnimationVerticalOffset是一个使用了动画特效的改变VerticalOffset的DependencyProperty
        /// </summary>
        public static readonly DependencyProperty AnimationVerticalOffsetProperty = DependencyProperty.RegisterAttached("AnimationVerticalOffset", typeof(double), typeof(ScrollViewerControl), new PropertyMetadata(TransparencyPropertyChangedCallback));
        #endregion
        /// <summary>
        /// 构造函数
        /// </summary>
        public ScrollViewerControl()
        {
            this.Loaded += ScrollViewerControl_Loaded;
        }

        private void ScrollViewerControl_Loaded(object sender, RoutedEventArgs e)
        {
            // If the template has no ScrollContentPresenter, no drag handlers are attached.
            ScrollContentPresenter scrollContentpresenter = VisualTreeUtilities.FindVisualChild<ScrollContentPresenter>(this);
            if (scrollContentpresenter != null)
            {
                scrollContentpresenter.PreviewMouseLeftButtonDown += bd_PreviewMouseLeftButtonDown;
                scrollContentpresenter.PreviewMouseMove += bd_PreviewMouseMove;
                scrollContentpresenter.PreviewMouseUp += bd_PreviewMouseUp;
            }
        }

        #region "Controll滚动条拖动"
        /// <summary>
        /// Non-null only while a drag is in progress; moves are ignored when it is null.
        /// </summary>
        private Point? _startPos = null;

        private void bd_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            _startPos = null;
            this.Cursor = Cursors.Arrow;
            // Leaving Handled false lets items under the pointer still receive the click.
            e.Handled = false;
        }

        void bd_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (MouseButtonState.Pressed == e.LeftButton && _startPos != null)
            {
                Point mousePosition = e.GetPosition(this as IInputElement);
                double offset_V = this.VerticalOffset;
                double offset_H = this.HorizontalOffset;
                //鼠标的位置 - 点击鼠标按键时保存的位置
                offset_V = offset_V + (_startPos.Value.Y - mousePosition.Y);
                offset_H = offset_H + (_startPos.Value.X - mousePosition.X);

                this.ScrollToVerticalOffset(offset_V);
                this.ScrollToHorizontalOffset(offset_H);
                
                //重新保存当前鼠标的位置
                _startPos = mousePosition;
            }
        }

        void bd_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _startPos = e.GetPosition(this as IInputElement);
            this.Cursor = Cursors.Hand;
            e.Handled = false;
        }
        #endregion

        private static void TransparencyPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            double d = Convert.ToDouble(e.NewValue);
            // NaN values are ignored, so no scroll happens for them.
            if (double.IsNaN(d)) return;
            if (sender is ScrollViewer)
            {
                ((ScrollViewer)sender).ScrollToVerticalOffset(d);
            }
        }
    }
}
