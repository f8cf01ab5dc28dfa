using Xamarin.Forms;

namespace GalneNix.Widgets
{
	public partial class CircularImageHeader : ContentView
	{
		/// <summary>
		/// ImageSource PropertyDialog.
		/// </summary>
		public static readonly BindableProperty ImageSourceProperty =
			BindableProperty.Create("ImageSource", typeof(ImageSource), typeof(CircularImageHeader),
									default(ImageSource), BindingMode.OneWay);

		/// <summary>
		/// Title PropertyDialog.
		/// </summary>
		public static readonly BindableProperty TitleProperty =
			BindableProperty.Create("Title", typeof(string), typeof(CircularImageHeader),
									default(string), BindingMode.OneWay);

		/// <summary>
		/// Subtitle PropertyDialog.
		/// </summary>
		public static readonly BindableProperty SubtitleProperty =
			BindableProperty.Create("Subtitle", typeof(string), typeof(CircularImageHeader),
									default(string), BindingMode.OneWay);

		/// <summary>
		/// Help text.
		/// </summary>
		public static readonly BindableProperty HelpTextProperty = BindableProperty.Create(
			"HelpText", typeof(string), typeof(CircularImageHeader), default(string), BindingMode.OneWay);

		/// <summary>
		/// Tint color.
		/// </summary>
		public static readonly BindableProperty TintColorProperty = BindableProperty.Create(
			"TintColor", typeof(Color), typeof(CircularImageHeader), Color.Transparent, BindingMode.OneWay);

		/// <summary>
		/// Gets or sets the image source.
		/// </summary>
		/// <value>The image source.</value>
		public ImageSource ImageSource
		{
			// All bindable properties here are OneWay, so edits made inside the view do not flow
			// back to the binding source.
			get { return (ImageSource)GetValue(ImageSourceProperty); }
			set { SetValue(ImageSourceProperty, value); }
		}

		/// <summary>
		/// Gets or sets the title.
		/// </summary>
		/// <value>The title.</value>
		public string Title
		{
			get { return (string)GetValue(TitleProperty); }
			set { SetValue(TitleProperty, value); }
		}

		/// <summary>
		/// Gets or sets the subtitle.
		/// </summary>
		/// <value>The subtitle.</value>
		public string Subtitle
		{
			get { return (string)GetValue(SubtitleProperty); }
			set { SetValue(SubtitleProperty, value); }
		}

		/// <summary>
		/// Exposes the named label from the XAML so callers can style or measure it directly.
		/// </summary>
		public Label TitleLabelExposed { get { return TitleLabel; } }

		/// <summary>
		/// Gets or sets the help text.
		/// </summary>
		/// <value>The help text.</value>
		public string HelpText
		{
			get { return (string)GetValue(HelpTextProperty); }
			set { SetValue(HelpTextProperty, value); }
		}

		/// <summary>
		/// Gets or sets the color of the tint.
		/// </summary>
		/// <value>The color of the tint.</value>
		public Color TintColor
		{
			// Defaults to Transparent, so the header shows no tint until one is set.
			get { return (Color)GetValue(TintColorProperty); }
			set { SetValue(TintColorProperty, value); }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CircularImageHeader"/> class.
		/// </summary>
		public CircularImageHeader()
		{
			// Builds the XAML tree. The bound properties only take effect through the markup's
			// bindings to them.
			InitializeComponent();
		}
	}
}
