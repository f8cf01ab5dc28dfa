/*
 * Code-behind for a page that, when built, resolves its view model from the Autofac container,
 * gives it the page's navigation and list view, binds it and initializes it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GalneNix.Views
{
    using Autofac;
    using ViewModels;

    public partial class DebugEducationalLessonPage : ContentPage
    {
        private DebugEducationalLessonViewModel _viewModel;

        public DebugEducationalLessonPage()
        {
            InitializeComponent();
            // This must follow InitializeComponent, which creates the LessonListView it passes on.
            InitViewModel();
        }

        public void InitViewModel()
        {
            using (AppContainer.Container.BeginLifetimeScope())
            {
                _viewModel = AppContainer.Container.Resolve<DebugEducationalLessonViewModel>();
            }

            _viewModel.Navigation = Navigation;
            BindingContext = _viewModel;
            _viewModel.LessonListView = LessonListView;
            // Init runs last, so navigation, binding and the list view are already set.
            _viewModel.Init();
        }
    }
}
