// Stand-in for the attribute classes of SQLite.Net-PCL's SQLite.Net.Attributes namespace.
// Compile this file into every project whose classes carry [PrimaryKey], [AutoIncrement] or
// [Ignore] (e.g. <Compile Include="../../stubs/SQLite.Net/GlobalAliases.cs" />). The names are
// aliases, not subclasses, because sqlite-net-pcl matches these attributes by exact type.
global using PrimaryKeyAttribute = global::SQLite.PrimaryKeyAttribute;
global using AutoIncrementAttribute = global::SQLite.AutoIncrementAttribute;
global using IgnoreAttribute = global::SQLite.IgnoreAttribute;
