using System.IO;

namespace Obrinix.Data.DeviceManagement
{
    /// <summary>
    /// Two steps: ParseThumbnailData pulls JPEG bytes from BDR thumbnail data, and that result is
    /// normally passed to CreateBitmapSource.
    /// </summary>
    public interface IThumbnailDecoder
    {
        /// <summary>
        /// サムネイルをデコードする。
        /// </summary>
        /// <param name="s">デコード対象のBDR用サムネイルバイナリストリーム。</param>
        /// <returns>JPEGイメージが格納されたバイト配列。</returns>
        byte[] ParseThumbnailData(MemoryStream s);

        /// <summary>
        /// デコードしたサムネイルイメージファイルを作成する。
        /// </summary>
        /// <param name="rawImage">JPEGイメージが格納されたバイト列。通常ParseThumbnailDataが返却した値。</param>
        /// <returns>サムネイルイメージのビットマップソース。</returns>
        byte[] CreateBitmapSource(byte[] rawImage);
    }
}
