/*
 * States of the pairing process, declared in order from Start to Finish.
 */
namespace GalneNix.Enums
{
    public enum PairingProcessStateId
    {
        None,
        Start,
        ConfirmationSound,
        ProgramUsage,
        HearingPrograms,
        Tinnitus,
        TinnitusSelection,
        Finish
    }
}
