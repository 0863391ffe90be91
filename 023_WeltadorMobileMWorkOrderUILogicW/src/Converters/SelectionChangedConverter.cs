using System;
using Windows.UI.Xaml.Data;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Converters
{
    public partial class SelectionChangedConverter : IValueConverter
    {
        /// <summary>
        /// Reverse conversion throws, so bind this converter one-way only.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
