/*
 * Each day is one flat record keyed by Date. Every half-hour mean is its own int property rather
 * than an array. The two Is...Available flags tell a real listening effort or communication bar
 * apart from an unset one. Fb4HCalculationDetails holds the running figures for the same date
 * string.
 */
namespace BluetoothLE.Core.BusinessLayer.DataStructures
{
    /// <summary>
    /// One day of Fb4H statistics, one row a day keyed by its date string: usage minutes, the average
    /// and maximum level (dB), the share of low, moderate and high levels (%), listening effort,
    /// communication bar (%) and the mean level of each half hour (Mean1 is 00:00-00:30).
    /// </summary>
    public class Fb4HSummary
    {
        /// <summary>
        /// Carries no key attribute; Date is the primary key, so two summaries with the same date
        /// string refer to the same stored day whatever their Id.
        /// </summary>
        public int Id { get; set; }

        [PrimaryKey]
        public string Date { get; set; }

        public int UsageTimeCounter { get; set; }

        public int AveragedB { get; set; }

        public int MaximumdB { get; set; }

        public int Low { get; set; }

        public int Moderate { get; set; }

        public int High { get; set; }

        /// <summary>
        /// An unset value reads as Level1, the enum's zero value, so it is a real reading only when
        /// IsListeningEffortAvailable is true.
        /// </summary>
        public EnumListeningEffortLevel ListeningEffort { get; set; }

        public bool IsListeningEffortAvailable { get; set; }

        /// <summary>
        /// A bar of 0 and a bar never set both read 0; IsCommunicationBarAvailable is what tells
        /// them apart.
        /// </summary>
        public int CommunicationBar { get; set; }

        public bool IsCommunicationBarAvailable { get; set; }

        /// <summary>
        /// Mean n covers the half hour starting (n-1)*30 minutes after midnight; for example,
        /// Mean25 starts at 24*30 = 720 minutes, i.e. 12:00.
        /// </summary>
        public int Mean1 { get; set; }

        public int Mean2 { get; set; }

        public int Mean3 { get; set; }

        public int Mean4 { get; set; }

        public int Mean5 { get; set; }

        public int Mean6 { get; set; }

        public int Mean7 { get; set; }

        public int Mean8 { get; set; }

        public int Mean9 { get; set; }

        public int Mean10 { get; set; }

        public int Mean11 { get; set; }

        public int Mean12 { get; set; }

        public int Mean13 { get; set; }

        public int Mean14 { get; set; }

        public int Mean15 { get; set; }

        public int Mean16 { get; set; }

        public int Mean17 { get; set; }

        public int Mean18 { get; set; }

        public int Mean19 { get; set; }

        public int Mean20 { get; set; }

        public int Mean21 { get; set; }

        public int Mean22 { get; set; }

        public int Mean23 { get; set; }

        public int Mean24 { get; set; }

        public int Mean25 { get; set; }

        public int Mean26 { get; set; }

        public int Mean27 { get; set; }

        public int Mean28 { get; set; }

        public int Mean29 { get; set; }

        public int Mean30 { get; set; }

        public int Mean31 { get; set; }

        public int Mean32 { get; set; }

        public int Mean33 { get; set; }

        public int Mean34 { get; set; }

        public int Mean35 { get; set; }

        public int Mean36 { get; set; }

        public int Mean37 { get; set; }

        public int Mean38 { get; set; }

        public int Mean39 { get; set; }

        public int Mean40 { get; set; }

        public int Mean41 { get; set; }

        public int Mean42 { get; set; }

        public int Mean43 { get; set; }

        public int Mean44 { get; set; }

        public int Mean45 { get; set; }

        public int Mean46 { get; set; }

        public int Mean47 { get; set; }

        /// <summary>
        /// The last half hour, 23:30-24:00; 48 slots of 30 minutes make 1440 minutes, one full day.
        /// </summary>
        public int Mean48 { get; set; }
    }
}
