using System;
using PcmFormat = FM.IceLink.Pcm.Format;
using FM.IceLink.Sdp;
using FM.IceLink.Sdp.Rtp;

namespace FM.IceLink.Opus
{
	/// <summary>
	/// An Opus audio encoder.
	/// </summary>
	public class Encoder
		:
		AudioEncoder
	{
		private Native _Encoder;
		private EncoderConfig _CodecConfig;
		/// <summary>
		/// Set only from the remote SDP; FEC is never turned on while this is false.
		/// </summary>
		private bool _RemoteSupportsFec = false;
		private long _ReportsReceived = 0;
		private double _SmoothedFractionLoss = 0.0;
		private double _LastPercentLoss = 0.0;

		/// <summary>
		/// Gets the encoder config.
		/// </summary>
		public EncoderConfig CodecConfig { get { return _CodecConfig.DeepCopy(); } }

		/// <summary>
		/// Gets the label.
		/// </summary>
		public override string Label { get { return "Opus Encoder"; } }

		private int _UserSetBitrate = -1;
		/// <summary>
		/// Starts at 32 and is sent to each new native encoder before any MaxOutputBitrate update.
		/// </summary>
		private int _EncoderBitrate = 32;

		private int _CurrentClockRate = -1;
		private int _CurrentChannelCount = -1;
		private double _CurrentPacketTime = -1;

		/// <summary>
		/// Smoothing weight: each report keeps 75% of the old estimate and adds 25% of the new
		/// value.
		/// </summary>
		private double _PercentLossAlpha = 0.75;
		private double _PercentLossVariance = -1;

		/// <summary>
		/// A bitrate set by the user caps the base limit; a negative base limit means none, so the
		/// user value alone applies.
		/// </summary>
		public override int MaxOutputBitrate
		{
			get
			{
				int maxOutputBitrate = base.MaxOutputBitrate;
				if (_UserSetBitrate >= 0)
				{
					if (maxOutputBitrate >= 0)
					{
						return MathAssistant.Min(_UserSetBitrate, maxOutputBitrate);
					}
					else
					{
						return _UserSetBitrate;
					}
				}
				return maxOutputBitrate;
			}
		}
		/// <summary>
		/// Creates a new instance.
		/// </summary>
		public Encoder ()
			: this (Format.DefaultConfig)
		{
		}

		/// <summary>
		/// Creates a new instance.
		/// </summary>
		/// <param name="config">The config.</param>
		public Encoder (AudioConfig config)
			: base (new PcmFormat (config), new Format (config))
		{
			_CodecConfig = new EncoderConfig();
		}

		/// <summary>
		/// Creates a new instance.
		/// </summary>
		/// <param name="input">The input.</param>
		public Encoder (IAudioOutput input)
			: this (input.Config)
		{
			AddInput (input);
		}
		
		/// <summary>
		/// Gets or sets the quality (i.e. complexity).
		/// </summary>
		public double Quality
		{
			get
			{
				// Complexity 0 to 10 maps to Quality 0.0 to 1.0, so 7 reads as 0.7.
				return _CodecConfig.Complexity / 10.0;
			}
			set
			{
				EncoderConfig encCfg = CodecConfig;
				// Input is clamped to 0 to 1 and truncated, so 0.55 becomes complexity 5.
				double val = value < 0.0 ? 0.0 : (value > 1.0 ? 1.0 : value);
				encCfg.Complexity = (int)(val * 10.0);
				// With no native encoder the copy is stored and used when the encoder is created.
				if (_Encoder != null)
				{
					SetCodecConfig(encCfg);
				}
				else
				{
					_CodecConfig = encCfg;
				}
			}
		}

		/// <summary>
		/// Gets or sets the bitrate.
		/// </summary>
		public int Bitrate
		{
			get
			{
				return _EncoderBitrate;
			}
			set
			{
				// With no native encoder it is also stored as the encoder bitrate so a new native
				// encoder starts with it; MaxOutputBitrate then caps it by the base limit.
				_UserSetBitrate = value;
				if (_Encoder == null)
				{
					_EncoderBitrate = _UserSetBitrate;
				}
			}
		}

		/// <summary>
		/// Gets or sets the minimum percent loss at which to enable Forward Error Correction (FEC) in encoded Opus stream
		/// </summary>
		public int PercentLossToTriggerFEC
		{
			get
			{
				return _CodecConfig.PacketLossPercent;
			}
			set
			{
				EncoderConfig encCfg = CodecConfig;
				encCfg.PacketLossPercent = value;
				if (_Encoder != null)
				{
					SetCodecConfig(encCfg);
				}
				else
				{
					_CodecConfig = encCfg;
				}
			}
		}

		/// <summary>
		/// Gets or sets whether Forward Error Correction (FEC) should never be activated regardless of loss statistics.
		/// </summary>
		public Boolean DisableFec { get; set; }

		/// <summary>
		/// Sets the codec config.
		/// </summary>
		/// <param name="config">The codec configuration.</param>
		public int SetCodecConfig (EncoderConfig config)
		{
			// With no native encoder the result stays 0, so the config is stored and used when the
			// encoder is created.
			int finalResult = 0;
			if (_Encoder != null)
			{
				int result = _Encoder.SetEncoderConfig(config.GetNativeConfig());
				finalResult = result;
			}
			if (finalResult == 0)
			{
				// The config is stored only when the native call succeeds, so a rejected config
				// leaves the old one in place.
				_CodecConfig = config.DeepCopy();
			}
			return finalResult;
		}

		/// <summary>
		/// Processes the SDP media description.
		/// </summary>
		/// <param name="mediaDescription">The media description to process.</param>
		/// <param name="isOffer">Whether the media description is an offer.</param>
		/// <param name="isLocalDescription">Whether the media description is local.</param>
		protected override Error DoProcessSdpMediaDescription (MediaDescription mediaDescription, bool isOffer, bool isLocalDescription)
		{
			MapAttribute opusMap = mediaDescription.GetRtpMapAttribute(OutputFormat.Name, OutputFormat.ClockRate, OutputFormat.Parameters);
			if (opusMap != null)
			{
				FormatParametersAttribute opusFmtp = opusMap.RelatedFormatParametersAttribute;

				if (!isLocalDescription && opusFmtp != null)
				{
					string useInbandFecStr;
					// Only a parsable integer changes the flag; values above 0 mean the remote can
					// decode FEC.
					if (opusFmtp.TryGetFormatSpecificParameter("useinbandfec", out useInbandFecStr))
					{
						int useInbandFec = 0;
						if (ParseAssistant.TryParseIntegerValue(useInbandFecStr, out useInbandFec))
						{
							_RemoteSupportsFec = useInbandFec > 0;
						}
					}
				}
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
			AudioBuffer outputBuffer = Encode(inputBuffer, OutputFormat, frame.Duration, _RemoteSupportsFec);
			if (outputBuffer != null)
			{
				frame.AddBuffer(outputBuffer);
				RaiseFrame(frame);
				outputBuffer.DataBuffer.Free();
			}
		}
		
		private AudioBuffer Encode (AudioBuffer buffer, AudioFormat outputFormat, double bufferDuration, bool enableFec)
		{
			// A change in frame duration needs a new native encoder, because the packet time is
			// fixed at creation.
			if (_Encoder == null || bufferDuration != _CurrentPacketTime)
			{
				//Create native encoder
				if (_Encoder != null)
				{
					_Encoder.Destroy();
				}
				_CurrentClockRate = buffer.Format.ClockRate;
				_CurrentChannelCount = buffer.Format.ChannelCount;
				_CurrentPacketTime = bufferDuration;
				Log.Debug("(Re)creating new Opus native encoder.");
				_Encoder = new Native(true, _CurrentClockRate, _CurrentChannelCount, _CurrentPacketTime);
				// FEC follows remote support on each rebuild unless DisableFec is set, overriding
				// any FEC state set earlier by loss reports.
				EncoderConfig enCfg = CodecConfig;
				enCfg.ForwardErrorCorrection = enableFec && !DisableFec;
				SetCodecConfig(enCfg);
				_Encoder.Bitrate = _EncoderBitrate;
			}
			//Update bitrate if needed...
			int bitrateNow = MaxOutputBitrate;
			// Zero or negative means no limit, so the bitrate is kept as is.
			if (bitrateNow > 0 && bitrateNow != _EncoderBitrate)
			{
				Log.Debug("Changing Opus encoder bitrate from " + _EncoderBitrate.ToString() + " to " + bitrateNow.ToString());
				_Encoder.Bitrate = bitrateNow;
				_EncoderBitrate = bitrateNow;
			}

			//Call native encode
			AudioBuffer encodedFrame = _Encoder.Encode(buffer, outputFormat);
			if (encodedFrame != null)
			{
				encodedFrame.DataBuffer.LittleEndian = outputFormat.LittleEndian;
				return encodedFrame;
			}
			return null;
		}

		/// <summary>
		/// Destroys the instance.
		/// </summary>
		protected override void DoDestroy()
		{
			if(_Encoder != null)
			{
				_Encoder.Destroy();
				_Encoder = null;
			}
		}

		/// <summary>
		/// Processes control frames from the remote peer.
		/// </summary>
		/// <param name="controlFrames">The control frames.</param>
		protected override void DoProcessControlFrames(MediaControlFrame[] controlFrames)
		{
			if (_Encoder != null) { 
				//Used to adjust encoder settings based on various feedback reports
				EncoderConfig config = CodecConfig;
				bool settingsChanged = false;
				foreach (MediaControlFrame frame in controlFrames)
				{
					if (frame is ReportControlFrame)
					{
						_ReportsReceived++;
						foreach (ReportBlock report in ((ReportControlFrame)frame).ReportBlocks)
						{
							// Adjust using RR statistics

							// Update variance
							_PercentLossVariance = MathAssistant.Abs (report.PercentLost - _LastPercentLoss);

							// Update smoothed percent loss
							_SmoothedFractionLoss = _PercentLossAlpha * _SmoothedFractionLoss + (1.0 - _PercentLossAlpha) * _PercentLossVariance;

							// Set packet loss percent in wrapper, this will be selective FEC redundancy
							config.PacketLossPercent = (int)(_SmoothedFractionLoss * 100);

							// FEC is only ever turned on here, never off, and only when the remote
							// supports it and DisableFec is not set.
							if (!DisableFec && !config.ForwardErrorCorrection &&
									_RemoteSupportsFec &&
									(_SmoothedFractionLoss * 100 >= PercentLossToTriggerFEC))
							{
								// Loss high enough to trigger FEC
								Log.Debug("Activating FEC for outbound Opus audio stream.");
								config.ForwardErrorCorrection = true;
								settingsChanged = true;
							}
						}
					}
				}
				// PacketLossPercent changes are applied only when FEC also switches on in the same
				// batch.
				if (settingsChanged)
				{
					SetCodecConfig(config);
				}
			}
			base.DoProcessControlFrames(controlFrames);
		}
	}
}
