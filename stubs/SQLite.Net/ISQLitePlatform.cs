// Stand-in for SQLite.Net-PCL's SQLite.Net.Interop.ISQLitePlatform.
// sqlite-net-pcl needs no platform object, so this is only a marker that callers pass around.
namespace SQLite.Net.Interop
{
    public interface ISQLitePlatform
    {
    }
}
