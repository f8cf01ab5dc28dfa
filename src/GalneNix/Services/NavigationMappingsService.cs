/*
 * Registers which view type the MVVM layer shows for each view model type.
 * InitializeNavigationMappings builds one set of view-model-to-view pairs and hands the whole set
 * to the injected IResolveViewForViewModelService in a single AddMappings call. The set covers app
 * pages, a debug menu, popups and notifications, call screens, pairing screens and a slider
 * widget. It has to run before navigation to any of these view models relies on the resolver,
 * since a view model type without a pair here is not part of what this class registers.
 */
using System;
using System.Collections.Generic;
using Telravio.Core.MVVM;
using GalneNix.ViewModels;
using GalneNix.ViewModels.Debugging;
using GalneNix.Views;
using Xamarin.Forms;
using GalneNix.Views.Debugging;
using GalneNix.Widgets;
using Telravio.Core.Notifications.ViewModels;
using Autofac.Core;

namespace GalneNix.Services
{
    /// <summary>
    /// Internal, so only this assembly can create it. It keeps no state besides the resolver it
    /// writes to.
    /// </summary>
    internal class NavigationMappingsService
    {
	    /// <summary>
	    /// Receives the mappings; how lookups use them afterwards is up to that service.
	    /// </summary>
	    private readonly IResolveViewForViewModelService _resolveViewForViewModelService;

        public NavigationMappingsService(IResolveViewForViewModelService resolveViewForViewModelService)
        {
	        _resolveViewForViewModelService = resolveViewForViewModelService;
        }

        /// <summary>
        /// Each call builds a new set from the fixed list below and registers it again.
        /// </summary>
        public void InitializeNavigationMappings()
        {
            // The pairs go into a HashSet, so their listing order is not kept, and whether two
            // equal pairs collapse into one depends on NavigationMapping's equality. Several view
            // models may share a view: QuestionViewModel and LessonQuizViewModel both map to
            // QuestionPage. Not every view is a page; the set also holds CenteredNotificationView,
            // PopupDescriptionContentWidget and Widgets.Slider. The Widgets qualifier is needed
            // because Xamarin.Forms, also imported, has its own Slider and the bare name would be
            // ambiguous. To add a screen, append a FromTypes pair with the view model type first
            // and the view type second.
            var navigationMappings = new HashSet<NavigationMapping<Type, Type>>
            {
                NavigationMapping<Type, Type>.FromTypes(typeof(PairingProcessViewModel), typeof(PairingProcessPage)),
                NavigationMapping<Type, Type>.FromTypes(typeof(AdvancedViewModel), typeof(AdvancedPage)),
                NavigationMapping<Type, Type>.FromTypes(typeof(PresetDetailViewModel), typeof(PresetDetailPage)),
                NavigationMapping<Type, Type>.FromTypes(typeof(SpatialConfiguratorPageViewModel), typeof(SpatialConfiguratorPage)),
                NavigationMapping<Type, Type>.FromTypes(typeof(ImprintSectionPageViewModel), typeof(ImprintSectionPage)),
                NavigationMapping<Type, Type>.FromTypes(typeof(HtmlContentPageViewModel), typeof(HtmlContentPage)),
                NavigationMapping<Type, Type>.FromTypes(typeof(ChatViewModel), typeof(ChatPage)),
                NavigationMapping<Type, Type>.FromTypes(typeof(HearingSuccessViewModel), typeof(HearingSuccessPage)),
                NavigationMapping<Type, Type>.FromTypes(typeof(PrefittingHearingSuccessViewModel), typeof(PrefittingHearingSuccessPage)),
                NavigationMapping<Type, Type>.FromTypes(typeof(DeviceViewModel), typeof(DevicePage)),
                NavigationMapping<Type, Type>.FromTypes(typeof(PrefittingHearingAidViewModel), typeof(PrefittingHearingAidPage)),
                NavigationMapping<Type, Type>.FromTypes(typeof(OtherHearingAidViewModel), typeof(OtherHearingAidPage)),
                NavigationMapping<Type, Type>.FromTypes(typeof(PrefittingSurveyIntroViewModel), typeof(PrefittingSurveyIntroPage)),
                NavigationMapping<Type, Type>.FromTypes(typeof(AudiologistViewModel), typeof(AudiologistPage)),
                NavigationMapping<Type, Type>.FromTypes(typeof(MoreInfoPageViewModel), typeof(MoreInfoPage)),
                NavigationMapping<Type, Type>.FromTypes(typeof(ModuleDetailViewModel), typeof(ModuleDetailPage)),
                NavigationMapping<Type, Type>.FromTypes(typeof(GenericContentViewModel), typeof(GenericContentPage)),
                NavigationMapping<Type, Type>.FromTypes(typeof(HearingLessonDetailViewModel), typeof(HearingLessonDetailPage)),
                NavigationMapping<Type, Type>.FromTypes(typeof(QuestionViewModel), typeof(QuestionPage)),
                NavigationMapping<Type, Type>.FromTypes(typeof(LessonQuizViewModel), typeof(QuestionPage)),
                NavigationMapping<Type, Type>.FromTypes(typeof(HearingSuccessesDetailViewModel), typeof(HearingSuccessesDetailPage)),
                NavigationMapping<Type, Type>.FromTypes(typeof(UserGuideViewModel), typeof(UserGuidePage)),
                NavigationMapping<Type, Type>.FromTypes(typeof(SettingsPageViewModel), typeof(SettingsPage)),
                NavigationMapping<Type, Type>.FromTypes(typeof(BluetoothSettingsPageViewModel), typeof(BluetoothSettingsPage)),
                NavigationMapping<Type, Type>.FromTypes(typeof(LegalInfoPageViewModel), typeof(LegalInfoPage)),
                NavigationMapping<Type, Type>.FromTypes(typeof(CleaningTipsViewModel), typeof(CleaningTipsPage)),
                NavigationMapping<Type, Type>.FromTypes(typeof(ConnectHCPViewModel), typeof(ConnectHCPPage)),
                NavigationMapping<Type, Type>.FromTypes(typeof(ConsentViewModel), typeof(ConsentPage)),
                NavigationMapping<Type, Type>.FromTypes(typeof(DailySatisfactionInterstitialViewModel),typeof(DailySatisfactionInterstitialPage)),
                NavigationMapping<Type, Type>.FromTypes(typeof(TextContentPageViewModel), typeof(TextContentPage)),
                NavigationMapping<Type, Type>.FromTypes(typeof(BandEqualizerInterstitalViewModel), typeof(BandEqualizerInterstitalPage)),
                NavigationMapping<Type, Type>.FromTypes(typeof(HearingStatisticsViewModel), typeof(HearingStatisticsPage)),
                NavigationMapping<Type, Type>.FromTypes(typeof(SoundExposureStatisticsViewModel), typeof(SoundExposureStatisticsPage)),
                    
                // Debug Menu
                NavigationMapping<Type, Type>.FromTypes(typeof(DebugViewModel), typeof(DebugPage)),
                NavigationMapping<Type, Type>.FromTypes(typeof(LogViewModel), typeof(LogPage)),
                NavigationMapping<Type, Type>.FromTypes(typeof(DebugBluetoothViewModel), typeof(DebugBluetoothPage)),
                NavigationMapping<Type, Type>.FromTypes(typeof(DebugBluetoothActiveProgramInfoFitbitViewModel), typeof(DebugBluetoothActiveProgramInfoFitbitPage)),
                NavigationMapping<Type, Type>.FromTypes(typeof(DebugBluetoothHiDetailsViewModel), typeof(DebugBluetoothHiDetailsPage)),
                NavigationMapping<Type, Type>.FromTypes(typeof(DebugBluetoothConnectionViewModel), typeof(DebugBluetoothConnectionPage)),
                NavigationMapping<Type, Type>.FromTypes(typeof(DebugVideoCallViewModel), typeof(DebugVideoCallPage)),
                NavigationMapping<Type, Type>.FromTypes(typeof(DebugProgramUpdateViewModel), typeof(DebugProgramUpdatePage)),
                NavigationMapping<Type, Type>.FromTypes(typeof(DebugReconnectHcpViewModel), typeof(DebugReconnectHcpPage)),
                NavigationMapping<Type, Type>.FromTypes(typeof(DebugTriggerPushMessagesViewModel), typeof(DebugTriggerPushMessagesPage)),
                NavigationMapping<Type, Type>.FromTypes(typeof(BluetoothInstructionsViewModel), typeof(BluetoothInstructionsPage)),
                NavigationMapping<Type, Type>.FromTypes(typeof(ToneGeneratorViewModel), typeof(ToneGeneratorPage)),

                NavigationMapping<Type, Type>.FromTypes(typeof(CenteredNotificationViewModel), typeof(CenteredNotificationView)),
                NavigationMapping<Type, Type>.FromTypes(typeof(DescriptionContentViewModel), typeof(PopupDescriptionContentWidget)),
                NavigationMapping<Type, Type>.FromTypes(typeof(IceLinkVideoCallViewModel), typeof(ActiveCallPage)),
                NavigationMapping<Type, Type>.FromTypes(typeof(CallForegroundViewModel), typeof(CallForegroundPage)),
                
                NavigationMapping<Type, Type>.FromTypes(typeof(SliderViewModel), typeof(Widgets.Slider)),
                NavigationMapping<Type, Type>.FromTypes(typeof(BLEPairingProcessViewModel), typeof(BLEPairingProcessPage)),
                NavigationMapping<Type, Type>.FromTypes(typeof(DiscoveredHiViewModel), typeof(DiscoveredHiPage)),
                
                NavigationMapping<Type, Type>.FromTypes(typeof(RemoteFittingViewModel), typeof(RemoteFittingPage)),

                NavigationMapping<Type, Type>.FromTypes(typeof(TVBoxViewModel), typeof(TVBoxPage)),

                NavigationMapping<Type, Type>.FromTypes(typeof(PostPrefittingViewModel), typeof(PostPrefittingPage)),
                NavigationMapping<Type, Type>.FromTypes(typeof(PrefittingSurveyCompletedViewModel), typeof(PrefittingSurveyCompletedPage)),
                NavigationMapping<Type, Type>.FromTypes(typeof(PrefittingSurveyAlreadySentViewModel), typeof(PrefittingSurveyAlreadySentPage)),
                
                NavigationMapping<Type, Type>.FromTypes(typeof(FirmwareUpdatedPageViewModel), typeof(FirmwareUpdatedPage)),
            };

            // One call registers every pair; the local set is not kept by this class afterwards.
            _resolveViewForViewModelService.AddMappings(navigationMappings);
        }
    }
}
