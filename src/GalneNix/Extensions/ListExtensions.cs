/*
 * Removes items with duplicate keys from a sequence, keeping the first item seen for each key the
 * selector returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GalneNix.Extensions
{
    public static class ListExtensions
    {
        public static IEnumerable<T> Unique<KEY, T>(this IEnumerable<T> inputList, Func<T, KEY> func)
        {
            // A null selector throws before the input is checked. A null input returns null, and
            // an empty input returns the same instance rather than a new list.
            if (func == null)
            {
                throw new ArgumentNullException("Key selector function cannot be null");
            }
            else if (inputList == null)
            {
                return null;
            }
            else if (!inputList.Any())
            {
                return inputList;
            }

            var resultDict = new Dictionary<KEY, T>();
            foreach (var item in inputList)
            {
                var key = func(item);

                // Later items whose key has already been seen are dropped, so for keys A, B, A the
                // first A and B are kept. A null key makes the dictionary throw
                // ArgumentNullException.
                if (!resultDict.ContainsKey(key))
                {
                    resultDict.Add(key, item);
                }
            }

            var dictionaryEnumerator = resultDict.GetEnumerator();

            var result = new List<T>();
            while (dictionaryEnumerator.MoveNext())
            {
                result.Add(dictionaryEnumerator.Current.Value);
            }
            return result;
        }
    }
}
