/*
 * Serves fixed sample data in place of backend calls. GetHCP waits briefly and then returns a care
 * provider object whose only populated part is an address. A separate helper builds a weekly
 * opening-hours list with one or two time slots per day, where some slots carry a free-text note.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GalneNix.Models;

namespace GalneNix.Services
{
    public class MockDataService : IDataService
    {
        public async Task<HCP> GetHCP()
        {
            // The delay makes callers take the real asynchronous path instead of a result that is
            // already complete.
            await Task.Delay(100);
            return GetMockHCP();
        }

        /// <summary>
        /// Only Address is populated; every other HCP property keeps its default value.
        /// </summary>
        HCP GetMockHCP()
        {
            return new HCP()
            {
                Address = new Address()
                {
                    City = "Berlin",
                    Street1 = "Beispielweg 12",
                    PostalCode = "10999"
                }
            };
        }
        /// <summary>
        /// Thursday and Sunday have no element at all; closed days are left out of the list rather
        /// than given an empty Entries list.
        /// </summary>
        List<OpeningHourLocal> GetMockOpeningHours()
        {
            return new List<OpeningHourLocal> ()
            {
                new OpeningHourLocal()
                {
                    Day = DayOfWeek.Monday,
                    Entries = new List<OpeningHourEntry>()
                    {
                        new OpeningHourEntry ()
                        {
                            // Open and Close are display strings that include the unit suffix, not
                            // parsed times.
                            Open = "09:00 Uhr",
                            Close = "13:00 Uhr"
                        },
                        new OpeningHourEntry()
                        {
                            Open = "14:00 Uhr",
                            Close = "18:00 Uhr"
                        }
                    }

                },
                new OpeningHourLocal()
                {
                    Day = DayOfWeek.Tuesday,
                    Entries = new List<OpeningHourEntry>()
                    {
                        new OpeningHourEntry ()
                        {
                            // Comment is optional; only this Tuesday slot and the Saturday slot
                            // set it.
                            Open = "09:00 Uhr",
                            Close = "13:00 Uhr",
                            Comment = "Nur im ersten Dienstag des Monats"
                        },
                        new OpeningHourEntry()
                        {
                            Open = "14:00 Uhr",
                            Close = "18:00 Uhr"
                        }
                    }
                },
                new OpeningHourLocal()
                {
                    Day = DayOfWeek.Wednesday,
                    Entries = new List<OpeningHourEntry>()
                    {
                        new OpeningHourEntry ()
                        {
                            // Wednesday's slots differ from the other weekdays: morning ends at
                            // 12:00 and afternoon starts at 16:00.
                            Open = "09:00 Uhr",
                            Close = "12:00 Uhr"
                        },
                        new OpeningHourEntry()
                        {
                            Open = "16:00 Uhr",
                            Close = "18:00 Uhr"
                        }
                    }
                },
                new OpeningHourLocal()
                {
                    Day = DayOfWeek.Friday,
                    Entries = new List<OpeningHourEntry>()
                    {
                        new OpeningHourEntry ()
                        {
                            Open = "09:00 Uhr",
                            Close = "13:00 Uhr"
                        },
                        new OpeningHourEntry()
                        {
                            Open = "14:00 Uhr",
                            Close = "18:00 Uhr"
                        }
                    }
                },
                new OpeningHourLocal()
                {
                    Day = DayOfWeek.Saturday,
                    Entries = new List<OpeningHourEntry>()
                    {
                        new OpeningHourEntry ()
                        {
                            // Saturday has a single morning slot, with a note limiting when it
                            // applies.
                            Open = "09:00 Uhr",
                            Close = "13:00 Uhr",
                            Comment = "Nur in ungeraden Wochen"
                        }
                    }
                }
            };
        }
    }
}
