/*
 * Holds a device balance as a double; it can be built directly from a double, or implicitly from
 * an int through DeviceBalanceBuilder.
 */
using JetBrains.Annotations;
using TeleCare.Hi.Builder;

namespace TeleCare.Hi.Models
{
    public struct DeviceBalance
    {
        [UsedImplicitly]
        public double Value { get; private set; }

        [UsedImplicitly]
        public static readonly int BalanceDefaultValue = 0;

        [UsedImplicitly]
        public DeviceBalance(double value) : this()
        {
            Value = value;
        }

        /// <summary>
        /// Lets an int be used wherever a DeviceBalance is expected; the result comes from the
        /// builder rather than the constructor.
        /// </summary>
        [UsedImplicitly]
        public static implicit operator DeviceBalance(int balance)
        {
            return new DeviceBalanceBuilder().WithValue(balance).Build();
        }
    }
}
