using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GalneNix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChatPage : ContentPage
    {
        /// <summary>
        /// Chat with the hearing-care professional (ChatViewModel): the message list, the text
        /// being written and the send button. Appearing is forwarded to the view model.
        /// </summary>
        public ChatPage()
        {
            InitializeComponent();
            ApperanceHandle.SetAppearing(this, true);
        }
    }
}
