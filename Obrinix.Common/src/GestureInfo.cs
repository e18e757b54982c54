/*
 * Carries one touch gesture: its flags, an instance ID, a position and a 64-bit argument, wrapped
 * in an EventArgs type for handlers. Both types stay mutable, since the properties and the public
 * field can change after construction.
 */
using System;

namespace Obrinix.Common
{
    public class GestureInfo
    {
        //  このGestureの圧縮された値
        public int Flags { get; set; }

        // シングルTouch Down/Up'n Move Series-のためのInstance ID
        public int ID { get; set; }

        //  最初の(Touch Down)最後の位置 (X, Y [wrt最初の(Touch Down)最後の])
        public short X { get; set; }
        public short Y { get; set; }

        public long Arguments { get; set; }

        public GestureInfo(int flags, int id, short x, short y, long arguments)
        {
            this.Flags = flags;
            this.ID = id;
            this.X = x;
            this.Y = y;
            this.Arguments = arguments;
        }
    }

    public class TouchGestureEventArgs : EventArgs
    {
        public GestureInfo GestureInfo;

        public TouchGestureEventArgs(GestureInfo GestureInfo)
        {
            this.GestureInfo = GestureInfo;
        }
    }
}
