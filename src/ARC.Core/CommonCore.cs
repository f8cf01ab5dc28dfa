namespace Common.Core
{
    /// <summary>
    /// ARC.Droid.Player imports this namespace and uses nothing from it.
    /// </summary>
    internal static class CommonCoreNamespace
    {
    }
}
