using System.IO;

namespace Obrinix.Business.DeviceManagement
{
    /// <summary>
    /// URL の内容を読み出すクライアント
    /// </summary>
    internal interface IWebClient
    {
        /// <summary>
        /// URL を開いて内容のストリームを返す
        /// </summary>
        Stream Open(string url);
    }
}
