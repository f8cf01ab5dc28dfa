/*
 * Plain data with no behaviour. ConfigFileManager saves and loads it whole as one JSON value, so
 * adding or renaming a property changes what is stored and read back.
 */
using System.Collections.Generic;

namespace Foundation.Core.BusinessLayer.DataStructures
{
    /// <summary>
    /// The fitting configuration read from a hearing aid: its features, brand, checksums and programs.
    /// </summary>
    public class ConfigFile
    {
        public int BrandCode { get; set; }

        public bool NeutralBrandFlag { get; set; }

        public int CrcLeft { get; set; }

        public int CrcRight { get; set; }

        public bool BinuaralFitted { get; set; }

        public bool Aad { get; set; }

        public bool Fb4H { get; set; }

        public bool ArcEnabled { get; set; }

        public bool ArcPairingOverRfDisabled { get; set; }

        public bool OwnVoiceDetectionTraining { get; set; }

        public bool IntelliLookAvailable { get; set; }

        public bool NeleAvailable { get; set; }

        /// <summary>
        /// A new instance starts with an empty list rather than null.
        /// </summary>
        public List<Program> ProgramList { get; set; } = new List<Program>();
    }
}
