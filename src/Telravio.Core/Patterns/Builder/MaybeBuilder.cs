/*
 * Fluent builder for Maybe: each With call stores one value and returns the same builder, and
 * Build wraps whatever has been stored so far.
 */
namespace Telravio.Core.Patterns.Builder
{
    public class MaybeBuilder<TWrapped>
    {
        private TWrapped _wrappedObject;
        /// <summary>
        /// Defaults to false, so calling Build without WithIsValid yields a non-valid Maybe that
        /// holds default(TWrapped).
        /// </summary>
        private bool _isValid;

        #region Public methods

        public Maybe<TWrapped> Build()
        {
            return new Maybe<TWrapped>(_wrappedObject, _isValid);
        }

        #endregion

        #region Fluent Interface

        public MaybeBuilder<TWrapped> WithWrappedObject(TWrapped wrappedObject)
        {
            _wrappedObject = wrappedObject;
            return this;
        }

        public MaybeBuilder<TWrapped> WithIsValid(bool isValid)
        {
            _isValid = isValid;

            return this;
        }

        #endregion
    }
}
