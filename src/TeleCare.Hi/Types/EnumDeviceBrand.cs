namespace TeleCare.Hi.Types
{
	/// <summary>
	/// Members before Count are numbered from zero; Count equals the number of those brands.
	/// </summary>
	public enum EnumDeviceBrand
	{
		/// <summary>
		/// SIGNIA
		/// </summary>
		Signia,
		/// <summary>
		/// CONNEXX
		/// </summary>
		Connexx,
		/// <summary>
		/// hansaton
		/// </summary>
		Hansaton,
		/// <summary>
		/// Audioservice
		/// </summary>
		AudioService,
		/// <summary>
		/// Signia MF
		/// </summary>
		SigniaMf,
		/// <summary>
		/// A.M. Hearing Limited
		/// </summary>
		AmHearingLimited,
		/// <summary>
		/// CONNEXX MF
		/// </summary>
		ConnexxMf,
		/// <summary>
		/// SYMPHONIX
		/// </summary>
		Symphonix,
		/// <summary>
		/// MiracleEar
		/// </summary>
		MiracleEar,
		/// <summary>
		/// RION
		/// </summary>
		Rion,
		/// <summary>
		/// Costco
		/// </summary>
		Costco,
		/// <summary>
		/// Miracle MF
		/// </summary>
		MiracleMf,
		/// <summary>
		/// Hulc
		/// </summary>
		Hulc,
		/// <summary>
		/// audionova
		/// </summary>
		Audionova,
		/// <summary>
		/// New brand that has not been specified yet
		/// </summary>
		Test,
		/// <summary>
		/// this is the count of the brands
		/// </summary>
		Count,
		/// <summary>
		/// this is marked as the invalid brand
		/// </summary>
		Invalid,
        /// <summary>
        /// New brand that has not been specified yet
        /// </summary>
        Unknown,
        /// <summary>
        /// this is the neutral brand (32) 
        /// </summary>
        Neutral = 32
    }
}
