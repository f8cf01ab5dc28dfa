/*
 * Turns the ul, ol, li and center tags that Android's HTML converter passes here into indentation,
 * bullet, number and centring spans. HandleTag keeps a stack of list objects, pushing one for each
 * opening ul or ol and popping it on the close. Each li therefore works on the innermost list and
 * gets the stack depth as its nesting level. Opening an item or a centred block drops a
 * zero-length mark span at the current end of the text. Closing it looks that mark up, removes it
 * and spans the real styling from the mark to the new end of the text.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.Text;
using Android.Text.Style;
using Java.Lang;
using Org.Xml.Sax;


namespace GalneNix.Droid.HtmlHandling
{
    public class CustomTagHandler : Java.Lang.Object, Html.ITagHandler
    {
        protected const string OLTagText = "ol";
        protected const string ULTagText = "ul";
        protected const string LITagText = "li";
        protected const string CenterTagText = "center";
        protected const StringComparison DefaultComparison = StringComparison.InvariantCultureIgnoreCase;
        /// <summary>
        /// Each nested list level adds one entry, and Count is passed to CloseItem as the
        /// indentation, so a top-level list gives 1.
        /// </summary>
        private readonly Stack<AbstractListTag> listStack = new Stack<AbstractListTag>();
        /// <summary>
        /// One CenterTag serves every center element, since its open state is kept as a mark span
        /// inside the text rather than in the object.
        /// </summary>
        private readonly CenterTag centerTag = new CenterTag();
        public void HandleTag(bool isOpening, string tag, IEditable output, IXMLReader xmlReader)
        {
            if (ULTagText.Equals(tag, DefaultComparison))
            {
                if (isOpening)
                {
                    listStack.Push(new UlTag());
                }
                else
                {
                    listStack.Pop();
                }
            }
            else if (OLTagText.Equals(tag, DefaultComparison))
            {
                if (isOpening)
                {
                    // A new OlTag for each ol means numbering restarts at 1 for every ordered
                    // list, including nested ones.
                    listStack.Push(new OlTag());
                }
                else
                {
                    listStack.Pop();
                }
            }
            else if (LITagText.Equals(tag, DefaultComparison))
            {
                if (isOpening)
                {
                    listStack.Peek().OpenItem(output);
                }
                else
                {
                    listStack.Peek().CloseItem(output, listStack.Count);
                }
            }
            else if (CenterTagText.Equals(tag, DefaultComparison))
            {
                if (isOpening)
                {
                    centerTag.OpenItem(output);
                }
                else
                {
                    centerTag.CloseItem(output);
                }
            }
        }
    }
    abstract class AbstractListTag : AbstractTag
    {
        protected const int IndentPixel = 16;
        protected const int ListItemIndentPixel = 32;
        /// <summary>
        /// This shared span is only read for its leading margin when nested bullet gaps are worked
        /// out; the spans actually attached are new BulletSpan objects.
        /// </summary>
        protected static BulletSpan BulletSpan = new BulletSpan(IndentPixel);

        protected AbstractListTag()
        {
        }

        protected abstract Java.Lang.Object[] GetReplacements(IEditable text, int indentation);

        public virtual void OpenItem(IEditable text)
        {
            // Starts each item on a fresh line unless the text is still empty, so the item's spans
            // begin at a paragraph start.
            if (text.Length() > 0 && text.CharAt(text.Length() - 1) != '\n')
            {
                text.Append("\n");
            }
            int start = text.Length();
            // The list object itself is the mark, and MarkMark keeps this zero-length span at the
            // item's start while the item's text is appended after it.
            text.SetSpan(this, start, start, SpanTypes.MarkMark);
        }

        public void CloseItem(IEditable text, int indentation)
        {
            if (text.Length() > 0 && text.CharAt(text.Length() - 1) != '\n')
            {
                text.Append("\n");
            }
            // The replacement spans are built from the nesting depth first, but they are attached
            // only if a usable mark is found below.
            Java.Lang.Object[] replaces = GetReplacements(text, indentation);
            int len = text.Length();
            // Fetches the item mark through GetLast; its start is where OpenItem placed it, and it
            // is removed whether or not styling follows.
            Java.Lang.Object obj = GetLast(text, Java.Lang.Class.FromType(typeof(AbstractListTag)));
            int where = text.GetSpanStart(obj);
            text.RemoveSpan(obj);
            // A missing mark (start of -1) is skipped; an item at the very start of the text is
            // still indented.
            if (where < len && where >= 0)
            {
                foreach (Java.Lang.Object replace in replaces)
                {
                    // ExclusiveExclusive stops text appended later from growing into this finished
                    // item.
                    text.SetSpan(replace, where, len, SpanTypes.ExclusiveExclusive);
                }
            }
        }
    }
    class UlTag : AbstractListTag
    {
        /// <summary>
        /// At depth 1 the margin is 0 and the bullet gap is 16. At depth 2 the margin is 32 and the
        /// gap is 16 minus the shared BulletSpan's leading margin. At depth 3 the margin is 64 and
        /// that gap is cut by a further 32.
        /// </summary>
        protected override Java.Lang.Object[] GetReplacements(IEditable text, int indentation)
        {
            var myIndentPixel = IndentPixel;

            if (indentation > 1)
            {
                myIndentPixel = IndentPixel - BulletSpan.GetLeadingMargin(true);

                if (indentation > 2)
                {
                    myIndentPixel -= (indentation - 2) * ListItemIndentPixel;
                }
            }
            return new Java.Lang.Object[] {
	            new LeadingMarginSpanStandard(ListItemIndentPixel * (indentation - 1)),
                new BulletSpan(myIndentPixel),
            };
        }
    }
    class OlTag : AbstractListTag
    {
        private int nextIdx;

        public OlTag()
            : this(1)
        {
        }

        public OlTag(int startIdx)
        {
            nextIdx = startIdx;
        }

        public override void OpenItem(IEditable text)
        {
            base.OpenItem(text);
            // The number is written right after the mark, so it falls inside the item's span.
            // nextIdx then advances, giving 1., 2., 3. for successive items.
            text.Append(Java.Lang.Integer.ToString(nextIdx++)).Append(". ");
        }

        protected override Java.Lang.Object[] GetReplacements(IEditable text, int indentation)
        {
            // Traced: depth 1 gives 0, depth 2 gives 32, depth 3 gives 64 - 32 = 32 and depth 4
            // gives 96 - 64 = 32, so every nested ordered list sits 32 pixels in.
            var indentPixel = ListItemIndentPixel * (indentation - 1);

            if (indentation > 2)
            {
                indentPixel -= (indentation - 2) * ListItemIndentPixel;
            }
            return new Java.Lang.Object[] { new LeadingMarginSpanStandard(indentPixel) };
        }
    }
    class CenterTag : AbstractTag
    {
        public void OpenItem(IEditable text)
        {
            int len = text.Length();
            // A zero-length mark holds the block's start, and CloseItem later replaces it with a
            // ranged centring span.
            text.SetSpan(new AlignmentSpanStandard(Android.Text.Layout.Alignment.AlignCenter), len, len, SpanTypes.MarkMark);
        }

        public void CloseItem(IEditable text)
        {
            int len = text.Length();
            // Makes the centred range end with a newline, since an alignment span styles whole
            // paragraphs.
            if (len > 0 && text.CharAt(len - 1) != '\n')
            {
                text.Append("\n");
            }
            len = text.Length();
            Java.Lang.Object obj = GetLast(text, Java.Lang.Class.FromType(typeof(AlignmentSpanStandard)));
            int where = text.GetSpanStart(obj);
            text.RemoveSpan(obj);
            if (where < len)
            {
                // Centring is applied from the marked start to the end, so only the block is
                // centred.
                text.SetSpan(new AlignmentSpanStandard(Android.Text.Layout.Alignment.AlignCenter), where, len, SpanTypes.ExclusiveExclusive);
            }
        }
    }
}
