/*
 * Gathers the parts of a journey through chained With calls and passes them by position to the
 * JourneyData constructor in Build. These parts are assignments, customer, device selections,
 * progress, dates, unread counts, the prefitting flag, status and module length. Most setters
 * store their argument as is. WithAssignments sorts and filters the assignments, and the two date
 * setters turn strings into nullable DateTimes. Anything not set reaches the constructor as null,
 * zero or false.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Telravio.Core.Utils;

using GalneNix.Enums;
using GalneNix.Extensions;
using GalneNix.Models;

namespace GalneNix.Builder
{
    public class JourneyDataBuilder
    {
        private IEnumerable<Assignment> _journeyAssignments;
        private Customer _journeyCustomer;
        private IEnumerable<DeviceSelection> _journeyDeviceSelections;
        private double _journeyCurrentJourneyProgress;
        private DateTime? _journeyCreateDate;
        private DateTime? _journeyStartDate;
        private int _journeyUnreadSettingInteractions;
        private int _journeyUnreadChatInteractions;
        private bool _isPrefitting;
        private JourneyStatus _statusOfJourney;
        private int _moduleLength;

        public JourneyData Build()
        {
            // Argument order must match the JourneyData constructor's parameter order. Several
            // neighbours share a type, such as the two DateTime? dates and the two int counts, so
            // a swap would still compile.
            return new JourneyData(
                _journeyAssignments,
                _journeyCustomer,
                _journeyDeviceSelections,
                _journeyCurrentJourneyProgress,
                _journeyCreateDate,
                _journeyStartDate,
                _journeyUnreadSettingInteractions,
                _journeyUnreadChatInteractions,
                _isPrefitting,
                _statusOfJourney,
                _moduleLength);
        }

        public JourneyDataBuilder WithAssignments(IEnumerable<Assignment> journeyAssignments)
        {
            // A null sequence leaves any earlier value in place; with no earlier call the field
            // stays null.
            if (journeyAssignments == null)
            {
                return this;
            }

            // Materialises the sequence once, so the caller's source is enumerated a single time.
            var list = journeyAssignments.ToList();

            // Sorts by Week ascending (weeks 3, 1, 2 become 1, 2, 3), then applies Unique keyed on
            // the lesson id. An assignment without a lesson gets the hash code of a freshly
            // created object as its key rather than a shared value, so lessonless assignments are
            // not all given one key. An empty list is stored unchanged.
            _journeyAssignments = list.Any() ? list.OrderBy(o => o.Week).Unique(a => a.Lesson == null ? new object().GetHashCode() : a.Lesson.Id) : list;

            return this;
        }

        public JourneyDataBuilder WithCustomer(Customer journeyCustomer)
        {
            _journeyCustomer = journeyCustomer;
            return this;
        }

        public JourneyDataBuilder WithDeviceSelections(IEnumerable<DeviceSelection> journeyDeviceSelections)
        {
            _journeyDeviceSelections = journeyDeviceSelections;
            return this;
        }

        public JourneyDataBuilder WithCurrentJourneyProgress(double journeyCurrentJourneyProgress)
        {
            _journeyCurrentJourneyProgress = journeyCurrentJourneyProgress;
            return this;
        }

        public JourneyDataBuilder WithCreatedDateTime(string journeyCreateDate)
        {
            // Null or empty input clears the date instead of parsing. Any other string is parsed
            // by DateUtils.ParseWithUSCulture, and a repeated call overwrites the earlier value.
            if (string.IsNullOrEmpty(journeyCreateDate))
            {
                _journeyCreateDate = null;
            }
            else
            {
                _journeyCreateDate = DateUtils.ParseWithUSCulture(journeyCreateDate);
            }

            return this;
        }

        public JourneyDataBuilder WithStartedDateTime(string journeyStartDate)
        {
            // Handled like the creation date: null or empty clears the value, and anything else
            // goes through the US-culture parse helper.
            if (string.IsNullOrEmpty(journeyStartDate))
            {
                _journeyStartDate = null;
            }
            else
            {
                _journeyStartDate = DateUtils.ParseWithUSCulture(journeyStartDate);
            }

            return this;
        }

        public JourneyDataBuilder WithUnreadSettingInteractions(int unreadSettingInteraction)
        {
            _journeyUnreadSettingInteractions = unreadSettingInteraction;
            return this;
        }

        public JourneyDataBuilder WithUnreadChatInteractions(int unreadChatInteractions)
        {
            _journeyUnreadChatInteractions = unreadChatInteractions;
            return this;
        }

        public JourneyDataBuilder WithPrefittingFlag(bool prefittingFlag)
        {
            _isPrefitting = prefittingFlag;
            return this;
        }

        public JourneyDataBuilder WithJourneyStatus(JourneyStatus statusOfJourney)
        {
            _statusOfJourney = statusOfJourney;
            return this;
        }

        public JourneyDataBuilder WithModuleLength(int moduleLength)
        {
            _moduleLength = moduleLength;
            return this;
        }
    }
}
