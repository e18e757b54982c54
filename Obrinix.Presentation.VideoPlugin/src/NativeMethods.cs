using System;
using System.Runtime.InteropServices;

namespace Obrinix.Presentation.VideoPlugin
{
    /// <summary>A screen point as user32 gives it (the title list's context menu position).</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct POINT
    {
        public Int32 X;
        public Int32 Y;
        public POINT(Int32 x, Int32 y) { X = x; Y = y; }
    }

    internal static class NativeMethods
    {
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool GetCursorPos(out POINT pt);
    }
}
