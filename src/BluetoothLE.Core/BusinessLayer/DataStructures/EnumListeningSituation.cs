namespace BluetoothLE.Core.BusinessLayer.DataStructures
{
    /// <summary>
    /// The listening situations the aids classify; Fb4HPackage Class1Raw..Class6Raw count minutes in
    /// SpeechInQuiet, SpeechInNoise, Noise, Music, Car and Quiet.
    /// </summary>
    public enum EnumListeningSituation
    {
        Quiet,
        SpeechInQuiet,
        Noise,
        SpeechInNoise,
        Car,
        Music
    }
}
