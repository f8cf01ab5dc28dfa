// Stand-in for the video SDK's video media types (FM.IceLink VideoFormat, VideoBuffer, VideoFrame,
// IVideoOutput, VideoEncoder, VideoDecoder), the VP8/VP9 formats and keyframe checks the VPX part (FM.IceLink Vpx) leaves
// out (Vp8/Vp9 Format and Utility), and the base of the Vpx native wrapper (FM.IceLink.Native).
// Video encoding itself is the Vpx part's and needs the vendor's native libvpxfm, which no registry serves: nothing here
// loads it; the Vpx part's own DllImports do, when a Vpx encoder or decoder is created.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace FM.IceLink
{
    public class VideoFormat : IMediaFormat<VideoFormat>
    {
        public const string I420Name = "I420";
        public const string Vp8Name = "VP8";
        public const string Vp9Name = "VP9";
        public const string H264Name = "H264";

        public VideoFormat(string name, int clockRate, bool isPacketized)
        {
            Name = name;
            ClockRate = clockRate;
            IsPacketized = isPacketized;
        }

        public VideoFormat(string name)
            : this(name, 90000, false)
        {
        }

        /// <summary>Raw planar YUV 4:2:0.</summary>
        public static VideoFormat I420
        {
            get { return new VideoFormat(I420Name, 90000, false); }
        }

        public string Name { get; private set; }

        public int ClockRate { get; private set; }

        public bool IsPacketized { get; set; }

        /// <summary>Same name (ignoring case) and clock rate, and same IsPacketized unless ignoreIsPacketized.</summary>
        public bool IsEquivalent(VideoFormat format, bool ignoreIsPacketized)
        {
            return format != null
                && string.Equals(Name, format.Name, StringComparison.OrdinalIgnoreCase)
                && ClockRate == format.ClockRate
                && (ignoreIsPacketized || IsPacketized == format.IsPacketized);
        }

        public bool IsEquivalent(VideoFormat format)
        {
            return IsEquivalent(format, false);
        }

        public override string ToString()
        {
            return Name + "/" + ClockRate;
        }
    }

    public class VideoBuffer : IMediaBuffer<VideoFormat>
    {
        public VideoBuffer(int width, int height, DataBuffer dataBuffer, VideoFormat format)
            : this(width, height, new[] { dataBuffer }, format)
        {
        }

        public VideoBuffer(int width, int height, DataBuffer[] dataBuffers, VideoFormat format)
        {
            Width = width;
            Height = height;
            DataBuffers = dataBuffers ?? new DataBuffer[0];
            Format = format;
            Strides = DefaultStrides(width, DataBuffers.Length, format);
        }

        private static int[] DefaultStrides(int width, int planes, VideoFormat format)
        {
            var strides = new int[Math.Max(planes, 1)];
            if (format != null && string.Equals(format.Name, VideoFormat.I420Name, StringComparison.OrdinalIgnoreCase))
            {
                for (var i = 0; i < strides.Length; i++)
                {
                    strides[i] = i == 0 ? width : (width + 1) / 2;
                }
            }
            return strides;
        }

        public int Width { get; set; }

        public int Height { get; set; }

        /// <summary>One buffer per plane (I420: Y, U, V), or one for an encoded frame.</summary>
        public DataBuffer[] DataBuffers { get; set; }

        /// <summary>The first data buffer.</summary>
        public DataBuffer DataBuffer
        {
            get { return DataBuffers.Length == 0 ? null : DataBuffers[0]; }
            set { DataBuffers = new[] { value }; }
        }

        /// <summary>Bytes per row of each plane.</summary>
        public int[] Strides { get; set; }

        public VideoFormat Format { get; set; }

        public long SequenceNumber { get; set; }

        public void Free()
        {
            foreach (var dataBuffer in DataBuffers)
            {
                if (dataBuffer != null)
                {
                    dataBuffer.Free();
                }
            }
        }
    }

    public class VideoFrame : MediaFrame<VideoBuffer, VideoFormat>
    {
        public VideoFrame()
        {
        }

        public VideoFrame(VideoBuffer buffer)
        {
            if (buffer != null)
            {
                _Buffers.Add(buffer);
            }
        }

        public VideoFrame Clone()
        {
            var clone = new VideoFrame();
            clone.Timestamp = Timestamp;
            foreach (var buffer in Buffers)
            {
                clone._Buffers.Add(buffer);
            }
            return clone;
        }
    }

    /// <summary>Something that raises video frames: a pipe's input.</summary>
    public interface IVideoOutput : IMediaOutput<VideoFrame>
    {
        VideoFormat OutputFormat { get; }
    }

    public abstract class VideoPipe : MediaPipe<VideoFrame, VideoBuffer, VideoFormat, IVideoOutput>, IVideoOutput
    {
        protected VideoPipe(VideoFormat inputFormat, VideoFormat outputFormat)
            : base(inputFormat, outputFormat)
        {
        }
    }

    public abstract class VideoEncoder : VideoPipe
    {
        private bool _ForceKeyFrame;

        protected VideoEncoder(VideoFormat inputFormat, VideoFormat outputFormat)
            : base(inputFormat, outputFormat)
        {
        }

        /// <summary>Whether the next frame is encoded as a keyframe.</summary>
        public virtual bool ForceKeyFrame
        {
            get { return _ForceKeyFrame; }
            set { _ForceKeyFrame = value; }
        }

        /// <summary>A picture loss indication from the receiver forces a keyframe; other control frames go on to the inputs.</summary>
        protected override void DoProcessControlFrames(MediaControlFrame[] controlFrames)
        {
            foreach (var controlFrame in controlFrames)
            {
                if (controlFrame is PliControlFrame)
                {
                    ForceKeyFrame = true;
                }
            }
            base.DoProcessControlFrames(controlFrames);
        }
    }

    public abstract class VideoDecoder : VideoPipe
    {
        private bool _WaitingForKeyFrame = true;

        protected VideoDecoder(VideoFormat inputFormat, VideoFormat outputFormat)
            : base(inputFormat, outputFormat)
        {
        }

        protected abstract bool IsKeyFrame(DataBuffer dataBuffer);

        /// <summary>Set by the base DoProcessFrame: true while the decoder waits for a keyframe and this frame is not one.</summary>
        protected bool DelayDecode { get; set; }

        /// <summary>
        /// Holds decoding back until the first keyframe: until then each frame that is not one sets DelayDecode and
        /// asks the sender for a keyframe.
        /// </summary>
        protected override void DoProcessFrame(VideoFrame frame, VideoBuffer inputBuffer)
        {
            if (_WaitingForKeyFrame)
            {
                if (inputBuffer != null && inputBuffer.DataBuffer != null && IsKeyFrame(inputBuffer.DataBuffer))
                {
                    _WaitingForKeyFrame = false;
                    DelayDecode = false;
                }
                else
                {
                    DelayDecode = true;
                    SendPli("Decoder is waiting for a keyframe.");
                }
            }
            else
            {
                DelayDecode = false;
            }
        }

        /// <summary>Sends a picture loss indication (asks for a keyframe) towards the sender.</summary>
        protected void SendPli(string reason)
        {
            Log.Debug(string.Format("{0}: sending PLI. {1}", Label, reason));
            RaiseControlFrames(new MediaControlFrame[] { new PliControlFrame(reason) });
        }
    }

    /// <summary>
    /// Base of a native codec wrapper (FM.IceLink.Vpx.Native). The callbacks are handed to the native library: it asks
    /// AllocCallback for each output block (a pinned managed array; the address is returned), and the wrapper takes
    /// the block back with PullBuffer (unpinned, as a DataBuffer). ReleaseCallback unpins a block the library drops.
    /// The log callbacks take UTF-8 text.
    /// </summary>
    public abstract class Native
    {
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        protected delegate IntPtr AllocCallbackDelegate(int size);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        protected delegate void ReleaseCallbackDelegate(IntPtr buffer);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        protected delegate void ErrorLogCallbackDelegate([MarshalAs(UnmanagedType.LPUTF8Str)] string message);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        protected delegate void DebugLogCallbackDelegate([MarshalAs(UnmanagedType.LPUTF8Str)] string message);

        private static readonly object _PinnedLock = new object();
        private static readonly Dictionary<IntPtr, GCHandle> _Pinned = new Dictionary<IntPtr, GCHandle>();

        // Static fields keep the delegates alive for as long as native code may call them.
        protected static readonly AllocCallbackDelegate AllocCallback = Alloc;
        protected static readonly ReleaseCallbackDelegate ReleaseCallback = Release;
        protected static readonly ErrorLogCallbackDelegate ErrorLogCallback = message => Log.Error(message);
        protected static readonly DebugLogCallbackDelegate DebugLogCallback = message => Log.Debug(message);

        private static IntPtr Alloc(int size)
        {
            var data = new byte[Math.Max(size, 1)];
            var handle = GCHandle.Alloc(data, GCHandleType.Pinned);
            var address = handle.AddrOfPinnedObject();
            lock (_PinnedLock)
            {
                _Pinned[address] = handle;
            }
            return address;
        }

        private static void Release(IntPtr buffer)
        {
            GCHandle handle;
            lock (_PinnedLock)
            {
                if (!_Pinned.TryGetValue(buffer, out handle))
                {
                    return;
                }
                _Pinned.Remove(buffer);
            }
            handle.Free();
        }

        /// <summary>The block AllocCallback handed out at this address, unpinned; null for an unknown address.</summary>
        protected DataBuffer PullBuffer(IntPtr buffer)
        {
            GCHandle handle;
            lock (_PinnedLock)
            {
                if (!_Pinned.TryGetValue(buffer, out handle))
                {
                    return null;
                }
                _Pinned.Remove(buffer);
            }
            var data = (byte[])handle.Target;
            handle.Free();
            return DataBuffer.Wrap(data);
        }
    }
}

namespace FM.IceLink.Vp8
{
    public class Format : VideoFormat
    {
        public Format()
            : base(Vp8Name, 90000, true)
        {
        }
    }

    public static class Utility
    {
        /// <summary>VP8: bit 0 of the frame tag's first byte is 0 for a keyframe (RFC 6386 9.1).</summary>
        public static bool IsKeyFrame(DataBuffer buffer)
        {
            if (buffer == null || buffer.Length < 1)
            {
                return false;
            }
            return (buffer.Data[buffer.Index] & 0x01) == 0;
        }
    }
}

namespace FM.IceLink.Vp9
{
    public class Format : VideoFormat
    {
        public Format()
            : base(Vp9Name, 90000, true)
        {
        }
    }

    public static class Utility
    {
        /// <summary>
        /// VP9: reads the uncompressed header: frame_marker (2 bits, 0b10), profile (2 bits, plus a reserved zero bit
        /// for profile 3), show_existing_frame (1 bit; such a frame is no keyframe), then frame_type (0 = keyframe).
        /// </summary>
        public static bool IsKeyFrame(DataBuffer buffer)
        {
            if (buffer == null || buffer.Length < 1)
            {
                return false;
            }
            var bit = 0;
            Func<int> readBit = () =>
            {
                var byteIndex = bit / 8;
                if (byteIndex >= buffer.Length)
                {
                    return -1;
                }
                var value = (buffer.Data[buffer.Index + byteIndex] >> (7 - bit % 8)) & 1;
                bit++;
                return value;
            };
            var marker = (readBit() << 1) | readBit();
            if (marker != 2)
            {
                return false;
            }
            var profileLow = readBit();
            var profileHigh = readBit();
            var profile = (profileHigh << 1) | profileLow;
            if (profile == 3 && readBit() != 0)
            {
                return false;
            }
            var showExistingFrame = readBit();
            if (showExistingFrame != 0)
            {
                return false;
            }
            return readBit() == 0;
        }
    }
}
