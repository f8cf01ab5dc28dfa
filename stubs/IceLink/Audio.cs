// Stand-in for the video SDK's audio media types (FM.IceLink AudioConfig, AudioFormat, AudioBuffer,
// AudioFrame, IAudioOutput, AudioEncoder, AudioDecoder, and Pcm.Format). The encoder and decoder bases run for
// real: ProcessFrame picks the frame's buffer in the pipe's input format and hands it to DoProcessFrame;
// RaiseFrame hands the frame to the pipes chained after it and to OnRaiseFrame handlers.
using System;
using System.Collections.Generic;

namespace FM.IceLink
{
    public class AudioConfig
    {
        public AudioConfig(int clockRate, int channelCount)
        {
            ClockRate = clockRate;
            ChannelCount = channelCount;
        }

        public int ClockRate { get; private set; }

        public int ChannelCount { get; private set; }

        public override bool Equals(object obj)
        {
            var other = obj as AudioConfig;
            return other != null && other.ClockRate == ClockRate && other.ChannelCount == ChannelCount;
        }

        public override int GetHashCode()
        {
            return ClockRate * 31 + ChannelCount;
        }

        public override string ToString()
        {
            return ClockRate + "/" + ChannelCount;
        }
    }

    public class AudioFormat : IMediaFormat<AudioFormat>
    {
        private string _Parameters;
        private bool _ParametersSet;

        public AudioFormat(string name, int clockRate, int channelCount)
        {
            Name = name;
            ClockRate = clockRate;
            ChannelCount = channelCount;
            LittleEndian = true;
        }

        public AudioFormat(string name, AudioConfig config)
            : this(name, config.ClockRate, config.ChannelCount)
        {
        }

        /// <summary>Encoding name as in SDP rtpmap ("opus", "PCM").</summary>
        public string Name { get; private set; }

        public int ClockRate { get; private set; }

        public int ChannelCount { get; private set; }

        /// <summary>Encoding parameters of the SDP rtpmap: the channel count when above one, unless set.</summary>
        public string Parameters
        {
            get { return _ParametersSet ? _Parameters : (ChannelCount > 1 ? ChannelCount.ToString() : null); }
            set { _Parameters = value; _ParametersSet = true; }
        }

        /// <summary>Whether buffers of this format are packets for RTP (encoded), rather than raw samples.</summary>
        public bool IsPacketized { get; set; }

        /// <summary>Byte order of the 16-bit samples of raw formats.</summary>
        public bool LittleEndian { get; set; }

        public AudioConfig Config
        {
            get { return new AudioConfig(ClockRate, ChannelCount); }
        }

        /// <summary>Same name (ignoring case), clock rate and channel count, and same IsPacketized unless ignoreIsPacketized.</summary>
        public bool IsEquivalent(AudioFormat format, bool ignoreIsPacketized)
        {
            if (format == null)
            {
                return false;
            }
            return string.Equals(Name, format.Name, StringComparison.OrdinalIgnoreCase)
                && ClockRate == format.ClockRate
                && ChannelCount == format.ChannelCount
                && (ignoreIsPacketized || IsPacketized == format.IsPacketized);
        }

        public bool IsEquivalent(AudioFormat format)
        {
            return IsEquivalent(format, false);
        }

        public override string ToString()
        {
            return Name + "/" + ClockRate + "/" + ChannelCount + (IsPacketized ? " (packetized)" : "");
        }
    }

    public class AudioBuffer : IMediaBuffer<AudioFormat>
    {
        public AudioBuffer(DataBuffer dataBuffer, AudioFormat format)
        {
            DataBuffer = dataBuffer;
            Format = format;
            SequenceNumber = -1;
        }

        public DataBuffer DataBuffer { get; set; }

        public AudioFormat Format { get; set; }

        /// <summary>RTP sequence number of a packetized buffer; -1 when none was given.</summary>
        public long SequenceNumber { get; set; }

        /// <summary>True for a frame made up by packet loss concealment.</summary>
        public bool GeneratedByPlc { get; set; }

        /// <summary>True for a frame rebuilt from the forward error correction data of the next packet.</summary>
        public bool RecoveredByFec { get; set; }

        /// <summary>Samples per channel of a raw 16-bit buffer.</summary>
        public int SampleCount
        {
            get
            {
                var channels = Format == null || Format.ChannelCount <= 0 ? 1 : Format.ChannelCount;
                return DataBuffer == null ? 0 : DataBuffer.Length / 2 / channels;
            }
        }

        public void Free()
        {
            if (DataBuffer != null)
            {
                DataBuffer.Free();
            }
        }
    }

    public class AudioFrame : MediaFrame<AudioBuffer, AudioFormat>
    {
        public AudioFrame()
        {
        }

        /// <param name="duration">Length in milliseconds.</param>
        public AudioFrame(double duration, AudioBuffer buffer)
        {
            Duration = duration;
            if (buffer != null)
            {
                _Buffers.Add(buffer);
            }
        }

        public AudioFrame(double duration, AudioBuffer[] buffers)
        {
            Duration = duration;
            if (buffers != null)
            {
                _Buffers.AddRange(buffers);
            }
        }

        /// <summary>Length in milliseconds.</summary>
        public double Duration { get; set; }

        /// <summary>The last buffer added (null when none).</summary>
        public AudioBuffer LastBuffer
        {
            get { lock (_Buffers) { return _Buffers.Count == 0 ? null : _Buffers[_Buffers.Count - 1]; } }
        }

        public bool RemoveBuffer(AudioBuffer buffer)
        {
            lock (_Buffers)
            {
                return _Buffers.Remove(buffer);
            }
        }

        /// <summary>A new frame with the same duration, timestamp and buffer list (the buffers themselves are shared).</summary>
        public AudioFrame Clone()
        {
            var clone = new AudioFrame(Duration, Buffers);
            clone.Timestamp = Timestamp;
            return clone;
        }
    }

    /// <summary>Something that raises audio frames: a pipe's input.</summary>
    public interface IAudioOutput : IMediaOutput<AudioFrame>
    {
        AudioConfig Config { get; }

        AudioFormat OutputFormat { get; }
    }

    public abstract class AudioPipe : MediaPipe<AudioFrame, AudioBuffer, AudioFormat, IAudioOutput>, IAudioOutput
    {
        protected AudioPipe(AudioFormat inputFormat, AudioFormat outputFormat)
            : base(inputFormat, outputFormat)
        {
        }

        /// <summary>The output format's config.</summary>
        public AudioConfig Config
        {
            get { return OutputFormat.Config; }
        }
    }

    public abstract class AudioEncoder : AudioPipe
    {
        private long _NextSequenceNumber;

        protected AudioEncoder(AudioFormat inputFormat, AudioFormat outputFormat)
            : base(inputFormat, outputFormat)
        {
        }

        /// <summary>Numbers the packets it outputs (what the RTP sender does), unless a number was given.</summary>
        internal override void PrepareRaise(AudioFrame frame)
        {
            foreach (var buffer in frame.Buffers)
            {
                if (buffer.SequenceNumber < 0 && buffer.Format != null && buffer.Format.IsPacketized && buffer.Format.IsEquivalent(OutputFormat, true))
                {
                    buffer.SequenceNumber = _NextSequenceNumber++;
                }
            }
        }
    }

    public abstract class AudioDecoder : AudioPipe
    {
        protected AudioDecoder(AudioFormat inputFormat, AudioFormat outputFormat)
            : base(inputFormat, outputFormat)
        {
        }

        /// <summary>Turns off the base class's own loss concealment (a decoder that conceals itself sets it).</summary>
        public bool DisablePlc { get; set; }
    }
}

namespace FM.IceLink.Pcm
{
    /// <summary>Raw 16-bit PCM.</summary>
    public class Format : AudioFormat
    {
        public Format(AudioConfig config)
            : base("PCM", config)
        {
            IsPacketized = false;
        }

        public Format(int clockRate, int channelCount)
            : this(new AudioConfig(clockRate, channelCount))
        {
        }
    }
}
