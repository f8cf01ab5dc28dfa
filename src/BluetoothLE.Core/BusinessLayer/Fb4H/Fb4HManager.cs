/*
 * Reads a batch of packages from the device returned by the paired-His master lookup, passes them
 * to an optional UI callback, and folds them into a calculation record and a summary record for
 * the current date, saved through the data manager. StartFb4HOperations is the entry point. It
 * calls UpdateFb4HDetailsForTheDay, which creates the day's records on the first batch of a date
 * and splits any operation-timer gap since the previous day between both days. It then caps usage
 * time at the minutes elapsed today and runs the Fill steps in a fixed order. Running lists and
 * maxima that must outlive one batch are kept in shared preferences under the keys declared below,
 * and are cleared when a date's record is first created. Each package is sorted into a windless or
 * wind-noise stream by its Wind value, and most day figures use the windless stream whenever the
 * day has any windless minutes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BluetoothLE.Core.BusinessLayer.DataFetchingService;
using BluetoothLE.Core.BusinessLayer.Fb4H;
using BluetoothLE.Core.BusinessLayer.Communication;
using BluetoothLE.Core.BusinessLayer.DataStructures;
using Foundation.Core.BusinessLayer.Logger;
using BluetoothLE.Core.BusinessLayer.DBManager;
using System.Globalization;
using Foundation.Core.BusinessLayer.DBManager;
using Foundation.Core.BusinessLayer.Configuration;
using Autofac;
using Plugin.BLE.Abstractions.Contracts;

namespace BluetoothLE.Core.BusinessLayer.Fb4H
{
    /// <summary>
    /// Holds one piece of mutable state across a call, the listening-effort notification flag,
    /// which is set during an update and read when StartFb4HOperations reports the result.
    /// </summary>
    public class Fb4HManager : IFb4HManager
    {
        #region constants

        private const string LogTag = "Fb4HManager";
        /// <summary>
        /// Month, day and four-digit year with no separators. The same format keys the day records,
        /// names the previous day in the lookups, and parses the date back.
        /// </summary>
        public const string DateFormat = "MMddyyyy";
        /// <summary>
        /// Upper bound used when the next-day share of a timer gap is added to the previous day's
        /// usage.
        /// </summary>
        private const int TotalMinsInADay = 1440;
        /// <summary>
        /// Stores the half-hour slot label, such as "Mean3", that the two slot mean lists currently
        /// belong to.
        /// </summary>
        private const string MeanIndexKey = "MeanIndex";
        /// <summary>
        /// Holds the per-package mean levels of the current half-hour slot, as strings, for
        /// packages with Wind at or below 0.1.
        /// </summary>
        private const string WindlessMeanValuesKey = "WindlessMeanValues";
        /// <summary>
        /// Same as the windless slot list, but for packages with Wind above 0.1.
        /// </summary>
        private const string WindnoiseMeanValuesKey = "WindnoiseMeanValues";
        /// <summary>
        /// Holds the own-voice values collected over the day. It is only written when the config
        /// file enables own-voice detection training.
        /// </summary>
        private const string WindlessOvdValuesKey = "WindlessOvdValues";
        private const string WindnoiseOvdValuesKey = "WindnoiseOvdValues";
        /// <summary>
        /// Holds one median per processed batch over the day. These feed the low, moderate and high
        /// sound distribution.
        /// </summary>
        private const string AllPackageWindlessMeanValuesKey = "AllPackageWindlessMeanValues";
        private const string AllPackageWindnoiseMeanValuesKey = "AllPackageWindnoiseMeanValues";
        /// <summary>
        /// Holds every package mean level over the day. These feed the average dB and the listening
        /// effort.
        /// </summary>
        private const string AllWindlessNoiseLevelsKey = "AllWindlessNoiseLevels";
        private const string AllWindnoiseNoiseLevelsKey = "AllWindnoiseNoiseLevels";
        /// <summary>
        /// Running maximum level per stream for the current day. It is reset together with the
        /// other keys when a new date starts.
        /// </summary>
        private const string WindlessMax = "WindlessMax";
        private const string WindnoiseMax = "WindnoiseMax";
        #endregion

        #region initializations

        private readonly IDataFetchingService _dataFetchingService;
        private readonly Fb4HCalculator _fb4HCalculator;
        private readonly IFb4HDataManager _fb4HDataManager;
        /// <summary>
        /// Set only when the container has a registration, so it may stay null. Every use below
        /// checks for null and logs instead.
        /// </summary>
        private IFb4HNewDataCallback _fb4HNewDataCallback;
        /// <summary>
        /// Reassigned from the container on every GetEarSide call, not in the constructor.
        /// </summary>
        private IFoundationConfigurationManager _configurationManager;
        private readonly ILogger _logger;
        private readonly PairedHis _pairedHis;
        private readonly Foundation.Core.BusinessLayer.Utilities.ISharedPreference _sharedPreference;
        private readonly Foundation.Core.BusinessLayer.DBManager.IConfigFileManager _configFileManager;

        #endregion

        public Fb4HManager(IDataFetchingService dataFetchingService, PairedHis pairedHis,
            Fb4HCalculator fb4HCalculator,
            ILogger logger, IFb4HDataManager fb4HDataManager, Foundation.Core.BusinessLayer.Utilities.ISharedPreference sharedPreference,
            Foundation.Core.BusinessLayer.DBManager.IConfigFileManager configFileManager)
        {
            _dataFetchingService = dataFetchingService;
            _pairedHis = pairedHis;
            _fb4HCalculator = fb4HCalculator;
            _logger = logger;
            _fb4HDataManager = fb4HDataManager;
            _sharedPreference = sharedPreference;
            _configFileManager = configFileManager;

            // The callback is looked up once here. A registration added to the container later is
            // not seen by this instance.
            ResolveContainerObjects();
        }

        private void ResolveContainerObjects()
        {
            // IsRegistered is checked first because Autofac's Resolve throws for an unregistered
            // service. A missing callback therefore leaves the field null rather than failing
            // construction.
            using (var lifetimeScope = AutofacContainer.IoCContainer.BeginLifetimeScope())
            {
                if (lifetimeScope.IsRegistered<IFb4HNewDataCallback>())
                {
                    _fb4HNewDataCallback = lifetimeScope.Resolve<IFb4HNewDataCallback>();
                }
            }
        }

        /// <summary>
        /// Reset before each update. FillListeningEffortCalculationData sets it to true only on the
        /// batch that first makes the day's listening effort available, and it is passed to the UI
        /// only when the update succeeds.
        /// </summary>
        private bool _notifyUiAboutListeningEffort = false;

        /// <summary>
        /// Every exception, including one from the device read or the ear-side lookup, is logged
        /// and swallowed. The returned task completes normally and no records change for a failed
        /// read.
        /// </summary>
        public async Task StartFb4HOperations()
        {
            try
            {
                // The date key is taken before the read is awaited, so a batch is filed under the
                // date on which the operation started.
                var currentDate = DateTime.Now.ToString(DateFormat);
                _logger.Log(LogTag, "StartFb4hOperations");
                _logger.File(LogTag, "StartFb4hOperations");
                IDevice masterDevice = _pairedHis.GetMasterHi();
                var fb4HPackages = await _dataFetchingService.ReadFb4HData(masterDevice);
                // Only a batch of exactly 15 packages is processed. A null or differently sized
                // batch is logged as invalid and leaves every record and shared-preference value
                // untouched.
                if (fb4HPackages != null && (15 == fb4HPackages.Count()))
                {
                    // The last package's operation time counter becomes the current timer value
                    // stored as the day's first or last known timer.
                    var operationTimer = fb4HPackages.Last().OperationTimeCounter;
                    _logger.Log(LogTag, "operationTimer : " + operationTimer);
                    _logger.File(LogTag, "operationTimer : " + operationTimer);
                    // GetEarSide resolves the configuration manager and compares this device id
                    // string with the configured left and right addresses.
                    var earSide = GetEarSide(masterDevice.Id.ToString());
                    if (_fb4HNewDataCallback != null)
                    {
                        // Raw packages go to the UI before any calculation, so the UI receives
                        // them even when the later update returns Failure.
                        _fb4HNewDataCallback.Fb4HDataUpdated(fb4HPackages, earSide);
                    }
                    else
                    {
                        _logger.Log(LogTag, "Fitbitcallback is null . So F4HData is not updated to UI Layer");
                    }

                    // Must be cleared before the update, otherwise a true left over from an
                    // earlier batch would be reported again.
                    _notifyUiAboutListeningEffort = false;
                    var result = UpdateFb4HDetailsForTheDay(currentDate, fb4HPackages, operationTimer);
                    if (EnumFb4HCalculationStatus.Success == result)
                    {
                        if (_fb4HNewDataCallback != null)
                        {
                            // This second overload is reached only when the update returns
                            // Success. It tells the UI whether listening effort has just become
                            // available.
                            _fb4HNewDataCallback.Fb4HDataUpdated(_notifyUiAboutListeningEffort);
                        }
                        else
                        {
                            _logger.Log(LogTag, "Fitbitcallback is null . So F4HData is not updated to UI Layer");
                        }
                    }
                    else
                    {
                        _logger.Log(LogTag, "Fb4H calculation failed");
                    }
                }
                else
                {
                    _logger.Log(LogTag, "Invalid fitbit data");
                }
            }
            catch (Exception e)
            {
                _logger.Log(LogTag, e.Message);
            }
        }


        /// <summary>
        /// Method to update the usage time of current day.
        /// </summary>
        /// <param name="fb4HPackages"></param>
        private EnumFb4HCalculationStatus UpdateFb4HDetailsForTheDay(string currentDate, IEnumerable<Fb4HPackage> fb4HPackages, int operationTimer)
        {
            // Any exception while loading, calculating or saving returns Failure. Previous-day
            // records saved in the gap step remain saved even if a later step throws.
            try
            {
                // A null calculation record marks the first batch of this date. In that case the
                // loaded summary is replaced by a new one.
                var currentDayFb4HCalcRecord = _fb4HDataManager.GetFb4HCalculationDetails(currentDate);
                var currentDayFb4HSummaryRecord = _fb4HDataManager.GetFb4HSummary(currentDate);
                // Minutes since local midnight; for example, 09:30 gives 570. This value caps both
                // today's gap share and today's usage time.
                var totalMinutesElapsedToday = TotalMinsOver();
                if (currentDayFb4HCalcRecord == null)
                {
                    // Wipes every shared-preference accumulator, so lists and maxima from the
                    // previous date are never mixed into a new day.
                    ClearSharedPreferencesValues();
                    // The first and last known timers both start at this batch's timer. Later
                    // batches of the same date only move the last one.
                    currentDayFb4HCalcRecord = new Fb4HCalculationDetails()
                    {
                        Date = currentDate,
                        FirstKnownOpTimer = operationTimer,
                        LastKnownOpTimer = operationTimer
                    };
                    currentDayFb4HSummaryRecord = new Fb4HSummary()
                    {
                        Date = currentDate,
                        IsListeningEffortAvailable = false
                    };
                    // The gap is split only when both previous-day records exist, since the split
                    // writes to both of them.
                    var previousDayFb4HCalcRecord = GetPreviousDayFb4HCalculationDetails(currentDate);
                    var previousDayFb4HSummaryRecord = GetPreviousDayFb4HSummary(currentDate);
                    if (previousDayFb4HCalcRecord != null && previousDayFb4HSummaryRecord != null)
                    {
                        // Operation time between yesterday's last known timer and today's first
                        // one, which neither day's batches have covered yet.
                        var diffInUsageTime = currentDayFb4HCalcRecord.FirstKnownOpTimer - previousDayFb4HCalcRecord.LastKnownOpTimer;
                        // A gap of 15 or less is not assigned to either day.
                        if (diffInUsageTime > 15)
                        {
                            _logger.File(LogTag, "diffInUsageTime : " + diffInUsageTime);
                            // Today's share is half the gap (integer division), capped at the
                            // minutes elapsed today. With a gap of 600: at 02:00 (120 minutes)
                            // today's share is 120, and at 08:00 (480 minutes) it is 300.
                            if(totalMinutesElapsedToday < (diffInUsageTime / 2))
                            {
                                currentDayFb4HCalcRecord.PreviousDayOpTimerGap = totalMinutesElapsedToday;
                            }
                            else
                            {
                                currentDayFb4HCalcRecord.PreviousDayOpTimerGap = diffInUsageTime / 2;
                            }
                            _logger.File(LogTag, "Updated current day fb4h calc record with PreviousDayOpTimerGap : " + currentDayFb4HCalcRecord.PreviousDayOpTimerGap);
                            var previousDayUsageTimeCounter = previousDayFb4HSummaryRecord.UsageTimeCounter;
                            // Yesterday's share is also half the gap, capped so that yesterday's
                            // usage cannot exceed 1440. With usage 1300 and gap 400, half is 200;
                            // 1500 is over the limit, so the next-day gap becomes 140.
                            if ((previousDayUsageTimeCounter + (diffInUsageTime / 2)) <= TotalMinsInADay)
                            {
                                previousDayFb4HCalcRecord.NextDayOpTimerGap = diffInUsageTime / 2;
                            }
                            else
                            {
                                previousDayFb4HCalcRecord.NextDayOpTimerGap = TotalMinsInADay - previousDayUsageTimeCounter;
                            }
                            _logger.File(LogTag, "Updated previous day fb4h record with NextDayOpTimerGap : " + previousDayFb4HCalcRecord.NextDayOpTimerGap);
                            // Yesterday's usage is recomputed by the calculator from the record
                            // that now carries the next-day gap. Both previous-day records are
                            // saved immediately, independent of whether today's update later
                            // succeeds.
                            previousDayFb4HSummaryRecord.UsageTimeCounter = _fb4HCalculator.CalculateUsageTime(previousDayFb4HCalcRecord);
                            _logger.File(LogTag, "Updated previous day fb4h record with usagetimecounter : " + previousDayFb4HSummaryRecord.UsageTimeCounter);
                            _fb4HDataManager.SaveFb4HCalculationDetails(previousDayFb4HCalcRecord);
                            _fb4HDataManager.SaveFb4HSummary(previousDayFb4HSummaryRecord);
                        }
                        else
                        {
                            _logger.File(LogTag, "Calculate current day fb4h record usagetimecounter ");
                        }
                    }
                    else
                    {
                        // Without a previous-day pair, the last timer is set again to the value
                        // the initializer already gave it, and no gap is stored.
                        currentDayFb4HCalcRecord.LastKnownOpTimer = operationTimer;
                        _logger.File(LogTag, "Updated current day fb4h record with LastKnownOpTimer : " + currentDayFb4HCalcRecord.LastKnownOpTimer);
                    }
                }
                else
                {
                    // A later batch on the same date only advances the last known timer. The first
                    // timer and any stored previous-day gap stay as set by the first batch.
                    currentDayFb4HCalcRecord.LastKnownOpTimer = operationTimer;
                    _logger.File(LogTag, "Updated current day fb4h record with LastKnownOpTimer : " + currentDayFb4HCalcRecord.LastKnownOpTimer);
                }

                // Usage derived by the calculator is capped at minutes elapsed today. For example,
                // a result of 500 at 08:00 (480 minutes) is stored as 480.
                var currentDayUsageTimeCounter = _fb4HCalculator.CalculateUsageTime(currentDayFb4HCalcRecord);
                if (currentDayUsageTimeCounter <= totalMinutesElapsedToday)
                {
                    currentDayFb4HSummaryRecord.UsageTimeCounter = currentDayUsageTimeCounter;
                }
                else {
                    currentDayFb4HSummaryRecord.UsageTimeCounter = totalMinutesElapsedToday;
                }
               
                _logger.File(LogTag, "Updated current day fb4h record with usagetimecounter : " + currentDayFb4HSummaryRecord.UsageTimeCounter);

                // The order matters. Mean data writes the whole-day level and per-batch median
                // lists that the listening-effort and distribution steps read. The
                // listening-effort step adds this batch's windless and wind-noise minutes, which
                // the maximum and distribution steps use to choose a stream.
                FillMedianAndAverageDbData(fb4HPackages, ref currentDayFb4HSummaryRecord);
                FillListeningEffortCalculationData(fb4HPackages, ref currentDayFb4HCalcRecord, ref currentDayFb4HSummaryRecord);
                FillMaximumDbForTheDay(fb4HPackages, ref currentDayFb4HSummaryRecord, ref currentDayFb4HCalcRecord);
                FillSoundDistributionLevels(ref currentDayFb4HSummaryRecord, ref currentDayFb4HCalcRecord);

                var configFileRecord = _configFileManager.GetConfigFile();
                // Own-voice lists and the communication bar are only updated when a config file
                // exists and has own-voice detection training set.
                if (configFileRecord != null && configFileRecord.OwnVoiceDetectionTraining == true)
                {
                    FillCommunicationBarValue(fb4HPackages, ref currentDayFb4HSummaryRecord, ref currentDayFb4HCalcRecord);
                }

                // Today's two records are saved only after every Fill step has finished without
                // throwing.
                _fb4HDataManager.SaveFb4HCalculationDetails(currentDayFb4HCalcRecord);
                _fb4HDataManager.SaveFb4HSummary(currentDayFb4HSummaryRecord);
                return EnumFb4HCalculationStatus.Success;
            }
            catch (Exception e)
            {
                _logger.File(LogTag, "Exception while calculating fitbit data" + e.Message);
                return EnumFb4HCalculationStatus.Failure;
            }
        }

        /// <summary>
        /// Clears all eleven keys declared above: slot index, slot lists, whole-day lists,
        /// per-batch medians, own-voice lists and both running maxima.
        /// </summary>
        private void ClearSharedPreferencesValues()
        {
            _sharedPreference.ClearValue(MeanIndexKey);
            _sharedPreference.ClearValue(WindlessMeanValuesKey);
            _sharedPreference.ClearValue(AllWindlessNoiseLevelsKey);

            _sharedPreference.ClearValue(AllPackageWindlessMeanValuesKey);
            _sharedPreference.ClearValue(WindlessOvdValuesKey);
            _sharedPreference.ClearValue(WindlessMax);

            _sharedPreference.ClearValue(WindnoiseMeanValuesKey);
            _sharedPreference.ClearValue(AllWindnoiseNoiseLevelsKey);

            _sharedPreference.ClearValue(AllPackageWindnoiseMeanValuesKey);
            _sharedPreference.ClearValue(WindnoiseOvdValuesKey);
            _sharedPreference.ClearValue(WindnoiseMax);
        }

        private void FillSoundDistributionLevels(ref Fb4HSummary currentDayFb4HSummaryRecord,
          ref Fb4HCalculationDetails currentDayFb4HCalcRecord)
        {
            List<int> allPackageMeanValues;
            // Chooses the stream by the day's total windless minutes, not by this batch. Once any
            // windless minute exists, the distribution uses only the windless per-batch medians
            // for the rest of the day.
            if (currentDayFb4HCalcRecord.WindlessMinutes > 0)
            {
                allPackageMeanValues = _sharedPreference.GetValueAsList(AllPackageWindlessMeanValuesKey)
                       .Select(int.Parse).ToList();
             }
            else
            {
                allPackageMeanValues = _sharedPreference.GetValueAsList(AllPackageWindnoiseMeanValuesKey)
                     .Select(int.Parse).ToList();
            }
            int low, moderate, high;
            // The calculator splits the stored per-batch medians into three counts that are copied
            // to the summary.
            _fb4HCalculator.CalculateSoundLevelDistribution(allPackageMeanValues, out low, out moderate, out high);
            currentDayFb4HSummaryRecord.Low = low;
            currentDayFb4HSummaryRecord.Moderate = moderate;
            currentDayFb4HSummaryRecord.High = high;
        }

        /// <summary>
        /// Splits this batch's LevelMax values by wind, takes the calculator's maximum for the
        /// chosen stream, and keeps the larger of that and the stored running maximum. With a
        /// stored value of "82", a batch maximum of 78 gives 82 and leaves storage unchanged, while
        /// 85 gives 85 and is stored.
        /// </summary>
        private void FillMaximumDbForTheDay(IEnumerable<Fb4HPackage> fb4HPackages, ref Fb4HSummary currentDayFb4HSummaryRecord,
            ref Fb4HCalculationDetails currentDayFb4HCalcRecord)
        {
            var maximumDbRecords = new List<int>();
            var maximumDbRecordsWind = new List<int>();
            foreach (var package in fb4HPackages)
            {
                if (package.Wind <= 0.1)
                {
                    // The cast drops any fractional part, so a level of 78.9 is recorded as 78.
                    int levelMax = (int)package.LevelMax;
                    maximumDbRecords.Add(levelMax);
                }
                else
                {
                    int levelMax = (int)package.LevelMax;
                    maximumDbRecordsWind.Add(levelMax);
                }
            }
            int calculatedMaximumDb;
            if (currentDayFb4HCalcRecord.WindlessMinutes > 0)
            {
                // When the day has windless minutes but this batch has no windless packages, the
                // windless list passed to the calculator is empty.
                var calculatedMaximumDbNoWind = _fb4HCalculator.CalculateMaximumDb(maximumDbRecords);
                // Despite the variable name, the stored value is today's running maximum, because
                // the key is cleared when a new date's record is created.
                var previousDayMaxValueString = _sharedPreference.GetValue(WindlessMax);
                if (string.IsNullOrEmpty(previousDayMaxValueString))
                {
                    _sharedPreference.SetValue(WindlessMax, calculatedMaximumDbNoWind.ToString());
                    calculatedMaximumDb = calculatedMaximumDbNoWind;
                }
                else
                {
                    int previousDayMaxValue;
                    // If the stored text does not parse, the value becomes 0, so any larger batch
                    // maximum replaces it.
                    int.TryParse(previousDayMaxValueString, out previousDayMaxValue);
                    if (calculatedMaximumDbNoWind > previousDayMaxValue)
                    {
                        _sharedPreference.SetValue(WindlessMax, calculatedMaximumDbNoWind.ToString());
                        calculatedMaximumDb = calculatedMaximumDbNoWind;
                    }
                    else
                    {
                        calculatedMaximumDb = previousDayMaxValue;
                    }
                }
            }
            else
            {
                // Reached only while the day has no windless minutes. It mirrors the windless
                // branch, using the wind-noise list and key.
                var calculatedMaximumDbWind = _fb4HCalculator.CalculateMaximumDb(maximumDbRecordsWind);
                var previousDayMaxValueString = _sharedPreference.GetValue(WindnoiseMax);
                if (string.IsNullOrEmpty(previousDayMaxValueString))
                {
                    _sharedPreference.SetValue(WindnoiseMax, calculatedMaximumDbWind.ToString());
                    calculatedMaximumDb = calculatedMaximumDbWind;
                }
                else
                {
                    int previousDayMaxValue;
                    int.TryParse(previousDayMaxValueString, out previousDayMaxValue);
                    if (calculatedMaximumDbWind > previousDayMaxValue)
                    {
                        _sharedPreference.SetValue(WindnoiseMax, calculatedMaximumDbWind.ToString());
                        calculatedMaximumDb = calculatedMaximumDbWind;
                    }
                    else
                    {
                        calculatedMaximumDb = previousDayMaxValue;
                    }
                }
            }
            currentDayFb4HSummaryRecord.MaximumdB = calculatedMaximumDb;
        }

        /// <summary>
        /// Keeps three kinds of shared-preference lists: mean levels for the current half-hour
        /// slot, all mean levels of the day, and one median per batch. It writes the slot median
        /// into the matching MeanN field and the whole-day average into AveragedB.
        /// </summary>
        private void FillMedianAndAverageDbData(IEnumerable<Fb4HPackage> fb4HPackages, ref Fb4HSummary currentDayFb4HSummaryRecord)
        {
            var meanValuesList = new List<string>();
            var meanValuesListWind = new List<string>();
            foreach (var package in fb4HPackages)
            {
                // Truncated to an integer and stored as text, because the shared-preference lists
                // hold strings and are parsed back with int.Parse below.
                var levelMean = (int)package.LevelMean;
                if (package.Wind <= 0.1)
                {
                    meanValuesList.Add(levelMean.ToString());
                }
                else
                {
                    meanValuesListWind.Add(levelMean.ToString());
                }
            }

            // The slot label comes from the time of day. At 09:45, 585 / 30 = 19, plus 1 gives
            // "Mean20".
            var currentMeanIndex = GetMeanIndex();
            var previousMeanIndex = _sharedPreference.GetValue(MeanIndexKey);
            // With no stored slot, this batch starts both slot lists.
            if (string.IsNullOrEmpty(previousMeanIndex))
            {
                _sharedPreference.SetValue(MeanIndexKey, currentMeanIndex);
                _sharedPreference.SetValueAsList(WindlessMeanValuesKey, meanValuesList);
                _sharedPreference.SetValueAsList(WindnoiseMeanValuesKey, meanValuesListWind);
            }
            else if (previousMeanIndex.Equals(currentMeanIndex))
            {
                //Method to append mean values to the json
                var existingMeanValues = _sharedPreference.GetValueAsList(WindlessMeanValuesKey);
                // Appends only to a non-empty stored list. A stream whose slot list started empty
                // stays empty until the slot changes.
                if (existingMeanValues != null && existingMeanValues.Count > 0)
                {
                    existingMeanValues.AddRange(meanValuesList);
                    _sharedPreference.SetValueAsList(WindlessMeanValuesKey, existingMeanValues);
                }
                var existingMeanValuesWind = _sharedPreference.GetValueAsList(WindnoiseMeanValuesKey);
                if (existingMeanValuesWind != null && existingMeanValuesWind.Count > 0)
                {
                    existingMeanValuesWind.AddRange(meanValuesListWind);
                    _sharedPreference.SetValueAsList(WindnoiseMeanValuesKey, existingMeanValuesWind);
                }
            }
            else if (!previousMeanIndex.Equals(currentMeanIndex))
            {
                // A new slot replaces both lists with this batch's values only. Each MeanN field
                // therefore reflects only packages read while that slot was current.
                _sharedPreference.SetValue(MeanIndexKey, currentMeanIndex);
                _sharedPreference.SetValueAsList(WindlessMeanValuesKey, meanValuesList);
                _sharedPreference.SetValueAsList(WindnoiseMeanValuesKey, meanValuesListWind);
            }

            // Whole-day lists grow on every batch regardless of slot. A null result means nothing
            // has been stored since the last clear.
            var wholeDayMeanValues = _sharedPreference.GetValueAsList(AllWindlessNoiseLevelsKey);
            var wholeDayMeanValuesWind = _sharedPreference.GetValueAsList(AllWindnoiseNoiseLevelsKey);
            if (wholeDayMeanValues == null)
            {
                _sharedPreference.SetValueAsList(AllWindlessNoiseLevelsKey, meanValuesList);
            }
            else
            {
                wholeDayMeanValues.AddRange(meanValuesList);
                _sharedPreference.SetValueAsList(AllWindlessNoiseLevelsKey, wholeDayMeanValues);
            }
            if (wholeDayMeanValuesWind == null)
            {
                _sharedPreference.SetValueAsList(AllWindnoiseNoiseLevelsKey, meanValuesListWind);
            }
            else
            {
                wholeDayMeanValuesWind.AddRange(meanValuesListWind);
                _sharedPreference.SetValueAsList(AllWindnoiseNoiseLevelsKey, wholeDayMeanValuesWind);
            }

            // The per-batch median uses the windless values if this batch has any, otherwise the
            // wind-noise values. A processed batch always has 15 packages, so at least one of the
            // two lists is non-empty.
            if (meanValuesList.Count > 0)
            {
                var allPackageMeanValues = meanValuesList.Select(int.Parse).ToList();
                var calculatedMedian = _fb4HCalculator.CalculateMedian(allPackageMeanValues);
                var packageMean = _sharedPreference.GetValueAsList(AllPackageWindlessMeanValuesKey);
                if (packageMean == null)
                {
                    _sharedPreference.SetValueAsList(AllPackageWindlessMeanValuesKey, new List<string>() { calculatedMedian.ToString() });
                }
                else
                {
                    packageMean.AddRange(new List<string>() { calculatedMedian.ToString() });
                    _sharedPreference.SetValueAsList(AllPackageWindlessMeanValuesKey, packageMean);
                }
            }
            else
            {
                var allPackageMeanValues = meanValuesListWind.Select(int.Parse).ToList();
                var calculatedMedian = _fb4HCalculator.CalculateMedian(allPackageMeanValues);
                var packageMean = _sharedPreference.GetValueAsList(AllPackageWindnoiseMeanValuesKey);
                if (packageMean == null)
                {
                    _sharedPreference.SetValueAsList(AllPackageWindnoiseMeanValuesKey, new List<string>() { calculatedMedian.ToString() });
                }
                else
                {
                    packageMean.AddRange(new List<string>() { calculatedMedian.ToString() });
                    _sharedPreference.SetValueAsList(AllPackageWindnoiseMeanValuesKey, packageMean);
                }
            }

            // The slot median prefers the windless slot list and falls back to the wind-noise one
            // when the windless list is empty.
            var meanValuesListJson = _sharedPreference.GetValueAsList(WindlessMeanValuesKey);
            List<int> allPackageMeanValuesInside;
            if (meanValuesListJson.Count > 0)
            {
                allPackageMeanValuesInside = meanValuesListJson.Select(int.Parse).ToList();
            }
            else
            {
                allPackageMeanValuesInside = _sharedPreference.GetValueAsList(WindnoiseMeanValuesKey)
                 .Select(int.Parse).ToList();
            }
            if (allPackageMeanValuesInside != null && allPackageMeanValuesInside.Count > 0)
            {
                // The median over all values collected in this slot so far is written to that
                // slot's MeanN field. Each later batch in the same slot overwrites the field with
                // a median over the larger list.
                var calculatedMean = _fb4HCalculator.CalculateMedian(allPackageMeanValuesInside);
                UpdateMean(calculatedMean, currentMeanIndex, ref currentDayFb4HSummaryRecord);
            }
            var wholeDayNoiseLevelsJson = _sharedPreference.GetValueAsList(AllWindlessNoiseLevelsKey);
            // Averages the whole-day windless levels when there are any, otherwise the wind-noise
            // levels. If both are empty, AveragedB keeps the value it had when loaded.
            if (wholeDayNoiseLevelsJson.Count > 0 && wholeDayNoiseLevelsJson != null && wholeDayNoiseLevelsJson.Count > 0)
            {
                var allWholeDayMeanValues = wholeDayNoiseLevelsJson.Select(int.Parse).ToList();
                currentDayFb4HSummaryRecord.AveragedB = _fb4HCalculator.CalculateAverageDb(allWholeDayMeanValues);
            }
            else
            {
                var wholeDayNoiseLevelsWindJson = _sharedPreference.GetValueAsList(AllWindnoiseNoiseLevelsKey);
                if (wholeDayNoiseLevelsWindJson != null && wholeDayNoiseLevelsWindJson.Count > 0)
                {
                    var allWholeDayMeanWindValues = wholeDayNoiseLevelsWindJson.Select(int.Parse).ToList();
                    currentDayFb4HSummaryRecord.AveragedB = _fb4HCalculator.CalculateAverageDb(allWholeDayMeanWindValues);
                }
            }
        }

        /// <summary>
        /// Counts each package as one minute of its stream and sums its six raw class values per
        /// stream. All twelve sums and both minute counts are added to the day's running totals in
        /// the calculation record.
        /// </summary>
        private void FillListeningEffortCalculationData(IEnumerable<Fb4HPackage> fb4HPackages, ref Fb4HCalculationDetails fbCalcRecord, ref Fb4HSummary fbSummaryRecord)
        {
            var currentTotalWindlessSpeechInQuietTime = 0;
            var currentTotalWindlessSpeechInNoiseTime = 0;
            var currentTotalWindlessNoiseTime = 0;
            var currentTotalWindlessMusicTime = 0;
            var currentTotalWindlessCarTime = 0;
            var currentTotalWindlessQuietTime = 0;

            var currentTotalWindnoiseSpeechInQuietTime = 0;
            var currentTotalWindnoiseSpeechInNoiseTime = 0;
            var currentTotalWindnoiseNoiseTime = 0;
            var currentTotalWindnoiseMusicTime = 0;
            var currentTotalWindnoiseCarTime = 0;
            var currentTotalWindnoiseQuietTime = 0;

            var totalWindlessMins = 0;
            var totalWindnoiseMins = 0;
            foreach (var package in fb4HPackages)
            {
                // Wind at or below 0.1 puts a package in the windless stream, which is the same
                // threshold used by every other step here.
                if (package.Wind <= 0.1)
                {
                    totalWindlessMins++;
                    currentTotalWindlessSpeechInQuietTime += package.Class1Raw;
                    currentTotalWindlessSpeechInNoiseTime += package.Class2Raw;
                    currentTotalWindlessNoiseTime += package.Class3Raw;
                    currentTotalWindlessMusicTime += package.Class4Raw;
                    currentTotalWindlessCarTime += package.Class5Raw;
                    currentTotalWindlessQuietTime += package.Class6Raw;
                }
                else
                {
                    totalWindnoiseMins++;
                    currentTotalWindnoiseSpeechInQuietTime += package.Class1Raw;
                    currentTotalWindnoiseSpeechInNoiseTime += package.Class2Raw;
                    currentTotalWindnoiseNoiseTime += package.Class3Raw;
                    currentTotalWindnoiseMusicTime += package.Class4Raw;
                    currentTotalWindnoiseCarTime += package.Class5Raw;
                    currentTotalWindnoiseQuietTime += package.Class6Raw;
                }
            }

            fbCalcRecord.WindlessMinutes += totalWindlessMins;
            fbCalcRecord.WindnoiseMinutes += totalWindnoiseMins;
            fbCalcRecord.WindlessSpeechInQuietMinutes += currentTotalWindlessSpeechInQuietTime;
            fbCalcRecord.WindlessSpeechInNoiseMinutes += currentTotalWindlessSpeechInNoiseTime;
            fbCalcRecord.WindlessNoiseMinutes += currentTotalWindlessNoiseTime;
            fbCalcRecord.WindlessMusicMinutes += currentTotalWindlessMusicTime;
            fbCalcRecord.WindlessCarMinutes += currentTotalWindlessCarTime;
            fbCalcRecord.WindlessQuietMinutes += currentTotalWindlessQuietTime;

            fbCalcRecord.WindnoiseSpeechInQuietMinutes += currentTotalWindnoiseSpeechInQuietTime;
            fbCalcRecord.WindnoiseSpeechInNoiseMinutes += currentTotalWindnoiseSpeechInNoiseTime;
            fbCalcRecord.WindnoiseNoiseMinutes += currentTotalWindnoiseNoiseTime;
            fbCalcRecord.WindnoiseMusicMinutes += currentTotalWindnoiseMusicTime;
            fbCalcRecord.WindnoiseCarMinutes += currentTotalWindnoiseCarTime;
            fbCalcRecord.WindnoiseQuietMinutes += currentTotalWindnoiseQuietTime;


            // Listening effort is only computed once the day's combined minute count reaches 240,
            // and is then recomputed on every later batch. At 15 packages per batch, that is the
            // 16th batch of the day.
            if ((fbCalcRecord.WindlessMinutes + fbCalcRecord.WindnoiseMinutes) >= 240)
            {
                List<float> allMeanValues = new List<float>();
                var wholeDayMeanValuesJson = new List<string>();
                // Uses the whole-day windless levels when the day has any windless minutes,
                // otherwise the wind-noise levels. The levels are parsed as floats for the
                // calculator, which also reads the running totals in the calculation record.
                if (fbCalcRecord.WindlessMinutes > 0)
                {
                    wholeDayMeanValuesJson = _sharedPreference.GetValueAsList(AllWindlessNoiseLevelsKey);
                }
                else
                {
                    wholeDayMeanValuesJson = _sharedPreference.GetValueAsList(AllWindnoiseNoiseLevelsKey);
                }
                if (wholeDayMeanValuesJson != null && wholeDayMeanValuesJson.Count > 0)
                {
                    allMeanValues = wholeDayMeanValuesJson.Select(float.Parse).ToList();
                }
                fbSummaryRecord.ListeningEffort = _fb4HCalculator.CalculateListeningEffort(allMeanValues, fbCalcRecord);
                // The availability flag flips only once per day, so the UI is notified on a single
                // batch, not on every recomputation.
                if (!fbSummaryRecord.IsListeningEffortAvailable)
                {
                    fbSummaryRecord.IsListeningEffortAvailable = true;
                    _notifyUiAboutListeningEffort = true;
                }
            }
        }

        /// <summary>
        /// Returns every situation that ties for the highest raw class value. Values 3, 5, 5, 0, 1,
        /// 0 give SpeechInNoise and Noise, and all zeros give all six.
        /// </summary>
        private List<EnumListeningSituation> GetDominantListeningSituations(Fb4HPackage fb4HPackage)
        {
            var packages = new Dictionary<EnumListeningSituation, int>();
            packages.Add(EnumListeningSituation.SpeechInQuiet, fb4HPackage.Class1Raw);
            packages.Add(EnumListeningSituation.SpeechInNoise, fb4HPackage.Class2Raw);
            packages.Add(EnumListeningSituation.Noise, fb4HPackage.Class3Raw);
            packages.Add(EnumListeningSituation.Music, fb4HPackage.Class4Raw);
            packages.Add(EnumListeningSituation.Car, fb4HPackage.Class5Raw);
            packages.Add(EnumListeningSituation.Quiet, fb4HPackage.Class6Raw);
            var maximumValue = 0;
            var maximumValueKeys = new List<EnumListeningSituation>();
            foreach (var package in packages)
            {
                // The maximum is found in a first pass so that the second pass can collect every
                // tie.
                if (package.Value >= maximumValue)
                {
                    maximumValue = package.Value;
                }
            }
            foreach (var package in packages)
            {
                if (package.Value == maximumValue)
                {
                    maximumValueKeys.Add(package.Key);
                }
            }
            return maximumValueKeys;
        }

        /// <summary>
        /// Collects own-voice values from packages with a single clear dominant situation, adds
        /// them to the day's per-stream lists, and from 240 day minutes on turns them into a
        /// percentage-like CommunicationBar value.
        /// </summary>
        private void FillCommunicationBarValue(IEnumerable<Fb4HPackage> fb4HPackages, ref Fb4HSummary currentDayFb4HSummaryRecord,
            ref Fb4HCalculationDetails currentDayFb4HCalcRecord)
        {
            var ovdPackageValuesWindless = new List<string>();
            var ovdPackageValuesWindNoise = new List<string>();
            foreach (var package in fb4HPackages)
            {
                var calculatedDominantSituations = GetDominantListeningSituations(package);
                // A package counts only when exactly one situation dominates and that situation is
                // neither Car nor Music. Tied packages are skipped entirely.
                if (calculatedDominantSituations.Count == 1 && calculatedDominantSituations[0] != EnumListeningSituation.Car &&
                    calculatedDominantSituations[0] != EnumListeningSituation.Music)
                {
                    if (package.Wind <= 0.1)
                    {
                        ovdPackageValuesWindless.Add(package.OwnVoiceRaw.ToString());
                    }
                    else
                    {
                        ovdPackageValuesWindNoise.Add(package.OwnVoiceRaw.ToString());
                    }
                }
            }

            var wholeDayWindlessOvdValuesJson = _sharedPreference.GetValueAsList(WindlessOvdValuesKey);
            var wholeDayWindNoiseOvdValuesJson = _sharedPreference.GetValueAsList(WindnoiseOvdValuesKey);
            // A null list means this key has not been stored since the last clear, so the batch's
            // values start it. Otherwise they are appended.
            if (wholeDayWindlessOvdValuesJson == null)
            {
                _sharedPreference.SetValueAsList(WindlessOvdValuesKey, ovdPackageValuesWindless);
            }
            else
            {
                wholeDayWindlessOvdValuesJson.AddRange(ovdPackageValuesWindless);
                _sharedPreference.SetValueAsList(WindlessOvdValuesKey, wholeDayWindlessOvdValuesJson);
            }
            if (wholeDayWindNoiseOvdValuesJson == null)
            {
                _sharedPreference.SetValueAsList(WindnoiseOvdValuesKey, ovdPackageValuesWindNoise);
            }
            else
            {
                wholeDayWindNoiseOvdValuesJson.AddRange(ovdPackageValuesWindNoise);
                _sharedPreference.SetValueAsList(WindnoiseOvdValuesKey, wholeDayWindNoiseOvdValuesJson);
            }

            // These totals already include this batch, because FillListeningEffortCalculationData
            // ran earlier in the same update.
            var totalWindMinutes = currentDayFb4HCalcRecord.WindlessMinutes + currentDayFb4HCalcRecord.WindnoiseMinutes;
            if (totalWindMinutes >= 240)
            {
                _logger.File(LogTag, "total mins : " + totalWindMinutes + " Calculate communication bar value ");
                var allOvdValuesList = new List<int>();
                double communicationBarValue;
                // As elsewhere, the windless stream is used once the day has any windless minutes.
                // An empty stored list sends an empty list to the calculator.
                if (currentDayFb4HCalcRecord.WindlessMinutes > 0)
                {
                    var allOvdValuesListJson = _sharedPreference.GetValueAsList(WindlessOvdValuesKey);
                    if (allOvdValuesListJson != null && allOvdValuesListJson.Count > 0)
                    {
                        allOvdValuesList = allOvdValuesListJson.Select(int.Parse).ToList();
                    }
                }
                else
                {
                    var allOvdValuesListJson = _sharedPreference.GetValueAsList(WindnoiseOvdValuesKey);
                    if (allOvdValuesListJson != null && allOvdValuesListJson.Count > 0)
                    {
                        allOvdValuesList = allOvdValuesListJson.Select(int.Parse).ToList();
                    }
                }
                communicationBarValue = _fb4HCalculator.CalculateActivityPattern(allOvdValuesList);
                // The calculator's fraction is scaled by 100 and truncated, so 0.437 becomes 43.
                currentDayFb4HSummaryRecord.CommunicationBar = (int)(communicationBarValue * 100);
                if (!currentDayFb4HSummaryRecord.IsCommunicationBarAvailable)
                {
                    currentDayFb4HSummaryRecord.IsCommunicationBarAvailable = true;
                }
            }
        }

        private Fb4HCalculationDetails GetPreviousDayFb4HCalculationDetails(string currentDate)
        {
            // currentDate was formatted under the current culture. For culture names starting
            // "ar-" or "th-", the clock is read again instead of parsing that string with the
            // invariant culture.
            var culture = CultureInfo.CurrentCulture.Name;
            DateTime temp;
            if (culture != null && (culture.StartsWith("ar-") || culture.StartsWith("th-")))
            {
                temp = DateTime.Now;
            }
            else
            {
                temp = DateTime.ParseExact(currentDate, DateFormat, CultureInfo.InvariantCulture);
            }
            // One day is subtracted and the result is formatted with the current culture, in the
            // same way the stored day keys were written.
            var previousDay = temp.AddDays(-1).ToString(DateFormat);
            return _fb4HDataManager.GetFb4HCalculationDetails(previousDay);
        }

        private Fb4HSummary GetPreviousDayFb4HSummary(string currentDate)
        {
            // Same date derivation as GetPreviousDayFb4HCalculationDetails, so both previous-day
            // records are looked up under the same key.
            var culture = CultureInfo.CurrentCulture.Name;
            DateTime temp;
            if (culture != null && (culture.StartsWith("ar-") || culture.StartsWith("th-")))
            {
                temp = DateTime.Now;
            }
            else
            {
                temp = DateTime.ParseExact(currentDate, DateFormat, CultureInfo.InvariantCulture);

            }
            var previousDay = temp.AddDays(-1).ToString(DateFormat);
            return _fb4HDataManager.GetFb4HSummary(previousDay);
        }


        /// <summary>
        /// Divides the day into 48 half-hour slots labelled "Mean1" to "Mean48". 00:00 to 00:29
        /// gives "Mean1", and 23:59 gives 1439 / 30 = 47, plus 1, so "Mean48". UpdateMean has a
        /// case for each one.
        /// </summary>
        private string GetMeanIndex()
        {
            var totalMins = TotalMinsOver() / 30 + 1;
            return "Mean" + totalMins;
        }

        private int TotalMinsOver()
        {
            var format = "MMddyyyy H:mm";
            // Formatting and reparsing drops seconds. Only hour and minute are used, so the result
            // ranges from 0 to 1439.
            DateTime dateTime = DateTime.ParseExact(DateTime.Now.ToString(format), format, CultureInfo.InvariantCulture);
            int hours = dateTime.Hour;
            int minutes = dateTime.Minute;
            return hours * 60 + minutes;
        }
        /// <summary>
        /// Writes the mean into the summary field named by the slot label. A label outside "Mean1"
        /// to "Mean48" leaves the summary unchanged.
        /// </summary>
        private void UpdateMean(int currentMean, string currentMeanIndex, ref Fb4HSummary fb4HSummary)
        {
            switch (currentMeanIndex)
            {
                case "Mean1":
                    fb4HSummary.Mean1 = currentMean;
                    break;
                case "Mean2":
                    fb4HSummary.Mean2 = currentMean;
                    break;
                case "Mean3":
                    fb4HSummary.Mean3 = currentMean;
                    break;

                case "Mean4":
                    fb4HSummary.Mean4 = currentMean;
                    break;

                case "Mean5":
                    fb4HSummary.Mean5 = currentMean;
                    break;

                case "Mean6":
                    fb4HSummary.Mean6 = currentMean;
                    break;

                case "Mean7":
                    fb4HSummary.Mean7 = currentMean;
                    break;

                case "Mean8":
                    fb4HSummary.Mean8 = currentMean;
                    break;

                case "Mean9":
                    fb4HSummary.Mean9 = currentMean;
                    break;

                case "Mean10":
                    fb4HSummary.Mean10 = currentMean;
                    break;
                case "Mean11":
                    fb4HSummary.Mean11 = currentMean;
                    break;
                case "Mean12":
                    fb4HSummary.Mean12 = currentMean;
                    break;
                case "Mean13":
                    fb4HSummary.Mean13 = currentMean;
                    break;
                case "Mean14":
                    fb4HSummary.Mean14 = currentMean;
                    break;
                case "Mean15":
                    fb4HSummary.Mean15 = currentMean;
                    break;
                case "Mean16":
                    fb4HSummary.Mean16 = currentMean;
                    break;
                case "Mean17":
                    fb4HSummary.Mean17 = currentMean;
                    break;
                case "Mean18":
                    fb4HSummary.Mean18 = currentMean;
                    break;
                case "Mean19":
                    fb4HSummary.Mean19 = currentMean;
                    break;
                case "Mean20":
                    fb4HSummary.Mean20 = currentMean;
                    break;
                case "Mean21":
                    fb4HSummary.Mean21 = currentMean;
                    break;
                case "Mean22":
                    fb4HSummary.Mean22 = currentMean;
                    break;
                case "Mean23":
                    fb4HSummary.Mean23 = currentMean;
                    break;
                case "Mean24":
                    fb4HSummary.Mean24 = currentMean;
                    break;
                case "Mean25":
                    fb4HSummary.Mean25 = currentMean;
                    break;
                case "Mean26":
                    fb4HSummary.Mean26 = currentMean;
                    break;
                case "Mean27":
                    fb4HSummary.Mean27 = currentMean;
                    break;
                case "Mean28":
                    fb4HSummary.Mean28 = currentMean;
                    break;
                case "Mean29":
                    fb4HSummary.Mean29 = currentMean;
                    break;
                case "Mean30":
                    fb4HSummary.Mean30 = currentMean;
                    break;
                case "Mean31":
                    fb4HSummary.Mean31 = currentMean;
                    break;
                case "Mean32":
                    fb4HSummary.Mean32 = currentMean;
                    break;
                case "Mean33":
                    fb4HSummary.Mean33 = currentMean;
                    break;
                case "Mean34":
                    fb4HSummary.Mean34 = currentMean;
                    break;
                case "Mean35":
                    fb4HSummary.Mean35 = currentMean;
                    break;
                case "Mean36":
                    fb4HSummary.Mean36 = currentMean;
                    break;
                case "Mean37":
                    fb4HSummary.Mean37 = currentMean;
                    break;
                case "Mean38":
                    fb4HSummary.Mean38 = currentMean;
                    break;
                case "Mean39":
                    fb4HSummary.Mean39 = currentMean;
                    break;
                case "Mean40":
                    fb4HSummary.Mean40 = currentMean;
                    break;
                case "Mean41":
                    fb4HSummary.Mean41 = currentMean;
                    break;
                case "Mean42":
                    fb4HSummary.Mean42 = currentMean;
                    break;
                case "Mean43":
                    fb4HSummary.Mean43 = currentMean;
                    break;
                case "Mean44":
                    fb4HSummary.Mean44 = currentMean;
                    break;
                case "Mean45":
                    fb4HSummary.Mean45 = currentMean;
                    break;
                case "Mean46":
                    fb4HSummary.Mean46 = currentMean;
                    break;
                case "Mean47":
                    fb4HSummary.Mean47 = currentMean;
                    break;
                case "Mean48":
                    fb4HSummary.Mean48 = currentMean;
                    break;

            }
        }

        #region Get ear side from signature

        /// <summary>
        /// Returns Left or Right when the device id string equals the configured left or right
        /// address, and Invalid otherwise. string.Equals compares ordinally and is case-sensitive.
        /// </summary>
        private EnumEarSide GetEarSide(string hiId)
        {
            // Uses Resolve without checking registration, so a missing configuration manager
            // throws. Inside StartFb4HOperations that exception is caught and the whole batch is
            // dropped.
            using (var lifetimeScope = AutofacContainer.IoCContainer.BeginLifetimeScope())
            {
                _configurationManager = lifetimeScope.Resolve<IFoundationConfigurationManager>();
            }
            if (hiId.Equals(_configurationManager.RfAddressLeft))
            {
                return EnumEarSide.Left;
            }
            else if (hiId.Equals(_configurationManager.RfAddressRight))
            {
                return EnumEarSide.Right;
            }
            else
            {
                return EnumEarSide.Invalid;
            }

        }

        #endregion

    }
}
