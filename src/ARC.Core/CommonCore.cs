namespace Common.Core
{
    /// <summary>
    /// 019's ARC.Droid.Player imports this namespace and uses nothing from it.
    /// </summary>
    internal static class CommonCoreNamespace
    {
    }
}
