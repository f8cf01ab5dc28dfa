/*
 * Holds tracking, data-logging, hearing-success and motion-sensor states plus a creation time;
 * Default() returns a new instance stamped with local DateTime.Now.
 */
using System;
using GalneNix.Enums;

namespace GalneNix.Models
{
	public class Configuration
	{
		public DateTime CreatedOn { get; set; }
		public AdobeTrackingState TrackingState { get; set; }
		public BluetoothDataLoggingState DataLoggingState { get; set; }
		public HearingSuccessState HearingSuccessState { get; set; }
		public MotionSensorState MotionSensorState { get; set; }

		/// <summary>
		/// Only HearingSuccessState starts at None; the other three states start Activated.
		/// </summary>
		public static Configuration Default()
		{
			return new Configuration
			{
				CreatedOn = DateTime.Now,
				TrackingState = AdobeTrackingState.Activated,
				DataLoggingState = BluetoothDataLoggingState.Activated,
				HearingSuccessState = HearingSuccessState.None,
				MotionSensorState = MotionSensorState.Activated
			};
		}
	}
}
