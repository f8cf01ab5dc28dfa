/*
 * Maps each program enum value to its localized display name from the app resources. Each call
 * builds a new dictionary, so the resource strings are read at the moment of the call and reflect
 * the culture active then.
 */
using Foundation.Core.BusinessLayer.DataStructures;
using GalneNix.Resources;
using System.Collections.Generic;

namespace GalneNix
{
    public class ProgramUtils
    {
        public ProgramUtils()
        {
            // The returned dictionary is discarded here, so callers need to call
            // ConfigureProgramNamesForSignia themselves to get the names.
            ConfigureProgramNamesForSignia();
        }

        public Dictionary<EnumPnlSignia, string> ConfigureProgramNamesForSignia()
        {
            var programNameProgramIdDictionary = new Dictionary<EnumPnlSignia, string>();
            // Dictionary.Add throws ArgumentException on a duplicate key, so listing any enum
            // value twice would make every call fail, including the constructor.
            programNameProgramIdDictionary.Add(EnumPnlSignia.Universal, AppResources.UNIVERSAL);
            programNameProgramIdDictionary.Add(EnumPnlSignia.NoisyEnv, AppResources.NOISY_ENV);
            programNameProgramIdDictionary.Add(EnumPnlSignia.PhoneAcoustic, AppResources.PHONE_ACOUSTIC);
            programNameProgramIdDictionary.Add(EnumPnlSignia.PhoneT, AppResources.PHONE_T);
            // PhoneContinous is shown with the Bluetooth phone label, not a label matching its own
            // name.
            programNameProgramIdDictionary.Add(EnumPnlSignia.PhoneContinous, AppResources.PHONE_BLUETOOTH);
            programNameProgramIdDictionary.Add(EnumPnlSignia.Music, AppResources.MUSIC);
            programNameProgramIdDictionary.Add(EnumPnlSignia.Tv, AppResources.TV);
            programNameProgramIdDictionary.Add(EnumPnlSignia.OutdoorSports, AppResources.OUTDOOR_SPORTS);
            programNameProgramIdDictionary.Add(EnumPnlSignia.Privacy, AppResources.PRIVACY);
            programNameProgramIdDictionary.Add(EnumPnlSignia.Tinnitus, AppResources.TINNITUS);

            programNameProgramIdDictionary.Add(EnumPnlSignia.InductionLoopMt, AppResources.INDUCTION_LOOP_MT);
            programNameProgramIdDictionary.Add(EnumPnlSignia.Stroll, AppResources.STROLL);
            programNameProgramIdDictionary.Add(EnumPnlSignia.Stream, AppResources.STREAM);
            programNameProgramIdDictionary.Add(EnumPnlSignia.Easytek, AppResources.EASYTEK);
            programNameProgramIdDictionary.Add(EnumPnlSignia.PhoneMicT, AppResources.PHONE_MIC_T);
            // PhoneTSignia reuses the PHONE_T label, so two keys map to the same display text and
            // a reverse lookup from name to program would be ambiguous.
            programNameProgramIdDictionary.Add(EnumPnlSignia.PhoneTSignia, AppResources.PHONE_T);
            programNameProgramIdDictionary.Add(EnumPnlSignia.InductionLoopT, AppResources.INDUCTION_LOOP_T);
            programNameProgramIdDictionary.Add(EnumPnlSignia.ReverberantRoom, AppResources.REV_ROOM);
            programNameProgramIdDictionary.Add(EnumPnlSignia.PhoneTwin, AppResources.PHONE_TWIN);
            programNameProgramIdDictionary.Add(EnumPnlSignia.MusicLive, AppResources.MUSIC_LIVE);
            programNameProgramIdDictionary.Add(EnumPnlSignia.MusicRecord, AppResources.MUSIC_RECORD);
            programNameProgramIdDictionary.Add(EnumPnlSignia.MusicMusician, AppResources.MUSIC_MUSICIAN);

            return programNameProgramIdDictionary;
        }
    }
}
