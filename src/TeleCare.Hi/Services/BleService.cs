/*
 * Connects the BLE pairing manager, the active program info manager and the data-fetching service
 * behind IBleService. Active program updates are passed on to subscribers. When the classifier
 * flags new Fb4H data and a FitBit subscriber exists, left and then right device data are read on
 * a background task and raised as FitBit readouts. Pair delegates to the pairing manager and
 * caches its paired devices. The register methods remove a handler before adding it and return an
 * empty Maybe.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Telravio.Core.Logging;
using Telravio.Core.Patterns;
using Telravio.Core.Patterns.Builder;
using TeleCare.Hi.Ble.Services;
using TeleCare.Hi.Ble.Types;
using TeleCare.Hi.Builder;
using TeleCare.Hi.Core.Models;
using TeleCare.Hi.Core.Types;
using TeleCare.Hi.Models;
using TeleCare.Hi.Types;

namespace TeleCare.Hi.Services
{
    public class BleService : IBleService
    {
        private readonly IBlePairingManager _pairingManager;
        private readonly IActiveProgramInfoManager _activeProgramInfoManager;
        private readonly Ble.Services.IDataFetchingService _dataFetchingService;


        private event EventHandler<ActiveProgramInfo> ActiveProgramInfoUpdate;
        private event EventHandler<FitBitDataReadout> FitBitDataUpdate;


        public PairedHis PairedHis
        {
            get;
            set;
        }



        public BleService(IBlePairingManager pairingManager, IActiveProgramInfoManager activeProgramInfoManager,
            Ble.Services.IDataFetchingService dataFetchingService)
        {
            _activeProgramInfoManager = activeProgramInfoManager;
            _pairingManager = pairingManager;
            _dataFetchingService = dataFetchingService;
            // This subscription is made once, at construction. Incoming updates are passed on only
            // while a subscriber is registered.
            _activeProgramInfoManager.ActiveProgramInfoUpdate += OnActiveProgramInfoChanged;


        }

        private void OnActiveProgramInfoChanged(object sender, ActiveProgramInfo changedActiveProgramInfo)
        {
            // With no ActiveProgramInfoUpdate subscriber, the method returns before the FitBit
            // check. FitBit data is therefore read only when both kinds of subscriber exist.
            if (ActiveProgramInfoUpdate == null)
            {
                return;
            }

            if (changedActiveProgramInfo == null)
            {
                return;
            }

            ActiveProgramInfoUpdate(this, changedActiveProgramInfo);


            if (!(changedActiveProgramInfo.Classifier.Fb4HNewData && FitBitDataUpdate != null))
            {
                return;
            }

            // Both sides are read one after the other on a thread-pool thread, left before right.
            // FitBitDataUpdate is therefore raised off the caller's thread.
            Task.Run( () => {
                ProcessFitbitPackages(changedActiveProgramInfo, EnumSide.Left);
                ProcessFitbitPackages(changedActiveProgramInfo, EnumSide.Right);
            });	
        }

        private void ProcessFitbitPackages(ActiveProgramInfo changedActiveProgramInfo, EnumSide sideToFetch)
        {
            List<Ble.Models.Fb4HPackage> fitbitPackages = null;

            var pairedHis = _pairingManager.PairedHis;
            // Any side other than Left reads RightHi. A missing device on that side ends that
            // side's fetch without an event.
            var device = object.Equals (sideToFetch, EnumSide.Left) ? pairedHis.LeftHi : pairedHis.RightHi;

            if (device == null)
                return;

            try
            {
                // Blocking on Result happens only inside the background task. A failed read
                // returns without an event. An exception is logged, and the event still fires with
                // null packages.
                var readData = _dataFetchingService.ReadFb4HData(device).Result;
                if (!readData)
                    return;
                fitbitPackages = readData.Object;
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }

            FitBitDataUpdate(this, new FitBitDataReadout(fitbitPackages, changedActiveProgramInfo.Id, sideToFetch));

        }

        public async Task<Maybe<BlePairingResult>> Pair(EnumSide sideToPairWith)
        {
            var status= await _pairingManager.Pair(null);

            var result = new BlePairingResultBuilder()
                .WithStatus( status )
                .Build();

            // The manager's paired devices are cached after every attempt, whatever the status,
            // and the returned Maybe is always marked valid.
            PairedHis = _pairingManager.PairedHis;

            return new MaybeBuilder<BlePairingResult>()
                .WithIsValid(true)
                .WithWrappedObject(result)
                .Build();
        }

        public Maybe<EnumBleConnectionState> ConnectionState()
        {
            return new MaybeBuilder<EnumBleConnectionState>().Build();
        }

        public Maybe<FitBitDataReadout> RegisterForFitbitDataReceived(EventHandler<FitBitDataReadout> handler)
        {
            FitBitDataUpdate -= handler; //To make sure the event is not registered multiple times.
            FitBitDataUpdate += handler;

            // Returns an empty Maybe; data arrives only through the registered event.
            return new MaybeBuilder<FitBitDataReadout>().Build();
        }

        public Maybe<ActiveProgramInfo> RegisterForActiveProgramInfoReceived(EventHandler<ActiveProgramInfo> handler)
        {
            ActiveProgramInfoUpdate -= handler; //To make sure the event is not registered multiple times.
            ActiveProgramInfoUpdate += handler;

            return new MaybeBuilder<ActiveProgramInfo>().Build();
        }
    }
}
