namespace GalneNix.Services
{
    using System.Threading.Tasks;
    using Telravio.Core.Patterns;
    using Models;

    /// <summary>
    /// Employee service
    /// </summary>
    public interface IEmployeeService
    {
        /// <summary>
        /// Gets inactive features of an employee
        /// </summary>
        /// <returns></returns>
        Task<Maybe<InactiveFeatures>> GetInactiveFeaturesAsync();

        /// <summary>
        /// Gets the employee.
        /// </summary>
        /// <returns>Employee</returns>
        Task<Maybe<Employee>> GetEmployeeAsync();
    }
}
