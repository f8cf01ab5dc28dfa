namespace FM.IceLink.Vpx
{
	/// <summary>
	/// Represents a VPX (VP8 or VP9) encoder.
	/// </summary>
	public abstract class Encoder
		: VideoEncoder
	{
		/// <summary>
		/// The native encoder.
		/// </summary>
		private Native _Encoder;

		/// <summary>
		/// Processes a buffer to determine if it represents a keyframe.
		/// </summary>
		/// <param name="buffer">The encoded buffer.</param>
		/// <returns>Whether the buffer is a keyframe.</returns>
		protected abstract bool IsKeyFrame(DataBuffer buffer);

		/// <summary>
		/// Intialiazes a new instance.
		/// </summary>
		/// <param name="outputFormat">The output format.</param>
		public Encoder(VideoFormat outputFormat)
			: base(VideoFormat.I420, outputFormat)
		{
			// Both branches are the same; a derived class picks VP9 by setting Codec after this
			// constructor.
			if (this.OutputFormat.Name == VideoFormat.Vp9Name)
			{
				_Encoder = new Native(true);
			}
			else
			{
				_Encoder = new Native(true);
			}
		}

		/// <summary>
		/// Gets or sets whether to force key frames.
		/// </summary>
		public override bool ForceKeyFrame
		{
			get
			{
				return _Encoder.ForceKeyFrame;
			}
			set
			{
				_Encoder.ForceKeyFrame = value;
			}
        }

        /// <summary>
        /// Gets the maximum output bitrate, in kilobits per second.
        /// </summary>
        public override int MaxOutputBitrate
        {
            get
            {
                int inheritedMaxOutputBitrate = base.MaxOutputBitrate;
                // A negative value means unset. When both are set the lower wins, e.g. user 800
                // and inherited 500 give 500; if only one is set, that one is used, and if
                // neither, the result is -1.
                int maxOutputBitrate = (_UserSetBitrate >= 0) ? ((inheritedMaxOutputBitrate >= 0) ? MathAssistant.Min(_UserSetBitrate, inheritedMaxOutputBitrate) : _UserSetBitrate) : inheritedMaxOutputBitrate;
                return maxOutputBitrate;
            }
        }

		/// <summary>
		/// Gets or sets the encoder quality (0-100).
		/// </summary>
		public double Quality
		{
			get
			{
				return _Encoder.Quality;
			}
			set
			{
				_Encoder.Quality = value;
			}
		}

        /// <summary>
        /// Set to -1 so that, until Bitrate is assigned, MaxOutputBitrate depends only on the
        /// inherited limit.
        /// </summary>
        private int _UserSetBitrate = -1;

		/// <summary>
		/// Gets or sets the encoder bitrate in kilobits per second.
		/// </summary>
		public int Bitrate
		{
			get
			{
				return _Encoder.Bitrate;
			}
			set
			{
                // Kept apart from the native value so the user's cap still holds once
                // DoProcessFrame sets the native bitrate to a lower limit.
                _UserSetBitrate = value;
                _Encoder.Bitrate = _UserSetBitrate;
			}
		}

		/// <summary>
		/// Gets or sets the Codec used for encoding.
		/// </summary>
		public FM.IceLink.Vpx.Codec Codec
		{
			get
			{
				return _Encoder.Codec;
			}
			set
			{
				_Encoder.Codec = value;
			}
		}

        /// <summary>
        /// Processes a frame.
        /// </summary>
        /// <param name="frame">A frame.</param>
        /// <param name="inputBuffer">The input buffer that may be contained inside the frame.</param>
        protected override void DoProcessFrame(VideoFrame frame, VideoBuffer inputBuffer)
        {
            //update encoder bitrate
            int maxOutputBitrate = this.MaxOutputBitrate;
            // Zero or negative means no limit is known, so the current native bitrate is left
            // alone; it is only pushed when it differs, avoiding a reconfigure on every frame.
            if (maxOutputBitrate > 0 && maxOutputBitrate != _Encoder.Bitrate)
            {
                _Encoder.Bitrate = maxOutputBitrate;
                Log.Debug("VPX encoder bitrate changed to " + maxOutputBitrate);
            }

            VideoBuffer outputBuffer = _Encoder.Encode(inputBuffer, this.OutputFormat);
			if (outputBuffer != null)
			{
				// The VP8 keyframe check runs on VP9 output too, so this log line only tells
				// something for VP8.
				if (FM.IceLink.Vp8.Utility.IsKeyFrame(outputBuffer.DataBuffer))
				{
					Log.Debug("Encoder generated VP8 keyframe.");
				}
				frame.AddBuffer(outputBuffer);
				RaiseFrame(frame);
				// Freed only after RaiseFrame has returned, since handlers use the buffer while it
				// runs.
				outputBuffer.DataBuffer.Free(); //free after raising
			}
		}

		/// <summary>
		/// Destroys this instance.
		/// </summary>
		protected override void DoDestroy()
		{
			_Encoder.Destroy();
			_Encoder = null;
		}
	}
}
