/*
 * Double animation that moves from From, or from the property's base value when From is null, to
 * To along a quintic ease-out curve that covers most of the distance early. GetCurrentValueCore
 * converts clock progress to milliseconds, gets the eased fraction from EaseOutQuint, and
 * interpolates origin to To. To must be set, and Duration must hold a TimeSpan.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace Obrinix.Presentation.UISharedControl
{
    public class ObrinixEaseOutQuintDoubleAnimation : DoubleAnimationBase
    {
        public static readonly DependencyProperty FromProperty = DependencyProperty.Register("From",
                                                   typeof(Nullable<double>),
                                                   typeof(ObrinixEaseOutQuintDoubleAnimation),
                                                   new PropertyMetadata(null));

        public static readonly DependencyProperty ToProperty = DependencyProperty.Register("To",
                                                       typeof(Nullable<double>),
                                                       typeof(ObrinixEaseOutQuintDoubleAnimation),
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
            // The duration cancels inside EaseOutQuint, so the fraction depends on progress alone.
            var changeinvalue = ObrinixEaseOutQuintDoubleAnimation.EaseOutQuint(currentProgress.Value * Duration.TimeSpan.TotalMilliseconds,
                Duration.TimeSpan.TotalMilliseconds, 0, 1);
            return origin + changeinvalue * (To.Value - origin);
        }

        private static double EaseOutQuint(double timeFraction, double duration, double beginValue, double changeinvalue)
        {
            // The value is (progress - 1)⁵ + 1: progress 0 gives 0, progress 0.5 gives 1 - 0.03125
            // = 0.96875, and progress 1 gives 1.
            return changeinvalue * ((timeFraction = timeFraction / duration - 1) * timeFraction * timeFraction * timeFraction * timeFraction + 1) + beginValue;
        }

        /// <summary>
        /// Freezable cloning needs a fresh instance of this exact type.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new ObrinixEaseOutQuintDoubleAnimation();
        }
    }
}
