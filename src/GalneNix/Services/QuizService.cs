/*
 * Runs a branching question flow in lesson or daily satisfaction mode and posts the picked answers
 * at the end. A Start method must run first, since Init creates the collections. Callers then
 * alternate PickOption, which records one option per question id, with CheckNextQuestion or
 * GetNextQuestion, which fetch the question the picked option leads to and cache it by its
 * next-question URI. SendResult marks the quiz finished and posts every recorded option with the
 * stored rating, to the satisfaction or the assignment endpoint as the mode decides.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Net;
using Telravio.Core.Patterns;
using Telravio.Core.Logging;
using GalneNix.Exceptions;
using Telravio.Core.Patterns.Builder;

namespace GalneNix.Services
{
	public class QuizService: IQuizService
	{
		private readonly IQuestionBackendService _questionBackendService;
		private readonly ISubmitQuizResultService _submitQuizResultService;
		private readonly ISatisfactionDataService _satisfactionDataService;

		private int _currentRating;
		private Models.Question _currentQuestion;
		/// <summary>
		/// Answers keyed by question id; a new pick for the same question replaces the old one, and
		/// entries from earlier questions stay so that SendResult posts them all.
		/// </summary>
		private Dictionary<Int32, Models.Option> _options;
		/// <summary>
		/// Prefetched next questions keyed by the picked option's NextQuestionUri; cleared each
		/// time GetNextQuestion advances.
		/// </summary>
		private Dictionary<string, Models.Question> _nextQuestions;
		private Stack<Models.Question> _pastQuestions;
		private string _assignmentUri;
		private QuizMode _quizMode;

		public QuizService(IQuestionBackendService questionBackendService, ISubmitQuizResultService submitQuizResultService, ISatisfactionDataService satisfactionDataService)
		{
			_questionBackendService = questionBackendService;
			_submitQuizResultService = submitQuizResultService;
			_satisfactionDataService = satisfactionDataService;
		}

		public Models.Question CurrentQuestion
		{
			get { return _currentQuestion; }
		}

	    /// <summary>
	    /// Set to an unfinished result holding the rating only when a satisfaction quiz starts;
	    /// SendResult passes it through QuizFinishedResult.SetResultToFinished.
	    /// </summary>
	    public Models.QuizFinishedResult IsCurrentQuizFinished { get; private set; }

        private void Init()
        {
            _pastQuestions = new Stack<Models.Question>();
            _options = new Dictionary<int, Models.Option>();
            _nextQuestions = new Dictionary<string, Models.Question>();
            _currentQuestion = null;
            _assignmentUri = null;
        }

        /// <summary>
        /// Only the start question's Id is used, and the full question is fetched again from the
        /// backend. With a null Id nothing is loaded, the method returns false and the mode keeps
        /// its previous value.
        /// </summary>
        public async Task<bool> StartLessonQuiz(int rating, Models.Question startQuestion, string assigmentUri)
        {
            Init();
			if (startQuestion.Id != null) 
			{
				var question = await _questionBackendService.GetQuestion(startQuestion.Id.Value);
				_currentQuestion = question;
				_currentRating = rating;
				_assignmentUri = assigmentUri;
				_quizMode = QuizMode.Lesson;
			}

			// Returns true when a question loaded, the same as
			// StartDailySatisfactionQuiz.
			return _currentQuestion != null;
		}

		private void SetCurrentQuizToUnfinishedState(int ratingBefore)
		{
			IsCurrentQuizFinished = new Builder.QuizFinishedResultBuilder()
				.WithIsStarted(true)
				.WithRatingBefore(ratingBefore)
				.Build();
		}

		public async Task<bool> StartDailySatisfactionQuiz(int rating)
		{
		    Init();
		    SetCurrentQuizToUnfinishedState(rating);
            _currentRating = rating;

            _currentQuestion = await _questionBackendService.GetDailySatisfactionStartQuestion();
            _quizMode = QuizMode.Satisfaction;
            return _currentQuestion != null;
        }

        /// <summary>
        /// Satisfaction questions are fetched by URI together with their options; lesson questions
        /// by the id of the option's NextQuestion, where a missing question or id yields null. Any
        /// other mode also yields null.
        /// </summary>
        private async Task<Models.Question> FetchQuestion(Models.Option option)
        {
            Models.Question returnQuestion = null;
            if (_quizMode == QuizMode.Satisfaction)
            {
                returnQuestion = await _questionBackendService.GetQuestionAndFetchOptions(option.NextQuestionUri);
            }
            else if(_quizMode == QuizMode.Lesson)
            {
                if (option.NextQuestion != null)
                    if (option.NextQuestion.Id != null)
                            returnQuestion = await _questionBackendService.GetQuestion(option.NextQuestion.Id.Value);
            }
            return returnQuestion;
        }

        /// <summary>
        /// Precondition: an option must have been picked for the current question, as the
        /// dictionary indexer throws when its id has no entry. Both modes need a non-empty
        /// NextQuestionUri, because it is the cache key even when the lesson fetch goes by id.
        /// </summary>
        public async Task<bool> CheckNextQuestion()
        {
            if (_currentQuestion != null)
            {
                if (_currentQuestion.Id != null)
                {
                    Models.Option option = _options[_currentQuestion.Id.Value];
                    if (option != null)
                    {
                        if (option.NextQuestionUri != null && option.NextQuestionUri != string.Empty)
                        {
                            if (!_nextQuestions.ContainsKey(option.NextQuestionUri))
                            {
                                Models.Question question = null;
                                try
                                {
                                    // The return value is fixed here, but the finally block still
                                    // runs first and caches the fetched question, so
                                    // GetNextQuestion can read it right after a true result.
                                    question = await FetchQuestion(option);
                                    return question != null;
                                }
                                catch (BackendException ex)
                                {
                                    // Backend and web failures are logged and fall through to
                                    // return false; other exceptions propagate to the caller.
                                    Log.Exception(ex);
                                }
                                catch (WebException ex)
                                {
                                    Log.Exception(ex);
                                }

                                finally
                                {
                                    if (question != null)
                                    {
                                        if (_nextQuestions.ContainsKey(option.NextQuestionUri))
                                        {
                                            _nextQuestions.Remove(option.NextQuestionUri);
                                        }
                                        _nextQuestions.Add(option.NextQuestionUri, question);
                                    }
                                }
                            }
                            else
                            {
                                // A cached entry answers without a new fetch.
                                return _nextQuestions[option.NextQuestionUri] != null;
                            }
                        }
                    }
                }
            }
            return false;
        }

		public async Task<bool> GetNextQuestion()
		{
			if(_currentQuestion != null)
			{
				// The push happens before the check, whatever its result.
				_pastQuestions.Push(_currentQuestion);
			}
				
			if (await CheckNextQuestion ())
			{
				// Reads the entry that CheckNextQuestion just cached under the same URI.
				Models.Option option = _options [_currentQuestion.Id.Value];
				_currentQuestion = _nextQuestions [option.NextQuestionUri];
                _nextQuestions.Clear();
                return true;
			}

			return false;
		}

        /// <summary>
        /// Returns the recorded options of all answered questions, one per question, as a new list;
        /// the Maybe is invalid when nothing has been picked.
        /// </summary>
        public Maybe<IEnumerable<Models.Option>> GetOptionsChosenForQuestion()
		{
            if (_options == null || !_options.Any())
                return new MaybeBuilder<IEnumerable<Models.Option>>().WithIsValid(false).Build();

            var selectedOptions = _options.Values.ToList();
		    return new MaybeBuilder<IEnumerable<Models.Option>>()
                .WithIsValid(true)
                .WithWrappedObject(selectedOptions)
		        .Build();
		}

		public bool PickOption(int index)
		{
			if (_currentQuestion != null)
			{
				if (_currentQuestion.Id != null)
				{
					// With three options, indexes 0 to 2 are accepted and 3 returns false.
					if(index < _currentQuestion.Options.Count)
					{
						Models.Option option = _currentQuestion.Options[index];
						// Remove then Add replaces an earlier pick for the same question.
						if(_options.ContainsKey(_currentQuestion.Id.Value))
						{
							_options.Remove(_currentQuestion.Id.Value);
						}
						_options.Add(_currentQuestion.Id.Value, option);
						return true;
					}
				}
			}
			return false;
		}

        public async Task SendResult()
        {
            // Marked finished before posting, so the state changes even if a post throws.
            SetCurrentQuizToFinishedState();

            if (_quizMode == QuizMode.Satisfaction)
            {
                await SendSatisfactionResult();
            }
            else if (_quizMode == QuizMode.Lesson)
            {
                await SendAssignmentResult();
            }
        }

        private void SetCurrentQuizToFinishedState()
        {
            IsCurrentQuizFinished = Models.QuizFinishedResult.SetResultToFinished(IsCurrentQuizFinished);
        }



        private async Task SendSatisfactionResult()
		{
			await _submitQuizResultService.PostSatisfactionResult(_currentRating, _options.Values.ToList());

			// After posting, the satisfaction data is fetched online again.
			await _satisfactionDataService.GetOnlineSatisfactionAsync();

		}

		private async Task SendAssignmentResult()
		{
			await _submitQuizResultService.PostAssignmentResult(_currentRating, _options.Values.ToList(), _assignmentUri);

		}
	}
}
