/*
 * Declares a templated control exposing a header string and a view model as bindable dependency
 * properties, both defaulting to null; its visuals come from the default style found for its type.
 */
namespace WelriVio.Framework.UI.Forms
{
    public sealed class FormDataControl : Windows.UI.Xaml.Controls.Control
    {
        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public object FormDataViewModel
        {
            get { return GetValue(FormDataViewModelProperty); }
            set { SetValue(FormDataViewModelProperty, value); }
        }

        public FormDataControl()
        {
            // Makes the framework look up the default style keyed by this type, which supplies the
            // control template.
            DefaultStyleKey = typeof(FormDataControl);
        }

        public static readonly Windows.UI.Xaml.DependencyProperty HeaderProperty =
            Windows.UI.Xaml.DependencyProperty.Register(
                "Header",
                typeof(string),
                typeof(FormDataControl),
                new Windows.UI.Xaml.PropertyMetadata(null));

        /// <summary>
        /// Typed as object so any form view model, whatever its generic arguments, can be bound.
        /// </summary>
        public static readonly Windows.UI.Xaml.DependencyProperty FormDataViewModelProperty =
            Windows.UI.Xaml.DependencyProperty.Register(
                "FormDataViewModel",
                typeof(object),
                typeof(FormDataControl),
                new Windows.UI.Xaml.PropertyMetadata(null));
    }
}
