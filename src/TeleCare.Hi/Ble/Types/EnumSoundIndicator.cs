/*
 * Two-way choice of playing a beep or not: Beep is 0 and NoBeep is 1.
 */
namespace TeleCare.Hi.Ble.Types
{
    public enum EnumSoundIndicator
    {
        Beep,
        NoBeep
    }
}
