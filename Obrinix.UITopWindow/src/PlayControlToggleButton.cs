/*
 * Toggle-button version of the playback-control focus behaviour: setting IsTabFocused to true
 * shows the PART_FocuseFace rectangle from the template, and four seconds later it is collapsed.
 * The storyboard that does this is built on the first Loaded event. Before that, changes to
 * IsTabFocused do nothing. The rectangle is found by name in the visual tree and cached once it is
 * found.
 */
namespace Obrinix.UITopWindow
{
    using System;
    using System.Windows;
    using System.Windows.Controls.Primitives;
    using System.Windows.Shapes;
    using System.Windows.Media.Animation;
    using Obrinix.Presentation.ComDef;

    public class PlayControlToggleButton : ToggleButton
    {
        /// <summary>
        /// Defaults to false; the change callback starts or stops the focus storyboard.
        /// </summary>
        public static readonly DependencyProperty IsTabFocusedProperty = DependencyProperty.Register("IsTabFocused", typeof(bool), typeof(PlayControlToggleButton), new PropertyMetadata(false, new PropertyChangedCallback(OnIsTabFocusedChanged)));

        /// <summary>
        /// Null until Loaded; Begin and Stop do nothing while it is null.
        /// </summary>
        private Storyboard _fadeOutAnimationStoryboard;
        private Rectangle _innerRectangle;

        private Rectangle InnerRectangle
        {
            get
            {
                // Searched again on each read until found, then cached for the life of the
                // control.
                if (_innerRectangle == null)
                {
                    _innerRectangle = VisualTreeUtilities.FindVisualChildByName(this, "PART_FocuseFace") as Rectangle;
                }
                return _innerRectangle;
            }
        }
        public bool IsTabFocused
        {
            get { return (bool)GetValue(IsTabFocusedProperty); }
            set { SetValue(IsTabFocusedProperty, value); }
        }

        /// <summary>
        /// Runs only on a real value change: true starts the four-second display, false stops it.
        /// </summary>
        protected static void OnIsTabFocusedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var currentObj = d as PlayControlToggleButton;
            if (currentObj.IsTabFocused)
            {
                currentObj.BeginFadeOutAnimation();
            }
            else
            {
                currentObj.StopFadeOutAnimation();
            }
        }

        public void BeginFadeOutAnimation()
        {
            if (_fadeOutAnimationStoryboard != null)
            {
                // Begins as controllable on InnerRectangle, so the Stop call below can halt it on
                // the same element.
                _fadeOutAnimationStoryboard.Begin(InnerRectangle, true);
            }
        }

        public void StopFadeOutAnimation()
        {
            if (_fadeOutAnimationStoryboard != null)
            {
                _fadeOutAnimationStoryboard.Stop(InnerRectangle);
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PlayControlToggleButton()
        {
            this.Loaded += new RoutedEventHandler(PlayControlToggleButton_Loaded);
        }

        /// <summary>
        /// Runs after the template is applied, so PART_FocuseFace can be found. The null check
        /// stops later Loaded events from rebuilding the storyboard.
        /// </summary>
        private void PlayControlToggleButton_Loaded(object sender, RoutedEventArgs e)
        {
            if (_fadeOutAnimationStoryboard == null)
            {
                InitializeFadeOutAnimation();
            }
        }

        /// <summary>
        /// Initialize the fadeout animation.
        /// </summary>
        private void InitializeFadeOutAnimation()
        {
            _fadeOutAnimationStoryboard = new Storyboard();

            var visibilityChangedAnimation = new ObjectAnimationUsingKeyFrames();
            // Visible at 0 seconds and collapsed at 4 seconds. The default HoldEnd fill keeps the
            // rectangle collapsed after the end, until the next Begin.
            visibilityChangedAnimation.Duration = TimeSpan.FromSeconds(4);

            DiscreteObjectKeyFrame visibilityVisibleKeyframe = new DiscreteObjectKeyFrame();
            visibilityVisibleKeyframe.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0));
            visibilityVisibleKeyframe.Value = Visibility.Visible;
            DiscreteObjectKeyFrame visibilityCollapsedKeyframe = new DiscreteObjectKeyFrame();
            visibilityCollapsedKeyframe.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(4));
            visibilityCollapsedKeyframe.Value = Visibility.Collapsed;

            // The target is captured now; a rectangle that could not be found at Loaded is not
            // retried by this storyboard.
            Storyboard.SetTarget(visibilityChangedAnimation, InnerRectangle);
            Storyboard.SetTargetProperty(visibilityChangedAnimation, new PropertyPath(Rectangle.VisibilityProperty));
            visibilityChangedAnimation.KeyFrames.Add(visibilityVisibleKeyframe);
            visibilityChangedAnimation.KeyFrames.Add(visibilityCollapsedKeyframe);

            _fadeOutAnimationStoryboard.Children.Add(visibilityChangedAnimation);
        }
    }
}
