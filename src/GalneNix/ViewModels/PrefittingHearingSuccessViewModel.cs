/*
 * Shows the success screen after the hearing part of the prefitting journey, and fills a shared
 * journey section view model once from stored journey data during construction. It subscribes to
 * app life-cycle events. On resume or initialization it requests fresh journey data online and
 * tries to post the finished prefitting quiz. A stored flag, set only after a success status,
 * makes later post attempts return early. The quiz is fetched and sent only while its state is
 * Finished.
 */
using System;
using GalneNix.Enums;
using GalneNix.Models;
using GalneNix.Resources;
using GalneNix.Services;
using Telravio.Core.Logging;
using Telravio.Core.MVVM;
using Telravio.Core.MVVM.Services;
using Telravio.Core.Navigation;

namespace GalneNix.ViewModels
{
    public class PrefittingHearingSuccessViewModel : ViewWithTitleViewModel
    {
        private readonly IJourneyDataService _journeyDataService;
        private readonly ILifeCycleService _lifeCycleService;
        private readonly ILocalValueStoreService _localValueStoreService;
        private readonly IPrefittingQuizPreparationService _prefittingQuizPreparationService;
        private readonly IPrefittingQuizBackendService _prefittingQuizBackendService;

        /// <summary>
        /// Section view model passed in through the constructor. The UI binds to it, and
        /// UpdateFromJourneyData writes the loaded journey data into it.
        /// </summary>
        private JourneyModuleSectionViewModel _prefittingJourneyModuleSectionViewModel;
        public JourneyModuleSectionViewModel PrefittingJourneyModuleSectionViewModel
        {
            get { return _prefittingJourneyModuleSectionViewModel;}
            set { SetValue(ref _prefittingJourneyModuleSectionViewModel, value); }
        }

        public PrefittingHearingSuccessViewModel(JourneyModuleSectionViewModel journeyModuleSectionViewModel,IJourneyDataService journeyDataService, ILifeCycleService lifeCycleService,ILocalValueStoreService localValueStoreService,IPrefittingQuizPreparationService prefittingQuizPreparationService, IPrefittingQuizBackendService prefittingQuizBackendService)
        {
            _journeyDataService = journeyDataService;
            _lifeCycleService = lifeCycleService;
            _localValueStoreService = localValueStoreService;
            _prefittingQuizPreparationService = prefittingQuizPreparationService;
            _prefittingQuizBackendService = prefittingQuizBackendService;
           
            // Must be assigned before UpdateUiToJourneyData runs, because that method calls
            // SetModuleSection on this property once the data arrives.
            PrefittingJourneyModuleSectionViewModel = journeyModuleSectionViewModel;
            UpdateUiToJourneyData();
            RegisterForLifeCycleService();

            Title = AppResources.CaptionSuccess;
        }

        private void RegisterForLifeCycleService()
        {
            // Removing the handler before adding it keeps this instance subscribed once, even if
            // registration runs again, so one event does not start the post twice.
            _lifeCycleService.OnLifeCycleEvent -= OnLifeCycleEvent;
            _lifeCycleService.OnLifeCycleEvent += OnLifeCycleEvent;
        }

        private void OnLifeCycleEvent(object sender, LifeCycleEvent e)
        {
            // All other life-cycle events are ignored.
            if (e == LifeCycleEvent.Resume || e == LifeCycleEvent.Initialized)
            {
                _journeyDataService.GetJourneyDataOnlineAsync();
                SavePrefittingQuiz();
            }
        }

        private async void SavePrefittingQuiz()
        {
            // The flag is nullable, and a missing value (null) counts as not yet posted.
            var isSurveyPosted = _localValueStoreService.ReadBoolValue(Constants.LocalValueKey.IsPrefittingNeedAssesmentsurveyPosted);
            if (isSurveyPosted.HasValue && isSurveyPosted.Value)
            {
                return;
            }

            var quizState = await _prefittingQuizPreparationService.GetPrefittingQuizStateAsync();
            // Any state other than Finished, such as a half-answered quiz, skips posting, and the
            // next resume or initialization event checks again.
            if (quizState != LessonQuizState.Finished)
            {
                return;
            }

            var prefittingQuiz = await _prefittingQuizPreparationService.GetAnsweredPrefittingQuizAsync();

            var response = await _prefittingQuizBackendService.PostPrefittingQuiz(prefittingQuiz);
            // The flag is stored only on a success status, so a failed post is attempted again on
            // the next qualifying life-cycle event.
            if (response.IsSuccessStatusCode)
            {
                _localValueStoreService.StoreBoolValue(Constants.LocalValueKey.IsPrefittingNeedAssesmentsurveyPosted, true);
                
            }
        }

        private async void UpdateUiToJourneyData()
        {
            var maybeJourneyData = await _journeyDataService.GetJourneyDataAsync();
            // When retrieval fails, the error is logged and the section keeps whatever content it
            // already had.
            if (maybeJourneyData == false)
            {
                Log.Error("Could not retrieve journey data");
                return;
            }

            // Object can still be null after a successful retrieval, which UpdateFromJourneyData
            // checks before touching the section.
            var journeyData = maybeJourneyData.Object;
            UpdateFromJourneyData(journeyData);
        }

        private void UpdateFromJourneyData(JourneyData journeyData)
        {
            if (journeyData == null)
            {
                Log.Error("Invalid journey data");
                return;
            }
            PrefittingJourneyModuleSectionViewModel.SetModuleSection(journeyData);
        }
    }
}
