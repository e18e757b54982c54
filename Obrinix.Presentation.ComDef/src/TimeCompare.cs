namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// 時刻比較
    /// </summary>
    public class TimeCompare
    {
        /// <summary>
        /// 時刻を比較する
        /// </summary>
        /// <param name="dtA"></param>
        /// <param name="durationA"></param>
        /// <param name="dtB"></param>
        /// <param name="durationB"></param>
        /// <returns></returns>
        public static int Compare(
            string dtA, int durationA,
            string dtB, int durationB)
        {
            // This ordinal-culture string compare only orders correctly when both date strings use
            // the same fixed-width format. A null date string sorts before any other value.
            int result = string.Compare(dtA, dtB);
            // Duration only matters when the start strings are equal. For example, 30 against 60
            // gives -1.
            if ((0 == result) &&
                (durationA != durationB))
            {
                result = (durationA < durationB) ? -1 : 1;
            }
            return result;
        }
    }
}
