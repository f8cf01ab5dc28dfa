/*
 * Compares one session's wear time with a target total and derives a progress ratio, a "worn for"
 * label and a goal message with its icon and colour. Setters raise change notifications for the
 * derived properties so bindings read them again. Reading Goal also sets GoalIcon, GoalColor and
 * GoalIconVisibility, so those three change only when Goal is read.
 */
using System;
using Xamarin.Forms;
using GalneNix.Resources;

namespace GalneNix.ViewModels
{
    public class WearTimeViewModel : BaseViewModel
    {
        private const string MystatisticsCheckImage = "myStatistics_check.png";
        private const string MystatisticsXImage = "myStatistics_x.png";

        private DateTime _date;
        private TimeSpan _wearTime;
        private TimeSpan _totalWearTime;
        private ImageSource _goalIcon;
        private Color _goalColor;
        private bool _goalIconVisibility;

        #region Public Members

        public string Title => AppResources.MyStatisticsSesssionWearingTimeTitle;

        public DateTime Date
        {
            get { return _date; }
            set
            {
                SetValue(ref _date, value);
                NotifyPropertyChange(nameof(Goal));
            }
        }

        public TimeSpan WearTime
        {
            get { return _wearTime; }
            set
            {
                // Negative wear times are stored as zero.
                var newValue = value < TimeSpan.Zero ? TimeSpan.Zero : value;
                SetValue(ref _wearTime, newValue);

                NotifyPropertyChange(nameof(Progress));
                NotifyPropertyChange(nameof(Goal));
                NotifyPropertyChange(nameof(WornFor));
            }
        }

        public TimeSpan TotalWearTime
        {
            get { return _totalWearTime; }
            set
            {
                SetValue(ref _totalWearTime, value);

                NotifyPropertyChange(nameof(Progress));
                NotifyPropertyChange(nameof(Goal));
            }
        }

        public string WornFor
        {
            get
            {
                // The hh\:mm format shows only the hours within a day, so 24 hours or more is
                // shown as "24:00" instead; 7 h 5 min gives "07:05".
                var time = WearTime.TotalHours >= 24.0 ? "24:00" : WearTime.ToString(@"hh\:mm");
                return string.Format(AppResources.MyStatisticsSesssionWearingTimeWorn, time);
            }
        }

        public string TotalWearTimeString
        {
            get
            {
                // The "hh" format keeps only the hours part, so 12 hours gives "12" and whole days
                // are dropped.
                return string.Format(AppResources.MyStatisticsSesssionWearingTimeHours,
                                     TotalWearTime.ToString("hh"));
            }
        }

        public string Goal => GetGoal();

        public ImageSource GoalIcon
        {
            get { return _goalIcon; }
            set { SetValue(ref _goalIcon, value); }
        }

        public Color GoalColor
        {
            get { return _goalColor; }
            set { SetValue(ref _goalColor, value); }
        }

        public bool GoalIconVisibility
        {
            get { return _goalIconVisibility; }
            set { SetValue(ref _goalIconVisibility, value); }
        }

        public double Progress
        {
            get
            {
                // For example, 6 h of a 12 h total gives 0.5, and ratios above 1.0 are capped at
                // 1.0. A zero total with some wear time gives infinity, which is capped to 1.0,
                // while zero over zero gives NaN, which is returned as is.
                var progress = WearTime.TotalMinutes / TotalWearTime.TotalMinutes;
                return progress > 1.0 ? 1.0 : progress;
            }
        }

        #endregion

        #region Private Methods

        private string GetGoal()
        {
            // Ratios above 0.999 count as met; 719 of 720 minutes gives about 0.9986, which still
            // counts as not met.
            if (Progress > 0.999)
            {
                GoalIconVisibility = true;
                GoalColor = Color.Gray;
                GoalIcon = ImageSource.FromFile(MystatisticsCheckImage);
                return AppResources.MyStatisticsSesssionWearingTimeGoal1;
            }
            // An unmet goal for today shows the remaining time in red with no icon; 12:00 minus
            // 7:30 gives "04:30".
            if (Date == DateTime.Today)
            {
                GoalIconVisibility = false;
                GoalIcon = null;
                GoalColor = Color.Red;
                var flask = TotalWearTime - WearTime;
                return string.Format(AppResources.MyStatisticsSesssionWearingTimeGoal3,
                                     flask.ToString(@"hh\:mm"));
            }
            // Any other date with an unmet goal shows the X icon in gray.
            GoalIconVisibility = true;
            GoalColor = Color.Gray;
            GoalIcon = ImageSource.FromFile(MystatisticsXImage);
            return AppResources.MyStatisticsSesssionWearingTimeGoal2;
        }

        #endregion
    }
}
