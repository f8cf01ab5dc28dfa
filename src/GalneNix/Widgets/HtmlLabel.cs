using Xamarin.Forms;

namespace GalneNix.Widgets
{
	/// <summary>
	/// A label whose Text holds HTML. The Android head renders the markup (HtmlLabelRenderer);
	/// elsewhere the text is shown as it is.
	/// </summary>
	public class HtmlLabel : Label
	{
	}
}
