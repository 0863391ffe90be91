/*
 * Provides a templated header control that holds a header text and an arbitrary right-side content
 * object with a matching DataTemplate, all as dependency properties so styles and bindings can set
 * them; the constructor points the framework at the default style registered for this type.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace WelriVio.UI.Controls
{
    public sealed class PageHeader : Control
    {
        public PageHeader()
        {
            // Without this key the control gets no default template and renders nothing.
            this.DefaultStyleKey = typeof(PageHeader);
        }

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register(
                name: "Text",
                propertyType: typeof(string),
                ownerType: typeof(PageHeader),
                typeMetadata: new PropertyMetadata(default(string)));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Typed as object so any value or element can be assigned; it defaults to null.
        /// </summary>
        public static readonly DependencyProperty RightHeaderProperty =
            DependencyProperty.Register("RightHeader", typeof(object), typeof(PageHeader), new PropertyMetadata(null));

        public object RightHeader
        {
            get { return GetValue(RightHeaderProperty); }
            set { SetValue(RightHeaderProperty, value); }
        }

        public static readonly DependencyProperty RightHeaderTemplateProperty =
            DependencyProperty.Register("RightHeaderTemplate", typeof(DataTemplate), typeof(PageHeader), new PropertyMetadata(null));

        public DataTemplate RightHeaderTemplate
        {
            get { return (DataTemplate)GetValue(RightHeaderTemplateProperty); }
            set { SetValue(RightHeaderTemplateProperty, value); }
        }
    }
}
