/*
 * Keeps LeftButton, RightButton and CenterLabel from the XAML in step with the bindable
 * properties. A change to either button text runs UpdateButtonVisibility, and a change to either
 * centre text runs UpdateCenterText. The constructor runs both once, so with all defaults null
 * both buttons start hidden and the centre stays empty. The command and parameter properties have
 * no change handler, and nothing in this class reads them.
 */
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GalneNix.Widgets
{
	/// <summary>
	/// Toolbar of a modal view: a left button, a title in the centre and a right button. A button
	/// without text is hidden. The centre shows TextInCenter, or CenterLabelText when TextInCenter
	/// is empty.
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ModalViewToolbar : ContentView
	{
		/// <summary>
		/// The left button has a command but no command parameter property, unlike the right one.
		/// </summary>
		public static readonly BindableProperty LeftButtonCommandProperty = BindableProperty.Create(
			nameof(LeftButtonCommand), typeof(ICommand), typeof(ModalViewToolbar), null);

		public static readonly BindableProperty LeftButtonTextProperty = BindableProperty.Create(
			nameof(LeftButtonText), typeof(string), typeof(ModalViewToolbar), null,
			propertyChanged: (bindable, oldValue, newValue) => ((ModalViewToolbar)bindable).UpdateButtonVisibility());

		public static readonly BindableProperty CenterLabelTextProperty = BindableProperty.Create(
			nameof(CenterLabelText), typeof(string), typeof(ModalViewToolbar), null,
			propertyChanged: (bindable, oldValue, newValue) => ((ModalViewToolbar)bindable).UpdateCenterText());

		public static readonly BindableProperty TextInCenterProperty = BindableProperty.Create(
			nameof(TextInCenter), typeof(string), typeof(ModalViewToolbar), null,
			propertyChanged: (bindable, oldValue, newValue) => ((ModalViewToolbar)bindable).UpdateCenterText());

		public static readonly BindableProperty RightButtonTextProperty = BindableProperty.Create(
			nameof(RightButtonText), typeof(string), typeof(ModalViewToolbar), null,
			propertyChanged: (bindable, oldValue, newValue) => ((ModalViewToolbar)bindable).UpdateButtonVisibility());

		public static readonly BindableProperty RightButtonCommandProperty = BindableProperty.Create(
			nameof(RightButtonCommand), typeof(ICommand), typeof(ModalViewToolbar), null);

		public static readonly BindableProperty RightButtonCommandParameterProperty = BindableProperty.Create(
			nameof(RightButtonCommandParameter), typeof(object), typeof(ModalViewToolbar), null);

		public ICommand LeftButtonCommand
		{
			get { return (ICommand)GetValue(LeftButtonCommandProperty); }
			set { SetValue(LeftButtonCommandProperty, value); }
		}

		public string LeftButtonText
		{
			get { return (string)GetValue(LeftButtonTextProperty); }
			set { SetValue(LeftButtonTextProperty, value); }
		}

		public string CenterLabelText
		{
			get { return (string)GetValue(CenterLabelTextProperty); }
			set { SetValue(CenterLabelTextProperty, value); }
		}

		public string TextInCenter
		{
			get { return (string)GetValue(TextInCenterProperty); }
			set { SetValue(TextInCenterProperty, value); }
		}

		public string RightButtonText
		{
			get { return (string)GetValue(RightButtonTextProperty); }
			set { SetValue(RightButtonTextProperty, value); }
		}

		public ICommand RightButtonCommand
		{
			get { return (ICommand)GetValue(RightButtonCommandProperty); }
			set { SetValue(RightButtonCommandProperty, value); }
		}

		public object RightButtonCommandParameter
		{
			get { return GetValue(RightButtonCommandParameterProperty); }
			set { SetValue(RightButtonCommandParameterProperty, value); }
		}

		public ModalViewToolbar()
		{
			InitializeComponent();
			// Change handlers do not fire for default values, so a toolbar whose texts are never
			// set relies on these two calls to hide its buttons.
			UpdateButtonVisibility();
			UpdateCenterText();
		}

		private void UpdateButtonVisibility()
		{
			// An empty string counts the same as null, so setting "" hides the button.
			LeftButton.IsVisible = !string.IsNullOrEmpty(LeftButtonText);
			RightButton.IsVisible = !string.IsNullOrEmpty(RightButtonText);
		}

		private void UpdateCenterText()
		{
			// TextInCenter wins whenever it is non-empty: with TextInCenter "Step 2" and
			// CenterLabelText "Settings" the label shows "Step 2"; set TextInCenter to "" and it
			// shows "Settings".
			CenterLabel.Text = string.IsNullOrEmpty(TextInCenter) ? CenterLabelText : TextInCenter;
		}
	}
}
