/*
 * Starts the foundation and acoustic layers in an Autofac container over files in a temporary
 * folder, then checks what they store, log and send. Start registers both layers and a recording
 * speaker, builds the container into AutofacContainer.IoCContainer, then initializes settings,
 * database, managers and logger in that order. Calling Start again within one test rebuilds
 * everything over the same log and database files, which is how a relaunch of the app is
 * simulated. The acoustic test reads the played tones back from the recording speaker.
 */
using System;
using System.IO;
using System.Threading;
using System.Collections.Generic;
using Acoustic.Core.BusinessLayer.DeviceAccess;
using Acoustic.Droid.ApplicationLayer.Bootstrapper;
using Autofac;
using Foundation.Core.BusinessLayer.CommandProcessor;
using Foundation.Core.BusinessLayer.Commands;
using Foundation.Core.BusinessLayer.Configuration;
using Foundation.Core.BusinessLayer.DataStructures;
using Foundation.Core.BusinessLayer.DBManager;
using Foundation.Core.BusinessLayer.Logger;
using Foundation.Core.BusinessLayer.Manager;
using Foundation.Core.BusinessLayer.Utilities;
using ITimer = Foundation.Core.BusinessLayer.Utilities.ITimer;
using Foundation.Droid.ApplicationLayer.Bootstrapper;
using Xunit;

namespace GalneNix.Tests
{
    public class FoundationTests
    {
        /// <summary>
        /// xUnit makes a new class instance for each test, so each test gets a fresh GUID-named
        /// folder with nothing stored in it.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "galnenix-tests", Guid.NewGuid().ToString("N"));

        // The phone's speaker, as the platform hands it in: records each tone it is told to play.
        class Speaker : ARC.Core.IPlayer
        {
            /// <summary>
            /// Appended to under a lock so concurrent PlayTone calls cannot corrupt the list.
            /// </summary>
            public readonly List<byte[]> Tones = new List<byte[]>();
            public void PlayTone(byte[] tone) { lock (Tones) Tones.Add(tone); }
        }

        /// <summary>
        /// One speaker per test instance, so tone counts add up across every Start within that
        /// test.
        /// </summary>
        private readonly Speaker _speaker = new Speaker();

        // Starts the foundation and acoustic layers as AppSetup does: register, build, then initialize.
        private IContainer Start()
        {
            // The folder must exist before the log and database files are created inside it.
            Directory.CreateDirectory(_folder);
            var bootstrapper = new FoundationBootstrapper();
            var builder = new ContainerBuilder();
            bootstrapper.RegisterFoundationClasses(builder);
            new AcousticBootstrapper().RegisterAcousticClasses(builder);
            // Registered as an instance, so every resolve of the player yields this recorder.
            builder.RegisterInstance<ARC.Core.IPlayer>(_speaker);
            // The static container is replaced on each Start; the initializers below run only
            // after this assignment.
            AutofacContainer.IoCContainer = builder.Build();
            bootstrapper.InitializeFoundationLayer(EnumApplication.GalneNix, EnumBrand.Belverio, false, Path.Combine(_folder, "app.log"));
            bootstrapper.InitializeFoundationDatabase(null, Path.Combine(_folder, "app.db"));
            bootstrapper.InitializeFoundationManagers();
            bootstrapper.InitializeLogger();
            return AutofacContainer.IoCContainer;
        }

        [Fact]
        public void ConfigurationProgramsAndPairingIdsSurviveARestart()
        {
            var first = Start();
            var configuration = first.Resolve<IFoundationConfigurationManager>();
            configuration.AppMode = EnumAppMode.RfMode;
            configuration.PairedHiSide = EnumEarSide.Both;
            configuration.RfAddressLeft = "left-id";
            configuration.AcousticAddressRight = 42;
            first.Resolve<IProgramManager>().SaveProgram(new Program { ProgramID = 2, Name = "Music", VcValueLeft = 9 });
            first.Resolve<ISharedPairingChannel>().SavePairingId(17, EnumEarSide.Left);

            // A second Start over the same folder acts as a relaunch; the values below are read
            // back through the new container.
            var second = Start();
            var restored = second.Resolve<IFoundationConfigurationManager>();

            Assert.Equal(EnumAppMode.RfMode, restored.AppMode);
            Assert.Equal(EnumEarSide.Both, restored.PairedHiSide);
            Assert.Equal("left-id", restored.RfAddressLeft);
            Assert.Equal(42, restored.AcousticAddressRight);
            // The brand is not set above; it comes back as the one Start passes to
            // InitializeFoundationLayer.
            Assert.Equal(EnumBrand.Belverio, restored.AppBrand);
            Assert.Equal(9, second.Resolve<IProgramManager>().GetProgram(2).VcValueLeft);
            Assert.Equal(17, second.Resolve<ISharedPairingChannel>().GetPairingId(EnumEarSide.Left));
        }

        [Fact]
        public void TheLoggerWritesItsFileAndClearsIt()
        {
            var logger = Start().Resolve<ILogger>();

            // File is expected to reach the file log as "tag: message"; Log is expected not to
            // reach it.
            logger.File("Pairing", "left found");
            logger.Log("Pairing", "debug only");

            var logs = logger.FileLog.GetFileLogs();
            Assert.Contains("Pairing: left found", logs);
            Assert.DoesNotContain("debug only", logs);
            // ClearFileLogs reports success and leaves the file log reading as an empty string.
            Assert.True(logger.FileLog.ClearFileLogs());
            Assert.Equal(string.Empty, logger.FileLog.GetFileLogs());
        }

        [Fact]
        public void APairingIdCountsAsChangedOnlyAgainstAStoredOtherId()
        {
            var channel = Start().Resolve<ISharedPairingChannel>();

            // With no stored id, the side has none and no id counts as changed.
            Assert.False(channel.IsPairingIdExists(EnumEarSide.Right));
            Assert.False(channel.IsPairingIdChanged(5, EnumEarSide.Right));
            channel.SavePairingId(5, EnumEarSide.RIGHT);
            // Once 5 is stored, only a different id, here 6, counts as changed.
            Assert.False(channel.IsPairingIdChanged(5, EnumEarSide.Right));
            Assert.True(channel.IsPairingIdChanged(6, EnumEarSide.Right));
        }

        [Fact]
        public void SavingAProgramReplacesTheOneWithItsNumber()
        {
            var programs = Start().Resolve<IProgramManager>();

            // Saved out of order and ID 1 twice: the list comes back as 0 then 1, one entry per
            // ID, program 1 holds the later ScValue 4, and an unknown ID gives null.
            programs.SaveProgram(new Program { ProgramID = 1, ScValue = 3 });
            programs.SaveProgram(new Program { ProgramID = 0 });
            programs.SaveProgram(new Program { ProgramID = 1, ScValue = 4 });

            Assert.Equal(new[] { 0, 1 }, programs.GetPrograms().ConvertAll(p => p.ProgramID));
            Assert.Equal(4, programs.GetProgram(1).ScValue);
            Assert.Null(programs.GetProgram(7));
        }

        [Fact]
        public void ATimerFiresOnceAndAStoppedOneNever()
        {
            var container = Start();
            var timer = container.Resolve<ITimer>();
            // Each resolve yields a new timer, so this one is not shared.
            Assert.NotSame(timer, container.Resolve<ITimer>());
            var fired = 0;
            var done = new ManualResetEventSlim();

            // A 20 ms one-shot; the wait allows 2 s for it, and the 100 ms sleep gives a second
            // firing time to show before the count is checked.
            timer.StartTimer(20, () => { Interlocked.Increment(ref fired); done.Set(); });
            Assert.True(timer.IsTimerRunning());
            Assert.True(done.Wait(2000));
            Thread.Sleep(100);
            Assert.Equal(1, fired);
            Assert.False(timer.IsTimerRunning());

            // Stopped right after a 50 ms start; after 150 ms the count is still 1.
            timer.StartTimer(50, () => Interlocked.Increment(ref fired));
            timer.StopTimer();
            Thread.Sleep(150);
            Assert.Equal(1, fired);
        }

        [Fact]
        public void AnAcousticCommandPlaysOneToneForEachPairedAddressAndStopsAtTheVolumeLimit()
        {
            var container = Start();
            var configuration = container.Resolve<IFoundationConfigurationManager>();
            // An address is set for each side, so both sides have a target.
            configuration.AcousticAddressLeft = 3;
            configuration.AcousticAddressRight = 4;
            var acoustic = container.Resolve<IAcousticDeviceAccess>();

            // Both sides: one tone per address, two in all.
            Assert.Equal(CommandProcessingStatus.ProcessSucessfull, acoustic.SendVolumeCommand(5, EnumEarSide.Both));
            Assert.Equal(2, _speaker.Tones.Count);
            Assert.True(_speaker.Tones[0].Length > 0);

            // The left side alone adds one tone, making three.
            Assert.Equal(CommandProcessingStatus.ProcessSucessfull, acoustic.SendVolumeCommand(5, EnumEarSide.Left));
            Assert.Equal(3, _speaker.Tones.Count);
            // Volume 99 on the left is expected to be refused at the limit, and cluster 9 is
            // expected to fail to queue.
            Assert.Equal(CommandProcessingStatus.MaximumVolumeReached, acoustic.SendVolumeCommand(99, EnumEarSide.Left));
            Assert.Equal(CommandProcessingStatus.QueueCommandFailed, acoustic.SendClusterCommand(9, EnumEarSide.Left));
        }

        [Theory]
        [InlineData(15, 7)]
        [InlineData(3, 11)]
        public void SoundBalanceTurnsIntoTheHearingAidsSignedNibbleAndBack(int slider, byte device)
        {
            var utils = new CommandUtils();
            // Each row pairs a slider position with the device byte: 15 must give 7 and 3 must
            // give 11, and each byte must convert back to its slider value.
            Assert.Equal(device, utils.GetSoundBalanceValue(slider, new Program()));
            Assert.Equal(slider, utils.GetSoundBalanceSliderValue(device, 0));
        }
    }
}
