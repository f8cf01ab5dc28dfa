namespace GalneNix.ViewModels
{
	/// <summary>
	/// The BLE pairing process state view model.
	/// </summary>
	public enum BLEPairingProcessState
	{
		/// <summary>
		/// On going status
		/// </summary>
		OnGoing,

		/// <summary>
		/// Successful status
		/// </summary>
		Succeeded,

		/// <summary>
		/// Failed status.
		/// </summary>
		Failed
	}
}
