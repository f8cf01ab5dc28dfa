/*
 * Message bundling a name, a DeviceSettings object and a flag, all set by the constructor; the
 * protected setters let only subclasses change them afterwards.
 */
namespace GalneNix.Messages
{
    public class RemoteFittingDataUpdateMessage
    {
        public Models.DeviceSettings Settings {
            get;
            protected set;
        }

        public string Name {
            get;
            protected set;
        }

        public bool ShouldUpdateSettings {
            get;
            protected set;
        }

        public RemoteFittingDataUpdateMessage(string name, Models.DeviceSettings settings, bool shouldUpdateSettings)
        {
            Name = name;
            Settings = settings;
            ShouldUpdateSettings = shouldUpdateSettings;
        }
    }
}
