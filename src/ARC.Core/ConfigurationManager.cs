namespace ARC.Core
{
    /// <summary>
    /// The acoustic pairing state: the address every command tone carries and whether the hearing aids learnt it.
    /// </summary>
    public sealed class ConfigurationManager
    {
        private static readonly ConfigurationManager _instance = new ConfigurationManager();

        private ConfigurationManager()
        {
        }

        public static ConfigurationManager Instance
        {
            get { return _instance; }
        }

        public byte PairingAdress { get; set; }

        public bool IsPaired { get; set; }
    }
}
