/*
 * Wraps one pairing channel value of any type, with a helper that creates integer channels for a
 * range.
 */
using System.Collections.Generic;

namespace TeleCare.Hi.Models
{
    public struct PairingChannel<TValue>
    {
        private TValue _value;

        public TValue Value
        {
            get { return _value; }
            set { _value = value; }
        }

        public PairingChannel(TValue value)
        {
            _value = value;
        }

        /// <summary>
        /// Both ends are inclusive: (1, 3) gives channels 1, 2 and 3, and a start greater than the
        /// end gives an empty list. It always returns int channels, whatever TValue it is called
        /// through.
        /// </summary>
        public static IEnumerable<PairingChannel<int>> FromIntegerRange(int start, int end)
        {
            var list = new List<PairingChannel<int>>();
            for (var i = start; i <= end; i++)
                list.Add(new PairingChannel<int>(i));
            return list;
        }

        public override string ToString()
        {
            return string.Format("PairingChannel Value: {0}", Value);
        }
    }
}
