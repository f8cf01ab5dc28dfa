/*
 * SQLite row for an AggregatedData model: the second constructor copies the model's fields into
 * columns and ToModel copies them back. The parameterless constructor lets the SQLite library
 * create instances when reading rows.
 */
using System;
using GalneNix.Models.DataLogging;
using SQLite.Net.Attributes;

namespace GalneNix.Dao
{
    public class AggregatedDataDao
    {
        
        [PrimaryKey]
        public long Id { get; set; }
        public DateTime Date { get; set; }
        public int ListeningEffort { get; set; }
        public int SoundExposureMax { get; set; }
        public int SoundExposureAverage { get; set; }
        public int SoundExposureGreen { get; set; }
        public int SoundExposureOrange { get; set; }
        public int SoundExposureRed { get; set; }
        public int WearingTime { get; set; }

        public AggregatedDataDao(){}
        public AggregatedDataDao(AggregatedData model)
        {
            // The key is the date's tick count, so a model whose Date equals that of an existing
            // row gets the same primary key, while dates differing by even one tick give different
            // keys.
            Id = model.Date.Ticks;
            Date = model.Date;
            ListeningEffort = model.ListeningEffort;
            SoundExposureMax = model.SoundExposureMax;
            SoundExposureAverage = model.SoundExposureAverage;
            SoundExposureGreen = model.SoundExposureGreen;
            SoundExposureOrange = model.SoundExposureOrange;
            SoundExposureRed = model.SoundExposureRed;
            WearingTime = model.WearingTime;
        }

        public AggregatedData ToModel()
        {
            // Id is not copied back; the model carries the same information through Date.
            return new AggregatedData
            {
                Date = Date,
                ListeningEffort = ListeningEffort,
                SoundExposureMax = SoundExposureMax,
                SoundExposureAverage = SoundExposureAverage,
                SoundExposureGreen = SoundExposureGreen,
                SoundExposureOrange = SoundExposureOrange,
                SoundExposureRed = SoundExposureRed,
                WearingTime = WearingTime
            };
        }
    }
}
