using System;
using System.Collections.Generic;
using Foundation.Core.BusinessLayer.AnswerParser;
using Foundation.Core.BusinessLayer.DataStructures;
using Foundation.Core.BusinessLayer.Logger;

namespace BluetoothLE.Core.BusinessLayer.AnswerParser
{
    /// <summary>
    /// Turns the configuration file of one hearing aid into a Foundation ConfigFile.
    ///
    /// The file is 75 bytes. The aid sends it in 4 frames on TaltalinHiService.ConfigurationFile,
    /// each notification being the frame number followed by 19 bytes of the file (76 bytes, the
    /// last one padding); DataFetchingService joins the frames and cuts them to 75 bytes.
    ///
    ///  byte  0      layout version, 1
    ///  byte  1      BrandCode (the EnumBrand number the aid was fitted for)
    ///  byte  2      features, one bit each (bit 0 is the lowest):
    ///               bit 0 NeutralBrandFlag, bit 1 BinuaralFitted, bit 2 Aad, bit 3 Fb4H,
    ///               bit 4 ArcEnabled, bit 5 ArcPairingOverRfDisabled,
    ///               bit 6 OwnVoiceDetectionTraining, bit 7 IntelliLookAvailable
    ///  byte  3      bit 0 NeleAvailable; bits 1 to 7 are 0
    ///  bytes 4-5    the aid's configuration CRC, most significant byte first: the same two bytes
    ///               its Configuration Check characteristic (TaltalinHiService.ConfigurationCheck)
    ///               reports
    ///  byte  6      number of programs, 0 to 8
    ///  bytes 7-70   8 program records of 8 bytes; only the first "number of programs" are read:
    ///               +0 ProgramID (the program number ActiveProgramInfo.UserControl.CurrentProgram
    ///                  reports)
    ///               +1 ProgramNameLabel (EnumPnlSignia number; Name is that member's name)
    ///               +2 bit 0 ProgramType (0 Classic, 1 wireless), bit 1 TinitusMaskerVcAvailable,
    ///                  bit 2 CrosEnabledLeft, bit 3 CrosEnabledRight
    ///               +3 SoundControlShape
    ///               +4 volume (VC) of the program, +5 tinnitus volume, +6 sound balance (ScValue),
    ///               +7 CROS volume (CrossVcValue)
    ///  bytes 71-74  reserved, 0
    ///
    /// One aid's file knows one aid only: its CRC goes into both CrcLeft and CrcRight, and its
    /// volumes into both the Left and the Right values of each program. ConfigFileProcessor takes
    /// the Left values from the left aid's file and the Right values from the right aid's file when
    /// it merges the two.
    /// </summary>
    public class ConfigFileParser
    {
        private const string LogTag = "ConfigFileParser";

        public const int ConfigFileLength = 75;
        public const byte LayoutVersion = 1;
        public const int MaximumProgramCount = 8;
        public const int ProgramRecordLength = 8;

        private const int VersionIndex = 0;
        private const int BrandCodeIndex = 1;
        private const int FeaturesIndex = 2;
        private const int MoreFeaturesIndex = 3;
        private const int CrcIndex = 4;
        private const int CrcLength = 2;
        private const int ProgramCountIndex = 6;
        private const int FirstProgramIndex = 7;

        private readonly AnswerParserUtils _answerParserUtils;
        private readonly ILogger _logger;

        public ConfigFileParser(AnswerParserUtils answerParserUtils, ILogger logger)
        {
            _answerParserUtils = answerParserUtils;
            _logger = logger;
        }

        /// <summary>
        /// Throws an AnswerParserException for a file that is not 75 bytes, has another layout
        /// version or counts more than 8 programs.
        /// </summary>
        public ConfigFile ParseConfigFile(byte[] answerData)
        {
            if (null == answerData || ConfigFileLength != answerData.Length)
            {
                throw new AnswerParserException("ParseConfigFile() throwed an AnswerParserException - the config file must be " + ConfigFileLength + " bytes");
            }
            if (LayoutVersion != answerData[VersionIndex])
            {
                throw new AnswerParserException("ParseConfigFile() throwed an AnswerParserException - unknown layout version " + answerData[VersionIndex]);
            }
            int programCount = answerData[ProgramCountIndex];
            if (programCount > MaximumProgramCount)
            {
                throw new AnswerParserException("ParseConfigFile() throwed an AnswerParserException - " + programCount + " programs");
            }

            try
            {
                byte features = answerData[FeaturesIndex];
                byte moreFeatures = answerData[MoreFeaturesIndex];
                byte[] crcBytes = new byte[CrcLength];
                Array.Copy(answerData, CrcIndex, crcBytes, 0, CrcLength);
                int crc = _answerParserUtils.ByteArrayToInt(crcBytes);

                var configFile = new ConfigFile
                {
                    BrandCode = answerData[BrandCodeIndex],
                    NeutralBrandFlag = IsBitSet(features, 0),
                    BinuaralFitted = IsBitSet(features, 1),
                    Aad = IsBitSet(features, 2),
                    Fb4H = IsBitSet(features, 3),
                    ArcEnabled = IsBitSet(features, 4),
                    ArcPairingOverRfDisabled = IsBitSet(features, 5),
                    OwnVoiceDetectionTraining = IsBitSet(features, 6),
                    IntelliLookAvailable = IsBitSet(features, 7),
                    NeleAvailable = IsBitSet(moreFeatures, 0),
                    CrcLeft = crc,
                    CrcRight = crc,
                    ProgramList = new List<Program>()
                };

                for (int i = 0; i < programCount; i++)
                {
                    configFile.ProgramList.Add(GetProgram(answerData, FirstProgramIndex + i * ProgramRecordLength));
                }

                _logger.Log(LogTag, "ConfigFile : BrandCode = " + configFile.BrandCode + ", Crc = " + crc + ", Programs = " + programCount);
                return configFile;
            }
            catch (Exception ex)
            {
                throw new AnswerParserException("ParseConfigFile() throwed an AnswerParserException: " + ex.Message);
            }
        }

        private Program GetProgram(byte[] answerData, int start)
        {
            byte flags = answerData[start + 2];
            int programNameLabel = answerData[start + 1];
            return new Program
            {
                Id = answerData[start],
                ProgramID = answerData[start],
                ProgramNameLabel = programNameLabel,
                Name = Enum.IsDefined(typeof(EnumPnlSignia), programNameLabel) ? ((EnumPnlSignia)programNameLabel).ToString() : programNameLabel.ToString(),
                ProgramType = IsBitSet(flags, 0) ? ProgramType.wireless : ProgramType.Classic,
                TinitusMaskerVcAvailable = IsBitSet(flags, 1),
                CrosEnabledLeft = IsBitSet(flags, 2),
                CrosEnabledRight = IsBitSet(flags, 3),
                SoundControlShape = answerData[start + 3],
                VcValueLeft = answerData[start + 4],
                VcValueRight = answerData[start + 4],
                TinnitusValueLeft = answerData[start + 5],
                TinnitusValueRight = answerData[start + 5],
                ScValue = answerData[start + 6],
                CrossVcValue = answerData[start + 7]
            };
        }

        private static bool IsBitSet(byte value, int bit)
        {
            return 0 != (value & (1 << bit));
        }
    }
}
