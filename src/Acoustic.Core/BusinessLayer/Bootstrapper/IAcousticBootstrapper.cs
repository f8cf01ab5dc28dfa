/*
 * Adds the acoustic layer's types to an Autofac container builder.
 */
using Autofac;

namespace Acoustic.Core.BusinessLayer.Bootstrapper
{
    public interface IAcousticBootstrapper
    {
        void RegisterAcousticClasses(ContainerBuilder containerBuilder);
    }
}
