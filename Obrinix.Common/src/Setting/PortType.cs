namespace Obrinix.Common.Setting
{
    /// <summary>
    /// Port Number
    /// </summary>
    public class PortType
    {
        /// <summary>
        /// WebAPI ポート番号
        /// </summary>
        public const string WebApi = "64210";

        /// <summary>
        /// NVR non-UPnP ポート番号
        /// </summary>
        public const string NvrNonUpnp = "64220";

        /// <summary>
        /// NVR UPnP ポート番号
        /// </summary>
        public const string NvrUpnp = "64230";
    }

    /// <summary>
    /// Content-Type
    /// </summary>
    public class ContentType
    {
        /// <summary>
        /// x-www-form-urlencoded
        /// </summary>
        public const string AppUrlEncoded = "application/x-www-form-urlencoded";

        /// <summary>
        /// application/binary
        /// </summary>
        public const string AppBinary = "application/binary";
    }
}
