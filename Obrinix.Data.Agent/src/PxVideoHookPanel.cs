/*
 * Turns WM_GESTURE messages that reach the video panel into TouchGestureDetected events. WndProc
 * reads the gesture data through GetGestureInfo and passes its flags, id, location and arguments
 * to the subscribers. It then closes the gesture handle and marks the message as handled. Any
 * other message, and any gesture whose info cannot be read, goes on to the Panel's own WndProc.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Obrinix.Common;

namespace Obrinix.Data.Agent
{
    /// <summary>
    /// The window the player draws the video into. It hooks the touch gesture message
    /// (WM_GESTURE) and reports each gesture through TouchGestureDetected.
    /// </summary>
    internal class PxVideoHookPanel : Panel
    {
        private const int WM_GESTURE = 0x0119;

        public event EventHandler<TouchGestureEventArgs> TouchGestureDetected;

        [StructLayout(LayoutKind.Sequential)]
        private struct GESTUREINFO
        {
            public uint cbSize;
            public uint dwFlags;
            public uint dwID;
            public IntPtr hwndTarget;
            public short x;
            public short y;
            public uint dwInstanceID;
            public uint dwSequenceID;
            public ulong ullArguments;
            public uint cbExtraArgs;
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GetGestureInfo(IntPtr hGestureInfo, ref GESTUREINFO pGestureInfo);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool CloseGestureInfoHandle(IntPtr hGestureInfo);

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_GESTURE)
            {
                GESTUREINFO gi = new GESTUREINFO();
                // GetGestureInfo checks cbSize against the structure it expects, so cbSize must be
                // set before the call.
                gi.cbSize = (uint)Marshal.SizeOf(typeof(GESTUREINFO));
                if (GetGestureInfo(m.LParam, ref gi))
                {
                    var handler = this.TouchGestureDetected;
                    if (handler != null)
                    {
                        handler(this, new TouchGestureEventArgs(new GestureInfo((int)gi.dwFlags, (int)gi.dwID, gi.x, gi.y, (long)gi.ullArguments)));
                    }
                    // The handle is closed only after the subscribers have run, and only on the
                    // path that takes the message; when the read fails, base.WndProc gets the
                    // message with its handle untouched.
                    CloseGestureInfoHandle(m.LParam);
                    m.Result = IntPtr.Zero;
                    return;
                }
            }
            base.WndProc(ref m);
        }
    }
}
