// Stand-in for the vendor device SDK (Pixela.DMx), which can't be had: the exception types its callers catch.
using System;

namespace Pixela.DMx
{
    /// <summary>An error inside the SDK; the message carries the SDK's error code ("DMX_Err:0x2." ...).</summary>
    public class DMxInternalException : Exception
    {
        public DMxInternalException(string message) : base(message) { }
        public DMxInternalException(string message, Exception inner) : base(message, inner) { }
    }

    /// <summary>The key/licence server refused or could not be reached.</summary>
    public class KeyServerException : Exception
    {
        public KeyServerException(KeyServerErrorType errorType, string message) : base(message) { this.ErrorType = errorType; }
        public KeyServerErrorType ErrorType { get; private set; }
    }

    /// <summary>A UPnP action answered with a SOAP fault.</summary>
    public class UPnPException : Exception
    {
        public UPnPException(int upnpErrorCode, string message) : base(message) { this.UPnPErrorCode = upnpErrorCode; }
        public int UPnPErrorCode { get; private set; }
    }

    /// <summary>An HTTP request answered with an error status.</summary>
    public class HttpException : Exception
    {
        public HttpException(int httpStatus, string message) : base(message) { this.HttpStatus = httpStatus; }
        public int HttpStatus { get; private set; }
    }

    /// <summary>A device could not be talked to.</summary>
    public class CommunicationException : Exception
    {
        public CommunicationException(string message) : base(message) { }
        public CommunicationException(string message, Exception inner) : base(message, inner) { }
    }

    /// <summary>The device's server could not be connected to.</summary>
    public class ServerConnectException : CommunicationException
    {
        public ServerConnectException(string message, Exception inner) : base(message, inner) { }
    }

    /// <summary>The device's server answered, but not as expected.</summary>
    public class ServerResponseException : CommunicationException
    {
        public ServerResponseException(string message) : base(message) { }
    }

    /// <summary>The renderer refused a control request.</summary>
    public class DmcontrolException : Exception
    {
        public DmcontrolException(string message) : base(message) { }
    }

    /// <summary>A protected transfer was asked over an open wireless LAN.</summary>
    public class NonSecureWlanException : Exception
    {
        public NonSecureWlanException(string message) : base(message) { }
    }

    /// <summary>The TTL driver needed by protected transfer is missing.</summary>
    public class DtcpIpTtlDriverException : Exception
    {
        public DtcpIpTtlDriverException(string message) : base(message) { }
    }

    /// <summary>The peer of a protected transfer is too far away (TTL check).</summary>
    public class DtcpIpTtlException : Exception
    {
        public DtcpIpTtlException(string message) : base(message) { }
    }
}
