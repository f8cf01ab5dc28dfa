// Stand-in for Mono.Android's Org.Json: JSONObject (ToString gives real JSON text) and JSONException.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Org.Json
{
    public class JSONException : Exception
    {
        internal JSONException(string message)
            : base(message)
        {
        }
    }

    public class JSONObject : Java.Lang.Object
    {
        private static readonly JsonSerializerOptions Text = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        private readonly List<KeyValuePair<string, Java.Lang.Object>> _values = new List<KeyValuePair<string, Java.Lang.Object>>();

        public JSONObject()
        {
        }

        // As on Android: a null name throws, a null value removes the name.
        public JSONObject Put(string name, Java.Lang.Object value)
        {
            if (name == null)
            {
                throw new JSONException("Names must be non-null");
            }
            // A name put again moves last here; Android keeps its first place.
            _values.RemoveAll(v => v.Key == name);
            if (value != null)
            {
                _values.Add(new KeyValuePair<string, Java.Lang.Object>(name, value));
            }
            return this;
        }

        /// <summary>
        /// Android escapes '/'; this stub does not.
        /// </summary>
        public override string ToString() =>
            "{" + string.Join(",", _values.Select(v => JsonSerializer.Serialize(v.Key, Text) + ":" + ValueText(v.Value))) + "}";

        private static string ValueText(Java.Lang.Object value)
        {
            if (value is JSONObject json)
            {
                return json.ToString();
            }
            if (value is Java.Lang.JavaValue boxed && (boxed.Value is bool || boxed.Value is int || boxed.Value is long || boxed.Value is double || boxed.Value is float))
            {
                return JsonSerializer.Serialize(boxed.Value, Text);
            }
            return JsonSerializer.Serialize(value.ToString(), Text);
        }
    }
}
