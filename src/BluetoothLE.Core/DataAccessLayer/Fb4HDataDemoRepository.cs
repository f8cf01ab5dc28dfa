/*
 * Supplies fixed in-memory FB4H data so the dashboard can be shown without a connected device. The
 * constructor builds three daily summaries, dated two days ago, yesterday and today, and three
 * weekly voice-activity entries for the weeks that contain the dates 21, 14 and 7 days back. All
 * dates are formatted by a Fb4HUtils taken from the Autofac container. The getters return these
 * prepared objects, while the save, delete and day-count methods leave them untouched. The summary
 * initializer must run first, because it resolves Fb4HUtils and the week initializer relies on it.
 */
using System;
using System.Collections.Generic;
using Autofac;
using BluetoothLE.Core.BusinessLayer.DataStructures;
using BluetoothLE.Core.BusinessLayer.Fb4H;
using Foundation.Core.BusinessLayer.Configuration;

namespace BluetoothLE.Core.DataAccessLayer
    {
    /// <summary>
    /// Demo repository with predefined records for demo purpose and to check functioning of TILE without connecting to
    /// a real device.
    /// </summary>
    public class Fb4HDataDemoRepository : IFb4HDataRepository
        {
        // Pre-defined demo FB4H Values
        private readonly IList<Fb4HSummary> _fb4hSummaryList = new List<Fb4HSummary>();
        /// <summary>
        /// Static, so every instance of this repository shares one default-constructed details
        /// object. It is never filled, and GetFb4HCalculationDetails hands out this same reference
        /// for every date.
        /// </summary>
        private static readonly Fb4HCalculationDetails _fb4HCalculationDetails = new Fb4HCalculationDetails();
        /// <summary>
        /// Set by ResolveContainerObjects, not by the constructor, so it stays null until
        /// InitDemoFb4HSummaryRecords has run.
        /// </summary>
        private Fb4HUtils _fb4hUtils;
        /// <summary>
        /// Holds three weeks, oldest first, filled once by InitVoiceActivtyWeeks.
        /// </summary>
        private IList<VoiceActivityWeek> _voiceActivityWeeks = new List<VoiceActivityWeek>();

        /// <summary>
        /// Constructor for Fb4hData Demo repository.
        /// </summary>
        public Fb4HDataDemoRepository()
            {
            // Must come first: this call resolves _fb4hUtils, and InitVoiceActivtyWeeks uses that
            // field without resolving it. Swapping these two calls would throw a
            // NullReferenceException.
            InitDemoFb4HSummaryRecords();
            // Week bounds are computed from DateTime.Now at construction time, so they stay fixed
            // for the life of this instance.
            InitVoiceActivtyWeeks();
            }

        #region IFb4HDataRepository members

        /// <summary>
        /// Method to delete demo data not available
        /// </summary>
        /// <returns>int</returns>
        public int DeleteAllFb4HCalculationDetails()
            {
            // Reports zero rows deleted while the demo data stays in place, so later reads still
            // return it.
            return 0;
            }

        /// <summary>
        /// Method to delete demo data not available
        /// </summary>
        /// <returns>int</returns>
        public int DeleteAllFb4HSummary()
            {
            // Nothing is removed, and GetAllFb4HSummary keeps returning all three records.
            return 0;
            }

        /// <summary>
        /// Return pre-defined demo records of fb4h readings for Dashboard - Fb4H cards display
        /// </summary>
        /// <returns> IList(Fb4HSummary)</returns>
        public IList<Fb4HSummary> GetAllFb4HSummary()
            {
            // Returns the field itself, not a copy, so a caller that adds or removes items changes
            // what later calls see.
            return _fb4hSummaryList;
            }

        /// <summary>
        /// Return pre-defined demo record of fb4h readings for single record CaluculationDetails Class
        /// </summary>
        public Fb4HCalculationDetails GetFb4HCalculationDetails(string date)
            {
            // The date is ignored and every call returns the shared static instance.
            return _fb4HCalculationDetails;
            }

        /// <summary>
        /// Return pre-defined demo record of fb4h readings for single record summary class
        /// </summary>
        public Fb4HSummary GetFb4HSummary(string date)
            {
            // Linear scan over the three records built at construction. A date matches only if it
            // is formatted exactly as Fb4HUtils.GetDateString formatted today, yesterday or two
            // days ago.
            foreach (Fb4HSummary i in _fb4hSummaryList)
                {
                // String.Equals compares ordinally, so today's date written in any other format
                // finds nothing.
                if (i.Date.Equals(date))
                    {
                    return i;
                    }
                }
            // Any other date, including one from three days ago, ends here with null, so callers
            // must handle a missing record.
            return null;
            }

        /// <summary>
        /// Fake method to save Fb4h Calculation Details of device into mock demo device
        /// </summary>
        /// <param name="fb4HCalculationDetails"></param>
        /// <returns>int </returns>
        public int SaveFb4HCalculationDetails(Fb4HCalculationDetails fb4HCalculationDetails, bool defaultItem = false)
            {
            // The argument is discarded and 1 is returned, so GetFb4HCalculationDetails never
            // reflects the saved object.
            return 1;
            }

        /// <summary>
        /// Fake method to save Fb4h summary of device into mock demo device
        /// </summary>
        /// <param name="fb4HSummary"></param>
        /// <returns>int</returns>
        public int SaveFb4HSummary(Fb4HSummary fb4HSummary, bool defaultItem = false)
            {
            // The record is not added to _fb4hSummaryList, so it cannot be read back through
            // GetFb4HSummary or GetAllFb4HSummary.
            return 1; // Success
            }

        /// <summary>
        /// Does nothing in Demo mode
        /// </summary>
        public void CheckFb4HDaysCount()
            {
            }

        /// <summary>
        /// Returns the pre-defined demo weekly voice activity
        /// </summary>
        /// <returns>IList (VoiceActivityWeek)</returns>
        public IList<VoiceActivityWeek> GetVoiceActivityWeeks()
            {
            // Returns the live list built by InitVoiceActivtyWeeks, in the order three weeks ago,
            // two weeks ago, last week. None of the entries is flagged as the current week.
            return _voiceActivityWeeks;
            }

        #endregion

        /// <summary>
        /// Concreate classes, which possibly is passed from outside of this class (e.g. dependency injection) are being
        /// referenced, where required. They are used to get common-services work.
        /// </summary>
        private void ResolveContainerObjects()
            {
            // A child scope of the shared container is used only to resolve the helper. The
            // resolved reference is kept in _fb4hUtils after the scope ends, and every later date
            // formatting goes through it.
            using (var scope = AutofacContainer.IoCContainer.BeginLifetimeScope())
                {
                _fb4hUtils = scope.Resolve<Fb4HUtils>();
                }
            }

        /// <summary>
        /// Builds three summaries, oldest first, each with an Id equal to its list index. Dates
        /// come from DateTime.Today, so each record's date is fixed when the repository is created
        /// and does not move if the instance outlives midnight.
        /// </summary>
        private void InitDemoFb4HSummaryRecords()
            {
            // This call is the only place _fb4hUtils gets set, so it has to stay ahead of the
            // first GetDateString call below.
            ResolveContainerObjects();
            var fb4hDeviceData = new Fb4HSummary();
            // index 0, record of two days ago
            fb4hDeviceData.Id = 0;
            // Two days before today, formatted by GetDateString; GetFb4HSummary compares against
            // this exact string.
            fb4hDeviceData.Date = _fb4hUtils.GetDateString(DateTime.Today.AddDays(-2));
            fb4hDeviceData.AveragedB = 32;
            fb4hDeviceData.MaximumdB = 90;
            fb4hDeviceData.Low = 40;
            fb4hDeviceData.Moderate = 30;
            fb4hDeviceData.High = 40;
            fb4hDeviceData.UsageTimeCounter = 675;
            // Each record uses a different listening effort level (Level4, Level2 and Level5 in
            // list order), and all three mark it as available.
            fb4hDeviceData.ListeningEffort = EnumListeningEffortLevel.Level4;
            fb4hDeviceData.IsListeningEffortAvailable = true;
            // Mean1 to Mean48 are fixed demo values. The next record differs from this one only in
            // Mean6, Mean17, Mean21, Mean23 and Mean33.
            fb4hDeviceData.Mean1 = 2;
            fb4hDeviceData.Mean2 = 4;
            fb4hDeviceData.Mean3 = 6;
            fb4hDeviceData.Mean4 = 8;
            fb4hDeviceData.Mean5 = 10;
            fb4hDeviceData.Mean6 = 52;
            fb4hDeviceData.Mean7 = 16;
            fb4hDeviceData.Mean8 = 18;
            fb4hDeviceData.Mean9 = 20;
            fb4hDeviceData.Mean10 = 82;
            fb4hDeviceData.Mean11 = 26;
            fb4hDeviceData.Mean12 = 28;
            fb4hDeviceData.Mean13 = 30;
            fb4hDeviceData.Mean14 = 32;
            fb4hDeviceData.Mean15 = 36;
            fb4hDeviceData.Mean16 = 68;
            fb4hDeviceData.Mean17 = 46;
            fb4hDeviceData.Mean18 = 50;
            fb4hDeviceData.Mean19 = 52;
            fb4hDeviceData.Mean20 = 60;
            fb4hDeviceData.Mean21 = 64;
            fb4hDeviceData.Mean22 = 80;
            fb4hDeviceData.Mean23 = 90;
            fb4hDeviceData.Mean24 = 80;
            fb4hDeviceData.Mean25 = 64;
            fb4hDeviceData.Mean26 = 60;
            fb4hDeviceData.Mean27 = 56;
            fb4hDeviceData.Mean28 = 50;
            fb4hDeviceData.Mean29 = 46;
            fb4hDeviceData.Mean30 = 68;
            fb4hDeviceData.Mean31 = 36;
            fb4hDeviceData.Mean32 = 32;
            fb4hDeviceData.Mean33 = 30;
            fb4hDeviceData.Mean34 = 28;
            fb4hDeviceData.Mean35 = 82;
            fb4hDeviceData.Mean36 = 18;
            fb4hDeviceData.Mean37 = 16;
            fb4hDeviceData.Mean38 = 14;
            fb4hDeviceData.Mean39 = 52;
            fb4hDeviceData.Mean40 = 10;
            fb4hDeviceData.Mean41 = 8;
            fb4hDeviceData.Mean42 = 6;
            fb4hDeviceData.Mean43 = 4;
            fb4hDeviceData.Mean44 = 4;
            fb4hDeviceData.Mean45 = 2;
            fb4hDeviceData.Mean46 = 2;
            fb4hDeviceData.Mean47 = 10;
            fb4hDeviceData.Mean48 = 20;
            // Add keeps a reference, so the variable is pointed at a new object before the next
            // record is filled. Writing into this object again would alter the stored entry.
            _fb4hSummaryList.Add(fb4hDeviceData);

            // index 1, yesterday's record
            fb4hDeviceData = new Fb4HSummary();
            fb4hDeviceData.Id = 1;
            // Yesterday, one day after the first record's date.
            fb4hDeviceData.Date = _fb4hUtils.GetDateString(DateTime.Today.AddDays(-1));
            fb4hDeviceData.AveragedB = 44;
            fb4hDeviceData.MaximumdB = 82;
            fb4hDeviceData.Low = 25;
            fb4hDeviceData.Moderate = 35;
            fb4hDeviceData.High = 50;
            fb4hDeviceData.UsageTimeCounter = 570;
            fb4hDeviceData.ListeningEffort = EnumListeningEffortLevel.Level2;
            fb4hDeviceData.IsListeningEffortAvailable = true;
            fb4hDeviceData.Mean1 = 2;
            fb4hDeviceData.Mean2 = 4;
            fb4hDeviceData.Mean3 = 6;
            fb4hDeviceData.Mean4 = 8;
            fb4hDeviceData.Mean5 = 10;
            fb4hDeviceData.Mean6 = 41;
            fb4hDeviceData.Mean7 = 16;
            fb4hDeviceData.Mean8 = 18;
            fb4hDeviceData.Mean9 = 20;
            fb4hDeviceData.Mean10 = 82;
            fb4hDeviceData.Mean11 = 26;
            fb4hDeviceData.Mean12 = 28;
            fb4hDeviceData.Mean13 = 30;
            fb4hDeviceData.Mean14 = 32;
            fb4hDeviceData.Mean15 = 36;
            fb4hDeviceData.Mean16 = 68;
            fb4hDeviceData.Mean17 = 14;
            fb4hDeviceData.Mean18 = 50;
            fb4hDeviceData.Mean19 = 52;
            fb4hDeviceData.Mean20 = 60;
            fb4hDeviceData.Mean21 = 23;
            fb4hDeviceData.Mean22 = 80;
            fb4hDeviceData.Mean23 = 7;
            fb4hDeviceData.Mean24 = 80;
            fb4hDeviceData.Mean25 = 64;
            fb4hDeviceData.Mean26 = 60;
            fb4hDeviceData.Mean27 = 56;
            fb4hDeviceData.Mean28 = 50;
            fb4hDeviceData.Mean29 = 46;
            fb4hDeviceData.Mean30 = 68;
            fb4hDeviceData.Mean31 = 36;
            fb4hDeviceData.Mean32 = 32;
            fb4hDeviceData.Mean33 = 15;
            fb4hDeviceData.Mean34 = 28;
            fb4hDeviceData.Mean35 = 82;
            fb4hDeviceData.Mean36 = 18;
            fb4hDeviceData.Mean37 = 16;
            fb4hDeviceData.Mean38 = 14;
            fb4hDeviceData.Mean39 = 52;
            fb4hDeviceData.Mean40 = 10;
            fb4hDeviceData.Mean41 = 8;
            fb4hDeviceData.Mean42 = 6;
            fb4hDeviceData.Mean43 = 4;
            fb4hDeviceData.Mean44 = 4;
            fb4hDeviceData.Mean45 = 2;
            fb4hDeviceData.Mean46 = 2;
            fb4hDeviceData.Mean47 = 10;
            fb4hDeviceData.Mean48 = 20;
            _fb4hSummaryList.Add(fb4hDeviceData);

            // index 2, last (today) day record
            fb4hDeviceData = new Fb4HSummary();
            fb4hDeviceData.Id = 2;
            // Today's date, so GetFb4HSummary finds this record when it is given today's formatted
            // date.
            fb4hDeviceData.Date = _fb4hUtils.GetDateString(DateTime.Today);
            fb4hDeviceData.AveragedB = 36;
            fb4hDeviceData.MaximumdB = 84;
            fb4hDeviceData.Low = 20;
            fb4hDeviceData.Moderate = 20;
            fb4hDeviceData.High = 60;
            fb4hDeviceData.UsageTimeCounter = 555;
            fb4hDeviceData.ListeningEffort = EnumListeningEffortLevel.Level5;
            fb4hDeviceData.IsListeningEffortAvailable = true;
            // Relative to yesterday's record, only Mean1, Mean6, Mean27, Mean31, Mean32 and Mean48
            // differ.
            fb4hDeviceData.Mean1 = 82;
            fb4hDeviceData.Mean2 = 4;
            fb4hDeviceData.Mean3 = 6;
            fb4hDeviceData.Mean4 = 8;
            fb4hDeviceData.Mean5 = 10;
            fb4hDeviceData.Mean6 = 20;
            fb4hDeviceData.Mean7 = 16;
            fb4hDeviceData.Mean8 = 18;
            fb4hDeviceData.Mean9 = 20;
            fb4hDeviceData.Mean10 = 82;
            fb4hDeviceData.Mean11 = 26;
            fb4hDeviceData.Mean12 = 28;
            fb4hDeviceData.Mean13 = 30;
            fb4hDeviceData.Mean14 = 32;
            fb4hDeviceData.Mean15 = 36;
            fb4hDeviceData.Mean16 = 68;
            fb4hDeviceData.Mean17 = 14;
            fb4hDeviceData.Mean18 = 50;
            fb4hDeviceData.Mean19 = 52;
            fb4hDeviceData.Mean20 = 60;
            fb4hDeviceData.Mean21 = 23;
            fb4hDeviceData.Mean22 = 80;
            fb4hDeviceData.Mean23 = 7;
            fb4hDeviceData.Mean24 = 80;
            fb4hDeviceData.Mean25 = 64;
            fb4hDeviceData.Mean26 = 60;
            fb4hDeviceData.Mean27 = 5;
            fb4hDeviceData.Mean28 = 50;
            fb4hDeviceData.Mean29 = 46;
            fb4hDeviceData.Mean30 = 68;
            fb4hDeviceData.Mean31 = 83;
            fb4hDeviceData.Mean32 = 29;
            fb4hDeviceData.Mean33 = 15;
            fb4hDeviceData.Mean34 = 28;
            fb4hDeviceData.Mean35 = 82;
            fb4hDeviceData.Mean36 = 18;
            fb4hDeviceData.Mean37 = 16;
            fb4hDeviceData.Mean38 = 14;
            fb4hDeviceData.Mean39 = 52;
            fb4hDeviceData.Mean40 = 10;
            fb4hDeviceData.Mean41 = 8;
            fb4hDeviceData.Mean42 = 6;
            fb4hDeviceData.Mean43 = 4;
            fb4hDeviceData.Mean44 = 4;
            fb4hDeviceData.Mean45 = 2;
            fb4hDeviceData.Mean46 = 2;
            fb4hDeviceData.Mean47 = 10;
            fb4hDeviceData.Mean48 = 2;
            _fb4hSummaryList.Add(fb4hDeviceData);
            }

        /// <summary>
        /// Uses _fb4hUtils without resolving it, so it must run after InitDemoFb4HSummaryRecords.
        /// </summary>
        private void InitVoiceActivtyWeeks()
            {
            // Three weeks ago
            var demoVoiceActivityWeeks = new VoiceActivityWeek();
            // Unlike DateTime.Today in the summaries, DateTime.Now keeps the time of day; the week
            // bounds come from FirstDayOfWeek and LastDayOfWeek of this date. For example, on a
            // Thursday, 21 days back is also a Thursday, so the entry spans the week containing
            // that Thursday, three weeks before the current one.
            DateTime currentDate = DateTime.Now.AddDays(-21);

            // Only FromDate and ToDate carry dates. They are formatted with GetOvdDateString, not
            // with the GetDateString used for the summaries.
            demoVoiceActivityWeeks.FromDate = _fb4hUtils.GetOvdDateString(_fb4hUtils.FirstDayOfWeek(currentDate));
            demoVoiceActivityWeeks.ToDate = _fb4hUtils.GetOvdDateString(_fb4hUtils.LastDayOfWeek(currentDate));
            // Every day below is given a communication bar, so this flag is set to true.
            demoVoiceActivityWeeks.IsAnyVoiceActivityAvailable = true;
            demoVoiceActivityWeeks.IsCurrentWeek = false;
            // The per-day Date is left empty, and only CommunicationBar varies between days and
            // weeks.
            demoVoiceActivityWeeks.Monday = new VoiceActivityDay
                {
                Date = "",
                IsCommunicationBarAvailable = true,
                CommunicationBar = 33
                };
            demoVoiceActivityWeeks.Tuesday = new VoiceActivityDay {
                Date = "",
                IsCommunicationBarAvailable = true,
                CommunicationBar = 55
                };
            demoVoiceActivityWeeks.Wednesday = new VoiceActivityDay
                {
                Date = "",
                IsCommunicationBarAvailable = true,
                CommunicationBar = 97
                };
            demoVoiceActivityWeeks.Thursday = new VoiceActivityDay {
                Date = "",
                IsCommunicationBarAvailable = true,
                CommunicationBar = 20
                };
            demoVoiceActivityWeeks.Friday = new VoiceActivityDay
                {
                Date = "",
                IsCommunicationBarAvailable = true,
                CommunicationBar = 69
                };
            demoVoiceActivityWeeks.Saturday = new VoiceActivityDay {
                Date = "",
                IsCommunicationBarAvailable = true,
                CommunicationBar = 45
                };
            demoVoiceActivityWeeks.Sunday = new VoiceActivityDay
                {
                Date = "",
                IsCommunicationBarAvailable = true,
                CommunicationBar = 30
                };

            // Added first, so index 0 is the oldest week. A new VoiceActivityWeek is created below
            // because Add stores this reference.
            _voiceActivityWeeks.Add(demoVoiceActivityWeeks);

            // Two weeks ago
            demoVoiceActivityWeeks = new VoiceActivityWeek();

            // Fourteen days back lands in the week after the previous entry's week.
            currentDate = DateTime.Now.AddDays(-14);
            demoVoiceActivityWeeks.FromDate = _fb4hUtils.GetOvdDateString(_fb4hUtils.FirstDayOfWeek(currentDate));
            demoVoiceActivityWeeks.ToDate = _fb4hUtils.GetOvdDateString(_fb4hUtils.LastDayOfWeek(currentDate));
            demoVoiceActivityWeeks.IsAnyVoiceActivityAvailable = true;
            demoVoiceActivityWeeks.IsCurrentWeek = false;
            demoVoiceActivityWeeks.Monday = new VoiceActivityDay
                {
                Date = "",
                IsCommunicationBarAvailable = true,
                CommunicationBar = 20
                };
            demoVoiceActivityWeeks.Tuesday = new VoiceActivityDay {
                Date = "",
                IsCommunicationBarAvailable = true,
                CommunicationBar = 10
                };
            demoVoiceActivityWeeks.Wednesday = new VoiceActivityDay
                {
                Date = "",
                IsCommunicationBarAvailable = true,
                CommunicationBar = 30
                };
            demoVoiceActivityWeeks.Thursday = new VoiceActivityDay {
                Date = "",
                IsCommunicationBarAvailable = true,
                CommunicationBar = 70
                };
            demoVoiceActivityWeeks.Friday = new VoiceActivityDay
                {
                Date = "",
                IsCommunicationBarAvailable = true,
                CommunicationBar = 50
                };
            demoVoiceActivityWeeks.Saturday = new VoiceActivityDay {
                Date = "",
                IsCommunicationBarAvailable = true,
                CommunicationBar = 40
                };
            demoVoiceActivityWeeks.Sunday = new VoiceActivityDay
                {
                Date = "",
                IsCommunicationBarAvailable = true,
                CommunicationBar = 90
                };

            // Stored at index 1, between the oldest week and last week.
            _voiceActivityWeeks.Add(demoVoiceActivityWeeks);

            // Last week
            demoVoiceActivityWeeks = new VoiceActivityWeek();

            // Seven days back gives the week just before the current one. The current week itself
            // gets no entry, which is consistent with IsCurrentWeek being false for all three.
            currentDate = DateTime.Now.AddDays(-7);
            demoVoiceActivityWeeks.FromDate = _fb4hUtils.GetOvdDateString(_fb4hUtils.FirstDayOfWeek(currentDate));
            demoVoiceActivityWeeks.ToDate = _fb4hUtils.GetOvdDateString(_fb4hUtils.LastDayOfWeek(currentDate));
            demoVoiceActivityWeeks.IsAnyVoiceActivityAvailable = true;
            demoVoiceActivityWeeks.IsCurrentWeek = false;
            demoVoiceActivityWeeks.Monday = new VoiceActivityDay
                {
                Date = "",
                IsCommunicationBarAvailable = true,
                CommunicationBar = 56
                };
            demoVoiceActivityWeeks.Tuesday = new VoiceActivityDay {
                Date = "",
                IsCommunicationBarAvailable = true,
                CommunicationBar = 80
                };
            demoVoiceActivityWeeks.Wednesday = new VoiceActivityDay
                {
                Date = "",
                IsCommunicationBarAvailable = true,
                CommunicationBar = 15
                };
            demoVoiceActivityWeeks.Thursday = new VoiceActivityDay {
                Date = "",
                IsCommunicationBarAvailable = true,
                CommunicationBar = 35
                };
            demoVoiceActivityWeeks.Friday = new VoiceActivityDay
                {
                Date = "",
                IsCommunicationBarAvailable = true,
                CommunicationBar = 90
                };
            demoVoiceActivityWeeks.Saturday = new VoiceActivityDay {
                Date = "",
                IsCommunicationBarAvailable = true,
                CommunicationBar = 25
                };
            demoVoiceActivityWeeks.Sunday = new VoiceActivityDay
                {
                Date = "",
                IsCommunicationBarAvailable = true,
                CommunicationBar = 40
                };

            // Last entry, at index 2; the list now holds exactly three weeks, and this class does
            // not change it afterwards.
            _voiceActivityWeeks.Add(demoVoiceActivityWeeks);
            }
        }
    }
