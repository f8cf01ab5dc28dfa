/*
 * Holds the executing platform and application state as plain settable properties, exposed through
 * the interface that Bootstrapper registers.
 */
using Telravio.Platform.Types;
using Foundation.Core.BusinessLayer.Configuration;

namespace Telravio.Platform.Services
{
    internal class PlatformInfoService : IPlatformInfoService
    {
        /// <summary>
        /// Bootstrapper.Init sets this value.
        /// </summary>
        public EnumPlatform ExecutingPlatform { get; set; }

        public ApplicationState ApplicationState { get; set; }
    }

    public interface IPlatformInfoService
    {
        EnumPlatform ExecutingPlatform { get; set; }

        ApplicationState ApplicationState { get; set; }
    }
}
