// Stand-in for Mono.Android's root namespace Android: the framework's Manifest.Permission names and R ids.
namespace Android
{
    public sealed class Manifest
    {
        private Manifest()
        {
        }

        /// <summary>
        /// Only four of Mono.Android's many permission names are defined here; each keeps its real
        /// string value.
        /// </summary>
        public sealed class Permission
        {
            private Permission()
            {
            }

            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string Camera = "android.permission.CAMERA";
            public const string RecordAudio = "android.permission.RECORD_AUDIO";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }

    // The framework's own resources (android.R).
    public sealed class Resource
    {
        private Resource()
        {
        }

        public sealed class Color
        {
            private Color()
            {
            }

            public const int Transparent = 17170445;
        }
    }
}
