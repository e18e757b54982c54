using System;
using System.ComponentModel;
using System.Linq;
using Obrinix.Common;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.UISharedControl;

namespace Obrinix.Presentation.VideoPlugin
{
    /// <summary>
    /// The title list's own filter (VideoPluginView.ShowOnlyBargainsFilter when no detail search is
    /// active: the device, video and genre filters and the title search all must pass) and the
    /// sorts that a column header and the condition filter ask for.
    /// </summary>
    public class VideoListRules
    {
        /// <summary>The device filter's device id; empty keeps every device.</summary>
        public string DeviceId { get; set; }

        /// <summary>The video filter: NEWFILTER (newFlag equal to Value), LOCKFILTER, WATCHLATERFILTER; any other keeps all.</summary>
        public FILTERLISTID Filter { get; set; }

        public object Value { get; set; }

        /// <summary>The video filter's "dubbing possible" entry: only titles with copies left.</summary>
        public bool CopyableOnly { get; set; }

        /// <summary>The genre filter's large genre class; ALL keeps every genre.</summary>
        public ContentSort Genre { get; set; } = ContentSort.ALL;

        /// <summary>The title search; empty keeps every title.</summary>
        public string SearchText { get; set; }

        public bool Keeps(Record record)
        {
            if (!string.IsNullOrEmpty(this.DeviceId) && (record.DeviceId ?? ApplicationInformation.LocalDeviceId) != this.DeviceId)
            {
                return false;
            }
            switch (this.Filter)
            {
                case FILTERLISTID.NEWFILTER:
                    if (record.newFlag != Convert.ToInt32(this.Value))
                    {
                        return false;
                    }
                    break;
                case FILTERLISTID.LOCKFILTER:
                    if (record.protectFlag != (int)PROTECT_STATE.STATE_ON)
                    {
                        return false;
                    }
                    break;
                case FILTERLISTID.WATCHLATERFILTER:
                    if (!record.IsWatchLater)
                    {
                        return false;
                    }
                    break;
            }
            if (this.CopyableOnly && record.copyCount <= 0)
            {
                return false;
            }
            // As the schedule list's genre filter: a title without genres is kept under "others" only.
            if (this.Genre != ContentSort.ALL && (record.genre == null
                ? this.Genre != ContentSort.Others
                : !record.genre.Any(g => g.MainGenreId == (int)this.Genre)))
            {
                return false;
            }
            return string.IsNullOrEmpty(this.SearchText)
                || (record.title ?? string.Empty).IndexOf(this.SearchText, StringComparison.CurrentCultureIgnoreCase) >= 0;
        }

        /// <summary>
        /// The sort a click on a column header asks for: the column's PropertyPath names its SortKey,
        /// its sort state (turned by OBRINIXListView) the direction. Other columns do not sort.
        /// </summary>
        public static bool TryGetSort(string propertyPath, EnumGridViewColumnSortState state, out SortInfo sortInfo)
        {
            SortKey key;
            bool known = Enum.TryParse(propertyPath, out key);
            sortInfo = new SortInfo(key, state == EnumGridViewColumnSortState.Ascending ? ListSortDirection.Ascending : ListSortDirection.Descending);
            return known;
        }

        /// <summary>
        /// The orders of the condition filter: by recording date (newest first) and by title; its
        /// first entry, all titles, keeps the list's order.
        /// </summary>
        public static bool TryGetSort(FILTERLISTID condition, out SortInfo sortInfo)
        {
            sortInfo = condition == FILTERLISTID.GARGAIN
                ? new SortInfo(SortKey.Sort_By_Title, ListSortDirection.Ascending)
                : new SortInfo(SortKey.Sort_By_StartDateTime, ListSortDirection.Descending);
            return condition == FILTERLISTID.RECENTLYRECORDED2 || condition == FILTERLISTID.GARGAIN;
        }
    }
}
