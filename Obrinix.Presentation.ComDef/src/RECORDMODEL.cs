/*
 * Recording modes where NONE_MODEL is 0 and the real modes start at 100, so 1 to 99 name no mode.
 */
namespace Obrinix.Presentation.ComDef
{
    public enum RECORDMODEL
    { 
        NONE_MODEL = 0,
        DR_MODEL = 100,
        THREE_MULTIPLE_FULL_MODEL = 101,
        THREE_MULTIPLE_HALF_MODEL = 102,

    }
}
