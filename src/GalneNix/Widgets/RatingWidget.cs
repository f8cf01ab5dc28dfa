/*
 * A stack layout that centres itself vertically and expands into spare space.
 */
using GalneNix;
using Xamarin.Forms;
using System.Collections.Generic;

namespace GalneNix.Widgets
{
	public class RatingWidget : StackLayout
	{
		List<Button> RatingButtons;

		public RatingWidget()
		{
			VerticalOptions = new LayoutOptions(LayoutAlignment.Center, true);
		}
	}
}
