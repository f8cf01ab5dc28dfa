/*
 * Entry behavior that truncates the text to MaxLength characters whenever a change makes it
 * longer.
 */
using System;

using Xamarin.Forms;

namespace GalneNix.Widgets
{
	public class MaximumLengthValidator : Behavior<Entry>
	{
		/// <summary>
		/// With the default of 0, any entered text is cut to an empty string.
		/// </summary>
		public static readonly BindableProperty MaxLengthProperty = BindableProperty.Create("MaxLength", typeof(int), typeof(MaximumLengthValidator), 0);

		public int MaxLength 
		{
			get{ return (int)GetValue(MaxLengthProperty);}
			set { SetValue(MaxLengthProperty, value); }
		}

		protected override void OnAttachedTo (Entry bindable)
		{
			bindable.TextChanged += bindable_TextChanged;
		}

		void bindable_TextChanged (object sender, TextChangedEventArgs e)
		{
			// Setting Text raises TextChanged again, but the shortened text then passes this
			// check, so truncation happens only once per change.
			if (!String.IsNullOrEmpty(e.NewTextValue) && e.NewTextValue.Length > 0 ) 
			{
				if (e.NewTextValue.Length > MaxLength) 
				{
					((Entry)sender).Text = e.NewTextValue.Substring (0, MaxLength);
				}
			}
		}

		protected override void OnDetachingFrom (Entry bindable)
		{
			bindable.TextChanged -= bindable_TextChanged;
		}
	}
}
