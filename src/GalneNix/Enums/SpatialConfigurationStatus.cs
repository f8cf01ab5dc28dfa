/*
 * Spatial configuration directions, with Auto as the zero value and Off last.
 */
namespace GalneNix.Enums
{
	public enum SpatialConfigurationStatus
	{
		Auto,
		Back,
		Left,
		Right,
		Front01,
		Front02,
		Front03,
		Front04,
		Front05,
		Front06,
		Front07,
		Front08,
		Front09,
		Front10,
		Front11,
		Off
	};
}
