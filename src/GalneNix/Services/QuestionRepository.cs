/*
 * Serves questions from a local SQLite table and fills that table from the backend. Database work
 * runs as commands queued under the Database key on the command execution service. When the table
 * is empty and the app is online, questions are fetched online, queued for insertion and returned
 * directly. Otherwise the local rows are returned, and the first such call per instance also
 * starts a background fetch that writes the online result to the table.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telravio.Core.Builder;
using Telravio.Core.Services;
using GalneNix.Dao;
using GalneNix.Enums;
using GalneNix.Models;
using GalneNix.Repositories;
using SQLite.Net.Async;

namespace GalneNix.Services
{
    public class QuestionRepository : Repository, IQuestionRepository
    {
        private readonly IQuestionBackendService _questionBackendService;
        private readonly IAppConnectivityService _appConnectivityService;
        private readonly SQLiteAsyncConnection _database;
        private readonly ICommandExecutionService _commandExecutionService;
        private bool _localDataUpdatedOnce;

        public QuestionRepository(IQuestionBackendService questionBackendService, IAppConnectivityService appConnectivityService, SQLiteAsyncConnection database, ICommandExecutionService commandExecutionService) : base(database, commandExecutionService)
        {
            _questionBackendService = questionBackendService;
            _appConnectivityService = appConnectivityService;
            _database = database;
            _commandExecutionService = commandExecutionService;
            // Runs during construction, before any query below uses QuestionDao.
            CreateTable<QuestionDao>();
        }

        public async Task<IEnumerable<Question>> GetQuestionsAsync()
        {
            var dbCommand = new EnqueableCommandWithResultBuilder<IEnumerable<QuestionDao>>().WithKey(ServiceThreadId.Database.ToString())
                .WithBodyWithResult(() => _database.Table<QuestionDao>().ToListAsync().Result).Build();
            var localQuestions = (await _commandExecutionService.EnqueueWithResultAsync(dbCommand)).Select(dao => dao.ToModel()).ToList();

            if (!localQuestions.Any() && _appConnectivityService.IsOnline)
            {
                var questionsFromOnline = await GetQuestionsOnlineAsync();
                // Insertion is queued but not awaited, so the returned questions may be handed
                // back before they reach the table.
                InsertQuestionsIntoDatabaseAsync(questionsFromOnline);
                return questionsFromOnline;
            }

            if (!_localDataUpdatedOnce)
            {
                // This refresh is not awaited, and the flag is set immediately whatever the
                // outcome, so later calls on this instance never start another refresh.
                GetQuestionsOnlineAsync().ContinueWith(obj => { InsertQuestionsIntoDatabaseAsync(obj.Result); });
                _localDataUpdatedOnce = true;
            }

            return localQuestions;
        }

        private async Task<IEnumerable<Question>> GetQuestionsOnlineAsync()
        {
            return await HandleGetQuestionsOnline();
        }

        private async Task<IEnumerable<Question>> HandleGetQuestionsOnline()
        {
            var result = await _questionBackendService.GetQuestions();

            // When the result casts to false, an empty set is returned instead of result.Object;
            // inserting that set adds no rows.
            if (!(bool)result)
            {
                return new HashSet<Question>();
            }
            return result.Object;
        }

        private void ClearQuestionsInDatabaseAsync()
        {
            var dbCommand = new EnqueableCommandBuilder().WithKey(ServiceThreadId.Database.ToString()).WithBody(() =>
            {
                _database.DeleteAllAsync<QuestionDao>();
            }).Build();
            _commandExecutionService.EnqueueAsync(dbCommand);
        }

        private void InsertQuestionsIntoDatabaseAsync(IEnumerable<Question> questionsFromOnline)
        {
            var questionDaos = questionsFromOnline.Select(question => new QuestionDao(question));
            var dbCommand = new EnqueableCommandBuilder().WithKey(ServiceThreadId.Database.ToString()).WithBody(() =>
            {
                // Wait keeps the queued command running until the insert has completed.
                _database.InsertOrReplaceAllAsync(questionDaos).Wait();
            }).Build();


            _commandExecutionService.EnqueueAsync(dbCommand);
        }
    }
}
