/*
 * Static helpers for setup panels: finding an owner window, checking network state and showing
 * errors in a message box, and writing log lines through the plugin's shared log.
 */
using System;
using Obrinix.Presentation.ComDef;
using Obrinix.Presentation.SettingMsgBoxDialog;
using System.Windows;
using System.Windows.Controls;
using Obrinix.Presentation.ComDef.Utility;

namespace Obrinix.Presentation.InitializeSettingPlugin
{
    internal class InitializeSettingTool
    {
        /// <summary>
        /// Static, so the flag is shared by every panel and defaults to true.
        /// </summary>
        private static bool _isneeddlkey = true;
        public static bool IsNeedDLKey
        {
            get
            {
                return _isneeddlkey;
            }
            set
            {
                _isneeddlkey = value;
            }
        }
        private static bool _iserrormsgshow = false;
        /// <summary>
        /// Returns null for a null control, or when `Window.GetWindow` finds no hosting window.
        /// </summary>
        public static System.Windows.Window GetOwnerWnd(System.Windows.Controls.UserControl ctrl)
        {
            System.Windows.Window result = null;
            if (ctrl != null)
            {
                result = System.Windows.Window.GetWindow(ctrl);
            }
            return result;
        }
        /// <summary>
        /// Returns false and shows an error box when `CheckMoudle` reports no network. The resource
        /// text gets "\r\n" as its {0} placeholder to break the line.
        /// </summary>
        public static bool CheckNetState(System.Windows.Window owner)
        {
            bool result = true;
            if (!CheckMoudle.Instance.CheckNetworkState())
            {
                SettingMsgBox.Show(String.Format(GetString.GetResourceFromResourceDictionary("E_SET_INIT_02") as string, "\r\n"), string.Empty, SettingMsgBoxBtn.OK, SettingMsgBoxImg.Error, owner);
                result = false;
            }
            return result;
        }
        public static void InitSettingErrorMsgShow(string content, Window owner)
        {
            if (_iserrormsgshow)
            {
                
                return;
            }
            // Shows the message with the Question image and an empty caption, and blocks until the
            // box is closed.
            SettingMsgBox.Show(content, string.Empty, SettingMsgBoxBtn.OK, SettingMsgBoxImg.Question, owner);
            _iserrormsgshow = false;
        }

        /// <summary>
        /// Initialized with the type, so `ISettingLog` writes to the same instance that `LOG`
        /// returns.
        /// </summary>
        private static PresentationLog _pslog = InitializeSettingLog.GetLogInstance();

        /// <summary>
        /// Prefers the exception message when one is given; otherwise it logs the numeric code.
        /// Both paths write at Info level.
        /// </summary>
        public static void ErrorLog(PresentationLog log,string msg, int errorcode, Exception e, object obj)
        {
            if (e != null)
            {
                log.Info(msg + ": error=" + e.Message, obj);
            }
            else
            {
                log.Info(msg + ": errorcode=" + errorcode.ToString(), obj);
            }
        }

        public static void ISettingLog(string msg, object obj)
        {
            _pslog.Info(msg, obj);
        }


        /// <summary>
        /// LOG
        /// </summary>
        public static PresentationLog LOG
        {
            get
            {
                return InitializeSettingLog.GetLogInstance();
            }
        }
    }

}
