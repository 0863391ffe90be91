/*
 * Keeps an HTML string built from the element's content text, refreshed on each data change, and
 * its OnLoad reports false when that text is missing or blank.
 */
namespace WelriVio.Framework.UI.Elements.HtmlText
{
    /// <summary>
    /// An HTML text whose ${...} parts are filled in from the record.
    /// </summary>
    public sealed class HtmlTextElement : ElementBase
    {
        private string _html;

        public string Html
        {
            get => _html;
            private set => SetProperty(ref _html, value);
        }

        public HtmlTextElement()
        {
            HasHeader = false;
        }

        protected override bool OnLoad() => !string.IsNullOrWhiteSpace(Content?.HtmlText?.Text);

        protected override void OnDataChanged()
        {
            base.OnDataChanged();
            // A missing content text passes null to InterpolateString.
            Html = InterpolateString(Content?.HtmlText?.Text);
        }
    }
}
