/*
 * Pairs a SortKey with a direction; default gives Ascending, the zero value of ListSortDirection.
 */
using System.ComponentModel;

namespace Obrinix.Presentation.ComDef
{
    public struct SortInfo
    {
        public SortKey sortKey;
        public ListSortDirection sortMode;
        public SortInfo(SortKey key, ListSortDirection mode)
        {
            sortKey = key;
            sortMode = mode;
        }
    }
}
