/*
 * Animates a double from the property's current value to To along a circular ease-in-out curve.
 * WPF calls GetCurrentValueCore on each frame, and it passes the clock's progress, the start value
 * and the distance to To into EaseInOutCirc with a duration of 1. EdgeBehavior picks the curve,
 * and both switch branches use the same formula.
 */
using System.Windows;
using System.Windows.Media.Animation;
using System;

namespace Obrinix.Presentation.GuidePlugin
{
    public class CustomAnimation : DoubleAnimationBase
    {
        public static readonly System.Windows.DependencyProperty EdgeBehaviorProperty =
            System.Windows.DependencyProperty.Register(
                "EdgeBehavior",
                typeof(EdgeBehaviorEnum),
                typeof(CustomAnimation),
                new PropertyMetadata(EdgeBehaviorEnum.easeInOutCirc) { }
                );

        public static readonly System.Windows.DependencyProperty FromProperty =
            System.Windows.DependencyProperty.Register(
                "From",
                typeof(double?),
                typeof(CustomAnimation),
                new PropertyMetadata(null) { }
                );

        public static readonly System.Windows.DependencyProperty ToProperty =
            System.Windows.DependencyProperty.Register(
                "To",
                typeof(double?),
                typeof(CustomAnimation),
                new PropertyMetadata(null) { }
                );


        private double _returnValue;

        public EdgeBehaviorEnum EdgeBehavior
        {
            get { return (EdgeBehaviorEnum)GetValue(EdgeBehaviorProperty); }
            set { SetValue(EdgeBehaviorProperty, value); }
        }

        public Double? From
        {
            get { return (double?)GetValue(FromProperty); }
            set { SetValue(FromProperty, value); }
        }

        public Double? To
        {
            get { return (double?)GetValue(ToProperty); }
            set { SetValue(ToProperty, value); }
        }

        public DateTime StartTime { get; set; }
        public enum EdgeBehaviorEnum
        {
            easeInOutCirc,
        };

        /// <summary>
        /// WPF's Freezable copy and freeze machinery creates new instances through this override,
        /// so it must return this same type.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new CustomAnimation();
        }

        protected override double GetCurrentValueCore(double defaultOriginValue, double defaultDestinationValue, AnimationClock clock)
        {
            double rv = 0;

            switch (this.EdgeBehavior)
            {
                case EdgeBehaviorEnum.easeInOutCirc:

                    // Progress runs from 0 to 1, so with d = 1 the value moves from
                    // defaultOriginValue to To. defaultDestinationValue is not used, and a null To
                    // throws on the cast.
                    rv = CustomAnimation.EaseInOutCirc((double)clock.CurrentProgress, defaultOriginValue, (double)To - defaultOriginValue, 1.0);
                    break;
                default:

                    rv = CustomAnimation.EaseInOutCirc((double)clock.CurrentProgress, defaultOriginValue, (double)To - defaultOriginValue, 1.0);
                    break;
            }

            // A NaN result falls back to From, which must then be set or this cast throws too.
            if (Double.IsNaN(rv))
            {
                return (double)From;
            }

            _returnValue = rv;
            return _returnValue;
        }

        /// <summary>
        /// t is divided by d/2, so the first half accelerates along a quarter circle and the second
        /// half decelerates. With b = 0, c = 10, d = 1: t = 0 gives 0, t = 0.5 gives 5, t = 1 gives
        /// 10.
        /// </summary>
        private static double EaseInOutCirc(double t, double b, double c, double d)
        {
            double rv = 0;
            if ((t /= d / 2) < 1) rv = -c / 2 * (Math.Sqrt(1 - t * t) - 1) + b;
            else rv = c / 2 * (Math.Sqrt(1 - (t -= 2) * t) + 1) + b;
            return rv;
        }
    }
}
