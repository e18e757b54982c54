/*
 * Holds static helpers that order recorded programmes, recording schedules, failed recordings, and
 * HDD and BDDVD move records by start time or title, plus a new-record check and a quality score.
 * Each comparer takes object arguments, casts them with as so wrong-typed items count as null,
 * settles null items and null nested records by fixed rules, and hands the real comparison to
 * TimeCompare.Compare for times or CSpecialFontTitleSort.SpecialCompare for titles. Several
 * descending variants reuse the ascending method and negate its result, while the title-descending
 * variants mirror the null rules by hand. The class keeps no mutable state; its two public fields
 * are read-only.
 */
namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 比較処理の共通クラス
    /// </summary>
    internal static class CompareCommon
    {
        /// <summary>
        /// 新着かどうかの判定のメソッド
        /// </summary>
        /// <param name="obrinixRecord">番組情報</param>
        /// <returns>新着フラグ</returns>
        public static bool IsNewRecord(ObrinixRecord obrinixRecord)
        {
            // ローカルデータかどうか判定する
            if (DataSource.DataSource_Local == obrinixRecord.DataType)
            {
                // 視聴回数が０であったら新着とする
                if (0 == obrinixRecord.Record.playCount)
                {
                    // A local record is judged only by its play count; its newFlag is not
                    // consulted on this path.
                    return (true);
                }
            }
            else
            {
                // 新着フラグが１であったら新着とする
                if (1 == obrinixRecord.Record.newFlag)
                {
                    // Any record whose DataType is not DataSource_Local is judged only by newFlag,
                    // so values such as 0 or 2 are not new.
                    return (true);
                }
            }
            // Reached by a local record played at least once, or by a non-local record whose
            // newFlag is not 1.
            return (false);
        }

        /// <summary>
        /// 優先順位を返します。
        /// </summary>
        /// <param name="obrinixRecord">インデックス画面の録画情報</param>
        /// <returns>優先順位</returns>
        public static int GetObrinixRecordProrioty(ObrinixRecord obrinixRecord)
        {
            // The local high-quality test runs before the switch, so such a record scores 5
            // whatever its quality code: local, contentQuality 1 and quality 100 gives 5, not 80.
            int result = 0;
            // ローカルかつ高画質の場合は録画品質フラグを見る
            if ( DataSource.DataSource_Local == obrinixRecord.DataType
              && HIGH_HDD_FLAG == obrinixRecord.Record.contentQuality )
            {
                // ローカルBS4k優先順位高
                return 5;
            }
            // 録画品質優先順位付け
            switch (obrinixRecord.Record.quality)
            {
                // Code 100 scores highest at 80, 210 and 220 give 70 and 60, 101 gives 50, and the
                // 230 to 270 codes fall from 40 down to 8.
                case 100: // 標準
                    result = 80;
                    break;
                case 101: // 移動
                    result = 50;
                    break;
                case 210: // 高画質
                    result = 70;
                    break;
                case 220: // 高画質(High)
                    result = 60;
                    break;
                case 230: // アップコンバート
                    result = 40;
                    break;
                case 240: // アップコンバート(SD)
                    result = 30;
                    break;
                case 250: // アップコンバート(SD High)
                    result = 20;
                    break;
                case 260: // アップコンバート(BS4K)
                    result = 10;
                    break;
                case 270: // アップコンバート(BS4K High)
                    result = 8;
                    break;
                // Code 500 and any unlisted code both score 0, the lowest value, below even the 5
                // given to local high-quality records.
                case 500: // ムーブポイント
                    result = 0;
                    break;
                default: // その他
                    result = 0;
                    break;
            }
            return result;
        }

        /// <summary>
        /// HDD番組の放送日時のソート比較のメソッド
        /// </summary>
        /// <param name="x">は同一型の第1のオブジェクト</param>
        /// <param name="y">は同一型の第2のオブジェクト</param>
        /// <returns>説明x &lt; y 場合-1 x == y場合 0 x &gt; y場合 1</returns>
        public static int VideoStartDateTimeAscendingSortCompare(object x, object y)
        {
            // Anything that is not a ObrinixRecord is treated like null.
            ObrinixRecord obrinixRecordx = x as ObrinixRecord;
            ObrinixRecord obrinixRecordy = y as ObrinixRecord;
            // Ascending null rule: a missing item sorts before a present one, and two missing
            // items are equal.
            if (null == obrinixRecordx)
            {
                if (null == obrinixRecordy)
                {
                    return 0;
                }
                else
                {
                    return (-1);
                }
            }
            else
            {
                if (null == obrinixRecordy)
                {
                    return 1;

                }
            }
            // A null Record ties with a Record whose startDateTime equals string.Empty and
            // otherwise goes first. The test is by value, so a null startDateTime does not count
            // as empty and yields -1.
            if (null == obrinixRecordx.Record)
            {
                if (null == obrinixRecordy.Record)
                {
                    return 0;
                }
                else
                {
                    if (string.Empty == obrinixRecordy.Record.startDateTime)
                    {
                        return 0;//両方とも放送日時なしということなので引き分けにするように処理を行っている
                    }
                    else
                    {
                        return (-1);
                    }
                }
            }
            else
            {
                if (null == obrinixRecordy.Record)
                {
                    if (string.Empty == obrinixRecordx.Record.startDateTime)
                    {
                        return 0;//両方とも放送日時なしということなので引き分けにするように処理を行っている
                    }
                    else
                    {
                        return 1;
                    }
                }
            }
            // TimeCompare compares the start strings with string.Compare and only on a tie looks
            // at duration: equal start strings with durations 30 and 60 give -1, so the shorter
            // entry sorts first.
            return TimeCompare.Compare(
                obrinixRecordx.Record.startDateTime, obrinixRecordx.Record.duration,
                obrinixRecordy.Record.startDateTime, obrinixRecordy.Record.duration);
        }

        /// <summary>
        /// HDD番組の放送日時のソート比較のメソッド
        /// </summary>
        /// <param name="x">は同一型の第1のオブジェクト</param>
        /// <param name="y">は同一型の第2のオブジェクト</param>
        /// <returns>説明x &gt; y 場合-1 x == y場合 0 x &lt; y場合 1</returns>
        public static int VideoStartDateTimeDescendingSortCompare(object x, object y)
        {
            // Negating flips every branch, including the null rules, so missing items and null
            // Records sort last; an ascending -1 becomes 1.
            return (-1) * VideoStartDateTimeAscendingSortCompare(x, y);
        }

        /// <summary>
        /// HDD番組のタイトルのソート比較のメソッド
        /// </summary>
        /// <param name="x">は同一型の第1のオブジェクト</param>
        /// <param name="y">は同一型の第2のオブジェクト</param>
        /// <returns>説明x &lt; y 場合-1 x == y場合 0 x &gt; y場合 1</returns>
        public static int VideoTitleAscendingSortCompare(object x, object y)
        {
            // Values that are not ObrinixRecord are handled as null.
            ObrinixRecord obrinixRecordx = x as ObrinixRecord;
            ObrinixRecord obrinixRecordy = y as ObrinixRecord;
            if (null == obrinixRecordx)
            {
                if (null == obrinixRecordy)
                {
                    return 0;
                }
                else
                {
                    return (-1);
                }
            }
            else
            {
                if (null == obrinixRecordy)
                {
                    return 1;

                }
            }
            
            // Same null-Record rule as the start-time comparer, keyed on an empty title instead of
            // an empty start time.
            if (null == obrinixRecordx.Record)
            {
                if (null == obrinixRecordy.Record)
                {
                    return 0;
                }
                else
                {
                    if (string.Empty == obrinixRecordy.Record.title)
                    {
                        return 0;//両方ともタイトルなしということなので引き分けにするように処理を行っている
                    }
                    else
                    {
                        return (-1);
                    }
                }
            }
            else
            {
                if (null == obrinixRecordy.Record)
                {
                    if (string.Empty == obrinixRecordx.Record.title)
                    {
                        return 0;//両方ともタイトルなしということなので引き分けにするように処理を行っている
                    }
                    else
                    {
                        return 1;
                    }
                }
            }
            // SpecialCompare drops the listed special characters before a culture-sensitive
            // compare, so titles that differ only by those characters compare equal.
            return CSpecialFontTitleSort.SpecialCompare(obrinixRecordx.Record.title, obrinixRecordy.Record.title);
        }

        /// <summary>
        /// HDD番組のタイトルのソート比較のメソッド
        /// </summary>
        /// <param name="x">は同一型の第1のオブジェクト</param>
        /// <param name="y">は同一型の第2のオブジェクト</param>
        /// <returns>説明x &gt; y 場合-1 x == y場合 0 x &lt; y場合 1</returns>
        public static int VideoTitleDescendingSortCompare(object x, object y)
        {
            ObrinixRecord obrinixRecordx = x as ObrinixRecord;
            ObrinixRecord obrinixRecordy = y as ObrinixRecord;
            // The null rules are mirrored by hand instead of negating the ascending method: a
            // missing item sorts after a present one.
            if (null == obrinixRecordx)
            {
                if (null == obrinixRecordy)
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                if (null == obrinixRecordy)
                {
                    return -1;
                }
            }
            if (null == obrinixRecordx.Record)
            {
                if (null == obrinixRecordy.Record)
                {
                    return 0;
                }
                else
                {
                    if (string.Empty == obrinixRecordy.Record.title)
                    {
                        return 0;//両方ともタイトルなしということなので引き分けにするように処理を行っている
                    }
                    else
                    {
                        return 1;
                    }
                }
            }
            else
            {
                if (null == obrinixRecordy.Record)
                {
                    if (string.Empty == obrinixRecordx.Record.title)
                    {
                        return 0;//両方ともタイトルなしということなので引き分けにするように処理を行っている
                    }
                    else
                    {
                        return (-1);
                    }
                }
            }
            // Only the title comparison is negated, since the null branches above already return
            // mirrored values; titles that compare -1 ascending give 1 here.
            return (-1) * CSpecialFontTitleSort.SpecialCompare(obrinixRecordx.Record.title, obrinixRecordy.Record.title);
        }

        /// <summary>
        /// 録画予約の放送日時のソート比較のメソッド
        /// </summary>
        /// <param name="x">は同一型の第1のオブジェクト</param>
        /// <param name="y">は同一型の第2のオブジェクト</param>
        /// <returns>説明x &lt; y 場合-1 x == y場合 0 x &gt; y場合 1</returns>
        public static int ScheduleStartDateTimeAscendingSortCompare(object x, object y)
        {
            ObrinixRecordingSchedule obrinixRecordx = x as ObrinixRecordingSchedule;
            ObrinixRecordingSchedule obrinixRecordy = y as ObrinixRecordingSchedule;
            // Unlike the programme comparers, any missing item or missing RecordingSchedule on
            // either side yields 0, so such an entry ties with every other entry and its position
            // is left to the sorting routine.
            if ((null == obrinixRecordx) || (null == obrinixRecordy) || (null == obrinixRecordx.RecordingSchedule) || (null == obrinixRecordy.RecordingSchedule))
            {
                return 0;
            }
            // Schedules compare on their own startDateTime and duration, with equal start strings
            // ordered by shorter duration.
            return TimeCompare.Compare(
                obrinixRecordx.RecordingSchedule.startDateTime, obrinixRecordx.RecordingSchedule.duration,
                obrinixRecordy.RecordingSchedule.startDateTime, obrinixRecordy.RecordingSchedule.duration);
        }

        /// <summary>
        /// 録画予約の放送日時のソート比較のメソッド
        /// </summary>
        /// <param name="x">は同一型の第1のオブジェクト</param>
        /// <param name="y">は同一型の第2のオブジェクト</param>
        /// <returns>説明x &gt; y 場合-1 x == y場合 0 x &lt; y場合 1</returns>
        public static int ScheduleStartDateTimeDescendingSortCompare(object x, object y)
        {
            // Negation leaves the 0 for missing entries unchanged, so they tie in descending order
            // too.
            return (-1) * ScheduleStartDateTimeAscendingSortCompare(x, y);
        }

        /// <summary>
        /// 録画予約のタイトルのソート比較のメソッド
        /// </summary>
        /// <param name="x">は同一型の第1のオブジェクト</param>
        /// <param name="y">は同一型の第2のオブジェクト</param>
        /// <returns>説明x &lt; y 場合-1 x == y場合 0 x &gt; y場合 1</returns>
        public static int ScheduleTitleAscendingSortCompare(object x, object y)
        {
            ObrinixRecordingSchedule obrinixRecordx = x as ObrinixRecordingSchedule;
            ObrinixRecordingSchedule obrinixRecordy = y as ObrinixRecordingSchedule;
            if ((null == obrinixRecordx) || (null == obrinixRecordy) || (null == obrinixRecordx.RecordingSchedule) || (null == obrinixRecordy.RecordingSchedule))
            {
                return 0;
            }
            // A null title on either side reaches SpecialCompare and is treated there as an empty
            // one.
            return CSpecialFontTitleSort.SpecialCompare(obrinixRecordx.RecordingSchedule.title, obrinixRecordy.RecordingSchedule.title);
        }

        /// <summary>
        /// 録画予約のタイトルのソート比較のメソッド
        /// </summary>
        /// <param name="x">は同一型の第1のオブジェクト</param>
        /// <param name="y">は同一型の第2のオブジェクト</param>
        /// <returns>説明x &gt; y 場合-1 x == y場合 0 x &lt; y場合 1</returns>
        public static int ScheduleTitleDescendingSortCompare(object x, object y)
        {
            ObrinixRecordingSchedule obrinixRecordx = x as ObrinixRecordingSchedule;
            ObrinixRecordingSchedule obrinixRecordy = y as ObrinixRecordingSchedule;
            if ((null == obrinixRecordx) || (null == obrinixRecordy) || (null == obrinixRecordx.RecordingSchedule) || (null == obrinixRecordy.RecordingSchedule))
            {
                return 0;
            }
            // Negated inline instead of calling the ascending method; the missing-entry rule gives
            // 0 either way.
            return (-1) * CSpecialFontTitleSort.SpecialCompare(obrinixRecordx.RecordingSchedule.title, obrinixRecordy.RecordingSchedule.title);
        }

        /// <summary>
        /// 録画失敗情報の放送日時のソート比較のメソッド
        /// </summary>
        /// <param name="x">は同一型の第1のオブジェクト</param>
        /// <param name="y">は同一型の第2のオブジェクト</param>
        /// <returns>説明x &lt; y 場合-1 x == y場合 0 x &gt; y場合 1</returns>
        public static int FailRecordStartDateTimeAscendingSortCompare(object x, object y)
        {
            ObrinixFailRecord obrinixRecordx = x as ObrinixFailRecord;
            ObrinixFailRecord obrinixRecordy = y as ObrinixFailRecord;
            // Same all-or-nothing rule as the schedule comparers: any missing item or FailRecord
            // makes the pair tie.
            if ((null == obrinixRecordx) || (null == obrinixRecordy) || (null == obrinixRecordx.FailRecord) || (null == obrinixRecordy.FailRecord))
            {
                return 0;
            }
            // Failed recordings are ordered by their scheduled start and scheduled duration.
            return TimeCompare.Compare(
                obrinixRecordx.FailRecord.scheduledStartDateTime, obrinixRecordx.FailRecord.scheduledDuration,
                obrinixRecordy.FailRecord.scheduledStartDateTime, obrinixRecordy.FailRecord.scheduledDuration);
        }

        /// <summary>
        /// 録画失敗情報の放送日時のソート比較のメソッド
        /// </summary>
        /// <param name="x">は同一型の第1のオブジェクト</param>
        /// <param name="y">は同一型の第2のオブジェクト</param>
        /// <returns>説明x &gt; y 場合-1 x == y場合 0 x &lt; y場合 1</returns>
        public static int FailRecordStartDateTimeDescendingSortCompare(object x, object y)
        {
            // Negating reverses the time order; pairs that tied at 0 stay tied.
            return (-1) * FailRecordStartDateTimeAscendingSortCompare(x, y);
        }

        /// <summary>
        /// 録画失敗情報のタイトルのソート比較のメソッド
        /// </summary>
        /// <param name="x">は同一型の第1のオブジェクト</param>
        /// <param name="y">は同一型の第2のオブジェクト</param>
        /// <returns>説明x &lt; y 場合-1 x == y場合 0 x &gt; y場合 1</returns>
        public static int FailRecordTitleAscendingSortCompare(object x, object y)
        {
            ObrinixFailRecord obrinixRecordx = x as ObrinixFailRecord;
            ObrinixFailRecord obrinixRecordy = y as ObrinixFailRecord;
            if ((null == obrinixRecordx) || (null == obrinixRecordy) || (null == obrinixRecordx.FailRecord) || (null == obrinixRecordy.FailRecord))
            {
                return 0;
            }
            // Title order uses the same special-character stripping as the other title comparers.
            return CSpecialFontTitleSort.SpecialCompare(obrinixRecordx.FailRecord.title, obrinixRecordy.FailRecord.title);
        }

        /// <summary>
        /// 録画失敗情報のタイトルのソート比較のメソッド
        /// </summary>
        /// <param name="x">は同一型の第1のオブジェクト</param>
        /// <param name="y">は同一型の第2のオブジェクト</param>
        /// <returns>説明x &gt; y 場合-1 x == y場合 0 x &lt; y場合 1</returns>
        public static int FailRecordTitleDescendingSortCompare(object x, object y)
        {
            ObrinixFailRecord obrinixRecordx = x as ObrinixFailRecord;
            ObrinixFailRecord obrinixRecordy = y as ObrinixFailRecord;
            if ((null == obrinixRecordx) || (null == obrinixRecordy) || (null == obrinixRecordx.FailRecord) || (null == obrinixRecordy.FailRecord))
            {
                return 0;
            }
            // Negated inline, in the same way as ScheduleTitleDescendingSortCompare.
            return (-1) * CSpecialFontTitleSort.SpecialCompare(obrinixRecordx.FailRecord.title, obrinixRecordy.FailRecord.title);
        }

        /// <summary>
        /// HDD番組の放送日時のソート比較のメソッド
        /// </summary>
        /// <param name="x">は同一型の第1のオブジェクト</param>
        /// <param name="y">は同一型の第2のオブジェクト</param>
        /// <returns>説明x &lt; y 場合-1 x == y場合 0 x &gt; y場合 1</returns>
        public static int HDDStartDateTimeAscendingSortCompare(object x, object y)
        {
            MoveRecord obrinixRecordx = x as MoveRecord;
            MoveRecord obrinixRecordy = y as MoveRecord;
            // Arguments that are not MoveRecord become null through as and sort first, as in the
            // programme comparers.
            if (null == obrinixRecordx)
            {
                if (null == obrinixRecordy)
                {
                    return 0;
                }
                else
                {
                    return (-1);
                }
            }
            else
            {
                if (null == obrinixRecordy)
                {
                    return 1;

                }
            }
            // Only RecordItem.Record is null-checked; RecordItem itself must be set on every
            // non-null MoveRecord, or reading it throws NullReferenceException.
            if (null == obrinixRecordx.RecordItem.Record)
            {
                if (null == obrinixRecordy.RecordItem.Record)
                {
                    return 0;
                }
                else
                {
                    if (string.Empty == obrinixRecordy.RecordItem.Record.startDateTime)
                    {
                        return 0;//両方とも放送日時なしということなので引き分けにするように処理を行っている
                    }
                    else
                    {
                        return (-1);
                    }
                }
            }
            else
            {
                if (null == obrinixRecordy.RecordItem.Record)
                {
                    if (string.Empty == obrinixRecordx.RecordItem.Record.startDateTime)
                    {
                        return 0;//両方とも放送日時なしということなので引き分けにするように処理を行っている
                    }
                    else
                    {
                        return 1;
                    }
                }
            }
            // Both nested Records exist here, so TimeCompare orders by start string and then by
            // duration.
            return TimeCompare.Compare(
                obrinixRecordx.RecordItem.Record.startDateTime, obrinixRecordx.RecordItem.Record.duration,
                obrinixRecordy.RecordItem.Record.startDateTime, obrinixRecordy.RecordItem.Record.duration);
        }

        /// <summary>
        /// HDD番組の放送日時のソート比較のメソッド
        /// </summary>
        /// <param name="x">は同一型の第1のオブジェクト</param>
        /// <param name="y">は同一型の第2のオブジェクト</param>
        /// <returns>説明x &lt; y 場合-1 x == y場合 0 x &gt; y場合 1</returns>
        public static int HDDStartDateTimeDescendingSortCompare(object x, object y)
        {
            return HDDStartDateTimeAscendingSortCompare(x, y);
        }

        /// <summary>
        /// HDD番組のタイトルのソート比較のメソッド
        /// </summary>
        /// <param name="x">は同一型の第1のオブジェクト</param>
        /// <param name="y">は同一型の第2のオブジェクト</param>
        /// <returns>説明x &lt; y 場合-1 x == y場合 0 x &gt; y場合 1</returns>
        public static int HDDTitleAscendingSortCompare(object x, object y)
        {
            MoveRecord obrinixRecordx = x as MoveRecord;
            MoveRecord obrinixRecordy = y as MoveRecord;
            // Same null and empty-title rules as VideoTitleAscendingSortCompare, one level deeper
            // through RecordItem.
            if (null == obrinixRecordx)
            {
                if (null == obrinixRecordy)
                {
                    return 0;
                }
                else
                {
                    return (-1);
                }
            }
            else
            {
                if (null == obrinixRecordy)
                {
                    return 1;

                }
            }
            if (null == obrinixRecordx.RecordItem.Record)
            {
                if (null == obrinixRecordy.RecordItem.Record)
                {
                    return 0;
                }
                else
                {
                    if (string.Empty == obrinixRecordy.RecordItem.Record.title)
                    {
                        return 0;//両方ともタイトルなしということなので引き分けにするように処理を行っている
                    }
                    else
                    {
                        return (-1);
                    }
                }
            }
            else
            {
                if (null == obrinixRecordy.RecordItem.Record)
                {
                    if (string.Empty == obrinixRecordx.RecordItem.Record.title)
                    {
                        return 0;//両方ともタイトルなしということなので引き分けにするように処理を行っている
                    }
                    else
                    {
                        return 1;
                    }
                }
            }
            // The branches above read title only to test it against string.Empty; this call is
            // where the titles are actually ordered.
            return CSpecialFontTitleSort.SpecialCompare(obrinixRecordx.RecordItem.Record.title, obrinixRecordy.RecordItem.Record.title);
        }

        /// <summary>
        /// HDD番組のタイトルのソート比較のメソッド
        /// </summary>
        /// <param name="x">は同一型の第1のオブジェクト</param>
        /// <param name="y">は同一型の第2のオブジェクト</param>
        /// <returns>説明x &lt; y 場合-1 x == y場合 0 x &gt; y場合 1</returns>
        public static int HDDTitleDescendingSortCompare(object x, object y)
        {
            MoveRecord obrinixRecordx = x as MoveRecord;
            MoveRecord obrinixRecordy = y as MoveRecord;
            // Null placement is mirrored: a missing or wrong-typed MoveRecord sorts after a
            // present one.
            if (null == obrinixRecordx)
            {
                if (null == obrinixRecordy)
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                if (null == obrinixRecordy)
                {
                    return -1;
                }
            }
            if (null == obrinixRecordx.RecordItem.Record)
            {
                if (null == obrinixRecordy.RecordItem.Record)
                {
                    return 0;
                }
                else
                {
                    // A null Record still ties with a Record whose title is empty, as in the
                    // ascending form.
                    if (string.Empty == obrinixRecordy.RecordItem.Record.title)
                    {
                        return 0;//両方ともタイトルなしということなので引き分けにするように処理を行っている
                    }
                    else
                    {
                        return 1;
                    }
                }
            }
            else
            {
                if (null == obrinixRecordy.RecordItem.Record)
                {
                    if (string.Empty == obrinixRecordx.RecordItem.Record.title)
                    {
                        return 0;//両方ともタイトルなしということなので引き分けにするように処理を行っている
                    }
                    else
                    {
                        return (-1);
                    }
                }
            }
            // The title order is not negated, so titles sort ascending while the null placement
            // follows descending order. ObrinixHDDStartDateTimeDescendingSortCompare relies on this as
            // its tie-break.
            return CSpecialFontTitleSort.SpecialCompare(obrinixRecordx.RecordItem.Record.title, obrinixRecordy.RecordItem.Record.title);
        }

        /// <summary>
        /// BDDVD番組の放送日時のソート比較のメソッド
        /// </summary>
        /// <param name="x">は同一型の第1のオブジェクト</param>
        /// <param name="y">は同一型の第2のオブジェクト</param>
        /// <returns>説明x &lt; y 場合-1 x == y場合 0 x &gt; y場合 1</returns>
        public static int BDDVDStartDateTimeAscendingSortCompare(object x, object y)
        {
            BDDVDMoveRecord obrinixRecordx = x as BDDVDMoveRecord;
            BDDVDMoveRecord obrinixRecordy = y as BDDVDMoveRecord;
            // BDDVDMoveRecord comparers repeat the MoveRecord pattern: missing or wrong-typed
            // items first, then the nested Record checks.
            if (null == obrinixRecordx)
            {
                if (null == obrinixRecordy)
                {
                    return 0;
                }
                else
                {
                    return (-1);
                }
            }
            else
            {
                if (null == obrinixRecordy)
                {
                    return 1;

                }
            }
            // RecordItem is read without a check, so it must be present on each non-null item.
            if (null == obrinixRecordx.RecordItem.Record)
            {
                if (null == obrinixRecordy.RecordItem.Record)
                {
                    return 0;
                }
                else
                {
                    if (string.Empty == obrinixRecordy.RecordItem.Record.startDateTime)
                    {
                        return 0;//両方とも放送日時なしということなので引き分けにするように処理を行っている
                    }
                    else
                    {
                        return (-1);
                    }
                }
            }
            else
            {
                if (null == obrinixRecordy.RecordItem.Record)
                {
                    if (string.Empty == obrinixRecordx.RecordItem.Record.startDateTime)
                    {
                        return 0;//両方とも放送日時なしということなので引き分けにするように処理を行っている
                    }
                    else
                    {
                        return 1;
                    }
                }
            }
            // With both Records present, the start string decides and duration breaks a tie.
            return TimeCompare.Compare(
                obrinixRecordx.RecordItem.Record.startDateTime, obrinixRecordx.RecordItem.Record.duration,
                obrinixRecordy.RecordItem.Record.startDateTime, obrinixRecordy.RecordItem.Record.duration);
        }

        /// <summary>
        /// BDDVD番組の放送日時のソート比較のメソッド
        /// </summary>
        /// <param name="x">は同一型の第1のオブジェクト</param>
        /// <param name="y">は同一型の第2のオブジェクト</param>
        /// <returns>説明x &lt; y 場合-1 x == y場合 0 x &gt; y場合 1</returns>
        public static int BDDVDStartDateTimeDescendingSortCompare(object x, object y)
        {
            // The ascending result is passed through unchanged. ObrinixBDDVDTitleDescendingSortCompare
            // uses it as the tie-break on equal titles.
            return BDDVDStartDateTimeAscendingSortCompare(x, y);
        }

        /// <summary>
        /// BDDVD番組のタイトルのソート比較のメソッド
        /// </summary>
        /// <param name="x">は同一型の第1のオブジェクト</param>
        /// <param name="y">は同一型の第2のオブジェクト</param>
        /// <returns>説明x &lt; y 場合-1 x == y場合 0 x &gt; y場合 1</returns>
        public static int BDDVDTitleAscendingSortCompare(object x, object y)
        {
            BDDVDMoveRecord obrinixRecordx = x as BDDVDMoveRecord;
            BDDVDMoveRecord obrinixRecordy = y as BDDVDMoveRecord;
            // Same rules as HDDTitleAscendingSortCompare, applied to BDDVDMoveRecord.
            if (null == obrinixRecordx)
            {
                if (null == obrinixRecordy)
                {
                    return 0;
                }
                else
                {
                    return (-1);
                }
            }
            else
            {
                if (null == obrinixRecordy)
                {
                    return 1;

                }
            }
            if (null == obrinixRecordx.RecordItem.Record)
            {
                if (null == obrinixRecordy.RecordItem.Record)
                {
                    return 0;
                }
                else
                {
                    if (string.Empty == obrinixRecordy.RecordItem.Record.title)
                    {
                        return 0;//両方ともタイトルなしということなので引き分けにするように処理を行っている
                    }
                    else
                    {
                        return (-1);
                    }
                }
            }
            else
            {
                if (null == obrinixRecordy.RecordItem.Record)
                {
                    if (string.Empty == obrinixRecordx.RecordItem.Record.title)
                    {
                        return 0;//両方ともタイトルなしということなので引き分けにするように処理を行っている
                    }
                    else
                    {
                        return 1;
                    }
                }
            }
            return CSpecialFontTitleSort.SpecialCompare(obrinixRecordx.RecordItem.Record.title, obrinixRecordy.RecordItem.Record.title);
        }

        /// <summary>
        /// BDDVD番組のタイトルのソート比較のメソッド
        /// </summary>
        /// <param name="x">は同一型の第1のオブジェクト</param>
        /// <param name="y">は同一型の第2のオブジェクト</param>
        /// <returns>説明x &lt; y 場合-1 x == y場合 0 x &gt; y場合 1</returns>
        public static int BDDVDTitleDescendingSortCompare(object x, object y)
        {
            BDDVDMoveRecord obrinixRecordx = x as BDDVDMoveRecord;
            BDDVDMoveRecord obrinixRecordy = y as BDDVDMoveRecord;
            // Mirrored null placement: missing items sort last, matching the nulls-last rule of
            // ObrinixBDDVDTitleDescendingSortCompare.
            if (null == obrinixRecordx)
            {
                if (null == obrinixRecordy)
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                if (null == obrinixRecordy)
                {
                    return -1;
                }
            }
            if (null == obrinixRecordx.RecordItem.Record)
            {
                if (null == obrinixRecordy.RecordItem.Record)
                {
                    return 0;
                }
                else
                {
                    // A null Record ties with an empty-titled Record and otherwise sorts after it.
                    if (string.Empty == obrinixRecordy.RecordItem.Record.title)
                    {
                        return 0;//両方ともタイトルなしということなので引き分けにするように処理を行っている
                    }
                    else
                    {
                        return 1;
                    }
                }
            }
            else
            {
                if (null == obrinixRecordy.RecordItem.Record)
                {
                    if (string.Empty == obrinixRecordx.RecordItem.Record.title)
                    {
                        return 0;//両方ともタイトルなしということなので引き分けにするように処理を行っている
                    }
                    else
                    {
                        return (-1);
                    }
                }
            }
            // The title result is not negated. ObrinixBDDVDStartDateTimeDescendingSortCompare uses
            // this as the tie-break on equal times.
            return CSpecialFontTitleSort.SpecialCompare(obrinixRecordx.RecordItem.Record.title, obrinixRecordy.RecordItem.Record.title);
        }

        /// <summary>コピー回数(昇順). </summary>
        public static int CopyCountAscendingSortCompare(ObrinixRecord x, ObrinixRecord y)
        {
            // 視聴済み録画一覧で使用します。
            if (null == x)
            {
                // x:null, y:null
                // x:null, y:not null
                if (null != y)
                {
                    // A null record sorts before a non-null one; two nulls tie.
                    return -1;
                }
                return 0;
            }

            if (null == y)
            {
                // x:not null, y:null
                return 1;
            }

            // x:not null, y:not null
            if (null == x.Record)
            {
                // x.Record:null, y.Record:null
                // x.Record:null, y.Record:not null
                if (null != y.Record)
                {
                    // Same rule one level down for the nested Record.
                    return -1;
                }
                return 0;
            }

            if (null == y.Record)
            {
                // x.Record:not null, y.Record:null
                return 1;
            }

            // x.Record:not null, y.Record:not null
            int xCopyCountPriority = toCopyCountPriority(x.Record.copyCount);
            // Copy counts are ranked through toCopyCountPriority rather than compared numerically,
            // so 15 (priority 20) sorts before 1 (priority 100).
            int yCopyCountPriority = toCopyCountPriority(y.Record.copyCount);
            if (xCopyCountPriority < yCopyCountPriority)
            {
                return -1;
            }
            else if (yCopyCountPriority < xCopyCountPriority)
            {
                return 1;
            }

            // On equal priority both Records are known to be non-null, so the start-time comparer
            // goes straight to TimeCompare.
            return VideoStartDateTimeAscendingSortCompare(x, y);
        }

        /// <summary>
        /// コピー回数を優先順位値に変換する.
        /// </summary>
        /// <param name="copyCount">コピー回数</param>
        /// <returns>優先順位値</returns>
        /// <remarks>0回, 無限回数, 回数なし, 利用不可, 1回, 2回, ..., 10回の順に大きな値を返す<br/>
        /// それ以外の回数は0とする
        /// </remarks>
        private static int toCopyCountPriority(int copyCount)
        {
            // Counts outside the listed cases, such as 11 or -3, keep 0 and so rank before every
            // listed count.
            int priority = 0;

            switch (copyCount)
            {
                case 0:
                    // 0回
                    priority = 10;
                    break;
                case 15:
                    // 無限回数
                    priority = 20;
                    break;
                case -1:
                    // 回数なし
                    priority = 30;
                    break;
                case -2:
                    // 利用不可
                    priority = 40;
                    break;
                // Counts 1 to 10 become 100 to 1000, all above the 10 to 40 used for the special
                // values, so a record with 2 copies (200) sorts after one with -2 (40).
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                case 7:
                case 8:
                case 9:
                case 10:
                    // 1回, 2回, ..., 10回
                    priority = copyCount * 100;
                    break;
            }

            return priority;
        }

        /// <summary>HDDストレージID. </summary>
        public static readonly int STORAGE_ID_HDD = 1;

        /// <summary>コンテンツ高画質情報値. </summary>
        public static readonly int HIGH_HDD_FLAG = 1;   // 1：高画質(BS4K系)
    }
}
