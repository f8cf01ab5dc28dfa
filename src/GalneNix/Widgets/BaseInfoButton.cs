/*
 * Builds a tappable horizontal row with an icon on the left and, beside it, a vertical stack of a
 * one-unit-high top line, a tail-truncated label and a one-unit-high bottom line. The constructor
 * runs Init, which attaches the tap recognizer and then builds the child views. A tap passes
 * through OnTriggered to the bindable Command with CommandParameter. The Icon, IconTint and Text
 * change handlers write straight into the icon and label, so those views have to exist before any
 * of these properties is set.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GalneNix.Widgets
{
	public abstract class BaseInfoButton : StackLayout
	{
		public Label ContentText { get; set; }

		public TintImage IconImage { get; set; }

		public Color LineColor { get; protected set; }

		public BoxView TopLine { get; private set; }

		public BoxView BottomLine { get; private set; }

		public BaseInfoButton()
		{
			Init();
		}

		public void Init()
		{
			InitTapGesture();

			InitChildViews();

			LineColor = Color.Transparent;
		}

		private void InitTapGesture()
		{
			var tapGestureRecognizer = new TapGestureRecognizer();
			tapGestureRecognizer.Tapped += (s, e) => {
				OnTriggered(s);
			};
			GestureRecognizers.Add(tapGestureRecognizer);
		}

		/// <summary>
		/// Runs the command only when one is bound and CanExecute accepts the current
		/// CommandParameter, so with no Command a tap does nothing.
		/// </summary>
		protected virtual void OnTriggered(object obj)
		{
			if (Command != null && Command.CanExecute(CommandParameter))
			{
				Command.Execute(CommandParameter);
			}
		}

		protected virtual void InitChildViews()
		{
			// Clearing first means a repeated call rebuilds the row from empty instead of
			// appending a second icon and stack.
			Children.Clear();
			Orientation = StackOrientation.Horizontal;
			BackgroundColor = Color.White;

            IconImage = new TintImage
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Aspect = Aspect.AspectFit,
                Margin = new Thickness(10,0,0,0),
                AutomationId = "infoImage"
            };
			
			ContentText = new Label 
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				HorizontalTextAlignment = TextAlignment.Start,
				LineBreakMode = LineBreakMode.TailTruncation,
			};
			// Only the icon goes directly into the row; the label reaches it inside leftStack,
			// placed between the two lines.
			Children.Add(IconImage);

			var lineLayoutOption = LayoutOptions.FillAndExpand;
			TopLine = new BoxView{ HorizontalOptions = lineLayoutOption, HeightRequest= 1, VerticalOptions = LayoutOptions.Start};
			BottomLine = new BoxView{ HorizontalOptions = lineLayoutOption, HeightRequest= 1, VerticalOptions = LayoutOptions.End};
			var leftStack = new StackLayout { 
				VerticalOptions=LayoutOptions.FillAndExpand, 
				HorizontalOptions=LayoutOptions.FillAndExpand,
				Children =	{
					TopLine,
					ContentText,
					BottomLine
				}
			};
			Children.Add(leftStack);
		}

		#region Bindable Properties
		/// <summary>
		/// The owner type here is InfoButton, as it is for Icon, IconTint and Text, while
		/// CommandParameter is registered on BaseInfoButton.
		/// </summary>
		public static readonly BindableProperty CommandProperty = BindableProperty.Create<InfoButton, ICommand>(x => x.Command, null);

		public ICommand Command
		{
			get { return (ICommand)GetValue(CommandProperty); }
			set { SetValue(CommandProperty, value); }
		}

		public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create("CommandParameter", typeof(Object), typeof(BaseInfoButton), default(object));

		public object CommandParameter
		{
			get { return GetValue(CommandParameterProperty); }
			set { SetValue(CommandParameterProperty, value); }
		}

		public static readonly BindableProperty IconProperty = BindableProperty.Create<InfoButton, string>(x => x.Icon, default(string), propertyChanged: OnIconPropertyChanged);

		public string Icon
		{
			get { return (string) GetValue(IconProperty); }
			set { SetValue(IconProperty, value); }
		}

		/// <summary>
		/// Acts only when the bindable is an InfoButton and the new value is a string, so setting
		/// Icon to null keeps the previous image source.
		/// </summary>
		private static void OnIconPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var button = bindable as InfoButton;
			var s = newValue as string;
			if (button != null && s != null)
			{
				button.IconImage.Source = s;
			}
		}

		public static readonly BindableProperty IconTintProperty = BindableProperty.Create("IconTint", typeof(Color), typeof(InfoButton), Color.Transparent, propertyChanged: OnIconTintPropertyChanged);

		public Color IconTint
		{
			get { return (Color)GetValue(IconTintProperty); }
			set { SetValue(IconTintProperty, value); }
		}

		/// <summary>
		/// Unboxes the new Color and applies it as the icon's tint, but only when the bindable is
		/// an InfoButton.
		/// </summary>
		private static void OnIconTintPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var infoButton = bindable as InfoButton;

			var toneColor = (Color)newValue;

			if (infoButton != null)
			{
				infoButton.IconImage.TintColor = toneColor;
			}
		}

		public static readonly BindableProperty TextProperty = BindableProperty.Create<InfoButton, string>(x => x.Text, default(string), propertyChanged: OnTextPropertyChanged);

		public string Text
		{
			get { return (string) GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}

		/// <summary>
		/// As with Icon, a null Text is skipped, so the label keeps its last text rather than being
		/// cleared.
		/// </summary>
		private static void OnTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var button = bindable as InfoButton;
			var s = newValue as string;
			if (button != null && s != null)
			{
				button.ContentText.Text = s;
			}
		}
		#endregion
	}
}
