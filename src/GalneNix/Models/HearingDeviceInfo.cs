namespace GalneNix.Models
{
    /// <summary>
    /// Use this class to signal the user has a hearing device in use
    /// </summary>
    public class HearingDeviceInfo
    {
        /// <summary>
        /// The manufacturer of the hearing device
        /// </summary>
        public string Manufacturer
        {
            get;
            private set;
        }

        /// <summary>
        /// The model of the hearing device
        /// </summary>
        public string Model
        {
            get;
            private set;
        }

        /// <summary>
        /// Manufacturer and model are stored exactly as given; no check for null or empty is made
        /// here.
        /// </summary>
        public HearingDeviceInfo(string manufacturer, string model)
        {
            this.Manufacturer = manufacturer;
            this.Model = model;
        }
    }
}
