using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BluetoothLE.Core.BusinessLayer.Communication;
using BluetoothLE.Core.BusinessLayer.Configuration;
using BluetoothLE.Core.BusinessLayer.DataStructures.ActiveProgramInfo;
using BluetoothLE.Core.BusinessLayer.DBManager;
using BluetoothLE.Core.BusinessLayer.PairingManager;
using Foundation.Core.BusinessLayer.Commands;
using Foundation.Core.BusinessLayer.Configuration;
using GalneNix.Builder;
using GalneNix.Droid;
using GalneNix.Enums;
using GalneNix.Models;
using GalneNix.Services;
using GalneNix.ViewModels;
using GalneNix.Views;
using MyHearing.Core;
using Telravio.Core.Builder;
using Telravio.Core.MVVM;
using Telravio.Core.Navigation;
using Telravio.Core.Notifications;
using Xunit;

namespace GalneNix.Tests
{
    // The screens' own jobs, on the running app signed in, each view model made as the app makes it.
    [Collection("app")]
    public class ScreenTests
    {
        private readonly RunningApp _app;

        public ScreenTests(RunningApp app)
        {
            _app = app;
            _app.SignIn();
        }

        // Made off the main thread, which keeps pumping meanwhile.
        private static T Make<T>() where T : class
        {
            return AppStart.Wait(Task.Run(() => App.Locator.Resolve<T>()));
        }

        // The phone's hearing aids paired, and the app told of the connection as the Bluetooth stack tells it.
        private static void PairOnBluetooth()
        {
            Assert.Equal(EnumBlePairingStatus.PairingSuccess, AppStart.Pair());
            App.Locator.Resolve<IBleConnectionCallback>().ConnectionChanged(EnumBleConnectionState.Connected);
        }

        [Fact]
        public void TheDeviceScreenSwitchesProgramAndVolumeOnTheHearingAids()
        {
            // Paired as the pairing screens do it: the phone's hearing aids, then the connection callback told.
            PairOnBluetooth();
            try
            {
                var control = AppStart.Wait(Task.Run(async () => await (await App.Locator.Resolve<PairedHis>().GetHi(EnumEarSide.Left)
                    .GetServiceAsync(Guid.Parse(BluetoothLE.Core.BusinessLayer.Configuration.Services.TaltalinHi))).GetCharacteristicAsync(Guid.Parse(TaltalinHiService.AdvancedControlCommand))));
                var device = Make<DeviceViewModel>();
                device.NavigatedTo(null);
                AppStart.Pump(() => device.ProgramPresetSelectionViewModel != null && device.VolumeSliderViewModel != null);

                // Through SettingsService and DeviceAccess: the program switch (classifier 3) to program 2.
                device.ProgramPresetSelectionViewModel.SelectedItem = device.ProgramPresetSelectionViewModel.Items.Single(s => s.Name == "Tinnitus");
                AppStart.Pump(() => control.Value.SequenceEqual(new byte[] { 0x03, 0x01, 0x00, 0x00, 0x02 }));
                device.VolumeSliderViewModel.Value = 5;
                AppStart.Pump(() => control.Value.SequenceEqual(new byte[] { 0x01, 0x01, 0x00, 0x00, 0x05 }));

                // A report naming a program the app does not know leaves the sliders to the user.
                AppStart.Pump(() => device.SoundBalanceSliderViewModel != null);
                device.OnActiveProgramInfoUpdated(this, new ActiveProgramInfo { UserControl = new UserControl { CurrentProgram = 99, CurrentVcPosition = 5 } });
                device.VolumeSliderViewModel.Value = 6;
                AppStart.Pump(() => control.Value.SequenceEqual(new byte[] { 0x01, 0x01, 0x00, 0x00, 0x06 }));
            }
            finally
            {
                AppStart.Unpair();
            }
            Assert.True(App.Locator.Resolve<IDeviceAccess>().IsAcousticMode);
        }

        [Fact]
        public void OnOlderFirmwareAVolumeAfterZeroUnmutesTheAidsFirst()
        {
            PairOnBluetooth();
            var firmware = App.Locator.Resolve<IDeviceInformationManager>();
            var configuration = App.Locator.Resolve<Foundation.Core.BusinessLayer.DBManager.IFoundationConfigurationManager>();
            try
            {
                // The app pairs the aids again on the connection, reading their firmware: that over, an older one is known.
                AppStart.AwaitPairing();
                firmware.FirmwareRevision = "5.0";
                // Aids before firmware 6 mute for volume zero, so a volume after it unmutes them first.
                var device = App.Locator.Resolve<IDeviceAccess>();
                device.SendVolumeCommand(0);
                AppStart.Pump(() => configuration.IsReceiverMuted);
                device.SendVolumeCommand(5);
                AppStart.Pump(() => !configuration.IsReceiverMuted);
            }
            finally
            {
                firmware.FirmwareRevision = "6.1";
                AppStart.Unpair();
            }
        }

        [Fact]
        public void AProgramPushInFrontShowsItsBannerWhoseAcceptSwitchesTheAidsToTheProgram()
        {
            var navigation = App.Locator.Resolve<IPlatformNavigationProvider>();
            var first = navigation.GetCurrentNavigationPage();
            // The aids' writes, as the Plugin.BLE stand-in prints them.
            var output = Console.Out;
            var written = new StringWriter();
            var writes = TextWriter.Synchronized(written);
            bool Written(string line)
            {
                lock (writes) return written.ToString().Contains(line);
            }
            PairOnBluetooth();
            Console.SetOut(writes);
            try
            {
                // The main screen in front, as the onboarding's last step shows it: the device screen appears.
                AppStart.Wait(App.Instance.ShowFirstPage(false, false));
                DevicePage devicePage = null;
                AppStart.Pump(() => (devicePage = ((App.Instance.MainPage as Xamarin.Forms.NavigationPage)?.CurrentPage as MainDrawerPage)?.Detail as DevicePage) != null);
                var device = (DeviceViewModel)devicePage.BindingContext;

                // The audiologist sends the Tinnitus program (number 2), as the push transport hands it over.
                var push = new Android.OS.Bundle();
                push.PutString("type", "ActivateProgram");
                push.PutString("program", _app.Backend.Url + "/api/custom/customer/hearingDevicePrograms/43");
                Task.Run(() => new AndroidAppGcmListenerService().OnMessageReceived("gcm", push));
                AppStart.Pump(() => device.IsNotificationVisible && device.InAppNotificationViewModel?.Title?.EndsWith("Tinnitus") == true, 20);
                Assert.True(device.InAppNotificationViewModel.IsConfirmationButtonVisible);
                var programWrite = "write Taltalin-HI-L " + TaltalinHiService.AdvancedControlCommand.ToUpperInvariant() + " 0301000002";
                Assert.False(Written(programWrite));

                device.InAppNotificationViewModel.ConfirmationCommand.Execute(null);
                AppStart.Pump(() => Written(programWrite), 20);
            }
            finally
            {
                Console.SetOut(output);
                var modals = App.Instance.MainPage.Navigation.ModalStack;
                while (modals.Count > 0) AppStart.Wait(App.Locator.Resolve<INavigationService<PropertyChangedHandlerBase>>().BackModal());
                navigation.SetCurrentNavigation(first);
                AppStart.Pump(() => App.Instance.MainPage == first);
                AppStart.Unpair();
            }
        }

        [Fact]
        public void OnBluetoothANewSettingPickedOnTheDeviceScreenIsAcceptedWithoutTheEqualizerPage()
        {
            PairOnBluetooth();
            try
            {
                var device = Make<DeviceViewModel>();
                device.NavigatedTo(null);
                AppStart.Pump(() => device.ProgramPresetSelectionViewModel != null);
                var setting = device.ProgramPresetSelectionViewModel.Items.Single(s => s.Name == "Noisy environment");

                // On Bluetooth its program and equalizer go to the aids and it is accepted; the page that asks is for tones.
                device.ProgramPresetSelectionViewModel.SelectedItem = setting;
                AppStart.Pump(() => setting.Accepted);
                Assert.DoesNotContain(AppStart.Pages(), p => p.BindingContext is BandEqualizerInterstitalViewModel);
            }
            finally
            {
                AppStart.Unpair();
            }
        }

        // An equalizer sent as the equalizer page sends it: busy at once, idle again once the aids have it.
        private static void SendAnEqualizerUntilTheBusyNoticeEnds()
        {
            var notifier = App.Locator.Resolve<IHiCommunicationNotifier>();
            var statuses = new List<HiCommunicationType>();
            EventHandler<TeleCare.Models.HiCommunicationStatus> record = (sender, status) => { lock (statuses) statuses.Add(status.Type); };
            notifier.RegisterForStatusChanged(record);
            try
            {
                App.Locator.Resolve<IDeviceAccess>().SendFourBandEqualizerCommand(new Dictionary<EnumFourBandEqualizer, int>
                    { { EnumFourBandEqualizer.Band1, 0 }, { EnumFourBandEqualizer.Band2, 3 }, { EnumFourBandEqualizer.Band3, 3 }, { EnumFourBandEqualizer.Band4, 0 } });
                AppStart.Pump(() => { lock (statuses) return statuses.LastOrDefault() == HiCommunicationType.Idle; });
            }
            finally
            {
                notifier.UnregisterOfStatusChanged(record);
            }
        }

        [Fact]
        public void OnBluetoothTheBusyNoticeOfAnEqualizerEndsOnceTheAidsHaveIt()
        {
            PairOnBluetooth();
            try
            {
                // A screen shown and left no longer shows the busy notice.
                var left = Make<DeviceViewModel>();
                left.OnViewAppearing(null);
                left.OnViewDisappearing(null);
                var busy = false;
                left.PropertyChanged += (sender, args) => busy |= left.IsActivityIndicatorRunning;

                SendAnEqualizerUntilTheBusyNoticeEnds();
                Assert.False(busy);
            }
            finally
            {
                AppStart.Unpair();
            }
        }

        [Fact]
        public void InAcousticModeTheBusyNoticeOfAnEqualizerEndsOnceItsTonesArePlayed()
        {
            // Without a Bluetooth connection the app sends its commands as tones.
            Assert.True(App.Locator.Resolve<IDeviceAccess>().IsAcousticMode);
            SendAnEqualizerUntilTheBusyNoticeEnds();

            // A command the queue refuses (no program 9) is no volume warning: no banner, not even a blank one.
            App.Locator.Resolve<IDeviceAccess>().SendProgramCommand(9);
            Assert.Null(App.Locator.Resolve<IInAppNotificationService>().PersistentNotification);
        }

        [Fact]
        public void TheBusyNoticeOfAnEqualizerQueuedBehindAShownNoticeEndsWithoutHidingIt()
        {
            var navigation = App.Locator.Resolve<IPlatformNavigationProvider>();
            var first = navigation.GetCurrentNavigationPage();
            var notice = App.Locator.CreateInstance<NotificationViewModelGenericBuilder>();
            try
            {
                // The main screen in front, as the onboarding's last step shows it: the device screen appears.
                AppStart.Wait(App.Instance.ShowFirstPage(false, false));
                DevicePage devicePage = null;
                AppStart.Pump(() => (devicePage = ((App.Instance.MainPage as Xamarin.Forms.NavigationPage)?.CurrentPage as MainDrawerPage)?.Detail as DevicePage) != null);
                var device = (DeviceViewModel)devicePage.BindingContext;

                // A pop-up queued as the app queues them, shown on the device screen.
                notice.WithHeaderTitle("Tinnitus").WithDoButtonTitle("OK").WithIsFooterVisible(true).Enqueue();
                var shown = notice.BuiltEnqueueNotificationArgs.NotificationViewModel;
                AppStart.Pump(() => device.NotificationViewModel == shown);

                // The busy notice queues behind it and ends: the pop-up shown stays, never hidden meanwhile.
                var hidden = false;
                device.PropertyChanged += (sender, e) => hidden |= device.NotificationViewModel == null;
                SendAnEqualizerUntilTheBusyNoticeEnds();
                Assert.False(hidden);
                Assert.Same(shown, device.NotificationViewModel);
            }
            finally
            {
                App.Locator.Resolve<INotificationService>().DismissNotification(notice.BuiltEnqueueNotificationArgs);
                var modals = App.Instance.MainPage.Navigation.ModalStack;
                while (modals.Count > 0) AppStart.Wait(App.Locator.Resolve<INavigationService<PropertyChangedHandlerBase>>().BackModal());
                navigation.SetCurrentNavigation(first);
                AppStart.Pump(() => App.Instance.MainPage == first);
            }
        }

        [Fact]
        public void TheQuestionScreenPostsTheDaysRatingWithTheOptionPicked()
        {
            // As the journey screen does for a low rating of the day.
            AppStart.Wait(App.Locator.Resolve<Services.IQuizService>().StartDailySatisfactionQuiz(1));
            var question = Make<QuestionViewModel>();
            var navigation = App.Locator.Resolve<INavigationService<PropertyChangedHandlerBase>>();
            navigation.Navigate(question);

            question.ChoiceSelected(1);
            AppStart.Pump(() => question.FinishButtonViewModel.BottomActionButtonTitle == Resources.AppResources.CaptionFinishRating);
            question.FinishButtonViewModel.BottomActionButtonCommand.Execute(null);

            var state = Path.Combine(_app.Backend.Data, "posted", "state.json");
            AppStart.Pump(() => File.Exists(state) && File.ReadAllText(state).Contains("/options/312"));
            var rating = System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(state))["interactions"].AsArray().Last();
            Assert.Equal(1, (int)rating["rating"]);
            AppStart.Pump(() => navigation.GetCurrentViewModelMaybe().Object != question);
        }

        [Fact]
        public void APrefittingModulesLessonShowsEachOfItsContents()
        {
            // The data has no prefitting (negative week) module: its week 0 made into a module as the journey screen makes
            // one, flagged prefitting. Its lesson "Welcome" has two contents, a text and a pager.
            var week = AppStart.Wait(App.Locator.Resolve<IJourneyDataService>().GetJourneyDataOnlineAsync()).JourneyAssignments.Where(a => a.Week == 0).ToList();
            var module = new HearingSuccessModuleBuilder().WithHearingLessons(week.Where(a => a.Lesson.Type == LessonType.Task))
                .WithEducationalLessons(week.Where(a => a.Lesson.Type == LessonType.Educational)).WithPrefittingFlag(true).Build();
            var moduleDetail = Make<ModuleDetailViewModel>();
            moduleDetail.NavigatedTo(new BaseNavigationArgsBuilder().WithPayload(module).BuildBase());
            var navigation = App.Locator.Resolve<INavigationService<PropertyChangedHandlerBase>>();

            // The lesson's button tapped, on the main thread: its page lays out both contents, the pager's heading last.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => moduleDetail.EducationalLessonsSectionViewModel.InfoButtons.Single().Command.Execute(null));
            GenericContentViewModel lesson = null;
            Func<string, bool> shown = heading => lesson.ContentPageLayout.Children.OfType<Xamarin.Forms.Label>().Any(l => l.Text == heading);
            try
            {
                AppStart.Pump(() => (lesson = navigation.GetCurrentViewModelMaybe().Object as GenericContentViewModel) != null && shown("Your first days"));
                Assert.True(shown("New sounds"));
            }
            finally
            {
                if (lesson != null) AppStart.Wait(navigation.BackAsync());
            }
        }

        [Fact]
        public void TheStatisticsScreenStepsThroughTheLoggedDays()
        {
            var statistics = Make<HearingStatisticsViewModel>();
            statistics.NavigatedTo(null);
            AppStart.Pump(() => statistics.CurrentDate == new DateTime(2025, 1, 8) && statistics.ButtonLeftVisibility);
            Assert.Equal((true, false), (statistics.ButtonLeftVisibility, statistics.ButtonRightVisibility));

            statistics.ButtonLeftCommand.Execute(null);
            statistics.ButtonLeftCommand.Execute(null);
            Assert.Equal(new DateTime(2025, 1, 6), statistics.CurrentDate);
            Assert.Equal(TimeSpan.FromMinutes(310), statistics.WearTimeViewModel.WearTime);
            Assert.Equal((false, true), (statistics.ButtonLeftVisibility, statistics.ButtonRightVisibility));

            statistics.ButtonRightCommand.Execute(null);
            Assert.Equal(new DateTime(2025, 1, 7), statistics.CurrentDate);
            Assert.Equal(82, statistics.SoundExposureViewModel.Value1);
            Assert.Equal((true, true), (statistics.ButtonLeftVisibility, statistics.ButtonRightVisibility));

            // Back on the screen, the days are loaded anew, each once.
            statistics.NavigatedTo(null);
            AppStart.Pump(() => statistics.CurrentDate == new DateTime(2025, 1, 8) && !statistics.ButtonRightVisibility);
            statistics.ButtonLeftCommand.Execute(null);
            statistics.ButtonLeftCommand.Execute(null);
            Assert.Equal((new DateTime(2025, 1, 6), false), (statistics.CurrentDate, statistics.ButtonLeftVisibility));
            statistics.ButtonRightCommand.Execute(null);
            Assert.Equal(new DateTime(2025, 1, 7), statistics.CurrentDate);
        }

        [Fact]
        public void TheOnboardingPairsTheHearingAidsThePhoneFinds()
        {
            var instructions = Make<BluetoothInstructionsViewModel>();
            var modals = App.Instance.MainPage.Navigation.ModalStack;
            // On Android the instructions lead to the discovered devices, whose scan and bonding are Android's.
            instructions.NextCommand.Execute(null);
            AppStart.Pump(() => modals.Any(p => p.BindingContext is DiscoveredHiViewModel));
            var discovered = modals.Select(p => p.BindingContext).OfType<DiscoveredHiViewModel>().Single();
            discovered.ScanCommand.Execute(null);
            AppStart.Pump(() => discovered.DiscoveredHiList?.Count > 0, 30);
            try
            {
                discovered.PairCommand.Execute(discovered.DiscoveredHiList[0].Id);
                BLEPairingProcessViewModel process = null;
                AppStart.Pump(() => (process = modals.Select(p => p.BindingContext).OfType<BLEPairingProcessViewModel>().SingleOrDefault())?.CurrentPairingProcessState == BLEPairingProcessState.Succeeded, 30);
            }
            finally
            {
                AppStart.Unpair();
                var navigation = App.Locator.Resolve<INavigationService<PropertyChangedHandlerBase>>();
                while (modals.Count > 0) AppStart.Wait(navigation.BackModal());
            }
        }
    }
}
