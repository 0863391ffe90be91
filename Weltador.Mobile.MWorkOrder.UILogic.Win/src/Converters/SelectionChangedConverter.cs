using System;
using System.Linq;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Converters
{
    public partial class SelectionChangedConverter : IValueConverter
    {
        /// <summary>
        /// Gives the first item the selection change added, or null when it only removed items.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            return (value as SelectionChangedEventArgs)?.AddedItems.FirstOrDefault();
        }

        /// <summary>
        /// Reverse conversion throws, so bind this converter one-way only.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
