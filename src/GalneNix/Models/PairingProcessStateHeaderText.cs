/*
 * Immutable header texts of a pairing-process state: title, subtitle and help text, all set
 * through the constructor.
 */
namespace GalneNix.Models
{
    public struct PairingProcessStateHeaderText
    {
        public PairingProcessStateHeaderText(string title, string subtitle, string helpText) : this()
        {
            this.Title = title;
            this.Subtitle = subtitle;
            this.HelpText = helpText;
        }

        public string Title
        {
            get;
            private set;
        }

        public string Subtitle
        {
            get;
            private set;
        }

        public string HelpText
        {
            get;
            private set;
        }
    }
}
