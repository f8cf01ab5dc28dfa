/*
 * Describes a block of an answer with two four-wide fields: CrossLevel at positions 4 to 7 and
 * MicrophoneAttenuation at 0 to 3, so they do not overlap.
 */
namespace BluetoothLE.Core.BusinessLayer.AnswerParser
{
    public class AudioLevelsBlock : BaseBlock
    {
        public AudioLevelsBlock(int startIndex, int length)
            : base(startIndex, length)
        {
            CrossLevel = new BlockInt(4, 4);
            MicrophoneAttenuation = new BlockInt(0, 4);
        }
        public virtual BlockInt CrossLevel { get; set; }
        public virtual BlockInt MicrophoneAttenuation { get; set; }

    }
}
