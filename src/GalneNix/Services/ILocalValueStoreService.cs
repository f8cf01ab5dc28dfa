using System;

namespace GalneNix.Services
{
    /// <summary>
    /// Value Stores
    /// </summary>
    public interface ILocalValueStoreService
    {
        /// <summary>
        /// Stores a string value
        /// </summary>
        /// <param name="key">Key</param>
        /// <param name="value">Value</param>
        void StoreStringValue(string key, string value);

        /// <summary>
        /// Reads a string value
        /// </summary>
        /// <param name="key">Key</param>
        /// <returns>String value</returns>
        string ReadStringValue(string key);

        /// <summary>
        /// Store a boolean value
        /// </summary>
        /// <param name="key">Key</param>
        /// <param name="value">Value</param>
        void StoreBoolValue(string key, bool value);

        /// <summary>
        /// Reads a boolean value
        /// </summary>
        /// <param name="key">Key</param>
        /// <returns>Boolean value</returns>
        bool? ReadBoolValue(string key);

        /// <summary>
        /// Reads a boolean value
        /// </summary>
        /// <param name="key">Key</param>
        /// <returns>Boolean value</returns>
        bool ReadBoolValue(string key, bool defaultValue);

        /// <summary>
        /// Stores a date time value
        /// </summary>
        /// <param name="key">Key</param>
        /// <param name="dateTime">Date time value</param>
        void StoreDateTimeValue(string key, DateTime dateTime);

        /// <summary>
        /// Read a date time value
        /// </summary>
        /// <param name="key">Key</param>
        /// <returns>Date time value</returns>
        DateTime? ReadDateTimeValue(string key);

        /// <summary>
        /// Stores an int value
        /// </summary>
        /// <param name="key">Key</param>
        /// <param name="value">Value</param>
        void StoreIntValue(string key, int value);

        /// <summary>
        /// Reads an int value
        /// </summary>
        /// <param name="key">Key</param>
        /// <returns>Int value</returns>
        int? ReadIntValue(string key);

        /// <summary>
        /// Removes a value
        /// </summary>
        /// <param name="key">Key</param>
        void RemoveValue(string key);

        /// <summary>
        /// Stores a byte array
        /// </summary>
        /// <param name="key">Key</param>
        /// <param name="value">Value</param>
        void StoreByteValue(string key, byte[] value);

        /// <summary>
        /// Reads a byte array
        /// </summary>
        /// <param name="key">Key</param>
        /// <returns>Byte array value</returns>
        byte[] ReadByteValue(string key);
    }
}
