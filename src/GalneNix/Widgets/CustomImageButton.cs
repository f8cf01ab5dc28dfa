/*
 * A tappable tinted image that works as a selectable choice: each tap that is not blocked flips
 * IsSelected, then runs the bound Command, and finally raises Clicked, in that order. All state
 * lives in bindable properties, so XAML and view models can bind selection, id, images and
 * command. A selected button with Unselectable false ignores taps, which lets a group keep one
 * choice locked on.
 */
using Xamarin.Forms;

namespace GalneNix.Widgets
{
	public class CustomImageButton : TintImage, IChoiceButton
	{
		public static readonly BindableProperty UnselectableProperty = BindableProperty.Create(
			nameof(Unselectable),
			typeof(bool),
			typeof(CustomImageButton),
			true,
			BindingMode.OneWay);

		public bool Unselectable
		{
			get => (bool)GetValue(UnselectableProperty);
			set => SetValue(UnselectableProperty, value);
		}

		public static readonly BindableProperty IsClickableProperty = BindableProperty.Create(
			nameof(IsClickable),
			typeof(bool),
			typeof(CustomImageButton),
			true,
			BindingMode.OneWay);

		public bool IsClickable
		{
			get => (bool)GetValue(IsClickableProperty);
			set => SetValue(IsClickableProperty, value);
		}

		public CustomImageButton()
		{
			// The recognizer is created per instance, so each button handles only its own taps.
			var tapGesture = new TapGestureRecognizer();
			tapGesture.Tapped -= GestureRecognizerOnTapped;
			tapGesture.Tapped += GestureRecognizerOnTapped;
			GestureRecognizers.Add(tapGesture);
		}

		private void GestureRecognizerOnTapped(object sender, System.EventArgs eventArgs)
		{
			// Example: Unselectable false and IsSelected true give true, so the tap is dropped.
			// With the default Unselectable true, a selected button can be tapped off.
			var isUnselectableSelected = IsSelected && !Unselectable;
			if (!IsClickable || isUnselectableSelected)
				return;

			// Selection flips before the command runs, so the command and Clicked handlers already
			// see the new state.
			IsSelected = !IsSelected;

			// A command whose CanExecute returns false is skipped, but Clicked is still raised
			// below.
			if (Command != null && Command.CanExecute(CommandParameter))
			{
				Command.Execute(CommandParameter);
			}

			Clicked?.Invoke(sender, eventArgs);
		}

		/// <summary>
		/// The default is 0, so buttons given no explicit id all share the same id.
		/// </summary>
		public static readonly BindableProperty ChoiceIdProperty = BindableProperty.Create(
			nameof(ChoiceId),
			typeof(int),
			typeof(CustomImageButton),
			0,
			BindingMode.OneWay);

		public int ChoiceId
		{
			get => (int)GetValue(ChoiceIdProperty);
			set => SetValue(ChoiceIdProperty, value);
		}

		public static readonly BindableProperty IsSelectedProperty = BindableProperty.Create(
			nameof(IsSelected),
			typeof(bool),
			typeof(CustomImageButton),
			false,
			BindingMode.OneWay);

		public bool IsSelected
		{
			get => (bool)GetValue(IsSelectedProperty);
			set => SetValue(IsSelectedProperty, value);
		}

		public static readonly BindableProperty UnselectedImageProperty = BindableProperty.Create(
			"UnSelectedImage",
			typeof(string),
			typeof(CustomImageButton),
			null,
			BindingMode.OneWay);

		public string UnselectedImage
		{
			get => (string)GetValue(UnselectedImageProperty);
			set => SetValue(UnselectedImageProperty, value);
		}

		public static readonly BindableProperty SelectedImageProperty = BindableProperty.Create(
			nameof(SelectedImage),
			typeof(string),
			typeof(CustomImageButton),
			null,
			BindingMode.OneWay);

		public string SelectedImage
		{
			get => (string)GetValue(SelectedImageProperty);
			set => SetValue(SelectedImageProperty, value);
		}

		public static readonly BindableProperty CommandProperty =
			BindableProperty.Create(
				nameof(Command),
				typeof(System.Windows.Input.ICommand),
				typeof(CustomImageButton),
				null,
				BindingMode.OneWay);

		public System.Windows.Input.ICommand Command
		{
			get { return (System.Windows.Input.ICommand)GetValue(CommandProperty); }
			set { SetValue(CommandProperty, value); }
		}

		public static readonly BindableProperty CommandParameterProperty =
			BindableProperty.Create(
				nameof(CommandParameter),
				typeof(object),
				typeof(CustomImageButton),
				null,
				BindingMode.OneWay);

		public object CommandParameter
		{
			get { return GetValue(CommandParameterProperty); }
			set { SetValue(CommandParameterProperty, value); }
		}

		public delegate void ClickedHandler(object sender, System.EventArgs e);
		public event ClickedHandler Clicked;
	}
}
