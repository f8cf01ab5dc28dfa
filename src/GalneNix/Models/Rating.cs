/*
 * Observable integer rating; the value is set once in the constructor through the base class's
 * SetValue.
 */
namespace GalneNix.Models
{
    using Telravio.Core.MVVM;

    public class Rating : PropertyChangedHandlerBase
    {
        private int _value;

        public int Value
        {
            get
            {
                return this._value;
            }
            private set
            {
                this.SetValue(ref this._value, value);
            }
        }

        public Rating(int value)
        {
            this.Value = value;
        }
    }
}
