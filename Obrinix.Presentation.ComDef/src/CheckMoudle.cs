/*
 * Answers start-up questions for the presentation layer through one shared instance. First-run,
 * plugin start-up and DXVA flags come from AppSettingMgr, network state comes from Windows native
 * calls plus an ICMP ping, and admin rights come from the current Windows principal.
 * GetNetworkConnectStatus first classifies the link from the InternetGetConnectedState flags, then
 * confirms modem, LAN and proxy links by calling CheckNetworkByPing. Ping and admin-check failures
 * are caught and turned into false, so callers get only a boolean or a status value.
 */
using System;
using System.Text;
using System.Security.Principal;
using System.Windows;
using Microsoft.Win32;
using System.Runtime.InteropServices;

using Obrinix.Common.Utility;
using Obrinix.Presentation.ComDef.Utility;

namespace Obrinix.Presentation.ComDef
{
    public class CheckMoudle : ICheckManager
    {
        /// <summary>
        /// Sole instance: the constructor is private, so callers reach these checks only through
        /// this field, typed as the interface.
        /// </summary>
        public static readonly ICheckManager Instance = new CheckMoudle();

        
        public static bool IsQuitApp = false;

        /// <summary>
        /// Reports connectivity in the ref flags; the connection status check reads these flags
        /// with the constants below.
        /// </summary>
        [DllImport("wininet.dll")] 
        private static extern bool InternetGetConnectedState(ref int connectionDescription, int dwReserved);

        /// <summary>
        /// Returns true when some network is reachable. The flags it writes are not read, so
        /// CheckNetworkState depends only on the return value.
        /// </summary>
        [DllImport("sensapi.dll")]
        private static extern bool IsNetworkAlive(out int connectionDescription); 
        /// <summary>
        /// These are bit flags from InternetGetConnectedState. GetNetworkConnectStatus tests them
        /// in this order, so with flags 3 (modem and LAN) the modem branch wins and the LAN bit is
        /// never checked.
        /// </summary>
        private const int INTERNET_CONNECTION_MODEM = 1;
        private const int INTERNET_CONNECTION_LAN = 2;
        private const int INTERNET_CONNECTION_PROXY = 4;
        private const int INTERNET_CONNECTION_MODEM_BUSY = 8;

        private PresentationLog _log = new PresentationLog(LoggerConfig.PresentationDef);

        private CheckMoudle()
        {
        }

        //检查是否第一次启动
        public bool CheckFirstStartUp()
        {
            // Defaults to true, so a missing settings manager is treated as a first start.
            bool isFirstStartUp = true;

            //获取是否第一次启动软件
            AppSettingMgr appMgr = AppSettingMgr.GetInstance();
            if (appMgr != null)
            {
                isFirstStartUp = appMgr.CheckFirstStartUp();
            }

            return isFirstStartUp;
        }

        public bool CheckAppDXVA()
        {
            bool bDxva = false;
            // The out call always overwrites the false initial value, so the setting is returned
            // as stored.
            AppSettingMgr.GetInstance().GetAppSettingDXVAValue(out bDxva);

            return bDxva;
        }
        //检查网络是否可用
        public bool CheckNetworkState()
        {
            bool Isconn = false;
            int IntPtrFlags = 0;
            if (IsNetworkAlive(out IntPtrFlags))
            {
                Isconn = true;
            }
            return Isconn;
        }
        //获取当前的网络连接状态
        public NetworkConStatus GetNetworkConnectStatus(string strNetAddress)
        {
            // Starts as disconnected. If the native call succeeds but none of the four tested bits
            // is set, this is the value returned.
            NetworkConStatus status = NetworkConStatus.Network_DisConnect;
            int IntPtrFlags = 0;

            if (!InternetGetConnectedState(ref IntPtrFlags, 0))
            {
                status = NetworkConStatus.Network_DisConnect;
            }
            else if ((IntPtrFlags & INTERNET_CONNECTION_MODEM) != 0)
            {
                // The flag only says a route exists, so the ping decides between connected and
                // disconnected for this link type. An empty address makes the ping false and so
                // reports disconnected.
                bool isNetworkLive = CheckNetworkByPing(strNetAddress);
                if (isNetworkLive)
                {
                    status = NetworkConStatus.Network_Connect_By_Modem;
                }
                else
                {
                    status = NetworkConStatus.Network_DisConnect_By_Modem;
                }

            }
            else if ((IntPtrFlags & INTERNET_CONNECTION_LAN) != 0)
            {
                bool isNetworkLive = CheckNetworkByPing(strNetAddress);
                if (isNetworkLive)
                {
                    status = NetworkConStatus.Network_Connect_By_Lan;
                }
                else
                {
                    status = NetworkConStatus.Network_DisConnect_By_Lan;
                }

            }
            else if ((IntPtrFlags & INTERNET_CONNECTION_PROXY) != 0)
            {
                bool isNetworkLive = CheckNetworkByPing(strNetAddress);
                if (isNetworkLive)
                {
                    status = NetworkConStatus.Network_Connect_By_Proxy;
                }
                else
                {
                    status = NetworkConStatus.Network_DisConnect_By_Proxy;
                }
            }
            else if ((IntPtrFlags & INTERNET_CONNECTION_MODEM_BUSY) != 0)
            {
                // No ping is made here: a busy modem is reported as disconnected straight away.
                status = NetworkConStatus.Network_DisConnect_By_Modem_Busy;
            }
           


            return status;
        }

        //通过Ping外网获取网络连接状态
        public bool CheckNetworkByPing(string strNetAddress)
        {
            // A blank or whitespace address returns false before any Ping is built.
            if (string.IsNullOrEmpty(strNetAddress)||string.IsNullOrWhiteSpace(strNetAddress))
            {
                return false;
            }

            bool bResult = false;
            string data = "Test";
            System.Net.NetworkInformation.Ping pingSender = new System.Net.NetworkInformation.Ping();
            System.Net.NetworkInformation.PingOptions options = new System.Net.NetworkInformation.PingOptions();

            options.DontFragment = true;

            byte[] buffer = System.Text.Encoding.ASCII.GetBytes(data);
            // The timeout is in milliseconds, so a host that gives no answer within 1.2 seconds
            // counts as unreachable.
            int timeout = 1200;
            try
            {
                // Any status other than Success, such as TimedOut, leaves the result false.
                // Exceptions, for example from a name that cannot be resolved, are swallowed below
                // and also give false.
                System.Net.NetworkInformation.PingReply pingReply = pingSender.Send(strNetAddress, timeout, buffer, options);
                if (pingReply.Status == System.Net.NetworkInformation.IPStatus.Success)
                {
                    bResult = true;
                }
            }
            catch (Exception)
            {
                bResult = false;
            }

            return bResult;
        }

        //检查当前用户是否是管理员
        public bool CheckCurrentThreadIsAdmin()
        {
            bool isAdmin = false;
            try
            {
                AppDomain domain = System.Threading.Thread.GetDomain();
               
                // This runs before CurrentPrincipal is read so that the principal can be a
                // WindowsPrincipal. If it is not one, the cast throws and the catch reports
                // non-admin.
                domain.SetPrincipalPolicy(PrincipalPolicy.WindowsPrincipal);

                System.Security.Principal.WindowsPrincipal principal = (WindowsPrincipal)System.Threading.Thread.CurrentPrincipal;
                isAdmin = principal.IsInRole(WindowsBuiltInRole.Administrator);
            }
            catch (Exception ex)
            {
                // The error is logged only at info level, and the method then returns false.
                _log.Info(ex.Message, this);
            }
            return isAdmin;
        }

        public bool CheckStartupPlugin()
        {
            // Uses the same default as CheckFirstStartUp: true when the settings manager is
            // unavailable.
            bool isFirstStartUp = true;

            AppSettingMgr appMgr = AppSettingMgr.GetInstance();
            if (appMgr != null)
            {
                isFirstStartUp = appMgr.CheckStartupPlugin();
            }

            return isFirstStartUp;
        } 
    }
}
