/*
 * Guid-backed identifier whose equality and hash both come from the Guid, so ids with the same
 * Guid match as dictionary keys.
 */
using System;

namespace GalneNix.Models
{
	public struct DeviceId
	{
		Guid _value;

		public Guid Value
		{
			get { return _value; }
			set { _value = value; }
		}

		public DeviceId(Guid value)
		{
			_value = value;
		}

		public override bool Equals(Object obj)
		{
			if (obj == null || obj.GetType() != typeof(DeviceId))
			{
				return false;
			}

			var oth = (DeviceId)obj;
			return this.Value.Equals(oth.Value);
		}

		public override int GetHashCode()
		{
			return Value.GetHashCode();
		}
	}
}
