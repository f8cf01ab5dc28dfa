namespace GalneNix.Widgets
{
	/// <summary>
	/// A selectable choice button identified by ChoiceId.
	/// </summary>
	public interface IChoiceButton
	{
		/// <summary>
		/// Gets or sets the choice id.
		/// </summary>
		int ChoiceId { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether is selected.
		/// </summary>
		bool IsSelected { get; set; }
	}
}
