/*
 * Fluent builder that collects a version and a build string and passes them, in that order, to the
 * AppInfo constructor; either value stays null when its With method is never called.
 */
using GalneNix.Models;

namespace GalneNix.Builder
{
    public class AppInfoBuilder
    {
        #region fields

        private string _version;
        private string _build;

        #endregion

        #region Public Interface

        public AppInfo Build()
        {
            return new AppInfo(_version, _build);
        }

        public AppInfoBuilder WithVersion(string version)
        {
            _version = version;
            return this;
        }

        public AppInfoBuilder WithBuild(string build)
        {
            _build = build;
            return this;
        }

        #endregion
    }
}
