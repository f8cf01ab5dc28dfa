using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GalneNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuestionPage : ContentPage
    {
        /// <summary>
        /// One question with its choices and the next/finish button. Both QuestionViewModel (a
        /// rating question) and LessonQuizViewModel (a quiz, with progress text and multiple
        /// choice) are shown here. Appearing is forwarded to the view model.
        /// </summary>
        public QuestionPage()
        {
            InitializeComponent();
            ApperanceHandle.SetAppearing(this, true);
        }
    }
}
