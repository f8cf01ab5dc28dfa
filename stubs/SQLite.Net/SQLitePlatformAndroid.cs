// Stand-in for SQLite.Net-PCL's Android platform class
// (SQLite.Net.Platform.XamarinAndroid.SQLitePlatformAndroid). A plain marker: the database
// underneath is the served sqlite-net-pcl on every platform.
using SQLite.Net.Interop;

namespace SQLite.Net.Platform.XamarinAndroid
{
    public class SQLitePlatformAndroid : ISQLitePlatform
    {
    }
}
