// Stand-in for the Adjust SDK name that GalneNix's IAdjustService uses without importing the SDK's
// namespace. Compile this file into the project that builds IAdjustService.cs
// (e.g. <Compile Include="../../stubs/Analytics/GlobalAliases.cs" />).
global using AdjustAttribution = global::com.adjust.sdk.AdjustAttribution;
