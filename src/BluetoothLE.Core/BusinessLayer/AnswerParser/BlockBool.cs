/*
 * Names a one-wide flag of a block by start index and length; Value stays false until something
 * assigns it.
 */
namespace BluetoothLE.Core.BusinessLayer.AnswerParser
{
    public class BlockBool
    {
        public BlockBool(int startIndex, int length)
        {
            StartIndex = startIndex;
            Length = length;
        }

        public bool Value { get; set; }

        public int StartIndex { get; set; }
        public int Length { get; set; }
    }
}
