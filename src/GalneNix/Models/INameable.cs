/*
 * Contract for a settable Name plus UpdateName, implemented by DevicePreset and DeviceProgram.
 */
namespace GalneNix.Models
{
	public interface INameable
	{
		string Name { get; set; }

		void UpdateName(string updatedName);
	}
}
