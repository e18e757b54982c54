/*
 * Orders recording schedules by the numeric quality value, smaller value first, and by
 * CompareCommon.ScheduleStartDateTimeDescendingSortCompare when the values match.
 */
using System;
using System.Collections;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 画質降順比較
    /// </summary>
    public class ObrinixScheduleQualityDescendingSortCompare : IComparer     
    {
        /// <summary>
        /// compare　交換Metodo　
        /// </summary>
        public int Compare(Object x,Object y)
        {
            // Items that are not ObrinixRecordingSchedule become null and compare equal.
            ObrinixRecordingSchedule schedx = x as ObrinixRecordingSchedule; ObrinixRecordingSchedule schedy = y as ObrinixRecordingSchedule;

            if ( schedx == null || schedy == null || schedx.RecordingSchedule == null || schedy.RecordingSchedule == null ) {
                return 0;
            }

            // For example, quality 2 against quality 5 returns -1, so the entry with 2 is listed
            // first.
            if ( schedx.RecordingSchedule.quality < schedy.RecordingSchedule.quality ) {
                return -1;
            } else if ( schedx.RecordingSchedule.quality > schedy.RecordingSchedule.quality ) {
                return 1;
            }

            return CompareCommon.ScheduleStartDateTimeDescendingSortCompare(x, y);
        }
    }
}
