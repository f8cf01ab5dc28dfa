/*
 * Generic titled group of sub-items, with a filter that keeps only the items matching a predicate.
 */
namespace GalneNix.Models
{
    using Telravio.Core.Logging;

    using System;
    using System.Collections.Generic;
    using System.Linq;

    public struct HearingSuccessModuleItem<T>
    {
        public string Title
        {
            get;
            private set;
        }

        public IEnumerable<T> SubItems
        {
            get;
            private set;
        }

        public HearingSuccessModuleItem(string title, IEnumerable<T> subItems) : this()
        {
            this.Title = title;
            this.SubItems = subItems;
        }

        public HearingSuccessModuleItem<T> RemoveItemsWithFilter(Func<T, bool> filterAction)
        {
            // A null sub-item list stays null rather than becoming empty.
            if (this.SubItems != null)
            {
                // Where is deferred, so the predicate runs only when SubItems is enumerated, and
                // it runs again on every enumeration.
                this.SubItems = this.SubItems.Where(filterAction);
            }

            return this;
        }
    }
}
