/*
 * Reads the customer out of the stored journey data and exposes its HCP, the HCP's name as shop
 * name, its locale and its country code. Every lookup goes through GetCustomer. The synchronous
 * helpers log an error and return null when the object they need is null, so callers must check
 * for null rather than catch exceptions.
 */
using System.Threading.Tasks;
using GalneNix.Models;
using Telravio.Core.Logging;
using GalneNix.Enums;
using System;
using System.Globalization;

namespace GalneNix.Services
{
    public class CustomerService : ICustomerService
    {
        
        private readonly IJourneyDataService _journeyDataService;

        public CustomerService(IJourneyDataService journeyDataService)
        {
            _journeyDataService = journeyDataService;
        }

        public async Task<Customer> GetCustomerAsync()
        {
            return await GetCustomer();
        }

        
        public async Task<HCP> GetHcpInCustomerAsync()
        {
            var customer = await GetCustomer();
            return GetHcpInCustomer(customer);
        }

        public HCP GetHcpInCustomer(Customer customer)
        {
            if (customer == null)
            {
                Log.Error("Got invalid customer (null)");
                return null;
            }

            return customer.Hcp;
        }

        /// <summary>
        /// Goes from customer to HCP to name; a missing customer or HCP is logged and yields null.
        /// </summary>
        public async Task<string> GetShopNameAsync()
        {
            var hcp = await GetHcpInCustomerAsync();
            return GetHcpShopName(hcp);
        }

        public string GetHcpShopName(Customer customer)
        {
            if (customer == null)
            {
                Log.Error("Got invalid customer (null)");
                return null;
            }

            var hcp = customer.Hcp;
            return GetHcpShopName(hcp);
        }

        public string GetHcpShopName(HCP hcp)
        {
            if (hcp == null)
            {
                Log.Error("Got invalid hcp (null)");
                return null;
            }

            return hcp.Name;
        }

        private async Task<Customer> GetCustomer()
        {
            var data = await _journeyDataService.GetJourneyDataAsync();

            // A journey data result that evaluates to false yields no customer, so the public
            // methods return null or fall back from here.
            if (!data)
            {
                return null;
            }

            return data.Object.JourneyCustomer;
        }

        public CultureInfo GetCustomerLocale(Customer customer)
        {
            if (customer == null)
            {
                Log.Error("Got invalid customer (null)");
                return null;
            }
            if (customer.Country == null)
            {
                Log.Error("Got invalid customer country (null)");
                return null;
            }
            // Country is used as a culture name. An unknown value makes the CultureInfo
            // constructor throw.
            return new CultureInfo(customer.Country);
        }

        public async Task<string> GetCustomerCountryCodeAsync()
        {
            var customer = await GetCustomerAsync();
            // Without a customer this falls back to "en"; with one, Country is returned as stored,
            // which may be null.
            if (customer == null)
                return "en";

            return customer.Country;
        }
    }
}
