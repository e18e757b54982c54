using System;
using System.Collections.Generic;
using System.Linq;
using Obrinix.Presentation.ComDef;

namespace Obrinix.Presentation.SchedulePlugin
{
    /// <summary>
    /// Turns the texts of the genre and order combo boxes into the list's filter ids, a filter id
    /// into the large genre class it keeps, and a large genre class into its name.
    /// </summary>
    internal static class StringContentSortAndFILTERLISTIDConverter
    {
        /// <summary>The genre filter id of each large genre class, in class order (0x0 to 0xB).</summary>
        private static readonly FILTERLISTID[] GenreFilterIds =
        {
            FILTERLISTID.ColIndex_GENRE_NEWS, FILTERLISTID.ColIndex_GENRE_SPORTS, FILTERLISTID.ColIndex_GENRE_INFORMATION,
            FILTERLISTID.ColIndex_GENRE_DRAMA, FILTERLISTID.ColIndex_GENRE_MUSIC, FILTERLISTID.ColIndex_GENRE_VARIETY,
            FILTERLISTID.ColIndex_GENRE_MOVIES, FILTERLISTID.ColIndex_GENRE_ANIMATION, FILTERLISTID.ColIndex_GENRE_DOCUMENTARY,
            FILTERLISTID.ColIndex_GENRE_THEATRE, FILTERLISTID.ColIndex_GENRE_HOBBY, FILTERLISTID.ColIndex_GENRE_WELFARE,
        };

        /// <summary>
        /// The order combo box's entries (the keys of their texts) and the filter each applies (the
        /// list filter reads the device's clock for the second).
        /// </summary>
        public static readonly Dictionary<string, FILTERLISTID> ScheduleFilters = new Dictionary<string, FILTERLISTID>()
        {
            { "W_G_COMMON_FILTER_01", FILTERLISTID.ColIndex_VNTSTRING_ALLDEVICE },
            { "M_SCHEDULELIST_FILTER_TODAY", FILTERLISTID.ColIndex_TODAY },
            { "M_SCHEDULELIST_FILTER_TOMORROW", FILTERLISTID.ColIndex_RECENTMONTH_TOMOROW },
            { "M_SCHEDULELIST_FILTER_WARNING", FILTERLISTID.ColIndex_WARNING },
        };

        /// <summary>The genre combo box's entries after "all genres": each large class, then others.</summary>
        public static IEnumerable<string> GenreFilterStrings
        {
            get { return Enumerable.Range(0, GenreFilterIds.Length).Select(i => ConvertToString((ContentSort)i)).Concat(new[] { ConvertToString(ContentSort.Others) }); }
        }

        /// <summary>
        /// The name of a large genre class ("" for a class that has none).
        /// </summary>
        public static string ConvertToString(ContentSort contentSort)
        {
            string name;
            if (Classification.GetInstance().LargeClassification.TryGetValue((long)contentSort, out name))
            {
                return name;
            }
            return string.Empty;
        }

        /// <summary>
        /// The large genre class a genre filter id keeps; every other id keeps all genres.
        /// </summary>
        public static ContentSort ConvertToContentSort(FILTERLISTID filterId)
        {
            int genre = Array.IndexOf(GenreFilterIds, filterId);
            return (FILTERLISTID.ColIndex_GENRE_OTHER == filterId) ? ContentSort.Others : (genre < 0) ? ContentSort.ALL : (ContentSort)genre;
        }

        /// <summary>
        /// The filter id of an entry of the order or genre combo box; anything else (all genres)
        /// gives no genre restriction (ColIndex_GENRE_NULL).
        /// </summary>
        public static FILTERLISTID ConvertToFILTERLISTID(string filterString)
        {
            if (string.IsNullOrEmpty(filterString))
            {
                return FILTERLISTID.ColIndex_GENRE_NULL;
            }
            if (filterString == ConvertToString(ContentSort.Others))
            {
                return FILTERLISTID.ColIndex_GENRE_OTHER;
            }
            int genre = Array.FindIndex(GenreFilterIds, t => ConvertToString(ConvertToContentSort(t)) == filterString);
            if (genre >= 0)
            {
                return GenreFilterIds[genre];
            }
            return ScheduleFilters.Where(t => GetString.GetResourceFromResourceDictionary(t.Key) == filterString).Select(t => t.Value).DefaultIfEmpty(FILTERLISTID.ColIndex_GENRE_NULL).First();
        }
    }
}
