/*
 * Double animation that runs from From, or from the property's base value when From is null, to To
 * along a quartic ease-in-out curve. GetCurrentValueCore turns clock progress into milliseconds,
 * EaseInOutQuart maps that to an eased fraction, and the result interpolates origin to To. To must
 * be set, and Duration must hold a TimeSpan.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace Obrinix.Presentation.UISharedControl
{
    public class ObrinixEaseInOutQuartDoubleAnimation : DoubleAnimationBase
    {
        public static readonly DependencyProperty FromProperty = DependencyProperty.Register("From",
                                                   typeof(Nullable<double>),
                                                   typeof(ObrinixEaseInOutQuartDoubleAnimation),
                                                   new PropertyMetadata(null));

        public static readonly DependencyProperty ToProperty = DependencyProperty.Register("To",
                                                       typeof(Nullable<double>),
                                                       typeof(ObrinixEaseInOutQuartDoubleAnimation),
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
            // The milliseconds are divided by the same duration again inside EaseInOutQuart, so
            // the fraction depends on progress only.
            var changeinvalue = ObrinixEaseInOutQuartDoubleAnimation.EaseInOutQuart(currentProgress.Value * Duration.TimeSpan.TotalMilliseconds,
                Duration.TimeSpan.TotalMilliseconds, 0, 1);
            return origin + changeinvalue * (To.Value - origin);
        }

        private static double EaseInOutQuart(double timeFraction, double duration, double beginValue, double changeinvalue)
        {
            // A zero duration returns the finished fraction at once.
            if (0 == duration)
            {
                return 1;
            }
            // Time is rescaled to 0..2. Example: progress 0.25 gives 0.5, and 0.5 * 0.5⁴ =
            // 0.03125.
            if ((timeFraction /= duration / 2) < 1)
            {
                return changeinvalue / 2 * timeFraction * timeFraction * timeFraction * timeFraction + beginValue;
            }
            // The second half falls from -1 to 0 after subtracting 2. At time 1 this gives -0.5 *
            // (1 - 2) = 0.5, and at time 2 it gives -0.5 * (0 - 2) = 1.
            return -changeinvalue / 2 * ((timeFraction -= 2) * timeFraction * timeFraction * timeFraction - 2) + beginValue;
        }

        /// <summary>
        /// Freezable cloning needs a fresh instance of this exact type.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new ObrinixEaseInOutQuartDoubleAnimation();
        }
    }
}
