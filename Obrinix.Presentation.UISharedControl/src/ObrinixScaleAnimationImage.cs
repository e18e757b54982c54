/*
 * A Border hosting an Image that grows toward ScaleX/ScaleY when the pointer enters and shrinks
 * back to 1.0 when it leaves, by animating its own ScaleTransform through a Storyboard. Each mouse
 * event reuses the same two DoubleAnimations inside a new Storyboard started with Compose handoff,
 * so a reversal carries on from the current scale instead of jumping. While growing or shrinking,
 * the image is blurred by AnimationBlurEffectRadius, and the blur is cleared when the storyboard
 * completes. Entering raises the tile's and its parent's ZIndex and widens the drop shadow;
 * leaving restores both only after the shrink finishes with the pointer still outside.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Input;
using Obrinix.Presentation.ComDef;
using System.Windows.Threading;

namespace Obrinix.Presentation.UISharedControl
{
    public class ObrinixScaleAnimationImage : Border
    {
        public ObrinixScaleAnimationImage()
        {
            // The storyboards find their target by the name "AnimationGrid", looked up in the
            // scope of the element passed to Begin(this), so the tile needs its own name scope
            // with itself registered in it.
            NameScope.SetNameScope(this, new NameScope());
            this.Name = "AnimationGrid";
            this.RegisterName(this.Name, this);

            BorderThickness = new Thickness(0);
            BorderThickness = new Thickness(0);

            HorizontalAlignment = HorizontalAlignment.Stretch;
            VerticalAlignment = VerticalAlignment.Stretch;

            _image.HorizontalAlignment = HorizontalAlignment.Stretch;
            _image.VerticalAlignment = VerticalAlignment.Stretch;
            _image.Stretch = Stretch.Fill;

            Child = _image;

            // The zoom origin is CenterX and CenterY as fractions of the tile (0.5 is the middle),
            // so it follows the tile's size; setting either later moves it too.
            _scaleTransform = new ScaleTransform();
            RenderTransformOrigin = new Point(CenterX, CenterY);
            // The storyboard paths reach this transform through RenderTransform, so it must stay
            // the element's RenderTransform for the hover zoom to work.
            RenderTransform = _scaleTransform;

            // HoldEnd keeps the scale at its final value after the storyboard completes; without
            // it the tile would snap back to the base scale of 1.0.
            _doubleAnimationX = new DoubleAnimation();
            _doubleAnimationX.FillBehavior = FillBehavior.HoldEnd;
            _doubleAnimationY = new DoubleAnimation();
            _doubleAnimationY.FillBehavior = FillBehavior.HoldEnd;

            // Both blurs start at zero so a resting tile is sharp; color, direction and depth are
            // copied into the shadow only here, and the hover handlers change only its BlurRadius.
            _dropShadowEffect.BlurRadius = 0;
            _dropShadowEffect.Color = DropShadowEffectColor;
            _dropShadowEffect.Direction = DropShadowEffectDirection;
            _dropShadowEffect.ShadowDepth = DropShadowEffectShadowDepth;
            _blurEffect.Radius = 0;

            // The drop shadow sits on the Border and the blur on the inner image, so blurring the
            // picture does not soften the shadow.
            Effect = _dropShadowEffect;
            _image.Effect = _blurEffect;
        }

        public double DropShadowEffectBlurRadius { get { return _dropShadowEffectBlurRadius; } set { _dropShadowEffectBlurRadius = value; } }
        public Color DropShadowEffectColor { get { return _dropShadowEffectColor; } set { _dropShadowEffectColor = value; } }
        public double DropShadowEffectDirection { get { return _dropShadowEffectDirection; } set { _dropShadowEffectDirection = value; } }
        public double DropShadowEffectShadowDepth { get { return _dropShadowEffectShadowDepth; } set { _dropShadowEffectShadowDepth = value; } }
        /// <summary>
        /// Handed to AnimateDurationDef.QuaryAnimateDuration on every enter and leave, so a new
        /// value applies from the next hover change.
        /// </summary>
        public int Duration { get { return _duration; } set { _duration = value; } }
        public double AnimationBlurEffectRadius { get { return _animationBlurEffectRadius; } set { _animationBlurEffectRadius = value; } }


        /// <summary>
        /// Read on each mouse-enter as the hover target; for example, ScaleX 1.2 shows a 100-wide
        /// tile as 120 wide, growing around CenterX.
        /// </summary>
        public double ScaleX { get { return _scaleX; } set { _scaleX = value; } }
        public double ScaleY { get { return _scaleY; } set { _scaleY = value; } }
        /// <summary>
        /// Each setter rebuilds the origin from both stored fractions; CenterX 0 makes the tile
        /// grow rightward from its left edge.
        /// </summary>
        public double CenterX { get { return _centerX; } set { _centerX = value; RenderTransformOrigin = new Point(_centerX, _centerY); } }
        public double CenterY { get { return _centerY; } set { _centerY = value; RenderTransformOrigin = new Point(_centerX, _centerY); } }
        public double ShadowDepth { get { return _shadowDepth; } set { _shadowDepth = value; } }
        public SolidColorBrush ShadowColor { get { return _shadowColor; } set { _shadowColor = value; } }

        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(ImageSource), typeof(ObrinixScaleAnimationImage), new FrameworkPropertyMetadata(OnSourcePropertyPropertyChanged));
        public ImageSource Source
        {
            get { return (ImageSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }
        /// <summary>
        /// Copies the new Source into the inner Image, so binding Source on the tile changes the
        /// picture shown.
        /// </summary>
        public static void OnSourcePropertyPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ObrinixScaleAnimationImage obrinixScaleAnimationImage = sender as ObrinixScaleAnimationImage;

            if (null != obrinixScaleAnimationImage)
            {
                if (null == obrinixScaleAnimationImage._image)
                {
                    obrinixScaleAnimationImage._image = new Image();
                }

                obrinixScaleAnimationImage._image.Source = obrinixScaleAnimationImage.Source;
            }
        }

        double _dropShadowEffectBlurRadius = 10;
        Color _dropShadowEffectColor = Color.FromArgb(200, 0, 0, 0);
        double _dropShadowEffectDirection = 90;
        double _dropShadowEffectShadowDepth;
        int _duration = 200;
        double _animationBlurEffectRadius;

        double _scaleX = 1.0;
        double _scaleY = 1.0;
        double _centerX = 0.5;
        double _centerY = 0.5;
        double _shadowDepth;
        SolidColorBrush _shadowColor;
        /// <summary>
        /// The path "(0).(1)" indexes into this array: element 0 is RenderTransform and element 1
        /// is ScaleTransform.ScaleX, giving RenderTransform.(ScaleTransform.ScaleX).
        /// </summary>
        DependencyProperty[] _propertyChainScaleX = new DependencyProperty[] {
           UIElement.RenderTransformProperty, 
           ScaleTransform.ScaleXProperty};

        DependencyProperty[] _propertyChainScaleY = new DependencyProperty[] {
           UIElement.RenderTransformProperty, 
           ScaleTransform.ScaleYProperty};

        BlurEffect _blurEffect = new BlurEffect();
        DropShadowEffect _dropShadowEffect = new DropShadowEffect();
        Image _image = new Image();
        ScaleTransform _scaleTransform;
        DoubleAnimation _doubleAnimationX;
        DoubleAnimation _doubleAnimationY;

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            // ZIndex 30000 draws the enlarged tile over its siblings, and raising the parent to
            // 1000 lifts it over the parent's siblings too; Parent must be non-null here.
            SetValue(Panel.ZIndexProperty, 30000);
            Parent.SetValue(Panel.ZIndexProperty, 1000);
            _doubleAnimationX.To = ScaleX;
            _doubleAnimationX.Duration = AnimateDurationDef.QuaryAnimateDuration(Duration);
            _doubleAnimationY.To = ScaleY;
            _doubleAnimationY.Duration = AnimateDurationDef.QuaryAnimateDuration(Duration);

            // The blur lasts only while the tile grows, while the widened shadow stays until a
            // completed leave resets it.
            _blurEffect.Radius = AnimationBlurEffectRadius;
            _dropShadowEffect.BlurRadius = DropShadowEffectBlurRadius;

            Storyboard storyBoard = new Storyboard();
            // The handler is declared before it is assigned so the lambda can unsubscribe itself
            // from the storyboard it belongs to.
            EventHandler handle = null;
            handle = (s, ee) =>
            {
                _blurEffect.Radius = 0;
                storyBoard.Completed -= handle;
            };

            storyBoard.Completed += handle;
            storyBoard.Children.Add(_doubleAnimationX);
            Storyboard.SetTargetName(_doubleAnimationX, Name);
            Storyboard.SetTargetProperty(_doubleAnimationX, new PropertyPath("(0).(1)", _propertyChainScaleX));
            storyBoard.Children.Add(_doubleAnimationY);
            Storyboard.SetTargetName(_doubleAnimationY, Name);
            Storyboard.SetTargetProperty(_doubleAnimationY, new PropertyPath("(0).(1)", _propertyChainScaleY));

            // Compose lets this animation take over from any one still running, starting from the
            // current animated scale.
            storyBoard.Begin(this, HandoffBehavior.Compose);
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            _doubleAnimationX.To = 1.0;
            _doubleAnimationX.Duration = AnimateDurationDef.QuaryAnimateDuration(Duration);
            _doubleAnimationY.To = 1.0;
            _doubleAnimationY.Duration = AnimateDurationDef.QuaryAnimateDuration(Duration);

            // The shadow blur is left as it is here, so the tile keeps its wide shadow while it
            // shrinks.
            _blurEffect.Radius = AnimationBlurEffectRadius;

            Storyboard storyBoard = new Storyboard();
            EventHandler handle = null;
            handle = (s, ee) =>
            {
                storyBoard.Completed -= handle;
                // If the pointer came back before the shrink finished, the enter handler has taken
                // over, so blur, shadow and z-order are left for it; otherwise the tile drops to
                // -20001 and its parent to 0.
                if (IsMouseOver) return;
                _blurEffect.Radius = 0;
                _dropShadowEffect.BlurRadius = 0;
                SetValue(Panel.ZIndexProperty, -20001);
                Parent.SetValue(Panel.ZIndexProperty, 0);

            };

            storyBoard.Completed += handle;
            storyBoard.Children.Add(_doubleAnimationX);
            Storyboard.SetTargetName(_doubleAnimationX, Name);
            Storyboard.SetTargetProperty(_doubleAnimationX, new PropertyPath("(0).(1)", _propertyChainScaleX));
            storyBoard.Children.Add(_doubleAnimationY);
            Storyboard.SetTargetName(_doubleAnimationY, Name);
            Storyboard.SetTargetProperty(_doubleAnimationY, new PropertyPath("(0).(1)", _propertyChainScaleY));

            storyBoard.Begin(this, HandoffBehavior.Compose);
        }
    }
}
