/*
 * Collects the five services that ImprintSectionPageViewModel needs (customer, localization,
 * navigation, command factory and brand) and passes them to its constructor in Build. Each With
 * call stores one dependency and returns this builder, so they can be set in any order. A service
 * that is never set reaches the constructor with its field's default value.
 */
using Telravio.Core.MVVM;
using Telravio.Core.MVVM.Services;
using Telravio.Core.Navigation;
using GalneNix.Services;
using GalneNix.ViewModels;

namespace GalneNix.Builder
{
    public class ImprintSectionPageViewModelBuilder
    {
        #region Private Members
        private ICustomerService _customerService;
        private ILocalizationService _localizationService;
        private INavigationService<PropertyChangedHandlerBase> _navigationService;
        private ICommandFactoryService _commandFactoryService;
        private IBrandService _brandService;
        #endregion

        #region Public Methods

        public ImprintSectionPageViewModel Build()
        {
            // The argument order matches the field list: customer, localization, navigation,
            // command factory, brand.
            return new ImprintSectionPageViewModel(_customerService, _localizationService, _navigationService,
                                                   _commandFactoryService, _brandService);
        }

        public ImprintSectionPageViewModelBuilder WithCustomerService(ICustomerService customerService)
        {
            _customerService = customerService;
            return this;
        }

        public ImprintSectionPageViewModelBuilder WithLocalizationService(ILocalizationService localizationService)
        {
            _localizationService = localizationService;
            return this;
        }

        public ImprintSectionPageViewModelBuilder WithNavigationService(
            INavigationService<PropertyChangedHandlerBase> navigationService)
        {
            _navigationService = navigationService;
            return this;
        }

        public ImprintSectionPageViewModelBuilder WithCommandFactoryService(ICommandFactoryService commandFactoryService)
        {
            _commandFactoryService = commandFactoryService;
            return this;
        }

        public ImprintSectionPageViewModelBuilder WithBrandService(IBrandService brandService)
        {
            _brandService = brandService;
            return this;
        }
        #endregion
    }
}
