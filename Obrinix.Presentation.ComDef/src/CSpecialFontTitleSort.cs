/*
 * Compares titles while ignoring the characters held in SpecialFontList, so titles that start with
 * those characters are ordered by the text that follows instead of being grouped together. Both
 * public comparers copy their inputs into StringBuilders, strip every listed character with
 * ReMoveARIBFont, and compare what remains with string.CompareTo. SpecialCompareEx first cuts each
 * input to eight characters. The list is static and only read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    ///  タイトル名に特殊文字がはいっているとまとめてソートされるのでそれを回避するクラス
    /// </summary>
    public class CSpecialFontTitleSort
    {
        /// <summary>
        ///  ARIB外字の配列
        /// </summary>
        private static int[] SpecialFontList =
        {
            0xE0F8,0xE0F9,0xE0FA,0xE0FB,0xE0FC,0xE0FD,0xE0FE,0xE0FF,
            0xE180,0xE181,0xE182,0xE183,0xE184,0xE185,0xE186,0xE187,
            0xE18A,0xE18B,0xE18C,0xE18D,0xE18E,0xE18F,0xE190,0xE191,
            0xE192,0xE193,0xE194,0xE195,0xE196,0xE197,0xE198,0xE199,
            0xE19A,0xE19B,0xE19C,0xE2C5
        };

        /// <summary>
        ///  ARIB外字を除いて比較する
        /// </summary>
        /// <param name="strCompareA">文字列A</param>
        /// <param name="strCompareB">文字列B</param>
        /// <returns>CSpecialFontTitleSort Compareの戻り値</returns>
        public static int SpecialCompare(string strCompareA, string strCompareB)
        {
            // A null title gives an empty builder, so a null title and an empty one compare equal
            // here.
            StringBuilder strCompareAbuild = new StringBuilder(strCompareA);
            StringBuilder strCompareBbuild = new StringBuilder(strCompareB);
            ReMoveARIBFont(ref strCompareAbuild);
            ReMoveARIBFont(ref strCompareBbuild);
            // String.CompareTo is culture-sensitive, so the order follows the current culture
            // rather than raw code-unit values.
            return strCompareAbuild.ToString().CompareTo(strCompareBbuild.ToString());
        }

        /// <summary>
        ///  先頭8文字のみを対象とし、
        ///  さらにARIB外字を除いて比較する。
        /// </summary>
        /// <param name="strCompareA">文字列A</param>
        /// <param name="strCompareB">文字列B</param>
        /// <returns>CSpecialFontTitleSort Compareの戻り値</returns>
        public static int SpecialCompareEx(string strCompareA, string strCompareB)
        {
            // Null is checked before Length is read; string.Compare puts a null before any string
            // and treats two nulls as equal.
            if (strCompareA == null || strCompareB == null)
            {
                return string.Compare(strCompareA, strCompareB);
            }
            // Truncation happens before removal, so the compared text can be shorter than eight: a
            // nine-character title whose third character is listed is cut to eight, then loses
            // that character and compares as seven.
            if ((strCompareA.Length > 8))
            {
                strCompareA = strCompareA.Remove(8);
            }
            if ((strCompareB.Length > 8))
            {
                strCompareB = strCompareB.Remove(8);
            }
            StringBuilder strCompareAbuild = new StringBuilder(strCompareA);
            StringBuilder strCompareBbuild = new StringBuilder(strCompareB);
            ReMoveARIBFont(ref strCompareAbuild);
            ReMoveARIBFont(ref strCompareBbuild);
            return strCompareAbuild.ToString().CompareTo(strCompareBbuild.ToString());
        }

        /// <summary>
        /// ARIB外字の削除処理
        /// </summary>
        /// <param name="strBuild">ARIB外字のあるバッファ</param>
        private static void ReMoveARIBFont(ref StringBuilder strBuild)
        {
            List<int> FontIndex = new List<int>();
            // Matching positions are collected first, because removing inside this loop would
            // shift later indexes and change Length.
            for (int iLoop = 0; iLoop < strBuild.Length; iLoop++)
            {
                int iCompare = strBuild[iLoop];

                var Result = SpecialFontList.Where(num => (num == iCompare)).ToList();
                if (0 < Result.Count)
                {
                    FontIndex.Add(iLoop);
                }
            }
            if (0 < FontIndex.Count)
            {
                // Removing from the highest index down keeps the lower collected indexes valid:
                // for listed characters at 1 and 3, deleting 3 then 1 removes both, whereas
                // deleting 1 first would move the second one to 2.
                FontIndex.Reverse();

                foreach (int iRemoveCount in FontIndex)
                {
                    strBuild.Remove(iRemoveCount, 1);
                }
                FontIndex.Clear();
            }
        }
    }
}
