/*
 * Exposes a popup footer button's caption, command and two colours as bindable properties, so a
 * parent page or view model can set or bind them; the constructor loads the matching XAML layout.
 */
using System.CodeDom.Compiler;
using System.Windows.Input;
using Xamarin.Forms;

namespace GalneNix.Widgets
{
    public partial class PopupFooterButtonWidget : ContentView
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(PopupFooterButtonWidget));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(ICommand), typeof(PopupFooterButtonWidget));

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        /// <summary>
        /// Both colours are held as plain strings rather than Color values, and each starts as null
        /// because no default value is given.
        /// </summary>
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create("TextColor", typeof(string), typeof(PopupFooterButtonWidget));

        public string TextColor
        {
            get { return (string)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create("BackgroundColor", typeof(string), typeof(PopupFooterButtonWidget));

        /// <summary>
        /// The new modifier hides the inherited Color-typed BackgroundColor, so code that holds
        /// this widget as a VisualElement still reaches the base property, not this string one.
        /// </summary>
        public new string BackgroundColor
        {
            get { return (string)GetValue(BackgroundColorProperty); }
            set { SetValue(BackgroundColorProperty, value); }
        }

        public PopupFooterButtonWidget()
        {
            InitializeComponent();
        }
    }
}
