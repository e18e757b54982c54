/*
 * Static WPF image helpers that scale a bitmap by factors or to a target pixel size, decode image
 * bytes into a bitmap, and encode a bitmap to JPEG bytes. Returned bitmaps are frozen
 * WriteableBitmap copies, so they can be used from other threads.
 */
using System;
using System.Linq;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.IO;
using System.Runtime.CompilerServices;

namespace Obrinix.Presentation.ComDef
{
    public class ThumbnailConverter
    {
        /// <summary>
        /// Suffix for file names written by BitmapThumbnailCreater, shared by all callers and
        /// incremented on each call.
        /// </summary>
        private static int bmpCount = 0;
        /// <summary>
        /// Applies a ScaleTransform through TransformedBitmap, then copies the result into a frozen
        /// WriteableBitmap. A 200x100 source with factors 0.5 and 0.5 yields 100x50, and a null
        /// source returns null.
        /// </summary>
        public static BitmapSource BitmapSourceConverter(BitmapSource source, double scaleX, double scaleY)
        {
            if (source == null)
            {
                return null; ;
            }
            TransformedBitmap tb = new TransformedBitmap();
            tb.BeginInit();
            tb.Source = source;
            TransformGroup group = new TransformGroup();
            ScaleTransform scaleTransform = new ScaleTransform(scaleX, scaleY);
            group.Children.Add(scaleTransform);
            tb.Transform = group;
            tb.EndInit();
            WriteableBitmap writer = new WriteableBitmap(tb);
            writer.Freeze();
            tb = null;
            scaleTransform = null;
            group = null;
            source = null;
            return (writer);
        }

        public static BitmapSource BitmapSourceConverter(BitmapSource source, int decodeW, int decodeH)
        {
            if (source == null)
            {
                return null;
            }
            BitmapFrame bf = BitmapFrame.Create(source);

            if(bf == null)
            {
                return null;
            }
            // Factors are target over source pixels, computed per axis. A 400x300 source decoded
            // to 100x100 gets 0.25 and about 0.333, so the aspect ratio is kept only when the
            // targets keep it.
            double scaleX = (double)decodeW / bf.PixelWidth;
            double scaleY = (double)decodeH / bf.PixelHeight;
            bf = null;
            return (BitmapSourceConverter(source, scaleX, scaleY));
        }

        [Obsolete]
        public static void BitmapThumbnailCreater(BitmapSource source,string outputPath)
        {
            // Creates or overwrites outputPath followed by the counter and .BMP, such as
            // thumb0.BMP, then increments the counter.
            using (FileStream fs = new FileStream(outputPath + bmpCount.ToString() + ".BMP", FileMode.Create))
            {
                BmpBitmapEncoder e = new BmpBitmapEncoder();
                BitmapFrame bf = BitmapFrame.Create(source);
                e.Frames.Add(bf);
                bf = null;
                e = null;
                bmpCount++;
            }
        }

        public static BitmapSource BitmapSourceCreate(byte[] imageData)
        {
            if ((imageData == null) || (imageData.Length == 0))
            {
                return null;
            }
            using (MemoryStream memstream = new MemoryStream(imageData))
            {
                // Only the first frame is used. Building the WriteableBitmap copies its pixels
                // while the stream is still open, so the returned bitmap does not depend on the
                // disposed stream.
                BitmapDecoder decoder = BitmapDecoder.Create(memstream, BitmapCreateOptions.None, BitmapCacheOption.Default);
                WriteableBitmap writableBmp = new WriteableBitmap(decoder.Frames[0]);
                writableBmp.Freeze();
                return (writableBmp);
            }
        }

        public static byte[] BitmapEncodeConvertr(BitmapSource source)
        {
            if (source == null)
            {
                return null;
            }
            using (MemoryStream stream = new MemoryStream())
            {
                // Encodes a single frame as JPEG with the encoder's default settings and returns
                // the stream's bytes.
                JpegBitmapEncoder encoder = new JpegBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(source));
                encoder.Save(stream);
                byte[] buf = stream.ToArray();
                source = null;
                return buf;
            }
           
        }

    }
}
