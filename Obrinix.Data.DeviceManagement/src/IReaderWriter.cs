using System.IO;

namespace Obrinix.Data.DeviceManagement
{
    /// <summary>
    /// ストリームの読み書きインターフェイス。
    /// </summary>
    internal interface IReaderWriter
    {
        /// <summary>
        /// 指定したパスにストリームの内容を書き込む。
        /// </summary>
        /// <param name="path">書き込み先のパス。</param>
        /// <param name="mem">書き込むストリーム。</param>
        void Write(string path, MemoryStream mem);

        /// <summary>
        /// 指定したパスから読み込む。
        /// </summary>
        /// <param name="path">読み込み元のパス。</param>
        /// <returns>読み込んだストリーム。</returns>
        MemoryStream Read(string path);
    }
}
