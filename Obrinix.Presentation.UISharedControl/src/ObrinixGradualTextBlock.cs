/*
 * Shows a string as a row of single-character items that react to hover, keyboard focus and
 * selection. Setting NaviText adds one item per character. Each generated ContentPresenter gets a
 * staggered fade-in and a fade-out animation, stored in two lists at the same index. When
 * AppSettingMgr reports Is3DBackGroundAnimation, state changes fade every character out, and each
 * fade-out completion fades one character back in with a weight chosen from selection and hover;
 * otherwise the font weight is set directly. A static list of live instances lets a focused
 * instance clear the focus state of other instances.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Obrinix.Presentation.ComDef;

namespace Obrinix.Presentation.UISharedControl
{
    /// <summary>
    /// Text shown character by character with fade animations.
    /// </summary>
    public class ObrinixGradualTextBlock : ItemsControl
    {
        #region Fields

        /// <summary>
        /// Every loaded instance is kept in this static list and removed when unloaded; it is used to
        /// clear focus highlighting on the other instances.
        /// </summary>
        private static List<ObrinixGradualTextBlock> _InstanceList = new List<ObrinixGradualTextBlock>();

        public static readonly DependencyProperty NaviTextToolTipProperty =
           DependencyProperty.Register(
           "NaviTextToolTip",
           typeof(string),
           typeof(ObrinixGradualTextBlock));

        /// <summary>
        /// While this is true, hover and focus changes leave the characters untouched, so the
        /// selected bold weight stays.
        /// </summary>
        private bool _isSelected;

        private bool _isKeyboardFocus;

        /// <summary>
        /// Number of containers generated so far; the k-th container's fade-in starts after 20 × k
        /// ms.
        /// </summary>
        private int _GenerateCount;

        /// <summary>
        /// Index of the character that the next fade-out completion fades back in. The completion
        /// handler does not check which animation finished, so completions are paired with
        /// characters only by this counter, which wraps at Items.Count.
        /// </summary>
        private int _AnimationCount;

        /// <summary>
        /// OpenType weight for the resting state, passed to FontWeight.FromOpenTypeWeight.
        /// </summary>
        private int _normalFontWeight = 200;

        private int _mouseOverFontWeight = 600;

        private string _naviText = string.Empty;

        /// <summary>
        /// Filled in container generation order, so entry i belongs to the i-th generated
        /// container; the loops below index it by item position.
        /// </summary>
        private List<DoubleAnimation> _OpacityAnimationList = new List<DoubleAnimation>();

        private List<DoubleAnimation> _FadeOutAnimationList = new List<DoubleAnimation>();

        #endregion

        #region Constructors

        /// <summary>
        /// Points the default style key at this type, so the control takes its template from the
        /// theme style for ObrinixGradualTextBlock.
        /// </summary>
        static ObrinixGradualTextBlock()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ObrinixGradualTextBlock), new FrameworkPropertyMetadata(typeof(ObrinixGradualTextBlock)));
        }

        public ObrinixGradualTextBlock()
        {
            // Not a tab stop, yet a mouse down still requests keyboard focus for it.
            this.IsTabStop = false;
            _InstanceList.Add(this);
            // Loaded re-adds an instance that an earlier Unloaded removed, so a control that is
            // unloaded and shown again takes part in focus clearing again. The Contains check
            // avoids a duplicate entry after the constructor's own add.
            this.Loaded += (s, e) =>
            {
                if (!_InstanceList.Contains(this))
                {
                    _InstanceList.Add(this);
                }
            };
            this.Unloaded += (s, e) => _InstanceList.Remove(this);
        }

        #endregion

        #region Properties

        public int NormalFontWeight
        {
            get { return _normalFontWeight; }
            set { _normalFontWeight = value; }
        }

        public int MouseOverFontWeight
        {
            get { return _mouseOverFontWeight; }
            set { _mouseOverFontWeight = value; }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // Without a settings instance, the value is not stored at all.
                if (AppSettingMgr.GetInstance() == null)
                {
                    return;
                }

                // The field is updated before the loop, so fade-out completions that run later
                // read the new state and restore the normal weight.
                if (_isSelected && !value)
                {
                    _isSelected = value;
                    for (int i = 0; i < Items.Count; i++)
                    {
                        ContentPresenter presenter = ItemContainerGenerator.ContainerFromIndex(i) as ContentPresenter;
                        if (presenter == null)
                        {
                            // Stops at the first character that has no generated container; the
                            // new state is already stored by then.
                            return;
                        }

                        if (AppSettingMgr.GetInstance().Is3DBackGroundAnimation)
                        {
                            presenter.BeginAnimation(OpacityProperty, _FadeOutAnimationList[i]);
                        }
                        else
                        {
                            TextBlock.SetFontWeight(presenter, FontWeight.FromOpenTypeWeight(NormalFontWeight));
                        }
                    }
                }

                // Becoming selected sets bold at once, with no animation.
                if (!_isSelected && value)
                {
                    _isSelected = value;
                    for (int i = 0; i < Items.Count; i++)
                    {
                        ContentPresenter presenter = ItemContainerGenerator.ContainerFromIndex(i) as ContentPresenter;
                        if (presenter == null)
                        {
                            return;
                        }

                        presenter.SetValue(TextBlock.FontWeightProperty, FontWeights.Bold);
                    }
                }

                _isSelected = value;
            }
        }

        private bool IsKeyboardFocus
        {
            get { return _isKeyboardFocus; }
            set
            {
                if (AppSettingMgr.GetInstance() == null)
                {
                    return;
                }

                // While selected, only the flag is recorded, so losing focus does not undo the
                // selected look.
                if (IsSelected)
                {
                    _isKeyboardFocus = value;
                    return;
                }

                // Same steps as in IsSelected: losing focus fades the characters out or restores
                // the normal weight, and gaining focus sets bold.
                if (_isKeyboardFocus && !value)
                {
                    _isKeyboardFocus = value;
                    for (int i = 0; i < Items.Count; i++)
                    {
                        ContentPresenter presenter = ItemContainerGenerator.ContainerFromIndex(i) as ContentPresenter;
                        if (presenter == null)
                        {
                            return;
                        }

                        if (AppSettingMgr.GetInstance().Is3DBackGroundAnimation)
                        {
                            presenter.BeginAnimation(OpacityProperty, _FadeOutAnimationList[i]);
                        }
                        else
                        {
                            TextBlock.SetFontWeight(presenter, FontWeight.FromOpenTypeWeight(NormalFontWeight));
                        }
                    }
                }

                if (!_isKeyboardFocus && value)
                {
                    _isKeyboardFocus = value;
                    for (int i = 0; i < Items.Count; i++)
                    {
                        ContentPresenter presenter = ItemContainerGenerator.ContainerFromIndex(i) as ContentPresenter;
                        if (presenter == null)
                        {
                            return;
                        }

                        presenter.SetValue(TextBlock.FontWeightProperty, FontWeights.Bold);
                    }
                }

                _isKeyboardFocus = value;
            }
        }

        public string NaviTextToolTip
        {
            get { return (string)GetValue(NaviTextToolTipProperty); }
            set { SetValue(NaviTextToolTipProperty, value); }
        }

        public string NaviText
        {
            get { return _naviText; }
            set
            {
                // The current characters are replaced by the new ones; null throws.
                Items.Clear();
                // Each character becomes one item; the generator creates the containers and their
                // animations later through GetContainerForItemOverride.
                foreach (char c in value)
                {
                    Items.Add(c);
                }
                _naviText = value;
            }
        }

        #endregion

        #region Methods

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            // Arranges the items in the measured size instead of the offered bounds, so the row
            // keeps its own width when the parent offers more space.
            return base.ArrangeOverride(this.DesiredSize);
        }

        private DoubleAnimation GenerateOpacityAnimation(int index)
        {
            // Example: index 5 starts at 100 ms and reaches full opacity at 600 ms; HoldEnd keeps
            // the opacity at 1 afterwards.
            return new DoubleAnimation
            {
                Duration = new Duration(TimeSpan.FromMilliseconds(500)),
                BeginTime = TimeSpan.FromMilliseconds(20 * index),
                From = 0,
                To = 1,
                FillBehavior = FillBehavior.HoldEnd
            };
        }

        private DoubleAnimation GenerateFadeOutAnimation()
        {
            DoubleAnimation animation = new DoubleAnimation();
            animation.Duration = new Duration(TimeSpan.FromMilliseconds(200));
            animation.From = 1;
            animation.To = 0;
            animation.FillBehavior = FillBehavior.HoldEnd;
            // Completion starts the fade-in of the next character; HoldEnd keeps the opacity at 0
            // until that fade-in replaces this animation.
            animation.Completed += new EventHandler(OnFadeoutanimationCompleted);
            return animation;
        }

        private void OnFadeoutanimationCompleted(object sender, EventArgs e)
        {
            // A batch of fade-outs completes one per character, and each completion takes the next
            // index, so the fade-ins follow item order, staggered by their begin times.
            ContentPresenter presenter = ItemContainerGenerator.ContainerFromIndex(_AnimationCount) as ContentPresenter;
            if (presenter != null)
            {
                presenter.BeginAnimation(OpacityProperty, _OpacityAnimationList[_AnimationCount]);
                // Selected or hovered characters come back bold, and all others get the normal
                // weight.
                if (_isSelected)
                {
                    TextBlock.SetFontWeight(presenter, FontWeights.Bold);
                }
                else
                {
                    TextBlock.SetFontWeight(presenter, FontWeight.FromOpenTypeWeight(NormalFontWeight));
                    if (this.IsMouseOver)
                    {
                        TextBlock.SetFontWeight(presenter, FontWeights.Bold);
                    }
                    else
                    {
                        TextBlock.SetFontWeight(presenter, FontWeight.FromOpenTypeWeight(NormalFontWeight));
                    }
                }
                _AnimationCount++;
                // Wraps back to the first character; with three items, index 2 becomes 0. A
                // container exists at this point, so Items.Count is at least one.
                _AnimationCount %= Items.Count;
            }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            // Each container gets its own animation pair, appended at the same position in both
            // lists.
            DoubleAnimation opacityAnimation = GenerateOpacityAnimation(_GenerateCount);
            _OpacityAnimationList.Add(opacityAnimation);
            _FadeOutAnimationList.Add(GenerateFadeOutAnimation());
            _GenerateCount++;
            // Not hit-testable, so mouse events land on the control itself; the right margin
            // spaces the characters 1 unit apart.
            return new ContentPresenter { Margin = new Thickness(0, 0, 1, 0), IsHitTestVisible = false };
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // Items that are already ContentPresenters are used directly and get no animation
            // pair.
            return item is ContentPresenter;
        }

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);
            // Clicking moves keyboard focus here, which runs OnGotKeyboardFocus.
            Keyboard.Focus(this);
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            IsKeyboardFocus = true;
            // Clears focus only on instances listed before this one; the loop ends when it reaches
            // this instance.
            foreach (ObrinixGradualTextBlock instance in _InstanceList)
            {
                if (instance.Equals(this))
                {
                    break;
                }
                instance.IsKeyboardFocus = false;
            }
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            IsKeyboardFocus = false;
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            this.Cursor = Cursors.Hand;
            // Selected instances keep their look while hovered.
            if (IsSelected)
            {
                return;
            }

            if (AppSettingMgr.GetInstance() == null)
            {
                return;
            }

            for (int i = 0; i < Items.Count; i++)
            {
                ContentPresenter presenter = ItemContainerGenerator.ContainerFromIndex(i) as ContentPresenter;
                if (presenter != null)
                {
                    if (AppSettingMgr.GetInstance().Is3DBackGroundAnimation)
                    {
                        // The bounds check skips characters whose container has no animation pair.
                        if (_FadeOutAnimationList != null && i < _FadeOutAnimationList.Count)
                        {
                            // Fade-out, then fade-in: the completion handler sees IsMouseOver and
                            // brings the characters back bold.
                            presenter.BeginAnimation(OpacityProperty, _FadeOutAnimationList[i]);
                        }
                    }
                    else
                    {
                        TextBlock.SetFontWeight(presenter, FontWeights.Bold);
                    }
                }
            }
        }

        public override string ToString()
        {
            return "ObrinixGradualTextBlock";
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            this.Cursor = Cursors.Arrow;
            if (IsSelected)
            {
                return;
            }

            if (AppSettingMgr.GetInstance() == null)
            {
                return;
            }

            for (int i = 0; i < Items.Count; i++)
            {
                ContentPresenter presenter = ItemContainerGenerator.ContainerFromIndex(i) as ContentPresenter;
                if (presenter != null)
                {
                    if (AppSettingMgr.GetInstance().Is3DBackGroundAnimation)
                    {
                        // The mouse has left, so the completion handler brings these characters
                        // back in the normal weight.
                        presenter.BeginAnimation(OpacityProperty, _FadeOutAnimationList[i]);
                    }
                    else
                    {
                        TextBlock.SetFontWeight(presenter, FontWeight.FromOpenTypeWeight(NormalFontWeight));
                    }
                }
            }
        }

        #endregion
    } // End of class.
} // End of namespace.
