/*
 * Gives async yes/no checks for journey enablement, active prefitting mode and prefitting
 * customers.
 */
namespace GalneNix.Services
{
    using System.Threading.Tasks;

    public interface IJourneyService
    {
        Task<bool> IsJourneyEnabledAsync();

        Task<bool> IsPrefittingModeActiveAsync();

        Task<bool> IsPrefittingCustomer();
    }
}
