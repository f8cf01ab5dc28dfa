namespace GalneNix.Services
{
    using System.Threading.Tasks;

    /// <summary>
    /// Serializes and deserializes Json strings.
    /// </summary>
    public interface ISerializationService
    {
        /// <summary>
        /// Converts between JSON text and objects. Parsing comes in synchronous and task-returning
        /// forms, and serialization produces a string; every method has an overload with a
        /// custom-converter flag.
        /// </summary>
        Task<T> ParseJsonStringAsync<T>(string jsonString);

        Task<T> ParseJsonStringAsync<T>(string jsonString, bool useCustomObjectConverter);

        T ParseJsonString<T>(string jsonString);

        T ParseJsonString<T>(string jsonString, bool useCustomConverter);

        /// <summary>
        /// Returns the string directly, not a task.
        /// </summary>
        string SerializeJsonStringAsync(object modelObject);

        string SerializeJsonStringAsync(object modelObject, bool useCustomConverter);

        string SerializeJsonString(object modelObject);

        string SerializeJsonString(object modelObject, bool useCustomConverter);
    }
}
