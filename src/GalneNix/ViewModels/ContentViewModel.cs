using GalneNix.Models;

namespace GalneNix.ViewModels
{
	/// <summary>
	/// View-Model representing a CONTENT node
	/// </summary>
	public class ContentViewModel
	{
		/// <summary>
		/// Headings are shown and prefitting content is off by default.
		/// </summary>
		public ContentViewModel()
		{
			ShowHeading = true;
			IsPrefittingContent = false;
		}

		/// <summary>
		/// flag if headline should be visible or not
		/// </summary>
		public bool ShowHeading { get; set; }

		/// <summary>
		/// flag if prefitting-content is displayed
		/// </summary>
		public bool IsPrefittingContent { get; set; }

		/// <summary>
		/// Content
		/// </summary>
		public Content ContentItem { get; set; }
	}
}
