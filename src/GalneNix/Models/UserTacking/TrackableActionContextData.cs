using System.Collections.Generic;

namespace GalneNix.Models.UserTacking
{
    /// <summary>
    /// Key/value pairs sent with a tracked action. Id names the context when an action is
    /// tracked once per context data.
    /// </summary>
    public class TrackableActionContextData
    {
        private readonly Dictionary<string, string> _contextData = new Dictionary<string, string>();

        public string Id { get; set; }

        /// <summary>
        /// A key given again takes the later value.
        /// </summary>
        public void AddDataSet(string key, string value)
        {
            _contextData[key] = value;
        }

        /// <summary>
        /// A copy, so changes to it leave this context data as it is.
        /// </summary>
        public IDictionary<string, string> GetContextData()
        {
            return new Dictionary<string, string>(_contextData);
        }
    }
}
