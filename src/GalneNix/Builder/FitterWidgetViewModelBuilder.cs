/*
 * Fills a FitterWidgetViewModel with a fitter name and an image URI through an object initializer;
 * either one stays null when its With call is skipped.
 */
using GalneNix.ViewModels;

namespace GalneNix.Builder
{
    #region Using

    #endregion

    public class FitterWidgetViewModelBuilder
    {
        #region Private Members

        private string _fitterName;
        private string _fitterImageUri;
        #endregion

        #region Public Methods

        public FitterWidgetViewModel Build()
        {
            // Each call makes a new view model, so several widgets can come from one builder with
            // changes made in between.
            return new FitterWidgetViewModel { FitterImageUri = _fitterImageUri, FitterName = _fitterName };
        }

        public FitterWidgetViewModelBuilder WithFitterName(string fitterName)
        {
            _fitterName = fitterName;
            return this;
        }

        public FitterWidgetViewModelBuilder WithFitterImageUri(string fitterImageUri)
        {
            _fitterImageUri = fitterImageUri;
            return this;
        }

        #endregion
    }
}
