using System;
using System.IO;
using System.IO.Compression;

namespace Obrinix.Data.Extract
{
    /// <summary>
    /// Unpacks one zlib stream (2-byte header, deflate data, Adler-32) from the start of a stream
    /// that may hold more data behind it. GetTotalIn gives the number of bytes the zlib stream
    /// took, so the caller can move on to the next one.
    /// </summary>
    public sealed class CExtract : IDisposable
    {
        private int totalIn;

        public void ExtractStream(Stream input, out MemoryStream output)
        {
            int cmf = input.ReadByte();
            int flg = input.ReadByte();
            if (cmf < 0 || flg < 0 || (cmf & 0x0F) != 8 || ((cmf << 8) | flg) % 31 != 0)
            {
                throw new InvalidDataException("not a zlib stream");
            }

            output = new MemoryStream();
            var counting = new OneByteReader(input);
            using (var inflater = new DeflateStream(counting, CompressionMode.Decompress, true))
            {
                inflater.CopyTo(output);
            }

            // header + deflate data + Adler-32
            totalIn = 2 + counting.Count + 4;
            output.Position = 0;
        }

        public int GetTotalIn()
        {
            return totalIn;
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Hands the inflater one byte per read, so it never reads past the end of the deflate
        /// data and Count is the exact length of that data.
        /// </summary>
        private sealed class OneByteReader : Stream
        {
            private readonly Stream inner;

            public OneByteReader(Stream inner) { this.inner = inner; }

            public int Count { get; private set; }

            public override int Read(byte[] buffer, int offset, int count)
            {
                if (count == 0) return 0;
                int b = inner.ReadByte();
                if (b < 0) return 0;
                buffer[offset] = (byte)b;
                Count++;
                return 1;
            }

            public override bool CanRead { get { return true; } }
            public override bool CanSeek { get { return false; } }
            public override bool CanWrite { get { return false; } }
            public override long Length { get { throw new NotSupportedException(); } }
            public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
            public override void Flush() { }
            public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
            public override void SetLength(long value) { throw new NotSupportedException(); }
            public override void Write(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
        }
    }
}
