// Stand-in for small shared pieces of the video SDK (FM.IceLink): the Action1/Action2 delegates of its
// events, Error, ParseAssistant, MathAssistant, JsonSerializer.SerializeString and the dynamic-value store that
// Connection and the WebSync client and arguments carry. Plain .NET underneath.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace FM.IceLink
{
    public delegate void Action1<T>(T p);

    public delegate void Action2<T1, T2>(T1 p1, T2 p2);

    /// <summary>An error result (SDP processing returns null for none).</summary>
    public class Error
    {
        public Error(string description)
            : this(description, null)
        {
        }

        public Error(string description, Exception exception)
        {
            Description = description;
            Exception = exception;
        }

        public string Description { get; private set; }

        public Exception Exception { get; private set; }

        public override string ToString()
        {
            return Description;
        }
    }

    public static class ParseAssistant
    {
        /// <summary>Parses a base-10 integer, invariant culture; false (and 0) when it is not one.</summary>
        public static bool TryParseIntegerValue(string s, out int value)
        {
            return int.TryParse(s == null ? null : s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
        }
    }

    public static class MathAssistant
    {
        public static int Min(int a, int b) { return Math.Min(a, b); }
        public static double Abs(double value) { return Math.Abs(value); }
    }

    public static class JsonSerializer
    {
        /// <summary>A string as a JSON string literal ("TCApp" becomes "\"TCApp\""); null becomes null.</summary>
        public static string SerializeString(string value)
        {
            return value == null ? "null" : System.Text.Json.JsonSerializer.Serialize(value);
        }

        /// <summary>The string a JSON string literal holds; null for "null" or text that is not a JSON string.</summary>
        public static string DeserializeString(string valueJson)
        {
            try
            {
                return valueJson == null ? null : System.Text.Json.JsonSerializer.Deserialize<string>(valueJson);
            }
            catch (System.Text.Json.JsonException)
            {
                return null;
            }
        }
    }

    /// <summary>A thread-safe bag of named values that the caller attaches to an object.</summary>
    public class Dynamic
    {
        private readonly object _DynamicLock = new object();
        private Dictionary<string, object> _DynamicProperties = new Dictionary<string, object>();

        public Dictionary<string, object> DynamicProperties
        {
            get { lock (_DynamicLock) { return _DynamicProperties; } }
            set { lock (_DynamicLock) { _DynamicProperties = value ?? new Dictionary<string, object>(); } }
        }

        /// <summary>The value stored under key, or null.</summary>
        public object GetDynamicValue(string key)
        {
            lock (_DynamicLock)
            {
                object value;
                return _DynamicProperties.TryGetValue(key, out value) ? value : null;
            }
        }

        public void SetDynamicValue(string key, object value)
        {
            lock (_DynamicLock)
            {
                _DynamicProperties[key] = value;
            }
        }

        /// <summary>Removes the value; false when there was none.</summary>
        public bool UnsetDynamicValue(string key)
        {
            lock (_DynamicLock)
            {
                return _DynamicProperties.Remove(key);
            }
        }
    }
}
