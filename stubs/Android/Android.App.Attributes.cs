// Stand-in for Mono.Android's manifest attributes ([Activity], [Service], [BroadcastReceiver], [IntentFilter],
// [MetaData]): at build time they write AndroidManifest.xml. Here the host reads them by reflection, as Android reads
// the manifest, to find the launcher activity, the services and the receivers and what intents they take.
using System;
using Android.Content.PM;

namespace Android.App
{
    /// <summary>
    /// Only these properties exist here; Mono.Android's ActivityAttribute also has others, such as
    /// Name, Exported and NoHistory, so code that sets one of those does not compile against this
    /// stub.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ActivityAttribute : Attribute
    {
        public ActivityAttribute()
        {
        }

        public ConfigChanges ConfigurationChanges { get; set; }

        public string Icon { get; set; }

        public string Label { get; set; }

        public LaunchMode LaunchMode { get; set; }

        public bool MainLauncher { get; set; }

        public ScreenOrientation ScreenOrientation { get; set; }

        public string Theme { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ServiceAttribute : Attribute
    {
        public ServiceAttribute()
        {
        }

        public bool Exported { get; set; }

        public string Name { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }

        public string[] Categories { get; set; }

        public string DataScheme { get; set; }
    }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class MetaDataAttribute : Attribute
    {
        public MetaDataAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public string Value { get; set; }
    }
}

namespace Android.Content
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public BroadcastReceiverAttribute()
        {
        }

        public bool Enabled { get; set; }

        public bool Exported { get; set; }

        public string Name { get; set; }

        public string Permission { get; set; }
    }
}
