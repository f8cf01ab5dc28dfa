using System;
using Android.Media;
using ARC.Core;
using Common.Core;

namespace ARC.Droid
{
    /// <summary>
    /// Process-wide tone player; the constructor is private, so code outside this class only
    /// reaches it through Instance.
    /// </summary>
    public sealed class Player : IPlayer
    {
        /// <summary>
        /// Counters and lock are static, so they tally every track played through this class.
        /// </summary>
        private static object thisLock = new Object();
        private static int playCount = 0;
        private static int releaseCount = 0;

        public delegate void TonePlayedHandler();

        public delegate void WidgetTonePlayedHandler();

        private AudioTrack at;

        private static Player _instance;

        /// <summary>
        /// raised when a tone has finished playing
        /// </summary>
        public static event TonePlayedHandler TonePlayed;

        public static event WidgetTonePlayedHandler WidgetTonePlayed;

        /// <summary>
        /// returns the status whether a tone is currently playing on the device or not
        /// </summary>
        public static bool IsPlaying { get; private set; }

        private Player()
        {
        }

        /// <summary>
        /// removes any handler associated with TonePlayed events
        /// </summary>
        public static void ClearTonePlayerHandlers()
        {
            Player.TonePlayed = null;
        }

        /// <summary>
        /// Singleton instance of device specific IPlayer implementation
        /// </summary>
        public static Player Instance
        {
            // Lazily creates the instance without locking, so two threads entering at once could
            // each build one.
            get { return _instance ?? (_instance = new Player()); }
        }

        /// <summary>
        /// plays a byte[] tone using android AudioTrack
        /// </summary>
        /// <param name="tone"></param>
        public void PlayTone(byte[] tone)
        {
            try
            {
                // A new AudioTrack is built for every tone; a previous track is only released by
                // its own marker callback.
                at = new AudioTrack(
                    //selects a media type for which the audio manager applies routing and volume control rules for
                    Stream.Music,
                    //sampling rate of the generated tones
                    ToneGenerationParameters.Instance.SampleRate,
                    /* channels, either ChannelOut.Mono, or ChannelOut.Stereo (deprecated) .
                          * Indicates that the track gets written either one channel data, or
                          * an interleaved stereo data */
                    ChannelConfiguration.Mono,
                    //bit resolution, audio encoding of the track formet, either Encoding.PCM8bit, or Encoding.PCM16bit
                    Android.Media.Encoding.Pcm16bit,
                    //Adapt the buffer size according to the tone length
                    tone.Length,
                    //Track mode can be either Static or Streaming, always Static here
                    AudioTrackMode.Static);

                //Set the position of the notification marker at half the size of the track buffer
                at.SetNotificationMarkerPosition(tone.Length / 2);
                var track = at;

                //event handler for notification about the end of the play, releasing player and device
                at.MarkerReached += (sender, e) =>
                { track.Release(); SetPlaying(false); releaseCount++;
                    // Both events are raised after the track is released and IsPlaying is cleared,
                    // so handlers see the player as idle.
                    if (TonePlayed != null)
                        TonePlayed();
                    if (WidgetTonePlayed != null)
                        WidgetTonePlayed();
                };

                // In static mode the whole tone must be written before Play is called.
                at.Write(tone, 0, tone.Length); //writes the tone in the track

                // playback is only possible if track intialized, so only then start playback
                if (at.State != AudioTrackState.Uninitialized)
                {
                    // If the track stays uninitialized, nothing plays, IsPlaying stays false and
                    // no marker fires, so TonePlayed is never raised for that tone.
                    at.Play();
                    SetPlaying(true);
                    playCount++;
                }

                // play minus release gives the number of tracks not yet released, for example 5
                // played and 4 released leaves 1 outstanding.
                System.Console.WriteLine("play : " + playCount + " - release : " + releaseCount);

            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Writes to IsPlaying go through the lock because the marker callback can run on a thread
        /// other than the one that called PlayTone.
        /// </summary>
        private void SetPlaying(bool isPlaying)
        {
            lock (thisLock)
            {
                IsPlaying = isPlaying;
            }
        }

    }
}
