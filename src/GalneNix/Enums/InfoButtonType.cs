/*
 * Kinds of info button, from Simple to one with right-hand text.
 */
namespace GalneNix.Enums
{
	public enum InfoButtonType
	{
		None,
		Simple,
		Navigating,
		Switch,
		RightText
	}
}
