/*
 * Drives an in-app notification banner: a title, a description, a confirmation button, an optional
 * device-volume slider, and the two commands the view invokes. The constructor creates a slider
 * wrapper and routes its value changes into OnSliderValueChanged. It also subscribes to brand
 * colour changes, so the background follows the brand's primary colour. Whether the action button
 * is enabled depends on three inputs: whether the wrapper reports the volume in its valid range,
 * whether the slider is shown, and whether the style is DeviceVolumeHigh. The slider callback and
 * the InAppNotificationStyle and IsVolumeSliderVisible setters keep these in step.
 */
using System.Windows.Input;
using Autofac;
using GalneNix.Services;
using Xamarin.Forms;

namespace GalneNix.ViewModels
{
	public class InAppNotificationViewModel : BaseViewModel
	{
		private DeviceVolumeSliderViewModelWrapper _deviceVolumeSliderViewModelWrapper;

		private SliderViewModel _deviceVolumeSliderViewModel;

		private InAppNotificationStyle _inAppNotificationStyle;

		private ICommand _confirmationCommand;

		private ICommand _dismissCommand;

		private string _title;

		private Color _backgroundColor;

		private string _descriptionText;

		private string _confirmationButtonText;

		private bool _isTitleVisible;

		private bool _isConfirmationButtonVisible;

		private bool _isVolumeSliderVisible;

		private bool _isDescriptionVisible;

		private bool _isVisible;

		public SliderViewModel DeviceVolumeSliderViewModel
		{
			get
			{
				return _deviceVolumeSliderViewModel;
			}
			set
			{
				SetValue(ref _deviceVolumeSliderViewModel, value, "DeviceVolumeSliderViewModel");
			}
		}

		/// <summary>
		/// Starts true, so the action button is usable until a slider change or a style or
		/// visibility setter recomputes it.
		/// </summary>
		private bool _isActionButtonEnabled = true;

		public InAppNotificationViewModel()
		{
			_deviceVolumeSliderViewModelWrapper = BaseViewModel.CreateViewModel<DeviceVolumeSliderViewModelWrapper>();
			_deviceVolumeSliderViewModelWrapper.OnValueChanged = OnSliderValueChanged;
			DeviceVolumeSliderViewModel = _deviceVolumeSliderViewModelWrapper.SliderViewModel;
			// The IsVolumeSliderVisible field is still false at this point, so the slider starts
			// hidden.
			DeviceVolumeSliderViewModel.IsVisible = IsVolumeSliderVisible;
			IBrandService brandService = AppContainer.Container.Resolve<IBrandService>();
			// Removing the handler before adding it keeps it subscribed at most once for this
			// instance.
			brandService.OnColorChanged -= OnBrandColorChanged;
			brandService.OnColorChanged += OnBrandColorChanged;
			BackgroundColor = brandService.PrimaryAppColor;
		}

		private void OnBrandColorChanged(object sender, ColorChangedEventArgs colorChangedEventArgs)
		{
			BackgroundColor = colorChangedEventArgs.NewColor;
		}

		private void OnSliderValueChanged(int newValue)
		{
			// The new value itself is unused; validity is read from the wrapper. With style
			// DeviceVolumeHigh the button stays enabled even when the volume is out of range.
			bool volumeInValidRange = _deviceVolumeSliderViewModelWrapper.VolumeIsInValidRange;
			IsActionButtonEnabled = volumeInValidRange || _inAppNotificationStyle == InAppNotificationStyle.DeviceVolumeHigh;
		}

		public InAppNotificationStyle InAppNotificationStyle
		{
			get
			{
				return _inAppNotificationStyle;
			}
			set
			{
				SetValue(ref _inAppNotificationStyle, value, "InAppNotificationStyle");
				// This setter can only turn the button on: a true value stays true, and a false
				// value becomes true only when the new style is DeviceVolumeHigh.
				IsActionButtonEnabled = IsActionButtonEnabled || value == InAppNotificationStyle.DeviceVolumeHigh;
			}
		}

		public ICommand ConfirmationCommand
		{
			get
			{
				return _confirmationCommand;
			}
			set
			{
				SetValue(ref _confirmationCommand, value, "ConfirmationCommand");
			}
		}

		public ICommand DismissCommand
		{
			get
			{
				return _dismissCommand;
			}
			set
			{
				SetValue(ref _dismissCommand, value, "DismissCommand");
			}
		}

		public string Title
		{
			get
			{
				return _title;
			}
			set
			{
				SetValue(ref _title, value, "Title");
			}
		}

		public Color BackgroundColor
		{
			get
			{
				return _backgroundColor;
			}
			set
			{
				SetValue(ref _backgroundColor, value, "BackgroundColor");
			}
		}

		public string DescriptionText
		{
			get
			{
				return _descriptionText;
			}
			set
			{
				SetValue(ref _descriptionText, value, "DescriptionText");
			}
		}

		public string ConfirmationButtonText
		{
			get
			{
				return _confirmationButtonText;
			}
			set
			{
				SetValue(ref _confirmationButtonText, value, "ConfirmationButtonText");
			}
		}

		public bool IsTitleVisible
		{
			get
			{
				return _isTitleVisible;
			}
			set
			{
				SetValue(ref _isTitleVisible, value, "IsTitleVisible");
			}
		}

		public bool IsConfirmationButtonVisible
		{
			get
			{
				return _isConfirmationButtonVisible;
			}
			set
			{
				SetValue(ref _isConfirmationButtonVisible, value, "IsConfirmationButtonVisible");
			}
		}

		public bool IsVolumeSliderVisible
		{
			get
			{
				return _isVolumeSliderVisible;
			}
			set
			{
				SetValue(ref _isVolumeSliderVisible, value, "IsVolumeSliderVisible");
				// When the slider view model is null, only the flag is stored.
				if (DeviceVolumeSliderViewModel != null)
				{
					DeviceVolumeSliderViewModel.IsVisible = value;
					bool volumeInValidRange = _deviceVolumeSliderViewModelWrapper.VolumeIsInValidRange;
					// Hiding the slider always enables the button. Showing it enables the button
					// only if the volume is in range or the style is DeviceVolumeHigh.
					IsActionButtonEnabled = !value || volumeInValidRange || InAppNotificationStyle == InAppNotificationStyle.DeviceVolumeHigh;
				}
			}
		}

		public bool IsDescriptionVisible
		{
			get
			{
				return _isDescriptionVisible;
			}
			set
			{
				SetValue(ref _isDescriptionVisible, value, "IsDescriptionVisible");
			}
		}

		public bool IsVisible
		{
			get
			{
				return _isVisible;
			}
			set
			{
				SetValue(ref _isVisible, value, "IsVisible");
			}
		}

		public bool IsActionButtonEnabled
		{
			get
			{
				return _isActionButtonEnabled;
			}
			set
			{
				SetValue(ref _isActionButtonEnabled, value, "IsActionButtonEnabled");
			}
		}
	}
}
