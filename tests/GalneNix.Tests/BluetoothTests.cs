/*
 * Drives the app's Bluetooth stack end to end in-process: each test builds a fresh Autofac
 * container from the three bootstrappers, with the nested App recorder standing in for the app's
 * callbacks, and takes the adapter's connected or paired devices as the aids. Most tests pair
 * first through IBlePairingManager, then act through the stack's services or push notifications
 * from the device side. Results are checked from the GATT values the aids hold, from the stack's
 * managers, or from what reached the recorder, polling with Until where delivery is asynchronous.
 * Dispose unpairs, so each test starts unpaired.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Acoustic.Droid.ApplicationLayer.Bootstrapper;
using Autofac;
using BluetoothLE.Core.BusinessLayer.AnswerParser;
using BluetoothLE.Core.BusinessLayer.Communication;
using BluetoothLE.Core.BusinessLayer.Configuration;
using BluetoothLE.Core.BusinessLayer.DataStructures;
using BluetoothLE.Core.BusinessLayer.DataStructures.ActiveProgramInfo;
using BluetoothLE.Core.BusinessLayer.DBManager;
using BluetoothLE.Core.BusinessLayer.DeviceAccess;
using BluetoothLE.Core.BusinessLayer.Fb4H;
using BluetoothLE.Core.BusinessLayer.PairingManager;
using BluetoothLE.Droid.ApplicationLayer.Bootstrapper;
using Foundation.Core.BusinessLayer.AnswerParser;
using Foundation.Core.BusinessLayer.Commands;
using Foundation.Core.BusinessLayer.Configuration;
using Foundation.Core.BusinessLayer.DBManager;
using Foundation.Droid.ApplicationLayer.Bootstrapper;
using Plugin.BLE;
using Plugin.BLE.Abstractions.Contracts;
using Xunit;

namespace GalneNix.Tests
{
    public class BluetoothTests : IDisposable
    {
        // The app's side of the stack, as GalneNix implements these callbacks: it records what reaches it.
        class App : IBleConnectionCallback, IBleNotificationCallback, IFb4HNewDataCallback, ARC.Core.IPlayer
        {
            /// <summary>
            /// Callbacks can arrive off the test's thread, so every write here and the reads in Saw
            /// and ActiveProgramInfosSent lock on the list itself.
            /// </summary>
            public readonly List<EnumBleConnectionState> States = new List<EnumBleConnectionState>();
            public readonly List<Tuple<string, object>> Notifications = new List<Tuple<string, object>>();
            public readonly List<Fb4HPackage> Packages = new List<Fb4HPackage>();
            public void ConnectionChanged(EnumBleConnectionState state) { lock (States) States.Add(state); }
            public bool Saw(EnumBleConnectionState state) { lock (States) return States.Contains(state); }
            /// <summary>
            /// The payload is boxed as object so that ActiveProgramInfosSent can later cast it back
            /// to the dictionary type by notification id.
            /// </summary>
            public void NotificationReceived(string uuid, dynamic data) { lock (Notifications) Notifications.Add(Tuple.Create(uuid, (object)data)); }
            public void Fb4HDataUpdated(bool notifyUiAboutListeningEffort) { }
            /// <summary>
            /// Only the overload carrying packages is recorded; the boolean one and PlayTone are
            /// accepted and ignored.
            /// </summary>
            public void Fb4HDataUpdated(List<Fb4HPackage> packages, EnumEarSide earSide) { lock (Packages) Packages.AddRange(packages); }
            public void PlayTone(byte[] tone) { }
        }

        private readonly App _app = new App();
        private readonly IContainer _container;
        private readonly IList<IDevice> _aids;

        /// <summary>
        /// xUnit makes a new instance for each test, so this setup runs once per test.
        /// </summary>
        public BluetoothTests()
        {
            // A fresh GUID folder gives every test its own database and log file, so no stored
            // pairing or program state leaks between tests.
            var folder = Path.Combine(Path.GetTempPath(), "galnenix-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // AppData is static and must be filled in before the container is built and resolved.
            AppData.ApplicationName = EnumApplication.GalneNix;
            AppData.ApplicationPlatform = EnumPlatform.Android;
            AppData.DbPath = Path.Combine(folder, "app.db");
            AppData.LogFilePath = Path.Combine(folder, "app.log");
            var builder = new ContainerBuilder();
            new FoundationBootstrapper().RegisterFoundationClasses(builder);
            new BluetoothLeBootstrapper().RegisterBluetoothLeClasses(builder);
            new AcousticBootstrapper().RegisterAcousticClasses(builder);
            // One instance is registered under all four interfaces, so every callback the stack
            // raises lands in the same recorder.
            builder.RegisterInstance(_app).As<IBleConnectionCallback>().As<IBleNotificationCallback>().As<IFb4HNewDataCallback>().As<ARC.Core.IPlayer>();
            // The built container is also published as AutofacContainer.IoCContainer, so code that
            // resolves through that static sees this test's registrations.
            _container = AutofacContainer.IoCContainer = builder.Build();
            var configuration = _container.Resolve<IFoundationConfigurationManager>();
            configuration.AppBrand = EnumBrand.Brand_Siemens;
            configuration.ActualHiRfState = true;
            // This is the list handed to Pair in the tests that pair.
            _aids = CrossBluetoothLE.Current.Adapter.GetSystemConnectedOrPairedDevices();
        }

        public void Dispose()
        {
            // Wait blocks until unpairing finishes, so the next test's setup never overlaps it.
            _container.Resolve<IBlePairingManager>().Unpair().Wait();
        }

        /// <summary>
        /// Meaningful only after a successful Pair, since it asks PairedHis for the device it holds
        /// for that side.
        /// </summary>
        private IDevice Aid(EnumEarSide side) { return _container.Resolve<PairedHis>().GetHi(side); }

        private async Task<byte[]> Stored(IDevice aid, string service, string characteristic)
        {
            // Reads the characteristic's Value as held, without a new read request, so it shows
            // the last bytes written to or stored on the aid.
            var gatt = await (await aid.GetServiceAsync(Guid.Parse(service))).GetCharacteristicAsync(Guid.Parse(characteristic));
            return gatt.Value;
        }

        // The active program infos the UI was told, in order.
        private Dictionary<EnumEarSide, ActiveProgramInfo>[] ActiveProgramInfosSent()
        {
            // ToArray takes a snapshot under the lock, so callers may enumerate it while new
            // notifications still arrive.
            lock (_app.Notifications) return _app.Notifications.Where(n => n.Item1 == TaltalinHiService.ActiveProgramInfoV6)
                .Select(n => (Dictionary<EnumEarSide, ActiveProgramInfo>)n.Item2).ToArray();
        }

        private static async Task Until(Func<bool> condition)
        {
            // Polls at most 200 times at 25 ms, about five seconds, and returns quietly on
            // timeout; the assertions after it are what fail.
            for (var i = 0; i < 200 && !condition(); i++) await Task.Delay(25);
        }

        [Fact]
        public async Task PairingBothAidsStoresTheirSidesConfigurationAndPrograms()
        {
            Assert.Equal(EnumBlePairingStatus.PairingSuccess, await _container.Resolve<IBlePairingManager>().Pair(_aids));

            var configuration = _container.Resolve<IFoundationConfigurationManager>();
            Assert.Equal(EnumEarSide.Both, configuration.PairedHiSide);
            Assert.Equal(Aid(EnumEarSide.Left).Id.ToString(), configuration.RfAddressLeft);
            Assert.Equal("Taltalin-HI-R", Aid(EnumEarSide.Right).Name);
            Assert.True(configuration.IsAcousticPairingDone);
            Assert.Equal(4, _container.Resolve<IProgramManager>().GetPrograms().Count);
            // Left and right report different levels (80 and 60), so a swapped side would fail.
            Assert.Equal(new Dictionary<EnumEarSide, int> { { EnumEarSide.Left, 80 }, { EnumEarSide.Right, 60 } },
                await _container.Resolve<IBatteryStatusManager>().ReadBatteryStatus());
        }

        [Fact]
        public async Task AVolumeCommandIsWrittenToBothAidsAndRemembered()
        {
            await _container.Resolve<IBlePairingManager>().Pair(_aids);

            // No side is given, so the command goes to both aids, as the loop below checks.
            await _container.Resolve<IBleDeviceAccess>().SendVolumeCommand(5);

            foreach (var side in new[] { EnumEarSide.Left, EnumEarSide.Right })
            {
                Assert.Equal(new byte[] { 0x01, 0x01, 0x00, 0x00, 0x05 },
                    await Stored(Aid(side), BluetoothLE.Core.BusinessLayer.Configuration.Services.TaltalinHi, TaltalinHiService.AdvancedControlCommand));
            }
            var configuration = _container.Resolve<IFoundationConfigurationManager>();
            // The sent volume is also stored on the current program in the database.
            Assert.Equal(5, _container.Resolve<IProgramManager>().GetProgram(configuration.CurrentProgram).VcValueLeft);
        }

        [Fact]
        public async Task AnActiveProgramInfoNotificationWithNewFitBitDataFetchesAndSummarisesTheDay()
        {
            await _container.Resolve<IBlePairingManager>().Pair(_aids);
            var right = Aid(EnumEarSide.Right);

            // Both aids report a change; the right one has new fit-bit data.
            await DeviceSide.Send(Aid(EnumEarSide.Left).Id, Guid.Parse(TaltalinHiService.ActiveProgramInfoV6),
                new byte[] { 0x07, 0x00, 0x0F, 0x00, 0x32, 0x01, 0, 0, 0, 0, 0, 0, 0x0E, 0x10, 0, 0, 0, 0x12, 0, 0 });
            // The right aid's payload differs from the left's in two bytes; the asserts below
            // expect new fit-bit data and the ARC address 0x13 for the right ear only.
            await DeviceSide.Send(right.Id, Guid.Parse(TaltalinHiService.ActiveProgramInfoV6),
                new byte[] { 0x07, 0x00, 0x0F, 0x00, 0x32, 0x09, 0, 0, 0, 0, 0, 0, 0x0E, 0x10, 0, 0, 0, 0x13, 0, 0 });
            // Takes the latest dictionary holding the right ear, or null if none arrived yet, so
            // the wait below needs both the packages and that info.
            Func<Dictionary<EnumEarSide, ActiveProgramInfo>> rightInfo = () => ActiveProgramInfosSent().LastOrDefault(d => d.ContainsKey(EnumEarSide.Right));
            await Until(() => _app.Packages.Count > 0 && rightInfo() != null);

            var info = rightInfo();
            Assert.Equal(0x13, info[EnumEarSide.Right].Arc.ArcAddress);
            Assert.True(info[EnumEarSide.Right].Classifier.Fb4HNewData);
            // Fetched packages all come from the right aid, 15 of them, the last carrying an
            // operation time counter of 3600.
            Assert.Equal(15, _app.Packages.Count);
            Assert.All(_app.Packages, p => Assert.Equal(EnumEarSide.Right, p.Side));
            Assert.Equal(3600, _app.Packages.Last().OperationTimeCounter);
            // The daily summary is waited for on its own, since packages reaching the recorder
            // does not mean the summary is stored yet.
            await Until(() => _container.Resolve<IFb4HDataManager>().GetAllFb4HSummary().Count > 0);
            var today = _container.Resolve<IFb4HDataManager>().GetAllFb4HSummary().Last();
            Assert.Equal(60, today.AveragedB);
            Assert.Equal(75, today.MaximumdB);
        }

        [Fact]
        public async Task TheAidsAnswersReachTheUiAtOnceWhenBothEarsAnswerElseWhenTheWindowCloses()
        {
            await _container.Resolve<IBlePairingManager>().Pair(_aids);
            var access = _container.Resolve<IBleDeviceAccess>();

            // The left aid answers a volume command for its ear, which opens the 2 s window; then the right aid answers
            // its own inside the window and closes it: the UI is told at once. (One ear at a time: the manager is not
            // synchronized, so two answers handled at the same moment can both be taken as the first.)
            var manager = _container.Resolve<IActiveProgramInfoManager>();
            // The reference is kept, so the wait below ends when the manager holds a different
            // left object.
            var left = manager.GetLatestActiveProgramInfo()[EnumEarSide.Left];
            await access.SendVolumeCommand(5, EnumEarSide.Left);
            await Until(() => manager.GetLatestActiveProgramInfo()[EnumEarSide.Left] != left);
            // Timing starts only after the left answer, so it measures the right answer's path
            // alone; 1000 ms is well under the 2 s window.
            var clock = System.Diagnostics.Stopwatch.StartNew();
            await access.SendVolumeCommand(5, EnumEarSide.Right);
            await Until(() => ActiveProgramInfosSent().Length > 0);
            Assert.InRange(clock.ElapsedMilliseconds, 0, 1000);

            // Then only the right aid answers its own volume: when the window closes, the UI gets the awaited left ear's dictionary.
            await access.SendVolumeCommand(6, EnumEarSide.Right);
            // This second notification comes only when the window closes, about 2 s on, inside
            // Until's five-second bound.
            await Until(() => ActiveProgramInfosSent().Length > 1);
            Assert.Equal(new[] { EnumEarSide.Left }, ActiveProgramInfosSent().Last().Keys);

            // With no window open, both aids report a change made on them: the right ear's dictionary holds the right ear only.
            await DeviceSide.Send(Aid(EnumEarSide.Left).Id, Guid.Parse(TaltalinHiService.ActiveProgramInfoV6),
                new byte[] { 0x07, 0x00, 0x0F, 0x00, 0x32, 0x01, 0, 0, 0, 0, 0, 0, 0x0E, 0x10, 0, 0, 0, 0x12, 0, 0 });
            await DeviceSide.Send(Aid(EnumEarSide.Right).Id, Guid.Parse(TaltalinHiService.ActiveProgramInfoV6),
                new byte[] { 0x07, 0x00, 0x0F, 0x00, 0x32, 0x01, 0, 0, 0, 0, 0, 0, 0x0E, 0x10, 0, 0, 0, 0x13, 0, 0 });
            // Checked right after the two sends, with no polling.
            Assert.Equal(new[] { EnumEarSide.Right }, ActiveProgramInfosSent().Last().Keys);
        }

        [Fact]
        public void TheDaysOfAWeekAcrossTheNewYearMakeOneWeekOfVoiceActivity()
        {
            // Works on summaries alone, so no pairing is needed.
            var utils = _container.Resolve<Fb4HUtils>();
            // Dates go in as MMddyyyy and weeks come out as their dd.MM.yyyy start; the current
            // week is filtered out, since it depends on today.
            Func<string[], string[]> weeks = days => utils.GetVoiceActivityWeeks(days.Select(d => new Fb4HSummary { Date = d }).ToList())
                .Where(w => !w.IsCurrentWeek).Select(w => w.FromDate).ToArray();

            // 30 December 2024 is a Monday and 2 January 2025 falls in the same week, so one week
            // results despite the year change; 28 December 2020 to 1 January 2021 works the same
            // way.
            Assert.Equal(new[] { "30.12.2024" }, weeks(new[] { "12302024", "01022025" }));
            Assert.Equal(new[] { "28.12.2020" }, weeks(new[] { "12282020", "01012021" }));
            // Days a year apart give two separate weeks, each starting on its own Monday.
            Assert.Equal(new[] { "30.12.2024", "29.12.2025" }, weeks(new[] { "12302024", "12292025" }));
        }

        [Fact]
        public async Task ADroppedAidIsConnectedAgain()
        {
            await _container.Resolve<IBlePairingManager>().Pair(_aids);
            var left = Aid(EnumEarSide.Left);

            // True means the device side dropped the link; the stack is then expected to connect
            // again by itself.
            Assert.True(DeviceSide.LoseConnection(left.Id));
            await Until(() => _app.Saw(EnumBleConnectionState.OnHiReConnected));

            Assert.True(_app.Saw(EnumBleConnectionState.OnHiReConnected));
            // Besides the callback, the adapter itself must list the aid as connected again.
            Assert.Contains(left, CrossBluetoothLE.Current.Adapter.ConnectedDevices);
        }

        [Fact]
        public async Task TheFourBandsArePackedAsGainStepsTwoToAByte()
        {
            await _container.Resolve<IBlePairingManager>().Pair(_aids);

            await _container.Resolve<IBleDeviceAccess>().SendFourBandEqualizerCommand(new Dictionary<EnumFourBandEqualizer, int>
                { { EnumFourBandEqualizer.Band1, 0 }, { EnumFourBandEqualizer.Band2, -20 }, { EnumFourBandEqualizer.Band3, 3 }, { EnumFourBandEqualizer.Band4, 9 } }, EnumEarSide.Left);

            // Only the left aid is asked, and the left aid's control characteristic must hold
            // exactly these five bytes.
            Assert.Equal(new byte[] { 0x02, 0x02, 0x00, 0x75, 0x04 },
                await Stored(Aid(EnumEarSide.Left), BluetoothLE.Core.BusinessLayer.Configuration.Services.TaltalinHi, TaltalinHiService.AdvancedControlCommand));
        }

        [Fact]
        public void AidsOfAnotherBrandOrFittingAreNotMerged()
        {
            // The processor is chosen by the version string "6.1"; merging here needs neither
            // pairing nor aids.
            var processor = _container.Resolve<BluetoothLE.Core.BusinessLayer.DataFetchingService.ConfigRegisterParserFactory>().GetConfigFileProcessor("6.1");
            Foundation.Core.BusinessLayer.DataStructures.ConfigFile merged;

            // Brand codes 1 and 2 differ, so the merge is refused with BrandMismatch; the merged
            // output is not checked.
            Assert.Equal(BluetoothLE.Core.BusinessLayer.DataFetchingService.EnumConfigFileMergeStatus.BrandMismatch, processor.MergeConfigFiles(
                new Dictionary<EnumEarSide, Foundation.Core.BusinessLayer.DataStructures.ConfigFile>
                { { EnumEarSide.Left, new Foundation.Core.BusinessLayer.DataStructures.ConfigFile { BrandCode = 1 } }, { EnumEarSide.Right, new Foundation.Core.BusinessLayer.DataStructures.ConfigFile { BrandCode = 2 } } }, out merged));
            // An empty dictionary gives NoConfigFile rather than an exception.
            Assert.Equal(BluetoothLE.Core.BusinessLayer.DataFetchingService.EnumConfigFileMergeStatus.NoConfigFile,
                processor.MergeConfigFiles(new Dictionary<EnumEarSide, Foundation.Core.BusinessLayer.DataStructures.ConfigFile>(), out merged));
        }

        [Fact]
        public void TheParserRefusesAnUnknownEarAndReadsTheChecksum()
        {
            var parser = _container.Resolve<IBleAnswerParser>();

            // The first byte is the high one: 0x1A and 0x2B read as 0x1A2B.
            Assert.Equal(0x1A2B, (int)parser.Parse(TaltalinHiService.ConfigurationCheck, new byte[] { 0x1A, 0x2B }));
            Assert.Equal((int)EnumEarSide.Right, (int)parser.Parse(TaltalinHiService.Ear, new byte[] { 1 }));
            // A byte with no matching ear makes the parser throw AnswerParserException instead of
            // returning a value.
            Assert.Throws<AnswerParserException>(() => (int)parser.Parse(TaltalinHiService.Ear, new byte[] { 7 }));
        }
    }
}
