/*
 * Holds two decibel readings and two progress amounts for a stacked two-segment progress display,
 * plus localized title and level labels. Each setter raises notifications for the derived
 * properties that read its field, and those properties are rebuilt on every get.
 */
using System;
using GalneNix.Models;
using GalneNix.Resources;
using Xamarin.Forms;

namespace GalneNix.ViewModels
{
	public class SoundExposureViewModel : BaseViewModel {
		
		public string Title { get { return AppResources.MyStatisticsSesssionSoundExposureTitle; } }

		public string Low { get { return AppResources.MyStatisticsSesssionSoundExposureLow; } }

		public string Medium { get { return AppResources.MyStatisticsSesssionSoundExposureMedium; } }

		public string High { get { return AppResources.MyStatisticsSesssionSoundExposureHigh; } }

		int _value1;
		public int Value1 {
			get { return _value1; }
			set {SetValue (ref _value1, value);NotifyPropertyChange ("Value1String"); }
		}

		int _value2;
		public int Value2 {
			get { return _value2; }
			set {SetValue (ref _value2, value);NotifyPropertyChange ("Value2String"); }
		}

		double _progressValue1;
		public double ProgressValue1 {
			get { return _progressValue1; }
			// The first amount is also where the second segment starts, so changing it must
			// refresh both MultiProgress values.
			set {SetValue (ref _progressValue1, value);NotifyPropertyChange ("MultiProgressValue1");NotifyPropertyChange ("MultiProgressValue2"); }
		}

		double _progressValue2;
		public double ProgressValue2 {
			get { return _progressValue2; }
			set {SetValue (ref _progressValue2, value);NotifyPropertyChange ("MultiProgressValue2"); }
		}

		public MultiProgress MultiProgressValue1 {
			get {
				var p1 = new MultiProgress ();
				p1.PreviousProgress = 0;
				p1.Progress = ProgressValue1;
				return p1;
			}
		}
		public MultiProgress MultiProgressValue2 {
			get {
				var p2 = new MultiProgress ();
				// The second segment begins where the first ends. With ProgressValue1 0.3 and
				// ProgressValue2 0.5, it has PreviousProgress 0.3 and Progress 0.5.
				p2.PreviousProgress = ProgressValue1;
				p2.Progress = ProgressValue2;
				return p2;
			}
		}

		/// <summary>
		/// The integer gets a dB suffix, so 85 becomes "85dB".
		/// </summary>
		public string Value1String { get { return string.Format("{0}dB", Value1); } } 
		public string Value2String { get { return string.Format("{0}dB", Value2); } }
	}
}
