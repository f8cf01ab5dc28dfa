/*
 * Page for the spatial configurator that gets its view model from the Autofac container, hands it
 * the page's navigation, binds to it and initialises it, then sets the localized title.
 */
using GalneNix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Autofac;
using GalneNix.Resources;

namespace GalneNix.Views
{
	public partial class SpatialConfiguratorPage : ContentPage
	{
        private SpatialConfiguratorViewModel _viewModel;

        public SpatialConfiguratorPage ()
		{
            InitializeComponent();

            ApperanceHandle.SetAppearing(this, true);
            
            InitViewModel();
            
            this.Title = AppResources.DevicePageSpatialConfiguratorTitle;
        }
        private void InitViewModel()
        {
            using (AppContainer.Container.BeginLifetimeScope())
            {
                // The view model is resolved from AppContainer.Container itself, not from the
                // lifetime scope opened above.
                _viewModel = AppContainer.Container.Resolve<SpatialConfiguratorViewModel>();
            }

            _viewModel.Navigation = this.Navigation;
            this.BindingContext = _viewModel;

            // Init is called last, after the view model already has the page's Navigation and is
            // set as the BindingContext.
            _viewModel.Init();
        }
    }
}
