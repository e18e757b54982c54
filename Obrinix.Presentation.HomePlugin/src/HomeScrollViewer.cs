/*
 * Lets the scroll position be animated: ScrollViewer's own offsets are read-only, so these
 * writable properties pass every new value to ScrollToVerticalOffset or ScrollToHorizontalOffset.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Obrinix.Presentation.HomePlugin
{
    public class HomeScrollViewer : ScrollViewer
    {
        public HomeScrollViewer()
        {
        }

        /// <summary>
        /// Registered as attached, so it can be set on any ScrollViewer; the callback casts the
        /// target to ScrollViewer and does nothing for other element types.
        /// </summary>
        public static readonly DependencyProperty AnimationVerticalOffsetProperty =
            DependencyProperty.RegisterAttached("AnimationVerticalOffset", typeof(double),
            typeof(HomeScrollViewer), new PropertyMetadata(AnimationVerticalOffsetPropertyChangedCallback));

        private static void AnimationVerticalOffsetPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            double offset = Convert.ToDouble(e.NewValue);
            // NaN values are ignored, so the current scroll position is kept.
            if (Double.IsNaN(offset))
            {
                return;
            }
            ScrollViewer viewer = sender as ScrollViewer;
            if (viewer != null)
            {
                viewer.ScrollToVerticalOffset(offset);
            }
        }

        /// <summary>
        /// Instance wrapper over the attached property; setting it scrolls this viewer at once
        /// through the callback.
        /// </summary>
        public double AnimationVerticalOffset
        {
            get { return (double)GetValue(AnimationVerticalOffsetProperty); }
            set { SetValue(AnimationVerticalOffsetProperty, value); }
        }

        /// <summary>
        /// Works the same way as the vertical property, applied to the horizontal offset.
        /// </summary>
        public static readonly DependencyProperty AnimationHorizontalOffsetProperty =
            DependencyProperty.RegisterAttached("AnimationHorizontalOffset", typeof(double),
            typeof(HomeScrollViewer), new PropertyMetadata(AnimationHorizontalOffsetPropertyChangedCallback));

        private static void AnimationHorizontalOffsetPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            double offset = Convert.ToDouble(e.NewValue);
            if (Double.IsNaN(offset))
            {
                return;
            }
            ScrollViewer viewer = sender as ScrollViewer;
            if (viewer != null)
            {
                viewer.ScrollToHorizontalOffset(offset);
            }
        }

        public double AnimationHorizontalOffset
        {
            get { return (double)GetValue(AnimationHorizontalOffsetProperty); }
            set { SetValue(AnimationHorizontalOffsetProperty, value); }
        }
    }
}
