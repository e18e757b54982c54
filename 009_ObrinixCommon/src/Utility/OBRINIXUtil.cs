using System;
using System.Globalization;
using System.Text;
using System.Threading;

namespace Obrinix.Common.Utility
{
    /// <summary>
    /// Helpers and process-wide values shared by every layer.
    /// </summary>
    public static class OBRINIXUtil
    {
        /// <summary>
        /// The culture the program formats and parses with, whatever the PC is set to.
        /// </summary>
        public static readonly CultureInfo CultureInfoJaJp = new CultureInfo("ja-JP");

        /// <summary>
        /// Counts the content-directory browses running at once; callers hold the lock object while
        /// they change it.
        /// </summary>
        public static readonly object lockObjOfNumberOfRunningGetChildren = new object();
        public static int NumberOfRunningGetChildren;

        /// <summary>
        /// Pool threads don't inherit the UI thread's culture, so each worker sets it first.
        /// </summary>
        public static void SetCurrentThreadCultureInfo()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfoJaJp;
            Thread.CurrentThread.CurrentUICulture = CultureInfoJaJp;
        }

        /// <summary>
        /// The form of a text used to compare or search it: full-width letters, digits and
        /// half-width kana folded to one width (NFKC), and upper case folded to lower.
        /// </summary>
        public static string GetEqualityString(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }
            return text.Normalize(NormalizationForm.FormKC).ToLowerInvariant();
        }
    }
}
