using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows;
using Obrinix.Common.Player;
using System.Windows.Forms;
using Obrinix.Common.Utility;
using Obrinix.Common;

namespace Obrinix.Data.Agent
{
    public partial class PxVideoPlayerPanel : System.Windows.Controls.UserControl, IPlayerPanelEvent
    {
        static ILogger logger = LoggerManager.Create(LoggerConfig.SUBTITLE);

        private int lastTouchGestureID = DefaultTouchGestureID;
        private WindowsFormsHost host;
        private System.Windows.Forms.Control panel;
        private const int DefaultTouchGestureID = 2;

        private bool IsDuringTouchGesture
        {
            get
            {
                return lastTouchGestureID != DefaultTouchGestureID;
            }
        }

        bool onDown = false;
        int firstPositionX = 0;
        int firstPositionY = 0;

        public PxVideoPlayerPanel()
        {
            InitializeComponent();
            host = new WindowsFormsHost();
            panel = new PxVideoHookPanel();
            host.Child = panel;

            SetupHandler();
            BaseGrid.Children.Add(host);
        }

        #region Public Properties

        public bool IsHandleEnable
        {
            get { return host.Handle != IntPtr.Zero; }
        }

        public IntPtr Handle
        {
            get { return panel.Handle; }
        }

        #endregion

        #region IPlayerPanel Members

        public event EventHandler<AsyncEventWithNoDataArgs> Loaded;
        public event EventHandler<AsyncEventWithNoDataArgs> MouseEnter;
        public event EventHandler<AsyncEventWithDataArgs<Point>> MouseMove;
        public event EventHandler<AsyncEventWithNoDataArgs> MouseLeave;
        public event EventHandler<AsyncEventWithDataArgs<Point>> MouseDoubleClick;
        public event EventHandler<AsyncEventWithDataArgs<Point>> MouseClick;
        public event EventHandler<AsyncEventWithDataArgs<Point>> MouseRightClick;
        public event EventHandler<AsyncEventWithDataArgs<Point>> MouseButtonDown;
        public event EventHandler<AsyncEventWithDataArgs<Point>> MouseButtonUp;
        public event EventHandler<AsyncEventWithDataArgs<int>> MouseWheelScroll;
        public event EventHandler<AsyncEventWithDataArgs<Direction>> MouseGestureDetected;
        public event EventHandler<AsyncEventWithDataArgs<Rect>> SizeChanged;
        public event EventHandler<AsyncEventWithDataArgs<GestureInfo>> TouchGestureDetected;

        public void SetCursorVisibility(bool isVisible)
        {
            if (isVisible)
            {
                logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ":Show cursor.");
                System.Windows.Forms.Cursor.Show();
            }
            else
            {
                logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ":Hide cursor.");
                System.Windows.Forms.Cursor.Hide();
            }

        }

        #endregion

        #region Private Method (Internal Event)

        private void SetupHandler()
        {
            host.Loaded += (s, e) =>
            {
                this.FireEvent(Loaded, new AsyncEventWithNoDataArgs());
            };

            panel.MouseEnter += (s, e) =>
            {
                this.FireMouseEvent(MouseEnter, new AsyncEventWithNoDataArgs());
            };

            panel.MouseMove += (s, e) =>
            {
                this.FireMouseEvent(MouseMove, new AsyncEventWithDataArgs<Point>(new Point(e.X, e.Y)));
                if (!panel.Focused)
                    panel.Focus();
                if (onDown)
                {
                    if (firstPositionX - e.X > 100)
                    {
                        this.FireMouseEvent(MouseGestureDetected, new AsyncEventWithDataArgs<Direction>(Direction.Right));
                        onDown = false;
                    }
                    else if (e.X - firstPositionX > 100)
                    {
                        this.FireMouseEvent(MouseGestureDetected, new AsyncEventWithDataArgs<Direction>(Direction.Left));
                        onDown = false;
                    }
                    else if (firstPositionY - e.Y > 100)
                    {
                        this.FireMouseEvent(MouseGestureDetected, new AsyncEventWithDataArgs<Direction>(Direction.Up));
                        onDown = false;
                    }
                    else if (e.Y - firstPositionY > 100)
                    {
                        this.FireMouseEvent(MouseGestureDetected, new AsyncEventWithDataArgs<Direction>(Direction.Down));
                        onDown = false;
                    }
                }
            };

            panel.MouseLeave += (s, e) =>
            {
                onDown = false;
                this.FireMouseEvent(MouseLeave, new AsyncEventWithNoDataArgs());
            };

            panel.MouseDoubleClick += (s, e) =>
            {
                this.FireMouseEvent(MouseDoubleClick, new AsyncEventWithDataArgs<Point>(new Point(e.X, e.Y)));
            };

            panel.MouseDown += (s, e) =>
            {
                onDown = true;
                firstPositionX = e.X;
                firstPositionY = e.Y;
                this.FireMouseEvent(MouseButtonDown, new AsyncEventWithDataArgs<Point>(new Point(e.X, e.Y)));
            };

            panel.MouseUp += (s, e) =>
            {
                onDown = false;
                this.FireMouseEvent(MouseButtonUp, new AsyncEventWithDataArgs<Point>(new Point(e.X, e.Y)));
            };

            panel.MouseClick += (s, e) =>
            {
                if (e.Button == MouseButtons.Right)
                    this.FireMouseEvent(MouseRightClick, new AsyncEventWithDataArgs<Point>(new Point(e.X, e.Y)));
                else
                    this.FireMouseEvent(MouseClick, new AsyncEventWithDataArgs<Point>(new Point(e.X, e.Y)));
            };

            panel.MouseWheel += (s, e) =>
            {
                this.FireMouseEvent(MouseWheelScroll, new AsyncEventWithDataArgs<int>(e.Delta));
            };

            panel.SizeChanged += (s, e) =>
            {
                if (OBRINIXUtil.IsMiniMode)
                    panel.Height = (int)(panel.Width * 0.5625);
                this.FireEvent(SizeChanged, new AsyncEventWithDataArgs<Rect>(new Rect(0, 0, this.ActualWidth, this.ActualHeight)));
            };

            (panel as PxVideoHookPanel).TouchGestureDetected += (s, e) =>
            {
                lastTouchGestureID = e.GestureInfo.ID;
                logger.Info(string.Format("[TouchGestureDetected] IsDuringTouchGesture = {0}", IsDuringTouchGesture));
                this.FireEvent(TouchGestureDetected, new AsyncEventWithDataArgs<GestureInfo>(e.GestureInfo));
                return;
            };
        }

        private void FireEvent<T>(EventHandler<T> handler, T args) where T : EventArgs
        {
            EventHandler<T> onHandler = handler;

            if (onHandler != null)
            {
                onHandler(this, args);
            }
        }

        private void FireMouseEvent<T>(EventHandler<T> handler, T args) where T : EventArgs
        {
#if !MONITOR_INFO_CHECK
            if (!IsDuringTouchGesture)
                FireEvent(handler, args);
#endif
        }

        #endregion

    }

}
