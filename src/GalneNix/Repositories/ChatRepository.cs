/*
 * Keeps a local copy of chat interactions in SQLite and refreshes it from the backend. Every
 * database step is wrapped in a command under the Database key and handed to the command execution
 * service. Reads await the queued command's result, while table creation, deletes and inserts are
 * enqueued without awaiting. UpdateInteractionsAsync fetches messages when online, reverses them
 * and marks which are incoming, then raises InteractionUpdated with the list. It then enqueues a
 * delete of all stored rows followed by one insert per message. SendChatMessage goes straight to
 * the backend and touches no local state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telravio.Core.Builder;
using Telravio.Core.Logging;
using Telravio.Core.Models;
using Telravio.Core.Services;
using GalneNix.Dao;
using GalneNix.Enums;
using GalneNix.Models;
using GalneNix.Services;
using SQLite.Net.Async;

namespace GalneNix.Repositories
{
    public class ChatRepository : IChatRepository
    {
        private readonly SQLiteAsyncConnection _db;
        private readonly IInteractionsBackendService _interactionBackendDataService;
        private readonly IAppConnectivityService _appConnectivityService;
        private readonly IUserDataBackendService _userDataService;
        private readonly ICommandExecutionService _commandExecutionService;

        public ChatRepository(SQLiteAsyncConnection connection, 
            IInteractionsBackendService interactionBackendDataService, 
            IAppConnectivityService appConnectivityService,
            IUserDataBackendService userDataService,
            ICommandExecutionService commandExecutionService)
        {
            _db = connection;
            _interactionBackendDataService = interactionBackendDataService;
            _appConnectivityService = appConnectivityService;
            _userDataService = userDataService;
            _commandExecutionService = commandExecutionService;
            // Table creation is only enqueued here, so the constructor returns before the table
            // exists.
            CreateInteractionTable();
        }

        private void CreateInteractionTable()
        {
            IEnqueableCommand command = new EnqueableCommandBuilder()
                .WithKey(ServiceThreadId.Database.ToString())
                .WithBody(() =>
                {
                    // Wait() makes the command body synchronous, so the table exists by the time
                    // the body returns.
                    _db.CreateTableAsync<InteractionDao>().Wait();
                })
                .Build();
            _commandExecutionService.EnqueueAsync(command);
        }

        public async Task<IEnumerable<ChatInteraction>> GetStoredInteractions()
        {
            IEnqueableCommandWithResult<IEnumerable<InteractionDao>> command = new EnqueableCommandWithResultBuilder<IEnumerable<InteractionDao>>()
                .WithKey(ServiceThreadId.Database.ToString())
                .WithBodyWithResult(() => { return _db.Table<InteractionDao>().ToListAsync().Result; })
                .Build();
            var daos = await _commandExecutionService.EnqueueWithResultAsync(command);
            // Select is lazy: ToModel runs each time the returned sequence is enumerated, not
            // here.
            return daos.Select((dao => dao.ToModel()));
        }
        
        public async Task UpdateInteractionsAsync()
        {
            if (!_appConnectivityService.IsOnline)
            {
                return;
            }
            var fromBackend = await _interactionBackendDataService.GetInteractions();

            if (fromBackend.ChatMessages == null)
            {
                return;
            }
            // ToList materialises the processed sequence once, so the event and the database
            // writes see the same objects.
            List<ChatInteraction> result = ProcessInteractions(fromBackend.ChatMessages).ToList();

            // Subscribers are told before anything is queued for writing, so a stored copy read
            // right after the event may still hold the old rows.
            InteractionUpdated?.Invoke(this, new InteractionEventArgs
            {
                Interactions = result
            });
            // The queued bodies are not awaited, so this catch sees failures raised while
            // enqueuing, not failures of the delete or inserts themselves.
            try
            {
                DeleteAllInteractionsInDatabase();
                foreach (var interaction in result)
                {
                    var dao = InteractionDao.FromModel(interaction);
                    InsertInteractionIntoDatabase(dao);
                }
            }
            catch (Exception e)
            {
                Log.Exception(e);
            }
        }

        private void DeleteAllInteractionsInDatabase()
        {
            ExecuteCommandOnDatabase(() => 
            {
                _db.DeleteAllAsync<InteractionDao>().Wait(); 
            });
        }

        private void InsertInteractionIntoDatabase(InteractionDao dao)
        {
            ExecuteCommandOnDatabase(() =>
            {
                _db.InsertAsync(dao).Wait();
            });
        }

        private void ExecuteCommandOnDatabase(Action toBeExecuted)
        {
            IEnqueableCommand command = new EnqueableCommandBuilder()
                .WithKey(ServiceThreadId.Database.ToString())
                .WithBody(toBeExecuted)
                .Build();
            _commandExecutionService.EnqueueAsync(command);
        }

        public async Task SendChatMessage(string messageContent)
        {
            await _interactionBackendDataService.PostChatInteractionMessage(messageContent);
        }

        private IEnumerable<ChatInteraction> ProcessInteractions(IEnumerable<ChatInteraction> interactions)
        {
            // Reverse flips the backend order, so [a, b, c] becomes [c, b, a]; the elements are
            // the same instances, updated in place by the loop.
            var chatMessages = interactions.Reverse().ToList();
            foreach (var message in chatMessages)
            {
                message.IsIncoming = IsFromHcp(message);
            }
            return chatMessages;
        }
        
        private bool IsFromHcp(ChatInteraction message)
        {
            var recipient = message.Recipient;
            var username = _userDataService.CurrentUsername;
            // A message counts as incoming when its recipient is the current user; static Equals
            // treats two null usernames as equal. Recipient itself must not be null.
            return Equals(recipient.Username, username);
        }

        public event EventHandler<InteractionEventArgs> InteractionUpdated;

    }
}
