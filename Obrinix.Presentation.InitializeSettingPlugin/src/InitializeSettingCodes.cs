using System;
using System.Runtime.InteropServices;

namespace Obrinix.Presentation.InitializeSettingPlugin
{
    /// <summary>
    /// Error codes of the recorder's area setting and channel scan replies that the wizard names.
    /// The recorder's table is not among the files: a code shown with a numbered message
    /// (EAS_ERR_nnn) takes that number; the codes shown with no numbered message stand apart.
    /// </summary>
    public static class ErrorCode
    {
        public const int AREA_ID_UPDATE_ERROR = 1001;
        public const int ERROR_TUNERMGR_REQ_TIMEOUT = 100;
        public const int ERROR_TUNER_RESERVE_FAIL = 110;
        public const int FAULT_NO_RECOVER = 8;
        public const int CHANNEL_SCAN_ANTENNA_NO_POWER = 24;
        public const int ILLEGAL_CONTEXT = 25;
        public const int SETTING_VALUE_ERROR_RF = 2;
        public const int SETTING_VALUE_ERROR_PREF = 3;
        public const int SETTING_VALUE_ERROR_ZIPCODE = 4;
        public const int SETTING_VALUE_ERROR_AREAID = 5;
        public const int CHANNEL_SCAN_FAULT = 30;
        public const int CHANNEL_SCAN_NO_CONNECT_TUNER = 31;
        public const int CHANNEL_SCAN_NO_ERECTOR = 32;
        public const int CHANNEL_SCAN_POWER_OFF = 33;
        public const int SETTING_VALUE_ERROR_HTML_TAG = 6;
        public const int ErrorStateForCommand = 1002;
    }

    /// <summary>
    /// The same recorder codes under the names the terrestrial scan panel uses: each name takes
    /// the code that the area panel shows the same message for.
    /// </summary>
    public enum ApiExcCode
    {
        ERR_ALLALREADY = ErrorCode.AREA_ID_UPDATE_ERROR,
        ERR_STATE = ErrorCode.FAULT_NO_RECOVER,
        ERR_TUNER_NO_ANSWER = ErrorCode.ERROR_TUNERMGR_REQ_TIMEOUT,
        ERR_NO_SERVICE = ErrorCode.ERROR_TUNER_RESERVE_FAIL,
        ERR_TUNER_FAIL = ErrorCode.CHANNEL_SCAN_ANTENNA_NO_POWER,
        ERR_RETRY_MAX = ErrorCode.ILLEGAL_CONTEXT,
        ERR_PARAM = ErrorCode.SETTING_VALUE_ERROR_RF,
        ERR_NO_SECTION = ErrorCode.SETTING_VALUE_ERROR_PREF,
        ERR_SET_PARENTAL_LIMIT = ErrorCode.SETTING_VALUE_ERROR_ZIPCODE,
        ERR_SET_PARENTAL_RATING = ErrorCode.SETTING_VALUE_ERROR_AREAID,
        ERR_NO_FLASH = ErrorCode.CHANNEL_SCAN_FAULT,
        ERR_FLASH_STATE = ErrorCode.CHANNEL_SCAN_NO_CONNECT_TUNER,
        ERR_USB_WRITE = ErrorCode.CHANNEL_SCAN_NO_ERECTOR,
        ERR_USB_READ = ErrorCode.CHANNEL_SCAN_POWER_OFF,
        ERR_NO_MEM = ErrorCode.SETTING_VALUE_ERROR_HTML_TAG,
        ERR_USER_CANCEL = ErrorCode.ErrorStateForCommand,
    }

    /// <summary>
    /// autoRegisterInfo of DMPAutoRegisterInfoGet: 0 the recorder does not register players by
    /// itself, 1 it does.
    /// </summary>
    public static class DmpAutoRegisterStatus
    {
        public const int DMPNOTAUTOREGISTERED = 0;
        public const int DMPAUTOREGISTERED = 1;
    }

    /// <summary>
    /// finishSetUpFlag of IsFinishSetup: 1 once the recorder's first setup is finished.
    /// </summary>
    public enum DeviceFinishFlg
    {
        Finish = 1,
    }

    /// <summary>
    /// Reads the screen's colour depth.
    /// </summary>
    public class DisplayModeCheckTool
    {
        private const int BITSPIXEL = 12;

        [DllImport("user32.dll")]
        private static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [DllImport("gdi32.dll")]
        private static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

        /// <summary>
        /// True when the screen shows 256 colours (8 bits per pixel) or fewer.
        /// </summary>
        public bool CheckCurBitsPerPelIs256()
        {
            IntPtr hdc = GetDC(IntPtr.Zero);
            try
            {
                return GetDeviceCaps(hdc, BITSPIXEL) <= 8;
            }
            finally
            {
                ReleaseDC(IntPtr.Zero, hdc);
            }
        }
    }
}
