/*
 * Exposes the shared PxDeviceFinder instance as an IPxDeviceFinder through a static property, so
 * callers see only the interface.
 */
using System.Diagnostics.Contracts;
using Obrinix.Common;


namespace Obrinix.Data.Agent
{
    public static class PxDeviceFinderFactory
    {
        
        [ContractVerification(false)]
        public static IPxDeviceFinder DeviceFinder
        {
            get
            {
                return PxDeviceFinder.Instance;
            }
        }
    }
}
