/*
 * Draws a progress bar with a percentage bubble above it. The bubble is a button showing the
 * percent, sitting over a small down-pointing triangle, and the pair slides sideways so the
 * triangle points at the bar's fill position. Setting Progress updates the bar, the text and the
 * bubble position together.
 */
using Xamarin.Forms;

namespace GalneNix.Widgets
{
	public class ProgressLabelBar : StackLayout
	{
		private const int SideMargin = 20;

		private ProgressBar _progressBar;

		private Button _percentageLabel;

		private StackLayout _outerLabelLayout;

		public ProgressLabelBar()
		{
			Orientation = StackOrientation.Vertical;
			Spacing = 0;

			// The bar is inset by SideMargin on each side, and UpdateLabelPosition uses the same
			// inset to map progress to an x position.
			_progressBar = new ColoredProgressBar
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Start,
				Margin = new Thickness(SideMargin, 0, SideMargin, 0),
				BarColor = (Color)App.Instance.Resources["PrimaryAppColor"]
			};
			
			_outerLabelLayout = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.Start,
				Spacing = 0
			};

			var triangleImage = new Image
			{
				Source = "ic_triangle_down.png",
				Aspect = Aspect.Fill,
				WidthRequest = 20,
				HeightRequest = 10,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Start
			};

			_percentageLabel = new Button
			{
				BackgroundColor = (Color)App.Instance.Resources["PrimaryAppColor"],
				TextColor = Color.White,
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.Start,
				BorderRadius = 5,
				WidthRequest = 50,
				HeightRequest = 38
			};
			_percentageLabel.SizeChanged += (sender, args) => UpdateLabelPosition();

			_outerLabelLayout.Children.Add(_percentageLabel);
			_outerLabelLayout.Children.Add(triangleImage);
			
			Children.Add(_outerLabelLayout);
			Children.Add(_progressBar);
		}

		public double Progress
		{
			get => _progressBar?.Progress ?? 0;

			set
			{
				if (_progressBar != null)
				{
					_progressBar.Progress = value;
					// The percent is truncated, not rounded, so 0.456 shows as 45%.
					_percentageLabel.Text = $"{(int)(value * 100)}%";

					UpdateLabelPosition();
				}
			}
		}

		private void UpdateLabelPosition()
		{
			// Example: Width 340, Progress 0.5 and bubble width 50 give 300 × 0.5 − 25 + 20 = 145,
			// which puts the bubble's centre at 170, the bar's midpoint.
			var newX = ((Width - 2 * SideMargin) * Progress) - ( _outerLabelLayout.Width / 2) + SideMargin;

			_outerLabelLayout.LayoutTo(new Rectangle(newX, _outerLabelLayout.Y, _outerLabelLayout.Width, _outerLabelLayout.Height));
			ForceLayout();
		}
	}
}
