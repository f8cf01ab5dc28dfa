/*
 * Adds a right-aligned label to the base info button in InitChildViews and copies each new
 * RightText value into that label.
 */
using Xamarin.Forms;

namespace GalneNix.Widgets
{
	public class InfoTextButton : BaseInfoButton
	{
		public static readonly BindableProperty RightTextProperty = BindableProperty.Create<InfoTextButton, string>(x => x.RightText, defaultValue: null, defaultBindingMode: BindingMode.OneWay, propertyChanged: OnRightTextPropertyChanged);
		public Label RightLabel;

		protected override void InitChildViews()
		{
			base.InitChildViews ();
			RightLabel = new Label 
				{
					HorizontalOptions = LayoutOptions.End,
					VerticalOptions = LayoutOptions.Center,
					Margin = new Thickness(0d, 0d, 14d, 0d),
					HorizontalTextAlignment = TextAlignment.End
				};
			Children.Add(RightLabel);		
		}
		public string RightText
		{
			get { return (string)GetValue(RightTextProperty); }
			set { SetValue(RightTextProperty, value); }
		}

		private static void OnRightTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var defectiveWavButton = bindable as InfoTextButton;
			var value = newValue as string;
			// Only non-null strings are copied, so setting RightText to null keeps the label's
			// previous text, and a change on a non-InfoTextButton is ignored.
			if (defectiveWavButton != null && value != null)
				defectiveWavButton.RightLabel.Text = value;
		}
	}
}
