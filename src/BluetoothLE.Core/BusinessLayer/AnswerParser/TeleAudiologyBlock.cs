/*
 * Maps a block onto four four-wide gain fields, with band 4 lowest and band 1 highest.
 */
namespace BluetoothLE.Core.BusinessLayer.AnswerParser
{
    public class TeleAudiologyBlock : BaseBlock
    {
        public TeleAudiologyBlock(int startIndex, int length)
            : base(startIndex, length)
        {
            // Starts step by 5 while each width is 4, so GainBand4 covers 0 to 3 and position 4
            // lies between fields.
            GainBand4 = new BlockInt(0, 4);
            GainBand3 = new BlockInt(5, 4);
            GainBand2 = new BlockInt(10, 4);
            GainBand1 = new BlockInt(15, 4);
        }
        public virtual BlockInt GainBand1 { get; set; }

        public virtual BlockInt GainBand2 { get; set; }

        public virtual BlockInt GainBand3 { get; set; }

        public virtual BlockInt GainBand4 { get; set; }
    }
}
