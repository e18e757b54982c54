/*
 * Starts and stops a media server on the given ports; IsRunning reports whether it runs.
 */
namespace Obrinix.Common.Net
{
    public interface IDmsController
    {
        void Start(Proxy proxy, string friendlyName, bool isDefaultAccessPermit, bool isPrivateUse, int deviceDescPort, int httpdPort, int dtcpipPort, int maxConn, string nicIpAddr = null);

        void Stop();
        bool IsRunning { get; }
    }
}
