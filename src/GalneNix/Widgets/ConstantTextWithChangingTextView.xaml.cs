/*
 * Holds a fixed text, a changing text and a font size as one-way bindable properties for the
 * layout that InitializeComponent loads. The code here only stores these values, and how they are
 * shown depends on that markup.
 */
using Xamarin.Forms;

namespace GalneNix.Widgets
{
	public partial class ConstantTextWithChangingTextView : ContentView
	{
		public static readonly BindableProperty ConstantTextProperty = BindableProperty.Create(
			"ConstantText",
			typeof(string),
			typeof(ConstantTextWithChangingTextView),
			default(string),
			BindingMode.OneWay);

		public static readonly BindableProperty ChangeableTextProperty = BindableProperty.Create(
			"ChangeableText",
			typeof(string),
			typeof(ConstantTextWithChangingTextView),
			default(string),
			BindingMode.OneWay);

		/// <summary>
		/// The default is 0, the default of double, until a value is set or bound.
		/// </summary>
		public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(
			"FontSize",
			typeof(double),
			typeof(ConstantTextWithChangingTextView),
			default(double),
			BindingMode.OneWay);

		public string ConstantText
			{
			get { return (string)GetValue(ConstantTextProperty); }
			set { SetValue(ConstantTextProperty, value); }
			}

		public string ChangeableText
			{
			get { return (string)GetValue(ChangeableTextProperty); }
			set { SetValue(ChangeableTextProperty, value); }
			}

		public double FontSize
			{
			get { return (double)GetValue(FontSizeProperty); }
			set { SetValue(FontSizeProperty, value); }
			}

		public ConstantTextWithChangingTextView()
		{
			InitializeComponent();
		}
	}
}
