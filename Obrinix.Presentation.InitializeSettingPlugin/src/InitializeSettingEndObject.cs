/*
 * Carries the end code that `_initializesetendEvent` delivers to the host when setup ends or
 * pauses.
 */
using Obrinix.Common;
using Obrinix.Presentation.ComDef.Utility;

namespace Obrinix.Presentation.InitializeSettingPlugin
{
    public sealed class  InitializeSettingEndObject
    {
        public InitializeSetEndCode IS_Set_EndCode 
        {
            get;
            set;
        }

        public InitializeSettingEndObject(InitializeSetEndCode code)
        {
            IS_Set_EndCode = code;
        }

        
    }
}
