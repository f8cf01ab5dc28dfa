/*
 * Turns lists of per-record levels and a Fb4HCalculationDetails record into summary figures. These
 * are a median and maximum dB, a low/moderate/high split in whole percentage points, a six-step
 * listening-effort category, a usage time and an activity ratio between 0 and 1. Listening effort
 * averages the noise levels on an energy basis and turns minute counts into situation percentages.
 * It scales each into 0..1, weights and sums them, and maps the 0 to 6 result onto the enum. The
 * activity ratio passes the data through a block-sum, running-median, flag-expansion and averaging
 * chain of private helpers. The only state is the logger, so methods can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BluetoothLE.Core.BusinessLayer.DataStructures;
using Foundation.Core.BusinessLayer.Logger;

namespace BluetoothLE.Core.BusinessLayer.Fb4H
{
    public class Fb4HCalculator
    {
        private const string LogTag = "Fb4HCalculator";
        private readonly ILogger _logger;

        public Fb4HCalculator(ILogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Band edges share 55 and 75. CalculateSoundLevelDistribution assigns a level equal to an
        /// edge to the lower band, so 55 counts as low and 75 as moderate.
        /// </summary>
        public float LoudnessLowStart { get { return 0; } }
        public float LoudnessLowEnd { get { return 55; } }

        public float LoudnessModerateStart { get { return 55; } }
        public float LoudnessModerateEnd { get { return 75; } }

        public float LoudnessHighStart { get { return 75; } }
        public float LoudnessHighEnd { get { return 127.5f; } }


        /// <summary>
        /// Sorts a copy made by ToArray, so the caller's list keeps its order. An empty list gives
        /// 0.
        /// </summary>
        public int CalculateMedian(List<int> meanValues)
        {
            int median = 0;
            int[] meanValueAarray = meanValues.ToArray();
            Array.Sort(meanValueAarray);
            int numberElements = meanValueAarray.Length;
            if (numberElements != 0)
            {
                // For an even count the two middle values are averaged with integer division, so
                // [3, 4] gives 3, not 3.5.
                if (numberElements % 2 == 0)
                {
                    var higher = meanValueAarray[numberElements / 2];
                    var lower = meanValueAarray[(numberElements / 2) - 1];
                    median = (higher + lower) / 2;
                }
                else
                {
                    median = meanValueAarray[numberElements / 2];
                }
            }
            return median;
        }

        /// <summary>
        /// The running maximum starts at 0, so an empty list or one with only negative values
        /// returns 0.
        /// </summary>
        public int CalculateMaximumDb(List<int> maxValues)
        {
            int max = 0;
            for (int i = 0; i < maxValues.Count; i++)
            {
                if (max < maxValues[i])
                {
                    max = maxValues[i];
                }
            }
            return max;
        }

        /// <summary>
        /// The "average" is the median of the levels, not their arithmetic mean.
        /// </summary>
        public int CalculateAverageDb(List<int> allMeanLevels)
        {
            return CalculateMedian(allMeanLevels);
        }

        public void CalculateSoundLevelDistribution(List<int> allMeanLevels, out int lowPercentage, out int moderatePercentage, out int highPercentage)
        {
            double totalRecords = allMeanLevels.Count;

            int lowRecordsCount = 0;
            int moderateRecordsCount = 0;
            int highRecordsCount = 0;
            foreach (int level in allMeanLevels)
            {
                // Levels below 0 fall into no band but still count toward totalRecords, so the
                // three shares can then sum to under 100.
                if (level >= LoudnessLowStart && level <= LoudnessLowEnd)
                {
                    lowRecordsCount++;
                }
                else if (level > LoudnessModerateStart && level <= LoudnessModerateEnd)
                {
                    moderateRecordsCount++;
                }
                else if (level > LoudnessHighStart)
                {
                    highRecordsCount++;
                }
            }

            var lowPer = Math.Round((lowRecordsCount / totalRecords) * 100, 1);
            var moderatePer = Math.Round((moderateRecordsCount / totalRecords) * 100, 1);
            var highPer = Math.Round((highRecordsCount / totalRecords) * 100, 1);

            // Each share is truncated to a whole percent, which can leave the total short of 100.
            // The block below hands out the missing points.
            lowPercentage = (int)((lowRecordsCount / totalRecords) * 100);
            moderatePercentage = (int)((moderateRecordsCount / totalRecords) * 100);
            highPercentage = (int)((highRecordsCount / totalRecords) * 100);

            var total = lowPercentage + moderatePercentage + highPercentage;
            if (100 != total)
            {
                // The tenths of each rounded percentage rank which bands receive the leftover
                // points.
                var lowFraction = Math.Round(lowPer - Math.Truncate(lowPer), 1);
                var moderateFraction = Math.Round(moderatePer - Math.Truncate(moderatePer), 1);
                var highFraction = Math.Round(highPer - Math.Truncate(highPer), 1);
                List<KeyValuePair<string, double>> fractions = new List<KeyValuePair<string, double>>();
                fractions.Add(new KeyValuePair<string, double>("low", lowFraction));
                fractions.Add(new KeyValuePair<string, double>("moderate", moderateFraction));
                fractions.Add(new KeyValuePair<string, double>("high", highFraction));

                // OrderByDescending is stable, so on equal fractions the order low, moderate, high
                // is kept.
                List<KeyValuePair<string, double>> myList = fractions.OrderByDescending(x => x.Value).ToList();
                var remainder = 100 - total;
                // Adds one point per band in descending order of fraction, and only when the
                // shortfall is smaller than the number of bands. For example, one record in each
                // band gives 33.3% each and a total of 99. All fractions are 0.3, so low receives
                // the single leftover point and the result is 34/33/33.
                for (var k = 0; remainder < myList.Count && k < remainder; k++)
                {
                    if ("low" == myList[k].Key)
                    {
                        lowPercentage = lowPercentage + 1;
                    }
                    else if ("moderate" == myList[k].Key)
                    {
                        moderatePercentage = moderatePercentage + 1;
                    }
                    else
                    {
                        highPercentage = highPercentage + 1;
                    }
                }
            }
        }

        public EnumListeningEffortLevel CalculateListeningEffort(List<float> allNoiseLevels, Fb4HCalculationDetails fb4HCalcRecord)
        {
            // The nonzero weights sum to 1.2, so perceivedLevel ranges from 0 to 6.
            double ciLe1Weight = 0.30;  //Noise Index
            double ciLe2Weight = 0.00; //Car
            double ciLe3Weight = 0.50; //Speech-in-Noise
            double ciLe4Weight = 0.15; //Second Signal
            double ciLe5Weight = 0.00; //Noise
            double ciLe6Weight = 0.00; //Music
            double ciLe7Weight = 0.25; // NEW Quiet Detection


            // Each Start/Width pair maps its input linearly onto 0..1 (value at Start gives 0, at
            // Start+Width gives 1) before clamping.
            double leVl1Start = 60;
            double leVl1Width = 15;

            double leVl2Start = 0;
            double leVl2Width = 20;

            double leVl3Start = 0;
            double leVl3Width = 15;

            double leVl4Start = 10;
            double leVl4Width = 25;

            double leVl5Start = 10;
            double leVl5Width = 20;

            double leVl6Start = 10;
            double leVl6Width = 40;

            double leVl7Start = 15;
            double leVl7Width = 45;


            double averageNoiseLevelInDb = CalculateNoiseLevel(allNoiseLevels);

            double leVl2_val, leVl3_val, leVl4_val, leVl5_val, leVl6_val, leVl7_val;

            // Uses the windless minute counts whenever there are any windless minutes. Otherwise
            // it uses the wind-noise counts for every situation.
            if (fb4HCalcRecord.WindlessMinutes > 0)
            {
                leVl2_val = CalculateListeningSituationPercentage(fb4HCalcRecord.WindlessCarMinutes, fb4HCalcRecord.WindlessMinutes);
                leVl3_val = CalculateListeningSituationPercentage(fb4HCalcRecord.WindlessSpeechInNoiseMinutes, fb4HCalcRecord.WindlessMinutes);
                leVl4_val = CalculateListeningSituationPercentage(fb4HCalcRecord.WindlessSpeechInQuietMinutes, fb4HCalcRecord.WindlessMinutes);
                leVl6_val = CalculateListeningSituationPercentage(fb4HCalcRecord.WindlessMusicMinutes, fb4HCalcRecord.WindlessMinutes);
                leVl5_val = CalculateListeningSituationPercentage(fb4HCalcRecord.WindlessNoiseMinutes, fb4HCalcRecord.WindlessMinutes);
                // NEW Quiet Detection
                leVl7_val = CalculateListeningSituationPercentage(fb4HCalcRecord.WindlessQuietMinutes, fb4HCalcRecord.WindlessMinutes);
            }
            else
            {
                leVl2_val = CalculateListeningSituationPercentage(fb4HCalcRecord.WindnoiseCarMinutes, fb4HCalcRecord.WindnoiseMinutes);
                leVl3_val = CalculateListeningSituationPercentage(fb4HCalcRecord.WindnoiseSpeechInNoiseMinutes, fb4HCalcRecord.WindnoiseMinutes);
                leVl4_val = CalculateListeningSituationPercentage(fb4HCalcRecord.WindnoiseSpeechInQuietMinutes, fb4HCalcRecord.WindnoiseMinutes);
                leVl6_val = CalculateListeningSituationPercentage(fb4HCalcRecord.WindnoiseMusicMinutes, fb4HCalcRecord.WindnoiseMinutes);
                leVl5_val = CalculateListeningSituationPercentage(fb4HCalcRecord.WindnoiseNoiseMinutes, fb4HCalcRecord.WindnoiseMinutes);
                // NEW Quiet Detection
                leVl7_val = CalculateListeningSituationPercentage(fb4HCalcRecord.WindnoiseQuietMinutes, fb4HCalcRecord.WindnoiseMinutes);
            }




            // The noise-index term is 0 at or below 60 dB and reaches 1 at 75 dB.
            double normNoiseIndexLevel = Math.Min(Math.Max(((averageNoiseLevelInDb - leVl1Start) / leVl1Width), 0), 1);
            double normCarLevel = Math.Min(Math.Max(((leVl2_val - leVl2Start) / leVl2Width), 0), 1);
            double normSpeechInNoiseLevel = Math.Min(Math.Max(((leVl3_val - leVl3Start) / leVl3Width), 0), 1);
            double normSecondSignalLevel = Math.Min(Math.Max(((leVl4_val - leVl4Start) / leVl4Width), 0), 1);
            // normMusicLevel takes the noise percentage (leVl5) and normNoiseLevel takes the music
            // percentage (leVl6). Both have zero weight, so neither changes the result.
            double normMusicLevel = Math.Min(Math.Max(((leVl5_val - leVl5Start) / leVl5Width), 0), 1);
            double normNoiseLevel = Math.Min(Math.Max(((leVl6_val - leVl6Start) / leVl6Width), 0), 1);
            // NEW Quiet Detection
            double normQuiteLevel = 1 - Math.Min(Math.Max(((leVl7_val - leVl7Start) / leVl7Width), 0), 1);


            // Example: noise 67.5 dB, speech-in-noise 7.5%, speech-in-quiet 22.5% and quiet 37.5%
            // each normalise to 0.5. That gives 5 × (0.15 + 0.25 + 0.075 + 0.125) = 3.0, which
            // maps to Level3.
            double perceivedLevel = (5) * (ciLe1Weight * normNoiseIndexLevel + ciLe2Weight * normCarLevel + ciLe3Weight * normSpeechInNoiseLevel
                              + ciLe4Weight * normSecondSignalLevel + ciLe5Weight * normMusicLevel + ciLe6Weight * normNoiseLevel + ciLe7Weight * normQuiteLevel);

            _logger.File(LogTag, "Lisftenign effort value : " + perceivedLevel);

            EnumListeningEffortLevel leLevel = ConvertLeValueToLeLevelEnum((float)perceivedLevel);

            _logger.File(LogTag, "Lisftenign effort level : " + leLevel);

            return leLevel;
        }

        /// <summary>
        /// Each level covers a half-open unit interval with an inclusive upper edge: (1,2] is
        /// Level2 and so on, and anything above 5 is Level6. Negative values and NaN match no
        /// branch and stay Level1.
        /// </summary>
        public EnumListeningEffortLevel ConvertLeValueToLeLevelEnum(float listeningEffort)
        {
            EnumListeningEffortLevel levelType = EnumListeningEffortLevel.Level1;

            if (listeningEffort >= 0 && listeningEffort <= 1)
            {
                levelType = EnumListeningEffortLevel.Level1;
            }
            else if (listeningEffort > 1 && listeningEffort <= 2)
            {
                levelType = EnumListeningEffortLevel.Level2;
            }
            else if (listeningEffort > 2 && listeningEffort <= 3)
            {
                levelType = EnumListeningEffortLevel.Level3;
            }
            else if (listeningEffort > 3 && listeningEffort <= 4)
            {
                levelType = EnumListeningEffortLevel.Level4;
            }
            else if (listeningEffort > 4 && listeningEffort <= 5)
            {
                levelType = EnumListeningEffortLevel.Level5;
            }
            else if (listeningEffort > 5)
            {
                levelType = EnumListeningEffortLevel.Level6;
            }
            return levelType;
        }

        public double CalculateListeningSituationPercentage(int sumOfClassValues, int numberOfMinutes)
        {
            // The sum is the number of received "class" messages, fifteen of them per minute.
            return ((sumOfClassValues / 15.0) / numberOfMinutes) * 100.0;
        }

        /// <summary>
        /// Averages on an energy basis. Each dB value becomes 10^(L/10), values of 0 or below count
        /// as 1 (that is 0 dB), the mean is taken, and the result is converted back to dB. Example:
        /// [60, 70] gives (1e6 + 1e7) / 2 = 5.5e6, about 67.4 dB, above the arithmetic mean of 65.
        /// </summary>
        public double CalculateNoiseLevel(List<float> allNoiseLevels)
        {
            int numberOfMinutes = allNoiseLevels.Count;
            double sum = 0;
            foreach (float noiseLevel in allNoiseLevels)
            {
                if (noiseLevel > 0)
                    sum += Math.Pow(10, noiseLevel / 10);
                else
                    sum += 1;
            }
            return 10.0 * Math.Log10((sum) / numberOfMinutes);
        }

        public int CalculateUsageTime(Fb4HCalculationDetails fbRecord)
        {
            // Spans from the first to the last op-timer reading, adds 15 to count the final
            // reading's own interval, and adds the gaps carried in from the neighbouring days.
            // Example: first 100, last 160 and no gaps gives 75.
            return fbRecord.LastKnownOpTimer - fbRecord.FirstKnownOpTimer + 15 + fbRecord.PreviousDayOpTimerGap + fbRecord.NextDayOpTimerGap;
        }

        /// <summary>
        /// Returns 0 for null or empty data and also for any exception raised in the chain below.
        /// </summary>
        public double CalculateActivityPattern(List<int> data)
        {
            try
            {
                if (data != null && data.Count > 0)
                {
                    List<int> dataSumVector = GetDataSumVector(data);
                    List<int> dataSumMedian = GetDataSumMedianVector(dataSumVector);
                    List<int> eval_data = GetEvalData(dataSumMedian);
                    double communicationData = GetCommunicationData(eval_data);
                    double communicationBarValue = CalculateCommunicationBar(communicationData);
                    _logger.File(LogTag, "CommBar : " + communicationBarValue);
                    return communicationBarValue;
                }
                return 0;
            }
            catch (Exception)
            {

                return 0;
            }
        }

        /// <summary>
        /// Because GetEvalData repeats each flag five times, this average equals the fraction of
        /// median values that are positive.
        /// </summary>
        private double GetCommunicationData(List<int> eval_data)
        {
            double length = eval_data.Count;
            return length > 0 ? eval_data.Sum() / length : 0;
        }

        private List<int> GetEvalData(List<int> data_sum_median)
        {
            List<int> eval_data = new List<int>();
            for (int i = 0; i < data_sum_median.Count; i++)
            {
                // Expands each median into five identical flags, 1 when positive and 0 otherwise.
                for (int j = 0; j < 5; j++)
                {
                    if (data_sum_median[i] > 0)
                    {
                        eval_data.Add(1);
                    }
                    else
                    {
                        eval_data.Add(0);
                    }
                }
            }
            return eval_data;
        }

        /// <summary>
        /// Two leading zeros stand in for positions without two predecessors, so the output has the
        /// same length as the input for two or more entries. A single-entry input still yields two
        /// zeros. Example: [3, 0, 5, 4] becomes [0, 0, 3, 4].
        /// </summary>
        private List<int> GetDataSumMedianVector(List<int> data_sum)
        {
            List<int> median = new List<int>();
            if (data_sum != null && data_sum.Count > 0)
            {
                median.Add(0);
                median.Add(0);
                for (int i = 2; i < data_sum.Count; i++)
                {
                    List<int> temp_data = new List<int>();
                    temp_data.Add(data_sum[i - 2]);
                    temp_data.Add(data_sum[i - 1]);
                    temp_data.Add(data_sum[i]);
                    median.Add(CalculateMedian(temp_data));
                }
            }
            return median;
        }

        private List<int> GetDataSumVector(List<int> ovdData)
        {
            List<int> data_sum = new List<int>();
            // Only complete blocks of five are summed; trailing entries are dropped. For example,
            // 12 entries give 2 sums and the last 2 entries are ignored.
            int i_maxno = ovdData.Count / 5;
            for (int i_cnt = 1; i_cnt <= i_maxno; i_cnt++)
            {
                int i_from = ((i_cnt - 1) * 5);
                int i_to = (5 * i_cnt);
                int lg_sum = 0;
                for (int i1 = i_from; i1 < i_to; i1++)
                {
                    lg_sum = lg_sum + ovdData[i1];
                }
                // Each block sum is divided by 10 and rounded half away from zero, so 25 becomes 3
                // and 24 becomes 2.
                int tmpDouble = (int)Math.Round(lg_sum / 10.0, MidpointRounding.AwayFromZero);
                data_sum.Add(tmpDouble);
            }
            return data_sum;
        }

        /// <summary>
        /// Scales N so that 0.5 or more maps to 1. Example: a positive fraction of 0.25 gives 0.5,
        /// and negative input clamps to 0.
        /// </summary>
        private double CalculateCommunicationBar(double N)
        {
            double NMax = 0.5;
            double NMin = 0;
            return Math.Min(Math.Max((N - NMin) / NMax, 0), 1);
        }
    }
}
