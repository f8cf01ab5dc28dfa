/*
 * Side bits: Both is 0xC0, the OR of LeftHI 0x80 and RightHI 0x40; NoTrigger is an alias of None.
 */
namespace Foundation.Core.BusinessLayer.Commands
{
    public enum EnumTrigger
    {
        Both = 0xC0,
        LeftHI = 0x80,
        RightHI = 0x40,
        None = 0x00,
        NoTrigger = None
    }
}
