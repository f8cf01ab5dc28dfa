using Foundation.Core.BusinessLayer.Configuration;
using Foundation.Core.BusinessLayer.DBManager;

namespace Foundation.Core.BusinessLayer.Manager
{
    /// <summary>
    /// The acoustic pairing id of each side, shared by the apps that drive the same hearing aids.
    /// </summary>
    public interface ISharedPairingChannel
    {
        bool IsPairingIdExists(EnumEarSide earSide);
        byte GetPairingId(EnumEarSide earSide);
        bool IsPairingIdChanged(byte pairingId, EnumEarSide earSide);
        void SavePairingId(byte pairingId, EnumEarSide earSide);
    }

    public class SharedPairingChannel : ISharedPairingChannel
    {
        private readonly FoundationDataBase _dataBase;

        public SharedPairingChannel(FoundationDataBase dataBase)
        {
            _dataBase = dataBase;
        }

        private static string Key(EnumEarSide earSide)
        {
            return "PairingId." + earSide;
        }

        public bool IsPairingIdExists(EnumEarSide earSide)
        {
            return _dataBase.Get<byte?>(Key(earSide)).HasValue;
        }

        public byte GetPairingId(EnumEarSide earSide)
        {
            return _dataBase.Get<byte?>(Key(earSide)) ?? 0;
        }

        /// <summary>
        /// True when a stored id differs from the one given; no stored id is no change.
        /// </summary>
        public bool IsPairingIdChanged(byte pairingId, EnumEarSide earSide)
        {
            var stored = _dataBase.Get<byte?>(Key(earSide));
            return stored.HasValue && stored.Value != pairingId;
        }

        public void SavePairingId(byte pairingId, EnumEarSide earSide)
        {
            _dataBase.Set<byte?>(Key(earSide), pairingId);
        }
    }
}
