/*
 * Animates a double from the property's current value to To along a cubic ease-in-out curve. On
 * each frame, GetCurrentValueCore passes the clock's progress, the start value and the distance to
 * To into EaseInOut.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace Obrinix.Presentation.GuidePlugin
{
    /// <summary>
    /// イーズインアウトで値を変化させる画面切り替え用アニメーター
    /// </summary>
    public class ViewChangeDoubleAnimation : DoubleAnimationBase
    {
        public static readonly System.Windows.DependencyProperty ToProperty =
            System.Windows.DependencyProperty.Register(
                "To",
                typeof(double?),
                typeof(ViewChangeDoubleAnimation),
                new PropertyMetadata(null) { }
                );


        /// <summary>
        /// The registered default is null, so reading To before it is set throws on the unboxing
        /// cast.
        /// </summary>
        public double To
        {
            get { return (double)GetValue(ToProperty); }
            set { SetValue(ToProperty, value); }
        }

        protected override double GetCurrentValueCore(double defaultOriginValue, double defaultDestinationValue, AnimationClock animationClock)
        {
            double rv = 0;

            // Duration must be an explicit time span, because Duration.TimeSpan throws otherwise.
            rv = EaseInOut((double)animationClock.CurrentProgress, this.Duration.TimeSpan.TotalSeconds, defaultOriginValue, To - defaultOriginValue);
            return rv;
        }

        protected override System.Windows.Freezable CreateInstanceCore()
        {
            return new ViewChangeDoubleAnimation();
        }

        private static double EaseInOut(double timeFraction, double duration, double beginValue, double changeinvalue)
        {
            // duration / duration / 2 is 0.5 for any nonzero duration, so progress is doubled. The
            // first half rises as a cube, and the second half mirrors it. Example with begin 0 and
            // change 8: progress 0.25 gives 0.5, progress 0.5 gives 4, and progress 1 gives 8.
            if ((timeFraction = timeFraction / (duration / duration / 2)) < 1)
                return changeinvalue / 2 * timeFraction * timeFraction * timeFraction + beginValue;
            return changeinvalue / 2 * ((timeFraction -= 2) * timeFraction * timeFraction + 2) + beginValue;
        }

    }
}
