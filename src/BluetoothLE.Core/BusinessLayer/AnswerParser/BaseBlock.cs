/*
 * Records where a block lies within an answer, by start index and length, and carries the answer
 * bytes.
 */
namespace BluetoothLE.Core.BusinessLayer.AnswerParser
{
    public class BaseBlock
    {
        public BaseBlock(int startIndex, int length)
        {
            StartIndex = startIndex;
            Length = length;
        }

        public BaseBlock()
        {
            StartIndex = 0;
            Length = 1;
        }

        /// <summary>
        /// Null until something assigns it.
        /// </summary>
        public byte[] ByteArray { get; set; }
        public int StartIndex { get; set; }
        public int Length { get; set; }
    }
}
