/*
 * Double animation that runs from From, or from the property's base value when From is null, to To
 * along an exponential ease-in-out curve. GetCurrentValueCore converts clock progress into elapsed
 * milliseconds, gets an eased fraction from EaseInOutExpo with begin 0 and change 1, and scales it
 * across origin to To. To must be set, and Duration must hold a TimeSpan.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace Obrinix.Presentation.UISharedControl
{
    public class  ObrinixEaseInOutExpoDoubleAnimation:DoubleAnimationBase
    {
        public  static readonly DependencyProperty IsExtendProperty = DependencyProperty.Register("IsExtend",
                                                  typeof(bool),
                                                  typeof(ObrinixEaseInOutExpoDoubleAnimation),
                                                  new PropertyMetadata(false));
        //Animation1.From=new Nullable<double>或Animation1.From=100，无论是否设定初始值，动画进度一样，只不过从哪个位置开始而已
        public static readonly DependencyProperty FromProperty = DependencyProperty.Register("From",
                                                   typeof(Nullable<double>),
                                                   typeof(ObrinixEaseInOutExpoDoubleAnimation),
                                                   new PropertyMetadata(null));

        public static readonly DependencyProperty ToProperty = DependencyProperty.Register("To",
                                                       typeof(Nullable<double>),
                                                       typeof(ObrinixEaseInOutExpoDoubleAnimation),
                                                       new PropertyMetadata(null));

        public bool IsExtend
        {
            get { return (bool)GetValue(IsExtendProperty); }
            set { SetValue(IsExtendProperty, value); }
        }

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

        protected override double GetCurrentValueCore(double defaultOriginValue,
            double defaultDestinationValue,
            AnimationClock animationClock)
        {
            double origin = 0;
            if (!this.From.HasValue)
            {
                origin = defaultOriginValue;
            }
            else
            {
                origin = this.From.Value;
            }
            Nullable<double> currentProgress = animationClock.CurrentProgress;
            // The duration cancels inside EaseInOutExpo, so the fraction depends on progress
            // alone.
            double changeinvalue = EaseInOutExpo(currentProgress.Value * this.Duration.TimeSpan.TotalMilliseconds,
               this.Duration.TimeSpan.TotalMilliseconds, 0, 1);

            return origin + changeinvalue * (this.To.Value - origin);
        }

        private static double EaseInOutExpo(double timeFraction, double duration, double beginValue, double changeinvalue)
        {
            // A zero duration returns 1, which equals beginValue + changeinvalue for the 0 and 1
            // passed here.
            if (duration == 0)
                return 1;
            // The exact endpoints are returned because the exponential formulas only approach
            // them: at time 0 the first-half formula would give 0.5 * 2^-10 ≈ 0.000488.
            if (timeFraction == 0)
                return beginValue;
            if (timeFraction == duration)
                return beginValue + changeinvalue;
            // Time is rescaled to 0..2. Example: progress 0.25 gives 0.5, and 0.5 * 2^(10 * -0.5)
            // = 0.015625. At exactly 1, the second branch gives 0.5 * (-2^0 + 2) = 0.5, so the
            // halves meet.
            if ((timeFraction = timeFraction / (duration / 2)) < 1)
                return changeinvalue / 2 * Math.Pow(2, 10 * (timeFraction - 1)) + beginValue;
            else
                return changeinvalue / 2 * (-Math.Pow(2, -10 * --timeFraction) + 2) + beginValue;
        }

        /// <summary>
        /// Freezable cloning needs a fresh instance of this exact type.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new ObrinixEaseInOutExpoDoubleAnimation();
        }
    }
}
