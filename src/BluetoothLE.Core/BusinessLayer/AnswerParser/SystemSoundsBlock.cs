/*
 * Maps a block onto seven one-wide system-sound flags placed at positions 7 down to 1, one flag
 * per position.
 */
namespace BluetoothLE.Core.BusinessLayer.AnswerParser
{
    public class SystemSoundsBlock : BaseBlock
    {
        public SystemSoundsBlock(int startIndex, int length)
            : base(startIndex, length)
        {
           
            // Each flag owns a distinct position, from HpChange at 7 to LowBattery at 1; position
            // 0 is the only one no flag takes, so a new flag placed anywhere else would overlap an
            // existing one.
            HpChange = new BlockBool(7, 1);
            PowerOnOff = new BlockBool(6, 1);
            IZoomUpDownLimit = new BlockBool(5, 1);
            VcScChange = new BlockBool(4, 1);
            VcScUpDownLimit = new BlockBool(3, 1);
            VcScDefault = new BlockBool(2, 1);
            LowBattery = new BlockBool(1, 1);
        }
        public virtual BlockBool HpChange { get; set; }
        public virtual BlockBool VcScUpDownLimit { get; set; }
        public virtual BlockBool VcScChange { get; set; }
        public virtual BlockBool VcScDefault { get; set; }
        public virtual BlockBool IZoomUpDownLimit { get; set; }
        public virtual BlockBool PowerOnOff { get; set; }
        public virtual BlockBool LowBattery { get; set; }
    }
}
