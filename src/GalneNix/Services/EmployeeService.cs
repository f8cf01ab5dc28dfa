/*
 * Reads the employee out of the journey data and derives the features marked inactive for that
 * employee. GetEmployeeAsync loads the journey data and follows it to the customer and then to the
 * customer's employee. If any link is missing, it returns an invalid Maybe.
 * GetInactiveFeaturesAsync builds on that result and wraps the employee's deactivated features in
 * an InactiveFeatures object.
 */
using Telravio.Core.Patterns;
using Telravio.Core.Patterns.Builder;
using GalneNix.Builder;
using GalneNix.Models;
using System.Threading.Tasks;

namespace GalneNix.Services
{
    public class EmployeeService : IEmployeeService
    {
        readonly IJourneyDataService _journeyDataService;

        public EmployeeService(IJourneyDataService journeyDataService)
        {
            _journeyDataService = journeyDataService;
        }

        public async Task<Maybe<InactiveFeatures>> GetInactiveFeaturesAsync()
        {
            var employeeMaybe = await GetEmployeeAsync();

            // When no valid employee is found, the result is an invalid Maybe that carries no
            // features.
            if (!employeeMaybe)
            {
                return new MaybeBuilder<InactiveFeatures>()
                    .WithIsValid(false)
                    .Build();
            }
            var deactivatedFeatures = employeeMaybe.Object.InactiveFeatures;

            var inactiveFeatures = new InactiveFeaturesBuilder()
                .WithDeactivatedFeatures(deactivatedFeatures)
                .Build();

            return new MaybeBuilder<InactiveFeatures>()
                .WithWrappedObject(inactiveFeatures)
                .WithIsValid(true)
                .Build();
        }


        public async Task<Maybe<Employee>> GetEmployeeAsync()
        {
            var journeyDataMaybe = await _journeyDataService.GetJourneyDataAsync();

            if (!journeyDataMaybe)
            {
                return GetInvalidEmployeeMaybe();
            }

            var journeyCustomer = journeyDataMaybe.Object.JourneyCustomer;
            if (journeyCustomer == null)
            {
                return GetInvalidEmployeeMaybe();
            }

            var employee = journeyCustomer.Employee;
            // A customer without an employee gives a Maybe that is invalid but still wraps the
            // null employee.
            var isValid = employee != null;

            return new MaybeBuilder<Employee>()
                .WithIsValid(isValid)
                .WithWrappedObject(employee)
                .Build();
        }

        static Maybe<Employee> GetInvalidEmployeeMaybe()
        {
            return new MaybeBuilder<Employee>()
                .WithIsValid(false)
                .Build();
        }
    }
}
