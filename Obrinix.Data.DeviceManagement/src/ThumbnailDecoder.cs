/*
 * Turns an encrypted thumbnail payload into image bytes in two steps. ParseThumbnailData decrypts
 * the payload with AES in CBC mode and expands the packed YCbCr samples into Bgr32 pixels, two
 * output pixels per four input bytes. CreateBitmapSource then wraps those pixels as a bitmap whose
 * size is inferred from the byte count, halves it and encodes it as JPEG.
 */
using System;
using System.IO;
using System.Linq;

namespace Obrinix.Data.DeviceManagement
{
    internal class ThumbnailDecoder : IThumbnailDecoder
    {
        /// <summary>
        /// A 1x1 Bgr32 bitmap built from four zero bytes.
        /// </summary>
        private static System.Windows.Media.Imaging.BitmapSource emptyBitmap = 
            System.Windows.Media.Imaging.BitmapSource.Create(1, 1, 96, 96, System.Windows.Media.PixelFormats.Bgr32, null, new Byte[4], 4);
        
        /// <summary>
        /// Any failure, including a payload that decrypts to nothing, is rethrown as
        /// FormatException with the original as inner exception.
        /// </summary>
        public byte[] ParseThumbnailData(MemoryStream s)
        {
            try
            {
                return ParseThumbnailData(s.ToArray());
            }
            catch (Exception e)
            {
                throw new FormatException("fail to decode thumbnail", e);
            }
        }
        
        public byte[] ParseThumbnailData(byte[] input)
        {
            // complete AES-RNA and YCbCr to RGB format

            //AES
            System.Security.Cryptography.AesCryptoServiceProvider aes = new System.Security.Cryptography.AesCryptoServiceProvider();
            aes.BlockSize = 128; //blockbitsize
            aes.KeySize = 128; //keysizebit
            aes.Mode = System.Security.Cryptography.CipherMode.CBC;
            aes.IV = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
            aes.Padding = System.Security.Cryptography.PaddingMode.Zeros;
            aes.Key = new byte[]{0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                                0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00};

            byte[] decryptStream = null;
            MemoryStream ms = null;
            System.Security.Cryptography.CryptoStream cs = null;
            try
            {
                ms = new MemoryStream();
                cs = new System.Security.Cryptography.CryptoStream(ms, aes.CreateDecryptor(),
                    System.Security.Cryptography.CryptoStreamMode.Write);
                //入力データをストリームに書き込む
                cs.Write(input, 0, input.Length);
                //復号する
                if (ms.Length == 0) { throw new FormatException(); }
                decryptStream = ms.ToArray();
            }
            finally
            {
                if (cs != null)
                {
                    // Disposing the CryptoStream also closes ms, so ms is cleared first to avoid a
                    // second dispose; ms is disposed directly only if the CryptoStream was never
                    // created.
                    ms = null;
                    cs.Dispose();
                }
                if (ms != null) { ms.Dispose(); }
            }

            //RNA YCbCr to RGB
            long n = decryptStream.Length;
            // Every 4 decrypted bytes (Cb, Y1, Cr, Y2) become two 4-byte pixels sharing one Cb/Cr
            // pair, so the output is twice the decrypted length. For example, 172800 decrypted
            // bytes give the 345600 bytes of a 360x240 image.
            byte[] outArray = new byte[n * 2];
            int m = 0;
            int h = 0;
            while (m < n)
            {
                double cb1 = (double)decryptStream[m + 0] - 128;
                double y1 = (double)decryptStream[m + 1];
                double cr1 = (double)decryptStream[m + 2] - 128;

                double y2 = (double)decryptStream[m + 3];

                // Full-range YCbCr to RGB: R = Y + 1.402 Cr, G = Y - 0.34414 Cb - 0.71414 Cr, B =
                // Y + 1.772 Cb, with Cb and Cr centred on 128 above.
                double cb2rp = y2 + 1.402 * cr1;
                double cb2qh = y2 - 0.34414 * cb1 - 0.71414 * cr1;
                double cb2lt = y2 + 1.772 * cb1;

                double cb1rp = y1 + 1.402 * cr1;
                double cb1qh = y1 - 0.34414 * cb1 - 0.71414 * cr1;
                double cb1lt = y1 + 1.772 * cb1;
                //YCbCr  BGRA
                outArray[h + 0] = Normalization(cb2lt);
                outArray[h + 1] = Normalization(cb2qh);
                outArray[h + 2] = Normalization(cb2rp);

                outArray[h + 3] = 0;

                outArray[h + 4] = Normalization(cb1lt);
                outArray[h + 5] = Normalization(cb1qh);
                outArray[h + 6] = Normalization(cb1rp);

                outArray[h + 7] = 0;

                m += 4;
                h += 8;
            }

            //解凍データ
            return outArray;
        }

        /// <summary>
        /// Only two sizes are recognised, from the byte count at 4 bytes per pixel: 345600 bytes is
        /// 360x240 and 230400 is 240x240; any other length throws FormatException. The image is
        /// scaled by half, so 360x240 becomes 180x120, and returned as JPEG file bytes.
        /// </summary>
        public byte[] CreateBitmapSource(byte[] rawImage)
        {
            int horizontal = 0;
            int vertical = 0;
            int length = rawImage.Length;
            if (length == 345600)
            {
                horizontal = 360;
                vertical = 240;
            }
            else if (length == 230400)
            {
                horizontal = 240;
                vertical = 240;
            }
            else
            {
                throw new FormatException(string.Format("array.length:{0}", length));
            }

            // The stride is the width times the 4 bytes of a Bgr32 pixel.
            System.Windows.Media.Imaging.BitmapSource bs =
                System.Windows.Media.Imaging.BitmapSource.Create(horizontal, vertical, 96, 96, System.Windows.Media.PixelFormats.Bgr32, null, rawImage, horizontal * 4);
            System.Windows.Media.Imaging.TransformedBitmap tbitmap = new System.Windows.Media.Imaging.TransformedBitmap();
            tbitmap.BeginInit();
            tbitmap.Source = bs;
            tbitmap.Transform = new System.Windows.Media.ScaleTransform(0.5, 0.5);
            tbitmap.EndInit();

            byte[] ret = null;
            using (MemoryStream stream = new MemoryStream())
            {
                System.Windows.Media.Imaging.JpegBitmapEncoder enc =
                    new System.Windows.Media.Imaging.JpegBitmapEncoder();
                enc.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(tbitmap));
                enc.Save(stream);
                ret = stream.ToArray();
            }
            bs = null;
            return ret;
        }

        /// <summary>
        /// Clamps to 0..255 and truncates the fraction: -3.2 gives 0, 300.7 gives 255 and 12.9
        /// gives 12.
        /// </summary>
        private static byte Normalization(double d)
        {
            if (d < 0) { return 0; }
            if (d > 255) { return 255; }
            return (byte)d;
        }
    }
}
