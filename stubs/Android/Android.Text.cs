// Stand-in for Mono.Android's Android.Text and Android.Text.Style: Html.FromHtml gives the plain text of the HTML
// (tags dropped, entities decoded; no spans, so a tag handler is never called), and the span interfaces and classes
// the app's tag handler works with.
using System.Net;
using System.Text.RegularExpressions;
using Java.Lang;
using Org.Xml.Sax;

namespace Android.Text
{
    public sealed class Html : Object
    {
        private static readonly Regex LineBreaks = new Regex(@"<\s*(br|/p|/li|/div|/h[1-6])\s*/?\s*>", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        private static readonly Regex Tags = new Regex(@"<[^>]*>", RegexOptions.Compiled);

        private Html()
        {
        }

        public static ISpanned FromHtml(string source) => FromHtml(source, null, null);

        public static ISpanned FromHtml(string source, IImageGetter imageGetter, ITagHandler tagHandler)
        {
            var text = Tags.Replace(LineBreaks.Replace(source ?? string.Empty, "\n"), string.Empty);
            return new PlainSpanned(WebUtility.HtmlDecode(text).Trim());
        }

        public interface IImageGetter
        {
        }

        public interface ITagHandler
        {
            void HandleTag(bool opening, string tag, IEditable output, IXMLReader xmlReader);
        }

        private sealed class PlainSpanned : Object, ISpanned
        {
            private readonly string _text;

            internal PlainSpanned(string text)
            {
                _text = text;
            }

            public char CharAt(int index) => _text[index];

            public int Length() => _text.Length;

            public Object[] GetSpans(int start, int end, Class type) => new Object[0];

            public int GetSpanStart(Object tag) => -1;

            public override string ToString() => _text;
        }
    }

    public interface ISpanned : ICharSequence
    {
        Object[] GetSpans(int start, int end, Class type);

        int GetSpanStart(Object tag);
    }

    public interface IEditable : ISpanned
    {
        IEditable Append(string text);

        void RemoveSpan(Object what);

        void SetSpan(Object what, int start, int end, SpanTypes flags);
    }

    public abstract class Layout : Object
    {
        protected Layout()
        {
        }

        public enum Alignment
        {
            AlignCenter = 2,
        }
    }

    public enum SpanTypes
    {
        MarkMark = 17,
        ExclusiveExclusive = 33,
    }
}

namespace Android.Text.Style
{
    public class AlignmentSpanStandard : Object
    {
        /// <summary>
        /// The alignment is dropped here; Android's span keeps it and reports it from getAlignment.
        /// </summary>
        public AlignmentSpanStandard(Layout.Alignment align)
        {
        }
    }

    public class BulletSpan : Object
    {
        private const int BulletRadius = 3;
        private readonly int _gapWidth;

        public BulletSpan(int gapWidth)
        {
            _gapWidth = gapWidth;
        }

        public int GetLeadingMargin(bool first) => 2 * BulletRadius + _gapWidth;
    }

    public class LeadingMarginSpanStandard : Object
    {
        /// <summary>
        /// The margin is dropped here; Android's span returns it from getLeadingMargin.
        /// </summary>
        public LeadingMarginSpanStandard(int every)
        {
        }
    }
}
