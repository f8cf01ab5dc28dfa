/*
 * Shows a tip string: the constructor binds the Text property to the binding context's Text
 * member, and HandleTextChanged copies each new value into the TipText element.
 */
using System;

using Xamarin.Forms;

namespace GalneNix.Widgets
{
	public partial class CleaningTipWidget : ContentView
	{
		public static Xamarin.Forms.BindableProperty Text = 
			Xamarin.Forms.BindableProperty.Create<CleaningTipWidgetViewModel,String>(x => x.Text,
			                                                                         default(string), 
			                                                                         Xamarin.Forms.BindingMode.OneWay,
			                                                                         propertyChanged: HandleTextChanged);

		public static void HandleTextChanged(BindableObject bindable, object oldValue,object newValue) {
			var text = (CleaningTipWidget)bindable;
			string textValue = (string)newValue;

			text.TipText.Text = textValue;
		}
		public CleaningTipWidget ()
		{
			InitializeComponent ();
			// This call must come after InitializeComponent, because HandleTextChanged writes to
			// TipText and that call creates it.
			this.SetBinding (Text, path: "Text");

		}
	}
}
