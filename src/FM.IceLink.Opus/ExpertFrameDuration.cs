namespace FM.IceLink.Opus
{
	/// <summary>
	/// Expert Frame Duration
	/// </summary>
	public sealed class ExpertFrameDuration
	{
		/// <summary>
		/// Returns the Value of the Opus speech coder Expert Frame Duration.
		/// </summary>
		public int Value { get; private set; }
		/// <summary>
		/// Instances are only created by the static fields below, so callers compare by reference
		/// and read Value for the native call.
		/// </summary>
		private ExpertFrameDuration ()
		{
		}

		private ExpertFrameDuration (int value)
		{
			Value = value;
		}

		/// <summary>
		/// The values run 5001 to 5006 for fixed sizes and 5010 for variable, so the gap means a
		/// new constant cannot just be Value plus one.
		/// </summary>
		private static readonly ExpertFrameDuration _Argument = new ExpertFrameDuration (5000);
		/// <summary>
		/// The frame duration is taken from the duration of the frames passed to the encoder.
		/// </summary>
		public static ExpertFrameDuration Argument { get { return _Argument; } }
		/// <summary>
		/// Each fixed size maps to one native code in order, from 2.5 ms at 5001 to 60 ms at 5006.
		/// </summary>
		private static readonly ExpertFrameDuration _Size2_5ms = new ExpertFrameDuration (5001);
		/// <summary>
		/// An explicitly set frame duration of 2.5 ms.
		/// </summary>
		public static ExpertFrameDuration Size2_5ms { get { return _Size2_5ms; } }
		private static readonly ExpertFrameDuration _Size5ms = new ExpertFrameDuration (5002);
		/// <summary>
		/// An explicitly set frame duration of 5 ms.
		/// </summary>
		public static ExpertFrameDuration Size5ms { get { return _Size5ms; } }
		private static readonly ExpertFrameDuration _Size10ms = new ExpertFrameDuration (5003);
		/// <summary>
		/// An explicitly set frame duration of 10 ms.
		/// </summary>
		public static ExpertFrameDuration Size10ms { get { return _Size10ms; } }
		private static readonly ExpertFrameDuration _Size20ms = new ExpertFrameDuration (5004);
		/// <summary>
		/// An explicitly set frame duration of 20 ms.
		/// </summary>
		public static ExpertFrameDuration Size20ms { get { return _Size20ms; } }
		private static readonly ExpertFrameDuration _Size40ms = new ExpertFrameDuration (5005);
		/// <summary>
		/// An explicitly set frame duration of 40 ms.
		/// </summary>
		public static ExpertFrameDuration Size40ms { get { return _Size40ms; } }
		private static readonly ExpertFrameDuration _Size60ms = new ExpertFrameDuration (5006);
		/// <summary>
		/// An explicitly set frame duration of 60 ms.
		/// </summary>
		public static ExpertFrameDuration Size60ms { get { return _Size60ms; } }
		private static readonly ExpertFrameDuration _Variable = new ExpertFrameDuration (5010);
		/// <summary>
		/// A variable frame duration.
		/// </summary>
		public static ExpertFrameDuration Variable { get { return _Variable; } }
	}
}
