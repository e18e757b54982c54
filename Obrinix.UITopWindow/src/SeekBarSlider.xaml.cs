/*
 * Two Slider subclasses for a player's controls. SeekBarSlider turns Value and Recordmum into
 * pixel lengths, PlayedLength and RecordingLength, in proportion to Width. When RecordPotes is
 * replaced, it draws one Rectangle per position on a canvas named PotesCanvas, dark if the
 * position is before the current Value and light otherwise. It also forwards its own left presses,
 * and left releases on any UIElement, through its own events. VolumnSeekBar covers 0 to 10000,
 * computes VolumnLength with the thumb width taken off, snaps to steps of 100, and shows its track
 * tooltip while the thumb is dragged, recording that state in IsThumbPressed.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Obrinix.Common.Utility;
using Obrinix.Presentation.ComDef;
using System.Windows.Shapes;
using System.Windows.Media.Animation;

namespace Obrinix.UITopWindow
{
    public class SeekBarSlider : Slider
    {
        private ILogger logger = Obrinix.Common.Utility.LoggerManager.Create
                                        (LoggerConfig.MAIN);

        /// <summary>
        /// Pixel length of the played part of the bar. It is recomputed in OnValueChanged and
        /// OnRenderSizeChanged.
        /// </summary>
        public static readonly DependencyProperty PlayedLengthProperty = 
                   DependencyProperty.Register
                            ("PlayedLength", typeof(double), typeof(SeekBarSlider));

        /// <summary>
        /// Recordmum uses the same units as Value and Maximum, and each change recomputes
        /// RecordingLength.
        /// </summary>
        public static readonly DependencyProperty RecordmumProperty = 
            DependencyProperty.Register
            ("Recordmum", typeof(long), typeof(SeekBarSlider),
                new FrameworkPropertyMetadata
                    (new PropertyChangedCallback(OnRecordmumPropertyChanged)));
        
        public static readonly DependencyProperty RecordingLengthProperty = 
            DependencyProperty.Register
                ("RecordingLength", typeof(double), typeof(SeekBarSlider));

        /// <summary>
        /// The callback runs only when a different list is assigned, not when items are added to
        /// the same list, so markers are redrawn only on replacement.
        /// </summary>
        public static readonly DependencyProperty RecordPotesProperty = 
            DependencyProperty.Register
            ("RecordPotes", typeof(List<long>), typeof(SeekBarSlider),
                new FrameworkPropertyMetadata
                    (new PropertyChangedCallback(OnRecordPotesPropertyChanged)));

        private const double THUMB_WIDTH = 0D;

        /// <summary>
        /// Raised on every preview left press on the slider, including presses on the thumb and
        /// track, after base handling.
        /// </summary>
        public event Action SliderMouseLeftButtonDownEvent;

        public event System.EventHandler<MouseButtonEventArgs>
                                        UIElementPreviewMouseLeftButtonUpEvent;

        public double PlayedLength
        {
            get 
            { 
                return (double)GetValue(PlayedLengthProperty); 
            }
            set
            {
                SetValue(PlayedLengthProperty,value);
            }
        }

        public long Recordmum
        {
            get 
            { 
                return (long)GetValue(RecordmumProperty); 
            }
            set 
            { 
                SetValue(RecordmumProperty, value); 
            }
        }

        public static void OnRecordmumPropertyChanged
            (DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            SeekBarSlider control = sender as SeekBarSlider;

            if (null != control)
            {
                control.logger.Info("Player : Function-->OnRecordmumPropertyChanged In");

                // With Maximum at zero, RecordingLength keeps its previous value. For example,
                // Recordmum 300, Maximum 1200 and Width 400 give 300 / 1200 * 400 = 100. Width
                // rather than ActualWidth is used, so an unset Width (NaN) gives NaN.
                if (0D != control.Maximum)
                {
                    control.RecordingLength = control.Recordmum 
                                              / control.Maximum*control.Width;
                }
                
                control.logger.Info(string.Format
                            ("Player : RecordingLength = {0}, slider.Width = {1}",
                            control.RecordingLength, control.Width));

                control.logger.Info("Player : Function-->OnRecordmumPropertyChanged Out");
            }
        }

        public double RecordingLength
        {
            get 
            { 
                return (double)GetValue(RecordingLengthProperty); 
            }
            set
            {
                SetValue(RecordingLengthProperty,value);
            }
        }

        public List<long> RecordPotes
        {
            get 
            { 
                return (List<long>)GetValue(RecordPotesProperty); 
            }
            set 
            { 
                SetValue(RecordPotesProperty, value); 
            }
        }

        public static void OnRecordPotesPropertyChanged
            (DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            SeekBarSlider control = sender as SeekBarSlider;

            if (null != control)
            {
                // If no canvas by that name is found in the visual tree, no markers are drawn.
                Canvas canvas = 
                    VisualTreeUtilities.FindVisualChildByName(control,"PotesCanvas")
                                                            as Canvas;
                if (null != canvas)
                {
                    // FindResource throws if the key cannot be found up the resource chain, and
                    // "as Style" gives null if the resource is not a Style.
                    Style lightStyle = canvas.FindResource
                                ("SliderPotesRectangleLightStyle") as Style;
                    
                    Style darkStyle = canvas.FindResource
                                ("SliderPotesRectangleDarkStyle") as Style;

                    // Clearing first makes each new list replace all earlier markers instead of
                    // adding to them.
                    canvas.Children.Clear();

                    foreach (long pote in control.RecordPotes)
                    {
                        Rectangle rectange = new Rectangle();
                        
                        // The dark or light style reflects Value at the moment of redraw.
                        // OnValueChanged does not redraw, so styles stay as set until RecordPotes
                        // is replaced again.
                        if (pote < control.Value)
                        {
                            rectange.Style = darkStyle;
                        }
                        else
                        {
                            rectange.Style = lightStyle;
                        }
                        
                        if (0D != control.Maximum)
                        {
                            // Uses ActualWidth, unlike the length properties. For example,
                            // ActualWidth 400, Maximum 1200 and position 600 place the marker at
                            // 200. A zero Maximum adds no markers at all.
                            double left = control.ActualWidth * pote / control.Maximum;
                            System.Windows.Controls.Canvas.SetLeft(rectange, left);

                            canvas.Children.Add(rectange);
                        }
                    }     
                }
            }
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            // Each initialized instance adds its own class handler for the UIElement type, with
            // handledEventsToo true. As a result, every left release on any UIElement in the
            // application reaches every initialized SeekBarSlider, even after the release has been
            // handled.
            EventManager.RegisterClassHandler(typeof(UIElement),
                UIElement.PreviewMouseLeftButtonUpEvent, 
                new MouseButtonEventHandler(OnUIElementPreviewMouseLeftButtonUp),true);
        }

        private void OnUIElementPreviewMouseLeftButtonUp(object sender, 
                                                        MouseButtonEventArgs e)
        {
            // CheckAccess limits forwarding to calls on this slider's dispatcher thread. The
            // sender passed on is this slider, while e still carries the element where the release
            // happened.
            if (CheckAccess() && (null != UIElementPreviewMouseLeftButtonUpEvent))
            {
                UIElementPreviewMouseLeftButtonUpEvent(this,e);
            }
        }
        
        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);
            // For example, Value 300, Maximum 1200 and Width 400 give a played length of 100.
            PlayedLength = (Value / Maximum) * Width;
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // A size change rescales both lengths with the same formulas, so the bars follow the
            // new width.
            PlayedLength = (Value / Maximum) * Width;

            if (0D != this.Maximum)
            {
                RecordingLength = (Recordmum / Maximum) * Width;
            }
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            if (null != SliderMouseLeftButtonDownEvent)
            {
                SliderMouseLeftButtonDownEvent();
            }
        }
    }

    internal class VolumnSeekBar : Slider
    {
        /// <summary>
        /// Taking off the thumb width makes full volume end where the thumb starts. For example,
        /// Width 111 at Value 5000 gives 0.5 * 100 = 50.
        /// </summary>
        private const double THUMB_WIDTH = 11D;

        private const int MAX_VOLUMN_LENGTH = 10000;

        public static readonly DependencyProperty VolumnLengthProperty = 
            DependencyProperty.Register("VolumnLength", typeof(double), 
                typeof(VolumnSeekBar));

        /// <summary>
        /// Holds a position for the tooltip; nothing in this class sets it.
        /// </summary>
        public static readonly DependencyProperty VolumnTooTipPositionProperty =
            DependencyProperty.Register("VolumnTooTipPosition", typeof(double),
                typeof(VolumnSeekBar));

        public VolumnSeekBar()
        {
            // The whole range of the player's volume (IOutputController.Volume, 0 to 10000).
            Maximum = MAX_VOLUMN_LENGTH;
        }

        public double VolumnLength
        {
            get 
            { 
                return (double)GetValue(VolumnLengthProperty); 
            }
            set
            {
                SetValue(VolumnLengthProperty,value);
            }
        }

        public double VolumnTooTipPosition
        {
            get
            {
                return (double)GetValue(VolumnTooTipPositionProperty);
            }
            set
            {
                SetValue(VolumnTooTipPositionProperty, value);
            }
        }

        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);
            VolumnLength = (Value / Maximum) * (Width-THUMB_WIDTH);
        }

        public static readonly DependencyProperty IsThumbPressedProperty =
            DependencyProperty.Register("IsThumbPressed", typeof(bool),
            typeof(VolumnSeekBar));

        public bool IsThumbPressed
        {
            get { return (bool)GetValue(IsThumbPressedProperty); }
            set { SetValue(IsThumbPressedProperty, value); }
        }

        /// <summary>
        /// Set on each render and read by the drag handlers to reach the track's tooltip.
        /// </summary>
        private Track _track;

        /// <summary>
        /// Runs on every render. It looks up the thumb and the PART_Track element and positions the
        /// track tooltip relative to this slider: a 50 by 50 area placed 20 pixels past
        /// VolumnLength and 30 above the slider.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            Thumb thumb = VisualTreeUtilities.FindVisualChild<Thumb>(this);
            if (null != thumb)
            {
                thumb.DragStarted += new DragStartedEventHandler(thumb_DragStarted);
                thumb.DragCompleted += new DragCompletedEventHandler(thumb_DragCompleted);
                thumb.DragDelta += new DragDeltaEventHandler(thumb_DragDelta);
            }

            _track = VisualTreeUtilities.FindVisualChildByName
                                        (this, "PART_Track") as Track;

            if (null != _track)
            {
                ToolTip tooltip = _track.ToolTip as ToolTip;
                if (null != tooltip)
                {
                    tooltip.Placement = PlacementMode.Relative;
                    tooltip.PlacementTarget = this;
                    tooltip.PlacementRectangle = 
                                new Rect(VolumnLength + 20, -30, 50, 50);
                }
            }

            // Snapping to ticks of 100 gives 101 possible positions between 0 and 10000.
            TickFrequency = 100;
            IsSnapToTickEnabled = true;
            TickPlacement = TickPlacement.Both;
        }

        private void thumb_DragDelta
            (object sender,DragDeltaEventArgs e)
        {
            if (null != _track)
            {
                ToolTip tooltip = _track.ToolTip as ToolTip;
                if (null != tooltip)
                {
                    tooltip.Visibility = Visibility.Visible;
                    tooltip.PlacementRectangle = 
                            new Rect(VolumnLength + tooltip.ActualWidth / 2, -30, 50, 50);
                    tooltip.IsOpen = true;
                }
            }
        }

        private void thumb_DragCompleted
            (object sender, DragCompletedEventArgs e)
        {
            // IsThumbPressed is true from drag start to drag end, and is exposed as a dependency
            // property so it can be bound.
            IsThumbPressed = false;

            if (null != _track)
            {
                ToolTip tooltip = _track.ToolTip as ToolTip;
                if (null != tooltip)
                {
                    // The tooltip is both collapsed and closed, undoing the Visible and open state
                    // set at drag start.
                    tooltip.Visibility = Visibility.Collapsed;
                    tooltip.IsOpen = false;
                }
            }
        }
      
        private void thumb_DragStarted
            (object sender,DragStartedEventArgs e)
        {
            IsThumbPressed = true;

            if (null != _track)
            {
                ToolTip tooltip = _track.ToolTip as ToolTip;
                if (null != tooltip)
                {
                    tooltip.Visibility = Visibility.Visible;
                    tooltip.IsOpen = true;
                }
            }
        }
    }
}
