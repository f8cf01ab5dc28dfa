/*
 * Collects the parts of a pairing-process step, and Build turns them into a PairingProcessState.
 * The header can be given whole through WithHeaderText. It can also be given as separate title,
 * subtitle and help-text strings, which Build passes through PairingProcessHeaderTextBuilder when
 * no whole header was supplied.
 */
using GalneNix.Enums;
using GalneNix.Models;
using Xamarin.Forms;

namespace GalneNix.Builder
{
    public class PairingProcessStateBuilder
    {
        private PairingProcessStateId _id;
        private ImageSource _imageSource;
        private PairingProcessStateHeaderText _pairingProcessHeaderText;
        private PairingProcessStateContent<object> _content;
        private string _bottomActionTitle;
        private string _headerTitle;
        private string _headerSubtitle;
        private string _headerHelpText;

        public PairingProcessStateBuilder WithId(PairingProcessStateId id)
        {
            _id = id;
            return this;
        }

        public PairingProcessStateBuilder WithImageSource(ImageSource imageSource)
        {
            _imageSource = imageSource;
            return this;
        }

        public PairingProcessStateBuilder WithHeaderText(PairingProcessStateHeaderText pairingProcessHeaderText)
        {
            _pairingProcessHeaderText = pairingProcessHeaderText;
            return this;
        }

        public PairingProcessStateBuilder WithHeaderTitle(string headerTitle)
        {
            _headerTitle = headerTitle;
            return this;
        }

        public PairingProcessStateBuilder WithHeaderSubtitle(string headerSubtitle)
        {
            _headerSubtitle = headerSubtitle;
            return this;
        }

        public PairingProcessStateBuilder WithHeaderHelpText(string headerHelpText)
        {
            _headerHelpText = headerHelpText;
            return this;
        }

        public PairingProcessStateBuilder WithContent(PairingProcessStateContent<object> content)
        {
            _content = content;
            return this;
        }

        public PairingProcessStateBuilder WithBottomActionTitle(string title)
        {
            _bottomActionTitle = title;
            return this;
        }

        public PairingProcessState Build()
        {
            // A header supplied through WithHeaderText takes precedence, and the three separate
            // strings are then ignored; the check compares against the type's default value.
            if (_pairingProcessHeaderText.Equals(default(PairingProcessStateHeaderText)))
            {
                // Build stores the assembled header in the field. On a second Build of the same
                // instance the header no longer equals its default, so later changes to the title,
                // subtitle or help text are not picked up.
                _pairingProcessHeaderText = new PairingProcessHeaderTextBuilder()
                    .WithTitle(_headerTitle)
                    .WithSubtitle(_headerSubtitle)
                    .WithHelpText(_headerHelpText)
                    .Build();
            }

            // Unset fields go through as their defaults, for example a null image source or a null
            // bottom action title.
            return new PairingProcessState(_id, _imageSource, _pairingProcessHeaderText, _content, _bottomActionTitle);
        }
    }
}
