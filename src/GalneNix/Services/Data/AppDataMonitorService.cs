/*
 * Exposes IsAppDataUpdating as a read-only flag backed by a private field that starts as false; no
 * code in this class assigns that field.
 */
namespace GalneNix.Services.Data
{
    public class AppDataMonitorService : IAppDataMonitorService
    {
        #region Fields

        private bool _isAppDataUpdating;

        #endregion Fields

        #region Public properties
        public bool IsAppDataUpdating
        {
            get { return _isAppDataUpdating; }
        }

        #endregion Public properties

        #region Private methods

        private void UpdateApp()
        {
        }

        #endregion Private methods
    }
}
