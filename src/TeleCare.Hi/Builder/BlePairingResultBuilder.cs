/*
 * Turns a BLE pairing status reported as EnumBlePairingStatus into a BlePairingResult holding the
 * simpler BlePairingStatus. Callers set the status with WithStatus and then call Build.
 */
using TeleCare.Hi.Ble.Types;
using TeleCare.Hi.Models;
using TeleCare.Hi.Types;

namespace TeleCare.Hi.Builder
{
    public class BlePairingResultBuilder
    {
        EnumBlePairingStatus _enumBlePairingStatus;
        public BlePairingResult Build()
        {
            BlePairingStatus pairingStatus;

            // Five failure statuses collapse to Failed and Success becomes Paired. Any value not
            // listed here becomes None. A builder used without WithStatus maps whatever the enum's
            // zero value is.
            switch (_enumBlePairingStatus)
            {
                case EnumBlePairingStatus.Busy:
                case EnumBlePairingStatus.Error:
                case EnumBlePairingStatus.HeadseNotPresent:
                case EnumBlePairingStatus.HiPidUnknown:
                case EnumBlePairingStatus.NotActivated:
                    pairingStatus = BlePairingStatus.Failed;
                    break;
                case EnumBlePairingStatus.Success:
                    pairingStatus = BlePairingStatus.Paired;
                    break;
                default:
                    pairingStatus = BlePairingStatus.None;
                    break;
            }

            return new BlePairingResult(pairingStatus);
        }

        public BlePairingResultBuilder WithStatus(EnumBlePairingStatus pairingStatus)
        {
            _enumBlePairingStatus = pairingStatus;
            return this;
        }
    }
}
