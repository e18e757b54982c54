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

        /// <summary>
        /// True for an HD video component type (ARIB component_type: 1080i, 720p, 1080p, 2160p);
        /// the upper four bits give the resolution.
        /// </summary>
        public static bool IsHD(int componentType)
        {
            switch ((componentType >> 4) & 0x0F)
            {
                case 0x9: // 2160p
                case 0xB: // 1080i
                case 0xC: // 720p
                case 0xE: // 1080p
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Horizontal dots per inch of the screen; 0 where it can't be read.
        /// </summary>
        public static double DpiX
        {
            get
            {
                if (dpiX < 0)
                {
                    dpiX = 0;
                    try
                    {
                        IntPtr dc = GetDC(IntPtr.Zero);
                        if (dc != IntPtr.Zero)
                        {
                            dpiX = GetDeviceCaps(dc, LOGPIXELSX);
                            ReleaseDC(IntPtr.Zero, dc);
                        }
                    }
                    catch (System.Exception)
                    {
                    }
                }
                return dpiX;
            }
        }
        private static double dpiX = -1;
        private const int LOGPIXELSX = 88;

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern IntPtr GetDC(IntPtr hWnd);

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        private static extern int GetDeviceCaps(IntPtr hdc, int index);

        /// <summary>
        /// True while the program shows its small (mini) window.
        /// </summary>
        public static bool IsMiniMode { get; set; }

        /// <summary>
        /// Buffer the player gives a live channel's stream, in MB.
        /// </summary>
        public static uint LiveStreamDataBufferSizeMB = 8;

    }
}
