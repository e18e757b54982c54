/*
 * Gives static entry points over one shared VUSelfupdateControl for checking availability, showing
 * its home page and starting updates. Each update entry first requires the current process name to
 * contain "Obrinix". It then writes the static autoCheck and firstStartUp flags that all callers
 * share, calls Update, and maps the int result to a long status. IsAvailable re-reads readiness on
 * every call instead of trusting the cached state.
 */
using System;
using System.Diagnostics;

namespace Obrinix.Presentation.UISharedControl
{
    public class OBRINIXSelfupdate
    {
        private static Obrinix.Common.Utility.ILogger logger = Obrinix.Common.Utility.LoggerManager.Create(Obrinix.Common.Utility.LoggerConfig.LOGGERCONFIGLOGTOCLOUD);
        //自动检测标志位
        private static bool _autoCheck = false;

        //自动检测标志位
        public static bool AutoCheckForPC = true;

        //自动检测标志位
        public static bool autoCheck
        {
            // Selfupdate() sets this to false and Selfupdate(bool, bool) sets it to the mandatory
            // argument just before Update, so it holds whatever the most recent of those two calls
            // wrote.
            get { return _autoCheck; }
            set { _autoCheck = value; }
        }
        //启动时检测标志位
        static private bool _firstStartUp = false;

        //启动时检测标志位
        public static bool firstStartUp
        {
            // Only Selfupdate(bool, bool) writes this. The parameterless overload and
            // SyncSelfupdate leave the last value in place, so a true set once stays true for
            // later calls until it is overwritten.
            get { return _firstStartUp; }
            set { _firstStartUp = value; }
        }

        //vu5的状态
        enum VU5_State
        {
            /// <summary>
            /// 未知状态
            /// </summary>
            VU5_StateUnknown = 0,
            /// <summary>
            /// 环境未安装
            /// </summary>
            VU5_NotInstall,
            /// <summary>
            /// 环境可用
            /// </summary>
            VU5_Available,
            /// <summary>
            /// 升级中
            /// </summary>
            VU5_NowProcessing
        }
        //vu5状态
        static private VU5_State vu5State = VU5_State.VU5_Available;

        //vu5状态与检查
        private static void Available()
        {
            // Only two of the four states are produced here: a ready control maps to Available and
            // anything else to NotInstall.
            if (vuControl.IsReady)
            {
                vu5State = VU5_State.VU5_Available;
            }
            else
            {
                vu5State = VU5_State.VU5_NotInstall;
            }
        }
        //vu5升级工具是否可用
        public static bool IsAvailable()
        {
            // Refreshing first means each call reflects vuControl.IsReady at that moment, so the
            // result is true exactly when IsReady was true.
            Available();
            if (vu5State == VU5_State.VU5_Available)
            {
                return true;
            }

            return false;
        }

        //vu5升级工具
        static private VUSelfupdateControl vuControl = new VUSelfupdateControl();

        /// <summary>
        /// 显示VU5的home页――终端使用(专用)
        /// </summary>
        public static void ShowHomePage()
        {
            logger.Info(System.Reflection.MethodBase.GetCurrentMethod() + "in");
            vuControl.ShowHomePage();
        }

        
        /// <summary>
        /// 自动升级接口
        /// </summary>
        public static long Selfupdate()
        {
            logger.Info(System.Reflection.MethodBase.GetCurrentMethod() + "in");
            Process current = Process.GetCurrentProcess();
            // Update runs only when the process name contains "Obrinix", matched
            // case-sensitively. Otherwise the result is -1.
            if (current.ProcessName.Contains("Obrinix"))//.NET 二级菜单重启没有进程名
            {
                autoCheck = false;//手动检查状态
                // Marks the check as manual before calling Update. Any nonzero result from Update
                // falls through to -1, and its code is dropped.
                int result = vuControl.Update(false);
                if (result == 0)
                {
                    return 0;
                }
            }

            return -1;
        }
        public static long Selfupdate(bool mandatory, bool checkfirstStartUp)
        {
            logger.Info(System.Reflection.MethodBase.GetCurrentMethod() + "in");
            Process current = Process.GetCurrentProcess();
            if (current.ProcessName.Contains("Obrinix"))//.NET 二级菜单重启没有进程名
            {
                // Here the caller chooses both flags. They are written before Update is called and
                // stay set afterwards.
                autoCheck = mandatory;//升级指定状态
                firstStartUp = checkfirstStartUp;
                int result = vuControl.Update(false);
                if (result == 0)
                {
                    return 0;
                }
            }

            return -1;
        }
        public static long SyncSelfupdate(out int result)
        {
            logger.Info(System.Reflection.MethodBase.GetCurrentMethod() + "in");
            // Preset to FAIL so the out value is defined when the process-name check fails and
            // Update never runs.
            result = (int)UPDATERESULT.UPDATERESULT_FAIL;
            Process current = Process.GetCurrentProcess();
            if (current.ProcessName.Contains("Obrinix"))//.NET 二级菜单重启没有进程名
            {
                // Passes true where the other overloads pass false, and leaves autoCheck and
                // firstStartUp untouched. SUCCESS gives 0, any value below SUCCESS gives 1, and
                // any value above it gives -1, as does a failed name check. The raw code stays in
                // result.
                result = vuControl.Update(true);
                if (result == (int)UPDATERESULT.UPDATERESULT_SUCCESS)
                {
                    return 0;
                }
                else if (result < (int)UPDATERESULT.UPDATERESULT_SUCCESS)
                {
                    return 1;
                }
            }

            return -1;
        }
    }
}
