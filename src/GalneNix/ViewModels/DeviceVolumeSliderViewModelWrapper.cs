/*
 * Wraps a 0–100 volume slider around a device volume service that works on a 0–1 scale. The slider
 * starts at the service's volume times 100. Each change is divided back by 100, written to the
 * service, checked against a 0.5 lower limit into VolumeIsInValidRange, and passed on as a whole
 * number to the optional OnValueChanged callback.
 */
using System;
using GalneNix.Builder;
using GalneNix.Resources;
using GalneNix.Services;
using GalneNix.Models;

namespace GalneNix.ViewModels
{
	public class DeviceVolumeSliderViewModelWrapper
	{
		private const int VolumeMinValue = 0;
		private const int VolumeMaxValue = 100;
		private const int VolumeStepValue = 1;

		private readonly IDeviceVolumeService _deviceVolumeService;

		public SliderViewModel SliderViewModel { get; private set; }

		/// <summary>
		/// Stays false until the first slider change, because construction does not run the check.
		/// </summary>
		public bool VolumeIsInValidRange { get; private set; }

		public Action<int> OnValueChanged { get; set; }

		public DeviceVolumeSliderViewModelWrapper(IDeviceVolumeService deviceVolumeService)
		{
			_deviceVolumeService = deviceVolumeService;
			CreateSliderViewModel();
		}

		private void CreateSliderViewModel()
		{
			SliderViewModel = new SliderViewModelBuilder()
				.WithDecreaseImageSource(Constants.DecreaseVolumeImageSource)
				.WithIncreaseImageSource(Constants.IncreaseVolumeImageSource)
				.WithMinValue(VolumeMinValue)
				.WithMaxValue(VolumeMaxValue)
				.WithStepSize(VolumeStepValue)
				.WithValue(_deviceVolumeService.DeviceVolume * 100)
                .WithOnValueChanged(OnVolumeValueChanged)
				.WithTitle(AppResources.CaptionDeviceVolumeSlider)
				.Build();
		}

		private void OnVolumeValueChanged(double newVolume)
		{
			// A slider value of 75 gives (75 − 0) / 100 = 0.75.
			var volume = (newVolume - VolumeMinValue) / (double)VolumeMaxValue;
			_deviceVolumeService.DeviceVolume = volume;
			var volumeIsInValidRange = DeviceVolume.DeviceVolumeFulfillMinLimit(volume, 0.5);
			VolumeIsInValidRange = volumeIsInValidRange;

            if (OnValueChanged == null) return;
            // Convert.ToInt32 rounds half to even: 42.5 gives 42 and 43.5 gives 44.
            var intVolume = Convert.ToInt32(newVolume);
            OnValueChanged.Invoke(intVolume);
		}
	}
}
