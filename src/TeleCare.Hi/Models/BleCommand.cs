/*
 * Describes one device command and packs it into a five-byte payload. Derived commands pick a
 * constructor to set the command id and first value, then fill the remaining fields.
 * GetCommandString encodes them. The service, characteristic, operation and side fields travel
 * alongside the payload rather than inside it.
 */
using TeleCare.Hi.Ble.Types;
using TeleCare.Hi.Core.Models;
using TeleCare.Hi.Core.Types;

namespace TeleCare.Hi.Models
{
    public abstract class BleCommand : ICommand
    {
        private EnumSide _hiSide = EnumSide.Both;

        protected BleCommand()
        {
        }

        /// <summary>
        /// The constructors that take a byte clear Value2 to Value6 and set Trigger to None, Ack to
        /// NoAck and SoundIndicator to Beep. The side-only and parameterless constructors leave
        /// those fields at their type defaults.
        /// </summary>
        protected BleCommand(byte value)
        {
            Value1 = value;
            Value2 = Value3 = Value4 = Value5 = Value6 = 0;
            Trigger = EnumTrigger.None;
            Ack = EnumAck.NoAck;
            SoundIndicator = EnumSoundIndicator.Beep;
        }

        protected BleCommand(EnumSide hiSide)
        {
            HiSide = hiSide;
        }

        protected BleCommand(byte value, EnumSide hiSide)
        {
            Value1 = value;
            Value2 = Value3 = Value4 = Value5 = Value6 = 0;
            HiSide = hiSide;
            Trigger = EnumTrigger.None;
            Ack = EnumAck.NoAck;
            SoundIndicator = EnumSoundIndicator.Beep;
        }

        protected BleCommand(byte commandID, byte value)
        {
            CommandId = commandID;
            Value1 = value;
            Value2 = Value3 = Value4 = Value5 = Value6 = 0;
            Trigger = EnumTrigger.None;
            Ack = EnumAck.NoAck;
            SoundIndicator = EnumSoundIndicator.Beep;
        }

        public byte CommandId { get; set; }
        public EnumCommandClassifier Classifier { get; set; }
        public EnumAck Ack;
        public string CharacteristicUuid;
        protected EnumSoundIndicator SoundIndicator;
        public EnumBleOperation Operation;
        public string ServiceUuid;
        protected EnumTrigger Trigger;
        public byte Value1;
        public byte Value2;
        public byte Value3;
        public byte Value4;
        public byte Value5;
        public byte Value6;

        public virtual EnumSide HiSide
        {
            get { return _hiSide; }
            set { _hiSide = value; }
        }

        /// <summary>
        /// Each pair of values is ORed into one byte, high nibble and low nibble, so each value is
        /// expected to be in 0–15. With Value2 = 1 and Value1 = 3 the last byte is 0x13, but Value1
        /// = 0x13 alone would also set bit 4. Bits shifted above the eighth are dropped by the byte
        /// cast. Trigger, Ack and CommandId share one byte the same way.
        /// </summary>
        public virtual byte[] GetCommandString()
        {
            return new[]
            {
                (byte) Classifier,
                (byte) ((byte) Trigger | (byte) Ack | CommandId), 
                (byte) ((byte) SoundIndicator | Value6 << 4 | Value5),
                (byte) (Value4 << 4 | Value3), (byte) (Value2 << 4 | Value1)
            };
        }
    }
}
