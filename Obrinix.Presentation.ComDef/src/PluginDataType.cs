/*
 * Kinds of plugin data numbered 0 to 4; DATA_NONE is 0, so an unset field reads as no data.
 */
namespace Obrinix.Presentation.ComDef
{
    public enum PluginDataType
    {
        DATA_NONE = 0,
        DATA_PLUGIN_VIDEO = 1,
        DATA_PLUGIN_SCHEDULE_RECORD = 2,
        DATA_PLUGIN_SCHEDULE_FAILRECORD = 3,
        DATA_PLUGIN_EPG = 4
    }
}
