/*
 * Registers HiConfigurationInfoService as the IHiConfigurationInfoService implementation, so later
 * resolutions through the locator return that class.
 */
using Telravio.Core.MVVM;
using TeleCare.Hi.Core.Services;

namespace TeleCare.Hi.Core
{
    public static class Bootstrapper
    {
        public static void Init(ILocator locator)
        {
            //Register HiConfiugrationInfo
            locator.Register<HiConfigurationInfoService, IHiConfigurationInfoService>();
        }
    }
}
