/*
 * Backs a debug page that fetches settings online and raises an in-app update notification for a
 * chosen one after a delay. Refresh fills AvailableSettings with the fetched settings whose
 * BaseProgramLink is not valid. Selecting a setting enables the update button. Pressing it waits
 * for the entered number of seconds, or 30 by default, then marks the setting as reset and
 * notifies through SettingsService.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telravio.Core.MVVM;
using Telravio.Core.MVVM.Services;
using Telravio.Core.Navigation;
using GalneNix.Builder;
using GalneNix.Models;
using GalneNix.Services;

namespace GalneNix.ViewModels.Debugging
{
    public class DebugProgramUpdateViewModel : PropertyChangedHandlerBase, INavigateable
    {
        private const string RefreshButtonText = "Refresh";
        /// <summary>
        /// Fallback wait in milliseconds, that is 30 seconds, used when the delay text does not
        /// parse as an integer.
        /// </summary>
        private const int MillisecondsDelayForExecutingUpdate = 30000;
        
        private readonly ICommandFactoryService _commandFactoryService;
        private readonly ISettingsService _settingsService;

        private ButtonViewModel _refreshProgramsButtonViewModel;
        private IEnumerable<Setting> _availableSettings;
        private Setting _selectedSetting;
        private ButtonViewModel _doUpdateButtonViewModel;
        private string _delayOfExecutionInSeconds;

        public ButtonViewModel RefreshProgramsButtonViewModel
        {
            get { return _refreshProgramsButtonViewModel; }
            set { SetValue(ref _refreshProgramsButtonViewModel, value); }
        }

        public IEnumerable<Setting> AvailableSettings
        {
            get { return _availableSettings; }
            set { SetValue(ref _availableSettings, value); }
        }

        public Setting SelectedSetting
        {
            get { return _selectedSetting; }
            set
            {
                // The update button is enabled for any non-null value and disabled for null. This
                // runs before SetValue, even when the value is unchanged, and relies on the
                // DoUpdateButtonViewModel that the constructor creates.
                DoUpdateButtonViewModel.IsEnabled = value != null;
                SetValue(ref _selectedSetting, value);
            }
        }

        public ButtonViewModel DoUpdateButtonViewModel
        {
            get { return _doUpdateButtonViewModel; }
            set { SetValue(ref _doUpdateButtonViewModel, value); }
        }

        public string DelayOfExecutionInSeconds
        {
            get { return _delayOfExecutionInSeconds; }
            set { SetValue(ref _delayOfExecutionInSeconds, value); }
        }

        public DebugProgramUpdateViewModel(ICommandFactoryService commandFactoryService, ISettingsService settingsService)
        {
            _settingsService = settingsService;
            _commandFactoryService = commandFactoryService;
            Action retrieveAvailableSettingsOnlineAction = async () => {
                // The refresh button is disabled while the request runs, to prevent overlapping
                // fetches. It is re-enabled whether or not the request succeeds.
                RefreshProgramsButtonViewModel.IsEnabled = false;
                RefreshProgramsButtonViewModel.Text = "Retrieving...";
                try
                {
                    var setting = await _settingsService.GetSettingsOnlineAsync();
                    // Keeps only settings whose BaseProgramLink is not valid. Where is lazy, so
                    // the filter runs again each time the bound list is enumerated.
                    AvailableSettings = setting.Settings.Where((arg) => { return !arg.BaseProgramLink.IsValid; });
                }
                catch (Exception)
                {
                    // A failed request leaves the current list as it is.
                }
                finally
                {
                    RefreshProgramsButtonViewModel.IsEnabled = true;
                    RefreshProgramsButtonViewModel.Text = RefreshButtonText;
                }
            };
            var refreshCommand = _commandFactoryService.Create(retrieveAvailableSettingsOnlineAction);
            RefreshProgramsButtonViewModel = new ButtonViewModelBuilder().WithCommand(refreshCommand).WithText(RefreshButtonText).Build();

            Action executeUpdateAction = async () => {
                int resultOfDelayStringToParse;
                // The text is read as whole seconds: "12" gives 12000 ms, while empty or
                // non-numeric text such as "abc" falls back to 30000 ms.
                await Task.Delay(int.TryParse(DelayOfExecutionInSeconds, out resultOfDelayStringToParse)
                                     ? resultOfDelayStringToParse * 1000
                                     : MillisecondsDelayForExecutingUpdate);
                // SelectedSetting is read after the wait, so if the selection changes during the
                // delay, the newer setting is the one marked and notified.
                SelectedSetting.IsReset = true;
                // NotifyInAppNotification is called on the concrete SettingsService, so the
                // injected service needs to be of that type.
                var settingsService = _settingsService as SettingsService;
                settingsService.NotifyInAppNotification(SelectedSetting);
            };
            var doUpdateCommand = _commandFactoryService.Create(executeUpdateAction);
            // Built without text; its enabled state is then driven by the SelectedSetting setter.
            DoUpdateButtonViewModel = new ButtonViewModelBuilder().WithCommand(doUpdateCommand).Build();
        }

        public void NavigatedTo(BaseNavigationArgs arg)
        {
        }

        public void NavigateFrom(BaseNavigationArgs arg)
        {
        }
    }
}
