/*
 * Renders MarkdownData text inside a bordered frame, choosing one of two child views on each
 * rebuild. The text is converted to HTML by MarkdownElement. Output containing a table goes to a
 * WebView with injected styling; anything else goes to a TextView as spans built by Html.FromHtml
 * with HtmlTagHandler. The view subscribes weakly to the current MarkdownData and rebuilds on
 * assignment, on attach to a window, and on Text or Color changes. HtmlTagHandler keeps stacks of
 * open lists and ordered-list counters, and sets zero-width marker spans at a tag's opening that
 * its closing replaces with styling spans.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using WelriVio.UI.Controls;
using WelriVio.UI.Observables;
using WelriVio.Utility;
using Org.Xml.Sax;
using Java.Lang;
using WelriVio.Framework.UI.Elements.Markdown;

namespace WelriVio.Framework.UI.Controls;

public partial class MarkdownView : FrameLayout
{
    /// <summary>
    /// Current data; while it is set, the view holds a weak subscription to its property changes.
    /// </summary>
    private MarkdownData? _markdownData = null;
    /// <summary>
    /// Themed TextView used for content without a table; it is a child only while such content is
    /// shown.
    /// </summary>
    private readonly TextView _text;
    private readonly WebView _webView;
    private bool _showMargin = true;

    /// <summary>
    /// Only assigning a different instance unsubscribes, resubscribes and redraws. Reassigning the
    /// same object does nothing, since in-place edits arrive through the property-changed handler.
    /// </summary>
    public MarkdownData? MarkdownData
    {
        get => _markdownData;

        set
        {
            if (!ReferenceEquals(_markdownData, value))
            {
                MarkdownData? oldValue = _markdownData;
                _markdownData = value;
                OnMarkdownDataChanged(oldValue, _markdownData);
            }
        }
    }

    /// <summary>
    /// Changing the value applies the margin immediately; setting the same value does nothing.
    /// </summary>
    public bool ShowMargin
    {
        get => _showMargin;

        set
        {
            if (_showMargin != value)
            {
                _showMargin = value;
                UpdateMargin();
            }
        }
    }

    /// <summary>
    /// Both children are created and configured here, but neither is added; UpdateView attaches the
    /// one that fits the content. The WebView gets a transparent background so the frame's drawable
    /// shows through. It also gets a wide viewport and horizontal scrolling for tables wider than
    /// the screen.
    /// </summary>
    public MarkdownView(Context context) : base(context)
    {
        _text = new TextView(new ContextThemeWrapper(Context, Resource.Style.Theme_Weltador_Base), null, Resource.Attribute.summaryPanelTextStyle);
        LayoutParams textLayoutParams = new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent)
        {
            Gravity = GravityFlags.Center
        };
        _text.LayoutParameters = textLayoutParams;

        _webView = new WebView(context);
        LayoutParams webLayoutParams = new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent)
        {
            Gravity = GravityFlags.Bottom | GravityFlags.CenterHorizontal
        };
        _webView.LayoutParameters = webLayoutParams;
        _webView.HorizontalScrollBarEnabled = true;
        _webView.Settings.UseWideViewPort = true;
        _webView.SetBackgroundColor(Color.Transparent);
    }

    /// <summary>
    /// Moves the handler from the old data to the new, so only the current instance can trigger
    /// redraws, then rebuilds. A null new value leaves no subscription and clears the view.
    /// </summary>
    private void OnMarkdownDataChanged(MarkdownData? oldValue, MarkdownData? newValue)
    {
        if (oldValue is not null)
        {
            oldValue.WeakPropertyChanged -= MarkdownDataPropertyChanged;
        }

        if (newValue is not null)
        {
            newValue.WeakPropertyChanged += MarkdownDataPropertyChanged;
        }

        UpdateView();
    }

    /// <summary>
    /// Only Text and Color changes redraw. Changes to other properties, such as BackgroundColor or
    /// TextColor, appear at the next rebuild caused by another trigger.
    /// </summary>
    private void MarkdownDataPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName is nameof(MarkdownData.Text) or nameof(MarkdownData.Color))
        {
            UpdateView();
        }
    }

    /// <summary>
    /// Rebuilds on attach, so data assigned or changed while detached is shown.
    /// </summary>
    protected override void OnAttachedToWindow()
    {
        base.OnAttachedToWindow();
        UpdateView();
    }

    private void UpdateView()
    {
        // Blank text clears the TextView, removes any child views, such as the WebView, and the
        // background, and returns.
        if (string.IsNullOrWhiteSpace(_markdownData?.Text))
        {
            _text.TextFormatted = null;
            RemoveAllViews();
            Background = null;
            return;
        }

        // Children are removed on every rebuild because the content may switch between the
        // TextView and the WebView.
        RemoveAllViews();

        // The fill comes from BackgroundColor and a 1-pixel border from Color; each falls back to
        // transparent when missing.
        GradientDrawable gradientDrawable = new GradientDrawable();
        gradientDrawable.SetColor(_markdownData?.BackgroundColor?.ToUIColor() ?? Color.Transparent);
        gradientDrawable.SetStroke(1, _markdownData?.Color?.ToUIColor() ?? Color.Transparent);
        Background = gradientDrawable;

        var markdownHtml = MarkdownElement.GetHtmlText(_markdownData?.Text);

        // When the HTML is empty, no child is added, so only the bordered background remains, and
        // the margin is not updated.
        if (!string.IsNullOrEmpty(markdownHtml))
        {
            // Any table sends the whole content to the WebView, not only the table itself.
            if (markdownHtml.Contains("<table>"))
            {
                // Text color defaults to black in both branches. Here the same hex value colors
                // both the body text and the table cell borders.
                var webViewColor = (_markdownData.TextColor == null) ? "#000000" : _markdownData.TextColor.Value.ToHtmlHex();
                markdownHtml = string.Format("<body style=\"color: {0}; font-family: Roboto, sans-serif\">{1}</body>", webViewColor, markdownHtml);
                AddView(_webView);
                // Each table is wrapped in a horizontally scrolling div. Cells are set not to
                // wrap, so wide tables scroll instead of widening the page.
                markdownHtml = markdownHtml.Replace("<table>", "<div style =\"overflow-x:auto;\"><table>");
                markdownHtml = markdownHtml.Replace("</table>", "</table></div>");
                // The style block is inserted at index 0, ahead of the body element.
                markdownHtml = markdownHtml.Insert(0, "<style>table { border-collapse: collapse; } th, td { border:1px solid " + webViewColor + "; padding:10px; white-space:nowrap; }</style>");
                markdownHtml = markdownHtml.RemoveLineTerminators();
                _webView.LoadDataWithBaseURL(null, markdownHtml, "text/html", "UTF-8", null);
            }
            else
            {
                AddView(_text);

                _text.SetTextColor(_markdownData?.TextColor?.ToUIColor() ?? Color.Black);
                _text.TextFormatted = MarkdownToCharSequence(markdownHtml);
            }

            UpdateMargin();
        }
    }

    /// <summary>
    /// Returns styled spans for the HTML, or null when parsing or trimming throws. API 24 and later
    /// use the legacy-mode overload; older versions use the two-argument form. Each call creates a
    /// fresh HtmlTagHandler, so list and marker state never carries over between calls.
    /// </summary>
    private ICharSequence? MarkdownToCharSequence(string htmlMarkdownText)
    {
        try
        {
            ICharSequence charSequence;
            if (Build.VERSION.SdkInt >= BuildVersionCodes.N)
            {
                charSequence = Html.FromHtml(htmlMarkdownText, FromHtmlOptions.ModeLegacy, null, new HtmlTagHandler());
            }
            else
            {
                charSequence = Html.FromHtml(htmlMarkdownText, null, new HtmlTagHandler());
            }
            // Trailing newlines left by paragraph and list handling are trimmed one at a time, so
            // "a\n\n" becomes "a". An empty result makes CharAt throw, and the catch turns that
            // into null.
            while (charSequence.CharAt(charSequence.Length() - 1) == '\n')
            {
                charSequence = charSequence.SubSequenceFormatted(0, charSequence.Length() - 1)!;
            }
            return charSequence;
        }
        catch
        {
            return null;
        }
    }
}

#pragma warning disable CA1510, CA1031
/// <summary>
/// Handles tags that Html.FromHtml passes on for custom handling: ul, ol, li, code, center, and s
/// or strike. Each handled opening tag leaves a zero-width marker of a private class at the current
/// end. The matching closing tag finds the latest marker of that class and replaces it with real
/// styling spans.
/// </summary>
internal sealed class HtmlTagHandler : Java.Lang.Object, Html.ITagHandler
{
    /// <summary>
    /// Base unit for list layout. Bullets get a gap of Indent, and each nesting level adds
    /// ListItemIndent, which is 20.
    /// </summary>
    private static readonly int Indent = 10;
    private static readonly int ListItemIndent = Indent * 2;
    private static readonly BulletSpan Bullet = new BulletSpan(Indent);

    /// <summary>
    /// Open list tags with the innermost on top; its count is the nesting depth used for indents.
    /// </summary>
    private readonly Stack<string> _lists = new Stack<string>();
    /// <summary>
    /// Next number for each open ordered list, pushed and popped in step with the ol entries in
    /// _lists.
    /// </summary>
    private readonly Stack<int> _olNextIndex = new Stack<int>();

    /// <summary>
    /// Marker types. Only their class matters, so GetLast can find the pending marker for a tag
    /// kind.
    /// </summary>
    private class Ul : Java.Lang.Object { }
    private class Ol : Java.Lang.Object { }
    private class Code : Java.Lang.Object { }
    private class Center : Java.Lang.Object { }
    private class Strike : Java.Lang.Object { }

    public void HandleTag(bool opening, string tag, IEditable output, IXMLReader xmlReader)
    {
        if (opening)
        {
            if (tag.ToLower() == "ul")
            {
                _lists.Push(tag);
            }
            else if (tag.Equals("ol", StringComparison.OrdinalIgnoreCase))
            {
                _lists.Push(tag);
                _olNextIndex.Push(1);
            }
            else if (tag.Equals("li", StringComparison.OrdinalIgnoreCase))
            {
                // Starts each item on its own line unless the output is empty or already ends with
                // a newline.
                if (output.Length() > 0 && output.CharAt(output.Length() - 1) != '\n')
                {
                    output.Append("\n");
                }
                string? lastList = _lists.Peek();
                if (lastList.Equals("ol", StringComparison.OrdinalIgnoreCase))
                {
                    Start(output, new Ol());
                    // The number is written as text, then the top counter is replaced by one more.
                    // An inner ol counts from 1 on its own entry, leaving the outer list's number
                    // untouched.
                    output.Append(_olNextIndex.Peek().ToString()).Append('.').Append(' ');
                    _olNextIndex.Push(_olNextIndex.Pop() + 1);
                }
                else if (lastList.Equals("ul", StringComparison.OrdinalIgnoreCase))
                {
                    Start(output, new Ul());
                }
            }
            else if (tag.Equals("code", StringComparison.OrdinalIgnoreCase))
            {
                Start(output, new Code());
            }
            else if (tag.Equals("center", StringComparison.OrdinalIgnoreCase))
            {
                Start(output, new Center());
            }
            else if (tag.Equals("s", StringComparison.OrdinalIgnoreCase) || tag.Equals("strike", StringComparison.OrdinalIgnoreCase))
            {
                Start(output, new Strike());
            }
        }
        else
        {
            if (tag.Equals("ul", StringComparison.OrdinalIgnoreCase))
            {
                _lists.Pop();
            }
            else if (tag.Equals("ol", StringComparison.OrdinalIgnoreCase))
            {
                _lists.Pop();
                _olNextIndex.Pop();
            }
            else if (tag.Equals("li", StringComparison.OrdinalIgnoreCase))
            {
                // The newline closes the item's line so the paragraph spans below cover it as a
                // whole line.
                if (_lists.Peek().Equals("ul", StringComparison.OrdinalIgnoreCase))
                {
                    if (output.Length() > 0 && output.CharAt(output.Length() - 1) != '\n')
                    {
                        output.Append("\n");
                    }
                    // Top-level bullets use a gap of Indent with no leading margin. Nested levels
                    // subtract the bullet's own leading margin, and from depth 3 also 20 per extra
                    // level. Meanwhile the leading margin grows by 20 per level, so at depth 2 it
                    // is 20.
                    int indent = Indent;

                    if (_lists.Count > 1)
                    {
                        indent = Indent - Bullet.GetLeadingMargin(true);
                        if (_lists.Count > 2)
                        {
                            indent -= (_lists.Count - 2) * ListItemIndent;
                        }
                    }
                    BulletSpan bulletSpan = new BulletSpan(indent);

                    End(output, typeof(Ul), false, new LeadingMarginSpanStandard(ListItemIndent * (_lists.Count - 1)), bulletSpan);
                }
                else if (_lists.Peek().Equals("ol", StringComparison.OrdinalIgnoreCase))
                {
                    if (output.Length() > 0 && output.CharAt(output.Length() - 1) != '\n')
                    {
                        output.Append("\n");
                    }
                    // This works out to 0 at depth 1 and 20 at every deeper level. Depth 3 gives
                    // 40 - 20 = 20, and depth 4 gives 60 - 40 = 20.
                    int indent = ListItemIndent * (_lists.Count - 1);

                    if (_lists.Count > 2)
                    {
                        indent -= (_lists.Count - 2) * ListItemIndent;
                    }

                    End(output, typeof(Ol), false, new LeadingMarginSpanStandard(indent));
                }
            }
            else if (tag.Equals("code", StringComparison.OrdinalIgnoreCase))
            {
                End(output, typeof(Code), false, new TypefaceSpan("monospace"));
            }
            else if (tag.Equals("center", StringComparison.OrdinalIgnoreCase))
            {
                // Center is the only paragraph style here, so End appends a newline to close the
                // aligned paragraph.
                End(output, typeof(Center), true, new AlignmentSpanStandard(Android.Text.Layout.Alignment.AlignCenter));
            }
            else if (tag.Equals("s", StringComparison.OrdinalIgnoreCase) || tag.Equals("strike", StringComparison.OrdinalIgnoreCase))
            {
                End(output, typeof(Strike), false, new StrikethroughSpan());
            }
        }
    }

    /// <summary>
    /// The marker spans zero characters at the end. ExclusiveExclusive keeps it from growing as
    /// text is appended, and it is the flag GetLast looks for.
    /// </summary>
    private void Start(IEditable output, Java.Lang.Object mark)
    {
        int len = output.Length();
        output.SetSpan(mark, len, len, SpanTypes.ExclusiveExclusive);
    }

    /// <summary>
    /// Removes the latest marker of the given kind. When text was added since the marker, each
    /// replacement span is applied from the marker's position to the end, one character further
    /// when a paragraph newline is appended. An empty element gets no spans. Replacements use
    /// ExclusiveInclusive, so GetLast never mistakes them for markers.
    /// </summary>
    private void End(IEditable output, Type kind, bool paragraphStyle, params Java.Lang.Object[] replaces)
    {
        Java.Lang.Object? obj = GetLast(output, kind);
        int where = output.GetSpanStart(obj);
        int len = output.Length();

        output.RemoveSpan(obj);

        if (where != len)
        {
            int thisLen = len;
            if (paragraphStyle)
            {
                output.Append("\n");
                thisLen++;
            }
            foreach (Java.Lang.Object replace in replaces)
            {
                output.SetSpan(replace, where, thisLen, SpanTypes.ExclusiveInclusive);
            }
        }
    }

    private static Java.Lang.Object GetLast(IEditable text, Type kind)
    {
        Java.Lang.Object[] objs = text.GetSpans(0, text.Length(), Java.Lang.Class.FromType(kind));

        if (objs.Length == 0)
        {
            return null;
        }

        // Scans from the end so the most recently opened marker wins, pairing nested tags of one
        // kind with the right opening. Returns null when no span has the marker flag.
        for (int i = objs.Length; i > 0; i--)
        {
            if (text.GetSpanFlags(objs[i - 1]) == SpanTypes.ExclusiveExclusive)
            {
                return objs[i - 1];
            }
        }
        return null;
    }
}
#pragma warning restore CA1510, CA1031
