using GalneNix.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GalneNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConnectHCPPage : ContentPage
    {
        /// <summary>
        /// (Re)connects the user to a hearing-care professional with a web code (ConnectHCPViewModel).
        /// The two code entries and the description of the code widget are bound to the view
        /// model's WebCodeViewModel; the keyboard's connect key runs ConnectCommand like the
        /// button. Appearing is forwarded to the view model.
        /// </summary>
        public ConnectHCPPage()
        {
            InitializeComponent();
            ApperanceHandle.SetAppearing(this, true);

            ConnectHCPWidget.LeftCodeEntry.SetBinding(Entry.TextProperty, "WebCodeViewModel.LeftEntryText", BindingMode.TwoWay);
            ConnectHCPWidget.RightCodeEntry.SetBinding(Entry.TextProperty, "WebCodeViewModel.RightEntryText", BindingMode.TwoWay);
            ConnectHCPWidget.LeftCodeEntry.SetBinding(Widgets.WebCodeEntry.ConnectNowTappedCommandProperty, "ConnectCommand");
            ConnectHCPWidget.RightCodeEntry.SetBinding(Widgets.WebCodeEntry.ConnectNowTappedCommandProperty, "ConnectCommand");
            ConnectHCPWidget.DescriptionLabel.SetBinding(Label.TextProperty, new Binding("WebCodeViewModel.DescriptionText")
            {
                TargetNullValue = AppResources.TextConnectHCPDescription
            });
        }
    }
}
