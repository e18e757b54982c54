// Stand-in for the vendor device SDK (Pixela.DMx), which can't be had: the PC's own media server. It is a
// device: the stand-in holds whether it was started and with what, and serves nothing.
using System.Net;

namespace Pixela.DMx
{
    public static class Dmserver
    {
        private static readonly object lockObj = new object();

        public static bool HasStarted { get; private set; }
        public static string FriendlyName { get; private set; }
        public static IPAddress NicAddress { get; private set; }

        public static void Start(ProxyInfo proxy, string friendlyName, bool isDefaultAccessPermit, bool isPrivateUse,
            int deviceDescPort, int httpdPort, int dtcpipPort, int maxConn)
        {
            Start(proxy, friendlyName, isDefaultAccessPermit, isPrivateUse, null, deviceDescPort, httpdPort, dtcpipPort, maxConn);
        }

        public static void Start(ProxyInfo proxy, string friendlyName, bool isDefaultAccessPermit, bool isPrivateUse, IPAddress nicAddress,
            int deviceDescPort, int httpdPort, int dtcpipPort, int maxConn)
        {
            lock (lockObj)
            {
                FriendlyName = friendlyName;
                NicAddress = nicAddress;
                HasStarted = true;
            }
        }

        public static void Stop()
        {
            lock (lockObj)
            {
                HasStarted = false;
            }
        }
    }
}
