namespace FM.IceLink.Opus
{
	/// <summary>
	/// Opus frequency bandwidth.
	/// </summary>
	public sealed class Bandwidth
	{
		/// <summary>
		/// Gets the native value.
		/// </summary>
		public int Value { get; private set; }

		/// <summary>
		/// Only the static fields below create instances; Value is the native constant passed
		/// through EncoderConfig.
		/// </summary>
		private Bandwidth ()
		{
		}

		private Bandwidth (int value)
		{
			Value = value;
		}

		private static readonly Bandwidth _Auto = new Bandwidth (OpusAuto.Value);
		/// <summary>
		/// Gets the auto/default setting.
		/// </summary>
		public static Bandwidth Auto { get { return _Auto; } }

		/// <summary>
		/// The native codes climb by one from narrow to full band, so a higher Value means a wider
		/// bandpass.
		/// </summary>
		private static readonly Bandwidth _NarrowBand = new Bandwidth (1101);
		/// <summary>
		/// 4 kHz bandpass.
		/// </summary>
		public static Bandwidth NarrowBand { get { return _NarrowBand; } }

		private static readonly Bandwidth _MediumBand = new Bandwidth (1102);
		/// <summary>
		/// 6 kHz bandpass.
		/// </summary>
		public static Bandwidth MediumBand { get { return _MediumBand; } }

		/// <summary>
		/// The public name differs from the field; callers must use WideBanduto to reach the 8 kHz
		/// setting.
		/// </summary>
		private static readonly Bandwidth _WideBand = new Bandwidth (1103);
		/// <summary>
		/// 8 kHz bandpass.
		/// </summary>
		public static Bandwidth WideBanduto { get { return _WideBand; } }

		private static readonly Bandwidth _SuperWideBand = new Bandwidth (1104);
		/// <summary>
		/// 12 kHz bandpass.
		/// </summary>
		public static Bandwidth SuperWideBand { get { return _SuperWideBand; } }

		private static readonly Bandwidth _FullBand = new Bandwidth (1105);
		/// <summary>
		/// 20 kHz bandpass.
		/// </summary>
		public static Bandwidth FullBand { get { return _FullBand; } }
	}
}
