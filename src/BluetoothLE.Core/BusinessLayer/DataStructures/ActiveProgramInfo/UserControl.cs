/*
 * Holds a snapshot of a device's user-adjustable state (volume position, program, standby,
 * balance, detections, mute flags and further modes) as plain int and bool properties, and can
 * produce an independent copy of that snapshot.
 */
namespace BluetoothLE.Core.BusinessLayer.DataStructures.ActiveProgramInfo
{
    public class UserControl
    {
        public virtual int CurrentVcPosition { get; set; }

        public virtual int CurrentProgram { get; set; }

        public virtual bool StandBy { get; set; }

        public virtual int SoundBalance { get; set; }

        public virtual bool AudioShoeDetected { get; set; }

        public virtual bool TCoilDetected { get; set; }

        public virtual int MixMode { get; set; }

        public virtual int TinnitusVc { get; set; }

        public virtual int IntelliZoom { get; set; }

        public virtual bool ReceiverMuted { get; set; }

        public virtual bool MicMuted { get; set; }

        /// <summary>
        /// Slnf and Nele are the only non-virtual properties here, so a subclass cannot override
        /// them as it can the other eleven.
        /// </summary>
        public int Slnf { get; set; }

        public bool Nele { get; set; }

        /// <summary>
        /// Reads every one of the thirteen properties through its getter, so any overridden getters
        /// are honoured, and always returns a base UserControl rather than the caller's subclass.
        /// Since all values are int or bool, the copy shares no state with the source.
        /// </summary>
        internal UserControl DeepCopy()
        {
            return new UserControl()
            {
                CurrentVcPosition = CurrentVcPosition,
                CurrentProgram = CurrentProgram,
                StandBy = StandBy,
                SoundBalance = SoundBalance,
                AudioShoeDetected = AudioShoeDetected,
                TCoilDetected = TCoilDetected,
                MixMode = MixMode,
                TinnitusVc = TinnitusVc,
                IntelliZoom = IntelliZoom,
                ReceiverMuted = ReceiverMuted,
                MicMuted = MicMuted,
                Slnf = Slnf,
                Nele = Nele
            };
        }
    }
}
