/*
 * Converts values in both directions, given a target type, a parameter and a language string.
 */
namespace WelriVio.UI.Observables
{
    using System;

    public interface IBindValueConverter
    {
        object Convert(object value, Type targetType, object parameter, string language);

        object ConvertBack(object value, Type targetType, object parameter, string language);
    }
}
