/*
 * Holds a toolbar item's title and the action to run when the item is activated.
 */
using System;

namespace Telravio.Core.Navigation
{
	public class ToolbarArgs
	{
		public string Title { get; set; }
		public Action Activated { get; set; }
	}
}
