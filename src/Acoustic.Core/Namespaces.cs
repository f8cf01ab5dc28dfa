// Namespaces that GalneNix imports and uses nothing from; one declaration each makes the usings bind.

namespace Acoustic.Core.Api
{
    /// <summary>
    /// Imported by GalneNix's JourneyModuleSectionViewModel.
    /// </summary>
    internal static class ApiNamespace
    {
    }
}

namespace Acoustic.Core.BusinessLayer.Configuration.Interfaces
{
    /// <summary>
    /// Imported by GalneNix's AppSetup.
    /// </summary>
    internal static class ConfigurationInterfacesNamespace
    {
    }
}
