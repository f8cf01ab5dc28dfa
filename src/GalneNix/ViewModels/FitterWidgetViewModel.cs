/*
 * Holds the fitter's image URI and name for binding, and each setter raises change notification
 * through SetValue.
 */
namespace GalneNix.ViewModels
{
	public class FitterWidgetViewModel : BaseViewModel
	{
		private string _fitterImageUri;
		private string _fitterName;

		public string FitterImageUri
		{
			get
			{
				return _fitterImageUri;
			}
			set
			{
				SetValue (ref _fitterImageUri, value);

			}
		}

		public string FitterName
		{
			get
			{
				return _fitterName;
			}
			set
			{
				SetValue(ref _fitterName, value);
			}
		}

		public FitterWidgetViewModel ()
		{			
		}


	}
}
