/*
 * Same layout as WindowsInfo, but holds a WindowStateEx instead of WPF's WindowState. The optional
 * bounds default to 0 in the same way.
 */
using System.Windows;

namespace Obrinix.Presentation.ComDef
{
    public struct WindowsInfoEx
    {
        public WindowStateEx wndStateEx;
        public double left;
        public double top;
        public double width;
        public double height;
        public WindowsInfoEx(WindowStateEx stateEx, double dleft = 0, double dtop = 0, double dwidth = 0, double dheight = 0)
        {
            wndStateEx = stateEx;
            left = dleft;
            top = dtop;
            width = dwidth;
            height = dheight;
        }
    }
}
