/*
 * Converts between SortKey values and strings equal to their member names, for the twelve keys
 * listed in both switches. Each direction falls back to Sort_By_StartDateTime for anything it does
 * not recognise. A listed key converted to a string and back returns the same key, while unknown
 * input in either direction ends up as start-time sorting.
 */
namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// ソートキー文字列/Enum型 変換クラス
    /// </summary>
    public class SortKeyStringAndEnumConverter
    {
        /// <summary>
        /// ソートキーから文字列へ変換を行います。
        /// </summary>
        /// <param name="sortKey">ソートキー</param>
        /// <returns>文字列</returns>
        public static string ConvertToString(SortKey sortKey)
        {
            // A SortKey outside the listed cases, such as an integer cast to the enum, is written
            // out as Sort_By_StartDateTime.
            switch (sortKey)
            {
                case SortKey.Sort_By_CheckItem:
                    return "Sort_By_CheckItem";
                case SortKey.Sort_By_NewMark:
                    return "Sort_By_NewMark";
                case SortKey.Sort_By_Channel:
                    return "Sort_By_Channel";
                case SortKey.Sort_By_Title:
                    return "Sort_By_Title";
                case SortKey.Sort_By_StartDateTime:
                    return "Sort_By_StartDateTime";
                case SortKey.Sort_By_Duration:
                    return "Sort_By_Duration";
                case SortKey.Sort_By_ContainerSize:
                    return "Sort_By_ContainerSize";
                case SortKey.Sort_By_Quality:
                    return "Sort_By_Quality";
                case SortKey.Sort_By_StorageId:
                    return "Sort_By_StorageId";
                case SortKey.Sort_By_CopyCount:
                    return "Sort_By_CopyCount";
                case SortKey.Sort_By_ProtectFlag:
                    return "Sort_By_ProtectFlag";
                case SortKey.Sort_By_WatchLater:
                    return "Sort_By_WatchLater";
                default:
                    return "Sort_By_StartDateTime";
            }
        }

        /// <summary>
        /// 文字列からソートキーへ変換を行います
        /// </summary>
        /// <param name="key">ソートキー文字列</param>
        /// <returns>ソートキー</returns>
        public static SortKey ConvertToSortKey(string key)
        {
            // Matching is exact and case-sensitive, so sort_by_title or a key with a trailing
            // space misses every case; a null key also reaches the default.
            switch (key)
            {
                case "Sort_By_CheckItem":
                    return SortKey.Sort_By_CheckItem;
                case "Sort_By_NewMark":
                    return SortKey.Sort_By_NewMark;
                case "Sort_By_Channel":
                    return SortKey.Sort_By_Channel;
                case "Sort_By_Title":
                    return SortKey.Sort_By_Title;
                case "Sort_By_StartDateTime":
                    return SortKey.Sort_By_StartDateTime;
                case "Sort_By_Duration":
                    return SortKey.Sort_By_Duration;
                case "Sort_By_ContainerSize":
                    return SortKey.Sort_By_ContainerSize;
                case "Sort_By_Quality":
                    return SortKey.Sort_By_Quality;
                case "Sort_By_StorageId":
                    return SortKey.Sort_By_StorageId;
                case "Sort_By_CopyCount":
                    return SortKey.Sort_By_CopyCount;
                case "Sort_By_ProtectFlag":
                    return SortKey.Sort_By_ProtectFlag;
                case "Sort_By_WatchLater":
                    return SortKey.Sort_By_WatchLater;
                // Unknown or misspelled keys give start-time sorting without any error.
                default:
                    return SortKey.Sort_By_StartDateTime;
            }
        }
    }
}
