/*
 * Holds the current proxy settings and exposes its address, port, name and password as read-only
 * strings. A shared instance is created when the type is first used. SetProxy refreshes the
 * settings from ProxyUtil.GetIEProxy, and the four properties always read from whichever Proxy is
 * current.
 */
namespace Obrinix.Business.Environment
{
    using Obrinix.Common;
    using Obrinix.Common.Utility;

    public class NetworkEnvironmentService : INetworkEnvironmentService
    {
        /// <summary>
        /// IE普Windows協鴨のシのグローバル陛準株珊
        /// </summary>
        private static INetworkEnvironmentService instance = new NetworkEnvironmentService();

        public NetworkEnvironmentService()
        {
            // Starts with a default Proxy so the four properties can be read before SetProxy is
            // called.
            this.Proxy = new Proxy();
        }

        public static INetworkEnvironmentService Instance
        {
            get { return instance; }
        }

        public string Address
        {
            get
            {
                return this.Proxy.Address;
            }
        }

        public string Port
        {
            get
            {
                return this.Proxy.Port;
            }
        }

        public string Name
        {
            get
            {
                return this.Proxy.Name;
            }
        }

        public string Password
        {
            get
            {
                return this.Proxy.Password;
            }
        }

        /// <summary>
        /// 歌秀⇧
        /// ----
        ///  if this.Proxy == null then empty Proxy(Proxy.Address, Proxy.Port == string.Empty) else Windows協鴨
        /// </summary>
        public Proxy Proxy { get; private set; }

        /// <summary>
        /// Windows協鴨の協鴨協溺潤藩屶塀<br />
        /// 赤・芝Windows協鴨爺籠勦
        /// </summary>
        public void SetProxy()
        {
            using (MethodInOut io = new MethodInOut("[NetworkEnvironmentService] SetProxy()"))
            {
                // A null result is replaced below by a Proxy built from four empty strings. After
                // this call Proxy is never null, and the logged host and port are then empty.
                Proxy proxy = ProxyUtil.GetIEProxy();

                // IW
                if (proxy != null)
                    this.Proxy = proxy;
                else
                    this.Proxy = new Proxy(string.Empty, string.Empty, string.Empty, string.Empty);

                io.Result(string.Format("host={0}, port={1}", this.Proxy.Address, this.Proxy.Port));
            }
        }
    }
}
