// Stand-in for what the Opus part (FM.IceLink.Opus) leaves out: its format (FM.IceLink.Opus.Format) and the native
// layer under its Encoder/Decoder (Opus.Native, NativeEncoderConfig), which in the SDK wraps the vendor's libopus
// build. Here Native runs the served Concentus package (managed Opus): the codes of NativeEncoderConfig are
// libopus's own (application 2048/2049/2051, bandwidth 1101-1105, signal 3001/3002, frame duration 5000-5010,
// auto -1000) and are handed to Concentus as they are. Bitrate is in kbps. PCM is 16-bit, read in the input
// DataBuffer's byte order and written in the output format's.
using System;
using Concentus;
using Concentus.Enums;

namespace FM.IceLink.Opus
{
    /// <summary>Opus, packetized, written "opus/48000/2" in SDP whatever the channel count.</summary>
    public class Format : AudioFormat
    {
        public const string OpusName = "opus";

        public Format()
            : this(DefaultConfig)
        {
        }

        public Format(AudioConfig config)
            : base(OpusName, config)
        {
            IsPacketized = true;
            Parameters = "2";
        }

        /// <summary>48 kHz stereo.</summary>
        public static AudioConfig DefaultConfig
        {
            get { return new AudioConfig(48000, 2); }
        }
    }

    /// <summary>
    /// The encoder settings as libopus codes. Defaults: VoIP, voice, frame duration from the input and full band at
    /// most, as EncoderConfig's typed defaults say; libopus's own for the rest: bandwidth auto (within the maximum; a
    /// forced full band keeps Opus above about 16 kbps, so lower bitrate caps would not hold), channels auto, DTX off,
    /// complexity 10, FEC off, VBR on, constrained VBR on, prediction on. PacketLossPercent starts at 5, not libopus's
    /// 0, because its Encoder reads it back as the loss percent that switches FEC on (PercentLossToTriggerFEC): 0
    /// would switch it on at any loss report, even one of 0 %.
    /// </summary>
    public class NativeEncoderConfig
    {
        public int Application = 2048;
        public int ForceChannels = -1000;
        public int MaxBandwidth = 1105;
        public int Bandwidth = -1000;
        public int Dtx = 0;
        public int Complexity = 10;
        public int ForwardErrorCorrection = 0;
        public int PacketLossPercent = 5;
        public int IsVbr = 1;
        public int UseConstrainedVBR = 1;
        public int Signal = 3001;
        public int ExpertFrameDuration = 5000;
        public int IsPredictionDisabled = 0;

        public NativeEncoderConfig DeepCopy()
        {
            return (NativeEncoderConfig)MemberwiseClone();
        }

        public override string ToString()
        {
            return string.Format("app={0} channels={1} maxbw={2} bw={3} dtx={4} complexity={5} fec={6} loss={7} vbr={8} cvbr={9} signal={10} framedur={11} nopred={12}",
                Application, ForceChannels, MaxBandwidth, Bandwidth, Dtx, Complexity, ForwardErrorCorrection, PacketLossPercent, IsVbr, UseConstrainedVBR, Signal, ExpertFrameDuration, IsPredictionDisabled);
        }
    }

    /// <summary>One Opus encoder or decoder (Concentus).</summary>
    public class Native
    {
        /// <summary>libopus's OPUS_BAD_ARG, returned by SetEncoderConfig for a setting out of range.</summary>
        public const int BadArgument = -1;

        private const int MaxPacketBytes = 4000;

        private readonly object _Lock = new object();
        private IOpusEncoder _Encoder;
        private IOpusDecoder _Decoder;
        private int _Bitrate = -1;
        private int _LastPacketSamples;

        /// <summary>Raised with every new instance (a hook for tests: FM.IceLink.Opus's Encoder/Decoder keep theirs private).</summary>
        public static event Action<Native> OnCreate;

        /// <param name="isEncoder">Encoder or decoder.</param>
        /// <param name="clockRate">8000, 12000, 16000, 24000 or 48000.</param>
        /// <param name="channelCount">1 or 2.</param>
        /// <param name="packetTime">Frame length in ms, used for concealed and FEC-recovered frames.</param>
        public Native(bool isEncoder, int clockRate, int channelCount, double packetTime)
        {
            IsEncoder = isEncoder;
            ClockRate = clockRate;
            ChannelCount = channelCount;
            PacketTime = packetTime;
            if (isEncoder)
            {
                _Encoder = OpusCodecFactory.CreateEncoder(clockRate, channelCount, OpusApplication.OPUS_APPLICATION_VOIP, null);
                EncoderConfig = new NativeEncoderConfig();
                ApplyEncoderConfig(EncoderConfig);
            }
            else
            {
                _Decoder = OpusCodecFactory.CreateDecoder(clockRate, channelCount, null);
            }
            var handler = OnCreate;
            if (handler != null)
            {
                handler(this);
            }
        }

        public bool IsEncoder { get; private set; }

        public int ClockRate { get; private set; }

        public int ChannelCount { get; private set; }

        public double PacketTime { get; private set; }

        /// <summary>Samples per channel in one packet time.</summary>
        public int FrameSize
        {
            get { return (int)(ClockRate * PacketTime / 1000.0); }
        }

        public bool IsDestroyed { get; private set; }

        /// <summary>The Concentus encoder (null for a decoder).</summary>
        public IOpusEncoder OpusEncoder { get { return _Encoder; } }

        /// <summary>The Concentus decoder (null for an encoder).</summary>
        public IOpusDecoder OpusDecoder { get { return _Decoder; } }

        /// <summary>The settings last applied (a copy; null for a decoder).</summary>
        public NativeEncoderConfig EncoderConfig { get; private set; }

        /// <summary>Target bitrate in kbps (-1 until set: Opus picks one). Concentus gets it in bps, held within 6-510 kbps.</summary>
        public int Bitrate
        {
            get { return _Bitrate; }
            set
            {
                lock (_Lock)
                {
                    _Bitrate = value;
                    if (_Encoder != null)
                    {
                        _Encoder.Bitrate = Math.Max(6, Math.Min(510, value)) * 1000;
                    }
                }
            }
        }

        /// <summary>Applies every setting; 0 on success, BadArgument (nothing changed) when one is out of range.</summary>
        public int SetEncoderConfig(NativeEncoderConfig config)
        {
            if (_Encoder == null || config == null)
            {
                return BadArgument;
            }
            if (!IsValid(config))
            {
                Log.Error("Opus encoder settings rejected: " + config);
                return BadArgument;
            }
            lock (_Lock)
            {
                try
                {
                    ApplyEncoderConfig(config);
                }
                catch (Exception ex)
                {
                    Log.Error("Opus encoder settings rejected: " + config, ex);
                    return BadArgument;
                }
                EncoderConfig = config.DeepCopy();
            }
            return 0;
        }

        private static bool IsValid(NativeEncoderConfig c)
        {
            return (c.Application == 2048 || c.Application == 2049 || c.Application == 2051)
                && (c.ForceChannels == -1000 || c.ForceChannels == 1 || c.ForceChannels == 2)
                && (c.MaxBandwidth >= 1101 && c.MaxBandwidth <= 1105)
                && (c.Bandwidth == -1000 || (c.Bandwidth >= 1101 && c.Bandwidth <= 1105))
                && (c.Complexity >= 0 && c.Complexity <= 10)
                && (c.PacketLossPercent >= 0 && c.PacketLossPercent <= 100)
                && (c.Signal == -1000 || c.Signal == 3001 || c.Signal == 3002)
                && ((c.ExpertFrameDuration >= 5000 && c.ExpertFrameDuration <= 5006) || c.ExpertFrameDuration == 5010);
        }

        private void ApplyEncoderConfig(NativeEncoderConfig c)
        {
            // libopus refuses a new application once it has encoded, so it is set only when it changes.
            if ((int)_Encoder.Application != c.Application)
            {
                _Encoder.Application = (OpusApplication)c.Application;
            }
            _Encoder.ForceChannels = c.ForceChannels;
            _Encoder.MaxBandwidth = (OpusBandwidth)c.MaxBandwidth;
            _Encoder.Bandwidth = (OpusBandwidth)c.Bandwidth;
            _Encoder.UseDTX = c.Dtx != 0;
            _Encoder.Complexity = c.Complexity;
            _Encoder.UseInbandFEC = c.ForwardErrorCorrection != 0;
            _Encoder.PacketLossPercent = c.PacketLossPercent;
            _Encoder.UseVBR = c.IsVbr != 0;
            _Encoder.UseConstrainedVBR = c.UseConstrainedVBR != 0;
            _Encoder.SignalType = (OpusSignal)c.Signal;
            _Encoder.ExpertFrameDuration = (OpusFramesize)c.ExpertFrameDuration;
            _Encoder.PredictionDisabled = c.IsPredictionDisabled != 0;
        }

        /// <summary>Encodes one frame of 16-bit PCM (2.5 to 60 ms) to one Opus packet in outputFormat; null on failure.</summary>
        public AudioBuffer Encode(AudioBuffer buffer, AudioFormat outputFormat)
        {
            if (_Encoder == null || IsDestroyed || buffer == null || buffer.DataBuffer == null)
            {
                return null;
            }
            var input = buffer.DataBuffer;
            var samplesPerChannel = input.Length / 2 / ChannelCount;
            var pcm = new short[samplesPerChannel * ChannelCount];
            for (var i = 0; i < pcm.Length; i++)
            {
                pcm[i] = input.Read16Signed(i * 2);
            }
            var packet = new byte[MaxPacketBytes];
            int length;
            try
            {
                lock (_Lock)
                {
                    length = _Encoder.Encode(pcm, samplesPerChannel, packet, packet.Length);
                }
            }
            catch (Exception ex)
            {
                Log.Error(string.Format("Opus encode of {0} samples per channel at {1} Hz failed.", samplesPerChannel, ClockRate), ex);
                return null;
            }
            if (length <= 0)
            {
                return null;
            }
            var dataBuffer = DataBuffer.Wrap(packet, 0, length);
            dataBuffer.LittleEndian = outputFormat.LittleEndian;
            return new AudioBuffer(dataBuffer, outputFormat);
        }

        /// <summary>
        /// Decodes to 16-bit PCM in outputFormat. A null buffer conceals one lost frame (PLC); fec=true rebuilds the
        /// frame before this packet from the packet's FEC data (PLC when it carries none). Concealed and rebuilt frames
        /// last as long as the last packet decoded (PacketTime before the first). Null on failure.
        /// </summary>
        public AudioBuffer Decode(AudioBuffer buffer, AudioFormat outputFormat, bool fec)
        {
            if (_Decoder == null || IsDestroyed)
            {
                return null;
            }
            var lostFrameSize = _LastPacketSamples > 0 ? _LastPacketSamples : FrameSize;
            short[] pcm;
            int samplesPerChannel;
            try
            {
                lock (_Lock)
                {
                    if (buffer == null || buffer.DataBuffer == null || buffer.DataBuffer.Length == 0)
                    {
                        pcm = new short[lostFrameSize * ChannelCount];
                        samplesPerChannel = _Decoder.Decode(ReadOnlySpan<byte>.Empty, pcm, lostFrameSize, false);
                    }
                    else
                    {
                        var data = new ReadOnlySpan<byte>(buffer.DataBuffer.Data, buffer.DataBuffer.Index, buffer.DataBuffer.Length);
                        if (fec)
                        {
                            pcm = new short[lostFrameSize * ChannelCount];
                            samplesPerChannel = _Decoder.Decode(data, pcm, lostFrameSize, true);
                        }
                        else
                        {
                            var maxFrameSize = ClockRate * 120 / 1000;
                            pcm = new short[maxFrameSize * ChannelCount];
                            samplesPerChannel = _Decoder.Decode(data, pcm, maxFrameSize, false);
                            if (samplesPerChannel > 0)
                            {
                                _LastPacketSamples = samplesPerChannel;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(fec ? "Opus FEC decode failed." : (buffer == null ? "Opus PLC decode failed." : "Opus decode failed."), ex);
                return null;
            }
            if (samplesPerChannel <= 0)
            {
                return null;
            }
            var dataBuffer = DataBuffer.Allocate(samplesPerChannel * ChannelCount * 2);
            dataBuffer.LittleEndian = outputFormat.LittleEndian;
            for (var i = 0; i < samplesPerChannel * ChannelCount; i++)
            {
                dataBuffer.Write16(pcm[i], i * 2);
            }
            return new AudioBuffer(dataBuffer, outputFormat);
        }

        public void Destroy()
        {
            lock (_Lock)
            {
                if (IsDestroyed)
                {
                    return;
                }
                IsDestroyed = true;
                var encoder = _Encoder as IDisposable;
                if (encoder != null)
                {
                    encoder.Dispose();
                }
                var decoder = _Decoder as IDisposable;
                if (decoder != null)
                {
                    decoder.Dispose();
                }
            }
        }
    }
}
