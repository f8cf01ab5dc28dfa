/*
 * Binding source whose two property names match the view's binding paths.
 */
using System.Collections.Generic;
using GalneNix.Models;

namespace GalneNix.Widgets
{
	public class AssignmentModuleViewModel
	{
		public IEnumerable<Assignment> Assignments { get; set; }
		public System.EventHandler<ItemTappedArgs> ItemTapped { get; set; }
	}
}
