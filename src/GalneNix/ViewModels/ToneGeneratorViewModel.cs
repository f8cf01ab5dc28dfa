/*
 * Keeps integer counters for volume, tinnitus volume, balance and four equalizer bands as bindable
 * properties, each with up and down commands built by FormsCommandFactoryService and wired in the
 * constructor. Volume, tinnitus and balance steps change the counter and then pass the new value
 * straight to the IDeviceAccess. Band steps only change local state until the apply command packs
 * all four into a dictionary and sends them in one call. The two program commands send fixed
 * program numbers. Counters start at zero and are never read back from the device, so they reflect
 * only what this instance has sent.
 */
using System.Collections.Generic;
using GalneNix.ViewModels;
using GalneNix.Services;
using Telravio.Core;
using System.Windows.Input;
using ICommand = System.Windows.Input.ICommand;
using Telravio.Core.Navigation;
using MyHearing.Core;
using Foundation.Core.BusinessLayer.Commands;
using GalneNix.Models;

namespace GalneNix.ViewModels
{
    /// <summary>
    /// Debug controls that send program, volume, tinnitus, balance and equalizer commands to the
    /// device.
    /// </summary>
    public class ToneGeneratorViewModel : ViewWithTitleViewModel, INavigateable
    {
        /// <summary>
        /// Both program commands take no parameter; the program number is fixed inside each lambda
        /// in InitPrograms.
        /// </summary>
        public ICommand UniversalCommand { get; private set; }
        public ICommand TinnitusCommand { get; private set; }

        /// <summary>
        /// Holds the last volume sent by this instance, not a value read from the device.
        /// </summary>
        private int _volume;
        public int Volume
        {
            get { return _volume; }
            set { SetValue(ref _volume, value); }
        }

        public ICommand VolumeUpCommand { get; private set; }
        public ICommand VolumeDownCommand { get; private set; }

        /// <summary>
        /// Changed only by the tinnitus up and down commands; it has no link to TinnitusCommand,
        /// which switches program.
        /// </summary>
        private int _tinnitus;
        public int Tinnitus
        {
            get { return _tinnitus; }
            set { SetValue(ref _tinnitus, value); }
        }

        public ICommand TinnitusUpCommand { get; private set; }
        public ICommand TinnitusDownCommand { get; private set; }


        /// <summary>
        /// Can go negative: two presses of BalanceDownCommand from 0 send -1 and then -2.
        /// </summary>
        private int _balance;
        public int Balance
        {
            get { return _balance; }
            set { SetValue(ref _balance, value); }
        }

        public ICommand BalanceUpCommand { get; private set; }
        public ICommand BalanceDownCommand { get; private set; }


        /// <summary>
        /// Band1 to Band4 map to BAND_1 to BAND_4 when applied; the zero-based local names in the
        /// apply lambda (band0Value and so on) refer to Band1 onward.
        /// </summary>
        private int _band1;
        public int Band1
        {
            get { return _band1; }
            set { SetValue(ref _band1, value); }
        }
        public ICommand Band1UpCommand { get; private set; }
        public ICommand Band1DownCommand { get; private set; }

        private int _band2;
        public int Band2
        {
            get { return _band2; }
            set { SetValue(ref _band2, value); }
        }
        public ICommand Band2UpCommand { get; private set; }
        public ICommand Band2DownCommand { get; private set; }

        private int _band3;
        public int Band3
        {
            get { return _band3; }
            set { SetValue(ref _band3, value); }
        }
        public ICommand Band3UpCommand { get; private set; }
        public ICommand Band3DownCommand { get; private set; }

        private int _band4;
        public int Band4
        {
            get { return _band4; }
            set { SetValue(ref _band4, value); }
        }
        public ICommand Band4UpCommand { get; private set; }
        public ICommand Band4DownCommand { get; private set; }

        /// <summary>
        /// Reads Band1 to Band4 when it runs, so pressing it twice without changes sends the same
        /// four values twice.
        /// </summary>
        public ICommand Apply4BandCommand { get; private set; }

        /// <summary>
        /// Every send command calls through this field; it is stored without a null check, so a
        /// null value fails only when a command runs.
        /// </summary>
        private readonly IDeviceAccess _deviceAccess;

        public ToneGeneratorViewModel(IDeviceAccess deviceAccess)
        {
            _deviceAccess = deviceAccess;
            Title = "Tone Generator";

            // These initializers touch separate fields and commands, so their order does not
            // matter.
            InitPrograms();
            InitVolume();
            InitTinnitus();
            InitBalance();
            Init4Band();
        }

        /// <summary>
        /// Band values are only local until Apply4BandCommand sends all four together.
        /// </summary>
        private void Init4Band()
        {
            Band1 = 0;
            Band2 = 0;
            Band3 = 0;
            Band4 = 0;

            // No limits are applied; bands can go below zero or rise without bound.
            Band1UpCommand = new FormsCommandFactoryService().Create(() =>
                {
                    Band1++;
                });

            Band2UpCommand = new FormsCommandFactoryService().Create(() =>
            {
                Band2++;
            });

            Band3UpCommand = new FormsCommandFactoryService().Create(() =>
            {
                Band3++;
            });

            Band4UpCommand = new FormsCommandFactoryService().Create(() =>
            {
                Band4++;
            });

            // Down commands mirror the up commands; for example three Band2 up presses and one
            // down leave Band2 at 2, still not sent.
            Band1DownCommand = new FormsCommandFactoryService().Create(() =>
            {
                Band1--;
            });

            Band2DownCommand = new FormsCommandFactoryService().Create(() =>
            {
                Band2--;
            });

            Band3DownCommand = new FormsCommandFactoryService().Create(() =>
            {
                Band3--;
            });

            Band4DownCommand = new FormsCommandFactoryService().Create(() =>
            {
                Band4--;
            });

            Apply4BandCommand = new FormsCommandFactoryService().Create(() =>
            {
                // Each band is wrapped in DeviceBandEqualizer and its Value sent, so any
                // adjustment it makes applies before sending.
                var band0Value = new DeviceBandEqualizer(Band1);
                var band1Value = new DeviceBandEqualizer(Band2);
                var band2Value = new DeviceBandEqualizer(Band3);
                var band3Value = new DeviceBandEqualizer(Band4);

                // Add throws on a duplicate key, so each band enum must appear exactly once.
                var bandsData = new Dictionary<EnumFourBandEqualizer, int>();
                bandsData.Add((EnumFourBandEqualizer.BAND_1), band0Value.Value);
                bandsData.Add((EnumFourBandEqualizer.BAND_2), band1Value.Value);
                bandsData.Add((EnumFourBandEqualizer.BAND_3), band2Value.Value);
                bandsData.Add((EnumFourBandEqualizer.BAND_4), band3Value.Value);

                // All four bands go out in a single call, so the device gets them together rather
                // than one at a time.
                this._deviceAccess.SendFourBandEqualizerCommand(bandsData);
            });
        }


        private void InitPrograms()
        {
            // Program 0 is labelled universal and 1 tinnitus by the command names.
            UniversalCommand = new FormsCommandFactoryService().Create(() => this._deviceAccess.SendProgramCommand(0));
            TinnitusCommand = new FormsCommandFactoryService().Create(() => this._deviceAccess.SendProgramCommand (1));
        }

        private void InitVolume()
        {
            // Starting at 0 means the first up press sends 1 and the first down press sends -1.
            Volume = 0;

            // Unlike the bands, volume, tinnitus and balance are sent immediately on each step,
            // with no range check.
            VolumeUpCommand = new FormsCommandFactoryService().Create(() =>
            {
                // The property is changed before sending, so the device receives the new value
                // rather than the old one.
                Volume++;
                this._deviceAccess.SendVolumeCommand(Volume);
            });

            VolumeDownCommand = new FormsCommandFactoryService().Create(() =>
            {
                Volume--;
                this._deviceAccess.SendVolumeCommand(Volume);
            });
        }

        private void InitTinnitus()
        {
            Tinnitus = 0;

            // Tinnitus volume uses the same step-then-send pattern as Volume, through its own
            // device call.
            TinnitusUpCommand = new FormsCommandFactoryService().Create(() =>
            {
                Tinnitus++;
                this._deviceAccess.SendTinnitusVolumeCommand(Tinnitus);
            });

            TinnitusDownCommand = new FormsCommandFactoryService().Create(() =>
            {
                Tinnitus--;
                this._deviceAccess.SendTinnitusVolumeCommand(Tinnitus);
            });
        }

        private void InitBalance()
        {
            Balance = 0;

            // Balance is stepped and sent the same way as volume, through SendSoundBalanceCommand.
            BalanceUpCommand = new FormsCommandFactoryService().Create(() =>
            {
                Balance++;
                this._deviceAccess.SendSoundBalanceCommand(Balance);
            });

            BalanceDownCommand = new FormsCommandFactoryService().Create(() =>
            {
                Balance--;
                this._deviceAccess.SendSoundBalanceCommand(Balance);
            });
        }

		/// <summary>
		/// Navigation neither resets nor resends anything; the counters keep their values for the
		/// life of this instance.
		/// </summary>
		public void NavigatedTo (BaseNavigationArgs arg)
		{
		}

		public void NavigateFrom (BaseNavigationArgs arg)
		{
		}
    }
}
