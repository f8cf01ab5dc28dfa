/*
 * Holds one selectable choice: an integer id, a caption and optional unselected and selected image
 * sources.
 */
namespace GalneNix.Widgets
{
	public class ChoiceItem
	{
		public ChoiceItem (int id)
		{
			Id = id;
		}

		public int Id { get; set; }

		public string Text { get; set; }

		public string Image { get; set; }

		public string ImageSelected { get; set; }
	}
}
