namespace FM.IceLink.Vpx
{
	/// <summary>
	/// Represents supported codecs.
	/// </summary>
	public enum Codec
	{
		/// <summary>
		/// VP8.
		/// </summary>
		Vp8 = 1,

		/// <summary>
		/// VP9.
		/// </summary>
		Vp9 = 2
	}
}
