/*
 * Drives a modal page that creates or edits a device preset. The constructor sets the static
 * texts, starts loading the base program list, and builds the cancel and save buttons. NavigatedTo
 * then picks the mode from the payload, builds the toolbar, and fills the name, the sliders and
 * the spatial status from the preset. Saving reads these values back, builds settings and a
 * preset, sends them to the device and to the preset service, and closes the modal. OnSave needs
 * NavigatedTo to have run and the program list to have loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telravio.Core.Navigation;
using Telravio.Core.MVVM;
using Telravio.Core.MVVM.Services;
using Telravio.Core.Logging;
using System.Windows.Input;
using GalneNix.Resources;
using GalneNix.Services;
using GalneNix.Builder;
using GalneNix.Extensions;
using GalneNix.Enums;
using GalneNix.Models;
using MyHearing.Core;
using GalneNix.Factories;


namespace GalneNix.ViewModels
{
	public class PresetDetailViewModel : BaseViewModel, INavigateable
	{
		readonly ILocalizationService _localizationService;
		readonly IDeviceProgramService _deviceProgramService;
		readonly IDevicePresetService _devicePresetService;
		readonly INavigationService<PropertyChangedHandlerBase> _navigationService;

		readonly ICommandFactoryService _commandFactoryService;

		string _nameOfPresetSectionTitle;
		public string NameOfPresetSectionTitle
		{
			get
			{
				return _nameOfPresetSectionTitle;
			}
			set
			{
				SetValue (ref _nameOfPresetSectionTitle, value);
			}
		}

		string _selectedPresetName;
		public string SelectedPresetName
		{
			get
			{
				return _selectedPresetName;
			}
			set
			{
				SetValue (ref _selectedPresetName, value);
			}
		}

		string _selectedBaseProgramSectionTitle;
		public string SelectedBaseProgramSectionTitle
		{
			get
			{
				return _selectedBaseProgramSectionTitle;
			}
			set
			{
				SetValue (ref _selectedBaseProgramSectionTitle, value);
			}
		}

		ComboItemSelectionViewModel _baseProgramSelectionViewModel;
		public ComboItemSelectionViewModel BaseProgramSelectionViewModel
		{
			get
			{
				return _baseProgramSelectionViewModel;
			}
			set
			{
				SetValue (ref _baseProgramSelectionViewModel, value);
			}
		}

		BottomActionButtonViewModel<BottomActionButtonIds> _cancelBottomActionButtonViewModel;
		public BottomActionButtonViewModel<BottomActionButtonIds> CancelBottomActionButtonViewModel
		{
			get
			{
				return _cancelBottomActionButtonViewModel;
			}
			set
			{
				SetValue (ref _cancelBottomActionButtonViewModel, value);
			}
		}

		BottomActionButtonViewModel<BottomActionButtonIds> _saveBottomActionButtonViewModel;
		public BottomActionButtonViewModel<BottomActionButtonIds> SaveBottomActionButtonViewModel
		{
			get
			{
				return _saveBottomActionButtonViewModel;
			}
			set
			{
				SetValue (ref _saveBottomActionButtonViewModel, value);
			}
		}

		SliderViewModel _volumeSliderViewModel;
		public SliderViewModel VolumeSliderViewModel
		{
			get
			{
				return _volumeSliderViewModel;
			}
			set
			{
				SetValue (ref _volumeSliderViewModel, value);
			}
		}

		SliderViewModel _soundBalanceSliderViewModel;
		public SliderViewModel SoundBalanceSliderViewModel
		{
			get
			{
				return _soundBalanceSliderViewModel;
			}
			set
			{
				SetValue (ref _soundBalanceSliderViewModel, value);
			}
		}

		string _toolbarTitle;
		public string ToolbarTitle
		{
			get
			{
				return _toolbarTitle;
			}
			set
			{
				SetValue (ref _toolbarTitle, value);
			}
		}

		ModalViewToolbarViewModel _toolbarViewModel;
		public ModalViewToolbarViewModel ToolbarViewModel
		{
			get
			{
				return _toolbarViewModel;
			}
			set
			{
				SetValue (ref _toolbarViewModel, value);
			}
		}

		SpatialConfigurationStatus _spatialConfiguratorStatus;
		public SpatialConfigurationStatus SpatialConfiguratorStatus
		{
			get
			{
				return _spatialConfiguratorStatus;
			}
			set
			{
				SetValue (ref _spatialConfiguratorStatus, value);
			}
		}

		bool _spatialConfiguratorVisible;
		public bool SpatialConfiguratorVisible
		{
			get
			{
				return _spatialConfiguratorVisible;
			}
			set
			{
				SetValue (ref _spatialConfiguratorVisible, value);
			}
		}

		/// <summary>
		/// Holds the preset being edited, or a default-constructed one when creating. OnSave takes
		/// the preset Id from here.
		/// </summary>
		DevicePreset _presetFromNavigation;
		/// <summary>
		/// Set in NavigatedTo. The bottom save button's action reads it at click time, so it
		/// reflects the most recent navigation.
		/// </summary>
		bool _isEditMode;

		/// <summary>
		/// Stays null until InitBaseProgramSelection finishes loading. OnSave looks up the selected
		/// program's link in this list.
		/// </summary>
		IEnumerable<DeviceProgram> _programsRetrieved;
		readonly IHearingDeviceService _hearingDeviceService;
		readonly IDeviceAccess _deviceAccess;

		/// <summary>
		/// InitBaseProgramSelection is async void, so the constructor does not wait for it and may
		/// finish before the combo model and program list are set.
		/// </summary>
		public PresetDetailViewModel( ILocalizationService localizationService, INavigationService<PropertyChangedHandlerBase> navigationService, IDeviceProgramService deviceProgramService, ICommandFactoryService commandFactoryService, IDevicePresetService devicePresetService, IHearingDeviceService hearingDeviceService, IDeviceAccess deviceAccess)
		{
			_hearingDeviceService = hearingDeviceService;
			_devicePresetService = devicePresetService;
			_commandFactoryService = commandFactoryService;
			_deviceProgramService = deviceProgramService;
			_navigationService = navigationService;
			_localizationService = localizationService;
			_deviceAccess = deviceAccess;

			InitStaticTranslatedTexts ();
			InitBaseProgramSelection ();
			InitCancelBottomActionButton ();
			InitSaveBottomActionButton ();

			// The spatial configurator section is visible only when the hearing-device service
			// reports its zoom flag enabled.
			SpatialConfiguratorVisible = _hearingDeviceService.IntelliZoomEnabled;
		}

		/// <summary>
		/// The left button closes the modal. The right button runs OnSave with isEditMode as its
		/// command parameter, which OnSave unboxes to choose between update and create.
		/// </summary>
		void InitToolBar (bool isEditMode)
		{
			string leftButtonTitle = AppResources.CaptionCancel;
			Action leftButtonAction = () => _navigationService.BackModal();
			ICommand leftButtonCommand = _commandFactoryService.Create (leftButtonAction);

			string rightButtonTitle = AppResources.CaptionSave;
			Action<object> rightButtonAction = OnSave;
			ICommand rightButtonCommand = _commandFactoryService.Create (rightButtonAction);

			string title = GetTitleForMode (isEditMode);

			ToolbarViewModel = new ModalViewToolbarViewModelBuilder ()
				.WithLeftButtonText (leftButtonTitle)
				.WithLeftButtonCommand (leftButtonCommand)
				.WithRightButtonText (rightButtonTitle)
				.WithRightButtonCommand (rightButtonCommand)
				.WithRightButtonCommandParameter (isEditMode)
				.WithTitle (title)
				.Build ();
		}

		/// <summary>
		/// boxedIsEdit must be a boxed bool. The toolbar passes isEditMode as the command
		/// parameter, and the bottom save button passes _isEditMode.
		/// </summary>
		void OnSave (object boxedIsEdit)
		{
			bool isEdit = (bool)boxedIsEdit;
			var nameOfPreset = SelectedPresetName;
			// Needs BaseProgramSelectionViewModel and its SelectedItem to be non-null when save is
			// pressed.
			var nameOfBaseProgram = BaseProgramSelectionViewModel.SelectedItem.Name;

			// The slider getters return step-rounded values, so the saved volume and balance are
			// whole multiples of each slider's step size.
			var volume = VolumeSliderViewModel.Value;
			var balance = SoundBalanceSliderViewModel.Value;
			var spatialConfiguartionStatus = SpatialConfiguratorStatus;
			// Id is nullable and is unwrapped with .Value when the preset is built below.
			var presetId = _presetFromNavigation.Id;

			// Uses the overload that takes a status and returns a configurator.
			// InitSpatialConfiguratorStatus uses the zoom/direction overload to go the other way.
			var spatialConfigurator = DeviceSpatialConfiguratorFactory.MapSpatialConfiguratorStatus (spatialConfiguartionStatus);
            // Matches the selected combo item back to its program by name. If several programs
            // share a name, the first one is used.
            var selectedBaseProgramLink = _programsRetrieved.FirstOrDefault (program => Equals (program.Name, nameOfBaseProgram));

			var settings = new DeviceSettingsBuilder ()
				.WithVolume (volume)
				.WithBalance (balance)
				.WithSpatialConfigurator (spatialConfigurator)
				.Build ();

			var newPreset = new DevicePresetBuilder ()
				.WithId (presetId.Value)
				.WithName (nameOfPreset)
				.WithBaseProgramName (nameOfBaseProgram)
				.WithBaseProgramLink (selectedBaseProgramLink.Link)
				.WithSettings (settings)
				.Build ();

			// Edit first Puts the preset and then sends the settings to the device. Create sends
			// to the device first and then Posts. Neither service call is awaited, so the modal
			// closes without waiting for it.
			if (isEdit) {
				_devicePresetService.PutPresetAsync (newPreset);
				newPreset.SendHiSetting(_deviceAccess);
				_navigationService.BackModal ();
			}
			else {
				newPreset.SendHiSetting(_deviceAccess);
				_devicePresetService.PostPresetAsync (newPreset);
				_navigationService.BackModal ();
			}
		}

		string GetTitleForMode (bool isEditMode)
		{
			return isEditMode ? AppResources.PresetDetailPageToolbarTitleEdit : AppResources.PresetDetailPageToolbarTitleCreate;
		}

		/// <summary>
		/// With no program service, an empty combo model is built and _programsRetrieved stays
		/// null. As async void, this method cannot be awaited by the constructor.
		/// </summary>
		async void InitBaseProgramSelection ()
		{
			if (_deviceProgramService == null) {
				BaseProgramSelectionViewModel = new ComboItemSelectionViewModelBuilder ().Build ();
				return;
			}

			// ToList enumerates once, so the same list is kept for OnSave's lookup and also
			// projected into combo items.
			var retrievedPrograms = (await _deviceProgramService.GetProgramsAsync ()).ToList ();

			_programsRetrieved = retrievedPrograms;
			// Each program becomes a Setting item. OnSave finds the program again through the
			// selected item's Name.
			BaseProgramSelectionViewModel = new ComboItemSelectionViewModelBuilder ()
				.WithItems (retrievedPrograms.Select (program => new Setting (program)))
				.WithVisibility (true)
				.Build ();
		}

		void InitStaticTranslatedTexts ()
		{
			NameOfPresetSectionTitle = AppResources.PresetDetailNameSectionTitle;
			SelectedBaseProgramSectionTitle = AppResources.PresetDetailProgramSectionTitle;
		}

		void InitCancelBottomActionButton ()
		{
			string title = AppResources.CaptionCancel;

			Action action = () => _navigationService.BackModal ();

			var buttonArgs = new BottomActionButtonArgsBuilder<BottomActionButtonIds> ()
				.WithTitle (title)
				.WithSelector (BottomActionButtonIds.Cancel)
				.WithAction (action)
				.WithVisibility (true)
				.Build ();

			// SetCurrentSelector makes Cancel the active entry of the single selection the button
			// was built with.
			CancelBottomActionButtonViewModel = new BottomActionButtonViewModelBuilder<BottomActionButtonIds> ().WithSelection (buttonArgs).Build ();
			CancelBottomActionButtonViewModel.SetCurrentSelector (BottomActionButtonIds.Cancel);
		}

		void InitSaveBottomActionButton ()
		{
			string title = AppResources.CaptionSave;

			// The lambda reads the field when the button is pressed, not when it is built, so the
			// mode set later by NavigatedTo is the one used.
			Action action = () => OnSave (_isEditMode);

			var buttonArgs = new BottomActionButtonArgsBuilder<BottomActionButtonIds> ()
				.WithTitle (title)
				.WithSelector (BottomActionButtonIds.Save)
				.WithAction (action)
				.WithVisibility (true)
				.Build ();

			SaveBottomActionButtonViewModel = new BottomActionButtonViewModelBuilder<BottomActionButtonIds> ().WithSelection (buttonArgs).Build ();
			SaveBottomActionButtonViewModel.SetCurrentSelector (BottomActionButtonIds.Save);
		}

		/// <summary>
		/// A DevicePreset payload means edit. Any other payload, or null, makes the nullable cast
		/// yield null, which means create with a default DevicePreset.
		/// </summary>
		public void NavigatedTo (BaseNavigationArgs arg)
		{
			var devicePreset = arg.Payload as DevicePreset?;
			var shouldEdit = devicePreset.HasValue;
			_isEditMode = shouldEdit;

			// The toolbar is built here rather than in the constructor because its title and save
			// parameter depend on the mode.
			InitToolBar (shouldEdit);

			var presetWithContent = (!shouldEdit) ? new DevicePreset() : devicePreset.Value;
			_presetFromNavigation = presetWithContent;

			SelectedPresetName = presetWithContent.Name;

			InitVolumeSliderViewModel (presetWithContent);
			InitBalanceSliderViewModel (presetWithContent);
			InitSpatialConfiguratorStatus (presetWithContent);
		}

		public void NavigateFrom (BaseNavigationArgs arg)
		{
		}

		void InitSpatialConfiguratorStatus (DevicePreset preset)
		{
			var settings = preset.Settings;
			var spatialConfigurator = settings.SpatialConfigurator;

			// Collapses the preset's zoom and direction into the single status value that the page
			// binds to and that OnSave maps back.
			SpatialConfiguratorStatus = DeviceSpatialConfiguratorFactory.MapSpatialConfiguratorStatus (spatialConfigurator.Zoom, spatialConfigurator.Direction);

		}

		void InitVolumeSliderViewModel (DevicePreset preset)
		{
			string title = AppResources.PresetDetailVolumeSliderTitle;

			var settings = preset.Settings;
			var presetVolume = settings.Volume;

			// The range is 0 to 15 with the shared volume step. Because the slider's getter
			// rounds, a stored volume between steps is shown and saved rounded.
			VolumeSliderViewModel = new SliderViewModelBuilder ()
				.WithTitle (title)
				.WithValue (presetVolume.Value)
				.WithMinValue (0)
				.WithMaxValue (15)
				.WithStepSize (Constants.VolumeSliderStepSize)
				.WithDecreaseImageSource (Constants.DecreaseVolumeImageSource)
				.WithIncreaseImageSource (Constants.IncreaseVolumeImageSource)
				.WithCommandFactory (_commandFactoryService)
				.Build ();
		}

		void InitBalanceSliderViewModel (DevicePreset preset)
		{
			string title = AppResources.PresetDetailSoundBalanceSliderTitle;
			string soundBalanceIncreaseExplanationText = AppResources.PresetDetailSoundBalanceIncreaseExplanationText;
			string soundBalanceDecreaseExplanationText = AppResources.PresetDetailSoundBalanceDecreaseExplanationText;

			var settings = preset.Settings;
			var presetBalance = settings.Balance;

			// Same 0 to 15 range, but no step size or icons are set here. Explanation texts for
			// each direction take their place.
			SoundBalanceSliderViewModel = new SliderViewModelBuilder ()
				.WithTitle (title)
				.WithValue (presetBalance.Value)
				.WithMinValue (0)
				.WithMaxValue (15)
				.WithIncreaseExplanationText (soundBalanceIncreaseExplanationText)
				.WithDecreaseExplanationText (soundBalanceDecreaseExplanationText)
				.WithCommandFactory (_commandFactoryService)
				.Build ();
		}
	}
}
