/*
 * Decides when to ask the user for a satisfaction rating and schedules local notifications for it,
 * along a fixed timetable counted from the journey start date. The start date comes from journey
 * data: the started date for pre-fitting customers, the created date otherwise. Days since then
 * map to intervals 0 to 8, and intervals 0 to 7 map back to trigger moments 0, 2, 4, 7, 10, 13, 20
 * and 27 days after the start at TriggerHour. ShouldAskForSatisfaction compares the current
 * interval with the last viewed one, while ScheduleNextNotificationAsync schedules the remaining
 * future dates once, guarded by a persisted flag; without a journey or customer service, values
 * kept in the local value store stand in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telravio.Core.Logging;
using Telravio.Core.Patterns;
using Telravio.Core.Patterns.Builder;
using GalneNix.Models;
using GalneNix.Resources;

namespace GalneNix.Services
{
    public class SatisfactionNotificationService : ISatisfactionNotificationService
    {
        /// <summary>
        /// Passed to ClearNotifications whenever the scheduled satisfaction notifications are
        /// removed.
        /// </summary>
        private const int LocalNotificationSatisfactionId = 8;

        private DateTime _connectedOn;
        private readonly IJourneyService _journeyService;
        private readonly IJourneyDataService _journeyDataService;
        private readonly ICustomerService _customerService;
        private readonly ILocalValueStoreService _localValueStoreService;
        private readonly ISatisfactionNotificationPlatformService _platformService;
        private readonly SatisfactionTriggerHourService _satisfactionTriggerHourService;
        private readonly SatisfactionMetaDataService _satisfactionMetaDataService;

        /// <summary>
        /// Hour of day used for every trigger moment built below.
        /// </summary>
        public int TriggerHour
        {
            get { return _satisfactionTriggerHourService.TriggerHour; }
        }

        public DateTime ConnectedOn
        {
            get
            {
                return _satisfactionMetaDataService.ConnectedOnDate;
            }
        }

        public SatisfactionNotificationService(
            IJourneyService journeyService,
            ICustomerService customerService,
            SatisfactionMetaDataService satisfactionMetaDataService,
            ILocalValueStoreService localValueStoreService,
            ISatisfactionNotificationPlatformService platformService,
            SatisfactionTriggerHourService satisfactionTriggerHourService,
            IJourneyDataService journeyDataService)
        {
            _journeyService = journeyService;
            _customerService = customerService;
            _platformService = platformService;
            _satisfactionTriggerHourService = satisfactionTriggerHourService;
            _satisfactionMetaDataService = satisfactionMetaDataService;
            _localValueStoreService = localValueStoreService;
            _journeyDataService = journeyDataService;
        }

        /// <summary>
        /// Key for the last built notification body, returned by GetNotificationBody when no
        /// customer service is available.
        /// </summary>
        private const string NotificationBody = "SatisfactionNotificationBody";
        public void StoreBody(string body)
        {
            _localValueStoreService.StoreStringValue(NotificationBody, body);
        }

        public string GetStoredBody()
        {
            return _localValueStoreService.ReadStringValue(NotificationBody);
        }

        /// <summary>
        /// Key for the journey-activated flag read when no journey service is available.
        /// </summary>
        private const string JourneyState = "JourneyState";
        public void StoreJourneyIsActivated(bool isActivated)
        {
            _localValueStoreService.StoreBoolValue(JourneyState, isActivated);
        }

        public bool GetJourneyIsActivated()
        {
            // A value never stored reads as null and counts as not activated.
            bool? journeyActivated = _localValueStoreService.ReadBoolValue(JourneyState);
            return journeyActivated != null && journeyActivated.Value;
        }

        private async Task<bool> IsJourneyDeactivated()
        {
            // Without a journey service the stored flag decides, so a flag never stored counts as
            // deactivated.
            if (_journeyService == null)
            {
                //we are not logged in so journeyService is not available to serivce
                return !GetJourneyIsActivated();
            }

            var isJourneyDeactivated = !await _journeyService.IsJourneyEnabledAsync();
            return isJourneyDeactivated;
        }

        public async Task<bool> ShouldAskForSatisfaction()
        {
            if (await IsJourneyDeactivated()) return false;

            var intervalForDate = await GetIntervalForDate(_satisfactionMetaDataService.LastViewedDate);
            // A last viewed date a full day or more before the journey start gives an invalid
            // Maybe and -1, which never equals a real interval, so that case does not block the
            // prompt.
            int lastViewedInterval = intervalForDate ? intervalForDate.Object : -1;

            var currentUserInterval = (await GetIntervalForDate(DateTime.Now)).Object;

            // At most one prompt per interval: if the user already viewed it in the current
            // interval, the answer is no.
            if (currentUserInterval == lastViewedInterval)
            {
                return false;
            }

            var userCreatedDate = await GetUserJourneyStartedDate();

            // Example with TriggerHour 9: five days after the start the interval is 2, whose
            // moment is the start day plus 4 at 09:00, so the prompt is due once that has passed.
            // From day 29 on the interval is 8, whose moment is DateTime.MinValue, so the time
            // test always passes.
            var currentUserIntervalScheduleDate = GetScheduleDateForInterval(currentUserInterval, userCreatedDate);

            return DateTime.Now > currentUserIntervalScheduleDate;
        }

        public async Task ScheduleNextNotificationAsync()
        {
            // The persisted flag limits scheduling to one pass until it is reset in the else
            // branch below.
            if (_satisfactionMetaDataService.NotificationsAlreadyScheduled)
            {
                return;
            }

            var triggeringDateTimes = await GetAllNextNotificationDate();

            // No future trigger date left: pending notifications are cleared and the flag is left
            // as it is.
            if (!triggeringDateTimes.Any())
            {
                _platformService.ClearNotifications(LocalNotificationSatisfactionId);
                return;
            }

            string body = await GetNotificationBody();

            var isJourneyDeactived = await IsJourneyDeactivated();
            bool journeyIsActivated = !isJourneyDeactived;

            // Without a journey service pre-fitting mode counts as inactive.
            var isPrefittingModeActiveAsync = _journeyService != null && await _journeyService.IsPrefittingModeActiveAsync();
            var isPrefittingModeInactive = !isPrefittingModeActiveAsync;

            if (journeyIsActivated && isPrefittingModeInactive)
            {
                // Prefitting mode is just active if the user is in the synced phone mode
                // We should only ask if we are in the satisfaction interstitial mode
                _platformService.ClearNotifications(LocalNotificationSatisfactionId);
                // The flag is set before the notifications are handed to the platform.
                _satisfactionMetaDataService.SetNotificationsAlreadyScheduledFlag();

                int index = 0;
                foreach (var triggering in triggeringDateTimes)
                {
                    // Each date gets its own index, counting from 0 in date order.
                    _platformService.ScheduleNotificationOnDate(triggering, body, index++);
                }
            }
            else
            {
                // we will schedule notification, when the user is in satisfaction interstitial mode, again
                _satisfactionMetaDataService.ResetNotificationsAlreadyScheduledFlag();
                _platformService.ClearNotifications(LocalNotificationSatisfactionId);
            }
        }


        /// <summary>
        /// Without a customer service the body built on an earlier call is read back from the
        /// store. Otherwise the customer's first and last name fill the resource text; if
        /// formatting throws, the body stays empty and the empty string is stored and returned.
        /// </summary>
        private async Task<string> GetNotificationBody()
        {
            if (_customerService == null)
            {
                return GetStoredBody();
            }

            var customer = await _customerService.GetCustomerAsync();
            var name = string.Format("{0} {1}", customer.FirstName, customer.LastName);
            var referenceText = AppResources.DailySatisfactionInterstitialUserTipText;
            var body = string.Empty;
            try
            {
                body = string.Format(referenceText, name);
            }
            catch (Exception e)
            {
                Log.Exception(e);
            }

            StoreBody(body);
            return body;
        }

        private async Task<List<DateTime>> GetAllNextNotificationDate()
        {
            var userCreatedDate = await GetUserJourneyStartedDate();

            var triggerDates = new List<DateTime>();

            // The eight dates sit 0, 2, 4, 7, 10, 13, 20 and 27 days after the start day at
            // TriggerHour, the same offsets GetScheduleDateForInterval gives for intervals 0 to 7;
            // the start's own time of day is dropped.
            var triggerDate = new DateTime(userCreatedDate.Year, userCreatedDate.Month, userCreatedDate.Day, TriggerHour, 0, 0);
            triggerDates.Add(triggerDate);
            triggerDate = triggerDate.AddDays(2);
            triggerDates.Add(triggerDate);
            triggerDate = triggerDate.AddDays(2);
            triggerDates.Add(triggerDate);
            triggerDate = triggerDate.AddDays(3);
            triggerDates.Add(triggerDate);
            triggerDate = triggerDate.AddDays(3);
            triggerDates.Add(triggerDate);
            triggerDate = triggerDate.AddDays(3);
            triggerDates.Add(triggerDate);
            triggerDate = triggerDate.AddDays(7);
            triggerDates.Add(triggerDate);
            triggerDate = triggerDate.AddDays(7);
            triggerDates.Add(triggerDate);

            // Dates already past are dropped.
            var filteredDates = triggerDates.Where(date => date >= DateTime.Now);

            var lastRatingDate = _satisfactionMetaDataService.LastRatingDate;

            var lastRatedInterval = await GetIntervalForDate(lastRatingDate);

            if (lastRatedInterval) //lastRatedInterval is invalid when no rating was done previously
            {
                var intervalIndex = lastRatedInterval.Object;
                // Example: a last rating six days after the start falls in interval 3, dated start
                // plus 7 days, so only the 10, 13, 20 and 27 day dates can remain. A rating in
                // interval 8 gives DateTime.MinValue and removes nothing more.
                var lastRatedIntervalScheduleDate = GetScheduleDateForInterval(intervalIndex, userCreatedDate);

                return
                    filteredDates.Where(date => date > lastRatedIntervalScheduleDate)
                        .ToList();
            }
            return filteredDates.ToList();
        }

        /// <summary>
        /// A date a full day or more before the start gives an invalid Maybe; TimeSpan.Days drops
        /// the partial day, so a date half a day earlier still counts as day 0 and interval 0.
        /// </summary>
        private async Task<Maybe<int>> GetIntervalForDate(DateTime date)
        {
            var userCreatedDate = await GetUserJourneyStartedDate();
            var difference = date - userCreatedDate;
            var days = difference.Days;
            if (days < 0)
            {
                return new MaybeBuilder<int>().WithIsValid(false).Build();
            }
            int interval = DateIntervalFromNoOfDays(days);
            return new MaybeBuilder<int>().WithIsValid(true).WithWrappedObject(interval).Build();
        }

        /// <summary>
        /// The result keeps the stored time of day, which the day counts in GetIntervalForDate
        /// depend on. Missing journey data, or a missing date field, falls back to the current
        /// moment, which puts now in interval 0.
        /// </summary>
        private async Task<DateTime> GetUserJourneyStartedDate()
        {
            var currentDateTime = DateTime.Now;

            // Without a journey service the customer counts as a synching one and the created date
            // is used.
            var isPrefittingCustomer = _journeyService != null && await _journeyService.IsPrefittingCustomer();

            var userCreatedDate = currentDateTime;

            var maybeJourneyData = await _journeyDataService.GetJourneyDataAsync();
            if (maybeJourneyData)
            {
                var journeyData = maybeJourneyData.Object;

                if (isPrefittingCustomer)
                {
                    // Pre-fitting User
                    userCreatedDate = journeyData.StartedDateTime ?? DateTime.Now;
                }
                else
                {
                    // Synching User
                    userCreatedDate = journeyData.CreatedDateTime ?? DateTime.Now;
                }
            }

            return userCreatedDate;
        }



        /// <summary>
        /// Same mapping as DateIntervalFromNoOfDays, applied to the whole days from the reference
        /// date to the current date.
        /// </summary>
        private int GetDateInterval(DateTime referenceDateTime, DateTime currentDateTime)
        {
            return DateIntervalFromNoOfDays((currentDateTime - referenceDateTime).Days);
        }

        /// <summary>
        /// Maps days since the start to intervals: 0 or less to 0, 1 to 3 to 1, 4 to 5 to 2, 6 to 8
        /// to 3, 9 to 11 to 4, 12 to 14 to 5, 15 to 21 to 6, 22 to 28 to 7 and above 28 to 8; for
        /// example 10 days gives 4.
        /// </summary>
        private static int DateIntervalFromNoOfDays(int numberOfDaysPassed)
        {
            if (numberOfDaysPassed <= 0)
            {
                return 0;
            }
            if (numberOfDaysPassed <= 3)
            {
                return 1;
            }
            if (numberOfDaysPassed <= 5)
            {
                return 2;
            }
            if (numberOfDaysPassed <= 8)
            {
                return 3;
            }
            if (numberOfDaysPassed <= 11)
            {
                return 4;
            }
            if (numberOfDaysPassed <= 14)
            {
                return 5;
            }
            if (numberOfDaysPassed <= 21)
            {
                return 6;
            }
            if (numberOfDaysPassed <= 28)
            {
                return 7;
            }
            return 8;
        }

        /// <summary>
        /// Turns an interval back into its trigger moment, the start day at TriggerHour plus the
        /// interval's offset; 8 or any value outside 0 to 7 yields DateTime.MinValue, which the
        /// callers' comparisons treat as long past.
        /// </summary>
        private DateTime GetScheduleDateForInterval(int interval, DateTime fromCreationDate)
        {
            var dateTime = new DateTime(fromCreationDate.Year, fromCreationDate.Month, fromCreationDate.Day, TriggerHour, 0, 0);

            switch (interval)
            {
                case 0:
                    dateTime = dateTime.AddDays(0);
                    break;
                case 1:
                    dateTime = dateTime.AddDays(2);
                    break;
                case 2:
                    dateTime = dateTime.AddDays(4);
                    break;
                case 3:
                    dateTime = dateTime.AddDays(7);
                    break;
                case 4:
                    dateTime = dateTime.AddDays(10);
                    break;
                case 5:
                    dateTime = dateTime.AddDays(13);
                    break;
                case 6:
                    dateTime = dateTime.AddDays(20);
                    break;
                case 7:
                    dateTime = dateTime.AddDays(27);
                    break;
                default:
                    dateTime = DateTime.MinValue;
                    break;
            }
            return dateTime;
        }

        /// <summary>
        /// Compares only the year, month and day of ConnectedOn with the trigger hour service's
        /// Today.
        /// </summary>
        private bool IsFirstDayConnected()
        {
            var today = _satisfactionTriggerHourService.Today;

            if (ConnectedOn.Year == today.Year)
                if (ConnectedOn.Month == today.Month)
                    return ConnectedOn.Day == today.Day;

            return false;
        }
    }
}
