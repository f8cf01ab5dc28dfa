/*
 * Looks up the customer and its HCP, shop name, locale and country code. The synchronous overloads
 * work from an already loaded Customer or HCP, while the async ones take no argument.
 */
using System.Threading.Tasks;
using System.Globalization;
using GalneNix.Models;

namespace GalneNix.Services
{
    public interface ICustomerService
    {
        Task<HCP> GetHcpInCustomerAsync();

        Task<string> GetShopNameAsync();

        string GetHcpShopName(Customer customer);

        string GetHcpShopName(HCP hcp);

        CultureInfo GetCustomerLocale(Customer customer);

        Task<Customer> GetCustomerAsync();

        HCP GetHcpInCustomer(Customer customer);

        Task<string> GetCustomerCountryCodeAsync();
    }
}
