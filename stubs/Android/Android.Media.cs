// Stand-in for Mono.Android's Android.Media: AudioManager (stream volumes in memory; a change is announced to the
// content observers of the system settings), AudioTrack (plays nothing, but reports its end marker after the tone's
// real duration), Ringtone/RingtoneManager, and the MediaPlayer listener interfaces. Playing is recorded in ActivityHost.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;

namespace Android.Media
{
    public sealed class AudioManager : Java.Lang.Object
    {
        private readonly Dictionary<Stream, int> _volume = new Dictionary<Stream, int> { { Stream.Ring, 5 }, { Stream.Music, 8 } };

        internal AudioManager()
        {
        }

        public bool BluetoothA2dpOn { get; set; }

        public bool WiredHeadsetOn { get; set; }

        /// <summary>
        /// The maximums and starting volumes are fixed here, whereas a device reports its own.
        /// </summary>
        public int GetStreamMaxVolume(Stream streamType) => streamType == Stream.Music ? 15 : 7;

        public int GetStreamVolume(Stream streamType)
        {
            lock (_volume)
            {
                return _volume.TryGetValue(streamType, out var index) ? index : 5;
            }
        }

        /// <summary>
        /// The flags are ignored, so no volume UI is shown.
        /// </summary>
        public void SetStreamVolume(Stream streamType, int index, VolumeNotificationFlags flags)
        {
            var max = GetStreamMaxVolume(streamType);
            index = Math.Max(0, Math.Min(max, index));
            lock (_volume)
            {
                _volume[streamType] = index;
            }
            ActivityHost.Record(new PlatformCall(CallKind.SetStreamVolume, null) { Text = streamType + " " + index + "/" + max });
            ContentResolver.Instance.NotifyChange(Android.Net.Uri.Parse("content://settings/system/volume_" + streamType.ToString().ToLowerInvariant() + "_speaker"));
        }
    }

    public class AudioTrack : Java.Lang.Object
    {
        private readonly int _sampleRate;
        private int _marker;
        private int _written;
        private bool _released;

        public AudioTrack(Stream streamType, int sampleRateInHz, ChannelConfiguration channelConfig, Encoding audioFormat, int bufferSizeInBytes, AudioTrackMode mode)
        {
            _sampleRate = sampleRateInHz;
            State = sampleRateInHz > 0 && bufferSizeInBytes > 0 ? AudioTrackState.Initialized : AudioTrackState.Uninitialized;
        }

        // Raised on a worker thread once playback reaches the marker position (in frames).
        public event EventHandler MarkerReached;

        public AudioTrackState State { get; private set; }

        /// <summary>
        /// Nothing is heard; MarkerReached comes on a thread-pool thread after marker/sampleRate
        /// seconds (8000 frames at 16000 Hz: 0.5 s), while Android delivers it on the thread that
        /// created the track.
        /// </summary>
        public void Play()
        {
            ActivityHost.Record(new PlatformCall(CallKind.PlayAudioTrack, null) { Text = _written + " bytes at " + _sampleRate + " Hz" });
            if (_marker <= 0 || _sampleRate <= 0)
            {
                return;
            }
            var delay = TimeSpan.FromSeconds((double)_marker / _sampleRate);
            Task.Delay(delay).ContinueWith(_ =>
            {
                if (!_released)
                {
                    MarkerReached?.Invoke(this, EventArgs.Empty);
                }
            }, TaskScheduler.Default);
        }

        public void Release()
        {
            _released = true;
            State = AudioTrackState.Uninitialized;
        }

        public void SetNotificationMarkerPosition(int markerInFrames)
        {
            _marker = markerInFrames;
        }

        /// <summary>
        /// Write only counts bytes and still accepts them after Release, where Android's write
        /// returns an error code.
        /// </summary>
        public int Write(byte[] audioData, int offsetInBytes, int sizeInBytes)
        {
            _written += sizeInBytes;
            return sizeInBytes;
        }
    }

    public enum AudioTrackMode
    {
        Static = 0,
    }

    public enum AudioTrackState
    {
        Uninitialized = 0,
        Initialized = 1,
    }

    public enum ChannelConfiguration
    {
        Mono = 2,
    }

    public enum Encoding
    {
        Pcm16bit = 2,
    }

    public enum MediaError
    {
    }

    public class MediaPlayer : Java.Lang.Object
    {
        internal MediaPlayer()
        {
        }

        public interface IOnCompletionListener
        {
            void OnCompletion(MediaPlayer mp);
        }

        public interface IOnErrorListener
        {
            bool OnError(MediaPlayer mp, MediaError what, int extra);
        }
    }

    public class Ringtone : Java.Lang.Object
    {
        private readonly Android.Net.Uri _uri;

        internal Ringtone(Android.Net.Uri uri)
        {
            _uri = uri;
        }

        public void Play()
        {
            ActivityHost.Record(new PlatformCall(CallKind.PlayRingtone, null) { Text = _uri?.ToString() });
        }

        public void Stop()
        {
            ActivityHost.Record(new PlatformCall(CallKind.StopRingtone, null) { Text = _uri?.ToString() });
        }
    }

    public sealed class RingtoneManager : Java.Lang.Object
    {
        private RingtoneManager()
        {
        }

        public static Android.Net.Uri GetDefaultUri(RingtoneType type) => Android.Net.Uri.Parse("content://settings/system/" + type.ToString().ToLowerInvariant());

        public static Ringtone GetRingtone(Context context, Android.Net.Uri uri) => new Ringtone(uri);
    }

    public enum RingtoneType
    {
        Ringtone = 1,
    }

    public enum Stream
    {
        Ring = 2,
        Music = 3,
    }

    [Flags]
    public enum VolumeNotificationFlags
    {
        ShowUi = 1,
    }
}
