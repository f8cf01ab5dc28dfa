using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ARC.Core
{
    /// <summary>
    /// The command codes of each stepped feature, in level order, so that list[level] is the code for that level.
    /// The whole code table:
    ///   0-16    volume levels 0..16 (0..15 on the plain scale, 16 the top of the scale with mute)
    ///   17-22   programs 0..5
    ///   23-38   tinnitus volume levels 0..15
    ///   39-54   sound balance -8..+7 (list index = balance + 8)
    ///   55-65   iZoom levels 0..10
    ///   71-75   SLNF (CommandSLNF)
    ///   90-91   receiver mute and unmute (CommandReceiverMute)
    ///   100-131 four-band equalizer, 8 gains a band (CommandEqualizerBand1..4)
    /// </summary>
    public static class CommandEnumList
    {
        private static readonly ReadOnlyCollection<byte> VolumeLevels = Codes(0, 17);
        private static readonly ReadOnlyCollection<byte> Programs = Codes(17, 6);
        private static readonly ReadOnlyCollection<byte> TinnitusVolumeLevels = Codes(23, 16);
        private static readonly ReadOnlyCollection<byte> SoundBalanceLevels = Codes(39, 16);
        private static readonly ReadOnlyCollection<byte> IZoomLevels = Codes(55, 11);

        public static IList<byte> GetVolumeLevelCommandEnumList()
        {
            return VolumeLevels;
        }

        public static IList<byte> GetProgramCommandEnumList()
        {
            return Programs;
        }

        public static IList<byte> GetTinnitusVolumeLevelCommandEnumList()
        {
            return TinnitusVolumeLevels;
        }

        public static IList<byte> GetSoundBalanceVolumeLevelCommandEnumList()
        {
            return SoundBalanceLevels;
        }

        public static IList<byte> GetIZoomCommandEnumList()
        {
            return IZoomLevels;
        }

        private static ReadOnlyCollection<byte> Codes(byte first, int count)
        {
            var codes = new byte[count];
            for (var i = 0; i < count; i++)
            {
                codes[i] = (byte)(first + i);
            }
            return new ReadOnlyCollection<byte>(codes);
        }
    }
}
