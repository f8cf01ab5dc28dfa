/*
 * Declares a Xamarin.Forms content view whose state lives entirely in bindable properties: one
 * rating, a sequence of ratings, a title, per-item size requests and two flags. Each property
 * pairs a static BindableProperty field with a wrapper that reads and writes through GetValue and
 * SetValue, so bindings and direct assignments share one store. All use one-way mode, with values
 * flowing from the binding source into the view.
 */
using GalneNix.Models;
using System.Collections.Generic;
using Xamarin.Forms;

namespace GalneNix.Widgets
{
	public partial class SatisfactionRatingWidget : ContentView
    {
        /// <summary>
        /// The wrapper's name is registered through nameof, which keeps it matched to the property
        /// that bindings look up by name. The default is null until a source supplies a rating.
        /// </summary>
        public static readonly BindableProperty SatisfactionRatingsProperty =
        BindableProperty.Create(nameof(SatisfactionRatings), typeof(SatisfactionRating), typeof(SatisfactionRatingWidget), null,
            BindingMode.OneWay);

        public SatisfactionRating SatisfactionRatings
        {
            get => (SatisfactionRating)GetValue(SatisfactionRatingsProperty);
            set => SetValue(SatisfactionRatingsProperty, value);
        }

        public static readonly BindableProperty TitleTextProperty =
        BindableProperty.Create(nameof(TitleText), typeof(string), typeof(SatisfactionRatingWidget), null,
            BindingMode.OneWay);

        public string TitleText
        {
            get => (string)GetValue(TitleTextProperty);
            set => SetValue(TitleTextProperty, value);
        }

        /// <summary>
        /// The default is written 0.0 rather than 0 because Create checks the default against the
        /// declared double type, and a boxed int would be rejected.
        /// </summary>
        public static readonly BindableProperty ItemHeightRequestProperty =
        BindableProperty.Create(nameof(ItemHeightRequest), typeof(double), typeof(SatisfactionRatingWidget), 0.0,
            BindingMode.OneWay);

        public double ItemHeightRequest
        {
            get => (double)GetValue(ItemHeightRequestProperty);
            set => SetValue(ItemHeightRequestProperty, value);
        }

        public static readonly BindableProperty ItemWidthRequestProperty =
        BindableProperty.Create(nameof(ItemWidthRequest), typeof(double), typeof(SatisfactionRatingWidget), 0.0,
            BindingMode.OneWay);

        public double ItemWidthRequest
        {
            get => (double)GetValue(ItemWidthRequestProperty);
            set => SetValue(ItemWidthRequestProperty, value);
        }

        /// <summary>
        /// The default is null, so any code that reads Items must cope with having no sequence.
        /// </summary>
        public static readonly BindableProperty ItemsProperty =
        BindableProperty.Create(nameof(Items), typeof(IEnumerable<SatisfactionRating>), typeof(SatisfactionRatingWidget), null,
            BindingMode.OneWay);

        public IEnumerable<SatisfactionRating> Items
        {
            get => (IEnumerable<SatisfactionRating>)GetValue(ItemsProperty);
            set => SetValue(ItemsProperty, value);
        }
        
        /// <summary>
        /// Both flags default to true, so ShowDescription and IsClickable stay on unless a binding
        /// or setter turns them off.
        /// </summary>
        public static readonly BindableProperty ShowDescriptionProperty =
        BindableProperty.Create(nameof(ShowDescription), typeof(bool), typeof(SatisfactionRatingWidget), true,
            BindingMode.OneWay);

        public bool ShowDescription
        {
            get => (bool)GetValue(ShowDescriptionProperty);
            set => SetValue(ShowDescriptionProperty, value);
        }

        public static readonly BindableProperty IsClickableProperty =
        BindableProperty.Create(nameof(IsClickable), typeof(bool), typeof(SatisfactionRatingWidget), true,
            BindingMode.OneWay);

        public bool IsClickable
        {
            get => (bool)GetValue(IsClickableProperty);
            set => SetValue(IsClickableProperty, value);
        }

        /// <summary>
        /// InitializeComponent builds the view's element tree from its markup and has to run before
        /// any of those elements are used.
        /// </summary>
        public SatisfactionRatingWidget ()
		{
			InitializeComponent ();
		}
	}
}
