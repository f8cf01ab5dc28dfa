/*
 * Code-behind for a badge page that only loads its XAML layout.
 */
namespace GalneNix.Views
{
    public partial class MoreInfoPage : BaseBadgePage
    {
        public MoreInfoPage()
        {
            InitializeComponent();
        }
    }
}
