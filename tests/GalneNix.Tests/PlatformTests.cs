/*
 * Checks the speaker-status service, the shared pairing-channel file reader and the
 * communication-mode checks without a device. PhoneSpeaker plays the platform: it keeps the
 * handler the service registers, returns a fixed initial status and later raises changes through
 * that handler. The pairing test points Android's external storage root at a temporary folder and
 * writes the shared file there before reading it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TeleCare.Hi.Core.Services;
using TeleCare.Hi.Core.Types;
using TeleCare.Hi.Droid.Services;
using TeleCare.Hi.Services;
using Telravio.Mobile.Audio.Builder;
using Telravio.Mobile.Audio.Models;
using Telravio.Mobile.Audio.Services;
using Telravio.Mobile.Audio.Types;
using Xunit;

namespace GalneNix.Tests
{
    public class PlatformTests
    {
        // The phone's side of speaker changes, as the platform head hands them in.
        class PhoneSpeaker : IPlatformSpeakerStatusNotifier
        {
            /// <summary>
            /// Only the last handler registered is kept, and Raise calls it directly.
            /// </summary>
            public EventHandler<SpeakerStatus> Handler;
            public SpeakerStatus RegisterForSpeakerStatusChanged(EventHandler<SpeakerStatus> handler)
            {
                Handler = handler;
                // The initial status: headphones plugged in at volume 0.4.
                return new SpeakerStatusBuilder().WithStatusChange(SpeakerStatusChange.HeadphonePluggedIn)
                    .WithVolume(new VolumeBuilder().WithValue(0.4).Build()).Build();
            }
            public void Raise(SpeakerStatusChange change, double volume)
            {
                Handler(this, new SpeakerStatusBuilder().WithStatusChange(change).WithVolume(new VolumeBuilder().WithValue(volume).Build()).Build());
            }
        }

        [Fact]
        public void SpeakerChangesReachASubscriberOnceAndNoneIsDropped()
        {
            var phone = new PhoneSpeaker();
            var service = new SpeakerStatusNotifierService(phone);
            var seen = new List<SpeakerStatus>();
            EventHandler<SpeakerStatus> handler = (s, status) => seen.Add(status);

            // The same handler is registered twice, yet each change reaches it once; the change
            // None is not passed on, so only Volume and HeadphonePluggedOut arrive.
            var initial = service.RegisterForSpeakerStatusChanged(handler);
            service.RegisterForSpeakerStatusChanged(handler);
            phone.Raise(SpeakerStatusChange.Volume, 0.7);
            phone.Raise(SpeakerStatusChange.None, 0.1);
            phone.Raise(SpeakerStatusChange.HeadphonePluggedOut, 0.7);

            Assert.Equal(SpeakerStatusChange.HeadphonePluggedIn, initial.StatusChange);
            Assert.Equal(0.4, initial.Volume.Value);
            Assert.Equal(new[] { SpeakerStatusChange.Volume, SpeakerStatusChange.HeadphonePluggedOut }, seen.ConvertAll(s => s.StatusChange));
            Assert.Equal(0.7, seen[0].Volume.Value);
        }

        [Fact]
        public void TheSharedPairingChannelIsReadPastALineWithoutAValue()
        {
            var root = Android.OS.Environment.ExternalStorageRoot;
            // The root is static, so it is swapped for a unique temporary folder and restored in
            // finally for the tests that follow.
            Android.OS.Environment.ExternalStorageRoot = Path.Combine(Path.GetTempPath(), "galnenix-tests", Guid.NewGuid().ToString("N"));
            try
            {
                var folder = Directory.CreateDirectory(Path.Combine(Android.OS.Environment.ExternalStorageRoot, SharedPairingChannel.SHARED_FOLDER_NAME));
                // The first line has no '=' value; reading must skip it and find 17 on the next
                // line.
                File.WriteAllText(Path.Combine(folder.FullName, SharedPairingChannel.SHARED_FILE_NAME), "garbage\nSiemens=17\n");
                // As the head's container makes it.
                ISharedPairingChannel channel = new SharedPairingChannel();
                Assert.Equal(17, channel.GetPairingChannelID());
            }
            finally
            {
                Android.OS.Environment.ExternalStorageRoot = root;
            }
        }

        [Theory]
        [InlineData(HiCommunicationMode.BluetoothLe, true)]
        [InlineData(HiCommunicationMode.AccusticCommandsBluetoothDataLogging, true)]
        [InlineData(HiCommunicationMode.Accustic, false)]
        [InlineData(HiCommunicationMode.None, false)]
        public void BluetoothPairingIsAvailableOnlyInTheBluetoothModes(HiCommunicationMode mode, bool available)
        {
            // PairingFailed is set in every case, so no mode reports acoustic pairing; only the
            // two Bluetooth modes allow Bluetooth pairing.
            IHiConfigurationInfoService info = new HiConfigurationInfoService { HiCommunicationMode = mode, HiAccusticState = HiAccusticState.PairingFailed };
            Assert.Equal(available, info.IsBluetoothPairingAvailable());
            Assert.False(info.IsAccusticallyPaired());
        }
    }
}
