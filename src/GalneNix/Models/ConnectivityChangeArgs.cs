/*
 * Event arguments carrying the connectivity state that was reached, fixed at construction.
 */
using System;
using GalneNix.Enums;

namespace GalneNix.Models
{
	public class ConnectivityChangeArgs : System.EventArgs
	{
		public ConnectivityState ChangedToState { get; private set; }

		public ConnectivityChangeArgs(ConnectivityState changedToState)
		{
			ChangedToState = changedToState;
		}
	}
}
