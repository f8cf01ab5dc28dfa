/*
 * Forwards both kinds of data-update callback to an IFb4HNewDataCallbackHandler that is resolved
 * from the Autofac container once, in the constructor. Both overloads pass their arguments through
 * unchanged, so the handler decides what to raise.
 */
using BluetoothLE.Core.BusinessLayer.Fb4H;
using Foundation.Core.BusinessLayer.Configuration;
using Autofac;
using System.Collections.Generic;
using BluetoothLE.Core.BusinessLayer.DataStructures;

namespace GalneNix
{
    public class Fb4HNewDataCallback : IFb4HNewDataCallback
    {
        private IFb4HNewDataCallbackHandler _fitBitNewDataCallbackHandler;

        public Fb4HNewDataCallback()
        {
            ResolveFitBitCallbackHandler();
        }

        public void Fb4HDataUpdated(bool notifyUiAboutListeningEffort)
        {
            _fitBitNewDataCallbackHandler.FitBitDataReceived(notifyUiAboutListeningEffort);
        }

        public void Fb4HDataUpdated(List<Fb4HPackage> fitbitPackage, EnumEarSide earSide)
        {
            _fitBitNewDataCallbackHandler.FitBitPacketReceived(fitbitPackage, earSide);
        }

        private void ResolveFitBitCallbackHandler()
        {
            // The lifetime scope is disposed as soon as the handler is resolved, but the handler
            // stays in the field and serves every later callback.
            using (var scope = AutofacContainer.IoCContainer.BeginLifetimeScope())
            {
                _fitBitNewDataCallbackHandler = scope.Resolve<IFb4HNewDataCallbackHandler>();
            }
        }
    }
}
