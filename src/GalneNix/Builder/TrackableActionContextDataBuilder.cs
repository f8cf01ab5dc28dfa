/*
 * Builds TrackableActionContextData from an id and key/value pairs collected in two ways: single
 * pairs through WithDataSet, and a whole dictionary through WithData. Build copies the single
 * pairs first and then the dictionary's entries, each through AddDataSet on the new result.
 */
using System.Collections.Generic;
using GalneNix.Models.UserTacking;

namespace GalneNix.Builder
{
    public class TrackableActionContextDataBuilder
    {
        /// <summary>
        /// Accumulates across calls and is never cleared, so a second Build repeats every earlier
        /// pair.
        /// </summary>
        private readonly IDictionary<string, string> _dataSets = new Dictionary<string, string>();

        /// <summary>
        /// Only the reference is kept, so the entries are read at Build time; a second WithData
        /// call replaces the first dictionary.
        /// </summary>
        private IDictionary<string, string> _data;
        private string _contextDataId;

        public TrackableActionContextData Build()
        {
            var actionData = new TrackableActionContextData
            {
                Id = _contextDataId
            };

            foreach (var dataSet in _dataSets)
            {
                AddDataSet(actionData, dataSet);
            }

            // Without WithData, the result holds only the id and the single pairs.
            if (_data == null)
            {
                return actionData;
            }

            foreach (var dataSet in _data)
            {
                AddDataSet(actionData, dataSet);
            }

            return actionData;
        }

        static void AddDataSet(TrackableActionContextData actionData, KeyValuePair<string, string> dataSet)
        {
            actionData.AddDataSet(dataSet.Key, dataSet.Value);
        }

        public TrackableActionContextDataBuilder WithDataSet(string key, string value)
        {
            // Dictionary.Add throws on a duplicate key or a null key, so the same key cannot be
            // added twice through this method.
            _dataSets.Add(key, value);

            return this;
        }

        public TrackableActionContextDataBuilder WithData(IDictionary<string, string> data)
        {
            _data = data;

            return this;
        }

        public TrackableActionContextDataBuilder WithId(string contextDataId)
        {
            _contextDataId = contextDataId;

            return this;
        }
    }
}
