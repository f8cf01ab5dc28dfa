namespace FM.IceLink.Opus
{
	/// <summary>
	/// Defines the signal being encoded.
	/// </summary>
	public sealed class Signal
	{
		/// <summary>
		/// Gets the native value.
		/// </summary>
		public int Value { get; private set; }

		/// <summary>
		/// Only the static fields below create instances, which keeps the set of signal types
		/// closed.
		/// </summary>
		private Signal ()
		{
		}

		private Signal (int value)
		{
			Value = value;
		}

		/// <summary>
		/// Auto shares OpusAuto.Value with Bandwidth.Auto, so this one number means "let the codec
		/// choose" for several settings.
		/// </summary>
		private static readonly Signal _Auto = new Signal (OpusAuto.Value);
		/// <summary>
		/// Auto/default setting.
		/// </summary>
		public static Signal Auto { get { return _Auto; } }

		private static readonly Signal _Voice = new Signal (3001);
		/// <summary>
		/// Bias thresholds towards choosing LPC/SILK layer.
		/// </summary>
		public static Signal Voice { get { return _Voice; } }

		private static readonly Signal _Music = new Signal (3002);
		/// <summary>
		/// Bias thresholds towards selecting MDCT layer.
		/// </summary>
		public static Signal Music { get { return _Music; } }
	}
}
