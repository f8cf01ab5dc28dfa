/*
 * Implements IFb4HManager around an injected data fetching service and a PairedHis instance. It
 * also declares a public date format, the number of minutes in a day, and string keys that pair
 * windless and wind-noise entries for mean values, mean index, levels and maxima.
 */
using Plugin.BLE.Abstractions.Contracts;
using System.Threading.Tasks;

using TeleCare.Hi.Core.Helpers;
using TeleCare.Hi.Models;
using Telravio.Platform;
using Telravio.Platform.Model;

using Telravio.Core.Ble;
using Telravio.Core.Ble.Service;
using Telravio.Core.Json;
using Telravio.Core.Logging;
using TeleCare.Hi.Ble.Models;
namespace TeleCare.Hi.Ble.Services
{
    public class Fb4HManager : IFb4HManager
    {
        private const string LogTag = "Fb4HManager";

        public const string DateFormat = "MMddyyyy";
        /// <summary>
        /// 24 hours times 60 minutes gives 1440.
        /// </summary>
        private const int TotalMinsInADay = 1440;

        private const string MeanIndexKey = "MeanIndex";
        private const string WindlessMeanValuesKey = "WindlessMeanValues";
        private const string WindnoiseMeanValuesKey = "WindnoiseMeanValues"; 
        private const string AllPackageWindlessMeanValuesKey = "AllPackageWindlessMeanValues";
        private const string AllPackageWindnoiseMeanValuesKey = "AllPackageWindnoiseMeanValues"; 
        private const string AllWindlessNoiseLevelsKey = "AllWindlessNoiseLevels";
        private const string AllWindnoiseNoiseLevelsKey = "AllWindnoiseNoiseLevels"; 
        private const string WindlessMax = "WindlessMax";
        private const string WindnoiseMax = "WindnoiseMax";
       
        
        private bool _notifyUiAboutListeningEffort; 

        private readonly IDataFetchingService _dataFetchingService;
        private readonly PairedHis _pairedHis;

        /// <summary>
        /// Both dependencies are stored as given, with no null checks.
        /// </summary>
        public Fb4HManager(IDataFetchingService dataFetchingService, PairedHis pairedHis)
        {
            _dataFetchingService = dataFetchingService;
            _pairedHis = pairedHis;
        }

        public async Task StartFb4HOperations()
        {
        }
    }
}
