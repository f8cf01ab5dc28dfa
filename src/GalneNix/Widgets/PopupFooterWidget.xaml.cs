/*
 * Stores the view models for a popup footer's two buttons as bindable properties that a parent can
 * set or bind; the constructor loads the matching XAML layout.
 */
using System.CodeDom.Compiler;
using Telravio.Core.Notifications.ViewModels;
using Xamarin.Forms;

namespace GalneNix.Widgets
{
    public partial class PopupFooterWidget : ContentView
    {
        /// <summary>
        /// The field is named after the view model type, but change notifications carry the
        /// registered name PopupFooterButton1, which matches the wrapper property; the second
        /// button follows the same pattern.
        /// </summary>
        public static readonly BindableProperty PopupFooterButtonViewModel1Property = BindableProperty.Create("PopupFooterButton1", typeof(PopupFooterButtonViewModel), typeof(PopupFooterWidget));

        public PopupFooterButtonViewModel PopupFooterButton1
        {
            get { return (PopupFooterButtonViewModel)GetValue(PopupFooterButtonViewModel1Property); }
            set { SetValue(PopupFooterButtonViewModel1Property, value); }
        }

        public static readonly BindableProperty PopupFooterButtonViewModel2Property = BindableProperty.Create("PopupFooterButton2", typeof(PopupFooterButtonViewModel), typeof(PopupFooterWidget));

        public PopupFooterButtonViewModel PopupFooterButton2
        {
            get { return (PopupFooterButtonViewModel)GetValue(PopupFooterButtonViewModel2Property); }
            set { SetValue(PopupFooterButtonViewModel2Property, value); }
        }

        public PopupFooterWidget()
        {
            InitializeComponent();
        }
    }
}
