/*
 * A five-segment tab bar for choosing a spatial configuration. A tinted bar image fills a 290 × 40
 * grid, and five image buttons laid over its columns each carry one SpatialConfigurationStatus
 * value. Tapping a button runs its command, which calls SetState and stores that value in State.
 * State binds two-way, so the choice flows back to the binding source. Changes made from outside
 * pass through OnStatusChanged back into SetState. Auto, the default, has no button of its own.
 */
using Xamarin.Forms;
using GalneNix.Enums;

namespace GalneNix.Widgets
{
	class SpatialConfiguratorTabBarWidget : RoundedStackLayout
	{
		/// <summary>
		/// The parameter arrives as object because Command passes CommandParameter untyped, and a
		/// parameter of any other type makes this cast throw.
		/// </summary>
		private void SetState(object boxedStatus)
		{
			var status = (SpatialConfigurationStatus) boxedStatus;

			State = status;
		}

		private static void OnStatusChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var configurator = bindable as SpatialConfiguratorTabBarWidget;

			// Setting State to the value it already holds does not raise this callback again, so
			// the round trip through SetState ends after one pass.
			configurator?.SetState(newValue);
		}

		public static readonly BindableProperty StateProperty = BindableProperty.Create(
			nameof(State),
			typeof(SpatialConfigurationStatus),
			typeof(SpatialConfiguratorTabBarWidget),
			SpatialConfigurationStatus.Auto,
			BindingMode.TwoWay,
			null,
			OnStatusChanged);

		public SpatialConfigurationStatus State
		{
			get => (SpatialConfigurationStatus)GetValue(StateProperty);
			set => SetValue(StateProperty, value);
		}

		/// <summary>
		/// Each button fills one grid column, in this order, from column 0 to column 4.
		/// </summary>
		public CustomImageButton _button1;
		public CustomImageButton _button2;
		public CustomImageButton _button3;
		public CustomImageButton _button4;
		public CustomImageButton _button5;

		public SpatialConfiguratorTabBarWidget()
		{
			Orientation = StackOrientation.Horizontal;
			HorizontalOptions = LayoutOptions.CenterAndExpand;
			VerticalOptions = LayoutOptions.CenterAndExpand;
			Padding = new Thickness(16, 16, 16, 16);
			BackgroundColor = Color.Transparent;

			// Five equal star columns split the 290 width into 58-unit segments, one per button.
			var grid = new Grid
			{
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				WidthRequest = 290,
				HeightRequest = 40,
			};

			grid.RowDefinitions.Add(
				new RowDefinition
				{
					Height = new GridLength(1, GridUnitType.Star)
				});

			grid.ColumnDefinitions.Add(
				new ColumnDefinition
				{
					Width = new GridLength(1, GridUnitType.Star)
				});
			grid.ColumnDefinitions.Add(
				new ColumnDefinition
				{
					Width = new GridLength(1, GridUnitType.Star)
				});
			grid.ColumnDefinitions.Add(
				new ColumnDefinition
				{
					Width = new GridLength(1, GridUnitType.Star)
				});
			grid.ColumnDefinitions.Add(
				new ColumnDefinition
				{
					Width = new GridLength(1, GridUnitType.Star)
				});
			grid.ColumnDefinitions.Add(
				new ColumnDefinition
				{
					Width = new GridLength(1, GridUnitType.Star)
				});

			_button1 = new CustomImageButton
			{
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill,
				Command = new Command(SetState),
				CommandParameter = SpatialConfigurationStatus.Front01
			};

			_button2 = new CustomImageButton
			{
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill,
				Command = new Command(SetState),
				CommandParameter = SpatialConfigurationStatus.Front04
			};

			_button3 = new CustomImageButton
			{
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill,
				Command = new Command(SetState),
				CommandParameter = SpatialConfigurationStatus.Front06
			};

			_button4 = new CustomImageButton
			{
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill,
				Command = new Command(SetState),
				CommandParameter = SpatialConfigurationStatus.Front09
			};

			_button5 = new CustomImageButton
			{
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill,
				Command = new Command(SetState),
				CommandParameter = SpatialConfigurationStatus.Front11
			};

			var image = new TintImage()
			{
				Aspect = Aspect.Fill,
				Source = ImageSource.FromFile("ic_spatial_configurator_bar.png"),
				TintColor = (Color)App.Instance.Resources["PrimaryAppColor"],
				BackgroundColor = Color.White
			};

			// The image is added first and spans all five columns, so it lies behind the buttons
			// added after it.
			grid.Children.Add(image, 0, 0);
			Grid.SetColumnSpan(image, 5);

			grid.Children.Add(_button1, 0, 0);
			grid.Children.Add(_button2, 1, 0);
			grid.Children.Add(_button3, 2, 0);
			grid.Children.Add(_button4, 3, 0);
			grid.Children.Add(_button5, 4, 0);

			Children.Add(grid);
		}
	}
}
