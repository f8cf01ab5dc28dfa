/*
 * Integer wrapper for a quiz option id that compares and hashes by its number.
 */
namespace GalneNix.Models
{
    public struct OptionId
    {
        public int Value
        {
            get;
            private set;
        }

        public OptionId(int optionId) : this()
        {
            this.Value = optionId;
        }

        public override int GetHashCode()
        {
            return this.Value.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            // Anything other than an OptionId, null included, compares unequal.
            if (!(obj is OptionId))
            {
                return false;
            }
            else
            {
                return ((OptionId)obj).Value == this.Value;
            }
        }
    }
}
