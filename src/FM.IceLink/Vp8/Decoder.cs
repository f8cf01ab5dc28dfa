namespace FM.IceLink.Vp8
{
	/// <summary>
	/// Represents a VP8 decoder.
	/// </summary>
	public class Decoder
		: Vpx.Decoder
	{
		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		public Decoder()
			: base(new Format())
		{

		}

		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		/// <param name="input">The input.</param>
		public Decoder(IVideoOutput input)
			: this()
		{
			// Chains through the default constructor so the native decoder exists before the input
			// is attached.
			this.AddInput(input);
		}

		/// <summary>
		/// A human-readable label for the operation.
		/// </summary>
		public override string Label
		{
			get { return "VP8 Decoder"; }
		}

		/// <summary>
		/// Processes a buffer to determine if it represents a keyframe.
		/// </summary>
		/// <param name="dataBuffer">The encoded VP8 buffer.</param>
		protected override bool IsKeyFrame(DataBuffer dataBuffer)
		{
			// VP8 bitstream keyframe detection is delegated to the shared VP8 utility.
			return FM.IceLink.Vp8.Utility.IsKeyFrame(dataBuffer);
		}
	}
}
