/*
 * Drives one quiz screen that shows the current question of a LessonQuiz received as the
 * navigation payload. Selecting or unselecting an option updates the quiz through the lessons-quiz
 * service. It also switches the bottom button between a visible Next state and a hidden no-answer
 * state. Next asks the service to finish the current section. If the section is unfinished, the
 * screen reloads for the quiz's current question. Otherwise it navigates back and, for prefitting
 * quizzes, shows a completion screen. Leaving an unfinished prefitting quiz records a tracking
 * action with the customer id and the current question id.
 */
using Telravio.Core.MVVM;
using Telravio.Core.MVVM.Services;
using Telravio.Core.Navigation;
using Autofac;
using GalneNix.Builder;
using GalneNix.Enums;
using GalneNix.Messages;
using GalneNix.Models;
using GalneNix.Models.Navigation;
using GalneNix.Models.UserTacking;
using GalneNix.Resources;
using GalneNix.Services;
using GalneNix.Widgets;
using System.Linq;
using System.Windows.Input;

namespace GalneNix.ViewModels
{
    public class LessonQuizViewModel : ViewWithTitleViewModel, INavigateable
    {
        private readonly ILessonsQuizService _lessonsQuizService;
        private readonly ICommandFactoryService _commandFactoryService;
        private readonly INavigationService<PropertyChangedHandlerBase> _navigationService;
        private readonly IPrefittingQuizPreparationService _prefittingQuizPreparationService;
        private readonly IPrefittingQuizBackendService _prefittingQuizBackendService;
        private readonly IUserTrackingAndFilteringService _userTrackingService;
        private readonly ICustomerService _customerService;

        private string _questionProgressText;
        private bool _questionProgressTextVisibility;
        private string _questionSectionTitle;
        private string _questionSectionInstruction;
        private System.Collections.Generic.IEnumerable<ChoiceItem> _questionSectionOptions;
        /// <summary>
        /// Set only by NavigatedTo from the navigation payload and null until then. The command
        /// handlers, UpdateUiForCurrentQuestion and the exit tracking all read it without checking
        /// for null.
        /// </summary>
        private LessonQuiz _lessonQuiz;
        private ICommand _optionSelectedCommand;
        private ICommand _optionUnselectedCommand;
        private BottomActionButtonViewModel<QuestionState> _finishButtonViewModel;
        private bool _isMultiSelection;

        public string QuestionProgressText
        {
            get { return _questionProgressText; }
            set { SetValue(ref _questionProgressText, value); }
        }

        public bool QuestionProgressTextVisibility
        {
            get { return _questionProgressTextVisibility; }
            set { SetValue(ref _questionProgressTextVisibility, value); }
        }

        public string QuestionText
        {
            get { return _questionSectionTitle; }
            set { SetValue(ref _questionSectionTitle, value); }
        }

        public string InstructionText
        {
            get { return _questionSectionInstruction; }
            set { SetValue(ref _questionSectionInstruction, value); }
        }

        public System.Collections.Generic.IEnumerable<ChoiceItem> ChoicesAvailable
        {
            get { return _questionSectionOptions; }
            set { SetValue(ref _questionSectionOptions, value); }
        }

        public ICommand SelectedCommand
        {
            get { return _optionSelectedCommand; }
            set { SetValue(ref _optionSelectedCommand, value); }
        }

        public ICommand UnselectedCommand
        {
            get { return _optionUnselectedCommand; }
            set { SetValue(ref _optionUnselectedCommand, value); }
        }

        public BottomActionButtonViewModel<QuestionState> FinishButtonViewModel
        {
            get { return _finishButtonViewModel; }
            set { SetValue(ref _finishButtonViewModel, value); }
        }

        public bool IsMultiselection
        {
            get { return _isMultiSelection; }
            set { SetValue(ref _isMultiSelection, value); }
        }

        public LessonQuizViewModel(ILessonsQuizService lessonsQuizService, ICommandFactoryService commandFactoryService,
            INavigationService<PropertyChangedHandlerBase> navigationService, 
            IPrefittingQuizPreparationService prefittingQuizPreparationService,
            IPrefittingQuizBackendService prefittingQuizBackendService,
            IUserTrackingAndFilteringService userTrackingService,
            ICustomerService customerService)
        {
            _lessonsQuizService = lessonsQuizService;
            _commandFactoryService = commandFactoryService;
            _navigationService = navigationService;
            _prefittingQuizPreparationService = prefittingQuizPreparationService;
            _prefittingQuizBackendService = prefittingQuizBackendService;
            _userTrackingService = userTrackingService;
            _customerService = customerService;

            InstructionText = AppResources.TextQuestionInstructions;

            // The Next state is visible and runs OnNextButton. The button is disabled while that
            // action runs, so repeated taps cannot start overlapping finish calls.
            var nextButton = new BottomActionButtonArgsBuilder<QuestionState>()
                .WithTitle(AppResources.CaptionNext)
                .WithVisibility(true)
                .WithSelector(QuestionState.HasNextQuestion)
                .WithAction(OnNextButton)
                .WithDisabledWhileExecutingAction(true)
                .Build();
            // The state used when nothing is selected. It keeps the Next caption but is invisible.
            var disabledButtonState = new BottomActionButtonArgsBuilder<QuestionState>()
                .WithTitle(AppResources.CaptionNext)
                .WithSelector(QuestionState.NoAnswerSelected)
                .WithVisibility(false)
                .Build();

            FinishButtonViewModel = new BottomActionButtonViewModelBuilder<QuestionState>()
                .WithSelection(nextButton)
                .WithSelection(disabledButtonState)
                .Build();

            // The button starts hidden and only appears once an option is selected.
            FinishButtonViewModel.SetCurrentSelector(QuestionState.NoAnswerSelected);
            // Both commands receive the option index as an object parameter, which the handlers
            // unbox to int.
            SelectedCommand = _commandFactoryService.Create(OnOptionWasSelected);
            UnselectedCommand = _commandFactoryService.Create(OnOptionWasUnselected);

            Title = AppResources.QuestionPageTitle;
            QuestionProgressTextVisibility = false;
        }

        /// <summary>
        /// Async void, so the caller does not wait for it. The service decides whether the section
        /// is finished. If it is not, the screen re-reads whatever question
        /// _lessonQuiz.CurrentQuestionId now names.
        /// </summary>
        private async void OnNextButton()
        {
            var finishedQuizSection = await _lessonsQuizService.FinishQuizSection(_lessonQuiz);
            var finishingQuizStatus = finishedQuizSection.SectionStatus;
            var hasFinishedQuiz = (finishingQuizStatus == FinishedQuizSectionStatus.Finished);
            if (!hasFinishedQuiz)
            {
                //User can not go to next Question
                UpdateUiForCurrentQuestion();

                // Hides the button again, so an option has to be selected before Next can be used
                // once more.
                FinishButtonViewModel.SetCurrentSelector(QuestionState.NoAnswerSelected);
                return;
            }
            HandleQuizFinishedOnNextButtonAsync();
        }

        /// <summary>
        /// There are two exit paths. If this page was reached modally, it closes the modal and
        /// returns without changing QuizState and without a completion screen. Otherwise it marks
        /// the quiz finished, goes back, and may show the completion screen.
        /// </summary>
        private async void HandleQuizFinishedOnNextButtonAsync()
        {
            var questionNavigationArgs = new QuestionNavigationArgsBuilder()
                .Build();
            var usedNavigationModeToNavigateToCurrentViewModel = _navigationService.GetNavigationModeUsedToNavigateToCurrentViewModel();
            // IsValid must be checked before reading Object. An invalid result falls through to
            // the non-modal back navigation.
            if (usedNavigationModeToNavigateToCurrentViewModel.IsValid &&
                usedNavigationModeToNavigateToCurrentViewModel.Object == NavigationMode.Modal)
            {
                await _navigationService.BackModal(questionNavigationArgs);
                return;
            }
            // Set before BackAsync so that a NavigateFrom call made during the back navigation
            // finds the quiz finished and skips the exit tracking.
            _lessonQuiz.QuizState = LessonQuizState.Finished;
            await _navigationService.BackAsync(questionNavigationArgs);
            // Runs only after the back navigation completes. It opens a completion screen modally,
            // and only for prefitting quizzes.
            ShowGreatJobPostQuizScreen(_lessonQuiz);
        }

        private void ShowGreatJobPostQuizScreen(LessonQuiz lessonQuiz)
        {
            if (lessonQuiz.QuizType == LessonQuizType.Prefitting)
            {
                var greatJobPostQuizViewModel = BaseViewModel.CreateViewModel<PrefittingSurveyCompletedViewModel>();
                _navigationService.NavigateModal(greatJobPostQuizViewModel);
            }
        }

        /// <summary>
        /// Unboxing with (int) requires the command parameter to be a boxed int; any other type
        /// throws InvalidCastException. Selecting is synchronous, and the Next button appears right
        /// away.
        /// </summary>
        private void OnOptionWasSelected(object indexOfSelectedOption)
        {
            var index = (int)indexOfSelectedOption;
            _lessonsQuizService.SelectOptionInCurrentQuestion(index, _lessonQuiz);

            FinishButtonViewModel.SetCurrentSelector(QuestionState.HasNextQuestion);
        }

        /// <summary>
        /// The button state is recomputed after the unselect finishes. For example, with two
        /// options selected and one removed, the count is 1 and the button stays HasNextQuestion.
        /// Removing the last one gives a count of 0, and the button is hidden.
        /// </summary>
        private async void OnOptionWasUnselected(object indexOfUnselectedOption)
        {
            var index = (int)indexOfUnselectedOption;
            await _lessonsQuizService.UnselectOptionInCurrentQuestion(index, _lessonQuiz);

            var currentState = (_lessonQuiz.SelectedOptionIds.Count > 0)
                ? QuestionState.HasNextQuestion
                : QuestionState.NoAnswerSelected;
            FinishButtonViewModel.SetCurrentSelector(currentState);
        }

        public void NavigatedTo(BaseNavigationArgs arg)
        {
            HandleNavigationArgAsLessonQuiz(arg);
        }

        private void HandleNavigationArgAsLessonQuiz(BaseNavigationArgs arg)
        {
            // A payload that is not a LessonQuiz is ignored. The previous quiz and the UI then
            // stay as they were.
            var lessonQuiz = arg.Payload as LessonQuiz;
            if (lessonQuiz == null)
            {
                return;
            }
            _lessonQuiz = lessonQuiz;
            UpdateUiForCurrentQuestion();
        }

        /// <summary>
        /// Async void. If the service finds no question for the id, every displayed field keeps its
        /// previous value.
        /// </summary>
        private async void UpdateUiForCurrentQuestion()
        {
            var questionId = _lessonQuiz.CurrentQuestionId;

            var question = await _lessonsQuizService.GetQuestionForIdAsync(questionId);
            if (question == null)
            {
                return;
            }
            QuestionText = question.Text;
            IsMultiselection = question.IsMultiSelect;
            // Prefitting quizzes show the question's own subtitle and the questionnaire title;
            // other quizzes use the fixed instruction text and page title.
            InstructionText = (_lessonQuiz.QuizType == LessonQuizType.Prefitting) ?
                question.Subtitle : AppResources.TextQuestionInstructions;
            Title = (_lessonQuiz.QuizType == LessonQuizType.Prefitting) ?
                AppResources.PreFittingQuestionnaireTitle : AppResources.QuestionPageTitle;

            QuestionProgressTextVisibility = (_lessonQuiz.QuizType == LessonQuizType.Prefitting);
            // The progress text is formatted for every quiz type from the question's Order value,
            // but it is only visible for prefitting quizzes.
            QuestionProgressText = string.Format(AppResources.PreFittingQuestionnaireProgress, question.Order);

            HandleShowOptionsForCurrentQuestion(question);
        }

        private void HandleShowOptionsForCurrentQuestion(Question lessonQuizCurrentQuestion)
        {
            var dataModelOptions = lessonQuizCurrentQuestion.Options;
            if (dataModelOptions == null)
            {
                return;
            }
            // Each ChoiceItem gets its 0-based position in the option list. A missing title falls
            // back to "Option i", so an untitled third option reads "Option 2". The query is lazy,
            // so each enumeration of ChoicesAvailable creates new ChoiceItem instances.
            var options = dataModelOptions.Select(option => new QuestionSectionOption(new OptionId(option.Id.Value), option.Text))
                                          .Select((option, i) =>
                                              new ChoiceItem(i) { Text = option.Title ?? $"Option {i}" });
            ChoicesAvailable = options;
        }

        /// <summary>
        /// Only an unfinished prefitting quiz triggers tracking on leave. A null quiz, meaning no
        /// valid payload arrived, is ignored.
        /// </summary>
        public void NavigateFrom(BaseNavigationArgs arg)
        {
            if (_lessonQuiz == null)
            {
                return;
            }

            if (_lessonQuiz.QuizType.Equals(LessonQuizType.Prefitting))
            {
                //We can't stop someone closing app, hence just tracking when some one leaves viewModel without finishing the quiz.
                if (!_lessonQuiz.QuizState.Equals(LessonQuizState.Finished))
                {
                    TrackFiveLastQuestionsModuleQuestionExitEvent();
                }
            }
        }

        /// <summary>
        /// Async void, so tracking finishes after navigation has moved on. No customer means
        /// nothing is tracked. A customer without an Id is sent as an empty string, while the
        /// current question id is sent through .Value.
        /// </summary>
        private async void TrackFiveLastQuestionsModuleQuestionExitEvent()
        {
            var customer = await _customerService.GetCustomerAsync();
            if (customer == null)
            {
                return;
            }
            var customerIdString = customer.Id.HasValue ? customer.Id.Value.ToString() : string.Empty;
            var customerIdDataSet = new TrackableActionContextDataBuilder()
                .WithDataSet(TrackablePrefittingFiveLastExit.CustomerIdDataSetId, customerIdString)
                .WithDataSet(TrackablePrefittingFiveLastExit.QuestionId, _lessonQuiz.CurrentQuestionId.Value.ToString())
                .Build();

            var trackableAction = new TrackableActionBuilder()
                .WithId(TrackablePrefittingFiveLastExit.ActionId)
                .WithContextData(customerIdDataSet)
                .Build();
            _userTrackingService.Track(trackableAction);
        }
    }
}
