namespace Obrinix.Common.Utility
{
    public static class StringUtility
    {
        /// <summary>
        /// The text to keep for a value that may be missing: null becomes empty.
        /// </summary>
        public static string SetString(string value)
        {
            return value ?? string.Empty;
        }
    }
}
