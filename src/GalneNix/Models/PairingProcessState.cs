using GalneNix.Enums;
using Xamarin.Forms;

namespace GalneNix.Models
{
    /// <summary>
    /// One step of the pairing process: its id, image, header texts, content and the title of the
    /// bottom action.
    /// </summary>
    public struct PairingProcessState
    {
        public PairingProcessState(PairingProcessStateId stateId, ImageSource imageSource, PairingProcessStateHeaderText headerText, PairingProcessStateContent<object> content, string bottomActionTitle) : this()
        {
            StateId = stateId;
            ImageSource = imageSource;
            HeaderText = headerText;
            Content = content;
            BottomActionTitle = bottomActionTitle;
        }

        public PairingProcessStateId StateId { get; private set; }

        public ImageSource ImageSource { get; private set; }

        public PairingProcessStateHeaderText HeaderText { get; private set; }

        public PairingProcessStateContent<object> Content { get; private set; }

        public string BottomActionTitle { get; private set; }
    }
}
