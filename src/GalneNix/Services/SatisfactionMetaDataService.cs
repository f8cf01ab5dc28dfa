/*
 * Keeps satisfaction-related timestamps and a scheduling flag in the local value store under fixed
 * keys. The Store methods write DateTime.UtcNow. The date properties read the stored value back
 * converted to local time and substitute a default when nothing has been stored.
 */
using System;

namespace GalneNix.Services
{
    public class SatisfactionMetaDataService
    {
        private const string SatisfactionConnectedOn = "SatisfactionConnectedOn";
        private const string LastSatisfactionRating = "LastSatisfactionRate";
        private const string LastSatisfactionView = "LastSatisfactionView";
        private const string NotificationsAlreadyScheduledKey = "NotificationsAlreadyScheduled";

        readonly ILocalValueStoreService _localValueStoreService;

        public SatisfactionMetaDataService(ILocalValueStoreService localValueStoreService)
        {
            _localValueStoreService = localValueStoreService;
        }

        public virtual DateTime ConnectedOnDate
        {
            // Before StoreConnectedOnDate has run, this reads as the current time, and that value
            // is not written back, so it moves forward on every read.
            get { return FromNullableTDefaultToToday(_localValueStoreService.ReadDateTimeValue(SatisfactionConnectedOn)).ToLocalTime(); }
        }

        public virtual DateTime LastViewedDate
        {
            // Before the matching Store call this is DateTime.MinValue passed through ToLocalTime,
            // so comparisons treat it as long past; LastRatingDate behaves the same.
            get { return FromNullable(_localValueStoreService.ReadDateTimeValue(LastSatisfactionView)).ToLocalTime(); }
        }

        public virtual DateTime LastRatingDate
        {
            get { return FromNullable(_localValueStoreService.ReadDateTimeValue(LastSatisfactionRating)).ToLocalTime(); }
        }

        public bool NotificationsAlreadyScheduled
        {
            get
            {
                var valueOrNull = _localValueStoreService.ReadBoolValue(NotificationsAlreadyScheduledKey);
                // A flag that was never stored reads as false.
                return valueOrNull != null && valueOrNull.Value;
            }
        }

        private static DateTime FromNullable(DateTime? nullableDateTime)
        {
            return nullableDateTime ?? DateTime.MinValue;
        }

        private static DateTime FromNullableTDefaultToToday(DateTime? nullableDateTime)
        {
            return nullableDateTime ?? DateTime.UtcNow;
        }

        public void StoreLastSatisfactionRate()
        {
            _localValueStoreService.StoreDateTimeValue(LastSatisfactionRating, DateTime.UtcNow);
        }

        public void StoreLastSatisfactionView()
        {
            _localValueStoreService.StoreDateTimeValue(LastSatisfactionView, DateTime.UtcNow);
        }

        public void StoreConnectedOnDate()
        {
            _localValueStoreService.StoreDateTimeValue(SatisfactionConnectedOn, DateTime.UtcNow);
        }

        public void SetNotificationsAlreadyScheduledFlag()
        {
            _localValueStoreService.StoreBoolValue(NotificationsAlreadyScheduledKey, true);
        }

        /// <summary>
        /// Stores false rather than removing the key; reading treats this the same as never set.
        /// </summary>
        public void ResetNotificationsAlreadyScheduledFlag()
        {
            _localValueStoreService.StoreBoolValue(NotificationsAlreadyScheduledKey, false);
        }
    }
}
