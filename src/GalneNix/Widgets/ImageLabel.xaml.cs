/*
 * Offers an image source, a text, a text color and a command as one-way bindable properties for
 * the layout that InitializeComponent loads. The code here only stores and returns these values,
 * while the markup decides how they are drawn and when SelectedCommand runs.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace GalneNix.Widgets
{
	public partial class ImageLabel : ContentView
	{
		/// <summary>
		/// The image source is typed as a string, not as the Xamarin.Forms ImageSource, so bindings
		/// must supply text and any conversion is left to the markup.
		/// </summary>
		public static readonly BindableProperty ImageSourceProperty = BindableProperty.Create(
			propertyName: nameof(ImageSource),
			returnType: typeof(string),
			declaringType: typeof(ImageLabel),
			defaultValue: default(string),
			defaultBindingMode: BindingMode.OneWay);

		public static readonly BindableProperty TextProperty = BindableProperty.Create(
			propertyName: nameof(Text),
			returnType: typeof(string),
			declaringType: typeof(ImageLabel),
			defaultValue: default(string),
			defaultBindingMode: BindingMode.OneWay);

		/// <summary>
		/// Holds default(Color), not a named color, until a value is set or bound.
		/// </summary>
		public static readonly BindableProperty TextColorProperty = BindableProperty.Create(
			propertyName: nameof(TextColor),
			returnType: typeof(Color),
			declaringType: typeof(ImageLabel),
			defaultValue: default(Color),
			defaultBindingMode: BindingMode.OneWay);

		/// <summary>
		/// Stays null unless a command is bound, so whatever invokes it gets nothing to run by
		/// default.
		/// </summary>
		public static readonly BindableProperty SelectedCommandProperty = BindableProperty.Create(
			propertyName: nameof(SelectedCommand),
			returnType: typeof(ICommand),
			declaringType: typeof(ImageLabel),
			defaultValue: default(ICommand),
			defaultBindingMode: BindingMode.OneWay);

		public string ImageSource
		{
			get { return (string)GetValue(ImageSourceProperty); }
			set { SetValue(ImageSourceProperty, value); }
		}

		public string Text
		{
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}

		public Color TextColor
		{
			get { return (Color)GetValue(TextColorProperty); }
			set { SetValue(TextColorProperty, value); }
		}

		public ICommand SelectedCommand
		{
			get { return (ICommand)GetValue(SelectedCommandProperty); }
			set { SetValue(SelectedCommandProperty, value); }
		}

		public ImageLabel()
		{
			InitializeComponent();
		}
	}
}
