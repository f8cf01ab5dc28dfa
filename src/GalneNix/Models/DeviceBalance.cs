/*
 * Double balance wrapper; ints convert implicitly via DeviceBalanceBuilder. BalanceDefaultValue is
 * 7, but default(DeviceBalance) holds 0.
 */
using GalneNix.Builder;

namespace GalneNix.Models
{
	public struct DeviceBalance
	{
		public static readonly int BalanceDefaultValue = 7;

		public double Value { get; private set; }

		public DeviceBalance(double value) : this()
		{
			Value = value;
		}


		public static implicit operator DeviceBalance(int balance)
		{
			return new DeviceBalanceBuilder().WithValue(balance).Build();
		}
	}
}
