/*
 * Code-behind for a XAML view that holds two web-code entries, a description label and a title
 * image. When the left entry reaches three or more characters, focus moves to the right entry.
 * Repeated taps on the title image open a menu for choosing the backend configuration, which is
 * stored through the configuration service resolved from the app container.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Autofac;
using GalneNix.Services;
using Telravio.Platform;

namespace GalneNix.Widgets
{
	public partial class ConnectHCPWidget : ContentView
	{
		const int DoubleTapsRequired = 13;
		/// <summary>
		/// Counts taps on the title image: the first 13 taps only increment it, the 14th opens the
		/// menu, and the count then resets to zero.
		/// </summary>
		int _doubleTapsYet;

		public WebCodeEntry LeftCodeEntry { get; set; }
		public WebCodeEntry RightCodeEntry { get; set; }
		public Label DescriptionLabel { get; set; }

		public ConnectHCPWidget()
		{
			InitializeComponent();

			LeftCodeEntry = leftCodeEntry;
			RightCodeEntry = rightCodeEntry;
			DescriptionLabel = descriptionText;

			leftCodeEntry.TextChanged += (sender, e) => {
				if (e.NewTextValue != null && e.NewTextValue.Length >= 3)
				{
					rightCodeEntry.Focus();
				}
			};

			InitBackendConfiguration();
		}

		void InitBackendConfiguration()
		{
			var tapGestureRecognizer = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
			tapGestureRecognizer.Tapped += (s, e) => 
			{
				if (_doubleTapsYet < DoubleTapsRequired)
				{
					_doubleTapsYet++;
					return;
				}
				var alertService = GetAppContainer().Resolve<IAlertMessageService>();
				var backendConfigurations = new List<string>{ AppConfig.Staging.ToString(), AppConfig.Testing.ToString(), 
					AppConfig.Production.ToString(), AppConfig.Integration.ToString(),
					"User defined"
				};
				alertService.ShowActionAlert(backendConfigurations, (int index) => {
					AppConfig newAppConfig = AppConfig.Production;
					// The chosen list position is parsed as the AppConfig member with that number,
					// so the list order has to match the enum's numeric values for "User defined"
					// to reach the branch below.
					Enum.TryParse(index.ToString(), out newAppConfig);
					if (Equals(newAppConfig, AppConfig.UserDefined))
					{
						HandleUserDefinedAppConfig();
					}
					var configurationService = GetConfigurationService();
					configurationService.AppConfig = newAppConfig;
				});
				_doubleTapsYet = 0;
			};
			titleImage.GestureRecognizers.Add(tapGestureRecognizer);
		}
		        
		static IContainer GetAppContainer()
		{
			return AppContainer.Container;
		}

		static void HandleUserDefinedAppConfig()
		{
			var configurationService = GetConfigurationService();
			var alertService = App.Locator.Resolve<IAlertService>();
			// The entered text is saved as UserDefinedBackendUrl only when the input alert's
			// callback runs.
			var alert = new InputAlertCreationArgs("Custom backend URL", "Please insert the URL to connect to", "Done", (environmentAsString) =>{
				configurationService.UserDefinedBackendUrl = environmentAsString;
			});
			alertService.ShowInputAlert(alert);
		}

		static IConfigurationService GetConfigurationService()
		{
			return GetAppContainer().Resolve<IConfigurationService>();
		}
	}
}
