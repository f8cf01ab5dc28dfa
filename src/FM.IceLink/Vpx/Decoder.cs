namespace FM.IceLink.Vpx
{
	/// <summary>
	/// Represents a VPX (VP8 or VP9) decoder.
	/// </summary>
	public abstract class Decoder
		: VideoDecoder
	{
		/// <summary>
		/// The native decoder.
		/// </summary>
		private Native _Decoder;

		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		/// <param name="inputFormat">The input format.</param>
		public Decoder(VideoFormat inputFormat)
			: base(inputFormat, VideoFormat.I420)
		{
			// Both branches create the same native decoder; which codec it uses depends only on
			// the Codec property.
			if (this.InputFormat.Name == VideoFormat.Vp9Name)
			{
				_Decoder = new Native(false);
			}
			else
			{
				_Decoder = new Native(false);
			}
		}

		/// <summary>
		/// Gets whether the decoder needs a keyframe. 
		/// </summary>
		public bool NeedsKeyFrame
		{
			get
			{
				return _Decoder.NeedsKeyFrame;
			}
			private set
			{
				_Decoder.NeedsKeyFrame = value;
			}
		}

		/// <summary>
		/// Gets or sets the Codec used for decoding.
		/// </summary>
		public FM.IceLink.Vpx.Codec Codec
		{
			get
			{
				return _Decoder.Codec;
			}
			set
			{
				_Decoder.Codec = value;
			}
		}

		/// <summary>
		/// Processes a frame.
		/// </summary>
		/// <param name="frame">A frame.</param>
		/// <param name="inputBuffer">The input buffer that may be contained inside the frame.</param>
		protected override void DoProcessFrame(VideoFrame frame, VideoBuffer inputBuffer)
		{
			// The base call runs first and may set DelayDecode, which decides whether this frame
			// is decoded.
			base.DoProcessFrame(frame, inputBuffer);

			bool didDecode = false;
			if (!base.DelayDecode)
			{
				VideoBuffer decodedBuffer = _Decoder.Decode(inputBuffer, this.OutputFormat);
				if (decodedBuffer != null)
				{
					frame.AddBuffer(decodedBuffer);
					RaiseFrame(frame);
					// Raising delivers the frame to handlers synchronously, so freeing must come
					// after it; freeing before would release the buffer under them.
					decodedBuffer.DataBuffer.Free(); //free after raising
				}
				// This is checked after Decode because Decode itself sets the flag on failure, so
				// the PLI goes out for this same frame.
				if (this.NeedsKeyFrame)
				{
					base.SendPli("VPX decoder needs a keyframe."); //need the PLI after the decode call
				}
			}
		}

		/// <summary>
		/// Destroys this instance.
		/// </summary>
		protected override void DoDestroy()
		{
			// Zeroing the reference makes any later use fail in managed code instead of reaching a
			// released native state.
			_Decoder.Destroy();
			_Decoder = null;
		}
	}
}
