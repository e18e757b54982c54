/*
 * Three mini-window sizes numbered 0 to 2, and Level_0 equals the smallest.
 */
namespace Obrinix.Presentation.ComDef
{
    public enum MiniWindowSize
    {
        S_320_180 = 0,
        M_480_270,
        L_640_360,
        Level_0 = S_320_180,
    }
}
