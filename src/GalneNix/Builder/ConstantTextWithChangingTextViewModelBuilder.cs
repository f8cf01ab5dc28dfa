/*
 * Fluent builder that passes a constant text and a changeable text, in that order, to the
 * ConstantTextWithChangingTextViewModel constructor; both stay null unless their With methods are
 * called.
 */
using GalneNix.ViewModels;

namespace GalneNix.Builder
{
    public class ConstantTextWithChangingTextViewModelBuilder
    {
        private string _constantText;
        private string _changeableText;

        public ConstantTextWithChangingTextViewModel Build()
        {
            return new ConstantTextWithChangingTextViewModel(_constantText, _changeableText);
        }

        public ConstantTextWithChangingTextViewModelBuilder WithConstantText(string constantText)
        {
            _constantText = constantText;
            return this;
        }

        public ConstantTextWithChangingTextViewModelBuilder WithChangeableText(string changeableText)
        {
            _changeableText = changeableText;
            return this;
        }
    }
}
