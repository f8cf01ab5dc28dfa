/*
 * Onboarding steps, declared from Welcome to Complete, then BLEInstructions last.
 */
namespace GalneNix.Enums
{
	public enum OnboardingStep
	{
		None,
		Welcome,
		Connect,
		Pairing,
		Training,
		Lesson,
		Complete,
		BLEInstructions
	}
}
