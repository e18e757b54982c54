/*
 * Stores a WPF window state and its bounds. Left, top, width and height default to 0, so passing
 * only a state gives a zero-size rectangle at the origin.
 */
using System.Windows;

namespace Obrinix.Presentation.ComDef
{
    public struct WindowsInfo
    {
        public WindowState wndState;
        public double left;
        public double top;
        public double width;
        public double height;
        public WindowsInfo(WindowState state, double dleft = 0, double dtop = 0, double dwidth = 0, double dheight = 0)
        {
            wndState = state;
            left = dleft;
            top = dtop;
            width = dwidth;
            height = dheight;
        }
    }
}
