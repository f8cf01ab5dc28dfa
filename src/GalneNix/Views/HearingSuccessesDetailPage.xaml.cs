/*
 * Loads the hearing successes detail XAML and passes the page to ApperanceHandle.SetAppearing with
 * true.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GalneNix.Views
{
    public partial class HearingSuccessesDetailPage
    {
        public HearingSuccessesDetailPage()
        {
            InitializeComponent();
            ApperanceHandle.SetAppearing(this, true);
        }
    }
}
