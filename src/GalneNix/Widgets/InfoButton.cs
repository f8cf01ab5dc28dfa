/*
 * Builds an info button whose right side holds a switch, a bound text label or a navigation arrow,
 * chosen by the InfoButtonType bindable property. A change to that property creates the matching
 * control and appends it to Children. The IsEnabled and IsSwitchOn properties then adjust the
 * controls that exist: text color, line colors, opacity and the switch's toggle state. A tap
 * reaches the base handler only when the button is enabled, or when InfoButtonUtils reports taps
 * as enabled for the button's text. Toggling the switch runs Command with the new boolean.
 */
using Xamarin.Forms;
using GalneNix.ViewModels;
using GalneNix.Enums;
using Telravio.Core.Utils;
using Telravio.Core.Logging;
using GalneNix.Widgets;
using GalneNix.ApplicationLayer.Utilities;
using GalneNix.Views;

namespace GalneNix.Widgets
{
	public class InfoButton : BaseInfoButton
	{
		/// <summary>
		/// The right-hand control is built only from the change callback, and Xamarin.Forms does
		/// not run that callback for the default value, so an untouched button stays Simple with
		/// nothing added on the right.
		/// </summary>
		public static readonly BindableProperty InfoButtonTypeProperty = BindableProperty.Create (
			                                                                 propertyName: "InfoButtonTypeProperty",
			                                                                 returnType: typeof(InfoButtonType),
			                                                                 declaringType: typeof(InfoButton),
			                                                                 defaultValue: InfoButtonType.Simple,
			                                                                 defaultBindingMode: BindingMode.OneWay,
			                                                                 propertyChanged: OnInfoButtonPropertyChanged);

		public InfoButtonType InfoButtonType
		{
			get { return (InfoButtonType)GetValue(InfoButtonTypeProperty); }
			set { SetValue(InfoButtonTypeProperty, value); }
		}

		/// <summary>
		/// This property has no change callback; the label made in
		/// HandeButtonIsShowingTextOnTheRight binds to it, so its text follows this property.
		/// </summary>
		public static readonly BindableProperty RightInfoTextProperty = BindableProperty.Create (
			                                                                propertyName: "RightInfoText",
			                                                                returnType: typeof(string),
			                                                                declaringType: typeof(InfoButton),
			                                                                defaultBindingMode: BindingMode.OneWay);

		/// <summary>
		/// The value is copied into RightSwitch.IsToggled only if the switch already exists when
		/// the value changes.
		/// </summary>
		public static readonly BindableProperty IsSwitchOnProperty =  BindableProperty.Create (
			                                                              propertyName: "IsSwitchOn", 
			                                                              returnType: typeof(bool), 
			                                                              declaringType: typeof(InfoButton), 
			                                                              defaultValue: false, 
			                                                              defaultBindingMode: BindingMode.OneWay,
			                                                              propertyChanged: OnIsSwitchChanged);

		/// <summary>
		/// The change callback recolors the content text and the top and bottom lines, and can
		/// change opacities through SetContentTextColor.
		/// </summary>
		public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create (
			                                                            propertyName: "IsEnabled",
			                                                            returnType: typeof(bool), 
			                                                            declaringType: typeof(InfoButton), 
			                                                            defaultValue: true,
			                                                            defaultBindingMode: BindingMode.OneWay,
			                                                            propertyChanged: OnIsEnabledChanged);        

		public bool IsSwitchOn
		{
			get { return (bool)GetValue(IsSwitchOnProperty); }
			set { SetValue(IsSwitchOnProperty, value); }
		}

		public virtual string RightInfoText
		{
			get { return (string)GetValue(RightInfoTextProperty); }
			set { SetValue(RightInfoTextProperty, value); }
		}

		public bool IsEnabled
		{
			get { return (bool)GetValue(IsEnabledProperty); }
			set { SetValue (IsEnabledProperty, value); }
		}
		/// <summary>
		/// Checks the sender and the new value's type, logging and returning on a mismatch, then
		/// dispatches to the handler that builds the control; any value outside the three cases,
		/// Simple included, goes to the logged default branch.
		/// </summary>
		public static void OnInfoButtonPropertyChanged(BindableObject bindable, object boxedOldValue, object boxedNewVBalue)
		{
			var sender = bindable as InfoButton;
			if (sender == null)
			{
				Log.Error("Given sender is not of expected type");
				return;
			}

			if (!(boxedNewVBalue is InfoButtonType))
			{
				Log.Error("Given parameter for new value is not of expected type");
				return;
			}

			InfoButtonType newValue = (InfoButtonType)boxedNewVBalue;

			switch (newValue)
			{
			case InfoButtonType.Switch:
				sender.HandleSwitchOnRight ();
				break;
			case InfoButtonType.RightText:
				sender.HandeButtonIsShowingTextOnTheRight ();
				break;
			case InfoButtonType.Navigating:
				sender.HandleButtonIsNavigating ();
				break;
			default:
				Log.Error("Wrong InfoButtonType ");
				break;
			}
		}

		/// <summary>
		/// The three right-side controls stay null until their InfoButtonType is applied, which is
		/// why the enabled and switch callbacks test them for null.
		/// </summary>
		public Image RightNavigationImage { get; private set; }

		public Switch RightSwitch { get; private set; }

		public Label RightLabel { get; private set; }

		public Color IsEnabledColor { get; private set; }

		public Color IsNotEnabledColor { get; private set; }

		public Color IsEnabledLineColor { get; private set; }

		/// <summary>
		/// These colors feed SetContentTextColor (black enabled, gray disabled) and the enabled
		/// line color in OnIsEnabledChanged.
		/// </summary>
		public InfoButton ()
		{
			IsEnabledColor = Color.Black;
			IsNotEnabledColor = Color.Gray;
			IsEnabledLineColor = Color.Black;
		}

		protected void HandleButtonIsNavigating()
		{
			RightNavigationImage = new Image
			{
				HorizontalOptions = LayoutOptions.End,
				VerticalOptions = LayoutOptions.Center,
				Source = "ic_arrow_right.png",
				Aspect = Aspect.AspectFit,
				Margin = new Thickness(8d, 12d, 10d, 12d),
			};
			RightNavigationImage.AutomationId = "imageArrowRight";
			Children.Add(RightNavigationImage);
		}

		protected void HandleSwitchOnRight()
		{
			RightSwitch = new Switch
			{
				HorizontalOptions = LayoutOptions.End,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Margin = new Thickness (0d, 0d, 6d, 0d),
			};

			// The switch starts from the view model's IsSwitchOn when the binding context is an
			// InfoButtonViewModel; otherwise it starts off until the IsSwitchOn property changes.
			InfoButtonViewModel context = BindingContext as InfoButtonViewModel;
			if (context != null) 
			{
				RightSwitch.IsToggled = context.IsSwitchOn;
			}

			// Removing before adding leaves exactly one OnToggled subscription on this switch.
			RightSwitch.Toggled -= OnToggled;
			RightSwitch.Toggled += OnToggled;
		
			Children.Add (RightSwitch);
		}

		void OnToggled (object sender, ToggledEventArgs e)
		{
			// The toggled state is passed as the command parameter, for example true when the user
			// turns the switch on.
			Command.Execute (e.Value);
		}

		void HandeButtonIsShowingTextOnTheRight()
		{
			RightLabel = new Label 
			{
				HorizontalOptions = LayoutOptions.End,
				VerticalOptions = LayoutOptions.Center,
				Margin = new Thickness(0d, 0d, 14d, 0d),
				HorizontalTextAlignment = TextAlignment.End,
				BindingContext = this,
			};
			// The label's binding context is the button itself, so this path resolves
			// RightInfoText on the InfoButton and not on the button's view model.
			RightLabel.SetBinding (Label.TextProperty, NameUtils.PropertyName((InfoButton x) => x.RightInfoText));
			Children.Add(RightLabel);		
		}

		/// <summary>
		/// Lines take IsEnabledLineColor when enabled and the base LineColor when disabled.
		/// </summary>
		static void OnIsEnabledChanged(BindableObject bindable, object oldvalue, object newvalue)
		{
			var isEnabled = (bool)newvalue;
			var infoButton = bindable as InfoButton;

			SetContentTextColor (infoButton, isEnabled);

			infoButton.TopLine.BackgroundColor = isEnabled ? infoButton.IsEnabledLineColor : infoButton.LineColor; 
			infoButton.BottomLine.BackgroundColor = isEnabled ? infoButton.IsEnabledLineColor : infoButton.LineColor;
		}

		/// <summary>
		/// A value set before the switch exists is not stored on any control here; the switch reads
		/// its initial state from the view model instead.
		/// </summary>
		static void OnIsSwitchChanged(BindableObject bindable, object oldvalue, object newvalue ){
			var isSwitch = (bool)newvalue;
			var infoButton = bindable as InfoButton;
			if (infoButton.RightSwitch != null) 
			{
				infoButton.RightSwitch.IsToggled = isSwitch;
			}
		}

		/// <summary>
		/// Opacity changes only when taps are enabled for the button text: disabled dims the label,
		/// icon, arrow and switch to 0.3, and enabled restores 1. Text color always follows
		/// isEnabled; for example, a disabled button without that text keeps its opacity but turns
		/// gray.
		/// </summary>
		static void SetContentTextColor(InfoButton infoButton, bool isEnabled)
		{
			var label = infoButton.ContentText;

			if (ForcedTapEnabled (infoButton.Text) & !isEnabled) 
			{
				label.Opacity = 0.3;	

				if (infoButton.IconImage != null)
				{
					infoButton.IconImage.Opacity = 0.3;
				}

				if(infoButton.RightNavigationImage != null) 
				{
					infoButton.RightNavigationImage.Opacity = 0.3;
				}

				if (infoButton.RightSwitch != null) 
				{
					infoButton.RightSwitch.Opacity = 0.3;
				}

			}
			else if (ForcedTapEnabled (infoButton.Text) & isEnabled) 
			{
				label.Opacity = 1;

				if (infoButton.IconImage != null)
				{
					infoButton.IconImage.Opacity = 1;
				}

				if(infoButton.RightNavigationImage != null) 
				{
					infoButton.RightNavigationImage.Opacity = 1;
				}

				if (infoButton.RightSwitch != null) 
				{
					infoButton.RightSwitch.Opacity = 1;
				}
			}

			if (label == null) 
			{
				return;
			}

			label.TextColor = isEnabled ? infoButton.IsEnabledColor : infoButton.IsNotEnabledColor;
		}

		protected override void OnTriggered (object obj)
		{
			InfoButton btn = obj as InfoButton;

			// A disabled button still passes the tap to the base handler when its text is
			// tap-enabled; any other disabled tap is dropped without notice.
			if (!IsEnabled && !ForcedTapEnabled(btn.Text))
			{
				return;
			}

			base.OnTriggered (obj);
		}

		static bool ForcedTapEnabled(string text)
		{
			// A new InfoButtonUtils is created on each call, and the decision is left to its
			// IsTapEnabled.
			InfoButtonUtils utils = new InfoButtonUtils ();
			return utils.IsTapEnabled (text);
		}
	}
}
