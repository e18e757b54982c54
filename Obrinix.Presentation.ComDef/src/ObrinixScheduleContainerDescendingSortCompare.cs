/*
 * Orders recording schedules by estimatedSize, largest first. Two sizes whose text from
 * GenerateListPropertyFactory.GenerationContainerSize matches are treated as equal. Those pairs,
 * like exact ties, go to CompareCommon.ScheduleStartDateTimeDescendingSortCompare.
 */
using System;
using System.Collections;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 容量降順比較
    /// </summary>
    public class ObrinixScheduleContainerDescendingSortCompare : IComparer     
    {
        /// <summary>
        /// compare　交換Metodo　
        /// </summary>
        public int Compare(Object x,Object y)
        {
            // Both casts yield null for any item that is not a ObrinixRecordingSchedule, so such
            // items fall into the equal case below.
            ObrinixRecordingSchedule schedx = x as ObrinixRecordingSchedule; ObrinixRecordingSchedule schedy = y as ObrinixRecordingSchedule;

            // A missing RecordingSchedule on either side also makes the pair equal.
            if ( schedx == null || schedy == null || schedx.RecordingSchedule == null || schedy.RecordingSchedule == null ) {
                return 0;
            }

            // The formatted text is compared first, so raw sizes that differ but display the same
            // are ordered by start time instead of by size.
            string sizex = GenerateListPropertyFactory.GenerationContainerSize(schedx.RecordingSchedule.estimatedSize);
            string sizey = GenerateListPropertyFactory.GenerationContainerSize(schedy.RecordingSchedule.estimatedSize);

            if ( string.Compare(sizex, sizey) == 0 ) {
                return CompareCommon.ScheduleStartDateTimeDescendingSortCompare(x, y);
            }

            // Otherwise the raw estimatedSize decides, larger first.
            if ( schedx.RecordingSchedule.estimatedSize > schedy.RecordingSchedule.estimatedSize ) {
                return -1;
            } else if ( schedx.RecordingSchedule.estimatedSize < schedy.RecordingSchedule.estimatedSize ) {
                return 1;
            }

            return CompareCommon.ScheduleStartDateTimeDescendingSortCompare(x, y);
        }

    }
}
