using Acoustic.Core.BusinessLayer.AcousticInterface;
using Acoustic.Core.BusinessLayer.Bootstrapper;
using Acoustic.Core.BusinessLayer.DeviceAccess;
using Autofac;

namespace Acoustic.Droid.ApplicationLayer.Bootstrapper
{
    /// <summary>
    /// Registers the acoustic layer. The platform registers the ARC.Core.IPlayer it plays through.
    /// </summary>
    public class AcousticBootstrapper : IAcousticBootstrapper
    {
        public void RegisterAcousticClasses(ContainerBuilder containerBuilder)
        {
            containerBuilder.RegisterType<AcousticDeviceAccess>().As<IAcousticDeviceAccess>().SingleInstance();
            containerBuilder.RegisterType<AcousticPairingManager>().As<IAcousticPairingManager>().SingleInstance();
        }
    }
}
