/*
 * Reads the current user's proxy settings from the Windows Internet Settings registry key and
 * turns them into a Proxy. The call and its result are logged through MethodInOut.
 */
using System;
using Obrinix.Common.Utility;
using Microsoft.Win32;

namespace Obrinix.Common
{
    public class ProxyUtil
    {
        private const string IEReg = @"Software\Microsoft\Windows\CurrentVersion\Internet Settings";

        /// <summary>
        /// IEのプロキシ設定値を、IEの設定情報から取得する。
        /// </summary>
        /// <returns>IEのプロキシ設定情報<br/>取得できない場合はnull</returns>
        public static Proxy GetIEProxy()
        {
            using(MethodInOut mio = new MethodInOut("ProxyUtil] GetIEProxy()"))
            {
                Proxy proxy = null;

                //IEの設定情報からプロキシ情報を取得 Current User
                try
                {
                    // Returns null in five cases: the key is missing, the proxy is not enabled,
                    // the server value is absent or not a string, or it splits into anything but
                    // two parts. Any exception, such as ProxyEnable not being stored as a 32-bit
                    // integer, is logged and also gives null.
                    using (RegistryKey regkey = Registry.CurrentUser.OpenSubKey(IEReg))
                    {
                        if (regkey != null)
                        {
                            //プロキシサーバを使用しているかをチェック
                            object ret = regkey.GetValue("ProxyEnable");
                            if (ret != null && (Int32)ret == 1)
                            {
                                // プロキシ値の取得
                                //ProxyServer=[protocol]=[Host]:[Port]；...
                                //ProxyServer=http=172.16.18.10:80
                                ret = regkey.GetValue("ProxyServer");
                                if (ret != null && ret is String)
                                {
                                    // Expects "host:port", optionally prefixed by "protocol=". Example:
                                    // "http=proxy:8080" gives address "proxy" and port "8080". A list of
                                    // several entries splits into more than two parts and returns null.
                                    String[] list = ((String)ret).Split(':');
                                    if (list.Length == 2 && list != null)
                                    {
                                        // IndexOf returns -1 when there is no '=', so adding one
                                        // starts at index zero and keeps the whole host part. The
                                        // port stays a string and is not checked.
                                        proxy = new Proxy(list[0].Substring(list[0].IndexOf('=') + 1), list[1], String.Empty, String.Empty);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    mio.Error(ex);
                }
                mio.Result(proxy == null ? "null" : string.Format("host={0}, port={1}", proxy.Address, proxy.Port));

                return proxy;
            }
        }
    }
}
