using System;
using GalneNix.Models;

namespace GalneNix.Widgets
{
	/// <summary>
	/// The assignment whose row was tapped; null when the tapped view carried none.
	/// </summary>
	public class ItemTappedArgs : EventArgs
	{
		public Assignment Item { get; set; }
	}
}
