/*
 * Orders failed-recording entries by their IsSelected check mark, unselected first.
 * CompareCommon.FailRecordStartDateTimeAscendingSortCompare orders entries in the same state.
 */
using System;
using System.Collections;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 録画失敗リスト チェックボタン昇順比較
    /// </summary>
    public class ObrinixFailedRecordCheckMarkAscendingSortCompare : IComparer     
    {
        /// <summary>
        /// compare　交換Metodo　
        /// </summary>
        public int Compare(Object x,Object y)
        {
            ObrinixFailRecord failx = x as ObrinixFailRecord; ObrinixFailRecord faily = y as ObrinixFailRecord;

            // Non-ObrinixFailRecord items compare equal, since the cast leaves them null.
            if ( failx == null || faily == null ) {
                return 0;
            }

            // A selected x goes after an unselected y, and two selected entries go to the
            // start-time comparison.
            if ( failx.IsSelected ) {
                if ( faily.IsSelected ) {
                    return CompareCommon.FailRecordStartDateTimeAscendingSortCompare(x, y);
                }

                return 1;
            }

            if ( faily.IsSelected ) {
                return -1;
            }
            
            return CompareCommon.FailRecordStartDateTimeAscendingSortCompare(x, y);
        }
    }
}
