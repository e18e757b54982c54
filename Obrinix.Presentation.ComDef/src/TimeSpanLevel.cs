/*
 * Time-span choices kept as ordinals: Level_15 to Level_300 store 0 to 4, not the number in their
 * names, and the other names take 5 to 9.
 */
namespace Obrinix.Presentation.ComDef
{
    public enum TimeSpanLevel
    {
        Level_15 = 0,
        Level_30 = 1,
        Level_60 = 2,
        Level_120 = 3,
        Level_300 = 4,
        HalfHour = 5,
        OneHour = 6,
        TenMinutes = 7,
        ThreeHours = 8,
        TwoMinutes = 9,
    }
}
