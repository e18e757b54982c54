using System.Collections.Generic;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// Handed to the guide plugin with EVENTID_getcurrentepgdata; the guide calls it back with the
    /// programmes on air of the asked broadcasting type.
    /// </summary>
    public delegate void GetCurrentEPGCallBack(List<EPGItem> epgItemList);
}
