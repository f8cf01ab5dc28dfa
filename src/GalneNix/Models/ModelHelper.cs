/*
 * Static helpers that group assignments into modules by their Week value, where an assignment with
 * Week n belongs to module n.
 */
namespace GalneNix.Models
{
    using System;
    using System.Collections.Generic;

    using Telravio.Core.Logging;
    using System.Linq;

    public class ModelHelper
    {
        /// <summary>
        /// The count is the highest Week plus one, so weeks 0, 2 and 5 give 6 modules even though
        /// the weeks between are empty; null or empty input gives 0.
        /// </summary>
        public static int GetModuleCount(IEnumerable<Assignment> assignments)
        {
            int count = 0;

            if (assignments != null)
            {
                foreach (var ass in assignments)
                {
                    count = Math.Max(count, ass.Week + 1);
                }
            }

            return count;
        }

        public static int GetModuleItemCount(IEnumerable<Assignment> assignments, int moduleIndex)
        {
            int count = 0;

            if (assignments != null)
            {
                foreach (var ass in assignments)
                {
                    // Compares Week directly with the index, so a null list or an index with no
                    // matches gives 0.
                    if (ass.Week == moduleIndex)
                    {
                        count++;
                    }
                }
            }

            return count;
        }

        public static IEnumerable<Assignment> GetModuleItems(IEnumerable<Assignment> assignments, int moduleIndex)
        {
            var result = new List<Assignment>();

            if (assignments != null)
            {
                foreach (var ass in assignments)
                {
                    if (ass.Week == moduleIndex)
                    {
                        result.Add(ass);
                    }
                }
            }

            // Sort uses Assignment's default comparer, so Assignment must be comparable, or
            // sorting two or more items throws.
            result.Sort();

            return result;
        }
    }
}
