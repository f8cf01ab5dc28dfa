/*
 * Maps a block onto the user-control fields; the constructor creates eleven of them, laid out from
 * StandBy at position 0 up to ReceiverMuted at 31.
 */
namespace BluetoothLE.Core.BusinessLayer.AnswerParser
{
    public class UserControlBlock : BaseBlock
    {
        public UserControlBlock(int startIndex, int length)
            : base(startIndex, length)
        {

            // Positions 0 to 7 hold StandBy at 0, CurrentProgram at 1 to 3 and CurrentVcPosition
            // at 4 to 7.
            CurrentVcPosition = new BlockInt(4, 4);
            CurrentProgram = new BlockInt(1, 3);
            StandBy = new BlockBool(0, 1);
            SoundBalance = new BlockInt(12, 4);
            AudioShoeDetected = new BlockBool(11, 1);
            TCoilDetected = new BlockBool(10, 1);
            // MixMode takes 8 to 9, next to the detector flags at 10 and 11; IntelliZoom and
            // TinnitusVc follow at 16 to 23, and positions 24 to 29 hold no field.
            MixMode = new BlockInt(8, 2);
            TinnitusVc = new BlockInt(20, 4);
            IntelliZoom = new BlockInt(16, 4);
            ReceiverMuted = new BlockBool(31, 1);
            MicMuted = new BlockBool(30, 1);
        }

        public virtual BlockInt CurrentVcPosition { get; set; }

        public virtual BlockInt CurrentProgram { get; set; }

        public virtual BlockInt SoundBalance { get; set; }

        public virtual BlockInt MixMode { get; set; }

        public virtual BlockInt TinnitusVc { get; set; }

        public virtual BlockInt IntelliZoom { get; set; }

        public virtual BlockBool StandBy { get; set; }

        public virtual BlockBool AudioShoeDetected { get; set; }

        public virtual BlockBool TCoilDetected { get; set; }

        public virtual BlockBool ReceiverMuted { get; set; }

        public virtual BlockBool MicMuted { get; set; }

        public virtual BlockBool DeviceLocked { get; set; }
    }
}
