// Stand-in for the video SDK's media pipe base and RTCP control frames (FM.IceLink MediaPipe,
// MediaControlFrame, ReportControlFrame, ReportBlock, PliControlFrame). Pipes are chained: a pipe added as the
// input of another hands it every frame it raises; control frames travel the other way, from a pipe to its
// inputs. The generic MediaPipe and MediaFrame bases hold what the audio and video pipes and frames share.
using System;
using System.Collections.Generic;

namespace FM.IceLink
{
    /// <summary>What the audio and video encoders and decoders share.</summary>
    public abstract class MediaPipe
    {
        private readonly object _DestroyLock = new object();
        private int _MaxOutputBitrate = -1;

        protected MediaPipe()
        {
            Id = Guid.NewGuid().ToString("N");
        }

        public string Id { get; private set; }

        /// <summary>A human-readable name of the pipe.</summary>
        public abstract string Label { get; }

        /// <summary>Upper bound of the output bitrate in kbps; zero or negative means no bound (the default, -1).</summary>
        public virtual int MaxOutputBitrate
        {
            get { return _MaxOutputBitrate; }
            set { _MaxOutputBitrate = value; }
        }

        public bool IsDestroyed { get; private set; }

        /// <summary>Runs DoDestroy once; false when already destroyed.</summary>
        public bool Destroy()
        {
            lock (_DestroyLock)
            {
                if (IsDestroyed)
                {
                    return false;
                }
                IsDestroyed = true;
            }
            DoDestroy();
            return true;
        }

        protected virtual void DoDestroy()
        {
        }

        /// <summary>Lets the pipe read (remote) or amend (local) its part of a session description.</summary>
        public Error ProcessSdpMediaDescription(Sdp.MediaDescription mediaDescription, bool isOffer, bool isLocalDescription)
        {
            return DoProcessSdpMediaDescription(mediaDescription, isOffer, isLocalDescription);
        }

        protected virtual Error DoProcessSdpMediaDescription(Sdp.MediaDescription mediaDescription, bool isOffer, bool isLocalDescription)
        {
            return null;
        }

        /// <summary>Hands control frames (e.g. receiver reports from the remote peer) to the pipe.</summary>
        public void ProcessControlFrames(MediaControlFrame[] controlFrames)
        {
            if (IsDestroyed || controlFrames == null)
            {
                return;
            }
            DoProcessControlFrames(controlFrames);
        }

        /// <summary>By default passes the control frames on to this pipe's inputs.</summary>
        protected virtual void DoProcessControlFrames(MediaControlFrame[] controlFrames)
        {
            RaiseControlFrames(controlFrames);
        }

        /// <summary>Raised with control frames this pipe sends towards its inputs.</summary>
        public event Action1<MediaControlFrame[]> OnRaiseControlFrames;

        protected void RaiseControlFrames(MediaControlFrame[] controlFrames)
        {
            var handler = OnRaiseControlFrames;
            if (handler != null)
            {
                handler(controlFrames);
            }
        }
    }

    public abstract class MediaControlFrame
    {
    }

    /// <summary>An RTCP receiver report: one block per reported stream.</summary>
    public class ReportControlFrame : MediaControlFrame
    {
        public ReportControlFrame(params ReportBlock[] reportBlocks)
        {
            ReportBlocks = reportBlocks ?? new ReportBlock[0];
        }

        public ReportBlock[] ReportBlocks { get; set; }
    }

    public class ReportBlock
    {
        public ReportBlock()
        {
        }

        public ReportBlock(double percentLost)
        {
            PercentLost = percentLost;
        }

        /// <summary>Share of packets lost since the last report, as a fraction from 0.0 to 1.0 (RTCP "fraction lost" / 256); 0.05 is 5 %.</summary>
        public double PercentLost { get; set; }

        public long SynchronizationSource { get; set; }

        public long CumulativeNumberOfPacketsLost { get; set; }

        public long Jitter { get; set; }
    }

    /// <summary>A picture loss indication: asks the sender for a keyframe.</summary>
    public class PliControlFrame : MediaControlFrame
    {
        public PliControlFrame(string reason)
        {
            Reason = reason;
        }

        public string Reason { get; private set; }
    }

    /// <summary>Something that raises frames: a pipe's input.</summary>
    public interface IMediaOutput<TFrame>
    {
        event Action1<TFrame> OnRaiseFrame;
    }

    /// <summary>A media format: whether another is the same format.</summary>
    public interface IMediaFormat<TFormat>
    {
        bool IsEquivalent(TFormat format, bool ignoreIsPacketized);
    }

    /// <summary>Media data in a format.</summary>
    public interface IMediaBuffer<TFormat>
    {
        TFormat Format { get; }
    }

    /// <summary>What audio and video frames share: their media held in buffers, one a format.</summary>
    public abstract class MediaFrame<TBuffer, TFormat>
        where TBuffer : class, IMediaBuffer<TFormat>
        where TFormat : class, IMediaFormat<TFormat>
    {
        protected readonly List<TBuffer> _Buffers = new List<TBuffer>();

        /// <summary>RTP timestamp.</summary>
        public long Timestamp { get; set; }

        /// <summary>The buffers, one per format (a copy of the list).</summary>
        public TBuffer[] Buffers
        {
            get { lock (_Buffers) { return _Buffers.ToArray(); } }
        }

        /// <summary>Adds the buffer; one already held in an equivalent format is replaced.</summary>
        public void AddBuffer(TBuffer buffer)
        {
            if (buffer == null)
            {
                return;
            }
            lock (_Buffers)
            {
                for (var i = 0; i < _Buffers.Count; i++)
                {
                    if (_Buffers[i].Format != null && _Buffers[i].Format.IsEquivalent(buffer.Format, false))
                    {
                        _Buffers.RemoveAt(i);
                        break;
                    }
                }
                _Buffers.Add(buffer);
            }
        }

        /// <summary>The buffer in this format (an exact match first, else one that differs only in IsPacketized).</summary>
        public TBuffer GetBuffer(TFormat format)
        {
            lock (_Buffers)
            {
                foreach (var buffer in _Buffers)
                {
                    if (buffer.Format != null && buffer.Format.IsEquivalent(format, false))
                    {
                        return buffer;
                    }
                }
                foreach (var buffer in _Buffers)
                {
                    if (buffer.Format != null && buffer.Format.IsEquivalent(format, true))
                    {
                        return buffer;
                    }
                }
                return null;
            }
        }
    }

    /// <summary>What the audio and video pipes share: their inputs, and the frames they take in and raise.</summary>
    public abstract class MediaPipe<TFrame, TBuffer, TFormat, TOutput> : MediaPipe, IMediaOutput<TFrame>
        where TFrame : MediaFrame<TBuffer, TFormat>
        where TBuffer : class, IMediaBuffer<TFormat>
        where TFormat : class, IMediaFormat<TFormat>
        where TOutput : class, IMediaOutput<TFrame>
    {
        private readonly List<TOutput> _Inputs = new List<TOutput>();

        protected MediaPipe(TFormat inputFormat, TFormat outputFormat)
        {
            InputFormat = inputFormat;
            OutputFormat = outputFormat;
        }

        public TFormat InputFormat { get; private set; }

        public TFormat OutputFormat { get; private set; }

        /// <summary>Raised with every frame the pipe outputs (after the chained pipes got it).</summary>
        public event Action1<TFrame> OnRaiseFrame;

        public TOutput[] Inputs
        {
            get { lock (_Inputs) { return _Inputs.ToArray(); } }
        }

        /// <summary>Processes every frame the input raises, and sends this pipe's control frames to the input.</summary>
        public void AddInput(TOutput input)
        {
            if (input == null)
            {
                return;
            }
            lock (_Inputs)
            {
                if (_Inputs.Contains(input))
                {
                    return;
                }
                _Inputs.Add(input);
            }
            input.OnRaiseFrame += ProcessFrame;
            var inputPipe = input as MediaPipe;
            if (inputPipe != null)
            {
                OnRaiseControlFrames += inputPipe.ProcessControlFrames;
            }
        }

        public void RemoveInput(TOutput input)
        {
            lock (_Inputs)
            {
                if (!_Inputs.Remove(input))
                {
                    return;
                }
            }
            input.OnRaiseFrame -= ProcessFrame;
            var inputPipe = input as MediaPipe;
            if (inputPipe != null)
            {
                OnRaiseControlFrames -= inputPipe.ProcessControlFrames;
            }
        }

        /// <summary>Hands the frame's buffer in InputFormat to DoProcessFrame; a frame without one is skipped.</summary>
        public void ProcessFrame(TFrame frame)
        {
            if (IsDestroyed || frame == null)
            {
                return;
            }
            var inputBuffer = frame.GetBuffer(InputFormat);
            if (inputBuffer == null)
            {
                Log.Debug(string.Format("{0}: frame has no {1} buffer; skipped.", Label, InputFormat));
                return;
            }
            DoProcessFrame(frame, inputBuffer);
        }

        protected abstract void DoProcessFrame(TFrame frame, TBuffer inputBuffer);

        protected void RaiseFrame(TFrame frame)
        {
            PrepareRaise(frame);
            var handler = OnRaiseFrame;
            if (handler != null)
            {
                handler(frame);
            }
        }

        internal virtual void PrepareRaise(TFrame frame)
        {
        }
    }
}
