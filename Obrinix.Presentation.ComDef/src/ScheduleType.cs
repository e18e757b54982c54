/*
 * Three schedule kinds numbered 0 to 2, with ONE as the default value.
 */
namespace Obrinix.Presentation.ComDef
{
    public enum ScheduleType
    {
        ONE = 0,
        ALL = 1,
        ExecuteRec = 2,
    }
}
