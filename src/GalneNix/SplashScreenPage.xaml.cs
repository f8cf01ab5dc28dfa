using GalneNix;
using Xamarin.Forms.Xaml;
using System.CodeDom.Compiler;

namespace GalneNix
{
    public partial class SplashScreenPage
    {
        /// <summary>
        /// No appearing forwarding is enabled on this page.
        /// </summary>
        public SplashScreenPage()
        {
            InitializeComponent();
        }
    }
}
