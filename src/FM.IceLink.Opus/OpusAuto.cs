namespace FM.IceLink.Opus
{
	/// <summary>
	/// Shared sentinel that the Opus enum-like classes and EncoderConfig.Auto use to ask the native
	/// codec for its own default.
	/// </summary>
	internal static class OpusAuto
	{
		/// <summary>
		/// Gets the native auto/default value.
		/// </summary>
		public static int Value
		{
			get { return -1000; }
		}
	}
}
