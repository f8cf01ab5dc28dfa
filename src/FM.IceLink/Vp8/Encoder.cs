namespace FM.IceLink.Vp8
{
	/// <summary>
	/// Represents a VP8 encoder.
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

		}

		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		/// <param name="input">The input.</param>
		public Encoder(IVideoOutput input)
			: this()
		{
			// The native encoder is built in the chained constructor before the input is
			// connected.
			this.AddInput(input);
		}

		/// <summary>
		/// A human-readable label for the operation.
		/// </summary>
		public override string Label
		{
			get { return "VP8 Encoder"; }
		}

		/// <summary>
		/// Processes a buffer to determine if it represents a keyframe.
		/// </summary>
		/// <param name="buffer">The encoded VP8 buffer.</param>
		protected override bool IsKeyFrame(DataBuffer buffer)
		{
			// Detection applies the VP8 bitstream rules to the encoded output.
			return Utility.IsKeyFrame(buffer);
		}
	}
}
