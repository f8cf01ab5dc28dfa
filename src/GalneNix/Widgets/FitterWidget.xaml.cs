/*
 * Holds an image URI and a name as one-way bindable strings, so a page can bind both into this
 * view. The wrapper properties read and write the same bindable store that bindings use.
 */
using Xamarin.Forms;
using GalneNix.Models;

namespace GalneNix.Widgets
{
	public partial class FitterWidget : ContentView
	{
		/// <summary>
		/// OneWay sends changes from the binding source into the widget only. Both properties stay
		/// null until set.
		/// </summary>
		public static readonly BindableProperty FitterImageUriProperty = BindableProperty.Create(
			propertyName: nameof(FitterImageUri),
			returnType: typeof(string),
			declaringType: typeof(FitterWidget),
			defaultValue: default(string),
			defaultBindingMode: BindingMode.OneWay);

		public static readonly BindableProperty FitterNameProperty = BindableProperty.Create(
			propertyName: nameof(FitterName),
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

		/// <summary>
		/// InitializeComponent loads the XAML layout, so named child elements exist only after it
		/// runs.
		/// </summary>
		public FitterWidget()
		{
			InitializeComponent();
		}
	}
}
