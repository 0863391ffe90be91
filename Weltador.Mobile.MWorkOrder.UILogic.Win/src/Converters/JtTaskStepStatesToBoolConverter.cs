using System;
using Windows.UI.Xaml.Data;
using Weltador.Mobile.MWorkOrder.Data;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Converters
{
    /// <summary>
    /// Converts a specified instance of <see cref="JtTaskStepStates"/> to a bool
    /// and vise-versa.
    /// </summary>
    public class JtTaskStepStatesToBoolConverter : IValueConverter
    {        
        /// <summary>
        /// Converts a <see cref="JtTaskStepStates"/> value to a boolean.
        /// </summary>
        /// <param name="value">The <see cref="JtTaskStepStates"/> value to convert.</param>
        /// <param name="targetType">The target type to convert to.</param>
        /// <param name="parameter">The optional converter parameter.</param>
        /// <param name="language">The optional language to use in the conversion logic.</param>
        /// <returns>A converted boolean.</returns>
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // A null value is read as NotDone and gives false.
            if (value == null)
            {
                value = JtTaskStepStates.Notdone;
            }

            // A non-null value of any other type throws InvalidCastException at this cast.
            return ((JtTaskStepStates)value) == JtTaskStepStates.Done;
        }

        /// <summary>
        /// Converts a specified value back to a <see cref="JtTaskStepStates"/>
        /// </summary>
        /// <param name="value">The value to convert</param>
        /// <param name="targetType">The target type to convert to.</param>
        /// <param name="parameter">The optional converter parameter.</param>
        /// <param name="language">The optional language to use in the conversion logic.</param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            // Only a boxed true maps to Done; false, null and any non-bool value give NotDone.
            return ((value as bool? == true)) ? JtTaskStepStates.Done : JtTaskStepStates.Notdone;
        }
    }
}
