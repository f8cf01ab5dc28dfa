/*
 * Holds the app's brand, read once from the platform package service, and a primary color that
 * starts at a built-in default. InitPrimaryAppColor first checks that the brand allows tinting and
 * that the customer has an HCP. It then turns that HCP's color string into a Color, writes it into
 * the app-wide resource dictionary and raises OnColorChanged with the old and new values.
 */
using System;
using GalneNix.Enums;
using GalneNix.Models;
using GalneNix.Services.Interfaces;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace GalneNix.Services
{
    public class BrandService : IBrandService
    {
        private const string PrimaryAppColorResourceKey = "PrimaryAppColor";
        private const string DefaultColorHex = "d60925";

        private readonly ICustomerService _customerService;
            
        private Color _color;
        public Color PrimaryAppColor {
            get { return _color; }
        }

        private readonly Brand _appBrand;
        public Brand AppBrand {
            get { return _appBrand; }
        }

        public BrandService(ICustomerService customerService, IPackagePlatformService packagePlatformService)
        {
            _customerService = customerService;
            _appBrand = packagePlatformService.GetBrand();
            _color = Color.FromHex(DefaultColorHex);
        }

        public async Task InitPrimaryAppColor()
        {
            if (!ShouldBeTinted())
            {
                return;
            }

            var hcp = await _customerService.GetHcpInCustomerAsync();
            if (hcp == null)
            {
                return;
            }

            var newColor = GetPrimaryColorFromString(hcp.PrimaryAppColor);
            // The app resources must already hold a Color under this key, or the indexer and the
            // cast fail.
            var oldColor = (Color) App.Instance.Resources[PrimaryAppColorResourceKey];
            App.Instance.Resources[PrimaryAppColorResourceKey] = newColor;
            if (OnColorChanged != null)
            {
                OnColorChanged(this, new ColorChangedEventArgs { OldColor = oldColor, NewColor = newColor }); 
            }
        }

        private bool ShouldBeTinted()
        {
            return _appBrand != Brand.SIEMENS;
        }

        /// <summary>
        /// Also updates _color, so PrimaryAppColor follows the last parsed value. A null or empty
        /// string returns the current color unchanged, such as the default when nothing was parsed
        /// before, and the event is still raised.
        /// </summary>
        private Color GetPrimaryColorFromString(string hexColor)
        {
            if (String.IsNullOrEmpty(hexColor))
            {
                return _color;
            }

            hexColor = hexColor.Replace("#", String.Empty);
            _color = Color.FromHex(hexColor);
            return _color;
        }

        public event EventHandler<ColorChangedEventArgs> OnColorChanged;
    }
}
