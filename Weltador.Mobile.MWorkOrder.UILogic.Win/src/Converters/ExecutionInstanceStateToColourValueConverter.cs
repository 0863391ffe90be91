/*
 * Produces a brush for an execution instance's state. ExecutionInstanceHelper picks the colour and
 * ToSolidColorBrush turns it into a brush. The bound value may be a full summary or a bare state
 * value.
 */
using System;
using Windows.UI.Xaml.Data;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data.Utility;
using WelriVio.Utility;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Converters
{
    public class ExecutionInstanceStateToColourValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            var summary = value as ExecutionInstanceSummary;
            if (summary != null)
            {
                // The allocation and planning flags come from the summary. A summary without a row
                // passes a null state through the null-conditional.
                return ExecutionInstanceHelper.GetExecutionInstanceStateColor(summary.IsAllocated,
                    summary.IsToPlan,
                    summary.ExecutionInstanceRow?.Objstate).ToSolidColorBrush();
            }
            // A value that is not a summary is passed as the state itself, with both flags false.
            return ExecutionInstanceHelper.GetExecutionInstanceStateColor(false, false, value).ToSolidColorBrush();
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
