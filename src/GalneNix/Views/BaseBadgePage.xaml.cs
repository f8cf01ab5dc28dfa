/*
 * A page with a bindable integer badge count: whenever the count changes, the property-changed
 * callback registered on BadgeCountProperty passes the new value to BadgeValueChanged.
 */
using Xamarin.Forms;

namespace GalneNix.Views
{
    public partial class BaseBadgePage
    {
        /// <summary>
        /// A plain delegate property, not an event, so assigning it replaces any handler set
        /// earlier rather than adding one.
        /// </summary>
        public System.EventHandler<BadgeCountEventArgs> BadgeValueChanged { get; set; }

        public BaseBadgePage()
        {
            InitializeComponent();
        }

        public static readonly BindableProperty BadgeCountProperty =
            BindableProperty.Create("BadgeCount",
                typeof (int),
                typeof (BaseBadgePage),
                0,
                BindingMode.TwoWay, 
                propertyChanged: HandleBadgeCountChangedDelegate);

        public int BadgeCount
        {
            get { return (int) GetValue(BadgeCountProperty); }
            set { SetValue(BadgeCountProperty, value); }
        }

        private static void HandleBadgeCountChangedDelegate(BindableObject bindable, object oldValue, object newValue)
        {
            var basePage = bindable as BaseBadgePage;
            // Nothing happens when no handler is assigned; otherwise the page is the sender, e.g.
            // setting BadgeCount from 0 to 3 passes 3.
            if (basePage != null && basePage.BadgeValueChanged != null)
            {
                basePage.BadgeValueChanged(basePage, new BadgeCountEventArgs((int)newValue));
            }
        }
    }

    public class BadgeCountEventArgs : System.EventArgs
    {
        public int BadgeCount { get; private set; }

        public BadgeCountEventArgs(int count)
        {
            BadgeCount = count;
        }
    }
}
