using System;
using Obrinix.Business;

namespace Obrinix.Presentation.ComDef
{
    /// <summary>
    /// Starts and stops this PC's media server (through the business layer's DMS controller),
    /// under the PC's name, on the adapter the devices were found on.
    /// </summary>
    public class DMSServiceMgr
    {
        private static readonly DMSServiceMgr instance = new DMSServiceMgr();

        /// <summary>Ports 0: the media server picks free ones.</summary>
        private const int DeviceDescPort = 0;
        private const int HttpdPort = 0;
        private const int DtcpipPort = 0;
        private const int MaxConnections = 8;

        private DMSServiceMgr()
        {
        }

        public static DMSServiceMgr GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// True while the media server runs.
        /// </summary>
        public bool BIsStart
        {
            get { return BusinessFactoryGetter.Instance.DmsController.IsRunning; }
        }

        public void StartService()
        {
            NicIpAddress nic = ProgramInfoSaver.Instance.GetNicIpAddress();
            string nicIpAddr = (nic != null && !string.IsNullOrEmpty(nic.IpAddress)) ? nic.IpAddress : null;
            BusinessFactoryGetter.Instance.DmsController.Start(null, Environment.MachineName, true, false,
                DeviceDescPort, HttpdPort, DtcpipPort, MaxConnections, nicIpAddr);
        }

        public void StopDMSService()
        {
            BusinessFactoryGetter.Instance.DmsController.Stop();
        }
    }
}
