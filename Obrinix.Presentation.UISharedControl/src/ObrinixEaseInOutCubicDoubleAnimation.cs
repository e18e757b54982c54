/*
 * Double animation that moves a value from From, or from the property's base value when From is
 * null, to To along a cubic ease-in-out curve. GetCurrentValueCore turns clock progress into
 * elapsed milliseconds, lets EaseInOutCubic map that to an eased fraction, and interpolates. To
 * must be set, and Duration must hold a TimeSpan.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace Obrinix.Presentation.UISharedControl
{
    public class ObrinixEaseInOutCubicDoubleAnimation : DoubleAnimationBase
    {
        public static readonly DependencyProperty FromProperty = DependencyProperty.Register("From",
                                                   typeof(Nullable<double>),
                                                   typeof(ObrinixEaseInOutCubicDoubleAnimation),
                                                   new PropertyMetadata(null));

        public static readonly DependencyProperty ToProperty = DependencyProperty.Register("To",
                                                       typeof(Nullable<double>),
                                                       typeof(ObrinixEaseInOutCubicDoubleAnimation),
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
            // Progress is multiplied by the duration here and divided by it again inside
            // EaseInOutCubic, so only progress matters. Begin 0 and change 1 make the output a
            // fraction.
            var changeinvalue = EaseInOutCubic(currentProgress.Value*Duration.TimeSpan.TotalMilliseconds,
                Duration.TimeSpan.TotalMilliseconds, 0, 1);
            return origin + changeinvalue*(To.Value - origin);
        }

        private static double EaseInOutCubic(double timeFraction, double duration, double beginValue,
            double changeinvalue)
        {
            double res = 0;
            // A zero duration jumps straight to the full change.
            if (0 == duration)
            {
                res = changeinvalue;
            }
            else if ((timeFraction /= duration/2) < 1)
            {
                res = changeinvalue/2*timeFraction*timeFraction*timeFraction + beginValue;
            }
            else
            {
                // In the second half, time minus 2 runs from -1 to 0, so progress 1 gives 0.5 * (0
                // + 2) = 1.
                res = changeinvalue/2*((timeFraction -= 2)*timeFraction*timeFraction + 2) + beginValue;
            }

            return res;
        }

        /// <summary>
        /// Freezable cloning needs a fresh instance of this exact type.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new ObrinixEaseInOutCubicDoubleAnimation();
        }
    }
}
