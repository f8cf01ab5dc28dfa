/*
 * Shows an integer effort level as a localized low, moderate or high label and as a fixed row of
 * six on/off flags. Setting Level also raises change notifications for both derived properties,
 * which are rebuilt on every read.
 */
using System.Collections.Generic;
using GalneNix.Resources;

namespace GalneNix.ViewModels
{
	public class ListeningEffortViewModel : BaseViewModel
	{
		const int MaximumLevel = 6;

		public string Title { get { return AppResources.MyStatisticsSesssionListeningEffort; } }

		int _level;
		public int Level 
		{ 
			get { return _level; }
			set
			{
				SetValue (ref _level, value);
				NotifyPropertyChange ("LevelString");
				NotifyPropertyChange ("LevelItems");
			}
		}

		public bool[] LevelItems { get { return GetLevelItems (); } }

		public string LevelString { get { return GetLevelString (); } }

		string GetLevelString()
		{
			// Levels below 3 read as low (negatives included), 3 and 4 as moderate, and 5 or more
			// as high.
			if (Level < 3)
				return AppResources.MyStatisticsSesssionListeningEffortLow;
			else if (Level >= 3 && Level < 5)
				return AppResources.MyStatisticsSesssionListeningEffortModerate;

			return AppResources.MyStatisticsSesssionListeningEffortHigh;
		}

		bool[] GetLevelItems()
		{
			var result = new List<bool> ();

			// For Level 4 the flags are four true then two false; a Level above 6 gives all true,
			// and a Level below 1 gives all false.
			for (var i = 0; i < MaximumLevel; i++)
				result.Add (i < Level);

			return result.ToArray ();
		}
	}
}
