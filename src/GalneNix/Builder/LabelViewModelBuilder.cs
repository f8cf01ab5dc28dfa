/*
 * Creates a LabelViewModel whose Text is the stored string, or null if WithText was never called;
 * each Build makes a new view model.
 */
using GalneNix.ViewModels;

namespace GalneNix.Builder
{
    #region Using
    #endregion

    public class LabelViewModelBuilder
    {
        #region Private Members
        private string _text;
        #endregion

        #region Public Methods
        public LabelViewModel Build()
        {
            return new LabelViewModel { Text = _text };
        }

        public LabelViewModelBuilder WithText(string text)
        {
            _text = text;
            return this;
        }
        #endregion
    }
}
