/*
 * Turns a bound value into a Visibility. Non-empty strings, true, and non-zero ints or doubles
 * give Visible. A Visibility value passes through unchanged. Any other reference type gives
 * Visible, and null or any other value type gives Collapsed. The parameter "Invert" then flips the
 * result. For example, 0.0 gives Collapsed, and with "Invert" it gives Visible.
 */
using System;
using System.Reflection;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;

namespace WelriVio.UI.Converters
{
    public class VisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            Visibility visibility = Visibility.Collapsed;
            
            if (value != null)
            {
                // Only string, bool, int and double are tested for emptiness or zero. Other
                // numeric types, such as long or float, reach the last branch and are collapsed
                // whatever their value.
                if ((value is string && (string)value != string.Empty) ||
                    (value is bool && (bool)value) ||
                    (value is int && (int)value != 0) ||
                    (value is double && (double)value != 0))
                {
                    visibility = Visibility.Visible;
                }
                else if (value is Visibility)
                {
                    visibility = (Visibility)value;
                }
                else
                {
                    // any reference-type should be visible, other value-types stay collapsed
                    visibility = value.GetType().GetTypeInfo().IsValueType ? Visibility.Collapsed : Visibility.Visible;
                }
            }
            
            // The parameter is cast to string, so it must be null or a string. A null value with
            // "Invert" gives Visible, because the default of Collapsed is flipped.
            if ((string)parameter == "Invert")
            {
                visibility = visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
            }

            return visibility;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
