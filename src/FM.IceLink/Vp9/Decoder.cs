namespace FM.IceLink.Vp9
{
	/// <summary>
	/// Represents a VP9 decoder.
	/// </summary>
	public class Decoder
		: Vpx.Decoder
	{
		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		public Decoder()
			: base(new FM.IceLink.Vp9.Format())
		{
			// The native state starts as VP8, so it has to be switched here; the input format
			// alone never selects VP9.
			this.Codec = FM.IceLink.Vpx.Codec.Vp9;
		}

		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		/// <param name="input">The input.</param>
		public Decoder(IVideoOutput input)
			: this()
		{
			// Runs after the codec is set to VP9, so the first frame from this input is decoded as
			// VP9.
			this.AddInput(input);
		}

		/// <summary>
		/// A human-readable label for the operation.
		/// </summary>
		public override string Label
		{
			get { return "VP9 Decoder"; }
		}

		/// <summary>
		/// Processes a buffer to determine if it represents a keyframe.
		/// </summary>
		/// <param name="dataBuffer">The encoded VP9 buffer.</param>
		protected override bool IsKeyFrame(DataBuffer dataBuffer)
		{
			return FM.IceLink.Vp9.Utility.IsKeyFrame(dataBuffer);
		}
	}
}
