/*
 * Hosts a PlayService's player panel in BaseGrid, initializes that player once when its panel
 * first loads, and turns touch flicks on the panel into direction events. TVPluginViewMode drives
 * it: CreatePlayService hands a new service to SetPlayPanel, which adds the panel and hooks its
 * Loaded. The Loaded handler initializes the player, subscribes to its gesture events and fires
 * PlayControllerInitializedEvent. Gesture messages go through DecodeGestureToDirection, which
 * keeps the gesture's start point in fields between messages, then FireFlickEvent raises
 * OrignalFlickEvent. ClearPlayPanel empties the grid before a rebuilt panel is set, and dispatcher
 * shutdown uninitializes the current player.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Obrinix.Common;
using Obrinix.Common.Utility;
using Obrinix.Presentation.ComDef;

namespace Obrinix.Presentation.TVPlugin
{
    /// <summary>
    /// TVPluginView.xaml 的交互逻辑
    /// </summary>
    public partial class TVPluginView : UserControl
    {
        private const double PLAYVIDEO_TV_MINI_TOP_MARGIN = 37;
        private const double PLAYVIDEO_TV_MINI_BOTTOM_MARGIN = 115;
        /// <summary>
        /// Invoked by PlayPanel_Loaded once the player's Initialize has returned. TVPluginViewMode
        /// fills it with an action it gets from NEWRADIOPLUG.
        /// </summary>
        public Action PlayControllerInitializedEvent;
        /// <summary>
        /// Not invoked here; TVPluginViewMode.CreatePlayService calls it before building a new
        /// player.
        /// </summary>
        public Action PlayControllerBeginToInitializeEvent;
        public delegate VNTERRORCODE MainGridClickEventHandler(object[] outVar, EVENTID eventId = EVENTID.EVENTID_CONST);
        
        /// <summary>
        /// The service whose panel was added last. SetPlayPanel replaces it, and visibility, margin
        /// and shutdown calls act only on it.
        /// </summary>
        private PlayService _playSev;
        /// <summary>
        /// The last service PlayPanel_Loaded initialized. Comparing it with _playSev makes a
        /// repeated Loaded of the same panel a no-op.
        /// </summary>
        private PlayService _initializedPlaySev;
        /// <summary>
        /// True from construction, and set true again by CreatePlayService, until PlayPanel_Loaded
        /// finishes. TVPluginViewMode reports it for GET_SCAN_FOR_MUSIC_STATUS.
        /// </summary>
        public bool IsPlayControllerInitializing = true;
        /// <summary>
        /// Static, so all views share it. It is only assigned in PlayPanel_Loaded, and the gesture
        /// handler that logs through it is subscribed in that same method.
        /// </summary>
        static ILogger logger;

        #region flick
        /// <summary>
        /// 点击事件
        /// </summary>
        public event PlayPanelFlickHandler OrignalFlickEvent = null;
        /// <summary>
        ///点击事件 
        /// </summary>
        private void FireFlickEvent(ExpandDirection direction)
        {
            // Without subscribers a flick is dropped.
            if (OrignalFlickEvent != null)
            {
                OrignalFlickEvent(direction);
            }
        }

        /// <summary>
        /// 触碰事件
        /// </summary>
        private Point _ptCurPos = new Point(0, 0);
        /// <summary>
        /// Start point of the current gesture, taken from its first flick message. GID_BEGIN resets
        /// it to null.
        /// </summary>
        private Point? _orignalPos = null;
        /// <summary>
        /// True while the current gesture can still yield a direction. It is cleared after one
        /// direction is reported, so one gesture gives at most one flick.
        /// </summary>
        private bool _isFlicked = true;

        /// <summary>
        /// PlayPanel PlayPanel_TouchGestureDetected事件
        /// </summary>
        private void PanelEvent_TouchGestureDetected(object sender, AsyncEventWithDataArgs<GestureInfo> e)
        {
            logger.Info("-----------------[TouchGestureDetected] TouchGestureDetected Handler-------------------");

            // Null while the gesture is still under the threshold or has already reported, or for
            // message IDs other than GID_BEGIN and GID_FLICK.
            ExpandDirection? direction = DecodeGestureToDirection(e.Data);

            if (direction != null)
            {
                logger.Info("-----------------[TouchGestureDetected] Flick Direction : " + direction + "-------------------");

                // DecodeGestureToDirection yields only these four values, so each case forwards
                // its direction unchanged.
                switch (direction.Value)
                {
                    case ExpandDirection.Up:
                        FireFlickEvent(ExpandDirection.Up);
                        break;
                    case ExpandDirection.Down:
                        FireFlickEvent(ExpandDirection.Down);
                        break;
                    case ExpandDirection.Left:
                        FireFlickEvent(ExpandDirection.Left);
                        break;
                    case ExpandDirection.Right:
                        FireFlickEvent(ExpandDirection.Right);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// 解析事件
        /// </summary>
        private ExpandDirection? DecodeGestureToDirection(GestureInfo info)
        {
            ExpandDirection? result = null;

            // GestureInfo.ID is an int, so it is compared with the enum values cast to int.
            switch (info.ID)
            {
                case (int)TouchGestureID.GID_BEGIN:
                    {
                        // A new gesture starts without a start point and may report a direction
                        // again.
                        _orignalPos = null;
                        _isFlicked = true;
                        break;
                    }
                case (int)TouchGestureID.GID_FLICK:
                    {
                        if (_isFlicked)
                        {
                            if (_orignalPos == null)
                            {
                                // The first flick message of a gesture sets the start point. Later
                                // messages measure from it, so the movement adds up over the whole
                                // gesture.
                                _orignalPos = new Point((double)info.X, (double)info.Y);
                            }

                            _ptCurPos = new Point((double)info.X, (double)info.Y);

                            double xMove;
                            double yMove;

                            // The axis with the larger movement is tested. X is tested when its
                            // change is at least as large as the Y change, otherwise Y is tested.
                            if (Math.Abs(_ptCurPos.X - _orignalPos.Value.X) >= Math.Abs(_ptCurPos.Y - _orignalPos.Value.Y))
                            {
                                xMove = (_ptCurPos.X - _orignalPos.Value.X);

                                // The threshold is one fifth of the view's width. For example,
                                // with ActualWidth 800 the threshold is 160: a move of +200 gives
                                // Right, while -150 gives nothing yet and a later message can
                                // still cross it.
                                if (Math.Abs(xMove) > (ActualWidth / 5))
                                {
                                    if (xMove > 0)
                                    {
                                        result = ExpandDirection.Right;

                                        // Blocks further results until the next GID_BEGIN, so
                                        // continued movement of the same gesture doesn't fire
                                        // again.
                                        _isFlicked = false;
                                    }
                                    else
                                    {
                                        result = ExpandDirection.Left;

                                        _isFlicked = false;
                                    }
                                }
                            }
                            else
                            {
                                yMove = (_ptCurPos.Y - _orignalPos.Value.Y);

                                // Vertical threshold is one fifth of ActualHeight. Screen Y grows
                                // downward, so a positive move gives Down.
                                if (Math.Abs(yMove) > (ActualHeight / 5))
                                {
                                    if (yMove > 0)
                                    {
                                        result = ExpandDirection.Down;

                                        _isFlicked = false;
                                    }
                                    else
                                    {
                                        result = ExpandDirection.Up;

                                        _isFlicked = false;
                                    }
                                }
                            }
                        }
                        break;
                    }
                default:
                    break;
            }

            return result;
        }
        #endregion

        public TVPluginView()
        {
            InitializeComponent();
        }
        public void SetPlayPanel(PlayService psv, bool IsHiddenPanel)
        {
            _playSev = psv;
            // The panel is added without removing earlier children. Callers that rebuild clear the
            // grid first with ClearPlayPanel.
            BaseGrid.Children.Add(_playSev.PlayPanel);
            if (IsHiddenPanel)
            {
                _playSev.PlayPanel.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                _playSev.PlayPanel.Visibility = System.Windows.Visibility.Visible;
            }
            // The handler initializes the player, so a panel that is never loaded, for example one
            // collapsed before layout, is not initialized.
            _playSev.PlayPanel.Loaded += new RoutedEventHandler(PlayPanel_Loaded); 
        }

        /// <summary>
        /// 清空
        /// </summary>
        public void ClearPlayPanel()
        {
            // Removes every child, not only the current panel. _playSev keeps pointing at the old
            // service until SetPlayPanel replaces it.
            BaseGrid.Children.Clear();
        }

        /// <summary>
        /// The flag is cleared and the initialized callback fires only after Initialize returns. If
        /// Initialize throws, the flag stays true. A later Loaded of the same player (the panel
        /// shown again) does nothing, so the player is initialized and subscribed only once.
        /// </summary>
        private void PlayPanel_Loaded(object sender, RoutedEventArgs e)
        {
            // Also covers a Loaded of an older panel after _playSev has moved on, since only the
            // current service is compared and initialized.
            if (_initializedPlaySev == _playSev)
            {
                return;
            }
            _playSev.Initialize();
            _initializedPlaySev = _playSev;
            // Gestures are subscribed here, after Initialize, so flicks reach this view only from
            // an initialized player.
            _playSev.PlayServiceInstance.PanelEvent.TouchGestureDetected += new EventHandler<AsyncEventWithDataArgs<GestureInfo>>(PanelEvent_TouchGestureDetected);
            logger = LoggerManager.Create(LoggerConfig.DEVICEDISCOVERY);
            IsPlayControllerInitializing = false;
            if (PlayControllerInitializedEvent != null)
            {
                PlayControllerInitializedEvent();
            }
        }

        /// <summary>
        /// Only hides the current panel; it stays in the grid and its player stays initialized.
        /// AddPlayPanel shows it again.
        /// </summary>
        public void RemovePlayPanel()
        {
            if (_playSev != null)
            {
                _playSev.PlayPanel.Visibility =System.Windows.Visibility.Collapsed;
            }
        }
        public void SetTVDataContext()
        {
            
        }
        public void GoToMulScreen()
        {

            
          
        }
        public void GoToSingleScreen()
        { 
           

            
        }
        public void AddPlayPanel()
        {
            if (_playSev != null)
            {
                _playSev.PlayPanel.Visibility = System.Windows.Visibility.Visible;
            }
        }
        
       
        private void TVPluginView_Loaded(object sender, RoutedEventArgs e)
        {
            // Requires a non-null Parent when the view loads. The shutdown hook is what
            // uninitializes the player when the application closes.
            this.Parent.Dispatcher.ShutdownStarted+=new EventHandler(Dispatcher_ShutdownStarted);            
        }

        private void Dispatcher_ShutdownStarted(object sender, EventArgs e)
        {
            if (_playSev != null)
            {
                // Only the current player is uninitialized; players whose panels were cleared
                // earlier are not touched here.
                _playSev.UnInitialize();
            }
        }

        /// <summary>
        /// 设置TVPanelMargin
        /// </summary>
        /// <param name="playerMargin"></param>
        public void SetTVPanelMargin(Thickness playerMargin)
        {
            // A zero margin lets the panel fill the grid. Any other margin pins it to the top with
            // that margin, for example the mini layout's top inset. SetPlayPanel must have run
            // first, since _playSev is used without a null check.
            if (playerMargin == new Thickness(0))
            {
                _playSev.PlayPanel.VerticalAlignment = VerticalAlignment.Stretch;
            }
            else
            {
                _playSev.PlayPanel.VerticalAlignment = VerticalAlignment.Top;
            }

            _playSev.PlayPanel.Margin = playerMargin;
        }
    }
}
