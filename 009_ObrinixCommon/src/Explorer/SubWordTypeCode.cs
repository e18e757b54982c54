namespace Obrinix.Common.Explorer
{
    /// <summary>
    /// Zero means unknown; Parentheses is set apart at 999 so new categories can be added after 31
    /// without clashing with it.
    /// </summary>
    public enum SubWordTypeCode
    {
        UNKNOWN = 0,
        ChangeNoun = 1,
        Deformation = 2,
        DeformationKata = 3,
        DeformationEng = 4,
        FiveStage = 5,
        FormNoun = 6,
        Other = 7,
        Health = 8,
        Traffic = 9,
        Work = 10,
        Facility = 11,
        Nature = 12,
        Brand = 13,
        Institution = 14,
        Place = 15,
        Datetime = 16,
        Racial = 17,
        Intangible = 18,
        Group = 19,
        When = 20,
        Numeral = 21,
        Algebra = 22,
        PronounNormal = 23,
        PronounAux = 24,
        NormNoun = 25,
        Parallel = 26,
        ShapedNorm = 27,
        MiddleName = 28,
        People = 29,
        SurName = 30,
        Name = 31,
        Parentheses = 999
    }
}
