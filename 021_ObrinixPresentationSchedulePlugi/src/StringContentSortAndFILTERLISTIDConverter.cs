using System;
using System.Collections.Generic;
using Obrinix.Presentation.ComDef;

namespace Obrinix.Presentation.SchedulePlugin
{
    /// <summary>
    /// Turns the texts of the genre and order combo boxes into the list's filter ids, a filter id
    /// into the large genre class it keeps, and a large genre class into its name.
    /// </summary>
    internal static class StringContentSortAndFILTERLISTIDConverter
    {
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
        /// The genre "others" keeps ContentSort.Others; every other id keeps all genres.
        /// </summary>
        public static ContentSort ConvertToContentSort(FILTERLISTID filterId)
        {
            return (FILTERLISTID.ColIndex_GENRE_OTHER == filterId) ? ContentSort.Others : ContentSort.ALL;
        }

        /// <summary>
        /// The name of the "others" genre gives ColIndex_GENRE_OTHER, the name of a filter id gives
        /// that id, anything else no genre restriction (ColIndex_GENRE_NULL).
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
            FILTERLISTID id;
            if (Enum.TryParse(filterString, out id))
            {
                return id;
            }
            return FILTERLISTID.ColIndex_GENRE_NULL;
        }
    }
}
