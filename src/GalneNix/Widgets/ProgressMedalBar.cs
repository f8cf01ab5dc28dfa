/*
 * Shows five 50-by-50 medal images in a centered horizontal row, all starting as ic_medal_0.
 * Setting Progress stores the value, recomputes ProgressState from it, and swaps the image
 * sources. The first ProgressState medals then show their own numbered image and the rest show
 * ic_medal_0.
 */
using System;
using Xamarin.Forms;
using GalneNix.Widgets;


namespace GalneNix.Widgets
{
	public class ProgressMedalBar : StackLayout
	{
		/// <summary>
		/// Backing field for Progress, read as a fraction where 1.0 lights all five medals.
		/// </summary>
		private double _ProgressNumber;

		public ProgressMedalBar()
		{
			Orientation = StackOrientation.Horizontal;
			HorizontalOptions = LayoutOptions.CenterAndExpand;
			VerticalOptions = LayoutOptions.Start;
			_MedalStar1 = new Image { Aspect = Aspect.AspectFit, HeightRequest = 50, WidthRequest = 50 };
			_MedalStar1.Source = ImageSource.FromFile("ic_medal_0.png");


			_MedalStar2 = new Image { Aspect = Aspect.AspectFit, HeightRequest = 50, WidthRequest = 50 };
			_MedalStar2.Source = ImageSource.FromFile("ic_medal_0.png");

			_MedalStar3 = new Image { Aspect = Aspect.AspectFit, HeightRequest = 50, WidthRequest = 50 };
			_MedalStar3.Source = ImageSource.FromFile("ic_medal_0.png");

			_MedalStar4 = new Image { Aspect = Aspect.AspectFit, HeightRequest = 50, WidthRequest = 50 };
			_MedalStar4.Source = ImageSource.FromFile("ic_medal_0.png");

			_MedalStar5 = new Image { Aspect = Aspect.AspectFit, HeightRequest = 50, WidthRequest = 50 };
			_MedalStar5.Source = ImageSource.FromFile("ic_medal_0.png");

			Children.Add(_MedalStar1);
			Children.Add(_MedalStar2);
			Children.Add(_MedalStar3);
			Children.Add(_MedalStar4);
			Children.Add(_MedalStar5);
		}

		public double Progress
		{

			get { return _ProgressNumber; }
			set
			{
				// Every set reloads the medal images, even when the value is unchanged.
				_ProgressNumber = value; UpdateLabelPosition();
			}
		}

		private void UpdateLabelPosition()
		{
			// Multiplying by 100 and casting truncates toward zero: 0.399 becomes 39, and -0.1
			// becomes -10.
			int currentProgress = (int)(Progress*100);
			{
				// Each 20 percent lights one more medal: 39 / 20 gives state 1, 45 gives 2 and 100
				// gives 5, while -10 gives 0 and -30 gives -1.
				ProgressState = currentProgress / 20;
				// States outside 0 to 5, such as 6 from Progress 1.2 or -1 from -0.3, match no
				// case, so the medals keep their previous images while ProgressState still takes
				// the new value.
				switch (ProgressState)
				{
					case 0:
						_MedalStar1.Source = ImageSource.FromFile("ic_medal_0.png");
						_MedalStar2.Source = ImageSource.FromFile("ic_medal_0.png");
						_MedalStar3.Source = ImageSource.FromFile("ic_medal_0.png");
						_MedalStar4.Source = ImageSource.FromFile("ic_medal_0.png");
						_MedalStar5.Source = ImageSource.FromFile("ic_medal_0.png");
						break;
					case 1:
						_MedalStar1.Source = ImageSource.FromFile("ic_medal_1.png");
						_MedalStar2.Source = ImageSource.FromFile("ic_medal_0.png");
						_MedalStar3.Source = ImageSource.FromFile("ic_medal_0.png");
						_MedalStar4.Source = ImageSource.FromFile("ic_medal_0.png");
						_MedalStar5.Source = ImageSource.FromFile("ic_medal_0.png");
						break;
					case 2:
						_MedalStar1.Source = ImageSource.FromFile("ic_medal_1.png");
						_MedalStar2.Source = ImageSource.FromFile("ic_medal_2.png");
						_MedalStar3.Source = ImageSource.FromFile("ic_medal_0.png");
						_MedalStar4.Source = ImageSource.FromFile("ic_medal_0.png");
						_MedalStar5.Source = ImageSource.FromFile("ic_medal_0.png");
						break;
					case 3:
						_MedalStar1.Source = ImageSource.FromFile("ic_medal_1.png");
						_MedalStar2.Source = ImageSource.FromFile("ic_medal_2.png");
						_MedalStar3.Source = ImageSource.FromFile("ic_medal_3.png");
						_MedalStar4.Source = ImageSource.FromFile("ic_medal_0.png");
						_MedalStar5.Source = ImageSource.FromFile("ic_medal_0.png");
						break;
					case 4:
						_MedalStar1.Source = ImageSource.FromFile("ic_medal_1.png");
						_MedalStar2.Source = ImageSource.FromFile("ic_medal_2.png");
						_MedalStar3.Source = ImageSource.FromFile("ic_medal_3.png");
						_MedalStar4.Source = ImageSource.FromFile("ic_medal_4.png");
						_MedalStar5.Source = ImageSource.FromFile("ic_medal_0.png");
						break;
					case 5:
						_MedalStar1.Source = ImageSource.FromFile("ic_medal_1.png");
						_MedalStar2.Source = ImageSource.FromFile("ic_medal_2.png");
						_MedalStar3.Source = ImageSource.FromFile("ic_medal_3.png");
						_MedalStar4.Source = ImageSource.FromFile("ic_medal_4.png");
						_MedalStar5.Source = ImageSource.FromFile("ic_medal_5.png");
						break;
				}
			}
		}

		Image _MedalStar1;
		Image _MedalStar2;
		Image _MedalStar3;
		Image _MedalStar4;
		Image _MedalStar5;

		/// <summary>
		/// Holds the medal count from the last Progress set, which is 0 to 5 for Progress from 0 up
		/// to just under 1.2.
		/// </summary>
		public int ProgressState;

	}
}
