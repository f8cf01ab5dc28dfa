using GalneNix.ViewModels;

namespace GalneNix.Builder
{
    /// <summary>
    /// Names the packaged HTML file to show, its title and the script run after loading; all three
    /// default to null.
    /// </summary>
    public class HtmlContentPageViewModelBuilder
    {
        /// <summary>
        /// Gets or sets the HTML title.
        /// </summary>
        /// <value>
        /// The HTML title.
        /// </value>
        private string _title;

        /// <summary>
        /// Gets or sets the name of the source file (in the package files).
        /// </summary>
        /// <value>
        /// The name of the source file.
        /// </value>
        private string _fileName;

        /// <summary>
        /// Gets or sets the java script command to be executed when the content has been loaded  correctly.
        /// </summary>
        /// <value>
        /// The java script command.
        /// </value>
        private string _jsCommand;

        public HtmlContentPageViewModel Build()
        {
            // Maps _fileName to SourceFileName and _jsCommand to JavaScripCommand.
            return new HtmlContentPageViewModel
            {
                Title = _title,
                SourceFileName = _fileName,
                JavaScripCommand = _jsCommand
            };
        }

        public HtmlContentPageViewModelBuilder WithTitle(string title)
        {
            _title = title;
            return this;
        }

        public HtmlContentPageViewModelBuilder WithHtmlFileName(string fileName)
        {
            _fileName = fileName;
            return this;
        }

        public HtmlContentPageViewModelBuilder WithJSCommand(string jsCommand)
        {
            _jsCommand = jsCommand;
            return this;
        }
    }
}
