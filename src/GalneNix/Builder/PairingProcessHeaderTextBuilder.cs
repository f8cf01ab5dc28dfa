/*
 * Collects a title, subtitle and help text for a pairing process header and passes them, in that
 * order, to the PairingProcessStateHeaderText constructor in Build; unset texts are null.
 */
using GalneNix.Models;

namespace GalneNix.Builder
{
    public class PairingProcessHeaderTextBuilder
    {
        private string _title;
        private string _subtitle;
        private string _helpText;

        public PairingProcessHeaderTextBuilder WithTitle(string title)
        {
            _title = title;
            return this;
        }

        public PairingProcessHeaderTextBuilder WithSubtitle(string subtitle)
        {
            _subtitle = subtitle;
            return this;
        }

        public PairingProcessHeaderTextBuilder WithHelpText(string helpText)
        {
            _helpText = helpText;
            return this;
        }

        public PairingProcessStateHeaderText Build()
        {
            return new PairingProcessStateHeaderText(_title, _subtitle, _helpText);
        }
    }
}
