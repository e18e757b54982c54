/*
 * Popup that, each time it opens, fades its opacity from 0 to 1 and slides its vertical offset
 * down by 55 into a rest point derived from the child's height. Both motions use the ease-out-back
 * curve over the duration that AnimateDurationDef.QuaryAnimateDuration(300) returns. The
 * constructor builds the two animations once, and OnOpened fills in the position endpoints and
 * starts both.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Obrinix.Presentation.ComDef;

namespace Obrinix.Presentation.UISharedControl
{
    public class ObrinixAnimationPopup:Popup
    {
        private ObrinixEaseOutBackDoubleAnimation _fadeAnimation;
        private ObrinixEaseOutBackDoubleAnimation _positionAnimation;

        public ObrinixAnimationPopup()
        {
            this.Placement = PlacementMode.Center;
            CreateAnimation();
        }

        private void CreateAnimation()
        {
            this._fadeAnimation = new ObrinixEaseOutBackDoubleAnimation();
            // The fade endpoints are fixed here, while the position endpoints depend on the child
            // and are set on every open.
            this._fadeAnimation.From = new Nullable<double>(0);
            this._fadeAnimation.To = new Nullable<double>(1);
            this._positionAnimation = new ObrinixEaseOutBackDoubleAnimation();
        }

        protected override void OnOpened(EventArgs e)
        {
            base.OnOpened(e);
            var desireSize = this.Child.DesiredSize;
            // Child must be set before opening. Example: a child measured 200 high gives -(200 +
            // 40) / 2 = -120, so the offset animates from -175 to -120.
            var initilizedHeightOffset = -(desireSize.Height + 40) / 2;
            _positionAnimation.From = new Nullable<double>(initilizedHeightOffset - 55);
            _positionAnimation.To = new Nullable<double>(initilizedHeightOffset);
            _positionAnimation.Duration = AnimateDurationDef.QuaryAnimateDuration(300);
            _fadeAnimation.Duration = AnimateDurationDef.QuaryAnimateDuration(300);
            this.BeginAnimation(OpacityProperty, _fadeAnimation);
            this.BeginAnimation(VerticalOffsetProperty, _positionAnimation);
        }
    }
     
}
