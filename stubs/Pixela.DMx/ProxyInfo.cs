// Stand-in for the vendor device SDK (Pixela.DMx), which can't be had: the proxy the SDK's HTTP requests go through.
namespace Pixela.DMx
{
    /// <summary>Protocol of a proxy (named by the callers' usings; HTTP is the only one used).</summary>
    public enum ProtocolType
    {
        Http,
    }

    public class ProxyInfo
    {
        public string Address { get; set; }
        public int Port { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }

        /// <summary>The proxy as a System.Net proxy, or null for none.</summary>
        internal System.Net.IWebProxy ToWebProxy()
        {
            if (string.IsNullOrEmpty(this.Address))
            {
                return null;
            }
            var proxy = new System.Net.WebProxy(this.Address, this.Port);
            if (this.UserName != null)
            {
                proxy.Credentials = new System.Net.NetworkCredential(this.UserName, this.Password);
            }
            return proxy;
        }
    }
}
