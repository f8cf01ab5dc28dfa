/*
 * Builds a fixed Journey in memory after a 100 ms delay, with no network access. The journey has a
 * customer with one HCP, that HCP's opening hours and ten assignments, all filled from constant
 * sample values.
 */
using GalneNix.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GalneNix.Services.Backend
{
    public class MockJourneyBackendService : IJourneyBackendService
    {
        public async Task<Journey> GetJourney()
        {
            // Awaiting the delay means callers always resume after at least 100 ms rather than
            // synchronously.
            await Task.Delay(100);

            var address = new Address() { City = "Berlin", Country = "Deutschland", PostalCode = "10000", State = "Brandenburg", Street1 = "Sample Street 1" };
            var hcpaddress = new HCP() { Address = address, Email = "test@mock.email", Name = "John Doe", OpeningHours = CreateOpeningHours(), Phone = "0123456789" };
            var customer = new Customer() { Hcp = hcpaddress, Country = "fr-FR" };

            var journey = new Journey() { Customer = customer, Assignments = CreateAssignments() };

            return journey;
        }
        private List<OpeningHour> CreateOpeningHours()
        {
            var openingHours = new List<OpeningHour>();
            // Enum.GetValues yields the seven DayOfWeek values starting with Sunday. The list
            // therefore gets seven entries, each with the enum name as DayOfWeekText and the same
            // open and close text.
            foreach (var dayOfWeek in Enum.GetValues(typeof(DayOfWeek)))
            {
                openingHours.Add(new OpeningHour() { CloseTime = "2016-05-25T12:41:21.761+0000", OpenTime = "2016-05-25T12:41:21.761+0000", DayOfWeekText = dayOfWeek.ToString() } );
            }
            return openingHours;
        }
        private List<Assignment> CreateAssignments()
        {
            var assignments = new List<Assignment>();
            // Adds ten identical assignments, each with its own Lesson instance.
            for (int i = 0; i < 10; i++)
            {
                assignments.Add(new Assignment() { Lesson = new Lesson() { Heading = "Heading 1", Title = "Title" } });
            }
            return assignments;
        }
    }
}
