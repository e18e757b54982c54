/*
 * Double animation that moves from From, or from the property's base value when From is null, to
 * To along an ease-out-back curve, which passes beyond To and settles back. GetCurrentValueCore
 * converts clock progress to milliseconds, gets the eased fraction from EaseOutBack, and
 * interpolates origin to To. To must be set, and Duration must hold a TimeSpan.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace Obrinix.Presentation.UISharedControl
{
    public class ObrinixEaseOutBackDoubleAnimation : DoubleAnimationBase
    {
        public static readonly DependencyProperty FromProperty = DependencyProperty.Register("From",
                                                   typeof(Nullable<double>),
                                                   typeof(ObrinixEaseOutBackDoubleAnimation),
                                                   new PropertyMetadata(null));

        public static readonly DependencyProperty ToProperty = DependencyProperty.Register("To",
                                                       typeof(Nullable<double>),
                                                       typeof(ObrinixEaseOutBackDoubleAnimation),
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
            var changeinvalue = ObrinixEaseOutBackDoubleAnimation.EaseOutBack(currentProgress.Value * Duration.TimeSpan.TotalMilliseconds,
                Duration.TimeSpan.TotalMilliseconds, 0, 1);
            // Because the fraction can exceed 1, the returned value can pass To before returning
            // to it.
            return origin + changeinvalue * (To.Value - origin);
        }

        private static double EaseOutBack(double timeFraction, double duration, double beginValue, double changeinvalue)
        {
            var resValue = 0d;
            // A zero duration returns the full change at once.
            if (0 == duration)
            {
                resValue = changeinvalue;
            }
            else
            {
                var s = 1.70158;
                // With t = progress - 1, the result is t²((s + 1)t + s) + 1. Progress 0 gives 1 *
                // (-2.70158 + 1.70158) + 1 = 0, and progress 0.5 gives 0.25 * 0.35079 + 1 ≈
                // 1.0877, which is about 8.8% past To.
                resValue = changeinvalue * ((timeFraction = timeFraction / duration - 1) * timeFraction * ((s + 1) * timeFraction + s) + 1) + beginValue;//比s越大偏移幅度越大  
            }
            return resValue;
        }

        /// <summary>
        /// Freezable cloning needs a fresh instance of this exact type.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new ObrinixEaseOutBackDoubleAnimation();
        }
    }
}
