using BluetoothLE.Core.BusinessLayer.DataStructures;
using Foundation.Core.BusinessLayer.Configuration;
using SQLite.Net;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BluetoothLE.Core.DataLayer
    {
    /// <summary>
    /// Local SQLite store for the device record and the per-day summary and calculation-details
    /// rows. It serves both repository interfaces, so one connection backs both repositories.
    /// </summary>
    public class BleDataBase: SQLiteConnection, DataAccessLayer.IDeviceInformationRepository,
                                DataAccessLayer.IFb4HDataRepository
        {
        /// <summary>
        /// Constructor to create the entry for the Hearing aid devices with database locator
        /// </summary>
        public BleDataBase()
            : base(AppData.SqLitePlatform, AppData.DbPath)
            {
            // Tables are created on every construction. This has to happen before any query,
            // because each method below assumes the tables exist.
            CreateTable<DeviceInformation>();
            CreateTable<Fb4HCalculationDetails>();
            CreateTable<Fb4HSummary>();
            }
        public DeviceInformation GetDeviceInformation(int id)
            {
            // SaveDeviceInformation inserts only into an empty table, so at most one device row is
            // expected. The first row is returned whatever id is passed.
            return Table<DeviceInformation>().FirstOrDefault();
            }

        /// <summary>
        /// Inserts when no device row exists yet; otherwise overwrites the existing row. With
        /// defaultRecord true, an existing row is left untouched, so a default can seed an empty
        /// table without clobbering real data. Returns the affected row count, or 0 when nothing
        /// was written.
        /// </summary>
        public int SaveDeviceInformation(DeviceInformation record, bool defaultRecord = false)
            {
            var result = 0;
            try
                {
                if (!Table<DeviceInformation>().Any())
                    {
                    // No device information exists, so insert a new one
                    result = Insert(record);
                    }
                else if (!defaultRecord)
                    {
                    // A device record already exists, so update it
                    result = Update(record);
                    }
                }
            catch (ArgumentNullException) // If any argument is null, insertion/update will not happen
                {
                result = 0;
                }

            // Return 0 if any error occurred, else return the status
            return result;
            }

        public int SaveFb4HCalculationDetails(Fb4HCalculationDetails fb4HCalculationDetails,
                                              bool defaultRecord = false)
            {
            var result = 0;
            try
                {
                // Rows are matched by their Date string, so one row per date. A second save for
                // the same date updates the row instead of adding a duplicate.
                if (Table<Fb4HCalculationDetails>().Count(v => v.Date == fb4HCalculationDetails.Date) == 0)
                    {
                    // No record exists, so insert a new one
                    result = Insert(fb4HCalculationDetails);
                    }
                else if (!defaultRecord)
                    {
                    // A record already exists, so update it
                    result = Update(fb4HCalculationDetails);
                    }
                }
            catch (ArgumentNullException) // If any argument is null, insertion/update will not happen
                {
                result = 0;
                }
            // Return 0 if any error occurred, else return the status
            return result;
            }

        /// <summary>
        /// Same rule as the calculation details: insert for a new date, update an existing date
        /// unless defaultRecord is true, and return 0 when nothing was written.
        /// </summary>
        public int SaveFb4HSummary(Fb4HSummary fb4HSummary, bool defaultRecord = false)
            {
            var result = 0;

            try
                {
                if (Table<Fb4HSummary>().Count(v => v.Date == fb4HSummary.Date) == 0)
                    {
                    // No record exists, so insert a new one
                    result = Insert(fb4HSummary);
                    }
                else if (!defaultRecord)
                    {
                    // A record already exists, so update it
                    result = Update(fb4HSummary);
                    }
                }
            catch (ArgumentNullException) // If any argument is null, insertion/update will not happen
                {
                result = 0;
                }
            // Return 0 if any error occurred, else return the status
            return result;
            }

        public Fb4HCalculationDetails GetFb4HCalculationDetails(string date)
            {
            try
                {
                return Table<Fb4HCalculationDetails>().FirstOrDefault(v => v.Date == date);
                }
            catch (ArgumentNullException)
                {
                // If argument is null, query will not happen
                return null;
                }
            }

        /// <summary>
        /// Unlike the other getters, this one catches every exception, so any query failure reads
        /// as "no summary for this date".
        /// </summary>
        public Fb4HSummary GetFb4HSummary(string date)
            {
            try
                {
                return Table<Fb4HSummary>().FirstOrDefault(v => v.Date == date);
                }
            catch (Exception)
                {
                // If the query fails, no record is returned
                return null;
                }
            }
        public IList<Fb4HSummary> GetAllFb4HSummary()
            {
            IList<Fb4HSummary> getResult;
            try
                {
                getResult = Table<Fb4HSummary>().Select(i => i).ToList();
                getResult.OrderBy(arg => arg.Date);
                }
            catch (ArgumentNullException)
                {
                // If argument is null, query will not happen
                getResult = new List<Fb4HSummary>();
                }
            return getResult;
            }

        /// <summary>
        /// Removes at most one summary row, plus its calculation-details counterpart, per call, and
        /// only once more than 60 rows exist. The table therefore stays near 60 days only if this
        /// runs after each new day is saved. For example, with 62 rows, one call leaves 61.
        /// </summary>
        public void CheckFb4HDaysCount()
            {
            var rows = Table<Fb4HSummary>().Count();
            if (rows > 60)
                {
                var row = Table<Fb4HSummary>().FirstOrDefault();
                if (row != null)
                    {
                    // Both deletes use the same Date value, so the summary and the calculation
                    // details for that day go together.
                    Delete<Fb4HSummary>(row.Date);
                    Delete<Fb4HCalculationDetails>(row.Date);
                    }
                }
            }

        public int DeleteAllFb4HCalculationDetails()
            {
            return DeleteAll<Fb4HCalculationDetails>();
            }
        public int DeleteAllFb4HSummary()
            {
            return DeleteAll<Fb4HSummary>();
            }
        /// <summary>
        /// This class returns null here. The weekly figures come from Fb4HDataRepository, which
        /// derives them from the stored summaries.
        /// </summary>
        public IList<VoiceActivityWeek> GetVoiceActivityWeeks()
            {
            return null;
            }
        }
    }
