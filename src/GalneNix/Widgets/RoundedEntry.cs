/*
 * A text entry that adds no behaviour to the base Entry.
 */
using Xamarin.Forms;

namespace GalneNix.Widgets
{
	public class RoundedEntry : Entry
	{
		public RoundedEntry() { }
	}
}
