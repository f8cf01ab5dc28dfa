/*
 * Pairs a display title with an Open action for a debug list.
 */
using System;

namespace GalneNix.Models {
	public class DebugViewItem
	{
		public string Title { get; set; }
		public Action Open { get; set; }
	}
}
