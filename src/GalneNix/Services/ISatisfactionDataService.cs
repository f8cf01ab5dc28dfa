/*
 * Records daily satisfaction ratings from question navigation arguments and exposes an event that
 * carries the same argument type. It also fetches current or online satisfaction data.
 */
namespace GalneNix.Services
{
    using System;
    using System.Threading.Tasks;
    using GalneNix.Models;
    using GalneNix.Models.Navigation;

    public interface ISatisfactionDataService
    {
        event EventHandler<QuestionNavigationArgs> OnDailySatisfactionRated; 

        void RateDailySatisfaction(QuestionNavigationArgs questionPOptions);

        Task<SatisfactionData> GetCurrentSatisfactionAsync();

        Task<SatisfactionData> GetOnlineSatisfactionAsync();
    }
}
