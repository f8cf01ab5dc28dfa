/*
 * String wrapper for a localization key that converts implicitly to and from string and compares
 * by its text.
 */
namespace GalneNix.Models
{
    public struct LocalizationId
    {
        public string Value
        {
            get;
            private set;
        }

        public LocalizationId(string id) : this()
        {
            this.Value = id;
        }

        public override bool Equals(object obj)
        {
            if (obj.GetType() != typeof(LocalizationId))
            {
                return false;
            }

            // object.Equals treats two null values as equal, so two default instances compare
            // equal.
            return object.Equals(((LocalizationId)obj).Value, this.Value);
        }

        public override int GetHashCode()
        {
            return this.Value.GetHashCode();
        }

        public static implicit operator string(LocalizationId id)
        {
            return id.Value;
        }

        /// <summary>
        /// Any string, null included, converts implicitly, so a plain string can be passed wherever
        /// a LocalizationId is expected.
        /// </summary>
        public static implicit operator LocalizationId(string id)
        {
            return new LocalizationId(id);
        }
    }
}
