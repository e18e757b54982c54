/*
 * Holds broadcasting type entries in a collection that notifies bound views of changes.
 */
using System.Collections.ObjectModel;
using Obrinix.Common;

namespace Obrinix.Presentation.GuidePlugin
{
    public class EPGBroadcastingTypeList : ObservableCollection<EPGBroadcastingType>
    {
    }
}
