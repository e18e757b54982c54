using System.IO;

namespace Obrinix.Data.DeviceManagement
{
    /// <summary>
    /// ローカル用のサムネイルデコーダー。
    /// </summary>
    public interface ILocalThumbnailDecoder
    {
        /// <summary>
        /// 録画物に連動するサムネイルファイル（.idx）をデコードする。
        /// </summary>
        /// <param name="s">デコード対象のidxファイルのストリーム。</param>
        /// <returns>ビットマップイメージが格納されたストリーム。</returns>
        Stream Decode(Stream s);


        /// <summary>
        /// 録画物に連動するサムネイルファイル（.idx）をデコードする。
        /// </summary>
        /// <param name="s">デコード対象のidxファイルのストリーム。</param>
        /// <returns>ビットマップイメージか格納されたバイト</returns>
        byte[] DecodeBitmapImage(Stream s);
    }
}
