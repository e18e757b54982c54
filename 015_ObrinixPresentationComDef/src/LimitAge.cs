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
    }
}
