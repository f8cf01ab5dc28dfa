/*
 * Command-and-title pair with a Selected flag that starts false; changing Selected on a copy of
 * the struct leaves the original unchanged.
 */
using System.Windows.Input;

namespace GalneNix.Models
{
	public struct ButtonSelectionPadItem
	{
		public ICommand Command { get; private set; }
		public string Title { get; private set; }
		public bool Selected { get; set; }

		public ButtonSelectionPadItem(ICommand command, string title) : this()
		{
			Command = command;
			Title = title;
			Selected = false;
		}
	}
}
