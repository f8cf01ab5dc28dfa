/*
 * Immutable wrapper around a double volume level; no range is enforced.
 */
namespace Telravio.Mobile.Audio.Models
{
    public struct Volume
    {
        public double Value { get; private set; }

        public Volume(double value) : this()
        {
            Value = value;
        }
    }
}
