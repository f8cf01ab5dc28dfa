/*
 * Holds the fixed heading, two description texts, background image and single button for the
 * screen shown when the prefitting survey was already sent. Every value is assigned once in the
 * constructor from resources or a file name. The properties have no setters and raise no change
 * notifications, so bindings see the values as they were at construction. The button's command
 * only closes the current modal page.
 */
using GalneNix.Builder;
using GalneNix.Resources;
using Telravio.Core.MVVM;
using Telravio.Core.MVVM.Services;
using Telravio.Core.Navigation;

namespace GalneNix.ViewModels
{
    internal class PrefittingSurveyAlreadySentViewModel : BaseViewModel
    {

        /// <summary>
        /// The backing fields below are assigned only by the Init methods during construction.
        /// </summary>
        private string _backgroundImageSource;

        private string _heading;
        private string _description;
        private string _description2; // Why a second description? We want to have one paragraph with linebreak

        private ButtonViewModel _bottomButtonViewModel;

        private readonly ICommandFactoryService _commandFactoryService;
        private readonly INavigationService<PropertyChangedHandlerBase> _navigationService;

        #region Bindings

        public string BackgroundImageSource
        {
            get { return _backgroundImageSource; }
        }

        public string Heading
        {
            get { return _heading; }
        }

        public string Description
        {
            get { return _description; }
        }

        public string Description2
        {
            get { return _description2; }
        }

        public ButtonViewModel BottomButtonViewModel
        {
            get { return _bottomButtonViewModel; }
        }

        #endregion
        /// <summary>
        /// The Init calls must finish here, before the view binds, because the fields are written
        /// directly and later changes would not notify the view.
        /// </summary>
        public PrefittingSurveyAlreadySentViewModel(ICommandFactoryService commandFactoryService, INavigationService<PropertyChangedHandlerBase> navigationService)
        {
            _commandFactoryService = commandFactoryService;
            _navigationService = navigationService;
            InitHeading();
            InitDescription();
            InitBackgroundImage();
            InitBottomButtonViewModel();
        }

        private void InitHeading()
        {
            _heading = AppResources.PrefittingQuestionnaireEndRepeatedTitle;
        }

        private void InitDescription()
        {
            _description = AppResources.PrefittingQuestionnaireEndRepeated;
            _description2 = AppResources.PreFittingRedoCaption2;
        }

        private void InitBackgroundImage()
        {
            _backgroundImageSource = "daily_satisfaction_intertitial_bg.png";
        }

        private void InitBottomButtonViewModel()
        {
            // The action is wrapped by the command factory so the button can bind to it. Pressing
            // it closes the modal without navigating anywhere else.
            var bottomButtonCommandAction =  new System.Action(() =>
            {
                _navigationService.BackModal();
            });
            var bottomButtonCommand = _commandFactoryService.Create(bottomButtonCommandAction);

            
            _bottomButtonViewModel = new ButtonViewModelBuilder()
               .WithText(AppResources.PreFittingEndButton)
               .WithCommand(bottomButtonCommand)
               .Build();
        }
    }
}
