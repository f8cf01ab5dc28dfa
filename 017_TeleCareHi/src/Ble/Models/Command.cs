using TeleCare.Hi.Ble.Types;
using TeleCare.Hi.Core.Models;
using TeleCare.Hi.Core.Types;
using TeleCare.Hi.Models;

namespace TeleCare.Hi.Ble.Models
{
    /// <summary>
    /// Each constructor fills only the fields for its command kind, and the other fields stay at
    /// their defaults. Constructors that take no side leave HiSide as EnumSide.Invalid.
    /// </summary>
    public class Command : ICommand
    {
        public byte BondRequest;
        public EnumCommand CommandType;
        public byte DeviceHandle;
        public EnumObleMuteState MuteState;
        public byte Value1;
        public byte Value2;
        public byte VolumeLevel;

        /// <summary>
        /// This is the only constructor with a default communication mode, which is BluetoothLe.
        /// </summary>
        public Command(EnumCommand commandType, byte value, HiCommunicationMode forceCommandMode =  HiCommunicationMode.BluetoothLe)
        {
            CommandType = commandType;
            Value1 = value;
            HiSide = EnumSide.Invalid;
            ForceCommandMode = forceCommandMode;
        }
        public Command(EnumCommand commandType, byte value1, byte value2, HiCommunicationMode forceCommandMode)
        {
            CommandType = commandType;
            Value1 = value1;
            Value2 = value2;
            HiSide = EnumSide.Invalid;
            ForceCommandMode = forceCommandMode;
        }

        public Command(EnumCommand commandType, byte value, EnumSide hiSide, HiCommunicationMode forceCommandMode)
        {
            CommandType = commandType;
            Value1 = value;
            HiSide = hiSide;
            ForceCommandMode = forceCommandMode;
        }

        /// <summary>
        /// The command id comes before the type in the parameters, which tells this overload apart
        /// from the value-based one.
        /// </summary>
        public Command(byte cmdId, EnumCommand commandType,  HiCommunicationMode forceCommandMode)
        {
            CommandType = commandType;
            CommandId = cmdId;
            HiSide = EnumSide.Invalid;
            ForceCommandMode = forceCommandMode;
        }

        public Command(byte cmdId, EnumSide hiSide, EnumCommand commandType, HiCommunicationMode forceCommandMode)
        {
            CommandType = commandType;
            CommandId = cmdId;
            HiSide = hiSide;
            ForceCommandMode = forceCommandMode;
        }

        /// <summary>
        /// Used for bonded-device access. Both bond request and device handle are carried.
        /// </summary>
        public Command(EnumCommand commandType, byte bondRequest, byte deviceHandle, EnumSide hiSide, HiCommunicationMode forceCommandMode)
        {
            CommandType = commandType;
            BondRequest = bondRequest;
            DeviceHandle = deviceHandle;
            HiSide = hiSide;
            ForceCommandMode = forceCommandMode;
        }
        /// <summary>
        /// Used for OBLE volume. VolumeLevel and MuteState are set, and Value1 is left at 0.
        /// </summary>
        public Command(EnumCommand commandType, byte volumeLevel, EnumObleMuteState muteState, HiCommunicationMode forceCommandMode)
        {
            CommandType = commandType;
            VolumeLevel = volumeLevel;
            MuteState = muteState;
            HiSide = EnumSide.Invalid;
            ForceCommandMode = forceCommandMode;
        }
        public HiCommunicationMode ForceCommandMode { get; set; }
        public byte CommandId { get; set; }
        public EnumCommandClassifier Classifier { get; set; }

        /// <summary>
        /// Side of HI
        /// </summary>
        public EnumSide HiSide { get; set; }
    }
}
