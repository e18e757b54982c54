namespace Obrinix.Presentation.HomePlugin
{
    /// <summary>
    /// Philate共通定義
    /// </summary>
    public class HomePhilateCommon
    {
        /// <summary>Homeページ</summary>
        public static string PhilateHome = "Home";

        /// <summary>クリック</summary>
        public static string PhilateClick = "Click";
    }
}
