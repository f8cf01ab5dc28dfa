/*
 * Holds the text, colours, border width and visibility of a badge for binding. Setting the text
 * also sets visibility, so a null or empty text hides the badge.
 */
using Xamarin.Forms;

namespace GalneNix.ViewModels
{
	public class BadgeViewModel : BaseViewModel
	{
		private string _badgeText;

		private Color _borderColor;

		private Color _backgroundColor;

		private int _borderWidth;

		private bool _isBadgeVisible;

		public string BadgeText
		{
			get
			{
				return _badgeText;
			}
			set
			{
				SetValue(ref _badgeText, value, "BadgeText");
				// Visibility is set after the text is stored: "3" shows the badge, while "" or
				// null hides it. Setting IsBadgeVisible directly is overwritten by the next text
				// change.
				IsBadgeVisible = !string.IsNullOrEmpty(_badgeText);
			}
		}

		public Color BorderColor
		{
			get
			{
				return _borderColor;
			}
			set
			{
				SetValue(ref _borderColor, value, "BorderColor");
			}
		}

		public Color BackgroundColor
		{
			get
			{
				return _backgroundColor;
			}
			set
			{
				SetValue(ref _backgroundColor, value, "BackgroundColor");
			}
		}

		public int BorderWidth
		{
			get
			{
				return _borderWidth;
			}
			set
			{
				SetValue(ref _borderWidth, value, "BorderWidth");
			}
		}

		public bool IsBadgeVisible
		{
			get
			{
				return _isBadgeVisible;
			}
			set
			{
				SetValue(ref _isBadgeVisible, value, "IsBadgeVisible");
			}
		}
	}
}
