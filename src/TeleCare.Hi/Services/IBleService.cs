using System;
using System.Threading.Tasks;
using Telravio.Core.Patterns;
using TeleCare.Hi.Core.Models;
using TeleCare.Hi.Core.Types;
using TeleCare.Hi.Models;
using TeleCare.Hi.Types;
using EnumSide = TeleCare.Hi.Core.Types.EnumSide;

namespace TeleCare.Hi.Services
{
    /// <summary>
    /// Interface that gives access to the HI Bluetooth API
    /// </summary>
    public interface IBleService
    {
        /// <summary>
        /// Pairs the with hi.
        /// </summary>
        /// <returns></returns>
        Task<Maybe<BlePairingResult>> Pair(EnumSide sideToPairWith);

        /// <summary>
        /// Connection state of the hi
        /// </summary>
        /// <returns></returns>
        Maybe<EnumBleConnectionState> ConnectionState();

        /// <summary>
        /// Sets the paird hi via ble.
        /// </summary>
        /// <value>
        /// The paired hi.
        /// </value>
        PairedHis PairedHis { get; set; }

        /// <summary>
        /// Registers for fit bit data received.
        /// </summary>
        /// <param name="handler">The handler.</param>
        /// <returns></returns>
        Maybe<FitBitDataReadout> RegisterForFitbitDataReceived(EventHandler<FitBitDataReadout> handler);

        /// <summary>
        /// Registers for active program information received.
        /// </summary>
        /// <param name="handler">The handler.</param>
        /// <returns></returns>
        Maybe<ActiveProgramInfo> RegisterForActiveProgramInfoReceived(EventHandler<ActiveProgramInfo> handler);
    }
}
