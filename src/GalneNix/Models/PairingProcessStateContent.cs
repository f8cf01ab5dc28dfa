/*
 * Pairs the view for a pairing-process state with a selected value.
 */
namespace GalneNix.Models
{
    using Xamarin.Forms;

    public struct PairingProcessStateContent<TSelected>
    {
        public PairingProcessStateContent(View contentView) : this()
        {
            this.View = contentView;
            // Selected starts at the type's default and has no public setter, so it keeps that
            // default in instances built here.
            this.Selected = default(TSelected);
        }

        public View View
        {
            get;
            private set;
        }

        public TSelected Selected
        {
            get;
            private set;
        }
    }
}
