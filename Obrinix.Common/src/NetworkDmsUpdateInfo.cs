/*
 * Mutable holder for a network media server update: a source flag, a success flag and address
 * strings that start empty rather than null.
 */
namespace Obrinix.Common
{
    public class NetworkDmsUpdateInfo
    {
        public bool fromSdk;
        public bool succeeded;
        public string baseMacAddr = string.Empty;
        public string newMacAddr = string.Empty;
        public string connectedIpAddr = string.Empty;
    }
}
