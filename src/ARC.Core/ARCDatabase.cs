using SQLite.Net.Interop;

namespace ARC.Core
{
    /// <summary>
    /// Where the acoustic layer keeps its data and for which brand; the platform sets these at start.
    /// </summary>
    public static class ARCDatabase
    {
        public static ISQLitePlatform Platform { get; set; }

        public static string DbPath { get; set; }

        public static EnumBrandCode Brand { get; set; }
    }
}
