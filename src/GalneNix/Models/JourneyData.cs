/*
 * Serializable snapshot of a user's journey: assignments, customer, device selections, progress,
 * dates, unread counts, status, module length and a prefitting flag. Both factory methods copy a
 * Journey field by field through JourneyDataBuilder, and the offline one also marks the result as
 * coming from the local cache. ToJourney goes the other way but carries back only the journey
 * status.
 */
namespace GalneNix.Models
{
    using Builder;
    using Enums;

    using System;
    using System.Collections.Generic;

    public class JourneyData : SerializableBase
    {
        public IEnumerable<Assignment> JourneyAssignments { get; private set; }

        public Customer JourneyCustomer { get; private set; }

        public IEnumerable<DeviceSelection> JourneyDeviceSelections { get; private set; }

        public double JourneyCurrentJourneyProgress { get; private set; }

        public DateTime? CreatedDateTime { get; private set; }

        public DateTime? StartedDateTime { get; private set; }

        public int UnreadSettingInteractions { get; private set; }

        public int UnreadChatInteractions { get; private set; }

        public JourneyStatus JourneyStatus { get; private set; }

        /// <summary>
        /// Unlike the other properties, this flag has a public setter, so it can change after
        /// construction.
        /// </summary>
        public bool IsPrefittingCustomer
        {
            get;
            set;
        }

        public int ModuleLength
        {
            get;
            private set;
        }

        /// <summary>
        /// Stores every argument as given, with no checks; collections are kept by reference.
        /// </summary>
        public JourneyData(IEnumerable<Assignment> journeyAssignments, 
                           Customer journeyCustomer,
                           IEnumerable<DeviceSelection> journeyDeviceSelections,
                           double journeyCurrentJourneyProgress,
                           DateTime? createDateTime,
                           DateTime? startDateTime,
                           int unreadSettingInteractions,
                           int unreadChatInteractions,
                           bool isPrefittingCustomer,
                           JourneyStatus journeyStatus,
                           int moduleLength)
        {
            this.JourneyCurrentJourneyProgress = journeyCurrentJourneyProgress;
            this.JourneyDeviceSelections = journeyDeviceSelections;
            this.JourneyCustomer = journeyCustomer;
            this.JourneyAssignments = journeyAssignments;
            this.CreatedDateTime = createDateTime;
            this.StartedDateTime = startDateTime;
            this.UnreadSettingInteractions = unreadSettingInteractions;
            this.UnreadChatInteractions = unreadChatInteractions;
            this.IsPrefittingCustomer = isPrefittingCustomer;
            this.JourneyStatus = journeyStatus;
            this.ModuleLength = moduleLength;
        }

        public static JourneyData FromOnlineJourney(Journey journey)
        {
            return FromJourney(journey);
        }

        /// <summary>
        /// Same mapping as the online path; the only difference is that IsFromLocalCache is set to
        /// true afterwards.
        /// </summary>
        public static JourneyData FromOfflineJourney(Journey journey)
        {
            JourneyData journeyData = FromJourney(journey);
            journeyData.IsFromLocalCache = true;

            return journeyData;
        }

        private static JourneyData FromJourney(Journey journey)
        {
            // A null journey is replaced by a default Journey so the builder chain below can read
            // its properties; the result then carries whatever defaults Journey has.
            if (journey == null)
            {
                journey = new Journey();
            }

            // The prefitting flag is derived from the journey type: it is true only when the type
            // equals JourneyType.PREFITTING.
            return new JourneyDataBuilder().WithAssignments(journey.Assignments)
                                           .WithCustomer(journey.Customer)
                                           .WithDeviceSelections(journey.DeviceSelections)
                                           .WithCurrentJourneyProgress(journey.CurrentJourneyProgress)
                                           .WithCreatedDateTime(journey.CreateDateText)
                                           .WithStartedDateTime(journey.StartDateText)
                                           .WithUnreadSettingInteractions(journey.UnreadSettingInteractions)
                                           .WithUnreadChatInteractions(journey.UnreadChatInteractions)
                                           .WithPrefittingFlag(journey.JourneyType.Equals(JourneyType.PREFITTING))
                                           .WithJourneyStatus(journey.JourneyStatus)
                                           .WithModuleLength(journey.ModuleLength)
                                           .Build();
        }

        /// <summary>
        /// Only the status goes into the new Journey; assignments, customer and every other field
        /// are not carried back.
        /// </summary>
        public Journey ToJourney()
        {
            return new JourneyBuilder()
                .WithJourneyStatus(JourneyStatus)
                .Build();
        }
    }
}
