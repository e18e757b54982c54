using System.Windows;
using System.Windows.Interop;

namespace Obrinix.UITopWindow
{
    /// <summary>
    /// The window of the panels other than TV (WindowID.GuideWindow); the top window, the main
    /// window (WindowID.MainWindow), shows TV and the player. The top window owns it, so the
    /// panels' dialogs find it as Application.Current.MainWindow.OwnedWindows[0]. It lies over the
    /// top window's panel area, below its title bar, and follows that area, shown or not.
    /// </summary>
    public partial class ObrinixPanelWindow : Window
    {
        private FrameworkElement _area;

        public ObrinixPanelWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The owner's window must exist. From now on this window is owned by it and lies over
        /// the area; its own window is made at once, as a dialog may be owned by it before it
        /// is first shown (the TV panel shown at start).
        /// </summary>
        public void Follow(Window owner, FrameworkElement area)
        {
            _area = area;
            Owner = owner;
            new WindowInteropHelper(this).EnsureHandle();
            owner.LocationChanged += (s, e) => PlaceOverArea();
            area.SizeChanged += (s, e) => PlaceOverArea();
            PlaceOverArea();
        }

        private void PlaceOverArea()
        {
            PresentationSource source = PresentationSource.FromVisual(_area);
            if (null == source)
            {
                return;
            }
            Point topLeft = source.CompositionTarget.TransformFromDevice.Transform(_area.PointToScreen(new Point()));
            Left = topLeft.X;
            Top = topLeft.Y;
            Width = _area.ActualWidth;
            Height = _area.ActualHeight;
        }
    }
}
