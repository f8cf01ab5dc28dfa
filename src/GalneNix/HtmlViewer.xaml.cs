/*
 * Page code-behind that exposes a bindable JSCommand string and evaluates it in the WebView each
 * time a navigation completes. It also enables ApperanceHandle so the binding context receives
 * appearing and disappearing calls.
 */
using System.CodeDom.Compiler;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GalneNix
{
    public partial class HtmlContentPage
    {
        public static readonly BindableProperty JSCommandProperty = BindableProperty.Create("JSCommand", typeof(string), typeof(Slider));
        
        public string JSCommand
        {
            get => (string)GetValue(JSCommandProperty);
            set => SetValue(JSCommandProperty, value);
        }

        public HtmlContentPage()
        {
            InitializeComponent();
            ApperanceHandle.SetAppearing(this, true);
        }

        private void Handle_Navigated(object sender, WebNavigatedEventArgs e)
        {
            if (sender is WebView webView)
            {
                ExecuteJSCommand(webView);
            }
        }

        /// <summary>
        /// A null command is skipped; otherwise the script runs again after every navigation, not
        /// only the first.
        /// </summary>
        private void ExecuteJSCommand(WebView webView)
        {
            if (JSCommand != null)
            {
                webView.Eval(JSCommand);
            }
        }
    }
}
