using Autofac;
using GalneNix.Behaviours;
using GalneNix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GalneNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainDrawerPage : MasterDetailPage
    {
        /// <summary>
        /// The main screen on every platform but iOS: a drawer listing the screens of the app
        /// (MasterPageViewModel) and the selected screen as Detail. Detail follows the view
        /// model's DetailPage through MasterDetailPageDetailBindingBehaviour, which gets this page
        /// before it is attached. Built without a binding context (MainPageBuilder), the page
        /// resolves its MainDrawerPageViewModel itself.
        /// </summary>
        public MainDrawerPage()
        {
            InitializeComponent();

            var detailBindingBehaviour = new MasterDetailPageDetailBindingBehaviour
            {
                ContainingMasterDetailPage = this
            };
            detailBindingBehaviour.SetBinding(MasterDetailPageDetailBindingBehaviour.DetailProperty, nameof(MainDrawerPageViewModel.DetailPage));
            Behaviors.Add(detailBindingBehaviour);

            ApperanceHandle.SetAppearing(this, true);

            if (AppContainer.Container != null)
            {
                BindingContext = AppContainer.Container.Resolve<MainDrawerPageViewModel>();
            }
        }
    }
}
