/*
 * A change of DotSize, DotColor or ItemsSource throws away every dot and builds them again. A
 * change of SelectedItem only resets opacities. CreateDots ends by calling SelectDot, so a new
 * list shows the current selection at once. ItemsSource is read only when the property is set; a
 * list that changes in place is not followed until it is set again.
 */
using System.Collections;
using Xamarin.Forms;

namespace GalneNix.Widgets
{
	/// <summary>
	/// A row of dots, one per entry of ItemsSource; the dot of SelectedItem is drawn solid and the
	/// others faded.
	/// </summary>
	public class PagerIndicatorDots : StackLayout
	{
		/// <summary>
		/// Opacity of every dot except the selected one, which gets 1.
		/// </summary>
		private const double UnselectedDotOpacity = 0.3;

		public static readonly BindableProperty DotSizeProperty =
			BindableProperty.Create(nameof(DotSize), typeof(double), typeof(PagerIndicatorDots), 8d,
				propertyChanged: (bindable, oldValue, newValue) => ((PagerIndicatorDots)bindable).CreateDots());

		public static readonly BindableProperty DotColorProperty =
			BindableProperty.Create(nameof(DotColor), typeof(Color), typeof(PagerIndicatorDots), Color.Black,
				propertyChanged: (bindable, oldValue, newValue) => ((PagerIndicatorDots)bindable).CreateDots());

		public static readonly BindableProperty ItemsSourceProperty =
			BindableProperty.Create(nameof(ItemsSource), typeof(IList), typeof(PagerIndicatorDots), null,
				propertyChanged: (bindable, oldValue, newValue) => ((PagerIndicatorDots)bindable).CreateDots());

		public static readonly BindableProperty SelectedItemProperty =
			BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(PagerIndicatorDots), null,
				propertyChanged: (bindable, oldValue, newValue) => ((PagerIndicatorDots)bindable).SelectDot());

		public PagerIndicatorDots()
		{
			Orientation = StackOrientation.Horizontal;
			HorizontalOptions = LayoutOptions.Center;
			VerticalOptions = LayoutOptions.Center;
		}

		public double DotSize
		{
			get { return (double)GetValue(DotSizeProperty); }
			set { SetValue(DotSizeProperty, value); }
		}

		public Color DotColor
		{
			get { return (Color)GetValue(DotColorProperty); }
			set { SetValue(DotColorProperty, value); }
		}

		public IList ItemsSource
		{
			get { return (IList)GetValue(ItemsSourceProperty); }
			set { SetValue(ItemsSourceProperty, value); }
		}

		public object SelectedItem
		{
			get { return GetValue(SelectedItemProperty); }
			set { SetValue(SelectedItemProperty, value); }
		}

		private void CreateDots()
		{
			Children.Clear();
			if (ItemsSource == null)
			{
				return;
			}

			// The gap between dots equals one dot, e.g. size 8 with three items spans 8×3 + 8×2 =
			// 40.
			Spacing = DotSize;
			foreach (var item in ItemsSource)
			{
				// A corner radius of half the size makes each square BoxView a circle.
				Children.Add(new BoxView
				{
					WidthRequest = DotSize,
					HeightRequest = DotSize,
					CornerRadius = DotSize / 2,
					Color = DotColor,
					VerticalOptions = LayoutOptions.Center
				});
			}
			SelectDot();
		}

		private void SelectDot()
		{
			if (ItemsSource == null)
			{
				return;
			}

			// A null SelectedItem, or one not in the list, gives -1 and leaves all dots faded.
			// IndexOf uses the list's equality, so an item that appears twice selects only its
			// first dot.
			var selectedIndex = SelectedItem == null ? -1 : ItemsSource.IndexOf(SelectedItem);
			for (var i = 0; i < Children.Count; i++)
			{
				Children[i].Opacity = i == selectedIndex ? 1d : UnselectedDotOpacity;
			}
		}
	}
}
