namespace ARC.Core
{
    public sealed class ToneGenerationParameters
    {
        private static readonly ToneGenerationParameters _instance = new ToneGenerationParameters();

        private ToneGenerationParameters()
        {
            SampleRate = 44100;
        }

        public static ToneGenerationParameters Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Samples per second of every tone; 44.1 kHz is played by every Android device.
        /// </summary>
        public int SampleRate { get; private set; }
    }
}
