/*
 * Turns stored summary records into per-week views of communication bar data and formats dates for
 * display. Summary dates arrive as MMddyyyy strings. GetVoiceActivityWeeks groups them by a
 * year-and-week key and fills one VoiceActivityWeek per key with seven dd.MM.yyyy days. It then
 * joins weeks that New Year splits in two, and makes sure the current week exists with today
 * marked. GetLocalizedDate and IsValidDate first resolve the configuration and summary data
 * managers from the Autofac container and store them in fields on every call. Date checks and the
 * today flag use the local clock through DateTime.Now.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Autofac;
using BluetoothLE.Core.BusinessLayer.DataStructures;
using BluetoothLE.Core.BusinessLayer.DBManager;
using Foundation.Core.BusinessLayer.Configuration;
using Foundation.Core.BusinessLayer.DBManager;

namespace BluetoothLE.Core.BusinessLayer.Fb4H
{
    public class Fb4HUtils
    {
        /// <summary>
        /// Format of the Date strings in stored summary records; for example, 3 Feb 2025 is
        /// "02032025".
        /// </summary>
        public const string DateFormat = "MMddyyyy";
        /// <summary>
        /// Format of the day and week dates placed in VoiceActivityWeek, for example "03.02.2025".
        /// MergeFirstAndLastWeek parses them back with this same format.
        /// </summary>
        public const string OvdDateFormat = "dd.MM.yyyy";

        /// <summary>
        /// Set only by ResolveContainerObjects, so it stays null until GetLocalizedDate or
        /// IsValidDate has run.
        /// </summary>
        private IFoundationConfigurationManager _configurationManger;
        private IFb4HDataManager _fb4HDataManager;

        public DateTime GetDateObject(String dateString)
        {
            // ParseExact with a null provider uses the current culture. It throws FormatException
            // unless the string matches MMddyyyy exactly, as "02032025" does for 3 Feb 2025.
            return DateTime.ParseExact(dateString, DateFormat, null);
        }

        public String GetDateString(DateTime dateObject)
        {
            return dateObject.ToString(DateFormat);
        }

        public DateTime GetOvdDateObject(String dateString)
        {
            // Reverses GetOvdDateString: "09.02.2025" gives 9 Feb 2025 at midnight, and any other
            // layout throws FormatException.
            return DateTime.ParseExact(dateString, OvdDateFormat, null);
        }

        public String GetOvdDateString(DateTime dateObject)
        {
            return dateObject.ToString(OvdDateFormat);
        }

        public String GetLocalizedDate(DateTime date, bool withYear)
        {
            // Resolves the managers again so that the language setting read next is current.
            ResolveContainerObjects();
            String localizedDate;
            // The culture sets the day and month names. In en-US, 3 Feb 2025 gives "Mon, 03 Feb
            // 2025", or "Mon, 03 Feb" without the year.
            CultureInfo ci = new CultureInfo(GetCultureString(_configurationManger.Language));
            if (withYear)
            {
                localizedDate = date.ToString("ddd, dd MMM yyyy", ci);
            }
            else
            {
                localizedDate = date.ToString("ddd, dd MMM", ci);
            }
            return localizedDate;
        }

        private void ResolveContainerObjects()
        {
            // Each call opens a new lifetime scope, resolves both managers and disposes the scope
            // on leaving the block; the resolved objects stay in the fields afterwards.
            using (ILifetimeScope scope = AutofacContainer.IoCContainer.BeginLifetimeScope())
            {
                _configurationManger = scope.Resolve<IFoundationConfigurationManager>();
                _fb4HDataManager = scope.Resolve<IFb4HDataManager>();
            }
        }

        /// <summary>
        /// Maps the app language to a culture name for CultureInfo. Norwegian maps to "nb-NO", and
        /// any language without a case falls back to "en-US".
        /// </summary>
        private String GetCultureString(EnumLanguage lang)
        {
            String culture = null;
            switch (lang)
            {
                case EnumLanguage.English:
                    culture = "en-US";
                    break;
                case EnumLanguage.German:
                    culture = "de-DE";
                    break;
                case EnumLanguage.Chinese:
                    culture = "zh-CN";
                    break;
                case EnumLanguage.Taiwanese:
                    culture = "zh-TW";
                    break;
                case EnumLanguage.Japanese:
                    culture = "ja-JP";
                    break;
                case EnumLanguage.Dutch:
                    culture = "nl-NL";
                    break;
                case EnumLanguage.Italian:
                    culture = "it-IT";
                    break;
                case EnumLanguage.Spanish:
                    culture = "es-ES";
                    break;
                case EnumLanguage.French:
                    culture = "fr-FR";
                    break;
                case EnumLanguage.Norwegian:
                    culture = "nb-NO";
                    break;
                case EnumLanguage.Turkish:
                    culture = "tr-TR";
                    break;
                case EnumLanguage.Czech:
                    culture = "cs-CZ";
                    break;
                case EnumLanguage.Poland:
                    culture = "pl-PL";
                    break;
                case EnumLanguage.Portuguese:
                    culture = "pt-PT";
                    break;
                case EnumLanguage.Danish:
                    culture = "da-DK";
                    break;
                case EnumLanguage.Swedish:
                    culture = "sv-SE";
                    break;
                case EnumLanguage.Russian:
                    culture = "ru-RU";
                    break;
                case EnumLanguage.Korean:
                    culture = "ko-KR";
                    break;
                case EnumLanguage.Hungarian:
                    culture = "hu-HU";
                    break;
                default:
                    culture = "en-US";
                    break;
            }
            return culture;
        }

        /// <summary>
        /// A date is valid only when it is not in the future and not before the first stored
        /// summary. The first element of the summary list is taken to be the oldest. An empty list
        /// makes every date invalid.
        /// </summary>
        public Boolean IsValidDate(DateTime date)
        {
            ResolveContainerObjects();
            // The comparison includes the time of day, so any moment of today up to now passes
            // this check.
            if (DateTime.Compare(date, DateTime.Now) > 0)
            {
                return false;
            }

            // Each call fetches the whole summary list again, only to read its first entry.
            var fb4HSummaryData = _fb4HDataManager.GetAllFb4HSummary();
            if (fb4HSummaryData.Count == 0)
            {
                return false;
            }
            // If the first entry's Date does not match MMddyyyy, this throws FormatException,
            // which this method does not catch.
            var oldestRecordedDate = GetDateObject(fb4HSummaryData[0].Date);

            // A date equal to the oldest one is valid. The oldest date is parsed at midnight, so a
            // later time on that same day also passes.
            if (DateTime.Compare(date, oldestRecordedDate) < 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        ///     Converts the datetime object into weeknumber format (yyyy-ww).
        /// </summary>
        /// <param name="date"></param>
        /// <returns>
        ///     It returns the week number based on (ISO 8601). First day of that week is
        ///     Monday. Valid semantic range is 01 (first week) - 53 (last week).
        /// </returns>
        private String GetWeekNumber(DateTime date)
        {
            // Uses ISO-style rules: weeks start on Monday and week 1 is the one holding at least
            // four days of the new year. The year prefix is the calendar year of the date, not the
            // ISO week-year, and a December date stays in week 53. So 30 Dec 2024 gives "2024-53"
            // and 2 Jan 2025 of the same week "2025-01"; 28 Dec 2020 and 1 Jan 2021 give "2020-53"
            // and "2021-53".
            var weekNumber = CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(date, CalendarWeekRule.FirstFourDayWeek,
                DayOfWeek.Monday);
            // Pads the week to two digits, so week 5 of 2025 gives "2025-05" and week 12 gives
            // "2025-12"; the edge checks below rely on the last two characters.
            if (weekNumber < 10)
            {
                return date.Year + "-0" + weekNumber;
            }
            return date.Year + "-" + weekNumber;
        }

        /// <summary>
        ///     It process fb4h summary into week div.
        /// </summary>
        /// <param name="fb4HSummaryList"></param>
        /// <returns>list of weeks, VoiceActivityWeek</returns>
        public IList<VoiceActivityWeek> GetVoiceActivityWeeks(IList<Fb4HSummary> fb4HSummaryList)
        {
            // Any exception in the steps below, such as a FormatException from a bad Date string,
            // makes the method return null instead of a list, so callers must handle null.
            try
            {
                IDictionary<String, VoiceActivityWeek> voiceActivityWeeks = new Dictionary<String, VoiceActivityWeek>();
                // A null or empty input skips grouping, and the result then holds only the current
                // week.
                if ((fb4HSummaryList != null) && (fb4HSummaryList.Count > 0))
                {
                    // Records are grouped by the GetWeekNumber key. Records under one key share
                    // the year and the week number, so they lie in one Monday-to-Sunday week.
                    IDictionary<String, IList<Fb4HSummary>> weeksWithDayRecords =
                        new Dictionary<String, IList<Fb4HSummary>>();

                    for (int i = 0; i < fb4HSummaryList.Count; i++)
                    {
                        DateTime dateObject = GetDateObject(fb4HSummaryList[i].Date);
                        String week = GetWeekNumber(dateObject);
                        // An existing key gets the record appended to its list. The inner else
                        // branch starts a new list only when the stored one is null or empty.
                        if (weeksWithDayRecords.ContainsKey(week))
                        {
                            IList<Fb4HSummary> records = null;
                            weeksWithDayRecords.TryGetValue(week, out records);
                            if (records != null && records.Count > 0)
                            {
                                records.Add(fb4HSummaryList[i]);
                            }
                            else
                            {
                                records = new List<Fb4HSummary> {fb4HSummaryList[i]};
                            }
                            weeksWithDayRecords[week] = records;
                        }
                        else
                        {
                            weeksWithDayRecords.Add(week, new List<Fb4HSummary> {fb4HSummaryList[i]});
                        }
                    }

                    IList<String> edgeWeeks = new List<String>();
                    foreach (var v in weeksWithDayRecords)
                    {
                        // The week's dates come from the group's first record, since all records
                        // in the group share the same Monday.
                        VoiceActivityWeek voiceActivityWeek = CreateNewVoiceActivityWeek(GetDateObject(v.Value[0].Date));

                        foreach (Fb4HSummary fb4hSummary in v.Value)
                        {
                            // The flag turns true once any record of the week has data, and this
                            // loop never sets it back to false.
                            if (fb4hSummary.IsCommunicationBarAvailable)
                            {
                                voiceActivityWeek.IsAnyVoiceActivityAvailable = true;
                            }

                            // Each record fills the slot for its weekday. When two records share a
                            // date, the slot keeps the one that comes later in the input list.
                            switch (GetDateObject(fb4hSummary.Date).DayOfWeek)
                            {
                                case DayOfWeek.Monday:
                                    voiceActivityWeek.Monday.IsCommunicationBarAvailable =
                                        fb4hSummary.IsCommunicationBarAvailable;
                                    voiceActivityWeek.Monday.CommunicationBar = fb4hSummary.CommunicationBar;
                                    break;
                                case DayOfWeek.Tuesday:
                                    voiceActivityWeek.Tuesday.IsCommunicationBarAvailable =
                                        fb4hSummary.IsCommunicationBarAvailable;
                                    voiceActivityWeek.Tuesday.CommunicationBar = fb4hSummary.CommunicationBar;
                                    break;
                                case DayOfWeek.Wednesday:
                                    voiceActivityWeek.Wednesday.IsCommunicationBarAvailable =
                                        fb4hSummary.IsCommunicationBarAvailable;
                                    voiceActivityWeek.Wednesday.CommunicationBar = fb4hSummary.CommunicationBar;
                                    break;
                                case DayOfWeek.Thursday:
                                    voiceActivityWeek.Thursday.IsCommunicationBarAvailable =
                                        fb4hSummary.IsCommunicationBarAvailable;
                                    voiceActivityWeek.Thursday.CommunicationBar = fb4hSummary.CommunicationBar;
                                    break;
                                case DayOfWeek.Friday:
                                    voiceActivityWeek.Friday.IsCommunicationBarAvailable =
                                        fb4hSummary.IsCommunicationBarAvailable;
                                    voiceActivityWeek.Friday.CommunicationBar = fb4hSummary.CommunicationBar;
                                    break;
                                case DayOfWeek.Saturday:
                                    voiceActivityWeek.Saturday.IsCommunicationBarAvailable =
                                        fb4hSummary.IsCommunicationBarAvailable;
                                    voiceActivityWeek.Saturday.CommunicationBar = fb4hSummary.CommunicationBar;
                                    break;
                                case DayOfWeek.Sunday:
                                    voiceActivityWeek.Sunday.IsCommunicationBarAvailable =
                                        fb4hSummary.IsCommunicationBarAvailable;
                                    voiceActivityWeek.Sunday.CommunicationBar = fb4hSummary.CommunicationBar;
                                    break;
                            }
                        }

                        // Keys ending in 53 or 01 can be two halves of one week split by New Year.
                        // For example, "2019-53" and "2020-01" both start on Monday 30.12.2019.
                        if (v.Key.EndsWith("53") || v.Key.EndsWith("01"))
                        {
                            edgeWeeks.Add(v.Key);
                        }

                        voiceActivityWeeks[v.Key] = voiceActivityWeek;
                    }

                    // MergeFirstAndLastWeek checks the count itself and returns the dictionary
                    // unchanged when no edge week was found.
                    if (edgeWeeks != null || edgeWeeks.Count > 0)
                    {
                        voiceActivityWeeks = MergeFirstAndLastWeek(voiceActivityWeeks, edgeWeeks);
                    }
                }

                // This key is built the same way as the record keys, so an existing entry for this
                // week is found rather than duplicated.
                String currentWeek = GetWeekNumber(DateTime.Now);
                if (!voiceActivityWeeks.ContainsKey(currentWeek))
                {
                    // A week with no records gets empty days and no voice activity.
                    VoiceActivityWeek tempWeek = CreateNewVoiceActivityWeek(DateTime.Now);
                    voiceActivityWeeks.Add(currentWeek, tempWeek);
                }

                VoiceActivityWeek voiceActivityWeekTemp = null;
                voiceActivityWeeks.TryGetValue(currentWeek, out voiceActivityWeekTemp);
                if (voiceActivityWeekTemp != null)
                {
                    // SetTodayFlag changes the object in place and returns it, so this assignment
                    // stores the same instance.
                    voiceActivityWeekTemp = SetTodayFlag(voiceActivityWeekTemp);
                    voiceActivityWeekTemp.IsCurrentWeek = true;
                    voiceActivityWeeks[currentWeek] = voiceActivityWeekTemp;
                }

                // The list follows the dictionary's enumeration order; no sorting by date happens
                // here.
                IList<VoiceActivityWeek> voiceActivityWeeksList = new List<VoiceActivityWeek>();
                foreach (VoiceActivityWeek voiceActivityWeek in voiceActivityWeeks.Values)
                {
                    voiceActivityWeeksList.Add(voiceActivityWeek);
                }
                return voiceActivityWeeksList;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Marks the weekday of the local clock, not of the week passed in, so it fits only the
        /// current week.
        /// </summary>
        private VoiceActivityWeek SetTodayFlag(VoiceActivityWeek currentWeek)
        {
            DateTime now = DateTime.Now;
            switch (now.DayOfWeek)
            {
                case DayOfWeek.Monday:
                    currentWeek.Monday.IsToday = true;
                    break;
                case DayOfWeek.Tuesday:
                    currentWeek.Tuesday.IsToday = true;
                    break;
                case DayOfWeek.Wednesday:
                    currentWeek.Wednesday.IsToday = true;
                    break;
                case DayOfWeek.Thursday:
                    currentWeek.Thursday.IsToday = true;
                    break;
                case DayOfWeek.Friday:
                    currentWeek.Friday.IsToday = true;
                    break;
                case DayOfWeek.Saturday:
                    currentWeek.Saturday.IsToday = true;
                    break;
                case DayOfWeek.Sunday:
                    currentWeek.Sunday.IsToday = true;
                    break;
            }
            return currentWeek;
        }


        private VoiceActivityWeek CreateNewVoiceActivityWeek(DateTime date)
        {
            // Builds an empty week: seven days from Monday to Sunday with dd.MM.yyyy dates,
            // IsToday false and no communication bar values. For Wednesday 5 Feb 2025, FromDate is
            // "03.02.2025" and ToDate is "09.02.2025".
            VoiceActivityWeek voiceActivityWeek = new VoiceActivityWeek();

            DateTime firstDayOfWeek = FirstDayOfWeek(date);
            voiceActivityWeek.FromDate = GetOvdDateString(firstDayOfWeek);
            voiceActivityWeek.ToDate = GetOvdDateString(LastDayOfWeek(date));
            voiceActivityWeek.Monday = new VoiceActivityDay
            {
                Date = GetOvdDateString(firstDayOfWeek),
                IsToday = false
            };
            voiceActivityWeek.Tuesday = new VoiceActivityDay
            {
                Date = GetOvdDateString(firstDayOfWeek.AddDays(1)),
                IsToday = false
            };
            voiceActivityWeek.Wednesday = new VoiceActivityDay
            {
                Date = GetOvdDateString(firstDayOfWeek.AddDays(2)),
                IsToday = false
            };
            voiceActivityWeek.Thursday = new VoiceActivityDay
            {
                Date = GetOvdDateString(firstDayOfWeek.AddDays(3)),
                IsToday = false
            };
            voiceActivityWeek.Friday = new VoiceActivityDay
            {
                Date = GetOvdDateString(firstDayOfWeek.AddDays(4)),
                IsToday = false
            };
            voiceActivityWeek.Saturday = new VoiceActivityDay
            {
                Date = GetOvdDateString(firstDayOfWeek.AddDays(5)),
                IsToday = false
            };
            voiceActivityWeek.Sunday = new VoiceActivityDay
            {
                Date = GetOvdDateString(firstDayOfWeek.AddDays(6)),
                IsToday = false
            };
            voiceActivityWeek.IsAnyVoiceActivityAvailable = false;

            return voiceActivityWeek;
        }

        /// <summary>
        /// For each year Y with an edge week, joins "Y-01" or "Y-53", whichever starts on the same
        /// Monday, into "(Y-1)-53". Only days of that entry that fall in year Y replace the
        /// "(Y-1)-53" days, and its key is removed.
        /// </summary>
        private IDictionary<String, VoiceActivityWeek> MergeFirstAndLastWeek(
            IDictionary<String, VoiceActivityWeek> voiceActivityWeeks, IList<String> edgeWeeks)
        {
            List<int> yearList = new List<int>();
            if (edgeWeeks.Count > 0)
            {
                // The year is the text before the dash of each edge key, so "2020-01" and
                // "2020-53" both give 2020.
                foreach (var week in edgeWeeks)
                {
                    String[] arr = week.Split('-');
                    yearList.Add(Convert.ToInt32(arr[0]));
                }

                // Sorted so the years are handled in ascending order. Duplicate years are handled
                // twice, but after the first pass the joined key is gone and the check fails.
                yearList.Sort();

                foreach (int year in yearList)
                {
                    // For year 2020 the partner is "2019-53", and "2020-01" is picked because it
                    // shares that Monday. For year 2021, where 28 Dec 2020 to 3 Jan 2021 gave
                    // "2020-53" and "2021-53", the new-year half is "2021-53".
                    String edgeWeek53 = (year - 1) + "-53";
                    String edgeWeek01 = IsSameWeek(voiceActivityWeeks, year + "-01", edgeWeek53) ? year + "-01" : year + "-53";
                    // Nothing is joined unless both keys exist and their FromDate strings match.
                    if (IsSameWeek(voiceActivityWeeks, edgeWeek01, edgeWeek53))
                    {
                        VoiceActivityWeek mergedVoiceActivityWeek = new VoiceActivityWeek();
                        // The joined week is the "(Y-1)-53" entry itself, changed in place; the
                        // object created on the line above is replaced by it.
                        mergedVoiceActivityWeek = voiceActivityWeeks[edgeWeek53];
                        // The joined week has voice activity if either half had any.
                        mergedVoiceActivityWeek.IsAnyVoiceActivityAvailable =
                            voiceActivityWeeks[edgeWeek01].IsAnyVoiceActivityAvailable ||
                            voiceActivityWeeks[edgeWeek53].IsAnyVoiceActivityAvailable;
                        // That entry spans the same Monday to Sunday, so only the days it
                        // dates in the new year are taken from it.
                        if (GetOvdDateObject(voiceActivityWeeks[edgeWeek01].Monday.Date).Year == year)
                        {
                            mergedVoiceActivityWeek.Monday = voiceActivityWeeks[edgeWeek01].Monday;
                        }
                        if (GetOvdDateObject(voiceActivityWeeks[edgeWeek01].Tuesday.Date).Year == year)
                        {
                            mergedVoiceActivityWeek.Tuesday = voiceActivityWeeks[edgeWeek01].Tuesday;
                        }
                        if (GetOvdDateObject(voiceActivityWeeks[edgeWeek01].Wednesday.Date).Year == year)
                        {
                            mergedVoiceActivityWeek.Wednesday = voiceActivityWeeks[edgeWeek01].Wednesday;
                        }
                        if (GetOvdDateObject(voiceActivityWeeks[edgeWeek01].Thursday.Date).Year == year)
                        {
                            mergedVoiceActivityWeek.Thursday = voiceActivityWeeks[edgeWeek01].Thursday;
                        }
                        if (GetOvdDateObject(voiceActivityWeeks[edgeWeek01].Friday.Date).Year == year)
                        {
                            mergedVoiceActivityWeek.Friday = voiceActivityWeeks[edgeWeek01].Friday;
                        }
                        if (GetOvdDateObject(voiceActivityWeeks[edgeWeek01].Saturday.Date).Year == year)
                        {
                            mergedVoiceActivityWeek.Saturday = voiceActivityWeeks[edgeWeek01].Saturday;
                        }
                        if (GetOvdDateObject(voiceActivityWeeks[edgeWeek01].Sunday.Date).Year == year)
                        {
                            mergedVoiceActivityWeek.Sunday = voiceActivityWeeks[edgeWeek01].Sunday;
                        }
                        // Dropping the new-year key leaves a single entry for the split week,
                        // stored under the old year's key.
                        voiceActivityWeeks.Remove(edgeWeek01);
                        voiceActivityWeeks[edgeWeek53] = mergedVoiceActivityWeek;
                    }
                }
            }
            return voiceActivityWeeks;
        }

        /// <summary>
        /// Two keys mean the same week only when both exist and their FromDate strings, the Monday
        /// in dd.MM.yyyy, are equal.
        /// </summary>
        private static bool IsSameWeek(IDictionary<String, VoiceActivityWeek> voiceActivityWeeks, String key, String otherKey)
        {
            return voiceActivityWeeks.ContainsKey(key) && voiceActivityWeeks.ContainsKey(otherKey)
                && voiceActivityWeeks[key].FromDate == voiceActivityWeeks[otherKey].FromDate;
        }

        public DateTime FirstDayOfWeek(DateTime date)
        {
            // DayOfWeek counts Sunday as 0, so Sunday is moved to 7 to make it the last day of a
            // Monday-based week. For Sunday 9 Feb 2025 the offset is 1 - 7 = -6, which gives
            // Monday 3 Feb; for a Wednesday it is 1 - 3 = -2. The time of day is kept.
            int monday = ((int) DayOfWeek.Monday);
            int current = ((int) date.DayOfWeek);
            if (date.DayOfWeek == DayOfWeek.Sunday)
                current = 7;
            int diff = monday - current;
            return date.AddDays(diff);
        }

        public DateTime LastDayOfWeek(DateTime date)
        {
            // Six days after that Monday is the Sunday that closes the same week, with the same
            // time of day.
            DateTime monday = FirstDayOfWeek(date);
            return monday.AddDays(6);
        }
    }
}
