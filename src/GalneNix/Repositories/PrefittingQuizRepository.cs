/*
 * Stores a prefitting quiz, meaning its questions and a quiz record holding version and title, in
 * local SQLite tables and keeps it in step with a backend service. GetPrefittingQuizAsync serves
 * stored questions when any exist and downloads only when online with none stored; on the first
 * call that serves stored data it also starts one background download. A downloaded quiz is
 * written only when its version differs from the stored record and not every stored question is
 * finished. Writes go through commands enqueued on the command execution service without being
 * awaited.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telravio.Core.Builder;
using Telravio.Core.Logging;
using Telravio.Core.Models;
using Telravio.Core.Services;
using SQLite.Net.Async;
using GalneNix.Dao;
using GalneNix.Enums;
using GalneNix.Models;
using GalneNix.Services;

namespace GalneNix.Repositories
{
	public class PrefittingQuizRepository : Repository, IPrefittingQuizRepository
	{
		private readonly IAppConnectivityService _appConnectivityService;
		private readonly IPrefittingQuizBackendService _prefittingQuizBackendService;
		private readonly ICommandExecutionService _commandExecutionService;
		/// <summary>
		/// Set on the first call that returns stored data, so the background refresh from the
		/// backend starts at most once per repository instance.
		/// </summary>
		private bool _localDataUpdatedOnce;

		public PrefittingQuizRepository(IAppConnectivityService appConnectivityService,
			IPrefittingQuizBackendService prefittingQuizBackendService, SQLiteAsyncConnection database, ICommandExecutionService commandExecutionService)
			: base(database, commandExecutionService)
		{
			_appConnectivityService = appConnectivityService;
			_prefittingQuizBackendService = prefittingQuizBackendService;
			_commandExecutionService = commandExecutionService;
			CreatePrefittingQuizTables();
		}

		#region implementation of IPrefittingQuizRepository

		private void CreatePrefittingQuizTables()
		{
			CreateTable<PrefittingQuestionDao>();
			CreateTable<PrefittingQuizDao>();
		}

		private async Task<Boolean> IsPrefittingQuizOfflineAvailable()
		{
			var prefittingQuizOfflineAvailable = await GetAvailablePrefittingQuestionsAsync();
			// True only when at least one question is stored; a null result also counts as none.
			return prefittingQuizOfflineAvailable != null && prefittingQuizOfflineAvailable.Any();
		}

		public void ResetPrefittingQuizAsync()
		{
			// Both tables are cleared in one command, which is enqueued and not awaited, so this
			// method does not wait for the deletes.
			var resetUserCommand = CreateCommand(() =>
			{
				Database.DeleteAllAsync<PrefittingQuizDao>().Wait();
				Database.DeleteAllAsync<PrefittingQuestionDao>().Wait();
			});
			_commandExecutionService.EnqueueAsync(resetUserCommand);
		}

		public async Task<PrefittingQuiz> GetPrefittingQuizAsync()
		{
			var prefittingQuizOfflineAvailable = await IsPrefittingQuizOfflineAvailable();
			// Download path: online with no stored questions. The fetched quiz is returned at
			// once, while storing it runs as an async void call that is not awaited. Offline with
			// nothing stored falls through and returns a quiz with no questions and null version
			// and title.
			if (_appConnectivityService.IsOnline && !prefittingQuizOfflineAvailable)
			{
				var prefittingQuiz = await GetPrefittingQuizFromApiAsync();
				InsertOrReplacePrefittingQuizIntoDatabaseAsync(prefittingQuiz);

				return prefittingQuiz;
			}
			var prefittingQuizOffline = await GetPrefittingQuizOfflineAsync();
			if (!_localDataUpdatedOnce)
			{
				// The refresh starts without a connectivity check and is not awaited. The flag is
				// set right away whether or not the download succeeds, so it is not tried again
				// while this instance lives.
				Task.Run(async () =>
				{
					var prefittingQuizDownload = await GetPrefittingQuizFromApiAsync();
					InsertOrReplacePrefittingQuizIntoDatabaseAsync(prefittingQuizDownload);
				});
				_localDataUpdatedOnce = true;
			}

			return prefittingQuizOffline;
		}

		public async Task<PrefittingQuestion> GetPrefittingQuestionForQuestionIdAsync(QuestionId questionId)
		{
			var questions = await GetAvailablePrefittingQuestionsAsync();
			// Matches each question's Id against questionId.Value and yields null when no stored
			// question has that id.
			var wantedQuestion = questions.FirstOrDefault(question => question.Id == questionId.Value);

			return wantedQuestion;
		}

		public void SavePrefittingQuizAsync(IEnumerable<PrefittingQuestion> prefittingQuestions)
		{
			// Select is lazy, but the upsert helper calls ToList at once, so the conversion
			// happens during this call.
			var questionDaos = prefittingQuestions.Select(PrefittingQuestionDao.FromModel);
			InsertOrUpdatePrefittingQuestionsIntoDatabaseAsync(questionDaos);
		}

		public void SavePrefittingQuestionAsync(PrefittingQuestion prefittingQuestion)
		{
			// A null question is ignored; any other question is upserted as a one-item set.
			if (prefittingQuestion == null) return;

			var questionDaos = new HashSet<PrefittingQuestionDao>{PrefittingQuestionDao.FromModel(prefittingQuestion)};
			InsertOrUpdatePrefittingQuestionsIntoDatabaseAsync(questionDaos);
		}

		/// <summary>
		/// Being async void, this cannot be awaited and its exceptions do not reach callers. It
		/// writes nothing when the quiz is null or has no questions, for example the empty quiz
		/// that GetPrefittingQuizFromApiAsync builds when the backend returns null.
		/// </summary>
		private async void InsertOrReplacePrefittingQuizIntoDatabaseAsync(PrefittingQuiz prefittingQuiz)
		{
			if (prefittingQuiz == null || prefittingQuiz.Questions == null || !prefittingQuiz.Questions.Any()) return;

			var offlineAvailablePrefittingData = await GetPrefittingQuizData();
			var offlinePrefittingDataIsAvailable = offlineAvailablePrefittingData != null;

			var availablePrefittingQuestionDaos = await GetAvailablePrefittingQuestionsAsync();
			// Requires at least one stored question, so an empty table never counts as all
			// finished.
			var questionsPrefittingQuizAllFinished = availablePrefittingQuestionDaos.Any()&& availablePrefittingQuestionDaos.All(question=>question.Finished);
			
			var downloadedQuestionsAreSameVersionThanPreviouslyAlreadySavedFittingQuizQuestions = offlinePrefittingDataIsAvailable && offlineAvailablePrefittingData.QuizVersion == prefittingQuiz.QuizVersion;
			// Either condition keeps the stored data: the same QuizVersion as the stored record,
			// or every stored question finished. A missing quiz record never counts as the same
			// version.
			if (downloadedQuestionsAreSameVersionThanPreviouslyAlreadySavedFittingQuizQuestions || questionsPrefittingQuizAllFinished) return;

			var downloadedQuestions = prefittingQuiz.Questions.Select(PrefittingQuestionDao.FromModel);

			InsertOrUpdatePrefittingQuestionsIntoDatabaseAsync(downloadedQuestions);

			// The quiz record gets its own command, enqueued after the question upsert;
			// GetPrefittingQuizData later reads only the first row of this table.
			var quizDataCommand = CreateCommand(() =>
			{
				var quizData = PrefittingQuizDao.FromModel(prefittingQuiz);
				Database.InsertOrReplaceAsync(quizData);
			});
			CommandExecutionService.EnqueueAsync(quizDataCommand);
		}

		private void InsertOrUpdatePrefittingQuestionsIntoDatabaseAsync(IEnumerable<PrefittingQuestionDao> prefittingQuestionDaos)
		{
			// Materialised here so the caller's sequence is read once at call time, not when the
			// command runs.
			var listOfPrefittingQuestionDaosToUpsert = prefittingQuestionDaos.ToList();

			var questionsDaoCommand = CreateCommand(async () =>
			{
				// Existing rows are read inside the command, so the insert-or-update split
				// reflects the table at the time the command runs.
				var availablePrefittingQuestionDaos = (await GetAvailablePrefittingQuestionDaosAsync()).ToList();
				var questionsToInsert = new HashSet<PrefittingQuestionDao>();

				foreach (var questionDao in listOfPrefittingQuestionDaosToUpsert)
				{
					// Ids not yet stored go into the insert set; the HashSet drops entries that
					// are equal under the DAO's equality.
					if (!availablePrefittingQuestionDaos.Any(question => question.Id == questionDao.Id)) questionsToInsert.Add(questionDao);
				}

				// The update set comes from Intersect, which matches by the DAO's Equals and
				// GetHashCode rather than by the Id check above. It yields the incoming objects,
				// so their values are the ones UpdateAllAsync writes.
				var questionsToUpdate = listOfPrefittingQuestionDaosToUpsert.Intersect(availablePrefittingQuestionDaos);

				Database.InsertAllAsync(questionsToInsert).Wait();
				Database.UpdateAllAsync(questionsToUpdate).Wait();
			});
			CommandExecutionService.EnqueueAsync(questionsDaoCommand);
		}

		private async Task<PrefittingQuiz> GetPrefittingQuizFromApiAsync()
		{
			var prefittingQuiz = await _prefittingQuizBackendService.GetPrefittingQuiz();
			// A null quiz or a null question list becomes an empty list and the questions are
			// sorted by Order, so the result is never null; version and title are null when the
			// backend returns nothing.
			var orderdQuestions = (prefittingQuiz != null && prefittingQuiz.Questions != null ? prefittingQuiz.Questions : new List<PrefittingQuestion>()).OrderBy(question => question.Order);
			var questionsVersion = prefittingQuiz != null ? prefittingQuiz.QuizVersion : null;
			var quizTitle = prefittingQuiz != null ? prefittingQuiz.QuizTitle : null;

			return new PrefittingQuiz {Questions = orderdQuestions.ToList(), QuizVersion = questionsVersion, QuizTitle = quizTitle};
		}

		private async Task<PrefittingQuiz> GetPrefittingQuizOfflineAsync()
		{
			var availablePrefittingQuestions = await GetAvailablePrefittingQuestionsAsync();
			var quizData = await GetPrefittingQuizData();
			// Stored questions are copied in table order without sorting; version and title are
			// null when no quiz record exists.
			return new PrefittingQuiz
			{
				Questions = new List<PrefittingQuestion>(availablePrefittingQuestions),
				QuizVersion = quizData == null ? null :quizData.QuizVersion,
				QuizTitle = quizData == null ? null : quizData.QuizTitle
			};
		}

		private async Task<PrefittingQuizDao> GetPrefittingQuizData()
		{
			var allFromDatabase = await GetAllFromDatabase<PrefittingQuizDao>();
			// Only the first quiz record is used, and the result is null when the table is empty.
			return allFromDatabase.FirstOrDefault();
		}

		private async Task<IEnumerable<PrefittingQuestion>> GetAvailablePrefittingQuestionsAsync()
		{
			var allFromDatabase = await GetAvailablePrefittingQuestionDaosAsync();
			return allFromDatabase.Select(PrefittingQuestion.FromDao);
		}

		private async Task<IEnumerable<PrefittingQuestionDao>> GetAvailablePrefittingQuestionDaosAsync()
		{
			var allFromDatabase = await GetAllFromDatabase<PrefittingQuestionDao>();
			return allFromDatabase;
		}
		#endregion
	}
}
