/*
 * Double animation that moves from From, or from the property's base value when From is null, to
 * To along a circular ease-out curve: fast at first and slowing toward the end.
 * GetCurrentValueCore turns clock progress into milliseconds, gets the eased fraction from
 * EaseOutCirc, and interpolates origin to To. To must be set, and Duration must hold a TimeSpan.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace Obrinix.Presentation.UISharedControl
{
    public class ObrinixEaseOutCircDoubleAnimation : DoubleAnimationBase
    {
        public static readonly DependencyProperty FromProperty = DependencyProperty.Register("From",
                                                   typeof(Nullable<double>),
                                                   typeof(ObrinixEaseOutCircDoubleAnimation),
                                                   new PropertyMetadata(null));

        public static readonly DependencyProperty ToProperty = DependencyProperty.Register("To",
                                                       typeof(Nullable<double>),
                                                       typeof(ObrinixEaseOutCircDoubleAnimation),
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
            // The duration cancels inside EaseOutCirc, so only progress matters.
            var changeinvalue = ObrinixEaseOutCircDoubleAnimation.EaseOutCirc(currentProgress.Value * Duration.TimeSpan.TotalMilliseconds,
                Duration.TimeSpan.TotalMilliseconds, 0, 1);
            return origin + changeinvalue * (To.Value - origin);
        }

        private static double EaseOutCirc(double timeFraction, double duration, double beginValue, double changeinvalue)
        {
            // The value is sqrt(1 - (progress - 1)²): progress 0 gives 0, progress 0.5 gives
            // sqrt(0.75) ≈ 0.866, and progress 1 gives 1.
            return changeinvalue * Math.Sqrt(1 - (timeFraction = timeFraction / duration - 1) * timeFraction) + beginValue;
        }

        /// <summary>
        /// Freezable cloning needs a fresh instance of this exact type.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new ObrinixEaseOutCircDoubleAnimation();
        }
    }
}
