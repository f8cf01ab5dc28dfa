/*
 * A plain content page whose constructor only loads its XAML layout.
 */
namespace GalneNix.Views
{
    public partial class TextContentPage : Xamarin.Forms.ContentPage
    {
        public TextContentPage()
        {
            InitializeComponent();
        }
    }
}
