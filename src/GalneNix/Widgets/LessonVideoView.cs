/*
 * Draws a black Grid with a centred play glyph and the title label at its bottom, and opens the
 * video when tapped. A VideoPage is pushed only if VideoUrl is not empty, Navigation is set and no
 * push is running. The handler attached to each VideoPage is removed on that page's first report,
 * so each page passes on one report to WhenVideoWatched.
 */
using System;
using GalneNix.Messages;
using GalneNix.Views;
using Xamarin.Forms;

namespace GalneNix.Widgets
{
	/// <summary>
	/// Placeholder of a lesson video inside a content page: a tap opens the video full screen in a
	/// VideoPage, and when that page reports how far playback got, WhenVideoWatched receives the
	/// record (lengths in seconds).
	/// </summary>
	public class LessonVideoView : ContentView
	{
		public static readonly BindableProperty VideoUrlProperty =
			BindableProperty.Create(nameof(VideoUrl), typeof(string), typeof(LessonVideoView), default(string));

		public static readonly BindableProperty VideoTitleProperty =
			BindableProperty.Create(nameof(VideoTitle), typeof(string), typeof(LessonVideoView), default(string),
				propertyChanged: (bindable, oldValue, newValue) => ((LessonVideoView)bindable)._titleLabel.Text = (string)newValue);

		private readonly Label _titleLabel;
		/// <summary>
		/// Set only while PushModalAsync is running and cleared in the finally block even if the
		/// push throws, so it stops a double tap from pushing two pages, but a later tap works
		/// again.
		/// </summary>
		private bool _isOpening;

		public LessonVideoView() : this(null)
		{
		}

		public LessonVideoView(string url)
		{
			VideoUrl = url;

			_titleLabel = new Label
			{
				TextColor = Color.White,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalOptions = LayoutOptions.End,
				Margin = new Thickness(8)
			};

			var playLabel = new Label
			{
				Text = "\u25B6",
				FontSize = 40,
				TextColor = Color.White,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center
			};

			var layout = new Grid { BackgroundColor = Color.Black };
			layout.Children.Add(playLabel);
			layout.Children.Add(_titleLabel);
			Content = layout;

			var tapGestureRecognizer = new TapGestureRecognizer();
			tapGestureRecognizer.Tapped += async (sender, e) => await OpenVideoAsync();
			GestureRecognizers.Add(tapGestureRecognizer);
		}

		public string VideoUrl
		{
			get { return (string)GetValue(VideoUrlProperty); }
			set { SetValue(VideoUrlProperty, value); }
		}

		public int VideoId { get; set; }

		public string VideoTitle
		{
			get { return (string)GetValue(VideoTitleProperty); }
			set { SetValue(VideoTitleProperty, value); }
		}

		/// <summary>
		/// Called once per viewing, when the video page closes.
		/// </summary>
		public Action<WatchedVideo> WhenVideoWatched { get; set; }

		private async System.Threading.Tasks.Task OpenVideoAsync()
		{
			// Missing URL or navigation: the tap does nothing.
			if (_isOpening || string.IsNullOrEmpty(VideoUrl) || Navigation == null)
			{
				return;
			}

			_isOpening = true;
			try
			{
				var videoPage = new VideoPage(VideoUrl, this);
				videoPage.OnVideoWatched += OnVideoWatched;
				await Navigation.PushModalAsync(videoPage);
			}
			finally
			{
				_isOpening = false;
			}
		}

		private void OnVideoWatched(object sender, VideoWatchedEventArgs args)
		{
			var videoPage = sender as VideoPage;
			if (videoPage != null)
			{
				videoPage.OnVideoWatched -= OnVideoWatched;
			}

			// Positions arrive in milliseconds and are stored as seconds, e.g. 90000 ms watched of
			// 180000 ms gives 90 of 180.
			WhenVideoWatched?.Invoke(new WatchedVideo
			{
				VideoId = VideoId,
				VideoTitle = VideoTitle,
				LengthWatched = args.LastPositionInMilliseconds / 1000,
				LengthTotal = args.TotalLengthInMilliseconds / 1000
			});
		}
	}
}
