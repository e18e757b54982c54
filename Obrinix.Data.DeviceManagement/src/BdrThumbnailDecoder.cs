/*
 * Decrypts thumbnail bytes with AES-128 in CBC mode, using zero padding and a fixed IV and key, by
 * writing them through a CryptoStream into a MemoryStream. The stream overload copies its buffer,
 * passes it to the array overload and rewraps any failure as a FormatException.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace Obrinix.Data.DeviceManagement
{
    internal class BdrThumbnailDecoder : IThumbnailDecoder
    {
        public byte[] ParseThumbnailData(MemoryStream s)
        {
            try
            {
                return ParseThumbnailData(s.ToArray());
            }
            catch (Exception ex)
            {
                throw new FormatException("fail to decode thumbnail", ex);
            }
        }

        public byte[] ParseThumbnailData(byte[] input)
        {
            byte[] result = null;
            var aes = new AesCryptoServiceProvider();
            aes.BlockSize = 128;
            aes.KeySize = 128;
            aes.Mode = CipherMode.CBC;
            aes.IV = new byte[] { 0x17, 0xE6, 0x30, 0x88, 0x48, 0xF3, 0x0F, 0xBB, 0x02, 0x3A, 0x2B, 0x60, 0xE2, 0xD7, 0xD3, 0x59 };
            aes.Padding = PaddingMode.Zeros;
            aes.Key = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

            MemoryStream ms = null;
            CryptoStream cs = null;

            try
            {
                ms = new MemoryStream();
                cs = new CryptoStream(ms, aes.CreateDecryptor(), CryptoStreamMode.Write);

                cs.Write(input, 0, input.Length);

                // A call that writes no output, such as one with zero-length input, is rejected;
                // from the stream overload it comes back wrapped in a second FormatException.
                if (ms.Length == 0)
                    throw new FormatException();

                result = ms.ToArray();
            }
            finally
            {
                if (cs != null)
                {
                    // Disposing the CryptoStream also closes the MemoryStream under it, so ms is
                    // cleared to avoid a second dispose. ms is disposed on its own only when the
                    // CryptoStream was never created.
                    ms = null;
                    cs.Dispose();
                }
                if (ms != null)
                    ms.Dispose();
            }

            return result;
        }

        public byte[] CreateBitmapSource(byte[] jpegData)
        {
            return jpegData;
        }
    }
}
