/*
 * Declares the bindable properties of a composite slider view: a title with its font size and
 * colour, increase and decrease commands with their images and explanation texts, a handle colour,
 * and a numeric Value with Minimum and Maximum bounds. Each CLR property only wraps GetValue and
 * SetValue on its BindableProperty, so bindings, styles and direct assignments all share one
 * stored value. The constructor only loads the XAML layout, and no code in this class reacts to a
 * property change.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace GalneNix.Widgets
{
	public partial class Slider : ContentView
	{
		public static readonly BindableProperty TitleProperty = BindableProperty.Create ("Title", typeof(string), typeof(Slider), null);
		public static readonly BindableProperty DecreaseCommandProperty = BindableProperty.Create ("DecreaseCommand", typeof(ICommand), typeof(Slider), null);
		public static readonly BindableProperty IncreaseCommandProperty = BindableProperty.Create ("IncreaseCommand", typeof(ICommand), typeof(Slider), null);

		public static readonly BindableProperty DecreaseImageSourceProperty =
			BindableProperty.Create ("DecreaseImageSource", typeof(string), typeof(Slider), null);

		/// <summary>
		/// Value is the only property here whose default binding mode is TwoWay, so a binding on it
		/// carries changes made in the view back to its source. It is stored as given and is not
		/// checked against Minimum or Maximum.
		/// </summary>
		public static readonly BindableProperty ValueProperty = BindableProperty.Create ("Value", typeof(double), typeof(Slider), default(double), BindingMode.TwoWay);

		public static readonly BindableProperty IncreaseImageSourceProperty =
			BindableProperty.Create ("IncreaseImageSource", typeof(string), typeof(Slider), null);

		public static readonly BindableProperty IncreaseExplanationTextProperty =
			BindableProperty.Create ("IncreaseExplanationText", typeof(string), typeof(Slider), null);

		/// <summary>
		/// The default is read once, when the static fields initialize, so App.Instance and its
		/// PrimaryAppColor resource must already exist before the first Slider is touched. Later
		/// changes to that resource do not change this default.
		/// </summary>
		public static readonly BindableProperty HandleColorProperty = BindableProperty.Create ("HandleColor", typeof(Color), typeof(Slider), App.Instance.Resources ["PrimaryAppColor"]);


		public static readonly BindableProperty DecreaseExplanationTextProperty =
			BindableProperty.Create ("DecreaseExplanationText", typeof(string), typeof(Slider), null);

		/// <summary>
		/// The double cast matters: a plain 0 would box as int, which does not match the property's
		/// double type.
		/// </summary>
		public static readonly BindableProperty MinimumProperty = BindableProperty.Create ("Minimum", typeof(double), typeof(Slider), (double)0);

		/// <summary>
		/// This field must stay above MaximumProperty because static fields initialize in textual
		/// order; placed after it, the default would be read as 0. As written, the default range is
		/// 0 to 1.
		/// </summary>
		private static readonly double DefaultMaximumValue = 1;

		public static readonly BindableProperty MaximumProperty = BindableProperty.Create ("Maximum",
				typeof(double),
				typeof(Slider),
				DefaultMaximumValue);

		private static readonly double DefaultTitleFontSize = 16;

		public static readonly BindableProperty TitleFontSizeProperty = BindableProperty.Create ("TitleFontSize",
				typeof(double), typeof(Slider), DefaultTitleFontSize);


		public static readonly BindableProperty TitleFontColorProperty = BindableProperty.Create ("TitleFontColor", typeof(Color), typeof(Slider), Color.Black);


		public string Title
		{
			get { return (string)GetValue(TitleProperty); }
			set { SetValue(TitleProperty, value); }
		}

		public ICommand DecreaseCommand
		{
			get { return (ICommand)GetValue(DecreaseCommandProperty); }
			set { SetValue(DecreaseCommandProperty, value); }
		}

		public ICommand IncreaseCommand
		{
			get { return (ICommand)GetValue(IncreaseCommandProperty); }
			set { SetValue(IncreaseCommandProperty, value); }
		}

		public string DecreaseImageSource
		{
			get { return (string)GetValue(DecreaseImageSourceProperty); }
			set { SetValue(DecreaseImageSourceProperty, value); }
		}

		public double Value
		{
			get { return (double)GetValue(ValueProperty); }
			set { SetValue(ValueProperty, value); }
		}

		public string IncreaseImageSource
		{
			get { return (string)GetValue(IncreaseImageSourceProperty); }
			set { SetValue(IncreaseImageSourceProperty, value); }
		}

		public string IncreaseExplanationText
		{
			get { return (string)GetValue(IncreaseExplanationTextProperty); }
			set { SetValue(IncreaseExplanationTextProperty, value); }
		}


		public Color HandleColor
		{
			get { return (Color)GetValue(HandleColorProperty); }
			set { SetValue(HandleColorProperty, value); }
		}

		public string DecreaseExplanationText
		{
			get { return (string)GetValue(DecreaseExplanationTextProperty); }
			set { SetValue(DecreaseExplanationTextProperty, value); }
		}

		public double Minimum
		{
			get { return (double)GetValue(MinimumProperty); }
			set { SetValue(MinimumProperty, value); }
		}

		public double TitleFontSize
		{
			get { return (double)GetValue(TitleFontSizeProperty); }
			set { SetValue(TitleFontSizeProperty, value); }
		}

		public Color TitleFontColor
		{
			get { return (Color)GetValue(TitleFontColorProperty); }
			set { SetValue(TitleFontColorProperty, value); }
		}

		public double Maximum
		{
			get { return (double)GetValue(MaximumProperty); }
			set { SetValue(MaximumProperty, value); }
		}

		public Slider ()
		{
			InitializeComponent ();
		}
	}
}
