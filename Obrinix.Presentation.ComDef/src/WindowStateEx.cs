/*
 * Window states with Null as 0, so an unset field reads as Null and Normal is 1.
 */
namespace Obrinix.Presentation.ComDef
{
    public enum WindowStateEx
    {
        Null = 0,
        Normal,
        Minimize,
        Maximize,
        MaximizeFull,
        MiniMode
    }
}
