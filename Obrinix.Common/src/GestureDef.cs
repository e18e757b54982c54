/*
 * Constants for touch gestures: a mask for the low 32 bits of a 64-bit argument value, gesture IDs
 * that are compared as whole values, and flags that are separate bits (1, 2 and 4).
 */
namespace Obrinix.Common
{
    public class GestureDef
    {
        public const long GestureInfoArgumentsBitMask = 0xFFFFFFFF;

        //
        // Gesture IDs
        //

        public const int GidBegin = 1;

        public const int GidEnd = 2;

        public const int GidZoom = 3;

        public const int GidPan = 4;

        public const int GidRotate = 5;

        public const int GidTwoFingerTap = 6;

        public const int GidPressAndTap = 7;

        //
        // Gesture Flags
        //

        public const int GfBegin = 0x00000001;

        public const int GfInertia = 0x00000002;

        public const int GfEnd = 0x00000004;
    }
}
