/*
 * Each markdown element starts with no header and an empty MarkdownData. Subclasses can replace
 * that object only through the protected setter, which assigns via SetProperty.
 */
using WelriVio.UI.Controls;

namespace WelriVio.Framework.UI.Elements.Markdown
{
    public abstract class MarkdownElementBase : ElementBase
    {
        private MarkdownData _markdown;

        public MarkdownData Markdown
        {
            get { return _markdown; }
            protected set { this.SetProperty(ref _markdown, value); }
        }

        protected MarkdownElementBase()
        {
            HasHeader = false;
            _markdown = new MarkdownData();
        }
    }
}
