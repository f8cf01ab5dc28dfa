using System;

namespace FM.IceLink.Opus
{
	/// <summary>
	/// Application Type
	/// </summary>
	public sealed class ApplicationType
	{
		/// <summary>
		/// Gets the Value of the Opus encoder Application Type.
		/// </summary>
		public int Value { get; private set; }

		/// <summary>
		/// Only the static fields below create instances; compare by reference or by Value.
		/// </summary>
		private ApplicationType ()
		{
		}

		private ApplicationType (int value)
		{
			Value = value;
		}

		/// <summary>
		/// Native application codes are 2048, 2049 and 2051; only these three instances exist.
		/// </summary>
		private static readonly ApplicationType _Voip = new ApplicationType (2048);
		/// <summary>
		/// Optimize encoder for voice signal.
		/// 
		/// Interactive audio mode, best for most VoIP/videoconference applications where low latency is important. 
		/// </summary>
		public static ApplicationType Voip { get { return _Voip; } }

		/// <summary>
		/// Suited to music or other non-voice input where fidelity matters more than delay.
		/// </summary>
		private static readonly ApplicationType _Audio = new ApplicationType (2049);
		/// <summary>
		/// Optimize encoder for non-voice signal (i.e. music).
		///
		/// Best for broadcast/high-fidelity application where the decoded audio should be as close as possible to the input.
		/// </summary>
		public static ApplicationType Audio { get { return _Audio; } }

		/// <summary>
		/// Lowest delay mode; the encoder cannot use the SILK layer, which changes how it handles
		/// speech.
		/// </summary>
		private static readonly ApplicationType _RestrictedLowDelay = new ApplicationType (2051);
		/// <summary>
		/// Optimize encoder for low latency.
		/// 
		/// Only use when lowest-achievable latency is what matters most. 
		/// In this mode the encoder is not allowed to use the SILK layer.
		/// </summary>
		public static ApplicationType RestrictedLowDelay { get { return _RestrictedLowDelay; } }
	}
}
