using System;
using System.Globalization;
using Android.Content;
using Android.Preferences;
using GalneNix.Services;
using AndroidApplication = Android.App.Application;

namespace GalneNix.Droid.Services
{
    /// <summary>
    /// Values in the app's default SharedPreferences, the store the push listener (AndroidAppGcmListenerService) reads
    /// MainActivity's "activity alive" flags from. A key holds one type: strings, booleans and ints as themselves,
    /// date-times as UTC text in the app's store format, byte arrays as Base64 text (a key without a value reads as one
    /// zero byte, which PushNotificationService.GetProgrammerId takes for "no id"). Writes are applied at once in
    /// memory (Apply).
    /// </summary>
    public class LocalValueStoreService : ILocalValueStoreService
    {
        /// <summary>
        /// Constants.LocalValueConfig.DateTimeStoreFormat.
        /// </summary>
        private const string DateTimeStoreFormat = "yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fff'Z'";

        private static ISharedPreferences Preferences => PreferenceManager.GetDefaultSharedPreferences(AndroidApplication.Context);

        public void StoreStringValue(string key, string value)
        {
            Edit(editor => editor.PutString(key, value));
        }

        public string ReadStringValue(string key)
        {
            return Preferences.GetString(key, null);
        }

        public void StoreBoolValue(string key, bool value)
        {
            Edit(editor => editor.PutBoolean(key, value));
        }

        public bool? ReadBoolValue(string key)
        {
            var preferences = Preferences;
            if (!preferences.Contains(key))
            {
                return null;
            }
            return preferences.GetBoolean(key, false);
        }

        public bool ReadBoolValue(string key, bool defaultValue)
        {
            return Preferences.GetBoolean(key, defaultValue);
        }

        public void StoreDateTimeValue(string key, DateTime dateTime)
        {
            var utc = dateTime.Kind == DateTimeKind.Local ? dateTime.ToUniversalTime() : dateTime;
            StoreStringValue(key, utc.ToString(DateTimeStoreFormat, CultureInfo.InvariantCulture));
        }

        public DateTime? ReadDateTimeValue(string key)
        {
            var text = ReadStringValue(key);
            if (text == null)
            {
                return null;
            }
            DateTime value;
            if (!DateTime.TryParseExact(text, DateTimeStoreFormat, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out value))
            {
                return null;
            }
            return value;
        }

        public void StoreIntValue(string key, int value)
        {
            Edit(editor => editor.PutInt(key, value));
        }

        public int? ReadIntValue(string key)
        {
            var preferences = Preferences;
            if (!preferences.Contains(key))
            {
                return null;
            }
            return preferences.GetInt(key, 0);
        }

        public void RemoveValue(string key)
        {
            Edit(editor => editor.Remove(key));
        }

        public void StoreByteValue(string key, byte[] value)
        {
            if (value == null)
            {
                RemoveValue(key);
                return;
            }
            StoreStringValue(key, Convert.ToBase64String(value));
        }

        public byte[] ReadByteValue(string key)
        {
            var text = ReadStringValue(key);
            return text == null ? new byte[1] : Convert.FromBase64String(text);
        }

        private static void Edit(Action<ISharedPreferencesEditor> change)
        {
            var editor = Preferences.Edit();
            change(editor);
            editor.Apply();
        }
    }
}
