using System.Windows.Input;
using Xamarin.Forms;

namespace GalneNix.Widgets
{
    public class WebCodeEntry : RoundedEntry
    {
        /// <summary>
        /// Registered as "ConnectNowTapped", the name bindings use; renaming the property changes
        /// it.
        /// </summary>
        public static readonly BindableProperty ConnectNowTappedCommandProperty = BindableProperty.Create(
            nameof(ConnectNowTapped),
            typeof(ICommand),
            typeof(WebCodeEntry));

        /// <summary>
        /// The same property under the field name that markup looks up for "ConnectNowTapped".
        /// </summary>
        public static readonly BindableProperty ConnectNowTappedProperty = ConnectNowTappedCommandProperty;

        public ICommand ConnectNowTapped
        {
            get => (ICommand)GetValue(ConnectNowTappedCommandProperty);
            set => SetValue(ConnectNowTappedCommandProperty, value);
        }
    }
}
