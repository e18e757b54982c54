/*
 * Pairs a record and a thumbnail id with that thumbnail's image.
 */
using System.Windows.Media.Imaging;

namespace Obrinix.Common
{
    public class Thumbnail
    {
        public Thumbnail(Record record, string thumbnailId, byte[] bitmapSource)
        {
            this.Record = record;
            this.thumbnailId = thumbnailId;
            this.BitmapSource = bitmapSource;
        }

        public Obrinix.Common.Record Record { get; private set; }

        public string thumbnailId { get; private set; }

        /// <summary>
        /// Holds the raw image bytes as they were given, not a decoded bitmap.
        /// </summary>
        public byte[] BitmapSource { get; private set; }
    }
}
