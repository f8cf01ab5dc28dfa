/*
 * Acknowledgement flag values: Ack is the single bit 0x20, and NoAck is 0.
 */
namespace Foundation.Core.BusinessLayer.Commands
{
    public enum EnumAck
    {
        NoAck =0x00,
        Ack=0x20
    }
}
