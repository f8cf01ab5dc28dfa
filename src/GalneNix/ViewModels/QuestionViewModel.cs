/*
 * Shows one question of a quiz held by the quiz service and walks the user through the quiz
 * question by question. The displayed choices are the question's options sorted by Order. A tap
 * arrives as a position in that sorted list, is mapped back to the option's index in
 * Question.Options, and is picked on the quiz service; the outcome decides whether the bottom
 * button reads Next or Finish. The button's action either loads the service's next question or, at
 * the end, records the chosen options and sends the result. It then navigates back, modally or not
 * as the incoming arguments say, and calls the optional finished callback received in NavigatedTo.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows.Input;
using GalneNix.Builder;
using GalneNix.Resources;
using GalneNix.Enums;
using GalneNix.Models;
using GalneNix.Models.Navigation;
using GalneNix.Services;
using Telravio.Core.MVVM;
using Telravio.Core.MVVM.Services;
using Telravio.Core.Navigation;
using Telravio.Core.Patterns;
using Telravio.Core.Patterns.Builder;
using Telravio.Core.Utils;
using GalneNix.Widgets;
using Telravio.Core.Logging;
using System.Linq;


namespace GalneNix.ViewModels
{
    public class QuestionViewModel : ViewWithTitleViewModel, INavigateable
    {
        private readonly IQuizService _quizService;
        private readonly IAlertMessageService _alertMessageService;
        private readonly INavigationService<PropertyChangedHandlerBase> _navigationService;
        private readonly ICommandFactoryService _commandFactoryService;
        private readonly IAppConnectivityService _connectivityService;
        /// <summary>
        /// This holds an index into Question.Options, not the display position. Null means nothing
        /// is selected, and it blocks the button action.
        /// </summary>
        private int? _currentChoiceId;
        private Question _question;
        private QuestionNavigationArgs _navigatedToArgs;
        private Maybe<Action<QuestionFinishedResult>> _onFinishedQuestionCallback;
        private BottomActionButtonViewModel<QuestionState> _finishButtonViewModel;
        /// <summary>
        /// This field is filled only when the quiz ends in OnFinishCommand, before NavigateBack and
        /// the callback read it through CreateOptionsSelected.
        /// </summary>
        private Maybe<IEnumerable<Option>> _optionsSelectedDuringQuiz;
        private IEnumerable<ChoiceItem> _choicesAvailable;

        public ICommand SelectionStatusCommand {get; protected set; }
        
        public ICommand SelectedCommand {get; protected set; }

        public BottomActionButtonViewModel<QuestionState> FinishButtonViewModel
        {
            get { return _finishButtonViewModel; }
            set { SetValue(ref _finishButtonViewModel, value); }
        }

        public IEnumerable<ChoiceItem> ChoicesAvailable
        {
            get { return _choicesAvailable; }
            set { SetValue(ref _choicesAvailable, value); }
        }
        
        public QuestionViewModel(
            IQuizService quizService, 
            IAlertMessageService alertMessageService,
            INavigationService<PropertyChangedHandlerBase> navigationService,
            ICommandFactoryService commandFactoryService,
            IAppConnectivityService connectivityService)
        {
            _navigationService = navigationService;
            _quizService = quizService;
            _alertMessageService = alertMessageService;
            _commandFactoryService = commandFactoryService;
            _connectivityService = connectivityService;

            Title = AppResources.QuestionPageTitle;

            // Both commands cast their parameter, so the view must pass an int for a selection and
            // a bool for the selection status.
            SelectedCommand = _commandFactoryService.Create<object>(indexObj => ChoiceSelected((int)indexObj));
            SelectionStatusCommand = _commandFactoryService.Create<object>(obj => OnSelectionStatusChanged((bool)obj));

            InitFinishButton();
            // The first question shown is whatever the quiz service holds as current at
            // construction time, and the button starts hidden.
            SetCurrentQuestion();
        }

        /// <summary>
        /// Initialize finish button by switching on three states:
        /// None, HasNextQuestion, Finished
        /// </summary>
        
        private void InitFinishButton()
        {
            // Next and Finish run the same OnFinishCommand and differ only in their label; the
            // service's answer decides what happens. Both disable themselves while their action
            // runs.
            var showNextButton = new BottomActionButtonArgsBuilder<QuestionState>()
                .WithTitle(AppResources.CaptionNext)
                .WithVisibility(true)
                .WithSelector(QuestionState.HasNextQuestion)
                .WithAction(OnFinishCommand)
                .WithDisabledWhileExecutingAction(true)
                .Build();

            var hidingFinishButton = new BottomActionButtonArgsBuilder<QuestionState>()
                .WithTitle(string.Empty)
                .WithVisibility(false)
                .WithSelector(QuestionState.None)
                .Build();

            var finishButton = new BottomActionButtonArgsBuilder<QuestionState>()
                .WithTitle(AppResources.CaptionFinishRating)
                .WithVisibility(true)
                .WithSelector(QuestionState.Finished)
                .WithAction(OnFinishCommand)
                .WithDisabledWhileExecutingAction(true)
                .Build();

            // The three selections are keyed by QuestionState. SetCurrentSelector picks which one
            // is shown, and None hides the button.
            FinishButtonViewModel = new BottomActionButtonViewModelBuilder<QuestionState>()
                .WithSelection(hidingFinishButton)
                .WithSelection(showNextButton)
                .WithSelection(finishButton)
                .Build();
        }

        private async void OnFinishCommand()
        {
            // Nothing happens while offline or without a current choice, for example after
            // OnSelectionStatusChanged(false) has cleared it.
            if (!_connectivityService.IsOnline || _currentChoiceId == null)
            {
                return;
            }

            try
            {
                // GetNextQuestion advances the service. When it reports another question,
                // SetCurrentQuestion shows it and hides the button until a new choice is made.
                bool hasNextQuestion = await _quizService.GetNextQuestion();

                if (hasNextQuestion)
                {
                    SetCurrentQuestion();
                }
                else
                {
                    // The options are captured before the result is sent, and back navigation is
                    // requested before the callback runs. Any exception in this block shows the
                    // next-question error alert.
                    _optionsSelectedDuringQuiz = _quizService.GetOptionsChosenForQuestion();
                    await _quizService.SendResult();
                    NavigateBack();
                    HandleFinishedQuestionCallback();
                }                
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
                _alertMessageService.ShowInfoAlert(AppResources.TextNextQuestionError);
            }
        }

        /// <summary>
        /// Generic callback that will then react to answered question.
        /// It was used in hearing lesson assessment test.
        /// If we find _onFinishedQuestionCallback, callback will be executed.
        /// </summary>

        private void HandleFinishedQuestionCallback()
        {
            // Returns early when the Maybe set in ProcessOnFinishedQuestionCallback tests false.
            if (!_onFinishedQuestionCallback)
            {
                return;
            }

            Action<QuestionFinishedResult> actionToBeCalled = _onFinishedQuestionCallback.Object;
            // The callback receives the same selected options that NavigateBack put into its
            // return arguments.
            QuestionOptions optionsSelected = CreateOptionsSelected();
            
            var questionFinishedResult = new QuestionFinishedResultBuilder()
                .WithQuestionOptionsSelected(optionsSelected)
                .Build();

            actionToBeCalled(questionFinishedResult);
        }

        /// <summary>
        /// Handle back navigation, set _navigationService.BackAsync and _navigationService.BackModal based on _navigatedToArgs values.
        /// </summary>

        private void NavigateBack()
        {
            // Without incoming question arguments, the page goes back non-modally with null
            // arguments. Otherwise the return arguments carry the incoming question type and the
            // selected options, and IsNavigationModeModal picks BackModal or BackAsync.
            if (_navigatedToArgs == null)
            {
                NavigateBackNonModal(null);
                return;
            }

            QuestionOptions optionsSelected = CreateOptionsSelected();

            var navigationArgs = new QuestionNavigationArgsBuilder()
                .QuestionType(_navigatedToArgs.QuestionType)
                .OptionsSelected(optionsSelected)
                .Build();

            if (_navigatedToArgs.IsNavigationModeModal())
            {
                _navigationService.BackModal(navigationArgs);
                return;
            }

            NavigateBackNonModal(navigationArgs);
        }

        /// <summary>
        /// Create QuestionOptions based on _optionsSelectedDuringQuiz.
        /// </summary>
        /// <returns>QuestionOptions</returns>

        private QuestionOptions CreateOptionsSelected()
        {
            // An invalid Maybe becomes an empty set, so QuestionOptions is built even when no
            // options were recorded.
            IEnumerable<Option> optionsSelected = !_optionsSelectedDuringQuiz.IsValid ? new HashSet<Option>() : _optionsSelectedDuringQuiz.Object;
            var createdOptions = QuestionOptions.Create(optionsSelected);
            return createdOptions;
        }

        private void NavigateBackNonModal(BaseNavigationArgs navigationArgs)
        {
            _navigationService.BackAsync(navigationArgs);
        }

        /// <summary>
        /// Sets _quizService.CurrentQuestion on current _question property.
        /// Updates user interface by switching finish button state.
        /// </summary>

        private void SetCurrentQuestion()
        {
            Question = _quizService.CurrentQuestion;
            // Each new question resets the button to None, hiding it until ChoiceSelected picks
            // Next or Finish.
            SetCurrentFinishButtonState(QuestionState.None);
        }
        
        public Question Question
        {
            get { return _question; }
            set
            {
                _question = value;
                UpdateQuestionTextProperty();

                // With a null question or null options, the setter stops after the text
                // notification and ChoicesAvailable is left unchanged.
                if (_question == null || Question.Options == null)
                {
                    return;
                }

                // Set the available options..
                IEnumerable<ChoiceItem> availableChoices = Question.Options
                    .OrderBy(item => item.Order)
                    .Select((option, i) =>
                    {
                        // Each ChoiceItem gets its position i in the Order-sorted sequence, the
                        // same position ChoiceSelected later expects, and an option without text
                        // is labelled with that position. The query is lazy, so each enumeration
                        // builds new ChoiceItem objects.
                        var choiceItem = new ChoiceItem(i);
                        choiceItem.Text = option.Text ?? string.Format("Option {0}", i);
                        return choiceItem;
                    });

                ChoicesAvailable = availableChoices;
            }
        }

        private void UpdateQuestionTextProperty()
        {
            // The name is taken from a property expression, so the notification follows a rename
            // of QuestionText.
            string questionTextPropertyName = NameUtils.PropertyName<string>(() => QuestionText);
            NotifyPropertyChange(questionTextPropertyName);
        }
        
        public string QuestionText
        {
            get
            {
                if (Question == null)
                {
                    return null;
                }

                return Question.Text;
            }
        }

        public string InstructionText
        {
            get { return AppResources.TextQuestionInstructions; }
        }
        
        public async void ChoiceSelected(int choiceId)
        {
            // Maps the display position back to the option's index in the unsorted list. For
            // example, options in list order with Order 3, 1, 2 sort to 1, 2, 3, so choiceId 2
            // selects the Order-3 option at list index 0.
            _currentChoiceId = Question.Options.ToList().IndexOf(Question.Options.OrderBy(item => item.Order).ElementAt(choiceId));

            Option optionSelected = Question.Options[_currentChoiceId.Value];

            _quizService.PickOption(_currentChoiceId.Value);

            // A null option goes straight to Finished without asking the service; otherwise
            // CheckNextQuestion decides between Next and Finish.
            bool hasNextQuestion = optionSelected != null;

            if (hasNextQuestion)
            {
                try
                {
                    hasNextQuestion = await _quizService.CheckNextQuestion();
                }
                catch (Exception ex)
                {
                    Log.Exception(ex);
                    _alertMessageService.ShowInfoAlert(AppResources.TextNextQuestionError);
                    // On failure the button state is left as it was.
                    return;
                }
            }

            QuestionState stateOfFinishButton = hasNextQuestion
                ? QuestionState.HasNextQuestion
                : QuestionState.Finished;

            SetCurrentFinishButtonState(stateOfFinishButton);
        }

        private void SetCurrentFinishButtonState(QuestionState stateOfFinishButton)
        {
            FinishButtonViewModel.SetCurrentSelector(stateOfFinishButton);
        }

        /// <summary>
        /// Only a change to no selection matters here: it clears _currentChoiceId so the button
        /// action does nothing, while the button state stays unchanged.
        /// </summary>
        public void OnSelectionStatusChanged(bool anySelected)
        {
            if (anySelected)
            {
                return;
            }

            _currentChoiceId = null;
        }
        
        public void NavigatedTo(BaseNavigationArgs arg)
        {
            var navigationArgs = arg as QuestionNavigationArgs;

            // A non-null argument of another type is converted with QuestionNavigationArgs.From
            // and leaves the stored callback untouched. A QuestionNavigationArgs or null is stored
            // as it is, and only a non-null one supplies a new callback.
            bool isResultFromAssessmentQuiz = navigationArgs == null && arg != null;

            if (isResultFromAssessmentQuiz)
            {
                _navigatedToArgs = QuestionNavigationArgs.From(arg);
            }
            else
            {
                _navigatedToArgs = navigationArgs;
                ProcessOnFinishedQuestionCallback();
            }
        }

        private void ProcessOnFinishedQuestionCallback()
        {
            if (_navigatedToArgs == null)
            {
                return;
            }

            _onFinishedQuestionCallback = _navigatedToArgs.OnFinishedQuestionCallback;
        }

        public void NavigateFrom(BaseNavigationArgs arg)
        {
        }
    }
}
