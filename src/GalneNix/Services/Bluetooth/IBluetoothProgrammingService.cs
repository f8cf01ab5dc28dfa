namespace GalneNix.Services.Bluetooth
{
	using GalneNix.Models.Bluetooth;

	using Plugin.BLE.Abstractions.Contracts;

	/// <summary>
	/// Defines the Bluetooth programming process.
	/// </summary>
	public interface IBluetoothProgrammingService
	{
		/// <summary>
		/// Issues a reboot of the specified device.
		/// </summary>
		/// <param name="deviceToReboot">
		/// The device to reboot.
		/// </param>
		/// <returns>
		/// The <see cref="TryRebootHiResult"/>.
		/// </returns>
		System.Threading.Tasks.Task<TryRebootHiResult> TryRebootHi(IDevice deviceToReboot);
	}
}
