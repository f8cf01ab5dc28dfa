/*
 * Provides the app brand and primary color, initializes that color asynchronously, and declares an
 * event for color changes.
 */
using System;
using Telravio.Mobile;
using GalneNix.Enums;
using Xamarin.Forms;

namespace GalneNix.Services
{
    public interface IBrandService
    {
        Brand AppBrand { get; }

        Color PrimaryAppColor { get; }

        System.Threading.Tasks.Task InitPrimaryAppColor();

        event EventHandler<ColorChangedEventArgs> OnColorChanged;
    }
}
