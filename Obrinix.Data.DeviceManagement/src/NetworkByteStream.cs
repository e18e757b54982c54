using System.IO;

namespace Obrinix.Data.DeviceManagement
{
    /// <summary>
    /// Reads and writes big-endian (network byte order) integers on a stream. A read past the end
    /// throws EndOfStreamException.
    /// </summary>
    internal sealed class NetworkByteStream
    {
        public NetworkByteStream(Stream s)
        {
            this.Stream = s;
        }

        public Stream Stream { get; private set; }

        public byte ReadUint8()
        {
            int b = Stream.ReadByte();
            if (b < 0) throw new EndOfStreamException();
            return (byte)b;
        }

        public ushort ReadUInt16()
        {
            return (ushort)(ReadUint8() << 8 | ReadUint8());
        }

        public uint ReadUInt32()
        {
            return (uint)ReadUInt16() << 16 | ReadUInt16();
        }

        public void WriteUInt16(ushort value)
        {
            Stream.WriteByte((byte)(value >> 8));
            Stream.WriteByte((byte)value);
        }
    }
}
