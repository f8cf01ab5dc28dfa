/*
 * Stores the app configuration and loads the latest one asynchronously. Also sets the tracking,
 * data logging, hearing success and motion sensor states, each asynchronously.
 */
using System.Threading.Tasks;
using GalneNix.Enums;
using GalneNix.Models;

namespace GalneNix.Repositories
{
    public interface IConfigurationRepository
    {
        void StoreConfiguration(Configuration configuration);

        Task<Configuration> GetLatestConfiguration();

        Task SetTrackingState(AdobeTrackingState state);

        Task SetDataLoggingState(BluetoothDataLoggingState state);

        Task SetHearingSuccessState(HearingSuccessState state);

        Task SetMotionSensorState(MotionSensorState state);
    }
}
