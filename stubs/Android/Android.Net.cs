// Stand-in for Mono.Android's Android.Net.Uri: an immutable URI string.
namespace Android.Net
{
    public sealed class Uri : Java.Lang.Object
    {
        private readonly string _text;

        private Uri(string text)
        {
            _text = text;
        }

        /// <summary>
        /// Null gives an empty URI; Android's Uri.parse throws instead.
        /// </summary>
        public static Uri Parse(string uriString) => new Uri(uriString ?? string.Empty);

        public override string ToString() => _text;

        public override bool Equals(object obj) => obj is Uri other && other._text == _text;

        public override int GetHashCode() => _text.GetHashCode();
    }
}
