// Stand-in for the video SDK's DataBuffer (FM.IceLink): a window (Index, Length) onto a managed byte
// array, with the byte order used for 16-bit values. Free() only marks the buffer: the memory is managed,
// so data a handler kept after a frame was raised stays readable.
using System;

namespace FM.IceLink
{
    public class DataBuffer
    {
        public DataBuffer(byte[] data, int index, int length)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            if (index < 0 || length < 0 || index + length > data.Length)
            {
                throw new ArgumentOutOfRangeException("length", "Index and length must lie within the data.");
            }
            Data = data;
            Index = index;
            Length = length;
            LittleEndian = true;
        }

        /// <summary>The whole array.</summary>
        public static DataBuffer Wrap(byte[] data)
        {
            return new DataBuffer(data, 0, data.Length);
        }

        public static DataBuffer Wrap(byte[] data, int index, int length)
        {
            return new DataBuffer(data, index, length);
        }

        public static DataBuffer Wrap(byte[] data, bool littleEndian)
        {
            return new DataBuffer(data, 0, data.Length) { LittleEndian = littleEndian };
        }

        /// <summary>A zero-filled buffer of this length.</summary>
        public static DataBuffer Allocate(int length)
        {
            return new DataBuffer(new byte[length], 0, length);
        }

        public byte[] Data { get; private set; }

        public int Index { get; private set; }

        public int Length { get; private set; }

        /// <summary>Byte order of 16-bit values read and written through this buffer. True unless set (PCM is little-endian).</summary>
        public bool LittleEndian { get; set; }

        /// <summary>True once Free was called.</summary>
        public bool IsFreed { get; private set; }

        /// <summary>A window onto the same array, offset from this buffer's Index; keeps the byte order.</summary>
        public DataBuffer Subset(int offset, int length)
        {
            if (offset < 0 || length < 0 || offset + length > Length)
            {
                throw new ArgumentOutOfRangeException("length", "The subset must lie within the buffer.");
            }
            return new DataBuffer(Data, Index + offset, length) { LittleEndian = LittleEndian };
        }

        public DataBuffer Subset(int offset)
        {
            return Subset(offset, Length - offset);
        }

        /// <summary>A copy of the bytes in the window.</summary>
        public byte[] ToArray()
        {
            var copy = new byte[Length];
            Buffer.BlockCopy(Data, Index, copy, 0, Length);
            return copy;
        }

        public byte Read8(int offset)
        {
            return Data[Index + offset];
        }

        /// <summary>The signed 16-bit value at this offset, in this buffer's byte order.</summary>
        public short Read16Signed(int offset)
        {
            var b0 = Data[Index + offset];
            var b1 = Data[Index + offset + 1];
            return LittleEndian ? (short)(b0 | (b1 << 8)) : (short)((b0 << 8) | b1);
        }

        public void Write16(short value, int offset)
        {
            if (LittleEndian)
            {
                Data[Index + offset] = (byte)value;
                Data[Index + offset + 1] = (byte)(value >> 8);
            }
            else
            {
                Data[Index + offset] = (byte)(value >> 8);
                Data[Index + offset + 1] = (byte)value;
            }
        }

        /// <summary>Hands the buffer back. The memory is managed, so this only marks it.</summary>
        public void Free()
        {
            IsFreed = true;
        }
    }
}
