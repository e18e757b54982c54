/*
 * Lists age-limit values: ages 0 to 20 take matching numbers, and the further named entries
 * continue without gaps from 21 to 38.
 */
namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// LimitAge0 is 0 and the rest count up by one, so the numeric value equals the age in the
    /// name.
    /// </summary>
    public enum LimitAge
    {
        LimitAge0 = 0,
        LimitAge1,
        LimitAge2,
        LimitAge3,
        LimitAge4,
        LimitAge5,
        LimitAge6,
        LimitAge7,
        LimitAge8,
        LimitAge9,
        LimitAge10,
        LimitAge11,
        LimitAge12,
        LimitAge13,
        LimitAge14,
        LimitAge15,
        LimitAge16,
        LimitAge17,
        LimitAge18,
        LimitAge19,
        LimitAge20,
        /// <summary>
        /// L18 is 21, the next number after LimitAge20, so its value does not equal the age in its
        /// name.
        /// </summary>
        L18 = 21,
        LimitAge_01_02 = 22,
        /// <summary>
        /// This is an alias of LimitAge10, so both names share 10 and turning 10 back into a name
        /// may give either.
        /// </summary>
        LimitAge_10 = LimitAge10,
        LimitAge_10_11_Mountain = 23,
        LimitAge_11_12_Atlantic_CBC = 24,
        LimitAge_12_13_Atlantic_SRC = 25,
        LimitAge_13_14_EST = 26,
        LimitAge_14_15_CST = 27,
        LimitAge_15_16_MST = 28,
        LimitAge_16_17_PST = 29,
        LimitAge_17_18_YST = 30,
        LimitAge_18_19_HST = 31,
        LimitAge_19_20_NST = 32,
        LimitAge_20_21 = 33,
        LimitAge_21_22 = 34,
        LimitAge_22_23 = 35,
        LimitAge_23_24mid = 36,
        LimitAge_24_01 = 37,
        Twelve = 38,
    }
}
