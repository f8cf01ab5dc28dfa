namespace Foundation.Core.BusinessLayer.DataStructures
{
    /// <summary>
    /// A hearing program as the hearing aids hold it, with the last values sent for it on each side.
    /// </summary>
    public class Program
    {
        public int Id { get; set; }

        public int ProgramID { get; set; }

        public string Name { get; set; }

        public int ProgramNameLabel { get; set; }

        public ProgramType ProgramType { get; set; }

        public int SoundControlShape { get; set; }

        public bool TinitusMaskerVcAvailable { get; set; }

        public bool CrosEnabledLeft { get; set; }

        public bool CrosEnabledRight { get; set; }

        public byte VcValueLeft { get; set; }

        public byte VcValueRight { get; set; }

        public byte TinnitusValueLeft { get; set; }

        public byte TinnitusValueRight { get; set; }

        public byte ScValue { get; set; }

        public byte CrossVcValue { get; set; }
    }

    public enum ProgramType
    {
        Classic,
        wireless
    }

    public enum EnumSpatialConfigStatus
    {
        Inactive,
        Front,
        Back,
        Left,
        Right
    }

    /// <summary>
    /// Program name labels, the number a hearing aid reports for a program's name.
    /// </summary>
    public enum EnumPnlSignia
    {
        Universal,
        NoisyEnv,
        PhoneAcoustic,
        PhoneT,
        PhoneContinous,
        Music,
        Tv,
        OutdoorSports,
        Privacy,
        Tinnitus,
        InductionLoopT,
        InductionLoopMt,
        Easytek,
        MusicLive,
        MusicMusician,
        MusicRecord,
        PhoneMicT,
        PhoneTSignia,
        PhoneTwin,
        ReverberantRoom,
        Stream,
        Stroll
    }
}
