/*
 * Exposes the device language, country and their combination as strings.
 */
using System;

namespace GalneNix.Services
{
    public interface IDeviceCultureService
    {
        String DeviceLanguage { get; }

        String DeviceCountry { get; }

        String DeviceLanguageAndCountry { get; }
    }
}
