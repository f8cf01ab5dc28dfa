/*
 * Resolves the app's services from its container and drives them on the single running app shared
 * through the "app" collection, checking results in returned values, in files the test backend
 * writes under its Data folder, or in rows read back from the database. Most tests call the
 * fixture's SignIn, which signs in only once per run because it skips when its flag is set. Tests
 * that change shared settings, such as the backend URL or the offline switch, put them back in
 * finally blocks so later tests in the same process start from the usual setup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Android.Content;
using BluetoothLE.Core.BusinessLayer.DataStructures;
using BluetoothLE.Core.BusinessLayer.Fb4H;
using Foundation.Core.BusinessLayer.Configuration;
using GalneNix.Builder;
using GalneNix.Dao;
using GalneNix.Enums;
using GalneNix.Exceptions;
using GalneNix.Models;
using GalneNix.Repositories;
using GalneNix.Services;
using GalneNix.Views;
using SQLite.Net.Async;
using Telravio.Core.Logging;
using Telravio.Core.MVVM;
using Telravio.Core.Navigation;
using Xunit;

namespace GalneNix.Tests
{
    // The app's service jobs as its container joins them, on the running app with the backend stand-in.
    [Collection("app")]
    public class ServiceTests
    {
        /// <summary>
        /// The shared fixture; its Backend gives the URL to restore and the Data folder where the
        /// test backend writes what it was sent.
        /// </summary>
        private readonly RunningApp _app;

        public ServiceTests(RunningApp app)
        {
            _app = app;
        }

        /// <summary>
        /// Resolves straight from the app's container on the calling thread, once per call, with no
        /// pumping of the main thread meanwhile.
        /// </summary>
        private static T Get<T>() where T : class { return App.Locator.Resolve<T>(); }

        // The repositories' writes are queued for the database's worker thread and land later: reads until one shows.
        private static void Eventually<T>(Func<Task<T>> read, Func<T, bool> shows)
        {
            // The read starts on a pool thread and is blocked on with Result inside Pump's
            // condition, so each poll is one complete read; Pump keeps retrying until shows
            // accepts a result.
            AppStart.Pump(() => shows(Task.Run(read).Result));
        }

        [Fact]
        public void AWebCodeSignsInAnd401RenewsTheTokenOnceAndAFailedRenewalSignsOut()
        {
            var tokenRequests = new List<string>();
            string webCodeLogin = null;
            var expired = false;
            // Routes by path: the web-code login records its body and names user u1; each token
            // request is recorded and, unless expired, gets a token numbered by the count so far
            // (t1, t2, ...); the journey answers id 7 only to bearer t2, so t1 draws a 401 and
            // forces one renewal; any other path gets 404.
            Func<HttpListenerRequest, string, (int, string)> answer = (request, body) =>
            {
                switch (request.Url.AbsolutePath)
                {
                    case "/app/api/v1/webcode-login":
                        webCodeLogin = body;
                        return (200, "{\"username\":\"u1\"}");
                    case "/oauth/token":
                        tokenRequests.Add(body);
                        return expired ? (400, "{\"error\":\"invalid_grant\"}") : (200, "{\"access_token\":\"t" + tokenRequests.Count + "\",\"expires_in\":3600}");
                    case "/api/custom/customer/journey":
                        return !expired && request.Headers["Authorization"] == "Bearer t2" ? (200, "{\"id\":7}") : (401, "");
                }
                return (404, "");
            };
            // A listener in the backend's place, through the app's own backend setting, for the length of the test.
            var free = new TcpListener(IPAddress.Loopback, 0);
            // Port 0 makes the OS pick a free port; the TcpListener is stopped right away so
            // HttpListener can take that port.
            free.Start();
            var url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add(url + "/");
            listener.Start();
            // Serves one request at a time until the listener closes, reading the whole body
            // before answer runs and replying with its status and UTF-8 text.
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    var context = await listener.GetContextAsync();
                    var reply = answer(context.Request, new StreamReader(context.Request.InputStream).ReadToEnd());
                    context.Response.StatusCode = reply.Item1;
                    context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(reply.Item2));
                    context.Response.Close();
                }
            });
            var configuration = Get<IConfigurationService>();
            try
            {
                // The test relies on JourneyUrl being built from this URL, so it is read only
                // after the switch.
                configuration.UserDefinedBackendUrl = url;
                var journeyUrl = Get<IBackendUrlService>().JourneyUrl;

                AppStart.Wait(Get<IAuthBackendService>().LoginWithWebCodeAndStoreCredentials("WEB1"));
                Assert.Contains("\"webCode\":\"WEB1\"", webCodeLogin);
                // The token request is form-encoded and carries the username the web-code login
                // returned, so the login chains the two calls.
                Assert.Contains("username=u1&", tokenRequests[0]);
                Assert.Equal("t1", Get<IUserDataBackendService>().AccessToken);

                // The first token is refused: one sign-in with the stored credentials, then the request again.
                Assert.Equal(7, AppStart.Wait(Get<IModelBackendService>().GetModelObject<Journey>(journeyUrl)).Id);
                // Trace: the login made one token request (t1); the journey refused t1 with 401, a
                // renewal got t2 (count 2), and the retry with t2 returned id 7.
                Assert.Equal(2, tokenRequests.Count);
                Assert.Equal("t2", Get<IUserDataBackendService>().AccessToken);

                // Expired, and the renewal is refused: no journey, no second try, deep links wait for a sign-in.
                expired = true;
                // With expired set, every journey call is 401 and every token request 400; the
                // single renewal attempt raises the count to 3 and GetModelObject yields null
                // rather than throwing.
                Assert.Null(AppStart.Wait(Get<IModelBackendService>().GetModelObject<Journey>(journeyUrl)));
                Assert.Equal(3, tokenRequests.Count);
                Assert.Equal(LogicState.NotReady, Get<IDeepLinkResolvingService>().LogicState);
            }
            finally
            {
                // Closing the listener ends the serving loop; AppStart.SignIn is called directly
                // because the fixture's flag would skip a second SignIn, and the credentials were
                // replaced by u1's.
                listener.Close();
                configuration.UserDefinedBackendUrl = _app.Backend.Url;
                AppStart.SignIn();
            }
        }

        [Fact]
        public void OfflineEveryRequestFailsWith412()
        {
            _app.SignIn();
            var connectivity = Get<IAppConnectivityService>();
            try
            {
                // Both a plain GET and a model POST come back as 412 responses instead of
                // throwing; the switch is cleared in finally so later tests are online.
                connectivity.ForceOfflineMode = true;
                var urls = Get<IBackendUrlService>();
                Assert.Equal(HttpStatusCode.PreconditionFailed, AppStart.Wait(Get<IBackendService>().GetAsync(urls.JourneyUrl)).StatusCode);
                Assert.Equal(HttpStatusCode.PreconditionFailed, AppStart.Wait(Get<IModelBackendService>().PostWithResponse(urls.Interactions, new { type = "CHAT" })).StatusCode);
            }
            finally
            {
                connectivity.ForceOfflineMode = false;
            }
        }

        [Fact]
        public void TheJourneyAndALessonWithItsPagesAreReadFromTheHalJson()
        {
            _app.SignIn();

            var journey = AppStart.Wait(Get<IJourneyDataService>().GetJourneyOnlineAsync());

            // From the test backend's data: four assignments, two in week 0 and two in week 1, the
            // first titled Welcome and the last a bonus; the WEEK_1 lesson comes with its
            // contents, the second being a pager of two text pages.
            Assert.Equal(7, journey.ModuleLength);
            Assert.Equal(new[] { 0, 0, 1, 1 }, journey.Assignments.Select(a => a.Week));
            Assert.Equal("Welcome", journey.Assignments[0].Lesson.Title);
            Assert.True(journey.Assignments[3].IsBonus);
            var lesson = AppStart.Wait(Get<ILessonBackendService>().GetLessonWithContent(LessonCategory.WEEK_1));
            Assert.Equal("Wear them a little longer each day.", lesson.Summary);
            var pager = Assert.IsType<PagerContent>(lesson.Contents[1]);
            Assert.Equal(new[] { "Day 1", "Day 2" }, pager.PagerItem.TextContents.Select(c => c.Heading));
            Assert.Equal("https://media.example/day1.png", pager.PagerItem.TextContents[0].MediaItem.Url);
        }

        [Fact]
        public void AChatMessageIsPostedAndReadBackWithTheAudiologists()
        {
            _app.SignIn();
            var chat = Get<IChatRepository>();
            var text = "Hello " + Guid.NewGuid();

            // Sending posts the message; UpdateInteractionsAsync then fetches the interactions and
            // stores them, and the stored rows appear only later.
            AppStart.Wait(chat.SendChatMessage(text));
            AppStart.Wait(chat.UpdateInteractionsAsync());

            // Passes once the own outgoing message and at least one incoming message from the
            // backend are both stored.
            Eventually(chat.GetStoredInteractions, stored => stored.Any(m => m.Text == text && !m.IsIncoming) && stored.Any(m => m.IsIncoming));

            // One the backend refuses (no text) is not taken as sent.
            var refused = chat.SendChatMessage("");
            // Pumped until complete rather than waited on, because the task is expected to end
            // faulted with a BackendException inside its AggregateException.
            AppStart.Pump(() => refused.IsCompleted);
            Assert.IsType<BackendException>(refused.Exception?.InnerException);
        }

        [Fact]
        public void ALessonQuizFromTheDatabaseAsksTheOptionsNextQuestionAndPostsBothAnswers()
        {
            _app.SignIn();
            var quiz = Get<ILessonsQuizService>();
            // As the lesson screen starts it for a rating of 1 of "A conversation".
            var assignment = AppStart.Wait(Get<IJourneyDataService>().GetJourneyOnlineAsync()).Assignments.First(a => a.Lesson.Title == "A conversation");
            var lessonQuiz = new LessonQuizBuilder().WithRating(1).WithStartQuestion(new QuestionId(assignment.Lesson.StartQuestion.Id.Value)).WithAssignmentUri(assignment.Uri).Build();
            AppStart.Wait(quiz.TryStartLessonQuizAsync(lessonQuiz));
            // Once the questions are stored, every read of them comes from the database.
            Eventually(() => Get<SQLiteAsyncConnection>().Table<QuestionDao>().ToListAsync(), rows => rows.Any(row => row.Id == "201"));

            // Trace: option index 1 of question 201 leads to a next section, question 202; option
            // index 0 there finishes the quiz, and the post carries both picked option ids, 302
            // and 304, in answer order.
            AppStart.Wait(quiz.SelectOptionInCurrentQuestion(1, lessonQuiz));
            Assert.Equal(FinishedQuizSectionStatus.HasNextSection, AppStart.Wait(quiz.FinishQuizSection(lessonQuiz)).SectionStatus);
            Assert.Equal(202, lessonQuiz.CurrentQuestionId.Value);
            AppStart.Wait(quiz.SelectOptionInCurrentQuestion(0, lessonQuiz));
            Assert.Equal(FinishedQuizSectionStatus.Finished, AppStart.Wait(quiz.FinishQuizSection(lessonQuiz)).SectionStatus);

            var requests = Path.Combine(_app.Backend.Data, "posted", "requests.jsonl");
            AppStart.Pump(() => File.Exists(requests) && File.ReadAllText(requests).Contains("\"selectedOptions\":[302,304]"));
        }

        [Fact]
        public void TheRepositoriesKeepTheirRowsInTheAppsDatabaseFile()
        {
            var configuration = Get<IConfigurationRepository>();
            var marker = "marker " + Guid.NewGuid();

            // Deactivated then Activated, each checked as the latest configuration, so the read
            // must return the newest row and not the first one written.
            foreach (var state in new[] { AdobeTrackingState.Deactivated, AdobeTrackingState.Activated })
            {
                AppStart.Wait(configuration.SetTrackingState(state));
                Eventually(configuration.GetLatestConfiguration, c => c.TrackingState == state);
            }
            // The log keeps its entries in the same database, read back by content and type.
            Log.Warning(marker);
            Eventually(Log.Instance.GetAllEntries, entries => entries.Any(e => e.Content == marker && e.Type == LogMessageType.Warning));
            Assert.True(File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "galnenix.db")));
        }

        [Fact]
        public void FitBitPackagesFromAnAidAreUploadedAndTheLastKept()
        {
            _app.SignIn();
            // Switched on as the settings screen leaves it, before the service reads the switch.
            AppStart.Wait(Get<IConfigurationRepository>().SetDataLoggingState(BluetoothDataLoggingState.Activated));
            Eventually(Get<IConfigurationRepository>().GetLatestConfiguration, c => c.DataLoggingState == BluetoothDataLoggingState.Activated);
            var logging = Get<IDataLoggingService>();
            logging.Enable();
            // Two packages with counters 3599 and 3600 for the left aid; the last posted fitbits
            // line must carry 3600 and side LEFT.
            var packages = new List<Fb4HPackage> { new Fb4HPackage { OperationTimeCounter = 3599, LevelMean = 60 }, new Fb4HPackage { OperationTimeCounter = 3600, LevelMean = 61 } };

            Get<IFb4HNewDataCallback>().Fb4HDataUpdated(packages, EnumEarSide.Left);

            var requests = Path.Combine(_app.Backend.Data, "posted", "requests.jsonl");
            AppStart.Pump(() => File.Exists(requests) && File.ReadAllText(requests).Contains("fitbits"));
            var posted = File.ReadAllLines(requests).Last(l => l.Contains("fitbits"));
            Assert.Contains("\"operationTimeCounter\":3600", posted);
            Assert.Contains("\"hearingDeviceSide\":\"LEFT\"", posted);
            // The id the service keeps as the last one sent must be one that appears in that
            // posted body.
            Eventually(() => logging.GetLastFitBitDataId(EnumEarSide.Left), id => posted.Contains("\"id\":\"" + id + "\""));
        }

        [Fact]
        public void ADeepLinkWaitsForTheSignInAndAnUnknownOneDoesNothing()
        {
            _app.SignIn();
            var resolving = Get<IDeepLinkResolvingService>();
            var pending = Get<IDeepLinkToPendingActionsTranslationService>();
            // Counts ChatPage instances among the app's pages, so the assertions compare against
            // the count before and any chat page already open does not matter.
            Func<int> chats = () => AppStart.Pages().OfType<ChatPage>().Count();
            var before = chats();

            // With NotReady, both links, the unknown one included, are queued as pending actions
            // (count 2) and no chat page opens.
            resolving.LogicState = LogicState.NotReady;
            foreach (var link in new[] { "x-brivivia-telecare://nowhere", "x-brivivia-telecare://chat" })
            {
                _app.Activity.PerformNewIntent(new Intent(Intent.ActionView, Android.Net.Uri.Parse(link)));
            }
            AppStart.Pump(() => pending.PendingDeepLinkActions.Count == 2);
            Assert.Equal(before, chats());

            // Once ReadyForDeepLinks is set the queue is already empty right after the assignment;
            // the chat link opens one ChatPage, the unknown one opens nothing, and BackAsync
            // closes the page again.
            resolving.LogicState = LogicState.ReadyForDeepLinks;
            Assert.Empty(pending.PendingDeepLinkActions);
            AppStart.Pump(() => chats() == before + 1);
            AppStart.Wait(Get<INavigationService<PropertyChangedHandlerBase>>().BackAsync());
        }
    

        [Fact]
        public void InAcousticModeAllOfADevicesSettingsGoAsTonesToBothAids()
        {
            var configuration = Get<Foundation.Core.BusinessLayer.DBManager.IFoundationConfigurationManager>();
            // Each aid gets its own acoustic address, 3 for left and 4 for right, which the tones
            // are sent to.
            configuration.AcousticAddressLeft = 3;
            configuration.AcousticAddressRight = 4;
            var device = Get<MyHearing.Core.IDeviceAccess>();
            Assert.True(device.IsAcousticMode);
            // Tones played earlier in the run are already recorded, so only calls after this count
            // are checked.
            var before = Android.App.ActivityHost.RecordedOf(Android.App.CallKind.PlayAudioTrack).Count;

            // Program, sound balance, iZoom, noise reduction and volume: a tone for each aid.
            device.SendDeviceSettings(2, 5, 8, 0, 1);

            // Five settings times two aids: ten PlayAudioTrack calls recorded by ActivityHost.
            AppStart.Pump(() => Android.App.ActivityHost.RecordedOf(Android.App.CallKind.PlayAudioTrack).Count == before + 10);
        }
    }
}
