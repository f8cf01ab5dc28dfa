/*
 * Builds the XAML page and enables ApperanceHandle so its binding context gets appearing and
 * disappearing calls.
 */
using GalneNix;
using Xamarin.Forms.Xaml;
using System.CodeDom.Compiler;

namespace GalneNix
{
    public partial class AdvancedPage
    {
        public AdvancedPage()
        {
            InitializeComponent();
            ApperanceHandle.SetAppearing(this, true);
        }
    }
}
