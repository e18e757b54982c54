namespace Obrinix.Common.Player
{
    /// <summary>
    /// 言語のタグ
    /// </summary>
    public enum LanguageTag
    {
        /// <summary>
        /// 第一言語
        /// </summary>
        First = 0,
        /// <summary>
        /// 第二言語
        /// </summary>
        Second,
        MainLang = First,
        SubLang = Second,

        Primary = First,

        DefaultLanguage = First,

        SecondLang = Second,
    }
}
