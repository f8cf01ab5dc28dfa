using System.Collections.Generic;
using Foundation.Core.BusinessLayer.Commands;
using Foundation.Core.BusinessLayer.Configuration;

namespace BluetoothLE.Core.BusinessLayer.Commands
{
    /// <summary>
    /// Each constructor fills only the fields for its command kind, and the other fields stay at
    /// their defaults. Constructors that take no side set HiSide to EnumEarSide.Both, the side
    /// BleCommandManager sends to every paired aid.
    /// </summary>
    public class Command : ICommand
    {
        public byte BondRequest;
        public EnumCommand CommandType;
        public byte DeviceHandle;
        public EnumObleMuteState MuteState;
        public SoundIndicator SoundIndicator;
        public IDictionary<EnumFourBandEqualizer, int> FourBandValues;
        public byte Value1;
        public byte Value2;
        public byte VolumeLevel;

        public Command(EnumCommand commandType, byte value)
        {
            CommandType = commandType;
            Value1 = value;
            HiSide = EnumEarSide.Both;
        }
        public Command(EnumCommand commandType, byte value1, byte value2)
        {
            CommandType = commandType;
            Value1 = value1;
            Value2 = value2;
            HiSide = EnumEarSide.Both;
        }

        public Command(EnumCommand commandType, byte value, EnumEarSide hiSide)
        {
            CommandType = commandType;
            Value1 = value;
            HiSide = hiSide;
        }

        /// <summary>
        /// The command id comes before the type in the parameters, which tells this overload apart
        /// from the value-based one.
        /// </summary>
        public Command(byte cmdId, EnumCommand commandType)
        {
            CommandType = commandType;
            CommandId = cmdId;
            HiSide = EnumEarSide.Both;
        }

        public Command(byte cmdId, EnumEarSide hiSide, EnumCommand commandType)
        {
            CommandType = commandType;
            CommandId = cmdId;
            HiSide = hiSide;
        }

        /// <summary>
        /// Used for bonded-device access. Both bond request and device handle are carried.
        /// </summary>
        public Command(EnumCommand commandType, byte bondRequest, byte deviceHandle, EnumEarSide hiSide)
        {
            CommandType = commandType;
            BondRequest = bondRequest;
            DeviceHandle = deviceHandle;
            HiSide = hiSide;
        }
        /// <summary>
        /// Used for OBLE volume. VolumeLevel and MuteState are set, and Value1 is left at 0.
        /// </summary>
        public Command(EnumCommand commandType, byte volumeLevel, EnumObleMuteState muteState)
        {
            CommandType = commandType;
            VolumeLevel = volumeLevel;
            MuteState = muteState;
            HiSide = EnumEarSide.Both;
        }

        /// <summary>
        /// Used for the program change, which carries the sound indicator played on the switch.
        /// </summary>
        public Command(EnumCommand commandType, byte value, SoundIndicator soundIndicator)
        {
            CommandType = commandType;
            Value1 = value;
            SoundIndicator = soundIndicator;
            HiSide = EnumEarSide.Both;
        }

        /// <summary>
        /// Used for the 4-band equalizer: the gain of each band in dB.
        /// </summary>
        public Command(EnumCommand commandType, IDictionary<EnumFourBandEqualizer, int> fourBandValues, EnumEarSide hiSide)
        {
            CommandType = commandType;
            FourBandValues = fourBandValues;
            HiSide = hiSide;
        }
        public byte CommandId { get; set; }
        public EnumCommandClassifier Classifier { get; set; }

        /// <summary>
        /// Side of HI
        /// </summary>
        public EnumEarSide HiSide { get; set; }
    }
}
