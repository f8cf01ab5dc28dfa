/*
 * Notification content view built from XAML, with bindable handle and slider-title colours that
 * both default to white. After the markup loads, a pan recognizer whose handler does nothing is
 * attached to NotificationContentLayout, so pans on that area reach a handler that ignores them.
 */
using Xamarin.Forms;

namespace GalneNix.Widgets
{
	public partial class InAppNotificationView : ContentView
	{
		public static readonly BindableProperty HandleColorProperty = BindableProperty.Create(
			nameof(HandleColor),
			typeof(Color),
			typeof(InAppNotificationView),
			Color.White);

		public static readonly BindableProperty SliderTitleColorProperty = BindableProperty.Create(
			nameof(SliderTitleColor),
			typeof(Color),
			typeof(InAppNotificationView),
			Color.White);

		public Color HandleColor
		{
			get => (Color)GetValue(HandleColorProperty);
			set => SetValue(HandleColorProperty, value);
		}

		public Color SliderTitleColor
		{
			get => (Color)GetValue(SliderTitleColorProperty);
			set => SetValue(SliderTitleColorProperty, value);
		}

		public InAppNotificationView ()
		{
			InitializeComponent ();

			// This must follow InitializeComponent, because NotificationContentLayout is only
			// assigned once the XAML has loaded.
			AddPanGestureRecognizerToPreventPanning(NotificationContentLayout);
		}

		void AddPanGestureRecognizerToPreventPanning (View view)
		{
			var panGestureRecognizer = new PanGestureRecognizer();
			panGestureRecognizer.PanUpdated += (sender, e) => 
			{ 
				 //just dont do something
			};

			view.GestureRecognizers.Add (panGestureRecognizer);
		}
	}
}
