/*
 * Stores app configuration as a SQLite row, keeping a creation time and each state enum as its int
 * value; the constructor flattens a Configuration model and ToModel casts the ints back to the
 * enums.
 */
using System;
using GalneNix.Enums;
using GalneNix.Models;
using SQLite.Net.Attributes;

namespace GalneNix.Dao
{
	public class ConfigurationDao
	{
		/// <summary>
		/// SQLite assigns Id on insert, so the model constructor leaves it at zero.
		/// </summary>
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }

		public DateTimeOffset CreatedOn { get; set; }
		public int TrackingState { get; set; }
		public int DataLoggingState { get; set; }

		public int HearingSuccessState { get; set; }
		public int MotionSensorState { get; set; }

		public ConfigurationDao()
		{
		}

		public ConfigurationDao(Configuration model)
		{
			CreatedOn = model.CreatedOn;
			TrackingState = (int) model.TrackingState;
			DataLoggingState = (int) model.DataLoggingState;
			HearingSuccessState = (int) model.HearingSuccessState;
			MotionSensorState = (int) model.MotionSensorState;
		}

		public Configuration ToModel()
		{
			// CreatedOn.DateTime drops the offset and yields a time of Unspecified kind. An int
			// that matches no defined enum member still casts without error and comes back as an
			// undefined enum value.
			return new Configuration
			{
				CreatedOn = CreatedOn.DateTime,
				TrackingState = (AdobeTrackingState) TrackingState,
				DataLoggingState = (BluetoothDataLoggingState) DataLoggingState,
				HearingSuccessState = (HearingSuccessState) HearingSuccessState,
				MotionSensorState = (MotionSensorState) MotionSensorState
			};
		}
	}
}
