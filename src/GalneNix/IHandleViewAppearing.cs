/*
 * Lets a class react when a Xamarin.Forms view appears.
 */
using Xamarin.Forms;

namespace GalneNix
{
	public interface IHandleViewAppearing
	{

		void OnViewAppearing (VisualElement view);

	}
}
