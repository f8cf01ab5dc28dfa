namespace Foundation.Core.BusinessLayer.Configuration
{
    /// <summary>
    /// The side of a hearing aid. The parts spell the sides several ways; each spelling is an alias of one value.
    /// Left and Right have no spelling but LEFT and RIGHT: data logging stores and posts the side's name upper-cased,
    /// and of several aliases ToString gives any one.
    /// </summary>
    public enum EnumEarSide
    {
        None,
        Left,
        Right,
        Both,
        Monaural,
        Invalid,
        NoSide = None,
        UNSET = None,
        LEFT = Left,
        RIGHT = Right,
        BOTH = Both,
        BINAURAL = Both,
        BinauralPairing = Both
    }

    public enum EnumApplication
    {
        GalneNix,
        Amebis,
        Siemens
    }

    public enum EnumBrand
    {
        Common,
        Belverio,
        MyHearing,
        BrandNeutral,
        Brand_A_and_M,
        Brand_Audionova,
        Brand_Audioservice,
        Brand_BasicConnexx,
        Brand_BasicMiracleEar,
        Brand_BasicSiemens,
        Brand_Costco,
        Brand_Hansaton,
        Brand_Invalid,
        Brand_MiracleEar,
        Brand_RION,
        Brand_Rexton,
        Brand_Siemens,
        Brand_Symphonix,
        Brand_Test,
        Brand_Unknown
    }

    public enum EnumLanguage
    {
        English,
        German,
        French,
        Italian,
        Spanish,
        Dutch,
        Danish,
        Swedish,
        Norwegian,
        Poland,
        Portuguese,
        Czech,
        Hungarian,
        Russian,
        Turkish,
        Japanese,
        Korean,
        Chinese,
        Taiwanese
    }

    public enum EnumAppState
    {
        Undefined,
        InForeground,
        InBackground,
        BackGroundState = InBackground
    }

    /// <summary>
    /// How the app reaches the hearing aids: acoustically (AcMode), over Bluetooth LE (RfMode), or a step of pairing.
    /// The parts name the two ways several ways; each name is an alias of one value (the mode is stored as its number).
    /// </summary>
    public enum EnumAppMode
    {
        AcMode,
        Idle,
        RfMode,
        TryMe,
        FirmwareUpdate,
        FIRST_FIT_REMIND,
        ARCDevice,
        CustomerApp,
        AppModeV2,
        Service,
        Max,
        Default = AcMode,
        Connected = AcMode,
        Running = RfMode,
        Online = RfMode,
        Bluetooth = RfMode
    }

    public enum SoundIndicator
    {
        Disable,
        Enable,
        NO_SOUND = Disable
    }
}
