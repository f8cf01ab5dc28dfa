// Namespaces that 012 imports and uses nothing from; one declaration each makes the usings bind.

namespace Acoustic.Core.Api
{
    /// <summary>
    /// Imported by 012 JourneyModuleSectionViewModel.
    /// </summary>
    internal static class ApiNamespace
    {
    }
}

namespace Acoustic.Core.BusinessLayer.Configuration.Interfaces
{
    /// <summary>
    /// Imported by 012 AppSetup.
    /// </summary>
    internal static class ConfigurationInterfacesNamespace
    {
    }
}
