/*
 * Holds a title and body text for a generic text page; both setters pass their backing field by
 * reference to the base SetValue.
 */
namespace GalneNix.ViewModels
{
		public class TextContentPageViewModel : ViewWithTitleViewModel
		{
				private string _contentTitle;
				public string ContentTitle
				{
						get { return _contentTitle; }
						set { SetValue(ref _contentTitle, value); }
				}

				private string _contentText;
				public string ContentText
				{
						get { return _contentText; }
						set { SetValue(ref _contentText, value); }
				}
		}
}
