/*
 * Double animation that moves from From, or from the property's base value when From is null, to
 * To along a quintic ease-in-out curve. GetCurrentValueCore converts clock progress to
 * milliseconds, asks EaseInOutQuint for an eased fraction with begin 0 and change 1, and
 * interpolates origin to To. To must be set, and Duration must hold a TimeSpan.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace Obrinix.Presentation.UISharedControl
{
    public class ObrinixEaseInOutQuintDoubleAnimation : DoubleAnimationBase
    {
        public static readonly DependencyProperty FromProperty = DependencyProperty.Register("From",
                                                   typeof(Nullable<double>),
                                                   typeof(ObrinixEaseInOutQuintDoubleAnimation),
                                                   new PropertyMetadata(null));

        public static readonly DependencyProperty ToProperty = DependencyProperty.Register("To",
                                                       typeof(Nullable<double>),
                                                       typeof(ObrinixEaseInOutQuintDoubleAnimation),
                                                       new PropertyMetadata(null));

        public Nullable<double> From
        {
            get { return (Nullable<double>)GetValue(FromProperty); }
            set { SetValue(FromProperty, value); }
        }

        public Nullable<double> To
        {
            get { return (Nullable<double>)GetValue(ToProperty); }
            set { SetValue(ToProperty, value); }
        }

        protected override double GetCurrentValueCore(double defaultOriginValue, double defaultDestinationValue,
            AnimationClock animationClock)
        {
            var origin = 0d;
            if (!From.HasValue)
            {
                origin = defaultOriginValue;
            }
            else
            {
                origin = From.Value;
            }
            var currentProgress = animationClock.CurrentProgress;
            // The duration cancels inside EaseInOutQuint, so the fraction depends on progress
            // alone.
            var changeinvalue = ObrinixEaseInOutQuintDoubleAnimation.EaseInOutQuint(currentProgress.Value * Duration.TimeSpan.TotalMilliseconds,
                Duration.TimeSpan.TotalMilliseconds, 0, 1);
            return origin + changeinvalue * (To.Value - origin);
        }

        private static double EaseInOutQuint(double timeFraction, double duration, double beginValue, double changeinvalue)
        {
            // Halving rescales the time to 0..2. Example: progress 0.25 gives 0.5, and 0.5 * 0.5⁵
            // = 0.015625.
            if ((timeFraction /= duration / 2) < 1)
            {
                return changeinvalue / 2 * timeFraction * timeFraction * timeFraction * timeFraction * timeFraction + beginValue;

            }
            else
            {
                // In the second half, time minus 2 runs from -1 to 0. Example: progress 0.75 gives
                // 1.5, then -0.5, and 0.5 * (-0.03125 + 2) = 0.984375.
                return changeinvalue / 2 * ((timeFraction -= 2) * timeFraction * timeFraction * timeFraction * timeFraction + 2) + beginValue;
            }
        }

        /// <summary>
        /// Freezable cloning needs a fresh instance of this exact type.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new ObrinixEaseInOutQuintDoubleAnimation();
        }
    }
}
