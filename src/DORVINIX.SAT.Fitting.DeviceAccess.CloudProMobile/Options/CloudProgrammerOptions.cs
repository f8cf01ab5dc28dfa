/*
 * Groups the settings that CloudProgrammerService passes to its setup calls: a programmer ID plus
 * SignalR, Bluetooth and retry values with defaults.
 */
using System;
using System.Text;
using DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Services;

namespace DORVINIX.SAT.Fitting.DeviceAccess.CloudProMobile.Options
{
    public class CloudProgrammerOptions
    {
      
        /// <summary>
        /// Encoding.Unicode writes UTF-16, two bytes per character, so the three-character default
        /// is six bytes and already meets the setter's length rule.
        /// </summary>
        private byte[] _programmerId = Encoding.Unicode.GetBytes("666");

        public byte[] ProgrammerId
        {
            get
            {
                return _programmerId;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("ProgrammerId");
                }

                // Only exactly six bytes are accepted; on null or any other length the setter
                // throws and the old ID is kept.
                if (value.Length != 6)
                {
                    throw new ArgumentException("Programmer Id length must be 6 bytes");
                }

                _programmerId = value;
            }
        }

       
        public bool SignalRAutoReconnectEnabled { get; set; } = true;

       
        public int SignalRReconnectTimeout { get; set; } = 2000;

      
        public int SignalRHubConnectionTimeout { get; set; } = 8000;

       
        public int BluetoothConnectionTimeout { get; set; } = 5000;

       
        public int HearingAidConnectAndInitRetryCount { get; set; } = 6;

        
        public int HubConnectionDeadlockErrorTimeout { get; set; } = 350000;
    }
}
