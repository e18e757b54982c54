// Stand-in for the vendor device SDK (Pixela.DMx), which can't be had: key downloads from the licence
// server. The stand-in has no licence server: every download is refused and no key is ever held.
using System;

namespace Pixela.DMx
{
    public enum KeyServerErrorType
    {
        UnknownError,
        Others,
        ServerConnectionFailure,
        ServerUnsuccessfulResponse,
        NetworkCommunicationFailed,
        InvalidAuthenticationInfo,
        EncryptedSizeExceedLimit,
        NotEnoughSpaceInKeyServer,
        InvalidTime,
        Clock,
        IllegalRequest,
        InvalidTransactionToken,
        TransactionTokenIsAlreadyUsed,
        TemporaryFileReadFailed,
        TemporaryFileWriteFailed,
        KeyContainerInitializationFailed,
        KeyContainerDataAccessFailed,
        KeyContainerServerGetCertFailed,
        OpenDRMKeyAgentInitializationFailed,
        OpenDRMKeyAgentServerGetCertFailed,
        NIAgentInterfaceError,
        HttpsCertificateVerificationFailed,
        CaApCertificateVerificationFailed,
        DlnaServerCertificateError,
        PkiCertificateError,
    }

    internal static class KeyServer
    {
        /// <summary>The refusal every key request gets.</summary>
        public static KeyServerException Refuse()
        {
            return new KeyServerException(KeyServerErrorType.ServerConnectionFailure, "The licence server refused the request.");
        }

        /// <summary>Starts a download that ends refused.</summary>
        public static IAsyncResult BeginRefused(AsyncCallback callback, object state, out IAsyncMonitor monitor)
        {
            return AsyncOperation.Start(op => { throw Refuse(); }, callback, state, out monitor);
        }
    }

    /// <summary>The key for protected network transfer.</summary>
    public static class DtcpIpKey
    {
        public static bool HasKey { get { return false; } }

        public static IAsyncResult BeginDownloadKey(ProxyInfo proxy, AsyncCallback callback, object state, out IAsyncMonitor monitor)
        {
            return KeyServer.BeginRefused(callback, state, out monitor);
        }

        public static void EndDownloadKey(IAsyncResult ar)
        {
            AsyncOperation.End(ar);
        }
    }

    /// <summary>The key for writing to protected storage media.</summary>
    public static class NsmKey
    {
        public static bool HasKey { get { return false; } }

        public static IAsyncResult BeginDownloadKey(ProxyInfo proxy, AsyncCallback callback, object state, out IAsyncMonitor monitor)
        {
            return KeyServer.BeginRefused(callback, state, out monitor);
        }

        public static void EndDownloadKey(IAsyncResult ar)
        {
            AsyncOperation.End(ar);
        }
    }

    public static class Diagnostics
    {
        /// <summary>Deletes what the SDK keeps: the registered devices.</summary>
        public static void ResetAllData(ProxyInfo proxy)
        {
            PeerInfo.Instance.ClearRegistered();
        }
    }
}
