/*
 * Shows markdown text taken from Content. It loads only when that text is non-blank. Visibility
 * and emphasis use the offline condition ahead of the regular one. Each data change fills Markdown
 * with interpolated text and a color from the evaluated emphasis. GetHtmlText stands apart and
 * converts markdown to HTML with Markdig.
 */
using WelriVio.AppData.Expressions;
using WelriVio.UI.Controls;
using WelriVio.Utility;
using Markdig;

namespace WelriVio.Framework.UI.Elements.Markdown
{
    public sealed class MarkdownElement : MarkdownElementBase
    {
        private const char RaisedComma = '⸴';
        private readonly IExpressionRunner _expressionRunner;
        protected override BindingType BindingPropertyType => BindingType.Reference;

        public MarkdownElement(IExpressionRunner expressionRunner)
        {
            _expressionRunner = expressionRunner;
        }

        protected override bool OnLoad()
        {
            // False when Content, MarkdownText or Text is null, or when the text is empty or only
            // whitespace.
            return !string.IsNullOrWhiteSpace(Content?.MarkdownText?.Text);
        }

        protected override bool CalculateIsVisible()
        {
            return RunCheck(Content?.MarkdownText?.OfflineVisible ?? Content?.MarkdownText?.Visible, true);
        }

        protected override void OnDataChanged()
        {
            base.OnDataChanged();

            Markdown.Text = InterpolateString(Content?.MarkdownText?.Text);
            // Emphasis is evaluated against the current ViewData on every data change, so the
            // color follows the data.
            Markdown.Color = UmaColor.FromEmphasis(_expressionRunner.GetEmphasis(Content?.MarkdownText?.OfflineEmphasis ?? Content?.MarkdownText?.Emphasis, ViewData));
        }

        public static string GetHtmlText(string mdText)
        {
            if (string.IsNullOrEmpty(mdText))
                return null;
            var pipeline = new MarkdownPipelineBuilder().UseAdvancedExtensions().Build();
            var result = Markdig.Markdown.ToHtml(mdText, pipeline);

            // Every raised comma in the generated HTML is turned back into a plain comma.
            return result.Replace(RaisedComma, ',');
        }
    }
}
