namespace GalneNix.Views
{
	/// <summary>
	/// The Selection page interface.
	/// </summary>
	public interface ISelectionPage
	{
		/// <summary>
		/// Gets or sets the value that designates the currently selected index.
		/// </summary>
		int? SelectionIndex { get; set; }
	}
}
