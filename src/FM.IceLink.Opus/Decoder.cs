using System.Text;
using PcmFormat = FM.IceLink.Pcm.Format;
using FM.IceLink.Sdp;
using FM.IceLink.Sdp.Rtp;

namespace FM.IceLink.Opus
{
	/// <summary>
	/// An Opus audio decoder.
	/// </summary>
	public class Decoder
		:
		AudioDecoder
	{
		/// <summary>
		/// Created lazily from the first packet's clock rate and channel count, and freed in
		/// DoDestroy.
		/// </summary>
		private Native _Decoder;

		/// <summary>
		/// Gets the label.
		/// </summary>
		public override string Label { get { return "Opus Decoder"; } }

		/// <summary>
		/// Creates a new instance.
		/// </summary>
		public Decoder ()
			: this (new Format ().Config)
		{
		}
		/// <summary>
		/// -1 means no packet decoded yet; Decode uses it to treat the next packet as the first.
		/// </summary>
		private long _LastSequenceNumber = -1;
		private long _CurrentSequenceNumber = -1;
		private int _CurrentClockRate = -1;
		private int _CurrentChannelCount = -1;
		/// <summary>
		/// Starts at 20 ms and is replaced by the remote SDP ptime; it is read only when the native
		/// decoder is first built.
		/// </summary>
		private double _CurrentPacketTime = 20;

		/// <summary>
		/// Creates a new instance.
		/// </summary>
		/// <param name="config">The Media config.</param>
		public Decoder (AudioConfig config)
			: base (new Format (config), new PcmFormat (config))
		{
		}

		/// <summary>
		/// Creates a new instance.
		/// </summary>
		/// <param name="input">The input.</param>
		public Decoder (IAudioOutput input)
			: this (input.Config)
		{
			AddInput (input);
		}

		/// <summary>
		/// Returns one buffer per sequence step since the last packet: concealed frames, then one
		/// FEC frame, then the normal frame. For example a jump from 10 to 14 gives two PLC, one
		/// FEC and one normal buffer.
		/// </summary>
		private AudioBuffer[] Decode (AudioBuffer buffer, AudioFormat outputFormat)
		{
			if (buffer != null)
			{
				if (_Decoder == null)
				{
					_CurrentClockRate = buffer.Format.ClockRate;
					_CurrentChannelCount = buffer.Format.ChannelCount;
					// Built from the first buffer only; later changes in rate or channel count do
					// not rebuild it.
					_Decoder = new Native (false, _CurrentClockRate, _CurrentChannelCount, _CurrentPacketTime);

					// PLC is done here with the native decoder, so the base class concealment is
					// turned off to avoid filling the same gaps twice.
					DisablePlc = true;
				}
				if (_LastSequenceNumber == -1)
				{
					_LastSequenceNumber = _CurrentSequenceNumber;

					//First packet, decode normally
					return new AudioBuffer[] { DecodeNormal(buffer, outputFormat) };
				}

				int packetsToDecode = (int)(_CurrentSequenceNumber - _LastSequenceNumber);
				// Duplicate or late packets (sequence not above the last) produce no output and
				// leave the last sequence number unchanged.
				if (packetsToDecode <= 0)
				{
					return null;
				}

				AudioBuffer[] toRet = new AudioBuffer[packetsToDecode];
				// Updated before decoding so a later packet is measured from this one even if
				// decoding fails.
				_LastSequenceNumber = _CurrentSequenceNumber;
				// Only the gap right before this packet can be rebuilt, from the FEC data this
				// packet carries; older gaps need concealment.
				int numFecPackets = packetsToDecode - 1;
				if (numFecPackets > 0)
				{
					int numPLCPackets = numFecPackets - 1;
					if (numPLCPackets > 0)
					{
						if (Log.IsVerboseEnabled)
						{
							Log.Verbose(string.Format("Opus decoder is missing {0} packets. Forward error correction (FEC) and packet loss concealment (PLC) will be applied.",
								numFecPackets.ToString()));
						}
						// Concealed frames fill the earliest slots so output stays in time order
						// ahead of the FEC frame.
						for (int i = 0; i < numPLCPackets; i++)
						{
							toRet[i] =  DecodePLC(outputFormat);
						}
					}
					else
					{
						if (Log.IsVerboseEnabled)
						{
							Log.Verbose("Opus decoder is missing 1 packet. Forward error correction (FEC) will be applied.");
						}
					}
					AudioBuffer fecBuffer = DecodeFEC(buffer, outputFormat);
					// The FEC frame sits at index numFecPackets - 1, right before the normal frame
					// in the last slot.
					toRet[numFecPackets - 1] = fecBuffer;
				}
				toRet[toRet.Length - 1] = DecodeNormal(buffer, outputFormat);
				return toRet;
			}
			return null;
		}

		private AudioBuffer DecodePLC (AudioFormat outputFormat)
		{
			//Decode Packet Loss Concealment
			AudioBuffer plcBuffer = Decode (null, outputFormat, false);
			if (plcBuffer != null)
			{
				plcBuffer.GeneratedByPlc = true;
			}
			return plcBuffer;
		}

		private AudioBuffer DecodeFEC (AudioBuffer encodedFrame, AudioFormat outputFormat)
		{
			//Decode Forward Error Correction (FEC)
			AudioBuffer fecBuffer = Decode (encodedFrame, outputFormat, true);
			if (fecBuffer != null)
			{
				fecBuffer.RecoveredByFec = true;
			}
			return fecBuffer;
		}

		private AudioBuffer DecodeNormal (AudioBuffer encodedFrame, AudioFormat outputFormat)
		{
			//Decode normal packet
			return Decode (encodedFrame, outputFormat, false);
		}
		private AudioBuffer Decode (AudioBuffer encodedFrame, AudioFormat outputFormat, bool fec)
		{
			AudioBuffer buffer = _Decoder.Decode (encodedFrame, outputFormat, fec);
			if (buffer != null)
			{
				// The native output endianness is set to match the format the pipeline expects.
				buffer.DataBuffer.LittleEndian = outputFormat.LittleEndian;

				return buffer;
			}
			return null;
		}

		/// <summary>
		/// Processes the frame.
		/// </summary>
		/// <param name="frame">The frame to process.</param>
		/// <param name="inputBuffer">The input buffer.</param>
		protected override void DoProcessFrame (AudioFrame frame, AudioBuffer inputBuffer)
		{
			// The sequence number comes from the packetized Opus buffer in the frame, not from
			// inputBuffer, and the last match wins.
			foreach (var buffer in frame.Buffers)
			{
				if (buffer.Format.IsEquivalent(InputFormat, true) && buffer.Format.IsPacketized)
				{
					_CurrentSequenceNumber = buffer.SequenceNumber;
				}
			}

			AudioBuffer[] outputBuffers = Decode(inputBuffer, OutputFormat);

			if (outputBuffers != null)
			{
				foreach (var outputBuffer in outputBuffers) {
					if (outputBuffer != null) {
						AudioFrame outputFrame;
						// A single output reuses the frame; several outputs each need a clone so
						// each raised frame holds only its own buffer.
						if (outputBuffers.Length == 1)
						{
							//If we do not clone the frame, formats of output buffer will not be updated
							outputFrame = frame;
						}
						else
						{
							//for recovered packets, we need to clone so that correct formats are set
							outputFrame = frame.Clone ();
						}
						outputFrame.AddBuffer (outputBuffer);
						RaiseFrame (outputFrame);
					}
				}

				// Buffers are freed only after every frame is raised, so downstream handlers must
				// copy any data they keep.
				foreach (var outputBuffer in outputBuffers)
				{
					if (outputBuffer != null)
					{
						outputBuffer.DataBuffer.Free();
					}
				}
			}
		}

		/// <summary>
		/// Destroys the instance.
		/// </summary>
		protected override void DoDestroy ()
		{
			if (_Decoder != null)
			{
				_Decoder.Destroy ();
				_Decoder = null;
			}
		}

		/// <summary>
		/// Processes the SDP media description.
		/// </summary>
		/// <param name="mediaDescription">The media description to process.</param>
		/// <param name="isOffer">Whether the media description is an offer.</param>
		/// <param name="isLocalDescription">Whether the media description is local.</param>
		protected override Error DoProcessSdpMediaDescription (MediaDescription mediaDescription, bool isOffer, bool isLocalDescription)
		{
			MapAttribute opusMap = mediaDescription.GetRtpMapAttribute (InputFormat.Name, InputFormat.ClockRate, InputFormat.Parameters);
			if (opusMap != null)
			{
				FormatParametersAttribute opusFmtp = opusMap.RelatedFormatParametersAttribute;
				if (isLocalDescription)
				{
					if (opusFmtp == null)
					{
						opusFmtp = new FormatParametersAttribute (opusMap.PayloadType);
						opusMap.RelatedFormatParametersAttribute = opusFmtp;
					}
					// The local description always advertises that this side can decode in-band
					// FEC.
					opusFmtp.SetFormatSpecificParameter ("useinbandfec", "1");
				}
				else if (!isLocalDescription)
				{

					// minptime is parsed but not used below; 10 ms is the fallback when it is
					// absent or invalid.
					int minPacketTime = 10;
					if (opusFmtp != null)
					{
						string ptimeStr;
						if (opusFmtp.TryGetFormatSpecificParameter ("minptime", out ptimeStr))
						{
							if (!ParseAssistant.TryParseIntegerValue (ptimeStr, out minPacketTime))
							{
								minPacketTime = 10; //default
							}
						}
					}

					int packetTime = 20; //Default per spec
					PacketTimeAttribute packetTimeAttr = mediaDescription.GetPacketTimeAttribute ();
					if (packetTimeAttr != null)
					{
						packetTime = packetTimeAttr.PacketTime;
					}
					MaxPacketTimeAttribute maxPacketTimeAttr = mediaDescription.GetMaxPacketTimeAttribute ();
					if (maxPacketTimeAttr != null)
					{
						int maxPacketTime = maxPacketTimeAttr.MaxPacketTime;
						//not used for now
					}

					// Affects only a decoder not yet created; once built, the native decoder keeps
					// its packet time.
					_CurrentPacketTime = packetTime;
				}
			}
			return null;
		}
	}
}
