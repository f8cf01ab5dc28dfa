/*
 * Lays out a block as two four-wide integer fields, Gain at positions 4 to 7 and SoundBalance at
 * positions 0 to 3.
 */
namespace BluetoothLE.Core.BusinessLayer.AnswerParser
{
    public class FineTuningBlock : BaseBlock
    {
        public FineTuningBlock(int startIndex, int length)
            : base(startIndex, length)
        {
            Gain = new BlockInt(4, 4);
            SoundBalance = new BlockInt(0, 4);
        }

        public virtual BlockInt Gain { get; set; }
        public virtual BlockInt SoundBalance { get; set; }

    }
}
