/*
 * Splits a block into the Fb4HData flag at position 4 and a three-wide Classifier at positions 5
 * to 7, so the two do not overlap.
 */
namespace BluetoothLE.Core.BusinessLayer.AnswerParser
{
    public class ClasifierBlock : BaseBlock
    {
        public ClasifierBlock(int startIndex, int length)
            : base(startIndex, length)
        {

            Classifier = new BlockInt(5, 3);
            Fb4HData = new BlockBool(4, 1);
        }

        public virtual BlockBool Fb4HData { get; set; }
        public virtual BlockInt Classifier { get; set; }
    }

}
