/*
 * Adds a settable integer badge count to a titled view model.
 */
namespace GalneNix.ViewModels
{
	public class BaseBadgeViewModel : ViewWithTitleViewModel
	{
		private int _badgeCount;

		public int BadgeCount
		{
			get
			{
				return _badgeCount;
			}
			set
			{
				SetValue(ref _badgeCount, value, "BadgeCount");
			}
		}
	}
}
