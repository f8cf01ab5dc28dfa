namespace FM.IceLink.Vp9
{
	/// <summary>
    /// Represents a VP9 encoder.
	/// </summary>
	public class Encoder
		: Vpx.Encoder
	{
		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		public Encoder()
			: base(new Format())
		{
			// The native encoder defaults to VP8, so this switch is what makes it actually produce
			// VP9.
			this.Codec = FM.IceLink.Vpx.Codec.Vp9;
		}

		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		/// <param name="input">The input.</param>
		public Encoder(IVideoOutput input)
			: this()
		{
			// The codec is already VP9 by the time frames can come in from this input.
			this.AddInput(input);
		}

		/// <summary>
		/// A human-readable label for the operation.
		/// </summary>
		public override string Label
		{
			get { return "VP9 Encoder"; }
		}

		/// <summary>
		/// Processes a buffer to determine if it represents a keyframe.
		/// </summary>
		/// <param name="buffer">The encoded VP9 buffer.</param>
		protected override bool IsKeyFrame(DataBuffer buffer)
		{
			return Utility.IsKeyFrame(buffer);
		}
	}
}
