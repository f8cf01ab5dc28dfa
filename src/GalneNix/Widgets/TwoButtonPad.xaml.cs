/*
 * Content view built from XAML that exposes a text and an ICommand for each of two buttons as
 * bindable properties. The properties only store values: none has a default value or a change
 * callback, so the texts and commands read null until they are set or bound. The code-behind never
 * executes either command.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace GalneNix.Widgets
{
	public partial class TwoButtonPad : ContentView
	{
		/// <summary>
		/// With no default given, FirstButtonText reads null until it is assigned or bound.
		/// </summary>
		public static readonly BindableProperty FirstButtonTextProperty = BindableProperty.Create(
			nameof(FirstButtonText),
			typeof(string),
			typeof(TwoButtonPad));

		public static readonly BindableProperty SecondButtonTextProperty = BindableProperty.Create(
			nameof(SecondButtonText),
			typeof(string),
			typeof(TwoButtonPad));

		/// <summary>
		/// The pad itself does not call Execute or CanExecute on this command anywhere in its
		/// code-behind.
		/// </summary>
		public static readonly BindableProperty FirstButtonCommandProperty = BindableProperty.Create(
			nameof(FirstButtonCommand),
			typeof(ICommand),
			typeof(TwoButtonPad));

		public static readonly BindableProperty SecondButtonCommandProperty = BindableProperty.Create(
			nameof(SecondButtonCommand),
			typeof(ICommand),
			typeof(TwoButtonPad));

		public string FirstButtonText
		{
			get => (string)GetValue(FirstButtonTextProperty);
			set => SetValue(FirstButtonTextProperty, value);
		}

		public string SecondButtonText
		{
			get => (string)GetValue(SecondButtonTextProperty);
			set => SetValue(SecondButtonTextProperty, value);
		}

		public ICommand FirstButtonCommand
		{
			get => (ICommand)GetValue(FirstButtonCommandProperty);
			set => SetValue(FirstButtonCommandProperty, value);
		}

		public ICommand SecondButtonCommand
		{
			get => (ICommand)GetValue(SecondButtonCommandProperty);
			set => SetValue(SecondButtonCommandProperty, value);
		}

		public TwoButtonPad ()
		{
			InitializeComponent ();
		}
	}
}
