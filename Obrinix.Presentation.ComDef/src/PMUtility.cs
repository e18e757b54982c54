/*
 * Turns the Windows screen saver setting on or off through the user32 SystemParametersInfo call,
 * reached through the single shared instance because the constructor is private.
 */
using System;
using System.Runtime.InteropServices;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// Power management of the PC: turns the screen saver off while something plays and back on
    /// afterwards (SystemParametersInfo SPI_SETSCREENSAVEACTIVE).
    /// </summary>
    public class PMUtility
    {
        private static readonly PMUtility instance = new PMUtility();

        private const uint SPI_SETSCREENSAVEACTIVE = 0x0011;
        private const uint SPIF_SENDWININICHANGE = 0x0002;

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool SystemParametersInfo(uint uiAction, uint uiParam, IntPtr pvParam, uint fWinIni);

        private PMUtility()
        {
        }

        public static PMUtility Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Returns the call's success flag: uiParam 1 turns the screen saver on, 0 turns it off,
        /// and SPIF_SENDWININICHANGE tells other windows the setting changed.
        /// </summary>
        public bool EnableScreenSaver(bool enable)
        {
            try
            {
                return SystemParametersInfo(SPI_SETSCREENSAVEACTIVE, enable ? 1u : 0u, IntPtr.Zero, SPIF_SENDWININICHANGE);
            }
            catch (DllNotFoundException)
            {
                // When user32 or its entry point can't be loaded, the method reports false instead
                // of throwing.
                return false;
            }
            catch (EntryPointNotFoundException)
            {
                return false;
            }
        }
    }
}
