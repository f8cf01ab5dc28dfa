// Stand-in for SQLite.Net-PCL's namespace SQLite.Net.Attributes ([PrimaryKey], [AutoIncrement],
// [Ignore], ...).
//
// sqlite-net-pcl recognises [PrimaryKey] and [AutoIncrement] only by their exact type
// (SQLite.PrimaryKeyAttribute, SQLite.AutoIncrementAttribute); a subclass declared here would be
// ignored and an auto-increment Id would stay 0. So this namespace declares no attribute classes:
// the names are aliases of sqlite-net's own attributes, given by GlobalAliases.cs, which a
// consuming project compiles itself. The namespace is kept so that `using SQLite.Net.Attributes;`
// still compiles.
namespace SQLite.Net.Attributes
{
    /// <summary>Marker that keeps the namespace SQLite.Net.Attributes in existence.</summary>
    public static class AttributeNames
    {
        public const string Note = "SQLite.Net attribute names are aliases of sqlite-net's: compile stubs/SQLite.Net/GlobalAliases.cs";
    }
}
