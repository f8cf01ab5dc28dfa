/*
 * Shows hearing statistics one day at a time. On each navigation it loads aggregated data from the
 * data logging service, if one is registered, sorts the dates, and starts at the latest. Setting
 * CurrentDate rebuilds the wear time, sound exposure and listening effort child view models from
 * the matching day, or as zeroed ones when no day matches. The left and right commands step
 * through the sorted dates and set which arrows are visible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Telravio.Core.MVVM;
using Telravio.Core.Navigation;
using GalneNix.Builder;
using GalneNix.Models.DataLogging;
using GalneNix.Models.UserTacking;
using GalneNix.Resources;
using GalneNix.Services;

namespace GalneNix.ViewModels
{
    public class HearingStatisticsViewModel : ViewWithTitleViewModel, INavigateable
    {
        /// <summary>
        /// Hours of the full wear-time scale for days with data. Days with no data use 0 instead.
        /// </summary>
        public const int TotalWearTime = 12;
        /// <summary>
        /// Two-digit day and month followed by a four-digit year, separated by dots.
        /// </summary>
        public const string StatisticsDateTimeFormat = "dd.MM.yyyy";
        /// <summary>
        /// Cleared and refilled on every NavigatedTo, so returning to the screen replaces the
        /// days from the previous load.
        /// </summary>
        readonly List<AggregatedData> _currentData = new List<AggregatedData>();
        /// <summary>
        /// Sorted ascending. The position of CurrentDate in this array drives the arrow commands.
        /// With duplicate dates, IndexOf finds the first one.
        /// </summary>
        DateTime[] _dates;
        DateTime _currentDate;
        WearTimeViewModel _wearTimeViewModel;
        SoundExposureViewModel _soundExposureViewModel;
        ListeningEffortViewModel _listeningEffortViewModel;

        ICommand _tapCommand;
        bool _buttonLeftVisibility;
        bool _buttonRightVisibility;
        bool _hasData;
        
        readonly ILocator _locator;
        readonly IUserTrackingAndFilteringService _userTrackingAndFilteringService;

        public DateTime CurrentDate
        {
            get
            {
                return _currentDate;
            }
            // Besides storing the date, this raises a change for CurrentDateString and replaces
            // all three child view models for that date.
            set
            {
                SetValue(ref _currentDate, value, nameof(CurrentDate));
                NotifyPropertyChange(nameof(CurrentDateString));
                SetDateValues(value);
            }
        }
        public string CurrentDateString => string.Format(CurrentDate.ToString(StatisticsDateTimeFormat));
        public string EmptyMessage => AppResources.MyStatisticsSesssionSoundBluetooth;

        public WearTimeViewModel WearTimeViewModel
        {
            get
            {
                return _wearTimeViewModel;
            }
            set
            {
                SetValue(ref _wearTimeViewModel, value, nameof(WearTimeViewModel));
            }
        }

        public SoundExposureViewModel SoundExposureViewModel
        {
            get
            {
                return _soundExposureViewModel;
            }
            set
            {
                SetValue(ref _soundExposureViewModel, value, nameof(SoundExposureViewModel));
            }
        }

        public ListeningEffortViewModel ListeningEffortViewModel
        {
            get
            {
                return _listeningEffortViewModel;
            }
            set
            {
                SetValue(ref _listeningEffortViewModel, value, nameof(ListeningEffortViewModel));
            }
        }

        public ICommand ButtonLeftCommand { get; protected set; }
        public ICommand ButtonRightCommand { get; protected set; }
        public ICommand TapCommand
        {
            get
            {
                return _tapCommand;
            }
            set
            {
                SetValue(ref _tapCommand, value, nameof(TapCommand));
            }
        }

        public bool ButtonLeftVisibility
        {
            get
            {
                return _buttonLeftVisibility;
            }
            set
            {
                SetValue(ref _buttonLeftVisibility, value, nameof(ButtonLeftVisibility));
            }
        }
        public bool ButtonRightVisibility
        {
            get
            {
                return _buttonRightVisibility;
            }
            set
            {
                SetValue(ref _buttonRightVisibility, value, nameof(ButtonRightVisibility));
            }
        }

        public bool HasData
        {
            get
            {
                return _hasData;
            }
            set
            {
                SetValue(ref _hasData, value, nameof(HasData));
            }
        }

        public HearingStatisticsViewModel(IUserTrackingAndFilteringService userTrackingAndFilteringService)
        {
            // Taken from App.Locator instead of being injected, so IDataLoggingService is looked
            // up at load time and may not be registered.
            _locator = App.Locator;
            _userTrackingAndFilteringService = userTrackingAndFilteringService;
            Title = AppResources.MyStatisticsSesssionTitle;
            InitButtonLeftCommand();
            InitButtonRightCommand();
        }

        /// <summary>
        /// This is async void and NavigatedTo does not await it, so the entered-screen tracking is
        /// sent before data arrives. When no service is registered the list is empty: HasData
        /// becomes false, and CurrentDate becomes default(DateTime) with zeroed values.
        /// </summary>
        async void LoadData()
        {
            var aggregatedData = _locator.IsRegistered<IDataLoggingService>() ? await _locator.Resolve<IDataLoggingService>().GetAggregatedData() : new List<AggregatedData>();
            var data = aggregatedData.ToList();
            _currentData.Clear();
            foreach (var aggregatedDataModel in data)
            {
                _currentData.Add(aggregatedDataModel);
            }
            HasData = data.Any();

            InitDates();
        }

        /// <summary>
        /// Both arrows are hidden when there are fewer than two dates. Otherwise the view starts at
        /// the last date with only the left arrow shown. For three dates, the current date is the
        /// third, left is visible and right is hidden.
        /// </summary>
        void InitDates()
        {
            var alldates = _currentData.Select(d => d.Date);
            _dates = alldates.OrderBy(d => d).ToArray();
            CurrentDate = _dates.LastOrDefault();

            if (_dates.Length < 2)
            {
                ButtonLeftVisibility = false;
                ButtonRightVisibility = false;
                return;
            }

            ButtonLeftVisibility = true;
            ButtonRightVisibility = false;
        }

        public void NavigatedTo(BaseNavigationArgs arg)
        {
            LoadData();
            TrackEnteredMyStatistics();
        }

        public void NavigateFrom(BaseNavigationArgs arg)
        {
        }

        void TrackEnteredMyStatistics()
        {
            var trackableAction = new TrackableActionBuilder().WithId(TrackableMyStatistics.MyStatisticsId).Build();
            _userTrackingAndFilteringService.Track(trackableAction);
        }

        /// <summary>
        /// Trace over three dates starting at index 2. The index drops to 1, so left stays visible
        /// (1 &gt; 0), right becomes visible (1 &lt; 3), and the second date is shown. Pressing
        /// again gives index 0: left hides and the first date is shown. If CurrentDate is not in
        /// the array, IndexOf gives -1, the index becomes -2, and the date stays the same.
        /// </summary>
        void InitButtonLeftCommand()
        {
            ButtonLeftCommand = new FormsCommandFactoryService().Create(() =>
            {
                var index = Array.IndexOf(_dates, CurrentDate);
                index--;
                ButtonLeftVisibility = index > 0;
                ButtonRightVisibility = index < _dates.Length;
                if (index >= 0)
                {
                    CurrentDate = _dates[index];
                }
            });
        }

        /// <summary>
        /// Trace over three dates starting at index 0. Index 1 shows both arrows (1 &lt; 2). Index
        /// 2 hides right and shows the last date. If the index passes the end, the date does not
        /// change.
        /// </summary>
        void InitButtonRightCommand()
        {
            ButtonRightCommand = new FormsCommandFactoryService().Create(() =>
            {
                var index = Array.IndexOf(_dates, CurrentDate);
                index++;
                ButtonLeftVisibility = index > 0;
                ButtonRightVisibility = index < _dates.Length - 1;
                if (index < _dates.Length)
                {
                    CurrentDate = _dates[index];
                }
            });
        }

        void SetDateValues(DateTime date)
        {
            // Only an exact Date match counts, time of day included. The first match wins.
            var data = _currentData.FirstOrDefault(d => d.Date.Equals(date));
            if (data == null)
            {
                SetEmptyData(date);
            }
            else
            {
                SetData(data);
            }
        }

        /// <summary>
        /// Every value, including the total wear time, is 0, so nothing is filled in for a day
        /// without data.
        /// </summary>
        void SetEmptyData(DateTime date)
        {
            WearTimeViewModel = new WearTimeViewModel
            {
                WearTime = TimeSpan.FromHours(0),
                TotalWearTime = TimeSpan.FromHours(0),
                Date = date
            };
            SoundExposureViewModel = new SoundExposureViewModel
            {
                Value1 = 0,
                Value2 = 0,
                ProgressValue1 = 0,
                ProgressValue2 = 0,
            };
            ListeningEffortViewModel = new ListeningEffortViewModel
            {
                Level = 0
            };
        }

        /// <summary>
        /// WearingTime is read as minutes. The green and orange exposure figures are divided by
        /// 100.0 for the progress values, so 45 becomes 0.45.
        /// </summary>
        void SetData(AggregatedData data)
        {
            WearTimeViewModel = new WearTimeViewModel
            {
                WearTime = TimeSpan.FromMinutes(data.WearingTime),
                TotalWearTime = TimeSpan.FromHours(TotalWearTime),
                Date = data.Date
            };
            SoundExposureViewModel = new SoundExposureViewModel
            {
                Value1 = data.SoundExposureMax,
                Value2 = data.SoundExposureAverage,
                ProgressValue1 = data.SoundExposureGreen / 100.0,
                ProgressValue2 = data.SoundExposureOrange / 100.0
            };
            ListeningEffortViewModel = new ListeningEffortViewModel
            {
                Level = data.ListeningEffort
            };
        }
    }
}
