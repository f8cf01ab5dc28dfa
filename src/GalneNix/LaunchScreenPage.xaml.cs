/*
 * Builds the page from its XAML; appearance forwarding is not enabled here.
 */
using GalneNix;
using Xamarin.Forms.Xaml;
using System.CodeDom.Compiler;

namespace GalneNix
{
    public partial class LaunchScreenPage
    {
        public LaunchScreenPage()
        {
            InitializeComponent();
        }
    }
}
