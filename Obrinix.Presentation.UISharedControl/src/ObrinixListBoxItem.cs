/*
 * List box item that animates its own height between a collapsed value and its current actual
 * height, and switches style and flags when an animation completes. ExtendAnimation grows from
 * ReduceHeight to ActualHeight; on completion it sets IsOpenStyle and records CurrentListBox's
 * ActualHeight in that list box's ExtendHeight. ReduceAnimation shrinks to ReduceHeight; on
 * completion it clears IsOpenStyle and Tag, removes the height animation, applies ClosedStyle and
 * records PreviewListBox's height. Both animations last Duration milliseconds when AppSettingMgr
 * reports Is3DBackGroundAnimation, and 1 ms otherwise.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Obrinix.Presentation.UISharedControl
{
    public class ObrinixListBoxItem : ListBoxItem
    {
        #region 。

        /// <summary>
        /// Registered without metadata, so the default is false and no change callback runs; this
        /// class only stores the value.
        /// </summary>
        public static readonly DependencyProperty IsClickProperty =
           DependencyProperty.RegisterAttached(
           "IsClick",
           typeof(Boolean),
           typeof(ObrinixListBoxItem));

        public static readonly DependencyProperty IsEPGSearchProperty =
           DependencyProperty.RegisterAttached(
           "IsEPGSearch",
           typeof(Boolean),
           typeof(ObrinixListBoxItem));

        /// <summary>
        /// dp[ĝlO
        /// </summary>
        public static readonly DependencyProperty IsOpenStyleProperty =
           DependencyProperty.RegisterAttached(
           "IsOpenStyle",
           typeof(Boolean),
           typeof(ObrinixListBoxItem));

        /// <summary>
        /// dp[ĝlO
        /// </summary>
        public static readonly DependencyProperty OpenStyleProperty =
           DependencyProperty.RegisterAttached(
           "OpenStyle",
           typeof(Style),
           typeof(ObrinixListBoxItem));

        /// <summary>
        /// dp[ĝlO
        /// </summary>
        public static readonly DependencyProperty ClosedStyleProperty =
           DependencyProperty.RegisterAttached(
           "ClosedStyle",
           typeof(Style),
           typeof(ObrinixListBoxItem));
        /// <summary>
        /// Ԃߏオ肷ꍇ̌̍
        /// </summary>
        private double _reduceHeight = 72;

        /// <summary>
        /// A[Ԃ
        /// </summary>
        private double _duration = 300;

        /// <summary>
        /// ߂ԌɃoC_
        /// </summary>
        private ExplorationListBox _previewListBox;

        /// <summary>
        /// ԌɃoC_
        /// </summary>
        private ExplorationListBox _currentListBox;
        #endregion

        #region vpeB

        /// <summary>
        /// NbvpeB
        /// </summary>
        public bool IsClick
        {
            get { return (bool)GetValue(IsClickProperty); }
            set { SetValue(IsClickProperty, value); }
        }

        /// <summary>
        /// A plain field rather than a dependency property, so changes raise no notification for
        /// bindings.
        /// </summary>
        private bool _isSelectedByEPG;

        /// <summary>
        /// EPGI𓮍삵ĂItemI(lƊi[)
        /// </summary>
        public bool IsSelectedByEPG
        {
            get { return _isSelectedByEPG; }
            set { _isSelectedByEPG = value; }
        }

        /// <summary>
        /// EPGċNĂ̂񂵂ĂȂ
        /// </summary>
        public bool IsEPGSearch
        {
            get { return (bool)GetValue(IsEPGSearchProperty); }
            set { SetValue(IsEPGSearchProperty, value); }
        }

        /// <summary>
        /// gĂȂ
        /// </summary>
        public bool IsOpenStyle
        {
            get { return (bool)GetValue(IsOpenStyleProperty); }
            set { SetValue(IsOpenStyleProperty, value); }
        }

        /// <summary>
        /// W߂Ă
        /// </summary>
        public Style OpenStyle
        {
            get { return (Style)GetValue(OpenStyleProperty); }
            set { SetValue(OpenStyleProperty, value); }
        }

        /// <summary>
        /// W߂ĂȂ
        /// </summary>
        public Style ClosedStyle
        {
            get { return (Style)GetValue(ClosedStyleProperty); }
            set { SetValue(ClosedStyleProperty, value); }
        }

        /// <summary>
        /// Ԃߏオ肷ꍇ̌̍
        /// </summary>
        public double ReduceHeight
        {
            // Collapsed height in device-independent units, default 72: the start value of the
            // extend animation and the end value of the reduce animation.
            get { return _reduceHeight; }
            set { _reduceHeight = value; }
        }

        /// <summary>
        /// A[Ԃ
        /// </summary>
        public double Duration
        {
            // Animation length in milliseconds, default 300; it is used only when the 3D
            // background animation setting is on.
            get { return _duration; }
            set { _duration = value; }
        }

        /// <summary>
        /// ߂ԌɃoC_
        /// </summary>
        public ExplorationListBox PreviewListBox
        {
            // List box whose ExtendHeight is refreshed after a reduce completes.
            get { return _previewListBox; }
            set { _previewListBox = value; }
        }

        /// <summary>
        /// ԌɃoC_
        /// </summary>
        public ExplorationListBox CurrentListBox
        {
            // List box whose ExtendHeight is refreshed after an extend completes.
            get { return this._currentListBox; }
            set { this._currentListBox = value; }
        }

        #endregion

        #region 

        /// <summary>
        /// ΂\
        /// </summary>
        public void ExtendAnimation()
        {
            ObrinixEaseInOutExpoDoubleAnimation doubleAnimation = new ObrinixEaseInOutExpoDoubleAnimation();
            doubleAnimation.From = ReduceHeight;
            // ActualHeight is read once, before the animation starts; for an item 200 high, the
            // height runs from 72 to 200.
            doubleAnimation.To = this.ActualHeight;

            ///GFNg܂΂Ȃ
            Boolean is3Dback = Obrinix.Presentation.ComDef.AppSettingMgr.GetInstance().Is3DBackGroundAnimation;
            // Without the 3D setting, a 1 ms animation is used instead of none, so Completed still
            // fires and the completion steps still run.
            if (is3Dback)
            {
                // ʏA[Ԑ
                doubleAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(Duration));
            }
            else
            {
                // GFNg܂΂ȂꍇA΂XȂD
                doubleAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(1));
            }


            // The handler is attached before BeginAnimation, so the animation that starts carries
            // it.
            doubleAnimation.Completed += new EventHandler(extendAnimation_Completed);
            // Unlike the reduce path, the completion step for this animation does not remove it
            // from HeightProperty.
            this.BeginAnimation(HeightProperty, doubleAnimation);
        }

        /// <summary>
        /// [V
        /// </summary>
        /// <param name="sender">MhĕϐZqɂƂȂp[^̎Q</param>
        /// <param name="e">Cxglp^</param>
        private void extendAnimation_Completed(object sender, EventArgs e)
        {
            IsOpenStyle = true;
            //gĂ͈̂̔͂CXe
            if (this.CurrentListBox != null)
            {
                // Records the list box's height as measured once the item has grown.
                this.CurrentListBox.ExtendHeight = this.CurrentListBox.ActualHeight;
            }
        }

        /// <summary>
        /// Ԃ߂
        /// </summary>
        public void ReduceAnimation()
        {
            ObrinixEaseInOutExpoDoubleAnimation doubleAnimation = new ObrinixEaseInOutExpoDoubleAnimation();
            doubleAnimation.To = ReduceHeight;
            // Starts from the current rendered height, so a reduce begun in the middle of an
            // extend continues from where the item is.
            doubleAnimation.From = this.ActualHeight;
            doubleAnimation.Completed += new EventHandler(reduceAnimation_Completed);

            ///GFNg܂΂Ȃ
            Boolean is3Dback = Obrinix.Presentation.ComDef.AppSettingMgr.GetInstance().Is3DBackGroundAnimation;
            if (is3Dback)
            {
                // ʏA[Ԑ
                doubleAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(Duration));
            }
            else
            {
                // GFNg܂΂ȂꍇA΂XȂD
                doubleAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(1));
            }

            this.BeginAnimation(HeightProperty, doubleAnimation);
        }

        /// <summary>
        /// ߂ʁ̃[V
        /// </summary>
        /// <param name="sender">MhĕϐZqɂƂȂp[^̎Q</param>
        /// <param name="e">Cxglp^</param>
        private void reduceAnimation_Completed(object sender, EventArgs e)
        {
            // Clears the open flag; the animation is then removed, so Height falls back to its
            // base value before ClosedStyle is applied.
            this.IsOpenStyle = false;
            this.Tag = "";
            // Passing null drops the animation from HeightProperty.
            this.BeginAnimation(HeightProperty, null);
            this.Style = ClosedStyle;
            //߂͈̂̔͂CXe
            if (this.PreviewListBox != null)
            {
                // Records the list box's height after the item has closed.
                this.PreviewListBox.ExtendHeight = this.PreviewListBox.ActualHeight;
            }
        }

        #endregion
    } // End of class.
} // End of namespace.
