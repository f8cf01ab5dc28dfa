/*
 * Sets the splash screen's look once, at construction. By default it shows a background image at
 * full opacity. When personalization applies, it shows a faded screen with the customer's welcome
 * text, the fitter's name and image, and the HCP logo and color. Personalization is skipped for
 * one brand, after more than ten counted displays, or when the stored journey data is not valid.
 * The display count lives in the local value store and grows only when a customer is shown.
 */
using GalneNix.Services;
using Telravio.Core.Patterns;
using GalneNix.Models;
using Xamarin.Forms;
using Telravio.Core.Logging;
using GalneNix.Enums;
using GalneNix.Resources;

namespace GalneNix.ViewModels
{
	public class SplashScreenViewModel : BaseViewModel
	{
		public const string DisplayCountKey = "splashScreenDisplayCount";
		readonly IBrandService _brandService;
		readonly IJourneyDataService _journeyDataService;
		readonly ILocalValueStoreService _localValueStoreService;
		const int DisplayThreshold = 10;

		bool _showCustomer;
		public bool ShowCustomer { get { return _showCustomer; } set { SetValue (ref _showCustomer, value); } }

		double _opacity;
		public double Opacity { get { return _opacity; } set { SetValue (ref _opacity, value); } }

		/// <summary>
		/// The header shows only once an HCP logo URL has been set.
		/// </summary>
		public bool ShowHeader{ get { return !string.IsNullOrEmpty (_hcpLogoUrl); } }

		string _splashBackground;
		public string SplashBackground{ get { return _splashBackground; } set{ SetValue (ref _splashBackground, value);}}

		Color _splashBackgroundColor;
		public Color SplashBackgroundColor{ get { return _splashBackgroundColor; } set{ SetValue (ref _splashBackgroundColor, value);}}

		string _hcpLogoUrl;
		public string HcpLogoUrl{ get { return _hcpLogoUrl;  } set{ SetValue (ref _hcpLogoUrl, value); } }

		string _fitterImageUrl;
		public string FitterImageUrl{ get { return _fitterImageUrl; } set{ SetValue (ref _fitterImageUrl, value); } }

		string _fitterName;
		public string FitterName{ get { return _fitterName;  } set{ SetValue (ref _fitterName, value);} }

		string _welcomeMessage;
		public string WelcomeMessage{ get { return _welcomeMessage;  } set{ SetValue (ref _welcomeMessage, value); } }

		public SplashScreenViewModel (IBrandService brandService, IJourneyDataService journeyDataService, ILocalValueStoreService localValueStoreService)
		{
			_journeyDataService = journeyDataService;
			_localValueStoreService = localValueStoreService;
			_brandService = brandService;

			DefineScreen ();
		}

		int GetStoredDisplayCount()
		{
			var existingCount = _localValueStoreService.ReadIntValue (DisplayCountKey);
			// A missing stored value counts as 0.
			return existingCount ?? 0;
		}

		void IncrementCount()
		{
			var existing = GetStoredDisplayCount();
			_localValueStoreService.StoreIntValue (DisplayCountKey, ++existing);
		}

		void DefineScreen()
		{
			SplashBackgroundColor = Color.Transparent;
			ShowCustomer = false;
			SplashBackground = "splash.jpg";
			Opacity = 1;

			// This brand always keeps the default screen.
			if (_brandService.AppBrand == Brand.SIEMENS)
				return;

			// Counts from 0 to 10 still personalize, and from 11 on the default screen stays.
			// Since each personalized display with a customer adds one, that screen appears at
			// most eleven times.
			if (GetStoredDisplayCount() > DisplayThreshold)
				return;

			Maybe<JourneyData> journeyData = _journeyDataService.GetStoredJourneyData ();

			if (!journeyData.IsValid)
				return;

			// Valid journey data fades the screen and drops the image even when no customer
			// follows.
			Opacity = 0.1;
			SplashBackground = null;

			Customer customer = journeyData.Object.JourneyCustomer;
			if (customer != null)
				SetCustomer (customer);
		}

		void SetCustomer(Customer customer)
		{
			// Formatting failures, such as a welcome text with more placeholders than the two
			// names supplied, are logged, and the rest of the setup still runs.
			try
			{
				string welcome = AppResources.SplashWelcomeMessage;
				WelcomeMessage = string.Format (welcome, customer.FirstName, customer.LastName);
			}
			catch(System.Exception e)
			{
				Log.Exception (e);
			}


			Employee fitter = customer.Employee;
			if (fitter != null)
			{
				FitterName = string.Format ("{0} {1}", fitter.FirstName, fitter.LastName);
				FitterImageUrl = fitter.GetAvatarImageUrl ();
			}

			SetHcp (customer.Hcp);
			// Counted after a customer is shown, whether or not an HCP is present.
			IncrementCount ();
		}

		void SetHcp(HCP hcp)
		{
			// With no HCP, the customer content stays hidden; otherwise ShowCustomer ends as true.
			if (hcp == null)
			{
				ShowCustomer = false;
				return;
			}
			else if (hcp.LogoMediaItem != null)
				HcpLogoUrl = hcp.LogoMediaItem.Url;

			if (!string.IsNullOrEmpty (hcp.PrimaryAppColor))
			{
				var color = hcp.PrimaryAppColor;
				// A value such as "#336699" reaches Color.FromHex as "336699".
				color = color.Replace ("#", string.Empty);
				SplashBackgroundColor = Color.FromHex (color);
			}
				
			ShowCustomer = true;
		}
	}
}
