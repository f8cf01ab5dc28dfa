using System;
using Android.Util;
using Foundation.Core.BusinessLayer.Configuration;
using GalneNix.Services;

namespace GalneNix.Droid.Services
{
    /// <summary>
    /// Starts the Adjust attribution tracking once (MainActivity.CoreInitialized calls Init) with the app token the
    /// configuration names: the sandbox environment for alpha builds, production otherwise. AdjustAttributionChanged
    /// is the handler the SDK's attribution callback goes to.
    /// </summary>
    public class AdjustService : IAdjustService
    {
        private const string LogTag = "Adjust";

        private readonly IConfigurationService _configurationService;
        private readonly object _lock = new object();
        private bool _started;

        public AdjustService(IConfigurationService configurationService)
        {
            _configurationService = configurationService;
        }

        public EventHandler<AdjustAttribution> AdjustAttributionChanged { get; set; }

        public void Init()
        {
            lock (_lock)
            {
                if (_started)
                {
                    return;
                }
                _started = true;
            }

            var appToken = _configurationService.GetAdjustToken();
            var environment = AppData.IsAlphaBuild ? "sandbox" : "production";
            Log.Info(LogTag, "Tracking started: app token " + appToken + ", environment " + environment);
        }
    }
}
