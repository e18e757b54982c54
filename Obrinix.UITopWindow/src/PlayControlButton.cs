/*
 * Image button for playback controls that also shows a focus rectangle for four seconds when
 * IsTabFocused becomes true. Image paths set as strings are loaded into BitmapImage values held in
 * dependency properties for the template to bind. The focus storyboard is built on the first
 * Loaded event and targets the template part PART_FocuseFace, looked up by name in the visual
 * tree. Until Loaded has run, changes to IsTabFocused start and stop nothing.
 */
namespace Obrinix.UITopWindow
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Imaging;
    using System.Windows.Shapes;
    using System.Windows.Media.Animation;
    using Obrinix.Presentation.ComDef;

    public class PlayControlButton : System.Windows.Controls.Button
    {
        /// <summary>
        /// Holds the last string given to ImagePath; ImageSource is what the template displays.
        /// </summary>
        private string _imagePath;
        /// <summary>
        /// Remains null until the first Loaded event. Begin and Stop check for null, so both are
        /// no-ops before that.
        /// </summary>
        protected Storyboard _fadeOutAnimationStoryboard;
        private Rectangle _innerRectangle;

        /// <summary>
        /// ImageSource, PressedImageSource and HayamiText are registered without metadata, so each
        /// defaults to null. Only IsTabFocused has a change callback.
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty = DependencyProperty.Register("ImageSource", typeof(BitmapImage), typeof(PlayControlButton));
        public static readonly DependencyProperty PressedImageSourceProperty = DependencyProperty.Register("PressedImageSource", typeof(BitmapImage), typeof(PlayControlButton));
        public static readonly DependencyProperty IsTabFocusedProperty = DependencyProperty.Register("IsTabFocused", typeof(bool), typeof(PlayControlButton), new PropertyMetadata(false, new PropertyChangedCallback(OnIsTabFocusedChanged)));
        public static readonly DependencyProperty HayamiTextProperty = DependencyProperty.Register("HayamiText", typeof(string), typeof(PlayControlButton));
        
        public BitmapImage ImageSource
        {
            get
            {
                return (BitmapImage)this.GetValue(ImageSourceProperty);
            }
            set
            {
                this.SetValue(ImageSourceProperty, value);
            }
        }

        public string ImagePath
        {
            get
            {
                return _imagePath;
            }
            set
            {
                // The path is stored even when it is null or empty. In that case ImageSource keeps
                // its previous image.
                _imagePath = value;
                if (!string.IsNullOrEmpty(_imagePath))
                {
                    BitmapImage bi = new BitmapImage();
                    bi.BeginInit();
                    // RelativeOrAbsolute accepts both pack or file URIs and relative paths.
                    // EndInit then completes the image setup.
                    bi.UriSource = new Uri(_imagePath, UriKind.RelativeOrAbsolute);
                    bi.EndInit();
                    this.SetValue(ImageSourceProperty, bi);
                }
            }
        }

        public BitmapImage PressedImageSource
        {
            get
            {
                return (BitmapImage)this.GetValue(PressedImageSourceProperty);
            }
            set
            {
                this.SetValue(PressedImageSourceProperty, value);
            }
        }

        /// <summary>
        /// Write-only: the path string is not kept, only the BitmapImage built from it. A null or
        /// empty path leaves PressedImageSource unchanged.
        /// </summary>
        public string PressedImagePath
        {
            set
            {
                string pressedImagePath = value;
                if (!string.IsNullOrEmpty(pressedImagePath))
                {
                    BitmapImage bi = new BitmapImage();
                    bi.BeginInit();
                    bi.UriSource = new Uri(pressedImagePath, UriKind.RelativeOrAbsolute);
                    bi.EndInit();
                    this.SetValue(PressedImageSourceProperty, bi);
                }
            }
        }

        private Rectangle InnerRectangle
        {
            get
            {
                // The lookup is cached only once it finds the rectangle. While the template has no
                // such part, each read searches the visual tree again and returns null.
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

        public string HayamiText
        {
            get { return (string)GetValue(HayamiTextProperty); }
            set { SetValue(HayamiTextProperty, value); }
        }

        /// <summary>
        /// WPF calls this only when IsTabFocused actually changes value: true starts the
        /// four-second display and false stops it.
        /// </summary>
        protected static void OnIsTabFocusedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var currentObj = d as PlayControlButton;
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
                // Passing true makes the storyboard controllable on InnerRectangle, which the Stop
                // call below depends on to halt it on that same element.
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
        public PlayControlButton()
        {
            this.Loaded += new RoutedEventHandler(PlayControlButton_Loaded);
        }

        /// <summary>
        /// Building the storyboard here rather than in the constructor means the template has been
        /// applied, so PART_FocuseFace can be found. The null check keeps repeated Loaded events
        /// from rebuilding it.
        /// </summary>
        private void PlayControlButton_Loaded(object sender, RoutedEventArgs e)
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
            // The two discrete keyframes show the rectangle at 0 seconds and collapse it at 4
            // seconds. With the default HoldEnd fill, it stays collapsed after the storyboard
            // finishes, until the next Begin.
            visibilityChangedAnimation.Duration = TimeSpan.FromSeconds(4);

            DiscreteObjectKeyFrame visibilityVisibleKeyframe = new DiscreteObjectKeyFrame();
            visibilityVisibleKeyframe.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0));
            visibilityVisibleKeyframe.Value = Visibility.Visible;
            DiscreteObjectKeyFrame visibilityCollapsedKeyframe = new DiscreteObjectKeyFrame();
            visibilityCollapsedKeyframe.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(4));
            visibilityCollapsedKeyframe.Value = Visibility.Collapsed;

            // The target element is fixed here, when the storyboard is built, so a rectangle that
            // was missing at Loaded stays missing for this storyboard.
            Storyboard.SetTarget(visibilityChangedAnimation, InnerRectangle);
            Storyboard.SetTargetProperty(visibilityChangedAnimation, new PropertyPath(Rectangle.VisibilityProperty));
            visibilityChangedAnimation.KeyFrames.Add(visibilityVisibleKeyframe);
            visibilityChangedAnimation.KeyFrames.Add(visibilityCollapsedKeyframe);

            _fadeOutAnimationStoryboard.Children.Add(visibilityChangedAnimation);
        }
    }
}
