/*
 * Names an integer field of a block by start index and length; Value stays 0 until something
 * assigns it.
 */
namespace BluetoothLE.Core.BusinessLayer.AnswerParser
{
    public class BlockInt
    {
        public BlockInt(int startIndex, int length)
        {
            StartIndex = startIndex;
            Length = length;
        }
        
        public int Value { get; set; }

        public int StartIndex { get; set; }
        public int Length { get; set; }
    }
}
