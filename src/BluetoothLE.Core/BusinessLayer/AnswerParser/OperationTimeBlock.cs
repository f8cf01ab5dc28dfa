/*
 * Maps a block onto one integer field, OperationTime, that starts at position 0 and spans 24
 * positions.
 */
namespace BluetoothLE.Core.BusinessLayer.AnswerParser
{
    public class OperationTimeBlock : BaseBlock
    {
        public OperationTimeBlock(int startIndex, int length)
            : base(startIndex, length)
        {
            OperationTime = new BlockInt(0, 24);
        }
        public virtual BlockInt OperationTime { get; set; }
    }
}
