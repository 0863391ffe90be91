/*
 * Maps an ExecutionInstanceTransition to a brush using ExecutionInstanceHelper's transition
 * colour. Binding back is not supported.
 */
using System;
using Windows.UI.Xaml.Data;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Utility;
using WelriVio.Utility;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Converters
{
    public class ExecutionInstanceTransitionToColourValueConverter : IValueConverter
    {
        readonly ExecutionInstanceStateToColourValueConverter _stateConverter =
            new ExecutionInstanceStateToColourValueConverter();

        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // The direct cast throws for null or for any value that is not an
            // ExecutionInstanceTransition, so the binding must supply that enum.
            return ExecutionInstanceHelper.GetExecutionInstanceTransitionColor((ExecutionInstanceTransition)value).ToSolidColorBrush();
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
