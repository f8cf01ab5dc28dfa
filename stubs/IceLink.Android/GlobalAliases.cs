// Stand-in detail, not SDK code: the core stand-in (stubs/IceLink) holds the plain RemoteMedia base that
// streams take, and FM.IceLink.Android.RemoteMedia derives from it under the same simple name. A file that
// imports both namespaces (IcelinkVideoComponent.cs) means the Android one. Compile this file into the project
// that builds IcelinkVideoComponent.cs (e.g. <Compile Include="../../stubs/IceLink.Android/GlobalAliases.cs" />).
global using RemoteMedia = global::FM.IceLink.Android.RemoteMedia;
