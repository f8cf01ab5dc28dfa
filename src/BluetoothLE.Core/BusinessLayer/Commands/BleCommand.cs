namespace BluetoothLE.Core.BusinessLayer.Commands
{
    using System.Collections.Generic;

    using Foundation.Core.BusinessLayer.Commands;
    using Foundation.Core.BusinessLayer.Configuration;

    /// <summary>
    /// Abstract BleCommand
    /// </summary>
    public abstract class BleCommand : ICommand
    {
        #region Fields

        /// <summary>
        /// Technical ACK
        /// </summary>
        public EnumAck Ack;

        /// <summary>
        /// Characteristic UUID
        /// </summary>
        public string CharacteristicUuid;

        /// <summary>
        /// BLE Operation
        /// </summary>
        public EnumBleOperation Operation;

        /// <summary>
        /// Service UUID
        /// </summary>
        public string ServiceUuid;

        /// <summary>
        /// Ear side
        /// </summary>
        private EnumEarSide _hiSide = EnumEarSide.None;

        /// <summary>
        /// Sound Indicator I Beep or Signal Tone etc.
        /// </summary>
        private SoundIndicator _soundIndicator;

        /// <summary>
        /// Trigger
        /// </summary>
        protected EnumTrigger Trigger;

        /// <summary>
        /// Value1 command's Byte[2]
        /// </summary>
        public byte Value1;

        /// <summary>
        /// Value2 command's Byte[3]
        /// </summary>
        public byte Value2;

        /// <summary>
        /// Value3 command's Byte[4]
        /// </summary>
        public byte Value3;

        /// <summary>
        /// Value4 command's Byte[5]
        /// </summary>
        public byte Value4;

        /// <summary>
        /// Value5 command's Byte[6]
        /// </summary>
        public byte Value5;

        /// <summary>
        /// Value6 command's Byte[7]
        /// </summary>
        public byte Value6;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="BleCommand"/> class.
        /// </summary>
        protected BleCommand()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BleCommand"/> class.
        /// Command constructor
        /// </summary>
        /// <param name="value">command value to be set</param>
        protected BleCommand(byte value)
        {
            this.Value1 = value;
            // Every byte slot is reset to 0 so that unused fields add no bits to the frame.
            this.Value2 = this.Value3 = this.Value4 = this.Value5 = this.Value6 = 0;
            this.HiSide = EnumEarSide.None;
            this.Trigger = EnumTrigger.NoTrigger;
            this.Ack = EnumAck.NoAck;
            this.SoundIndicator = SoundIndicator.Disable;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BleCommand" /> class.
        /// </summary>
        /// <param name="hiSide">The hi side.</param>
        protected BleCommand(EnumEarSide hiSide)
        {
            // This constructor sets only the side. The trigger, ack, sound indicator and values
            // keep their default values, which are zero for the enums unless those enums define
            // otherwise.
            this.HiSide = hiSide;
        }

        /// <summary>
        /// Parameterized constructor
        /// </summary>
        /// <param name="value">value to be set</param>
        /// <param name="soundIndicator">Sound Indicator</param>
        protected BleCommand(byte value, SoundIndicator soundIndicator)
        {
            this.Value1 = value;
            this.Value2 = this.Value3 = this.Value4 = this.Value5 = this.Value6 = 0;
            this.HiSide = EnumEarSide.None;
            this.Trigger = EnumTrigger.NoTrigger;
            this.Ack = EnumAck.NoAck;
            this.SoundIndicator = soundIndicator;
        }

        /// <summary>
        /// Parameterized constructor
        /// </summary>
        /// <param name="value">value to be set</param>
        /// <param name="hiSide">integer value representing EarSide</param>
        protected BleCommand(byte value, EnumEarSide hiSide)
        {
            this.Value1 = value;
            this.Value2 = this.Value3 = this.Value4 = this.Value5 = this.Value6 = 0;
            this.HiSide = hiSide;
            this.Trigger = EnumTrigger.NoTrigger;
            this.Ack = EnumAck.NoAck;
            this.SoundIndicator = SoundIndicator.Disable;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BleCommand" /> class.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="hiSide">The hi side.</param>
        protected BleCommand(IDictionary<EnumFourBandEqualizer, int> value, EnumEarSide hiSide)
        {
            // The equalizer values in the dictionary are not stored. Value1 to Value6 stay 0
            // unless a subclass sets them.
            this.HiSide = hiSide;
            this.Trigger = EnumTrigger.NoTrigger;
            this.Ack = EnumAck.NoAck;
            this.SoundIndicator = SoundIndicator.Disable;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BleCommand" /> class.
        /// </summary>
        /// <param name="commandID">The command ID.</param>
        /// <param name="value">The value.</param>
        protected BleCommand(byte commandID, byte value)
        {
            this.CommandId = commandID;
            this.Value1 = value;
            this.Value2 = this.Value3 = this.Value4 = this.Value5 = this.Value6 = 0;
            this.HiSide = EnumEarSide.None;
            this.Trigger = EnumTrigger.NoTrigger;
            this.Ack = EnumAck.NoAck;
            this.SoundIndicator = SoundIndicator.Disable;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the command ID.
        /// </summary>
        /// <value>Proved Command ids.</value>
        public byte CommandId { get; set; }

        /// <summary>
        /// Gets or sets the classifier.
        /// </summary>
        /// <value>The classifier.</value>
        public EnumCommandClassifier Classifier { get; set; }

        /// <summary>
        /// Gets or sets the ear side defining which instance of Hi to process command.
        /// </summary>
        public EnumEarSide HiSide
        {
            get
            {
                return this._hiSide;
            }

            set
            {
                this._hiSide = value;
            }
        }

        /// <summary>
        /// Gets or sets I Beep or Signal Tone etc.
        /// </summary>
        public SoundIndicator SoundIndicator
        {
            get
            {
                return this._soundIndicator;
            }

            set
            {
                this._soundIndicator = value;
            }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Gets the command string.
        /// </summary>
        /// <returns>Byte Array to be sent over characteristics</returns>
        public virtual byte[] GetCommandString()
        {
            // Builds a five-byte frame. Byte 0 is the classifier. Byte 1 ORs the trigger, ack and
            // command id together, so their bits must not overlap. Byte 2 puts the sound indicator
            // in bit 7, Value6 from bit 3 and Value5 in the low bits. Bytes 3 and 4 each pack two
            // values: the high one is shifted left by 4 and the low one sits in the low nibble.
            // Example: Value2 = 1 and Value1 = 5 give 0x15. No value is masked, so a value wider
            // than its slot spills into the bits of its neighbour, and anything above bit 7 is
            // lost by the byte cast.
            return new[]
                       {
                           (byte)this.Classifier, (byte)((int)this.Trigger | (int)this.Ack | this.CommandId),
                           (byte)((int)this.SoundIndicator << 7 | this.Value6 << 3 | this.Value5),
                           (byte)(this.Value4 << 4 | this.Value3), (byte)(this.Value2 << 4 | this.Value1)
                       };
        }

        #endregion
    }
}
