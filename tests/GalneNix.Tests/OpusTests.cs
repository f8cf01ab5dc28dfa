/*
 * Runs the Opus encoder and decoder on a generated 440 Hz stereo tone to check decoding, loss
 * concealment and recovery, the switch to forward error correction, and bitrate caps. Sine makes
 * one 20 ms frame of 16-bit samples, and Packets feeds successive frames to an encoder and
 * collects its packetized output. The tests then feed packets, SDP media descriptions or report
 * control frames back in and read the codec's state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FM.IceLink;
using Xunit;
using OpusDecoder = FM.IceLink.Opus.Decoder;
using OpusEncoder = FM.IceLink.Opus.Encoder;

namespace GalneNix.Tests
{
    public class OpusTests
    {
        private static AudioFrame Sine(int index)
        {
            // 960 samples at 48000 Hz are 20 ms, the duration given to AudioFrame; 960 × 2
            // channels × 2 bytes gives a 3840-byte buffer.
            const int rate = 48000, channels = 2, samples = 960;
            var data = DataBuffer.Wrap(new byte[samples * channels * 2]);
            for (var i = 0; i < samples; i++)
            {
                // The sample index continues from index × 960, so successive frames carry one
                // unbroken wave; the same value goes to both channels at byte offset (i × channels
                // + c) × 2.
                var value = (short)(8000 * Math.Sin(2 * Math.PI * 440 * (index * samples + i) / rate));
                for (var c = 0; c < channels; c++) data.Write16(value, (i * channels + c) * 2);
            }
            return new AudioFrame(20, new AudioBuffer(data, new FM.IceLink.Pcm.Format(rate, channels)));
        }

        private static List<AudioBuffer> Packets(OpusEncoder encoder, int count)
        {
            var packets = new List<AudioBuffer>();
            // Subscribed before any frame goes in, so every raised frame is caught, keeping its
            // packetized buffer.
            encoder.OnRaiseFrame += f => packets.Add(f.Buffers.First(b => b.Format.IsPacketized));
            for (var i = 0; i < count; i++) encoder.ProcessFrame(Sine(i));
            return packets;
        }

        [Fact]
        public void ACallsVoiceSurvivesTheCodecAndLostPacketsAreConcealedOrRecovered()
        {
            var packets = Packets(new OpusEncoder(), 5);
            var decoder = new OpusDecoder();
            var decoded = new List<AudioBuffer>();
            decoder.OnRaiseFrame += f => decoded.Add(f.Buffers.Last(b => !b.Format.IsPacketized));

            // Packets 2 and 3 are dropped; five frames still come out, each 3840 bytes of PCM.
            foreach (var i in new[] { 0, 1, 4 }) decoder.ProcessFrame(new AudioFrame(20, packets[i]));

            Assert.Equal(5, decoded.Count);
            Assert.All(decoded, b => Assert.Equal(3840, b.DataBuffer.Length));
            // Frame 2 is concealed, frame 3 is rebuilt from the FEC data carried in packet 4, and
            // frame 4 decodes normally.
            Assert.True(decoded[2].GeneratedByPlc);
            Assert.True(decoded[3].RecoveredByFec);
            Assert.False(decoded[4].GeneratedByPlc || decoded[4].RecoveredByFec);
        }

        [Fact]
        public void ForwardErrorCorrectionStartsOnlyWhenTheRemoteDecodesItAndLossStaysHigh()
        {
            var report = new MediaControlFrame[] { new ReportControlFrame(new ReportBlock(0.1)) };
            // The {0} placeholder fills useinbandfec, which tells whether the remote side decodes
            // in-band FEC.
            var sdp = "m=audio 9 UDP/TLS/RTP/SAVPF 111\r\na=rtpmap:111 opus/48000/2\r\na=fmtp:111 useinbandfec={0}\r\na=ptime:20\r\n";
            Func<int, OpusEncoder> encoderFor = fec =>
            {
                var encoder = new OpusEncoder();
                encoder.ProcessFrame(Sine(0));
                encoder.ProcessSdpMediaDescription(FM.IceLink.Sdp.MediaDescription.Parse(string.Format(sdp, fec)), true, false);
                return encoder;
            };
            var decodesFec = encoderFor(1);
            var cannot = encoderFor(0);

            // One report leaves FEC off; after three more, the encoder whose remote accepts FEC
            // turns it on and the other does not.
            decodesFec.ProcessControlFrames(report);
            Assert.False(decodesFec.CodecConfig.ForwardErrorCorrection);
            for (var i = 0; i < 3; i++)
            {
                decodesFec.ProcessControlFrames(report);
                cannot.ProcessControlFrames(report);
            }
            Assert.True(decodesFec.CodecConfig.ForwardErrorCorrection);
            Assert.False(cannot.CodecConfig.ForwardErrorCorrection);
        }

        [Fact]
        public void TheBitrateFollowsTheLowerOfTheUsersAndTheLinksCap()
        {
            var encoder = new OpusEncoder();
            // With the user cap at 16 the bitrate is 16 after a frame; lowering the cap to 10
            // brings it to 10 on the next frame.
            encoder.MaxOutputBitrate = 16;
            encoder.ProcessFrame(Sine(0));
            Assert.Equal(16, encoder.Bitrate);

            encoder.MaxOutputBitrate = 10;
            encoder.ProcessFrame(Sine(1));
            Assert.Equal(10, encoder.Bitrate);

            // Setting Bitrate directly also lowers MaxOutputBitrate to match.
            encoder.Bitrate = 8;
            Assert.Equal(8, encoder.MaxOutputBitrate);
        }
    }
}
