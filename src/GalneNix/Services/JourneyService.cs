/*
 * Answers feature questions about the journey by combining employee feature flags with journey
 * data. IsJourneyEnabledAsync requires the journey feature to be active and a status of OPEN,
 * PREFITTING or None; a failed lookup is logged and gives false. The two prefitting checks return
 * the value of MockPrefittingFlag whenever that Maybe is valid, and read no journey data in that
 * case.
 */
using System.Threading.Tasks;
using Telravio.Core.Logging;
using Telravio.Core.Patterns;
using GalneNix.Enums;
using GalneNix.Models;

namespace GalneNix.Services
{
	public class JourneyService : IJourneyService
	{
		private readonly IJourneyDataService _journeyDataService;
		private readonly IEmployeeService _employeeService;

		/// <summary>
		/// When this is set to a valid Maybe, its wrapped value answers both prefitting checks
		/// directly.
		/// </summary>
		public Maybe<bool> MockPrefittingFlag { get; set; }

		public JourneyService(IJourneyDataService journeyDataService, IEmployeeService employeeService)
		{
			_journeyDataService = journeyDataService;
			_employeeService = employeeService;
		}

		public async Task<bool> IsJourneyEnabledAsync()
		{
			var inactiveFeatures = await _employeeService.GetInactiveFeaturesAsync();
			if (!inactiveFeatures)
			{
				Log.Error("Could not get inactive features");
				return false;
			}
			if (inactiveFeatures.Object.IsJourneyInactive())
			{
				return false;
			}

			var journeyDataMaybe = await GetJourneyDataMaybe();
			if (!journeyDataMaybe)
			{
				Log.Error("Could not get information about journey enabled state");
				return false;
			}

			var journeyData = journeyDataMaybe.Object;
			var journeyStatus = journeyData.JourneyStatus;
			bool isOpenJourney = Equals(journeyStatus, JourneyStatus.OPEN);
            bool isPreFittingJourney = Equals(journeyStatus, JourneyStatus.PREFITTING);
			bool isOpenOrPreFittingJourney = isOpenJourney || isPreFittingJourney;
			bool isNoneJourney = Equals(journeyStatus, JourneyStatus.None);

			// Any status other than OPEN, PREFITTING or None disables the journey.
			return isOpenOrPreFittingJourney || isNoneJourney;
		}

		private async Task<Maybe<JourneyData>> GetJourneyDataMaybe()
		{
			return await _journeyDataService.GetJourneyDataAsync();
		}

		public async Task<bool> IsPrefittingModeActiveAsync()
		{
			if (MockPrefittingFlag)
			{
				return MockPrefittingFlag.Object;
			}

			var journeyDataMaybe = await _journeyDataService.GetJourneyDataAsync();
			if (!journeyDataMaybe)
			{
				Log.Error("Could not get information about journey enabled state");
				return false;
			}

			var journeyData = journeyDataMaybe.Object;
            bool isPreFittingJourney = Equals(journeyData.JourneyStatus, JourneyStatus.PREFITTING);
            // Both conditions are required, so a prefitting customer whose journey status is no
            // longer PREFITTING gets false.
            return journeyData.IsPrefittingCustomer && isPreFittingJourney;
		}

		public async Task<bool> IsPrefittingCustomer()
		{
			if (MockPrefittingFlag)
			{
				return MockPrefittingFlag.Object;
			}

			var journeyDataMaybe = await _journeyDataService.GetJourneyDataAsync();
			if (!journeyDataMaybe)
			{
				Log.Error("Could not get information about journey enabled state");
				return false;
			}

			return journeyDataMaybe.Object.IsPrefittingCustomer;
		}
	}
}
