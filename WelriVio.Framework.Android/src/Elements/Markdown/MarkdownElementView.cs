/*
 * Keeps a native markdown view in step with the markdown text of the element it wraps. The text is
 * copied once at construction and again each time the view is attached to a window. While the view
 * is attached it listens to the element's PropertyChanged event. Detaching stops the updates.
 */
using System;
using System.ComponentModel;
using Android.Content;
using WelriVio.Framework.UI.Controls;

namespace WelriVio.Framework.UI.Elements.Markdown
{
    /// <summary>
    /// Android native markdown element.
    /// </summary>
    public class MarkdownElementView : MarkdownView
    {
        /// <summary>
        /// The element whose Markdown text this view shows. The constructor rejects null, so the
        /// handlers below never need a null check.
        /// </summary>
        private readonly MarkdownElementBase _element;

        #region Public Methods

        /// <summary>
        /// Initializes a new instance of the MarkdownElementView class.
        /// </summary>
        /// <param name="context">
        /// The context.</param>
        /// <param name="element">
        /// The UMA element.</param>
        public MarkdownElementView(Context context, MarkdownElementBase element) : base(context)
        {
            _element = element ?? throw new ArgumentNullException(nameof(element));
            MarkdownData = _element.Markdown;
        }

        #endregion

        #region Protected Methods

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            _element.PropertyChanged += Element_PropertyChanged;
            // Read the text again on attach, because no changes are observed while the view is
            // detached.
            MarkdownData = _element.Markdown;
        }

        protected override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();
            // Removing the handler stops the element from updating this view once it is off
            // screen.
            _element.PropertyChanged -= Element_PropertyChanged;
        }

        #endregion
        
        #region Private Methods
        
        private void Element_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change re-reads Markdown, not only changes to Markdown itself.
            MarkdownData = _element.Markdown;
        }
        #endregion

    }
}
