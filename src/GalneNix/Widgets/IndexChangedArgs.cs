using System;

namespace GalneNix.Widgets
{
	/// <summary>
	/// The page a pager shows now: its index and whether it is the first or the last one.
	/// </summary>
	public class IndexChangedArgs : EventArgs
	{
		public int Index { get; set; }

		public bool First { get; set; }

		public bool Last { get; set; }
	}
}
