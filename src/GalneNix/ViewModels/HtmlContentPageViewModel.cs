/*
 * Holds a source file name and a JavaScript command string for a titled page; each setter stores
 * its value through the base SetValue.
 */
namespace GalneNix.ViewModels
{
	public class HtmlContentPageViewModel : ViewWithTitleViewModel
	{
		#region Members

		private string _sourceFileName;
		private string _javaScriptCommand;

		#endregion

		#region Properties

		public string SourceFileName
		{
			get => _sourceFileName;
			set => SetValue(ref _sourceFileName, value);
		}

		public string JavaScripCommand
		{
			get => _javaScriptCommand;
			set => SetValue(ref _javaScriptCommand, value);
		}

		#endregion
	}
}
