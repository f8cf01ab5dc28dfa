using Xamarin.Forms;
using System.Windows.Input;

namespace GalneNix.Widgets
{
	/// <summary>
	/// A widget to show page navigator with left and right arrows.
	/// </summary>
	public partial class CustomPageNavigator : ContentView
	{


		/// <summary>
		/// LeftArrowVisibility Property
		/// </summary>
		public static readonly BindableProperty LeftArrowVisibilityProperty =
			BindableProperty.Create("LeftArrowVisibility", typeof(bool), typeof(CustomPageNavigator),
									default(bool), BindingMode.OneWay);

		/// <summary>
		/// Left Arrow Source Property
		/// </summary>
		public static readonly BindableProperty LeftArrowSourceProperty =
			BindableProperty.Create("LeftArrowSource", typeof(string), typeof(CustomPageNavigator),
									default(string), BindingMode.OneWay);

		/// <summary>
		/// Left Arrow Command Property
		/// </summary>
		public static readonly BindableProperty LeftArrowCommandProperty =
			BindableProperty.Create("LeftArrowCommand", typeof(ICommand), typeof(CustomPageNavigator),
									default(ICommand), BindingMode.OneWay);

		/// <summary>
		/// RightArrowVisibility Property
		/// </summary>
		public static readonly BindableProperty RightArrowVisibilityProperty =
			BindableProperty.Create("RightArrowVisibility", typeof(bool), typeof(CustomPageNavigator),
									default(bool), BindingMode.OneWay);

		/// <summary>
		/// Right Arrow Source Property
		/// </summary>
		public static readonly BindableProperty RightArrowSourceProperty =
			BindableProperty.Create("RightArrowSource", typeof(string), typeof(CustomPageNavigator),
									default(string), BindingMode.OneWay);

		/// <summary>
		/// Right Arrow Comman Property
		/// </summary>
		public static readonly BindableProperty RightArrowCommandProperty =
			BindableProperty.Create("RightArrowCommand", typeof(ICommand), typeof(CustomPageNavigator),
									default(ICommand), BindingMode.OneWay);

		/// <summary>
		/// Navigation Text Property
		/// </summary>
		public static readonly BindableProperty NavigationTextProperty =
			BindableProperty.Create("NavigationText", typeof(string), typeof(CustomPageNavigator),
									default(string), BindingMode.OneWay);

		/// <summary>
		/// Gets or sets the left arrow visibility.
		/// </summary>
		/// <value>The left arrow visibility.</value>
		public bool LeftArrowVisibility
		{
			get { return (bool)GetValue(LeftArrowVisibilityProperty); }
			set { SetValue(LeftArrowVisibilityProperty, value); }
		}

		/// <summary>
		/// Gets or sets the left arrow source.
		/// </summary>
		/// <value>The left arrow source.</value>
		public string LeftArrowSource
		{
			get { return (string)GetValue(LeftArrowSourceProperty); }
			set { SetValue(LeftArrowSourceProperty, value); }
		}

		/// <summary>
		/// Gets or sets the left arrow command.
		/// </summary>
		/// <value>The left arrow command.</value>
		public ICommand LeftArrowCommand
		{
			get { return (ICommand)GetValue(LeftArrowCommandProperty); }
			set { SetValue(LeftArrowCommandProperty, value); }
		}


		/// <summary>
		/// Gets or sets the right arrow visibility.
		/// </summary>
		/// <value>The right arrow visibility.</value>
		public bool RightArrowVisibility
		{
			get { return (bool)GetValue(RightArrowVisibilityProperty); }
			set { SetValue(RightArrowVisibilityProperty, value); }
		}

		/// <summary>
		/// Gets or sets the right arrow source.
		/// </summary>
		/// <value>The right arrow source.</value>
		public string RightArrowSource
		{
			get { return (string)GetValue(RightArrowSourceProperty); }
			set { SetValue(RightArrowSourceProperty, value); }
		}

		/// <summary>
		/// Gets or sets the right arrow command.
		/// </summary>
		/// <value>The right arrow command.</value>
		public ICommand RightArrowCommand
		{
			get { return (ICommand)GetValue(RightArrowCommandProperty); }
			set { SetValue(RightArrowCommandProperty, value); }
		}

		/// <summary>
		/// Gets or sets the navigation text.
		/// </summary>
		/// <value>The navigation text.</value>
		public string NavigationText
		{
			get { return (string)GetValue(NavigationTextProperty); }
			set { SetValue(NavigationTextProperty, value); }
		}

		/// <summary>
		/// Builds the arrows and navigation text from XAML. Commands are taken from the bound
		/// properties.
		/// </summary>
		public CustomPageNavigator()
		{
			InitializeComponent();
		}
	}
}
