/*
 * Gives a popup header a title and an image source, both plain strings held as bindable properties
 * and null until set; the constructor loads the matching XAML layout.
 */
using System.CodeDom.Compiler;
using Xamarin.Forms;

namespace GalneNix.Widgets
{
    public partial class PopupHeaderWidget : ContentView
    {
        /// <summary>
        /// Declaring the wrapper above its field is harmless, because static fields are set before
        /// any instance reads them.
        /// </summary>
        public string HeaderImageSource
        {
            get { return (string)GetValue(HeaderImageSourceProperty); }
            set { SetValue(HeaderImageSourceProperty, value); }
        }

        public static readonly BindableProperty HeaderImageSourceProperty = BindableProperty.Create("HeaderImageSource", typeof(string), typeof(PopupHeaderWidget));

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public static readonly BindableProperty TitleProperty = BindableProperty.Create("Title", typeof(string), typeof(PopupHeaderWidget));

        public PopupHeaderWidget()
        {
            InitializeComponent();
        }
    }
}
