using System.IO;
using System.Windows.Media.Imaging;

namespace Obrinix.Data.DeviceManagement
{
    /// <summary>
    /// Thumbnails of titles in local storage: the SDK hands them over as image streams, so Decode
    /// buffers the stream and DecodeBitmapImage re-encodes the picture as JPEG bytes.
    /// </summary>
    internal sealed class LocalThumbnailDecoder : ILocalThumbnailDecoder
    {
        public Stream Decode(Stream s)
        {
            var ms = new MemoryStream();
            if (s.CanSeek) s.Position = 0;
            s.CopyTo(ms);
            ms.Position = 0;
            return ms;
        }

        public byte[] DecodeBitmapImage(Stream s)
        {
            var frame = BitmapFrame.Create(s, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            var encoder = new JpegBitmapEncoder();
            encoder.Frames.Add(frame);
            using (var output = new MemoryStream())
            {
                encoder.Save(output);
                return output.ToArray();
            }
        }
    }
}
