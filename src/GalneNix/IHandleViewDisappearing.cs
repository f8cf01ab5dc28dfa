/*
 * Lets a class react when a Xamarin.Forms view disappears.
 */
using Xamarin.Forms;

namespace GalneNix
{
	public interface IHandleViewDisappearing
	{
		void OnViewDisappearing (VisualElement view);
	}
}
