/*
 * Value type that pairs an object with a validity flag, so a caller can test the result in a
 * condition and then read Object.
 */
using System;

namespace Telravio.Core.Patterns
{
    public struct Maybe<TWrapped>
    {
        public TWrapped Object { get; private set; }
        public bool IsValid { get; private set; }

        #region Constructors

        /// <summary>
        /// Chaining to this() first assigns the struct's auto-property backing fields, which C#
        /// requires before a struct constructor may use the property setters.
        /// </summary>
        public Maybe(TWrapped wrapped, bool isValid) : this()
        {
            Object = wrapped;
            IsValid = isValid;
        }

        #endregion

        #region Conversion operators

        /// <summary>
        /// Lets callers write if (maybe) in place of checking IsValid; Object itself is never
        /// inspected.
        /// </summary>
        public static implicit operator bool(Maybe<TWrapped> maybe)
        {
            return maybe.IsValid;
        }

        #endregion

        #region Public static methods

        public static Maybe<TWrapped> CreateNonValid()
        {
            return new Maybe<TWrapped>(default(TWrapped), false);
        }

        #endregion
    }
}
