/*
 * Shares one Autofac builder, created on first use of the class, and a container field this code
 * never sets.
 */
using Autofac;

namespace Foundation.Core.BusinessLayer.Configuration
{
    public static class AutofacContainer
    {
        public static IContainer IoCContainer;
        public static ContainerBuilder ContainerBuilder;

        static AutofacContainer()
        {
            ContainerBuilder = new ContainerBuilder();
        }
    }
}
