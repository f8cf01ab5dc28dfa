/*
 * Holds one process-wide Autofac container that any caller can set; it is null until assigned.
 */
using Autofac;
namespace GalneNix
{
    public static class AppContainer
    {
        #region Public Properties
        public static IContainer Container { get; set; }
        #endregion
    }
}
