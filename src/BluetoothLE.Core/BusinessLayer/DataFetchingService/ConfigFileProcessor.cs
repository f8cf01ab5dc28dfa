using System.Collections.Generic;
using System.Linq;
using Foundation.Core.BusinessLayer.Configuration;
using Foundation.Core.BusinessLayer.DataStructures;

namespace BluetoothLE.Core.BusinessLayer.DataFetchingService
{
    /// <summary>
    /// Merges the configuration files read from the paired aids into the one file the app stores.
    ///
    /// One file (a single aid) is taken as it is. Two files must agree on the brand (BrandCode and
    /// NeutralBrandFlag), on BinuaralFitted and on the programs (same number, and per position the
    /// same ProgramID, ProgramNameLabel and ProgramType); otherwise the merge fails and gives no file.
    /// The merged file takes:
    /// - CrcLeft from the left file and CrcRight from the right file, the values CheckCrc later
    ///   compares with each aid's Configuration Check characteristic;
    /// - brand and binaural flag from the left file (they are equal);
    /// - a feature (Aad, Fb4H, ArcEnabled, OwnVoiceDetectionTraining, IntelliLookAvailable,
    ///   NeleAvailable) only when both aids have it, and ArcPairingOverRfDisabled when either aid
    ///   has it;
    /// - each program from the left file, with the Right volumes (VcValueRight, TinnitusValueRight)
    ///   from the right file and CROS on for a side when either file has it on.
    /// </summary>
    public class ConfigFileProcessor
    {
        public virtual EnumConfigFileMergeStatus MergeConfigFiles(IDictionary<EnumEarSide, ConfigFile> configFiles, out ConfigFile mergedConfigFile)
        {
            mergedConfigFile = null;
            ConfigFile leftConfig = null, rightConfig = null;
            if (configFiles != null)
            {
                configFiles.TryGetValue(EnumEarSide.Left, out leftConfig);
                configFiles.TryGetValue(EnumEarSide.Right, out rightConfig);
            }

            if (leftConfig == null && rightConfig == null)
            {
                return EnumConfigFileMergeStatus.NoConfigFile;
            }
            if (leftConfig == null || rightConfig == null)
            {
                mergedConfigFile = Copy(leftConfig ?? rightConfig);
                return EnumConfigFileMergeStatus.Success;
            }

            if (leftConfig.BrandCode != rightConfig.BrandCode || leftConfig.NeutralBrandFlag != rightConfig.NeutralBrandFlag)
            {
                return EnumConfigFileMergeStatus.BrandMismatch;
            }
            if (leftConfig.BinuaralFitted != rightConfig.BinuaralFitted)
            {
                return EnumConfigFileMergeStatus.BinauralFittingMismatch;
            }
            List<Program> leftPrograms = leftConfig.ProgramList ?? new List<Program>();
            List<Program> rightPrograms = rightConfig.ProgramList ?? new List<Program>();
            if (leftPrograms.Count != rightPrograms.Count)
            {
                return EnumConfigFileMergeStatus.ProgramMismatch;
            }
            for (int i = 0; i < leftPrograms.Count; i++)
            {
                if (leftPrograms[i].ProgramID != rightPrograms[i].ProgramID
                    || leftPrograms[i].ProgramNameLabel != rightPrograms[i].ProgramNameLabel
                    || leftPrograms[i].ProgramType != rightPrograms[i].ProgramType)
                {
                    return EnumConfigFileMergeStatus.ProgramMismatch;
                }
            }

            mergedConfigFile = new ConfigFile
            {
                BrandCode = leftConfig.BrandCode,
                NeutralBrandFlag = leftConfig.NeutralBrandFlag,
                BinuaralFitted = leftConfig.BinuaralFitted,
                CrcLeft = leftConfig.CrcLeft,
                CrcRight = rightConfig.CrcRight,
                Aad = leftConfig.Aad && rightConfig.Aad,
                Fb4H = leftConfig.Fb4H && rightConfig.Fb4H,
                ArcEnabled = leftConfig.ArcEnabled && rightConfig.ArcEnabled,
                ArcPairingOverRfDisabled = leftConfig.ArcPairingOverRfDisabled || rightConfig.ArcPairingOverRfDisabled,
                OwnVoiceDetectionTraining = leftConfig.OwnVoiceDetectionTraining && rightConfig.OwnVoiceDetectionTraining,
                IntelliLookAvailable = leftConfig.IntelliLookAvailable && rightConfig.IntelliLookAvailable,
                NeleAvailable = leftConfig.NeleAvailable && rightConfig.NeleAvailable,
                ProgramList = leftPrograms.Select((program, i) => Merge(program, rightPrograms[i])).ToList()
            };
            return EnumConfigFileMergeStatus.Success;
        }

        private static Program Merge(Program left, Program right)
        {
            Program merged = Copy(left);
            merged.VcValueRight = right.VcValueRight;
            merged.TinnitusValueRight = right.TinnitusValueRight;
            merged.CrosEnabledLeft = left.CrosEnabledLeft || right.CrosEnabledLeft;
            merged.CrosEnabledRight = left.CrosEnabledRight || right.CrosEnabledRight;
            return merged;
        }

        private static ConfigFile Copy(ConfigFile configFile)
        {
            return new ConfigFile
            {
                BrandCode = configFile.BrandCode,
                NeutralBrandFlag = configFile.NeutralBrandFlag,
                BinuaralFitted = configFile.BinuaralFitted,
                CrcLeft = configFile.CrcLeft,
                CrcRight = configFile.CrcRight,
                Aad = configFile.Aad,
                Fb4H = configFile.Fb4H,
                ArcEnabled = configFile.ArcEnabled,
                ArcPairingOverRfDisabled = configFile.ArcPairingOverRfDisabled,
                OwnVoiceDetectionTraining = configFile.OwnVoiceDetectionTraining,
                IntelliLookAvailable = configFile.IntelliLookAvailable,
                NeleAvailable = configFile.NeleAvailable,
                ProgramList = (configFile.ProgramList ?? new List<Program>()).Select(Copy).ToList()
            };
        }

        private static Program Copy(Program program)
        {
            return new Program
            {
                Id = program.Id,
                ProgramID = program.ProgramID,
                Name = program.Name,
                ProgramNameLabel = program.ProgramNameLabel,
                ProgramType = program.ProgramType,
                SoundControlShape = program.SoundControlShape,
                TinitusMaskerVcAvailable = program.TinitusMaskerVcAvailable,
                CrosEnabledLeft = program.CrosEnabledLeft,
                CrosEnabledRight = program.CrosEnabledRight,
                VcValueLeft = program.VcValueLeft,
                VcValueRight = program.VcValueRight,
                TinnitusValueLeft = program.TinnitusValueLeft,
                TinnitusValueRight = program.TinnitusValueRight,
                ScValue = program.ScValue,
                CrossVcValue = program.CrossVcValue
            };
        }
    }
}
