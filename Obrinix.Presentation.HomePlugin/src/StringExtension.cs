using System.Text;

namespace Obrinix.Presentation.HomePlugin
{
    /// <summary>
    /// Keyword text helpers of the My Search part.
    /// </summary>
    internal static class StringExtension
    {
        /// <summary>
        /// Half-width characters (space included) become their full-width forms, then all letters
        /// lower case: "Ab 1" gives "ａｂ　１".
        /// </summary>
        public static string GetWideLowerChar(this string str)
        {
            if (str == null)
            {
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder(str.Length);
            foreach (char c in str)
            {
                if (c == ' ')
                {
                    sb.Append('\u3000');
                }
                else if ('!' <= c && c <= '~')
                {
                    sb.Append((char)(c + 0xFEE0));
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.ToString().ToLowerInvariant();
        }

        /// <summary>
        /// Splits at half- and full-width spaces; empty entries stay in the result.
        /// </summary>
        public static string[] SplitString(this string str)
        {
            return (str ?? string.Empty).Split(' ', '\u3000');
        }
    }
}
