namespace BluetoothLE.Core.BusinessLayer.AnswerParser
{
    /// <summary>
    /// Holds a single 5-bit field in bits 3–7, so the AudioStreamingSource value fits in 0–31. Bits
    /// 0–2 of the byte are not mapped.
    /// </summary>
    public class AudioStreamingSourcesBlock : BaseBlock
    {
        public AudioStreamingSourcesBlock(int startIndex, int length)
            : base(startIndex, length)
        {
            // Start 3 plus length 5 reaches exactly bit 8, so the field fills the upper part of
            // the byte.
            AudioStreamingSource = new BlockInt(3, 5);
        }

        /// <summary>
        /// This parameter defines audio source.
        /// For HI running iOS the parameter is bound to the set of local audio streaming sources. Please refer to [77] for a list of supported streaming sources.
        /// For HI running Android the parameter is bound to the list of bonded audio streaming devices (typical audio streaming source are FMFMCP, TV-Box, Remote control, etc.).
        /// A value of 0x00 is used to select no audio streaming source.
        /// </summary>
        public virtual BlockInt AudioStreamingSource { get; set; }
    }
}
