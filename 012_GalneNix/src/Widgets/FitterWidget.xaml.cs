using Xamarin.Forms;
using GalneNix.Models;

namespace GalneNix.Widgets
{
	public partial class FitterWidget : ContentView
	{
		/// <summary>
		/// Registered under nameof(FitterImageUriProperty), so the bindable name is
		/// "FitterImageUriProperty", not "FitterImageUri". XAML bindings and style setters have to
		/// use that exact name.
		/// </summary>
		public static readonly BindableProperty FitterImageUriProperty = BindableProperty.Create(
			propertyName: nameof(FitterImageUriProperty),
			returnType: typeof(string),
			declaringType: typeof(FitterWidget),
			defaultValue: default(string),
			defaultBindingMode: BindingMode.OneWay);

		/// <summary>
		/// Likewise registered as "FitterNameProperty".
		/// </summary>
		public static readonly BindableProperty FitterNameProperty = BindableProperty.Create(
			propertyName: nameof(FitterNameProperty),
			returnType: typeof(string),
			declaringType: typeof(FitterWidget),
			defaultValue: default(string),
			defaultBindingMode: BindingMode.OneWay);

		public string FitterImageUri
		{
			get { return (string)GetValue(FitterImageUriProperty); }
			set { SetValue(FitterImageUriProperty, value); }
		}

		public string FitterName
		{
			get { return (string)GetValue(FitterNameProperty); }
			set { SetValue(FitterNameProperty, value); }
		}

		public FitterWidget()
		{
			InitializeComponent();
		}
	}
}
