/*
 * Sets up a static sound exposure view: a fixed image, the current date, and a left button that
 * navigates back, with the right button hidden. All values are set in the constructor, and nothing
 * here updates them afterwards.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Telravio.Core.MVVM;
using Telravio.Core.Navigation;

namespace GalneNix.ViewModels
{
    public class SoundExposureStatisticsViewModel : ViewWithTitleViewModel
    {
        private const short TotalDaysToShow = 3;

        string _mockImageName;
        public string MockImageName 
        {
            get => _mockImageName;
            set => SetValue(ref _mockImageName, value);
        }

        public ICommand ButtonLeftCommand { get; protected set; }
        public ICommand ButtonRightCommand { get; protected set; }

        bool _buttonLeftVisibility;
        public bool ButtonLeftVisibility
        {
            get => _buttonLeftVisibility;
            set => SetValue(ref _buttonLeftVisibility, value);
        }

        bool _buttonRightVisibility;
        public bool ButtonRightVisibility
        {
            get => _buttonRightVisibility;
            set => SetValue(ref _buttonRightVisibility, value);
        }

        string _dateStr;
        public string DateStr
        {
            get => _dateStr;
            set => SetValue(ref _dateStr, value);
        }

        CustomPageNavigatorViewModel _topNavigationViewModel;
        public CustomPageNavigatorViewModel TopNavigationViewModel
        {
            get => _topNavigationViewModel;
            set => SetValue(ref _topNavigationViewModel, value);
        }


        readonly INavigationService<PropertyChangedHandlerBase> _navigationService;

        public SoundExposureStatisticsViewModel(INavigationService<PropertyChangedHandlerBase> navigationService)
        {
            _navigationService = navigationService;
            InitMockImage();
        }

        void InitMockImage()
        {
            Title = Resources.AppResources.TitleSoundExposure;
            MockImageName = "my_hearing_sound_balance.png";
            // The date is read from the local clock once, when the view model is created, and
            // formatted with the app's statistics format.
            DateStr = DateTime.Now.ToString(Constants.StatisticsDateTimeFormate);
            ButtonLeftVisibility = true;
            // Only the left button is shown, matching the single command assigned below.
            ButtonRightVisibility = false;

            // The command ignores its parameter and starts BackAsync on the injected navigation
            // service.
            ButtonLeftCommand = new Command(s => _navigationService.BackAsync());
        }
    }
}
