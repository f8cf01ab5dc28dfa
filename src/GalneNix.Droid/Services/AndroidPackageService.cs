using System.Globalization;
using System.Reflection;
using Android.OS;
using Foundation.Core.BusinessLayer.Configuration;
using GalneNix.Enums;
using GalneNix.Services.Interfaces;
using AndroidApplication = Android.App.Application;

namespace GalneNix.Droid.Services
{
    /// <summary>
    /// The installed app: its label (the ApplicationName string, else MainActivity's label), its package, its Play
    /// Store page, its version (the head's assembly version, major.minor.build), the Android API level, and the brand
    /// the app was started for (AppData.ApplicationBrand: the Siemens brands are SIEMENS, every other brand is the
    /// white-label app).
    /// </summary>
    public class AndroidPackageService : IPackagePlatformService
    {
        public const string PackageName = "com.brivivia.myhearing";

        private const string ActivityLabel = "myHearing";

        public string AppName
        {
            get
            {
                var name = AndroidApplication.Context.GetString(Resource.String.ApplicationName);
                return string.IsNullOrEmpty(name) ? ActivityLabel : name;
            }
        }

        public string StoreUrl => "https://play.google.com/store/apps/details?id=" + Identifier;

        public string Identifier => PackageName;

        public string Version
        {
            get
            {
                var version = typeof(AndroidPackageService).GetTypeInfo().Assembly.GetName().Version;
                return version == null ? "1.0.0" : version.ToString(3);
            }
        }

        public string OSVersion => ((int)Build.VERSION.SdkInt).ToString(CultureInfo.InvariantCulture);

        public Brand GetBrand()
        {
            switch (AppData.ApplicationBrand)
            {
                case EnumBrand.Brand_Siemens:
                case EnumBrand.Brand_BasicSiemens:
                    return Brand.SIEMENS;
                default:
                    return Brand.WHITELABEL;
            }
        }
    }
}
