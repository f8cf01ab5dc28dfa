/*
 * Generic builder that pairs a title with a sequence of sub-items of type T into a
 * HearingSuccessModuleItem<T>; HearingSuccessModuleBuilder uses it with Assignment and with
 * object.
 */
using System.Collections.Generic;
using GalneNix.Models;

namespace GalneNix.Builder
{
    public class HearingSuccessModuleItemBuilder<T>
    {
        #region Fields

        private string _title;
        private IEnumerable<T> _subItems;
        #endregion

        #region Public methods

        public HearingSuccessModuleItem<T> Build()
        {
            return new HearingSuccessModuleItem<T>(_title, _subItems);
        }

        public HearingSuccessModuleItemBuilder<T> WithTitle(string title)
        {
            _title = title;
            return this;
        }

        public HearingSuccessModuleItemBuilder<T> WithSubItems(IEnumerable<T> subItems)
        {
            // The sequence is stored without being enumerated or copied.
            _subItems = subItems;
            return this;
        }

        #endregion
    }
}
