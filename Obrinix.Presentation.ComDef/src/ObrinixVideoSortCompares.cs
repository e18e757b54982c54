/*
 * Defines the sort rules for lists of ObrinixRecord entries. Each class ranks two entries by one
 * key: the watch-later flag, selection, NEW state, broadcast type and channel number, title, start
 * time, Duration text or container size. Where that key ties, most of them pass the pair to a
 * CompareCommon helper for start time or title. Most keys come in three forms: a non-generic
 * IComparer that casts with as, so non-record values behave like null; a typed
 * IComparer<ObrinixRecord> with the same steps; and a ForGroup variant that drops the tie-break or
 * reads group-level fields. Most comparers settle null entries and entries whose Record is null
 * before reading any field, so later steps can dereference Record safely. None of the classes has
 * fields, so an instance carries nothing from one comparison to the next.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// [ウォッチリスト]視聴時刻で昇順比較
    /// </summary>
    /// <remarks>
    /// 同じ場合は、視聴時刻が前のを優先。
    /// </remarks>
    public class ObrinixVideoWatchLaterAscendingSortCompare : IComparer
    {
        // IComparerオブジェクトであらわされるメソッド
        /// <summary>
        /// オブジェクトの順序を比較
        /// </summary>
        /// <param name="x">一方のオブジェクト</param>
        /// <param name="y">もう片方のオブジェクト</param>
        /// <returns>
        /// 比較結果で以下のとおり対応する値を返す
        /// xがyより前に現れるなら一方のオブジェクトが他方よりも「より小さい」 -1
        /// xとyが同じ順位 0
        /// xがyより後に現れる「より大きい」 1
        /// </returns>
        public int Compare(object x, object y)
        {
            // The as casts yield null for anything that is not an ObrinixRecord, so such values
            // take the same branches as null entries below.
            ObrinixRecord obrinixRecordx = x as ObrinixRecord;
            ObrinixRecord obrinixRecordy = y as ObrinixRecord;
            // Null entries sort first here, the opposite of the descending comparers further down:
            // two nulls tie, and a null x against a real y returns -1.
            if (obrinixRecordx == null)
            {
                if (obrinixRecordy == null)
                {
                    return 0;
                }

                return -1;
            }

            if (obrinixRecordy == null)
            {
                return 1;
            }

            // An entry without a Record ranks ahead of every entry that has one, mirroring the
            // null rule above; past this point both Record values can be read.
            if (obrinixRecordx.Record == null)
            {
                if (obrinixRecordy.Record == null)
                {
                    return 0;
                }

                return -1;
            }

            if (obrinixRecordy.Record == null)
            {
                return 1;
            }

            // Entries flagged IsWatchLater go after the unflagged ones: x flagged against y
            // unflagged returns 1, and the reverse returns -1 below. Within each of the two groups
            // the ascending start-time helper sets the order.
            if (obrinixRecordx.Record.IsWatchLater)
            {
                if (obrinixRecordy.Record.IsWatchLater)
                {
                    return CompareCommon.VideoStartDateTimeAscendingSortCompare(x, y);
                }

                return 1;
            }

            if (obrinixRecordy.Record.IsWatchLater)
            {
                return -1;
            }

            // Neither entry is flagged, so start time alone decides, through the same helper used
            // for two flagged entries.
            return CompareCommon.VideoStartDateTimeAscendingSortCompare(x, y);
        }
    }

    /// <summary>
    /// [ウォッチリスト]視聴時刻で昇順比較
    /// </summary>
    /// <remarks>
    /// 同じ場合は、視聴時刻が前のを優先。
    /// </remarks>
    public class ObrinixVideoWatchLaterAscendingSortCompareT : IComparer<ObrinixRecord>
    {
        /// <summary>
        /// オブジェクトの順序を比較
        /// </summary>
        /// <param name="x">一方のオブジェクト</param>
        /// <param name="y">もう片方のオブジェクト</param>
        /// <returns>
        /// 比較結果で以下のとおり対応する値を返す
        /// xがyより前に現れるなら一方のオブジェクトが他方よりも「より小さい」 -1
        /// xとyが同じ順位 0
        /// xがyより後に現れる「より大きい」 1
        /// </returns>
        public int Compare(ObrinixRecord obrinixRecordx, ObrinixRecord obrinixRecordy)
        {
            // Same decision tree as the non-generic watch-later comparer, but the arguments arrive
            // typed, so there is no cast and only true nulls reach this branch.
            if (obrinixRecordx == null)
            {
                if (obrinixRecordy == null)
                {
                    return 0;
                }

                return -1;
            }

            if (obrinixRecordy == null)
            {
                return 1;
            }

            // Record must be checked before IsWatchLater is read; an entry with a null Record
            // sorts ahead of one with a Record, and two such entries tie with 0 without consulting
            // start time.
            if (obrinixRecordx.Record == null)
            {
                if (obrinixRecordy.Record == null)
                {
                    return 0;
                }

                return -1;
            }

            if (obrinixRecordy.Record == null)
            {
                return 1;
            }

            // Example: x flagged and y unflagged gives 1, so in an ascending sort x lands after y;
            // two flagged entries go on to the time helper.
            if (obrinixRecordx.Record.IsWatchLater)
            {
                if (obrinixRecordy.Record.IsWatchLater)
                {
                    return CompareCommon.VideoStartDateTimeAscendingSortCompare(obrinixRecordx, obrinixRecordy);
                }

                return 1;
            }

            if (obrinixRecordy.Record.IsWatchLater)
            {
                return -1;
            }

            return CompareCommon.VideoStartDateTimeAscendingSortCompare(obrinixRecordx, obrinixRecordy);
        }
    }

    /// <summary>
    /// [タイムシフト]"選択済み"で降順比較
    /// </summary>
    /// <remarks>
    /// 同じ場合は、番組開始日時が後のを優先。
    /// </remarks>
    public class ObrinixVideoCheckMarkDescendingSortCompare : IComparer
    {
        // IComparerオブジェクトであらわされるメソッド
        /// <summary>
        /// オブジェクトの順序を比較
        /// </summary>
        /// <param name="x">一方のオブジェクト</param>
        /// <param name="y">もう片方のオブジェクト</param>
        /// <returns>
        /// 比較結果で以下のとおり対応する値を返す
        /// xがyより前に現れるなら一方のオブジェクトが他方よりも「より小さい」 -1
        /// xとyが同じ順位 0
        /// xがyより後に現れる「より大きい」 1
        /// </returns>
        public int Compare(object x, object y)
        {
            // Record is never checked in this comparer; only IsSelected on the entry itself is
            // read before the helper is called.
            ObrinixRecord obrinixRecordx = x as ObrinixRecord;
            ObrinixRecord obrinixRecordy = y as ObrinixRecord;
            // If either entry is not a ObrinixRecord, the pair ties and neither the selection nor
            // the time is compared.
            if (obrinixRecordx == null || obrinixRecordy == null)
            {
                return 0;
            }

            // Selected entries come first: x selected against y unselected returns -1, and the
            // mirrored case returns 1 below. Two selected or two unselected entries are ordered by
            // the descending start-time helper.
            if (obrinixRecordx.IsSelected)
            {
                if (obrinixRecordy.IsSelected)
                {
                    return CompareCommon.VideoStartDateTimeDescendingSortCompare(x, y);
                }

                return -1;
            }

            if (obrinixRecordy.IsSelected)
            {
                return 1;
            }

            // Reached only when neither entry is selected.
            return CompareCommon.VideoStartDateTimeDescendingSortCompare(x, y);
        }
    }

    /// <summary>
    /// [タイムシフト]"選択済み"で降順比較
    /// </summary>
    /// <remarks>
    /// 同じ場合は、番組開始日時が後のを優先。
    /// </remarks>
    public class ObrinixVideoCheckMarkDescendingSortCompareT : IComparer<ObrinixRecord>
    {
        /// <summary>
        /// オブジェクトの順序を比較
        /// </summary>
        /// <param name="x">一方のオブジェクト</param>
        /// <param name="y">もう片方のオブジェクト</param>
        /// <returns>
        /// 比較結果で以下のとおり対応する値を返す
        /// xがyより前に現れるなら一方のオブジェクトが他方よりも「より小さい」 -1
        /// xとyが同じ順位 0
        /// xがyより後に現れる「より大きい」 1
        /// </returns>
        public int Compare(ObrinixRecord obrinixRecordx, ObrinixRecord obrinixRecordy)
        {
            // A null on either side ties with 0, so nulls are not pushed to one end as they are in
            // the other comparers.
            if (obrinixRecordx == null || obrinixRecordy == null)
            {
                return 0;
            }

            // Example: with A selected, B unselected and C selected, A and C are both placed
            // before B, and the descending start-time helper settles A against C.
            if (obrinixRecordx.IsSelected)
            {
                if (obrinixRecordy.IsSelected)
                {
                    return CompareCommon.VideoStartDateTimeDescendingSortCompare(obrinixRecordx, obrinixRecordy);
                }

                return -1;
            }

            if (obrinixRecordy.IsSelected)
            {
                return 1;
            }

            return CompareCommon.VideoStartDateTimeDescendingSortCompare(obrinixRecordx, obrinixRecordy);
        }
    }

    /// <summary>
    /// NEWで降順比較
    /// </summary>
    /// <remarks>
    /// 同じ場合は、番組開始日時が前のを優先。
    /// </remarks>
    public class ObrinixVideoNEWDescendingSortCompare : IComparer
    {
        // IComparerオブジェクトであらわされるメソッド
        /// <summary>
        /// オブジェクトの順序を比較
        /// </summary>
        /// <param name="x">一方のオブジェクト</param>
        /// <param name="y">もう片方のオブジェクト</param>
        /// <returns>
        /// 比較結果で以下のとおり対応する値を返す
        /// xがyより前に現れるなら一方のオブジェクトが他方よりも「より小さい」 -1
        /// xとyが同じ順位 0
        /// xがyより後に現れる「より大きい」 1
        /// </returns>
        public int Compare(object x, object y)
        {
            // Non-record arguments become null here and join the null-first rule below.
            ObrinixRecord obrinixRecordx = x as ObrinixRecord;
            ObrinixRecord obrinixRecordy = y as ObrinixRecord;
            // Null entries sort first: -1 when only x is null, 1 when only y is null.
            if (obrinixRecordx == null)
            {
                if (obrinixRecordy == null)
                {
                    return 0;
                }

                return -1;
            }

            if (obrinixRecordy == null)
            {
                return 1;
            }

            // Two entries without a Record are not treated as equal here; they still go to the
            // ascending start-time helper, unlike the watch-later comparer where such a pair ties.
            if (obrinixRecordx.Record == null)
            {
                if (obrinixRecordy.Record == null)
                {
                    return CompareCommon.VideoStartDateTimeAscendingSortCompare(x, y);
                }

                return -1;
            }

            if (obrinixRecordy.Record == null)
            {
                return 1;
            }

            // Entries for which CompareCommon.IsNewRecord returns true come first: a non-new x
            // against a new y returns 1, and a new x against a non-new y returns -1 further down.
            if (!CompareCommon.IsNewRecord(obrinixRecordx))
            {
                if (!CompareCommon.IsNewRecord(obrinixRecordy))
                {
                    // Inside the non-new group, a recordingFlag of 1 ranks ahead of any other
                    // value, and equal standing falls through to ascending start time.
                    if (1 == obrinixRecordx.Record.recordingFlag)
                    {
                        if (1 == obrinixRecordy.Record.recordingFlag)
                        {
                            return CompareCommon.VideoStartDateTimeAscendingSortCompare(x, y);
                        }

                        return -1;
                    }

                    if (1 == obrinixRecordy.Record.recordingFlag)
                    {
                        return 1;
                    }

                    return CompareCommon.VideoStartDateTimeAscendingSortCompare(x, y);
                }

                return 1;
            }

            // x is new at this point; if y is not new, x goes first.
            if (!CompareCommon.IsNewRecord(obrinixRecordy))
            {
                return -1;
            }

            // Both entries are new, and the same recordingFlag rule as in the non-new group
            // applies before the time helper. Example: new x with flag 1 against new y with flag 0
            // returns -1, so x precedes y.
            if (1 == obrinixRecordx.Record.recordingFlag)
            {
                if (1 == obrinixRecordy.Record.recordingFlag)
                {
                    return CompareCommon.VideoStartDateTimeAscendingSortCompare(x, y);
                }

                return -1;
            }

            if (1 == obrinixRecordy.Record.recordingFlag)
            {
                return 1;
            }

            return CompareCommon.VideoStartDateTimeAscendingSortCompare(x, y);
        }
    }

    /// <summary>
    /// NEWで降順比較
    /// </summary>
    /// <remarks>
    /// 同じ場合は、番組開始日時が前のを優先。
    /// </remarks>
    public class ObrinixVideoNEWDescendingSortCompareT : IComparer<ObrinixRecord>
    {
        /// <summary>
        /// オブジェクトの順序を比較
        /// </summary>
        /// <param name="x">一方のオブジェクト</param>
        /// <param name="y">もう片方のオブジェクト</param>
        /// <returns>
        /// 比較結果で以下のとおり対応する値を返す
        /// xがyより前に現れるなら一方のオブジェクトが他方よりも「より小さい」 -1
        /// xとyが同じ順位 0
        /// xがyより後に現れる「より大きい」 1
        /// </returns>
        public int Compare(ObrinixRecord obrinixRecordx, ObrinixRecord obrinixRecordy)
        {
            // Typed twin of the NEW comparer; the branches and their results match, and the typed
            // records are passed straight to the helpers.
            if (obrinixRecordx == null)
            {
                if (obrinixRecordy == null)
                {
                    return 0;
                }

                return -1;
            }

            if (obrinixRecordy == null)
            {
                return 1;
            }

            // Record is checked before IsNewRecord and recordingFlag are used, so those later
            // reads have a Record on both sides.
            if (obrinixRecordx.Record == null)
            {
                if (obrinixRecordy.Record == null)
                {
                    return CompareCommon.VideoStartDateTimeAscendingSortCompare(obrinixRecordx, obrinixRecordy);
                }

                return -1;
            }

            if (obrinixRecordy.Record == null)
            {
                return 1;
            }

            // Resulting order, first to last: new with flag 1, new with other flags, non-new with
            // flag 1, non-new with other flags, each band ordered by the ascending start-time
            // helper.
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

                        return -1;
                    }

                    if (1 == obrinixRecordy.Record.recordingFlag)
                    {
                        return 1;
                    }

                    return CompareCommon.VideoStartDateTimeAscendingSortCompare(obrinixRecordx, obrinixRecordy);
                }

                // x is non-new while y is new, so y goes first.
                return 1;
            }

            if (!CompareCommon.IsNewRecord(obrinixRecordy))
            {
                return -1;
            }

            if (1 == obrinixRecordx.Record.recordingFlag)
            {
                if (1 == obrinixRecordy.Record.recordingFlag)
                {
                    return CompareCommon.VideoStartDateTimeAscendingSortCompare(obrinixRecordx, obrinixRecordy);
                }

                return -1;
            }

            if (1 == obrinixRecordy.Record.recordingFlag)
            {
                return 1;
            }

            return CompareCommon.VideoStartDateTimeAscendingSortCompare(obrinixRecordx, obrinixRecordy);
        }
    }

    /// <summary>
    /// NEWで降順比較
    /// </summary>
    public class ObrinixVideoNEWDescendingSortCompareTForGroup : IComparer<ObrinixRecord>
    {
        /// <summary>
        /// オブジェクトの順序を比較
        /// </summary>
        /// <param name="x">一方のオブジェクト</param>
        /// <param name="y">もう片方のオブジェクト</param>
        /// <returns>
        /// 比較結果で以下のとおり対応する値を返す
        /// xがyより前に現れるなら一方のオブジェクトが他方よりも「より小さい」 -1
        /// xとyが同じ順位 0
        /// xがyより後に現れる「より大きい」 1
        /// </returns>
        public int Compare(ObrinixRecord obrinixRecordx, ObrinixRecord obrinixRecordy)
        {
            // Nulls sort first, as in the other NEW comparers.
            if (obrinixRecordx == null)
            {
                if (obrinixRecordy == null)
                {
                    return 0;
                }

                return -1;
            }

            if (obrinixRecordy == null)
            {
                return 1;
            }

            // Two entries without a Record tie with 0 here, with no start-time tie-break.
            if (obrinixRecordx.Record == null)
            {
                if (obrinixRecordy.Record == null)
                {
                    return 0;
                }

                return -1;
            }

            if (obrinixRecordy.Record == null)
            {
                return 1;
            }

            // The NEW state is read from NewImageVisibility instead of IsNewRecord: only Collapsed
            // counts as not new, so Visible and Hidden both rank as new. A collapsed x against a
            // non-collapsed y returns 1, placing y first.
            if (obrinixRecordx.NewImageVisibility == System.Windows.Visibility.Collapsed)
            {
                if (obrinixRecordy.NewImageVisibility == System.Windows.Visibility.Collapsed)
                {
                    // Both collapsed: the pair ties, since this variant has no further key.
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                if (obrinixRecordy.NewImageVisibility == System.Windows.Visibility.Collapsed)
                {
                    return -1;
                }
                else
                {
                    // Both not collapsed: also a tie.
                    return 0;
                }
            }
        }
    }

    /// <summary>
    /// [ファイルリスト]チャンネル番号で降順比較項目の比較(デジタル/BS・CS/地デジ/ネット/アナログ/ビデオ/DVD+視聴時刻指定なし)
    /// </summary>
    /// <remarks>
    /// 同じ場合は、視聴時刻が後のを優先。
    /// </remarks>
    public class ObrinixVideoChannelDescendingSortCompare : IComparer
    {
        // IComparerオブジェクトであらわされるメソッド
        /// <summary>
        /// オブジェクトの順序を比較
        /// </summary>
        /// <param name="x">一方のオブジェクト</param>
        /// <param name="y">もう片方のオブジェクト</param>
        /// <returns>
        /// 比較結果で以下のとおり対応する値を返す
        /// xがyより前に現れるなら一方のオブジェクトが他方よりも「より小さい」 -1
        /// xとyが同じ順位 0
        /// xがyより後に現れる「より大きい」 1
        /// </returns>
        /// <remarks>
        /// nullやEmptryは昇順と逆
        /// </remarks>
        public int Compare(object x, object y)
        {
            // The casts turn non-record values into null, so they follow the null rules below.
            ObrinixRecord obrinixRecordx = x as ObrinixRecord;
            ObrinixRecord obrinixRecordy = y as ObrinixRecord;

            // Null entries sort last in this descending comparer: a null x against a real y
            // returns 1, the reverse of the watch-later and NEW comparers.
            if (obrinixRecordx == null)
            {
                if (obrinixRecordy == null)
                {
                    return 0;
                }

                return 1;
            }

            if (obrinixRecordy == null)
            {
                return -1;
            }

            // Entries without a Record likewise go to the end, before broadcastingType or
            // channelNumber are read.
            if (obrinixRecordx.Record == null)
            {
                if (obrinixRecordy.Record == null)
                {
                    return 0;
                }

                return 1;
            }

            if (obrinixRecordy.Record == null)
            {
                return -1;
            }

            // result holds the channel comparison only long enough to decide whether the
            // start-time tie-break is needed.
            int result = 0;

            // The broadcastingType values form bands, first to last: 4, then 3, then 2, then every
            // other value. Each case returns 1 when y belongs to an earlier band and -1 when y
            // belongs to a later one; only entries in the same band compare channel numbers.
            switch (obrinixRecordx.Record.broadcastingType)
            {
                // 地デジの場合

                case 2:
                    // Example: x of type 2 against y of type 4 returns 1, so y precedes x; against
                    // y of a type outside 2 to 4, such as 0, it returns -1.
                    if (obrinixRecordy.Record.broadcastingType == 2)
                    {
                        result = this.CompareChannelNumber(obrinixRecordx.Record.channelNumber, obrinixRecordy.Record.channelNumber);
                        // Equal channel numbers fall through to the descending start-time helper.
                        if (result != 0)
                        {
                            return result;
                        }
                        else
                        {
                            return CompareCommon.VideoStartDateTimeDescendingSortCompare(x, y);
                        }
                    }
                    else if (obrinixRecordy.Record.broadcastingType == 3 ||
                           obrinixRecordy.Record.broadcastingType == 4)
                    {
                        return 1;
                    }
                    else
                    {
                        return -1;
                    }

                case 3:
                    // Type 3 gives way only to type 4; against type 2 or any other value it goes
                    // first.
                    if (obrinixRecordy.Record.broadcastingType == 4)
                    {
                        return 1;
                    }
                    else if (obrinixRecordy.Record.broadcastingType == 3)
                    {
                        result = this.CompareChannelNumber(obrinixRecordx.Record.channelNumber, obrinixRecordy.Record.channelNumber);
                        if (result != 0)
                        {
                            return result;
                        }
                        else
                        {
                            return CompareCommon.VideoStartDateTimeDescendingSortCompare(x, y);
                        }
                    }
                    else
                    {
                        return -1;
                    }

                case 4:
                    // Type 4 is the first band, so against any other type x goes first.
                    if (obrinixRecordy.Record.broadcastingType == 4)
                    {
                        result = this.CompareChannelNumber(obrinixRecordx.Record.channelNumber, obrinixRecordy.Record.channelNumber);
                        if (result != 0)
                        {
                            return result;
                        }
                        else
                        {
                            return CompareCommon.VideoStartDateTimeDescendingSortCompare(x, y);
                        }
                    }
                    else
                    {
                        return -1;
                    }

                // その他の場合
                default:
                    // Any value other than 2, 3 or 4 lands here, and all such values share one
                    // band; two entries with types 0 and 5, for instance, are ordered by channel
                    // number alone, not by type.
                    if (obrinixRecordy.Record.broadcastingType == 2 ||
                        obrinixRecordy.Record.broadcastingType == 3 ||
                        obrinixRecordy.Record.broadcastingType == 4)
                    {
                        return 1;
                    }
                    else
                    {
                        result = this.CompareChannelNumber(obrinixRecordx.Record.channelNumber, obrinixRecordy.Record.channelNumber);
                        if (result != 0)
                        {
                            return result;
                        }
                        else
                        {
                            return CompareCommon.VideoStartDateTimeDescendingSortCompare(x, y);
                        }
                    }
            }
        }

        /// <summary>
        /// チャンネル番号の比較(ビデオのチャンネル比較用)
        /// </summary>
        /// <param name="x">オブジェクト</param>
        /// <param name="y">もう片方のオブジェクト</param>
        /// <returns>
        /// 比較結果で以下のとおり対応する値を返す
        /// xがyより前に現れるなら一方のオブジェクトが他方よりも「より小さい」 -1
        /// xとyが同じ順位 0
        /// xがyより後に現れる「より大きい」 1 
        /// </returns>
        private int CompareChannelNumber(int x, int y)
        {
            // Only the remainder modulo 10000 is compared, so digits above the last four are
            // ignored: 51230 and 1230 compare as equal.
            int tmpXnumber = x % 10000;

            // The ones digit is split off and the remaining tens-and-up value is compared first;
            // for non-negative input this gives the same order as comparing the four-digit
            // remainders directly.
            int tmpXnumberFractional = tmpXnumber % 10;
            tmpXnumber = tmpXnumber - tmpXnumberFractional;

            int tmpYnumber = y % 10000;
            int tmpYnumberFractional = tmpYnumber % 10;
            tmpYnumber = tmpYnumber - tmpYnumberFractional;

            // Larger values come first, giving descending order. Example: x 1234 and y 1241 become
            // 1230 with 4 and 1240 with 1; 1230 is less than 1240, so 1 is returned and y precedes
            // x.
            if (tmpXnumber > tmpYnumber)
            {
                return -1;
            }
            else if (tmpXnumber < tmpYnumber)
            {
                return 1;
            }
            else if (tmpXnumberFractional > tmpYnumberFractional)
            {
                return -1;
            }
            else if (tmpXnumberFractional < tmpYnumberFractional)
            {
                return 1;
            }
            else
            {
                // Equal remainders; the caller then decides by start time.
                return 0;
            }
        }
    }

    /// <summary>
    /// [ファイルリスト]チャンネル番号で降順比較項目の比較(デジタル/BS・CS/地デジ/ネット/アナログ/ビデオ/DVD+視聴時刻指定なし)
    /// </summary>
    /// <remarks>
    /// 同じ場合は、視聴時刻が後のを優先。
    /// </remarks>
    public class ObrinixVideoChannelDescendingSortCompareT : IComparer<ObrinixRecord>
    {
        /// <summary>
        /// オブジェクトの順序を比較
        /// </summary>
        /// <param name="x">一方のオブジェクト</param>
        /// <param name="y">もう片方のオブジェクト</param>
        /// <returns>
        /// 比較結果で以下のとおり対応する値を返す
        /// xがyより前に現れるなら一方のオブジェクトが他方よりも「より小さい」 -1
        /// xとyが同じ順位 0
        /// xがyより後に現れる「より大きい」 1
        /// </returns>
        /// <remarks>
        /// nullやEmptryは昇順と逆
        /// </remarks>
        public int Compare(ObrinixRecord obrinixRecordx, ObrinixRecord obrinixRecordy)
        {
            // Same band and channel rules as the non-generic channel comparer, applied to typed
            // records, with nulls and Record-less entries sent to the end.
            if (obrinixRecordx == null)
            {
                if (obrinixRecordy == null)
                {
                    return 0;
                }

                return 1;
            }

            if (obrinixRecordy == null)
            {
                return -1;
            }

            if (obrinixRecordx.Record == null)
            {
                if (obrinixRecordy.Record == null)
                {
                    return 0;
                }

                return 1;
            }

            if (obrinixRecordy.Record == null)
            {
                return -1;
            }

            int result = 0;

            // Worked order of (type, channel): (4, 1010), (4, 1000), (3, 1500), (2, 1020), (2,
            // 1011), (0, 1030). Bands come first, then larger channel remainders first inside each
            // band.
            switch (obrinixRecordx.Record.broadcastingType)
            {
                // 地デジの場合

                case 2:
                    if (obrinixRecordy.Record.broadcastingType == 2)
                    {
                        result = this.CompareChannelNumber(obrinixRecordx.Record.channelNumber, obrinixRecordy.Record.channelNumber);
                        if (result != 0)
                        {
                            return result;
                        }
                        else
                        {
                            return CompareCommon.VideoStartDateTimeDescendingSortCompare(obrinixRecordx, obrinixRecordy);
                        }
                    }
                    else if (obrinixRecordy.Record.broadcastingType == 3 ||
                           obrinixRecordy.Record.broadcastingType == 4)
                    {
                        return 1;
                    }
                    else
                    {
                        return -1;
                    }

                // In the type 3 case the type 4 test comes first; type 2 and unknown types fall to
                // the final else and rank after x.
                case 3:
                    if (obrinixRecordy.Record.broadcastingType == 4)
                    {
                        return 1;
                    }
                    else if (obrinixRecordy.Record.broadcastingType == 3)
                    {
                        result = this.CompareChannelNumber(obrinixRecordx.Record.channelNumber, obrinixRecordy.Record.channelNumber);
                        if (result != 0)
                        {
                            return result;
                        }
                        else
                        {
                            return CompareCommon.VideoStartDateTimeDescendingSortCompare(obrinixRecordx, obrinixRecordy);
                        }
                    }
                    else
                    {
                        return -1;
                    }

                case 4:
                    if (obrinixRecordy.Record.broadcastingType == 4)
                    {
                        result = this.CompareChannelNumber(obrinixRecordx.Record.channelNumber, obrinixRecordy.Record.channelNumber);
                        if (result != 0)
                        {
                            return result;
                        }
                        else
                        {
                            return CompareCommon.VideoStartDateTimeDescendingSortCompare(obrinixRecordx, obrinixRecordy);
                        }
                    }
                    else
                    {
                        return -1;
                    }

                // その他の場合
                default:
                    // An x of any type other than 2, 3 or 4 returns 1 against each of those known
                    // types, so it always goes after them.
                    if (obrinixRecordy.Record.broadcastingType == 2 ||
                        obrinixRecordy.Record.broadcastingType == 3 ||
                        obrinixRecordy.Record.broadcastingType == 4)
                    {
                        return 1;
                    }
                    else
                    {
                        result = this.CompareChannelNumber(obrinixRecordx.Record.channelNumber, obrinixRecordy.Record.channelNumber);
                        if (result != 0)
                        {
                            return result;
                        }
                        else
                        {
                            return CompareCommon.VideoStartDateTimeDescendingSortCompare(obrinixRecordx, obrinixRecordy);
                        }
                    }
            }
        }

        /// <summary>
        /// チャンネル番号の比較(ビデオのチャンネル比較用)
        /// </summary>
        /// <param name="x">オブジェクト</param>
        /// <param name="y">もう片方のオブジェクト</param>
        /// <returns>
        /// 比較結果で以下のとおり対応する値を返す
        /// xがyより前に現れるなら一方のオブジェクトが他方よりも「より小さい」 -1
        /// xとyが同じ順位 0
        /// xがyより後に現れる「より大きい」 1 
        /// </returns>
        private int CompareChannelNumber(int x, int y)
        {
            // Identical arithmetic to the non-generic helper. Example: x 12345 keeps 2345,
            // splitting into 2340 and 5; y 2347 splits into 2340 and 7; the higher parts tie and 5
            // < 7, so 1 is returned and y goes first.
            int tmpXnumber = x % 10000;
            int tmpXnumberFractional = tmpXnumber % 10;
            tmpXnumber = tmpXnumber - tmpXnumberFractional;

            int tmpYnumber = y % 10000;
            int tmpYnumberFractional = tmpYnumber % 10;
            tmpYnumber = tmpYnumber - tmpYnumberFractional;

            if (tmpXnumber > tmpYnumber)
            {
                return -1;
            }
            else if (tmpXnumber < tmpYnumber)
            {
                return 1;
            }
            else if (tmpXnumberFractional > tmpYnumberFractional)
            {
                return -1;
            }
            else if (tmpXnumberFractional < tmpYnumberFractional)
            {
                return 1;
            }
            else
            {
                // A zero result sends the caller to the start-time tie-break.
                return 0;
            }
        }
    }

    /// <summary>
    /// [ファイルリスト]チャンネル番号で降順比較項目の比較(デジタル/BS・CS/地デジ/ネット/アナログ/ビデオ/DVD+視聴時刻指定なし)
    /// </summary>
    public class ObrinixVideoChannelDescendingSortCompareTForGroup : IComparer<ObrinixRecord>
    {
        /// <summary>
        /// オブジェクトの順序を比較
        /// </summary>
        /// <param name="x">一方のオブジェクト</param>
        /// <param name="y">もう片方のオブジェクト</param>
        /// <returns>
        /// 比較結果で以下のとおり対応する値を返す
        /// xがyより前に現れるなら一方のオブジェクトが他方よりも「より小さい」 -1
        /// xとyが同じ順位 0
        /// xがyより後に現れる「より大きい」 1
        /// </returns>
        /// <remarks>
        /// nullやEmptryは昇順と逆
        /// </remarks>
        public int Compare(ObrinixRecord obrinixRecordgx, ObrinixRecord obrinixRecordgy)
        {
            // Group entries arrive as gx and gy; null groups sort last, as in the other descending
            // channel comparers.
            if (obrinixRecordgx == null)
            {
                if (obrinixRecordgy == null)
                {
                    return 0;
                }

                return 1;
            }

            if (obrinixRecordgy == null)
            {
                return -1;
            }

            // Each side is resolved to its firstRecord when one is set, otherwise to the entry
            // itself, so a group ranks by the broadcast type and channel of that first record.
            ObrinixRecord obrinixRecordx;
            ObrinixRecord obrinixRecordy;
            if (obrinixRecordgx.firstRecord != null)
            {
                obrinixRecordx = obrinixRecordgx.firstRecord;
            }
            else
            {
                obrinixRecordx = obrinixRecordgx;
            }

            if (obrinixRecordgy.firstRecord != null)
            {
                obrinixRecordy = obrinixRecordgy.firstRecord;
            }
            else
            {
                obrinixRecordy = obrinixRecordgy;
            }

            // The Record checks apply to the resolved entries, not to the group objects passed in.
            if (obrinixRecordx.Record == null)
            {
                if (obrinixRecordy.Record == null)
                {
                    return 0;
                }

                return 1;
            }

            if (obrinixRecordy.Record == null)
            {
                return -1;
            }

            int result = 0;

            switch (obrinixRecordx.Record.broadcastingType)
            {
                // 地デジの場合

                case 2:
                    // Same band rules as the per-record comparers, but a channel-number tie
                    // returns 0 directly, with no start-time tie-break.
                    if (obrinixRecordy.Record.broadcastingType == 2)
                    {
                        result = this.CompareChannelNumber(obrinixRecordx.Record.channelNumber, obrinixRecordy.Record.channelNumber);
                        return result;
                    }
                    else if (obrinixRecordy.Record.broadcastingType == 3 ||
                           obrinixRecordy.Record.broadcastingType == 4)
                    {
                        return 1;
                    }
                    else
                    {
                        return -1;
                    }

                case 3:
                    if (obrinixRecordy.Record.broadcastingType == 4)
                    {
                        return 1;
                    }
                    else if (obrinixRecordy.Record.broadcastingType == 3)
                    {
                        result = this.CompareChannelNumber(obrinixRecordx.Record.channelNumber, obrinixRecordy.Record.channelNumber);
                        return result;
                    }
                    else
                    {
                        return -1;
                    }

                case 4:
                    if (obrinixRecordy.Record.broadcastingType == 4)
                    {
                        result = this.CompareChannelNumber(obrinixRecordx.Record.channelNumber, obrinixRecordy.Record.channelNumber);
                        return result;
                    }
                    else
                    {
                        return -1;
                    }

                // その他の場合
                default:
                    if (obrinixRecordy.Record.broadcastingType == 2 ||
                        obrinixRecordy.Record.broadcastingType == 3 ||
                        obrinixRecordy.Record.broadcastingType == 4)
                    {
                        return 1;
                    }
                    else
                    {
                        // Unknown types share one band here as well, and the channel result is
                        // returned as is.
                        result = this.CompareChannelNumber(obrinixRecordx.Record.channelNumber, obrinixRecordy.Record.channelNumber);
                        return result;
                    }
            }
        }

        /// <summary>
        /// チャンネル番号の比較(ビデオのチャンネル比較用)
        /// </summary>
        /// <param name="x">オブジェクト</param>
        /// <param name="y">もう片方のオブジェクト</param>
        /// <returns>
        /// 比較結果で以下のとおり対応する値を返す
        /// xがyより前に現れるなら一方のオブジェクトが他方よりも「より小さい」 -1
        /// xとyが同じ順位 0
        /// xがyより後に現れる「より大きい」 1 
        /// </returns>
        private int CompareChannelNumber(int x, int y)
        {
            // Same remainder and ones-digit split as the other channel helpers; for example 20001
            // and 1 both reduce to 0 and 1, so they tie.
            int tmpXnumber = x % 10000;
            int tmpXnumberFractional = tmpXnumber % 10;
            tmpXnumber = tmpXnumber - tmpXnumberFractional;

            int tmpYnumber = y % 10000;
            int tmpYnumberFractional = tmpYnumber % 10;
            tmpYnumber = tmpYnumber - tmpYnumberFractional;

            if (tmpXnumber > tmpYnumber)
            {
                return -1;
            }
            else if (tmpXnumber < tmpYnumber)
            {
                return 1;
            }
            else if (tmpXnumberFractional > tmpYnumberFractional)
            {
                return -1;
            }
            else if (tmpXnumberFractional < tmpYnumberFractional)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }
    }

    /// <summary>
    /// [共通]タイトルを元に、降順比較
    /// </summary>
    /// <remarks>
    /// 同じ場合は、視聴時刻が後のを優先。
    /// </remarks>
    public class ObrinixVideoTitleDescendingSortCompare : IComparer
    {
        // IComparerオブジェクトであらわされるメソッド
        /// <summary>
        /// オブジェクトの順序を比較
        /// </summary>
        /// <param name="x">一方のオブジェクト</param>
        /// <param name="y">もう片方のオブジェクト</param>
        /// <returns>
        /// 比較結果で以下のとおり対応する値を返す
        /// xがyより前に現れるなら一方のオブジェクトが他方よりも「より小さい」 -1
        /// xとyが同じ順位 0
        /// xがyより後に現れる「より大きい」 1
        /// </returns>
        public int Compare(object x, object y)
        {
            ObrinixRecord obrinixRecordx = x as ObrinixRecord;
            ObrinixRecord obrinixRecordy = y as ObrinixRecord;

            // Null entries, including non-record values turned null by the casts, sort to the end.
            if (obrinixRecordx == null)
            {
                if (obrinixRecordy == null)
                {
                    return 0;
                }

                return 1;
            }

            if (obrinixRecordy == null)
            {
                return -1;
            }

            // A Record-less x against a y whose title is exactly string.Empty is not placed by the
            // null rule; that pair goes to the descending start-time helper instead. Any other y
            // title, including null, puts x last.
            if (obrinixRecordx.Record == null)
            {
                if (obrinixRecordy.Record == null)
                {
                    return 0;
                }
                else if (string.Empty == obrinixRecordy.Record.title)
                {
                    return CompareCommon.VideoStartDateTimeDescendingSortCompare(x, y);
                }

                return 1;
            }

            // Mirror of the case above, with x holding the Record and y lacking one.
            if (obrinixRecordy.Record == null)
            {
                if (string.Empty == obrinixRecordx.Record.title)
                {
                    return CompareCommon.VideoStartDateTimeDescendingSortCompare(x, y);
                }

                return -1;
            }

            // The sign of CSpecialFontTitleSort.SpecialCompareEx is flipped to give descending
            // title order; a non-zero value is passed on with its size unchanged, not clamped to 1
            // or -1.
            int result = -CSpecialFontTitleSort.SpecialCompareEx(obrinixRecordx.Record.title, obrinixRecordy.Record.title);
            if (result != 0)
            {
                return result;
            }
            else
            {
                // Equal titles fall back to the descending start-time helper.
                return CompareCommon.VideoStartDateTimeDescendingSortCompare(x, y);
            }
        }
    }

    /// <summary>
    /// [共通]タイトルを元に、降順比較
    /// </summary>
    /// <remarks>
    /// 同じ場合は、視聴時刻が後のを優先。
    /// </remarks>
    public class ObrinixVideoTitleDescendingSortCompareT : IComparer<ObrinixRecord>
    {
        /// <summary>
        /// オブジェクトの順序を比較
        /// </summary>
        /// <param name="x">一方のオブジェクト</param>
        /// <param name="y">もう片方のオブジェクト</param>
        /// <returns>
        /// 比較結果で以下のとおり対応する値を返す
        /// xがyより前に現れるなら一方のオブジェクトが他方よりも「より小さい」 -1
        /// xとyが同じ順位 0
        /// xがyより後に現れる「より大きい」 1
        /// </returns>
        public int Compare(ObrinixRecord obrinixRecordx, ObrinixRecord obrinixRecordy)
        {
            // Typed twin of the title comparer; the same null, Record and empty-title rules apply.
            if (obrinixRecordx == null)
            {
                if (obrinixRecordy == null)
                {
                    return 0;
                }

                return 1;
            }

            if (obrinixRecordy == null)
            {
                return -1;
            }

            // Example: x with no Record against y with an empty title goes to the time helper, but
            // against y titled A the result is 1 and x goes after y.
            if (obrinixRecordx.Record == null)
            {
                if (obrinixRecordy.Record == null)
                {
                    return 0;
                }
                else if (string.Empty == obrinixRecordy.Record.title)
                {
                    return CompareCommon.VideoStartDateTimeDescendingSortCompare(obrinixRecordx, obrinixRecordy);
                }

                return 1;
            }

            if (obrinixRecordy.Record == null)
            {
                if (string.Empty == obrinixRecordx.Record.title)
                {
                    return CompareCommon.VideoStartDateTimeDescendingSortCompare(obrinixRecordx, obrinixRecordy);
                }

                return -1;
            }

            // Example: if SpecialCompareEx returns a negative value for this pair, negation makes
            // it positive, so y is placed before x.
            int result = -CSpecialFontTitleSort.SpecialCompareEx(obrinixRecordx.Record.title, obrinixRecordy.Record.title);
            if (result != 0)
            {
                return result;
            }
            else
            {
                return CompareCommon.VideoStartDateTimeDescendingSortCompare(obrinixRecordx, obrinixRecordy);
            }
        }
    }

    /// <summary>
    /// [共通]タイトルを元に、降順比較(グループ用)
    /// </summary>
    public class ObrinixVideoTitleDescendingSortCompareTForGroup : IComparer<ObrinixRecord>
    {
        /// <summary>
        /// オブジェクトの順序を比較
        /// </summary>
        /// <param name="x">一方のオブジェクト</param>
        /// <param name="y">もう片方のオブジェクト</param>
        /// <returns>
        /// 比較結果で以下のとおり対応する値を返す
        /// xがyより前に現れるなら一方のオブジェクトが他方よりも「より小さい」 -1
        /// xとyが同じ順位 0
        /// xがyより後に現れる「より大きい」 1
        /// </returns>
        public int Compare(ObrinixRecord obrinixRecordx, ObrinixRecord obrinixRecordy)
        {
            // Nulls sort last.
            if (obrinixRecordx == null)
            {
                if (obrinixRecordy == null)
                {
                    return 0;
                }

                return 1;
            }

            if (obrinixRecordy == null)
            {
                return -1;
            }

            // This variant reads KeywordForGroup instead of Record.title. A Record-less entry ties
            // with 0 against an entry whose keyword is string.Empty, and otherwise goes last.
            if (obrinixRecordx.Record == null)
            {
                if (obrinixRecordy.Record == null)
                {
                    return 0;
                }
                else if (string.Empty == obrinixRecordy.KeywordForGroup)
                {
                    return 0;
                }

                return 1;
            }

            if (obrinixRecordy.Record == null)
            {
                if (string.Empty == obrinixRecordx.KeywordForGroup)
                {
                    return 0;
                }

                return -1;
            }

            // Descending keyword order with no time tie-break, so entries with equal keywords tie.
            return -CSpecialFontTitleSort.SpecialCompareEx(obrinixRecordx.KeywordForGroup, obrinixRecordy.KeywordForGroup);
        }
    }

    /// <summary>
    /// [ファイルリスト]視聴時刻で降順比較
    /// </summary>
    /// <remarks>
    /// 同じ場合は、タイトルが前のを優先。
    /// </remarks>
    public class ObrinixVideoStartDateTimeDescendingSortCompare : IComparer
    {
        // IComparerオブジェクトであらわされるメソッド
        /// <summary>
        /// オブジェクトの順序を比較
        /// </summary>
        /// <param name="x">一方のオブジェクト</param>
        /// <param name="y">もう片方のオブジェクト</param>
        /// <returns>
        /// 比較結果で以下のとおり対応する値を返す
        /// xがyより前に現れるなら一方のオブジェクトが他方よりも「より小さい」 -1
        /// xとyが同じ順位 0
        /// xがyより後に現れる「より大きい」 1
        /// </returns>
        public int Compare(object x, object y)
        {
            ObrinixRecord obrinixRecordx = x as ObrinixRecord;
            ObrinixRecord obrinixRecordy = y as ObrinixRecord;
            // Nulls, and non-record values cast to null, go last.
            if (obrinixRecordx == null)
            {
                if (obrinixRecordy == null)
                {
                    return 0;
                }

                return 1;
            }

            if (obrinixRecordy == null)
            {
                return -1;
            }

            // A Record-less x against a y whose startDateTime is string.Empty is handed to the
            // title helper rather than being placed by the null rule.
            if (obrinixRecordx.Record == null)
            {
                if (obrinixRecordy.Record == null)
                {
                    return 0;
                }
                else if (string.Empty == obrinixRecordy.Record.startDateTime)
                {
                    return CompareCommon.VideoTitleDescendingSortCompare(x, y);
                }

                return 1;
            }

            if (obrinixRecordy.Record == null)
            {
                if (string.Empty == obrinixRecordx.Record.startDateTime)
                {
                    return CompareCommon.VideoTitleDescendingSortCompare(x, y);
                }

                return -1;
            }

            // TimeCompare.Compare receives each start time together with its duration, and its
            // result is negated below so the order is descending.
            int result = TimeCompare.Compare(obrinixRecordx.Record.startDateTime, obrinixRecordx.Record.duration, obrinixRecordy.Record.startDateTime, obrinixRecordy.Record.duration);
            if (result != 0)
            {
                // Example: a result of 1 becomes -1, placing x before y.
                return -1 * result;
            }
            else
            {
                // Equal times defer to the descending title helper.
                return CompareCommon.VideoTitleDescendingSortCompare(x, y);
            }
        }
    }

    /// <summary>
    /// [ファイルリスト]視聴時刻で降順比較
    /// </summary>
    /// <remarks>
    /// 同じ場合は、タイトルが前のを優先。
    /// </remarks>
    public class ObrinixVideoStartDateTimeDescendingSortCompareT : IComparer<ObrinixRecord>
    {
        /// <summary>
        /// オブジェクトの順序を比較
        /// </summary>
        /// <param name="x">一方のオブジェクト</param>
        /// <param name="y">もう片方のオブジェクト</param>
        /// <returns>
        /// 比較結果で以下のとおり対応する値を返す
        /// xがyより前に現れるなら一方のオブジェクトが他方よりも「より小さい」 -1
        /// xとyが同じ順位 0
        /// xがyより後に現れる「より大きい」 1
        /// </returns>
        public int Compare(ObrinixRecord obrinixRecordx, ObrinixRecord obrinixRecordy)
        {
            // Typed twin of the start-time comparer, with the same null-last rule.
            if (obrinixRecordx == null)
            {
                if (obrinixRecordy == null)
                {
                    return 0;
                }

                return 1;
            }

            if (obrinixRecordy == null)
            {
                return -1;
            }

            // Record is checked before startDateTime, so the empty-start test reads only a Record
            // known to be non-null.
            if (obrinixRecordx.Record == null)
            {
                if (obrinixRecordy.Record == null)
                {
                    return 0;
                }
                else if (string.Empty == obrinixRecordy.Record.startDateTime)
                {
                    return CompareCommon.VideoTitleDescendingSortCompare(obrinixRecordx, obrinixRecordy);
                }

                return 1;
            }

            if (obrinixRecordy.Record == null)
            {
                if (string.Empty == obrinixRecordx.Record.startDateTime)
                {
                    return CompareCommon.VideoTitleDescendingSortCompare(obrinixRecordx, obrinixRecordy);
                }

                return -1;
            }

            int result = TimeCompare.Compare(obrinixRecordx.Record.startDateTime, obrinixRecordx.Record.duration, obrinixRecordy.Record.startDateTime, obrinixRecordy.Record.duration);
            if (result != 0)
            {
                return -1 * result;
            }
            else
            {
                // A tie on time: the title helper decides.
                return CompareCommon.VideoTitleDescendingSortCompare(obrinixRecordx, obrinixRecordy);
            }
        }
    }

    /// <summary>
    /// [ファイルリスト]視聴時刻で降順比較(グループ用)
    /// </summary>
    public class ObrinixVideoStartDateTimeDescendingSortCompareTForGroup : IComparer<ObrinixRecord>
    {
        /// <summary>
        /// オブジェクトの順序を比較
        /// </summary>
        /// <param name="x">一方のオブジェクト</param>
        /// <param name="y">もう片方のオブジェクト</param>
        /// <returns>
        /// 比較結果で以下のとおり対応する値を返す
        /// xがyより前に現れるなら一方のオブジェクトが他方よりも「より小さい」 -1
        /// xとyが同じ順位 0
        /// xがyより後に現れる「より大きい」 1
        /// </returns>
        public int Compare(ObrinixRecord obrinixRecordx, ObrinixRecord obrinixRecordy)
        {
            // Nulls go last.
            if (obrinixRecordx == null)
            {
                if (obrinixRecordy == null)
                {
                    return 0;
                }

                return 1;
            }

            if (obrinixRecordy == null)
            {
                return -1;
            }

            // The defaults stay empty and 0 when the entry has no Record; they are never passed to
            // TimeCompare, because the Record checks below return first.
            string startDateTimex = string.Empty;
            int durationx = 0;
            if (obrinixRecordx.Record != null)
            {
                // A non-empty GroupNewestStartDateTime replaces the entry's own start time, while
                // the duration always comes from the entry's own Record.
                if (string.IsNullOrEmpty(obrinixRecordx.GroupNewestStartDateTime))
                {
                    startDateTimex = obrinixRecordx.Record.startDateTime;
                    durationx = obrinixRecordx.Record.duration;
                }
                else
                {
                    startDateTimex = obrinixRecordx.GroupNewestStartDateTime;
                    durationx = obrinixRecordx.Record.duration;
                }
            }

            string startDateTimey = string.Empty;
            int durationy = 0;
            if (obrinixRecordy.Record != null)
            {
                if (string.IsNullOrEmpty(obrinixRecordy.GroupNewestStartDateTime))
                {
                    startDateTimey = obrinixRecordy.Record.startDateTime;
                    durationy = obrinixRecordy.Record.duration;
                }
                else
                {
                    startDateTimey = obrinixRecordy.GroupNewestStartDateTime;
                    durationy = obrinixRecordy.Record.duration;
                }
            }

            // A Record-less entry ties with 0 against an entry whose chosen start time is
            // string.Empty, and otherwise goes last.
            if (obrinixRecordx.Record == null)
            {
                if (obrinixRecordy.Record == null)
                {
                    return 0;
                }
                else if (string.Empty == startDateTimey)
                {
                    return 0;
                }

                return 1;
            }

            if (obrinixRecordy.Record == null)
            {
                if (string.Empty == startDateTimex)
                {
                    return 0;
                }

                return -1;
            }

            // Negating the TimeCompare result gives descending order; equal times tie, with no
            // title fallback.
            return -1 * TimeCompare.Compare(startDateTimex, durationx, startDateTimey, durationy);
        }
    }

    /// <summary>
    /// [ファイルリスト]DVD容量の内容で降順比較
    /// </summary>
    /// <remarks>
    /// 同じ場合は、視聴時刻が後のを優先。
    /// </remarks>
    public class ObrinixVideoDurationDescendingSortCompare : IComparer
    {
        // IComparerオブジェクトであらわされるメソッド
        /// <summary>
        /// オブジェクトの順序を比較
        /// </summary>
        /// <param name="x">一方のオブジェクト</param>
        /// <param name="y">もう片方のオブジェクト</param>
        /// <returns>
        /// 比較結果で以下のとおり対応する値を返す
        /// xがyより前に現れるなら一方のオブジェクトが他方よりも「より小さい」 -1
        /// xとyが同じ順位 0
        /// xがyより後に現れる「より大きい」 1
        /// </returns>
        public int Compare(object x, object y)
        {
            ObrinixRecord obrinixRecordx = x as ObrinixRecord;
            ObrinixRecord obrinixRecordy = y as ObrinixRecord;

            // Nulls go last.
            if (obrinixRecordx == null)
            {
                if (obrinixRecordy == null)
                {
                    return 0;
                }

                return 1;
            }

            if (obrinixRecordy == null)
            {
                return -1;
            }

            // Record-less entries go last too; the Record must exist even though the compared
            // Duration is read from the entry itself.
            if (obrinixRecordx.Record == null)
            {
                if (obrinixRecordy.Record == null)
                {
                    return 0;
                }

                return 1;
            }

            if (obrinixRecordy.Record == null)
            {
                return -1;
            }

            // Duration is compared as text with string.Compare, which is culture-sensitive, and
            // only the sign of the result is kept, flipped for descending order.
            int result = string.Compare(obrinixRecordx.Duration, obrinixRecordy.Duration);
            if (result > 0)
            {
                return -1;
            }
            else if (result < 0)
            {
                return 1;
            }
            else
            {
                // Equal Duration text defers to the descending start-time helper.
                return CompareCommon.VideoStartDateTimeDescendingSortCompare(x, y);
            }
        }
    }

    /// <summary>
    /// [ファイルリスト]DVD容量の内容で降順比較
    /// </summary>
    /// <remarks>
    /// 同じ場合は、視聴時刻が後のを優先。
    /// </remarks>
    public class ObrinixVideoDurationDescendingSortCompareT : IComparer<ObrinixRecord>
    {
        /// <summary>
        /// オブジェクトの順序を比較
        /// </summary>
        /// <param name="x">一方のオブジェクト</param>
        /// <param name="y">もう片方のオブジェクト</param>
        /// <returns>
        /// 比較結果で以下のとおり対応する値を返す
        /// xがyより前に現れるなら一方のオブジェクトが他方よりも「より小さい」 -1
        /// xとyが同じ順位 0
        /// xがyより後に現れる「より大きい」 1
        /// </returns>
        public int Compare(ObrinixRecord obrinixRecordx, ObrinixRecord obrinixRecordy)
        {
            // Typed twin of the Duration comparer, with nulls and Record-less entries last.
            if (obrinixRecordx == null)
            {
                if (obrinixRecordy == null)
                {
                    return 0;
                }

                return 1;
            }

            if (obrinixRecordy == null)
            {
                return -1;
            }

            if (obrinixRecordx.Record == null)
            {
                if (obrinixRecordy.Record == null)
                {
                    return 0;
                }

                return 1;
            }

            if (obrinixRecordy.Record == null)
            {
                return -1;
            }

            // Any positive string.Compare result maps to -1 and any negative one to 1, so x goes
            // first when its text compares greater.
            int result = string.Compare(obrinixRecordx.Duration, obrinixRecordy.Duration);
            if (result > 0)
            {
                return -1;
            }
            else if (result < 0)
            {
                return 1;
            }
            else
            {
                // Equal Duration text: start time decides, as in the non-generic version.
                return CompareCommon.VideoStartDateTimeDescendingSortCompare(obrinixRecordx, obrinixRecordy);
            }
        }
    }

    /// <summary>
    /// [ファイルリスト]DVD容量の内容で降順比較(グループ用)
    /// </summary>
    public class ObrinixVideoDurationDescendingSortCompareTForGroup : IComparer<ObrinixRecord>
    {
        /// <summary>
        /// オブジェクトの順序を比較
        /// </summary>
        /// <param name="x">一方のオブジェクト</param>
        /// <param name="y">もう片方のオブジェクト</param>
        /// <returns>
        /// 比較結果で以下のとおり対応する値を返す
        /// xがyより前に現れるなら一方のオブジェクトが他方よりも「より小さい」 -1
        /// xとyが同じ順位 0
        /// xがyより後に現れる「より大きい」 1
        /// </returns>
        public int Compare(ObrinixRecord obrinixRecordx, ObrinixRecord obrinixRecordy)
        {
            // Same checks as the typed Duration comparer up to the text comparison.
            if (obrinixRecordx == null)
            {
                if (obrinixRecordy == null)
                {
                    return 0;
                }

                return 1;
            }

            if (obrinixRecordy == null)
            {
                return -1;
            }

            if (obrinixRecordx.Record == null)
            {
                if (obrinixRecordy.Record == null)
                {
                    return 0;
                }

                return 1;
            }

            if (obrinixRecordy.Record == null)
            {
                return -1;
            }

            int result = string.Compare(obrinixRecordx.Duration, obrinixRecordy.Duration);
            if (result > 0)
            {
                return -1;
            }
            else if (result < 0)
            {
                return 1;
            }
            else
            {
                // Equal text ties with 0 in the group variant, with no start-time fallback.
                return 0;
            }
        }
    }

    /// <summary>
    /// [ファイルリスト]DVD容量の数値で降順比較
    /// </summary>
    /// <remarks>
    /// 同じ場合は、視聴時刻が後のを優先。
    /// </remarks>
    public class ObrinixVideoContainerSizeDescendingSortCompare : IComparer
    {
        // IComparerオブジェクトであらわされるメソッド
        /// <summary>
        /// オブジェクトの順序を比較
        /// </summary>
        /// <param name="x">一方のオブジェクト</param>
        /// <param name="y">もう片方のオブジェクト</param>
        /// <returns>
        /// 比較結果で以下のとおり対応する値を返す
        /// xがyより前に現れるなら一方のオブジェクトが他方よりも「より小さい」 -1
        /// xとyが同じ順位 0
        /// xがyより後に現れる「より大きい」 1
        /// </returns>
        /// <remarks>
        /// 録画中は最大値として扱い、未設定扱い(Not Readyと同じ) < 5GB < 9GB < 15GB < 18GB 以上
        /// コンテナサイズはmainとmobileの合計値。
        /// 録画中は最大値として扱う、合計値は0は昇順と逆。nullはない扱い。
        /// </remarks>
        public int Compare(object x, object y)
        {
            ObrinixRecord obrinixRecordx = x as ObrinixRecord;
            ObrinixRecord obrinixRecordy = y as ObrinixRecord;

            // Nulls go last.
            if (obrinixRecordx == null)
            {
                if (obrinixRecordy == null)
                {
                    return 0;
                }

                return 1;
            }

            if (obrinixRecordy == null)
            {
                return -1;
            }

            if (obrinixRecordx.Record == null)
            {
                if (obrinixRecordy.Record == null)
                {
                    return 0;
                }

                return 1;
            }

            if (obrinixRecordy.Record == null)
            {
                return -1;
            }

            // An entry with recordingFlag 1 returns 1 against any other, so it is placed after
            // entries with other flag values; two such entries are ordered by the descending
            // start-time helper.
            if (1 == obrinixRecordx.Record.recordingFlag)
            {
                if (1 == obrinixRecordy.Record.recordingFlag)
                {
                    return CompareCommon.VideoStartDateTimeDescendingSortCompare(x, y);
                }

                return 1;
            }

            if (1 == obrinixRecordy.Record.recordingFlag)
            {
                return -1;
            }

            // A missing containerSize counts as size zero. Against a y whose main plus mobile is
            // above 0, x goes after y; against a y totalling 0 or less, the start-time helper
            // decides. Example: y with main 4 and mobile 1 totals 5, so 1 is returned.
            if (obrinixRecordx.Record.containerSize == null)
            {
                if (obrinixRecordy.Record.containerSize == null)
                {
                    return CompareCommon.VideoStartDateTimeDescendingSortCompare(x, y);
                }

                if (obrinixRecordy.Record.containerSize.main + obrinixRecordy.Record.containerSize.mobile > 0)
                {
                    return 1;
                }

                return CompareCommon.VideoStartDateTimeDescendingSortCompare(x, y);
            }

            // Mirror case: y lacks a containerSize, so x goes first only when its own total is
            // above 0.
            if (obrinixRecordy.Record.containerSize == null)
            {
                if (obrinixRecordx.Record.containerSize.main + obrinixRecordx.Record.containerSize.mobile > 0)
                {
                    return -1;
                }

                return CompareCommon.VideoStartDateTimeDescendingSortCompare(x, y);
            }

            // しょうがないので、一旦元に戻す
            string containerSizeStringX = GenerateListPropertyFactory.GenerationContainerSize(obrinixRecordx.Record.containerSize);
            // Both sizes are turned into display strings by
            // GenerateListPropertyFactory.GenerationContainerSize. If the strings match, the sizes
            // count as equal even when the raw totals differ, and start time decides.
            string containerSizeStringY = GenerateListPropertyFactory.GenerationContainerSize(obrinixRecordy.Record.containerSize);

            if (string.Compare(containerSizeStringX, containerSizeStringY).Equals(0))
            {
                return CompareCommon.VideoStartDateTimeDescendingSortCompare(x, y);
            }

            // Otherwise the larger main plus mobile total comes first. Example: x totals 3 + 1 = 4
            // and y totals 2 + 0 = 2, so -1 is returned and x precedes y.
            if (obrinixRecordx.Record.containerSize.main + obrinixRecordx.Record.containerSize.mobile > obrinixRecordy.Record.containerSize.main + obrinixRecordy.Record.containerSize.mobile)
            {
                return -1;
            }
            else if (obrinixRecordx.Record.containerSize.main + obrinixRecordx.Record.containerSize.mobile < obrinixRecordy.Record.containerSize.main + obrinixRecordy.Record.containerSize.mobile)
            {
                return 1;
            }
            else
            {
                // Totals equal but strings differ: start time decides.
                return CompareCommon.VideoStartDateTimeDescendingSortCompare(x, y);
            }
        }
    }

    /// <summary>
    /// [ファイルリスト]DVD容量の数値で降順比較
    /// </summary>
    /// <remarks>
    /// 同じ場合は、視聴時刻が後のを優先。
    /// </remarks>
    public class ObrinixVideoContainerSizeDescendingSortCompareT : IComparer<ObrinixRecord>
    {
        /// <summary>
        /// オブジェクトの順序を比較
        /// </summary>
        /// <param name="x">一方のオブジェクト</param>
        /// <param name="y">もう片方のオブジェクト</param>
        /// <returns>
        /// 比較結果で以下のとおり対応する値を返す
        /// xがyより前に現れるなら一方のオブジェクトが他方よりも「より小さい」 -1
        /// xとyが同じ順位 0
        /// xがyより後に現れる「より大きい」 1
        /// </returns>
        public int Compare(ObrinixRecord obrinixRecordx, ObrinixRecord obrinixRecordy)
        {
            // Typed twin of the container-size comparer, with the same order of checks: null,
            // Record, recordingFlag, missing containerSize, display string, then total.
            if (obrinixRecordx == null)
            {
                if (obrinixRecordy == null)
                {
                    return 0;
                }

                return 1;
            }

            if (obrinixRecordy == null)
            {
                return -1;
            }

            if (obrinixRecordx.Record == null)
            {
                if (obrinixRecordy.Record == null)
                {
                    return 0;
                }

                return 1;
            }

            if (obrinixRecordy.Record == null)
            {
                return -1;
            }

            // The recordingFlag test must come before the containerSize reads, since entries with
            // flag 1 are settled here whether or not they carry a size.
            if (1 == obrinixRecordx.Record.recordingFlag)
            {
                if (1 == obrinixRecordy.Record.recordingFlag)
                {
                    return CompareCommon.VideoStartDateTimeDescendingSortCompare(obrinixRecordx, obrinixRecordy);
                }

                return 1;
            }

            if (1 == obrinixRecordy.Record.recordingFlag)
            {
                return -1;
            }

            // Example: x without a containerSize against y with main 0 and mobile 0 totals 0, so
            // neither outranks the other and the start-time helper decides.
            if (obrinixRecordx.Record.containerSize == null)
            {
                if (obrinixRecordy.Record.containerSize == null)
                {
                    return CompareCommon.VideoStartDateTimeDescendingSortCompare(obrinixRecordx, obrinixRecordy);
                }

                if (obrinixRecordy.Record.containerSize.main + obrinixRecordy.Record.containerSize.mobile > 0)
                {
                    return 1;
                }

                return CompareCommon.VideoStartDateTimeDescendingSortCompare(obrinixRecordx, obrinixRecordy);
            }

            if (obrinixRecordy.Record.containerSize == null)
            {
                if (obrinixRecordx.Record.containerSize.main + obrinixRecordx.Record.containerSize.mobile > 0)
                {
                    return -1;
                }

                return CompareCommon.VideoStartDateTimeDescendingSortCompare(obrinixRecordx, obrinixRecordy);
            }

            // しょうがないので、一旦元に戻す
            string containerSizeStringX = GenerateListPropertyFactory.GenerationContainerSize(obrinixRecordx.Record.containerSize);
            // Comparing the generated strings first lets two sizes that display alike tie on size,
            // leaving the order to start time.
            string containerSizeStringY = GenerateListPropertyFactory.GenerationContainerSize(obrinixRecordy.Record.containerSize);

            if (string.Compare(containerSizeStringX, containerSizeStringY).Equals(0))
            {
                return CompareCommon.VideoStartDateTimeDescendingSortCompare(obrinixRecordx, obrinixRecordy);
            }

            // The totals are recomputed in each condition. With main 10 and mobile 0 against main
            // 6 and mobile 5, x totals 10 and y 11, so 1 is returned and y goes first.
            if (obrinixRecordx.Record.containerSize.main + obrinixRecordx.Record.containerSize.mobile > obrinixRecordy.Record.containerSize.main + obrinixRecordy.Record.containerSize.mobile)
            {
                return -1;
            }
            else if (obrinixRecordx.Record.containerSize.main + obrinixRecordx.Record.containerSize.mobile < obrinixRecordy.Record.containerSize.main + obrinixRecordy.Record.containerSize.mobile)
            {
                return 1;
            }
            else
            {
                return CompareCommon.VideoStartDateTimeDescendingSortCompare(obrinixRecordx, obrinixRecordy);
            }
        }
    }
}
