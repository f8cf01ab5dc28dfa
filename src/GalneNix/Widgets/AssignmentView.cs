/*
 * Presents one assignment as a navigating InfoButton, with the lesson title as its text and a
 * checkbox icon that is selected when Rating is set.
 */
using GalneNix.Models;
using Xamarin.Forms;

namespace GalneNix.Widgets
{
	public class AssignmentView : InfoButton
	{
		public Assignment Assignment { get; set; }

		public AssignmentView(Assignment anAssignment)
		{
			Assignment = anAssignment;
			HandleButtonIsNavigating();
			IconImage.Margin = new Thickness(5.0, 8.0, 2.0, 8.0);
			RightNavigationImage.Margin = new Thickness(8.0, 16.0, 10.0, 16.0);

			UpdateUI();
		}

		/// <summary>
		/// Not rerun when Assignment is reassigned, so callers must invoke it again.
		/// </summary>
		public void UpdateUI()
		{
			if (Assignment != null)
			{
				ContentText.Text = Assignment.Lesson != null ? Assignment.Lesson.Title : "";
				IconImage.Source = Assignment.Rating != null ? "ic_checkbox_selected" : "ic_checkbox_unselected";
			}
		}
	}
}
