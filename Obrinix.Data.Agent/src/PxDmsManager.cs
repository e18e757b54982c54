/*
 * Wraps the static Dmserver of the Pixela.DMx library behind IDmsController and hands out one
 * lazily created instance, so callers start, stop and query the server through that interface.
 * Start forwards its settings to Dmserver.Start and only picks the overload that takes a network
 * interface address when one is supplied. Stop and IsRunning pass straight through to Dmserver.
 * Start and Stop each run inside a MethodInOutEx scope and call Result only after the library call
 * returns.
 */
using System.Net;
using Pixela.DMx;
using Obrinix.Common;
using Obrinix.Common.Net;
using Obrinix.Common.Utility;

namespace Obrinix.Data.Agent
{
    /// <summary>
    /// DMS管理
    /// </summary>
    public class PxDmsManager : IDmsController
    {
        private static readonly ILogger logger = LoggerManager.Create(LoggerConfig.Logic);

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        private PxDmsManager()
        {
            // Runs once per created instance, which the Instance getter makes the first time it is
            // read.
            logger.Info(this.GetType().ToString() + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name + ": created.");
        }

        /// <summary>
        /// IDmsControllerインスタンス.
        /// </summary>
        private static IDmsController instance = null;

        /// <summary>
        /// IDmsControllerインスタンスを取得する.
        /// </summary>
        public static IDmsController Instance
        {
            get
            {
                // The object is created on first access and then reused. The constructor is
                // private, so this getter is the only place an instance comes from.
                if (instance == null)
                {
                    instance = new PxDmsManager();
                }
                return instance;
            }
        }

        /// <summary>
        /// DMSが起動しているかどうか
        /// </summary>
        public bool IsRunning
        {
            get
            {
                // No state is kept here; the answer comes from Dmserver each time it is read.
                return Dmserver.HasStarted;
            }
        }

        /// <summary>
        /// DMSを起動する
        /// </summary>
        /// <param name="proxy">プロキシ情報</param>
        /// <param name="friendlyName">friendlyName</param>
        /// <param name="isDefaultAccessPermit">デフォルトアクセスの承認 true 承認する/false 承認しない</param>
        /// <param name="isPrivateUse">ファイル公開状態 true 公開する/false 公開しない</param>
        /// <param name="deviceDescPort">ポート番号</param>
        /// <param name="httpdPort">ポート番号</param>
        /// <param name="dtcpipPort">ポート番号</param>
        /// <param name="nicIpAddr">NICIPアドレス</param>
        /// <param name="maxConn">最大接続数</param>
        public void Start(Proxy proxy, string friendlyName, bool isDefaultAccessPermit, bool isPrivateUse, int deviceDescPort, int httpdPort, int dtcpipPort, int maxConn, string nicIpAddr = null)
        {
            // A null proxy appears in the message as "<null>"; otherwise its address and port are
            // shown.
            using (MethodInOutEx methodInOut = new MethodInOutEx("[149013] Dmserver.Start() proxy={0}, friendlyName={1}, nicIpAddr={2}",
                    (proxy == null) ? "<null>" : string.Format("[host={0}, port={1}]", proxy.Address, proxy.Port),
                    friendlyName,
                    nicIpAddr))
            {
                // A null or empty address selects the overload without an address. Both branches
                // pass the proxy through PxUtility.GetProxy.
                if (string.IsNullOrEmpty(nicIpAddr))
                {
                    Dmserver.Start(PxUtility.GetProxy(proxy), friendlyName,
                        isDefaultAccessPermit, isPrivateUse,
                        deviceDescPort, httpdPort, dtcpipPort, maxConn);
                }
                else
                {
                    // IPAddress.Parse throws FormatException on text that is not an IP address, so
                    // Dmserver.Start is not reached.
                    IPAddress nicIPAddress = IPAddress.Parse(nicIpAddr);
                    Dmserver.Start(PxUtility.GetProxy(proxy), friendlyName,
                        isDefaultAccessPermit, isPrivateUse,
                        nicIPAddress,
                        deviceDescPort, httpdPort, dtcpipPort, maxConn);
                }

                // Reached only when Dmserver.Start returns without throwing.
                methodInOut.Result("");
            }
        }

        /// <summary>
        /// DMSを停止する
        /// </summary>
        public void Stop()
        {
            using (MethodInOutEx methodInOut = new MethodInOutEx("[149013] Dmserver.Stop"))
            {
                Dmserver.Stop();
                // Reached only when Dmserver.Stop returns without throwing.
                methodInOut.Result("");
            }
        }
    }
}
