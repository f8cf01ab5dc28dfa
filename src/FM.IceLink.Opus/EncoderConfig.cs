namespace FM.IceLink.Opus
{
	/// <summary>
	/// Holds Opus-specific encoder configuration.
	/// </summary>
	public sealed class EncoderConfig
	{
		/// <summary>
		/// Gets the native auto/default value.
		/// </summary>
		public static int Auto
		{
			// Same sentinel as OpusAuto.Value, exposed so callers can set integer settings to the
			// codec default.
			get { return OpusAuto.Value; }
		}
		/// <summary>
		/// Configures the type of application you expect. This is used to decide on some settings, and to determine cutoffs when autobandwidth detection is in use.
		/// 
		/// </summary>
		public ApplicationType Application
		{
			get
			{
				return _Application;
			}
			set
			{
				_Application = value;
				// Each wrapper setter also writes the native value so GetNativeConfig always
				// matches the typed properties.
				_Config.Application = value.Value;
			}
		}
		/// <summary>
		/// <para>Configures mono/stereo forcing in the encoder.</para>
		/// <para>This can force the encoder to produce packets encoded as either</para>
		/// <para>mono or stereo, regardless of the format of the input audio.</para>
		/// <para>This is useful when the caller knows that the input signal is</para>
		/// <para>currently a mono source embedded in a stereo stream.  </para>
		/// </summary>
		public int ForceChannels
		{
			get
			{
				return _Config.ForceChannels;
			}
			set
			{
				_Config.ForceChannels = value;
			}
		}
		/// <summary>
		/// <para>Configures the maximum bandpass that the encoder will select automatically.</para>
		/// <para>Applications should normally use this instead of silk_BANDWIDTH_AUTO</para>
		/// <para>(leaving that set to the default,silk_BANDWIDTH_AUTO). This allows</para>
		/// <para>the application to set an upper bound based on the type of input it's</para>
		/// <para>giving the encoder, while still letting the encoder adapt dynamically</para>
		/// <para>based on network condition.  </para>
		/// </summary>
		public Bandwidth MaxBandwidth
		{
			get
			{
				return _MaxBandwidth;
			}
			set
			{
				_MaxBandwidth = value;
				_Config.MaxBandwidth = value.Value;
			}
		}
		/// <summary>
		/// Gets or sets the bandpass that the encoder will use.
		/// </summary>
		public Bandwidth Bandwidth
		{
			get
			{
				return _Bandwidth;
			}
			set
			{
				_Bandwidth = value;
				_Config.Bandwidth = value.Value;
			}
		}
		/// <summary>
		/// <para>Configures the encoder's use of discontinued transmission (DTX).</para>
		/// <para>Note that this is only applicable to the LPC layer.  </para>
		/// </summary>
		public int Dtx
		{
			get
			{
				return _Config.Dtx;
			}
			set
			{
				_Config.Dtx = value;
			}
		}
		/// <summary>
		/// <para>Sets the encoder's computational complexity.</para>
		/// <para>A value of 0 uses very little CPU, but produces worse quality.</para>
		/// <para>10 uses maximum CPU complexity.  </para>
		/// </summary>
		public int Complexity
		{
			get
			{
				return _Config.Complexity;
			}
			set
			{
				_Config.Complexity = value;
			}
		}
		/// <summary>
		/// <para>Configures the encoder's use of inband forward error correction (FEC).</para>
		/// <para>Note that this is only applicable to the LPC layer, and will not affect</para>
		/// <para>the MDCT layer.  </para>
		/// </summary>
		public bool ForwardErrorCorrection
		{
			get
			{
				// Native flags are stored as 1 or 0; any value other than 1 reads as false.
				return _Config.ForwardErrorCorrection == 1;
			}
			set
			{
				_Config.ForwardErrorCorrection = value ? 1 : 0;
			}
		}
		/// <summary>
		/// <para>Configures the encoder's expected packet loss percentage.</para>
		/// <para>Higher values trigger progressively more loss resistant behavior in</para>
		/// <para>the encoder at the expense of quality at a given bitrate in the</para>
		/// <para>absence of packet loss, but greater quality under loss.  </para>
		/// </summary>
		public int PacketLossPercent
		{
			get
			{
				return _Config.PacketLossPercent;
			}
			set
			{
				_Config.PacketLossPercent = value;
			}
		}
		/// <summary>
		/// <para>Sets the encoder's bitrate constraint to use either VBR or CBR.</para>
		/// <para>Use CBR (false) for applications that want a constant bitrate.</para>
		/// <para>Use VBR (true) for most other applications.  </para>
		/// </summary>
		public bool IsVbr
		{
			get
			{
				return _Config.IsVbr == 1;
			}
			set
			{
				_Config.IsVbr = value ? 1 : 0;
			}
		}
		/// <summary>
		/// <para>Configures the encoder's use of constrained VBR mode in CELT.</para>
		/// <para>Enabling UseConstrainedVBR is necessary for operating over a</para>
		/// <para>constant-rate channel. This produces compressed files slightly</para>
		/// <para>worse in bitrate/quality than the default VBR mode, but produces</para>
		/// <para>more reliable latency characteristics with smoother temporally</para>
		/// <para>varying quality.  </para>
		/// </summary>
		public bool UseConstrainedVBR
		{
			get
			{
				return _Config.UseConstrainedVBR == 1;
			}
			set
			{
				_Config.UseConstrainedVBR = value ? 1 : 0;
			}
		}
		/// <summary>
		/// Gets or sets the audio signal type.
		/// </summary>
		public Signal Signal
		{
			get
			{
				return _Signal;
			}
			set
			{
				_Signal = value;
				_Config.Signal = value.Value;
			}
		}
		/// <summary>
		/// Gets or sets the frame duration.
		/// </summary>
		public ExpertFrameDuration ExpertFrameDuration
		{
			get
			{
				return _ExpertFrameDuration;
			}
			set
			{
				_ExpertFrameDuration = value;
				_Config.ExpertFrameDuration = value.Value;
			}
		}
		/// <summary>
		/// Gets or sets whether prediction is disabled in the encoder.
		/// </summary>
		public bool IsPredictionDisabled
		{
			get
			{
				return _Config.IsPredictionDisabled == 1;
			}
			set
			{
				_Config.IsPredictionDisabled = value ? 1 : 0;
			}
		}
		/// <summary>
		/// Returns the live native config, not a copy, so changes made through this object show in
		/// it.
		/// </summary>
		internal NativeEncoderConfig GetNativeConfig()
		{
			return _Config;
		}

		public EncoderConfig ()
		{
			// Defaults suit voice calls: VoIP application, voice signal, frame size taken from the
			// input, full band.
			_Application = ApplicationType.Voip;
			_Signal = Signal.Voice;
			// These defaults are set only on the typed fields; the native values they mirror start
			// from NativeEncoderConfig's own defaults.
			_ExpertFrameDuration = ExpertFrameDuration.Argument;
			_MaxBandwidth = Bandwidth.FullBand;
			_Bandwidth = Bandwidth.FullBand;
		}

		private ApplicationType _Application;
		private Signal _Signal;
		private ExpertFrameDuration _ExpertFrameDuration;
		private Bandwidth _MaxBandwidth;
		private Bandwidth _Bandwidth;
		private NativeEncoderConfig _Config = new NativeEncoderConfig ();

		/// <summary>
		/// The typed fields point at shared immutable instances, so only the native config needs a
		/// real copy.
		/// </summary>
		public EncoderConfig DeepCopy ()
		{
			EncoderConfig clone = new EncoderConfig ();
			clone._Application = _Application;
			clone._Signal = _Signal;
			clone._ExpertFrameDuration = _ExpertFrameDuration;
			clone._MaxBandwidth = _MaxBandwidth;
			clone._Bandwidth = _Bandwidth;

			// A separate native config keeps the copy from sharing state with the original.
			clone._Config = _Config.DeepCopy ();

			return clone;
		}
	}
}
