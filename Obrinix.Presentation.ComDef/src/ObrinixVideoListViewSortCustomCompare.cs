/*
 * Comparers that order ObrinixRecord rows in the video list by check mark, NEW mark or channel,
 * each in a non-generic form and a generic form with the T suffix. Each settles null cases first,
 * then applies its own key. Ties go to CompareCommon.VideoStartDateTimeAscendingSortCompare,
 * except in the group NEW comparer, which reports ties as equal. The object forms cast with as, so
 * an argument that is not an ObrinixRecord counts as null. The two channel comparers each carry an
 * identical private CompareChannelNumber.
 */
using System.Collections;
using System.Collections.Generic;

namespace Obrinix.Presentation.ComDef
{
    #region チェックマーク（昇順）
    /// <summary>
    /// プロパティListView用チェックマーク昇順カスタムソートクラス
    /// </summary>
    public class ObrinixVideoCheckMarkAscendingSortCompare : IComparer
    {
        #region IComparer メンバ

        /// <summary>
        /// Ascending order puts unselected rows before selected ones; within either group, rows
        /// sort by ascending start time.
        /// </summary>
        public int Compare(object x, object y)
        {
            ObrinixRecord recordA = x as ObrinixRecord;
            ObrinixRecord recordB = y as ObrinixRecord;
            // If either side is null or not an ObrinixRecord, the pair counts as equal, unlike the
            // other comparers here, which sort nulls first.
            if (recordA == null || recordB == null)
            {
                return 0;
            }

            if (recordA.IsSelected)
            {
                if (recordB.IsSelected)
                {
                    return CompareCommon.VideoStartDateTimeAscendingSortCompare(x, y);
                }
                else
                {
                    // Only x is selected, so x goes after y.
                    return 1;
                }
            }
            else
            {
                if (recordB.IsSelected)
                {
                    // Only y is selected, so x comes first.
                    return -1;
                }
                else
                {
                    return CompareCommon.VideoStartDateTimeAscendingSortCompare(x, y);
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// Generic twin of ObrinixVideoCheckMarkAscendingSortCompare with the same rules, for
    /// IComparer&lt;ObrinixRecord&gt; sorts.
    /// </summary>
    public class ObrinixVideoCheckMarkAscendingSortCompareT : IComparer<ObrinixRecord>
    {
        #region IComparer メンバ

        public int Compare(ObrinixRecord obrinixRecordx, ObrinixRecord obrinixRecordy)
        {
            // A null on either side returns 0, the same as in the object form.
            if (obrinixRecordx == null || obrinixRecordy == null)
            {
                return 0;
            }

            if (obrinixRecordx.IsSelected)
            {
                if (obrinixRecordy.IsSelected)
                {
                    return CompareCommon.VideoStartDateTimeAscendingSortCompare(obrinixRecordx, obrinixRecordy);
                }
                else
                {
                    // x is selected and y is not, so x goes after.
                    return 1;
                }
            }
            else
            {
                if (obrinixRecordy.IsSelected)
                {
                    return -1;
                }
                else
                {
                    return CompareCommon.VideoStartDateTimeAscendingSortCompare(obrinixRecordx, obrinixRecordy);
                }
            }
        }

        #endregion
    }
    #endregion

    #region NEW（昇順）
    /// <summary>
    /// プロパティListView用NEW昇順カスタムソートクラス
    /// </summary>
    public class ObrinixVideoNEWAscendingSortCompare : IComparer
    {
        #region IComparer メンバ

        /// <summary>
        /// Sorts records that are not new before new ones. Inside each of those two groups, records
        /// whose Record.recordingFlag is 1 go after the rest, and remaining ties go by ascending
        /// start time. Example: a new record with flag 0 sorts before a new record with flag 1, and
        /// both come after any record that is not new.
        /// </summary>
        public int Compare(object x, object y)
        {
            ObrinixRecord recordA = x as ObrinixRecord;
            ObrinixRecord recordB = y as ObrinixRecord;
            // A null record sorts before a non-null one; two nulls are equal.
            if (recordA == null)
            {
                if (recordB == null)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }

            if (recordB == null)
            {
                return 1;
            }

            // A record whose Record is null sorts before one that has a Record, so the
            // recordingFlag reads below never meet a null Record.
            if (recordA.Record == null)
            {
                if (recordB.Record == null)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }

            if (recordB.Record == null)
            {
                return 1;
            }

            if (!CompareCommon.IsNewRecord(recordA))
            {
                if (!CompareCommon.IsNewRecord(recordB))
                {
                    // Both are not new. A recordingFlag of exactly 1 is the only value treated as
                    // set; any other value counts as unset.
                    if (1 == recordA.Record.recordingFlag)
                    {
                        if (1 == recordB.Record.recordingFlag)
                        {
                            return CompareCommon.VideoStartDateTimeAscendingSortCompare(x, y);
                        }
                        else
                        {
                            // Only x has flag 1, so x goes after.
                            return 1;
                        }
                    }
                    else
                    {
                        if (1 == recordB.Record.recordingFlag)
                        {
                            return -1;
                        }
                        else
                        {
                            return CompareCommon.VideoStartDateTimeAscendingSortCompare(x, y);
                        }
                    }
                }
                else
                {
                    // x is not new but y is, so x comes first.
                    return -1;
                }
            }
            else
            {
                if (!CompareCommon.IsNewRecord(recordB))
                {
                    // x is new and y is not, so x goes after.
                    return 1;
                }
                else
                {
                    // Both are new: the same recordingFlag split applies as in the not-new branch.
                    if (1 == recordA.Record.recordingFlag)
                    {
                        if (1 == recordB.Record.recordingFlag)
                        {
                            return CompareCommon.VideoStartDateTimeAscendingSortCompare(x, y);
                        }
                        else
                        {
                            return 1;
                        }
                    }
                    else
                    {
                        if (1 == recordB.Record.recordingFlag)
                        {
                            return -1;
                        }
                        else
                        {
                            return CompareCommon.VideoStartDateTimeAscendingSortCompare(x, y);
                        }
                    }
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// Generic twin of ObrinixVideoNEWAscendingSortCompare; the null handling, grouping and flag
    /// rules are the same.
    /// </summary>
    public class ObrinixVideoNEWAscendingSortCompareT : IComparer<ObrinixRecord>
    {
        #region IComparer メンバ

        public int Compare(ObrinixRecord obrinixRecordx, ObrinixRecord obrinixRecordy)
        {
            if (obrinixRecordx == null)
            {
                if (obrinixRecordy == null)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }

            if (obrinixRecordy == null)
            {
                return 1;
            }

            if (obrinixRecordx.Record == null)
            {
                if (obrinixRecordy.Record == null)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }

            if (obrinixRecordy.Record == null)
            {
                return 1;
            }

            // Newness comes from CompareCommon.IsNewRecord; rows that are not new come first.
            if (!CompareCommon.IsNewRecord(obrinixRecordx))
            {
                if (!CompareCommon.IsNewRecord(obrinixRecordy))
                {
                    if (1 == obrinixRecordx.Record.recordingFlag)
                    {
                        if (1 == obrinixRecordy.Record.recordingFlag)
                        {
                            return CompareCommon.VideoStartDateTimeAscendingSortCompare(obrinixRecordx, obrinixRecordy);
                        }
                        else
                        {
                            return 1;
                        }
                    }
                    else
                    {
                        if (1 == obrinixRecordy.Record.recordingFlag)
                        {
                            return -1;
                        }
                        else
                        {
                            return CompareCommon.VideoStartDateTimeAscendingSortCompare(obrinixRecordx, obrinixRecordy);
                        }
                    }
                }
                else
                {
                    return -1;
                }
            }
            else
            {
                if (!CompareCommon.IsNewRecord(obrinixRecordy))
                {
                    return 1;
                }
                else
                {
                    if (1 == obrinixRecordx.Record.recordingFlag)
                    {
                        if (1 == obrinixRecordy.Record.recordingFlag)
                        {
                            return CompareCommon.VideoStartDateTimeAscendingSortCompare(obrinixRecordx, obrinixRecordy);
                        }
                        else
                        {
                            return 1;
                        }
                    }
                    else
                    {
                        if (1 == obrinixRecordy.Record.recordingFlag)
                        {
                            return -1;
                        }
                        else
                        {
                            return CompareCommon.VideoStartDateTimeAscendingSortCompare(obrinixRecordx, obrinixRecordy);
                        }
                    }
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// Orders by NewImageVisibility alone: rows whose NEW image is Collapsed come before rows where
    /// it is Visible or Hidden. Rows in the same group compare as equal, with no start-time
    /// tiebreak. CompareCommon.IsNewRecord and recordingFlag are not consulted.
    /// </summary>
    public class ObrinixVideoNEWAscendingSortCompareTForGroup : IComparer<ObrinixRecord>
    {
        #region IComparer メンバ

        public int Compare(ObrinixRecord obrinixRecordx, ObrinixRecord obrinixRecordy)
        {
            if (obrinixRecordx == null)
            {
                if (obrinixRecordy == null)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }

            if (obrinixRecordy == null)
            {
                return 1;
            }

            // A null Record still sorts first here, even though the visibility check below does
            // not read Record.
            if (obrinixRecordx.Record == null)
            {
                if (obrinixRecordy.Record == null)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }

            if (obrinixRecordy.Record == null)
            {
                return 1;
            }

            // Collapsed counts as not showing the NEW mark; Visible and Hidden both count as
            // showing it.
            if (System.Windows.Visibility.Collapsed == obrinixRecordx.NewImageVisibility)
            {
                if (System.Windows.Visibility.Collapsed == obrinixRecordy.NewImageVisibility)
                {
                    // Both are collapsed, so the result is 0 and the final order of such rows is
                    // left to the sort algorithm.
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
            else
            {
                // x shows the mark, so it goes after a collapsed y and equals another row that
                // shows it.
                if (System.Windows.Visibility.Collapsed == obrinixRecordy.NewImageVisibility)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
        }

        #endregion
    }
    #endregion

    #region 時間帯（昇順）
    /// <summary>
    /// プロパティListView用時間帯昇順カスタムソートクラス
    /// </summary>
    public class ObrinixVideoChannelAscendingSortCompare : IComparer
    {
        #region IComparer メンバ

        /// <summary>
        /// Groups rows by Record.broadcastingType in this ascending order: any other type, then
        /// RECORDING, then RECORDED_NOT_ENCRYPTED, then RECORDED_ENCRYPTED. Inside one group, rows
        /// go by CompareChannelNumber, then by ascending start time. Example: a RECORDING row
        /// against a RECORDED_ENCRYPTED row returns -1, and the reverse call returns 1, so the two
        /// calls agree.
        /// </summary>
        public int Compare(object x, object y)
        {
            ObrinixRecord recordA = x as ObrinixRecord;
            ObrinixRecord recordB = y as ObrinixRecord;
            if (recordA == null)
            {
                if (recordB == null)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }

            if (recordB == null)
            {
                return 1;
            }

            // Null records and records with a null Record sort before all others, and two of a
            // kind compare equal.
            if (recordA.Record == null)
            {
                if (recordB.Record == null)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }

            if (recordB.Record == null)
            {
                return 1;
            }

            // Holds the channel comparison, so a nonzero result returns at once and 0 falls
            // through to start time.
            int ret = 0;

            // 録画中
            if (recordA.Record.broadcastingType == (int)OBRINIXConst.BcasTypeConstants.BCAS_TYPE_RECORDING)
            {
                if (recordB.Record.broadcastingType == (int)OBRINIXConst.BcasTypeConstants.BCAS_TYPE_RECORDING)
                {
                    ret = CompareChannelNumber(recordA.Record.channelNumber, recordB.Record.channelNumber);
                    if (ret != 0)
                    {
                        return ret;
                    }
                    return CompareCommon.VideoStartDateTimeAscendingSortCompare(x, y);
                }

                // x is RECORDING, so it goes before either recorded type. The else returns 1,
                // placing it after any type outside the three listed.
                if (recordB.Record.broadcastingType == (int)OBRINIXConst.BcasTypeConstants.BCAS_TYPE_RECORDED_NOT_ENCRYPTED
                    || recordB.Record.broadcastingType == (int)OBRINIXConst.BcasTypeConstants.BCAS_TYPE_RECORDED_ENCRYPTED)
                {
                    return -1;
                }
                else
                {
                    return 1;
                }
            }
            else if (recordA.Record.broadcastingType == (int)OBRINIXConst.BcasTypeConstants.BCAS_TYPE_RECORDED_NOT_ENCRYPTED)
            {
                // x is RECORDED_NOT_ENCRYPTED: only RECORDED_ENCRYPTED sorts after it, and
                // RECORDING or other types return 1.
                if (recordB.Record.broadcastingType == (int)OBRINIXConst.BcasTypeConstants.BCAS_TYPE_RECORDED_ENCRYPTED)
                {
                    return -1;
                }
                else if (recordB.Record.broadcastingType == (int)OBRINIXConst.BcasTypeConstants.BCAS_TYPE_RECORDED_NOT_ENCRYPTED)
                {
                    // Same type on both sides, so the channel decides first, then start time.
                    ret = CompareChannelNumber(recordA.Record.channelNumber, recordB.Record.channelNumber);
                    if (ret != 0)
                    {
                        return ret;
                    }
                    return CompareCommon.VideoStartDateTimeAscendingSortCompare(x, y);
                }
                else
                {
                    return 1;
                }
            }
            else if (recordA.Record.broadcastingType == (int)OBRINIXConst.BcasTypeConstants.BCAS_TYPE_RECORDED_ENCRYPTED)
            {
                // x is RECORDED_ENCRYPTED, the last group, so any y of another type returns 1.
                if (recordB.Record.broadcastingType == (int)OBRINIXConst.BcasTypeConstants.BCAS_TYPE_RECORDED_ENCRYPTED)
                {
                    ret = CompareChannelNumber(recordA.Record.channelNumber, recordB.Record.channelNumber);
                    if (ret != 0)
                    {
                        return ret;
                    }
                    return CompareCommon.VideoStartDateTimeAscendingSortCompare(x, y);
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                // x has a type outside the three constants, so it goes before any y that has one
                // of them.
                if (recordB.Record.broadcastingType == (int)OBRINIXConst.BcasTypeConstants.BCAS_TYPE_RECORDING
                    || recordB.Record.broadcastingType == (int)OBRINIXConst.BcasTypeConstants.BCAS_TYPE_RECORDED_NOT_ENCRYPTED
                    || recordB.Record.broadcastingType == (int)OBRINIXConst.BcasTypeConstants.BCAS_TYPE_RECORDED_ENCRYPTED)
                {
                    return -1;
                }
                else
                {
                    //時間帯が通常でnullやチャンネルの場合、２番目のソートキーとして物理チャネルを比較しなくてはならない
                    ret = CompareChannelNumber(recordA.Record.channelNumber, recordB.Record.channelNumber);
                    // Rows of other types break ties on channel and start time, like the known
                    // groups.
                    if (ret != 0)
                    {
                        return ret;
                    }
                    return CompareCommon.VideoStartDateTimeAscendingSortCompare(x, y);
                }
            }
        }

        /// <summary>
        /// Compares only the last four decimal digits: first with the units digit zeroed, then by
        /// the units digit itself. Example: 10123 and 20115 give 120 against 110, so the result is
        /// 1. 10123 and 20123 give 120 and 3 on both sides, so the result is 0 and the caller falls
        /// back to start time. Negative values keep their sign under C# %.
        /// </summary>
        private int CompareChannelNumber(int x, int y)
        {
            // xNo1 becomes the four-digit remainder with its last digit removed, and xNo2 is that
            // last digit.
            int xNo1 = x % 10000;
            int xNo2 = xNo1 % 10;
            xNo1 -= xNo2;
            int yNo1 = y % 10000;
            int yNo2 = yNo1 % 10;
            yNo1 -= yNo2;
            // A higher tens-and-above part sorts later.
            if (xNo1 > yNo1)
            {
                return 1;
            }
            else if (xNo1 < yNo1)
            {
                return -1;
            }

            // Reached only when the tens-and-above parts match; the units digit decides.
            if (xNo2 > yNo2)
            {
                return 1;
            }
            else if (xNo2 < yNo2)
            {
                return -1;
            }

            return 0;
        }
        #endregion
    }

    /// <summary>
    /// Generic twin of ObrinixVideoChannelAscendingSortCompare: same broadcastingType grouping,
    /// channel comparison and start-time tiebreak, with its own copy of CompareChannelNumber.
    /// </summary>
    public class ObrinixVideoChannelAscendingSortCompareT : IComparer<ObrinixRecord>
    {
        #region IComparer メンバ

        public int Compare(ObrinixRecord obrinixRecordx, ObrinixRecord obrinixRecordy)
        {
            if (obrinixRecordx == null)
            {
                if (obrinixRecordy == null)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }

            if (obrinixRecordy == null)
            {
                return 1;
            }

            // Same null ordering as the object form: null records, then records with a null
            // Record, sort first.
            if (obrinixRecordx.Record == null)
            {
                if (obrinixRecordy.Record == null)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }

            if (obrinixRecordy.Record == null)
            {
                return 1;
            }

            int ret = 0;
            
            // 録画中
            if (obrinixRecordx.Record.broadcastingType == (int)OBRINIXConst.BcasTypeConstants.BCAS_TYPE_RECORDING)
            {
                // Both rows are recording, so channel decides, then start time.
                if (obrinixRecordy.Record.broadcastingType == (int)OBRINIXConst.BcasTypeConstants.BCAS_TYPE_RECORDING)
                {
                    ret = CompareChannelNumber(obrinixRecordx.Record.channelNumber, obrinixRecordy.Record.channelNumber);
                    if (ret != 0)
                    {
                        return ret;
                    }
                    return CompareCommon.VideoStartDateTimeAscendingSortCompare(obrinixRecordx, obrinixRecordy);
                }

                // As in the object form, recorded types follow a RECORDING x and other types
                // precede it.
                if (obrinixRecordy.Record.broadcastingType == (int)OBRINIXConst.BcasTypeConstants.BCAS_TYPE_RECORDED_NOT_ENCRYPTED
                    || obrinixRecordy.Record.broadcastingType == (int)OBRINIXConst.BcasTypeConstants.BCAS_TYPE_RECORDED_ENCRYPTED)
                {
                    return -1;
                }
                else
                {
                    return 1;
                }
            }
            else if (obrinixRecordx.Record.broadcastingType == (int)OBRINIXConst.BcasTypeConstants.BCAS_TYPE_RECORDED_NOT_ENCRYPTED)
            {
                if (obrinixRecordy.Record.broadcastingType == (int)OBRINIXConst.BcasTypeConstants.BCAS_TYPE_RECORDED_ENCRYPTED)
                {
                    return -1;
                }
                else if (obrinixRecordy.Record.broadcastingType == (int)OBRINIXConst.BcasTypeConstants.BCAS_TYPE_RECORDED_NOT_ENCRYPTED)
                {
                    ret = CompareChannelNumber(obrinixRecordx.Record.channelNumber, obrinixRecordy.Record.channelNumber);
                    if (ret != 0)
                    {
                        return ret;
                    }
                    return CompareCommon.VideoStartDateTimeAscendingSortCompare(obrinixRecordx, obrinixRecordy);
                }
                else
                {
                    return 1;
                }
            }
            else if (obrinixRecordx.Record.broadcastingType == (int)OBRINIXConst.BcasTypeConstants.BCAS_TYPE_RECORDED_ENCRYPTED)
            {
                if (obrinixRecordy.Record.broadcastingType == (int)OBRINIXConst.BcasTypeConstants.BCAS_TYPE_RECORDED_ENCRYPTED)
                {
                    ret = CompareChannelNumber(obrinixRecordx.Record.channelNumber, obrinixRecordy.Record.channelNumber);
                    if (ret != 0)
                    {
                        return ret;
                    }
                    return CompareCommon.VideoStartDateTimeAscendingSortCompare(obrinixRecordx, obrinixRecordy);
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                // Unknown broadcastingType values sort before the three known groups.
                if (obrinixRecordy.Record.broadcastingType == (int)OBRINIXConst.BcasTypeConstants.BCAS_TYPE_RECORDING
                    || obrinixRecordy.Record.broadcastingType == (int)OBRINIXConst.BcasTypeConstants.BCAS_TYPE_RECORDED_NOT_ENCRYPTED
                    || obrinixRecordy.Record.broadcastingType == (int)OBRINIXConst.BcasTypeConstants.BCAS_TYPE_RECORDED_ENCRYPTED)
                {
                    return -1;
                }
                else
                {
                    //時間帯が通常でnullやチャンネルの場合、２番目のソートキーとして物理チャネルを比較しなくてはならない
                    ret = CompareChannelNumber(obrinixRecordx.Record.channelNumber, obrinixRecordy.Record.channelNumber);
                    if (ret != 0)
                    {
                        return ret;
                    }
                    return CompareCommon.VideoStartDateTimeAscendingSortCompare(obrinixRecordx, obrinixRecordy);
                }
            }
        }

        /// <summary>
        /// Identical to the object form's helper: last four digits only, tens-and-above part before
        /// the units digit, so 10123 against 20115 returns 1.
        /// </summary>
        private int CompareChannelNumber(int x, int y)
        {
            int xNo1 = x % 10000;
            int xNo2 = xNo1 % 10;
            xNo1 -= xNo2;
            int yNo1 = y % 10000;
            int yNo2 = yNo1 % 10;
            yNo1 -= yNo2;
            if (xNo1 > yNo1)
            {
                return 1;
            }
            else if (xNo1 < yNo1)
            {
                return -1;
            }

            if (xNo2 > yNo2)
            {
                return 1;
            }
            else if (xNo2 < yNo2)
            {
                return -1;
            }

            return 0;
        }
        #endregion
    }
    #endregion
}
