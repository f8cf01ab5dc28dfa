namespace GalneNix.Services.Bluetooth
{
	using System.Collections.Generic;

	using GalneNix.Models.Bluetooth;

	using Plugin.BLE.Abstractions.Contracts;

	/// <summary>
	/// Defines the bluetooth pairing process.
	/// </summary>
	public interface IBluetoothBondingService
	{
		/// <summary>
		/// Writes the device type to the specified device.
		/// </summary>
		/// <param name="deviceToWriteTo">
		/// The device to write to.
		/// </param>
		/// <param name="deviceTypeInBytes">
		/// The device type in bytes.
		/// </param>
		/// <returns>
		/// The <see cref="WriteDeviceTypeResult"/>.
		/// </returns>
		System.Threading.Tasks.Task<WriteDeviceTypeResult> WriteDeviceType(IDevice deviceToWriteTo, IEnumerable<byte> deviceTypeInBytes);
	}
}
