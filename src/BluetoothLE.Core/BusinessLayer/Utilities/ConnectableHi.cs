using Foundation.Core.BusinessLayer.Configuration;

namespace BluetoothLE.Core.BusinessLayer.Utilities
{
    /// <summary>
    /// An aid read during the Android scan: its own and its partner's hearing-aid id (the partner id is
    /// empty for an aid without a partner), its ear side, name, device id (Guid) and signal strength.
    /// Id is its position in the scanned device list.
    /// </summary>
    public class ConnectableHi
    {
        public ConnectableHi(int id, string hiId, string partnerHiId, EnumEarSide earSide, string hiName, string guid,
            int rssiSignalStrength)
        {
            Id = id;
            HiId = hiId;
            PartnerHiId = partnerHiId;
            EarSide = earSide;
            HiName = hiName;
            Guid = guid;
            RssiSignalStrength = rssiSignalStrength;
        }

        public int Id { get; private set; }

        public string HiId { get; private set; }

        public string PartnerHiId { get; private set; }

        public EnumEarSide EarSide { get; private set; }

        public string HiName { get; private set; }

        public string Guid { get; private set; }

        public int RssiSignalStrength { get; private set; }
    }
}
