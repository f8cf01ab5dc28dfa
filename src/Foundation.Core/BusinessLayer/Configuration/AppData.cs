using SQLite.Net.Interop;

namespace Foundation.Core.BusinessLayer.Configuration
{
    /// <summary>
    /// What the running application is and where it keeps its files; set once by the platform start.
    /// </summary>
    public static class AppData
    {
        public static EnumApplication ApplicationName { get; set; }

        public static EnumBrand ApplicationBrand { get; set; }

        public static EnumPlatform ApplicationPlatform { get; set; }

        public static EnumAppState AppState { get; set; }

        public static bool IsAlphaBuild { get; set; }

        public static string LogFilePath { get; set; }

        public static string DbPath { get; set; }

        public static ISQLitePlatform SqLitePlatform { get; set; }

        /// <summary>
        /// The platform's application context (an Android Context on Android).
        /// </summary>
        public static dynamic Context { get; set; }
    }
}
