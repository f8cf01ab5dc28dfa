/*
 * Gives preset factories a shared helper that turns a backend preset's optional Zoom and its
 * Direction into a DeviceSpatialConfigurator, passing a missing zoom on as null.
 */
using GalneNix.Models;
using GalneNix.Models.Backend;

namespace GalneNix.Factories
{
    public class DevicePresetFactoryBase
    {
        protected DeviceSpatialConfigurator CreateDeviceSpatialConfigurator(Preset backendPreset)
        {
            var zoom = backendPreset.Zoom;
            var spatialConfigurator
                = DeviceSpatialConfigurator.FromDirectionZoom(zoom == null ? (DeviceZoom?) null : (DeviceZoom) zoom,
                                                              backendPreset.Direction);
            return spatialConfigurator;
        }
    }
}
