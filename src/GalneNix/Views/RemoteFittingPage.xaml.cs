/*
 * Shows remote fitting log messages in a list, using a view model resolved from the Autofac
 * container as the binding context. The constructor sets the view model before wiring commands and
 * building the list, since both read it. Clear deletes the file logs and rebuilds the list; Reload
 * just rebuilds it.
 */
using Autofac;
using GalneNix.Resources;
using GalneNix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace GalneNix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RemoteFittingPage : ContentPage
	{
		private RemoteFittingViewModel viewModel;

		public RemoteFittingPage()
		{
			InitializeComponent();
			NavigationPage.SetHasNavigationBar(this, true);

			InitViewModel();
			InitCommands();

			CreateLogView();
		}

		private void InitViewModel()
		{
			using (AppContainer.Container.BeginLifetimeScope())
			{
				this.viewModel = AppContainer.Container.Resolve<RemoteFittingViewModel>();
			}

			this.BindingContext = this.viewModel;
		}

		private void InitCommands()
		{
			this.ClearToolbarItem.Command = new Command(empty => 
			{
				// The list is rebuilt only when ClearFileLogs returns true, so a failed clear
				// leaves the current list on screen.
				if(viewModel.Logger.FileLog.ClearFileLogs())
					CreateLogView();
			});

			this.ReloadToolbarItem.Command = new Command(empty => 
			{
				CreateLogView();
			});
		}

		/// <summary>
		/// Each call replaces the whole page content with a new list, so the logs are read again
		/// from the view model instead of being refreshed in place.
		/// </summary>
		private void CreateLogView()
		{
			var listLayout = new StackLayout();
			listLayout.Children.Add(LogListView());
			Content = listLayout;
		}

		private View LogListView()
		{
			var listView = new ListView();
			listView.ItemsSource = viewModel.GetRemoteFittingLogs();
			listView.ItemTemplate = new DataTemplate(() =>
			{
				var label = new Label();
				// Each row shows the Message property of its log item.
				label.SetBinding(Label.TextProperty, "Message");

				var viewCell = new ViewCell
				{
					View = new StackLayout
					{
						Padding = new Thickness(5, 5),
						Orientation = StackOrientation.Horizontal,
						Children = { label }
					}
				};

				return viewCell;
			});
			// Uneven rows let each row take the height of its own message.
			listView.HasUnevenRows = true;
			listView.IsPullToRefreshEnabled = false;

			return listView;
		}
	}
}
