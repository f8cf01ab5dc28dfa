/*
 * Maps one power-management byte onto two bit fields, each set up by the constructor as a start
 * bit and a bit count.
 */
namespace BluetoothLE.Core.BusinessLayer.AnswerParser
{
    /// <summary>
    /// LowBatteryInterval takes bits 0–1, allowing 0–3. BatteryStatus takes bits 2–7, allowing
    /// 0–63.
    /// </summary>
    public class PowerManagementBlock : BaseBlock
    {
        public PowerManagementBlock(int startIndex, int length)
            : base(startIndex, length)
        {

            // Start 2 plus length 6 reaches exactly bit 8, so BatteryStatus fills the byte above
            // LowBatteryInterval with no overlap.
            BatteryStatus = new BlockInt(2, 6);
            LowBatteryInterval = new BlockInt(0, 2);
        }

        public virtual BlockInt BatteryStatus { get; set; }
        public virtual BlockInt LowBatteryInterval { get; set; }
    }
}
