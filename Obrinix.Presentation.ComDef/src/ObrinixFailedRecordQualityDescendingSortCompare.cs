/*
 * Orders failed-recording entries by desiredQualityMode in the reverse direction of the ascending
 * quality comparer, breaking ties with CompareCommon.FailRecordStartDateTimeDescendingSortCompare.
 */
using System;
using System.Collections;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 録画失敗リスト 画質降順比較
    /// </summary>
    public class ObrinixFailedRecordQualityDescendingSortCompare : IComparer     
    {
        /// <summary>
        /// compare　交換Metodo　
        /// </summary>
        public int Compare(Object x,Object y)
        {
            ObrinixFailRecord failx = x as ObrinixFailRecord; ObrinixFailRecord faily = y as ObrinixFailRecord;

            // Entries that are not ObrinixFailRecord, or that lack FailRecord, compare equal.
            if ( failx == null || faily == null || failx.FailRecord == null || faily.FailRecord == null ) {
                return 0;
            }

            // ※(標準)→伸ばす→きれい昇順とし、降順の時は逆順
            // 画質文字列比較による判定だと(おまかせ/LP/標準/伸ばす/きれい)になってしまう為、数値で判断する
            if ( failx.FailRecord.desiredQualityMode < faily.FailRecord.desiredQualityMode ) {                  // 画質(画質モードが小さいほうからきれい、伸ばす、標準)
                // Here the smaller mode sorts first, so modes 1 and 3 produce the order 1, 3, the
                // opposite of the ascending comparer.
                return -1;
            } else if ( failx.FailRecord.desiredQualityMode > faily.FailRecord.desiredQualityMode ) {
                return 1;
            }

            return CompareCommon.FailRecordStartDateTimeDescendingSortCompare(x, y);
        }
    }
}
