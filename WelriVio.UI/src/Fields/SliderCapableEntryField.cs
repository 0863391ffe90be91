using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
using WelriVio.Database;

namespace WelriVio.UI.Fields
{
    /// <summary>
    /// Abstract base for numeric entry fields that can be shown as a slider. Each slider setting
    /// keeps the value the caller asked for apart from the value in use, so the one in use can be
    /// rebuilt when the number format, decimal places or sign setting changes.
    /// </summary>
    public abstract class SliderCapableEntryField : EntryField
    {
        /// <summary>
        /// The desired values are the raw inputs. The current values are those inputs after integer
        /// rounding, percentage scaling and range limits.
        /// </summary>
        double _desiredMinimumValue;
        double _currentMinimumValue;
        double _desiredMaximumValue;
        double _currentMaximumValue;
        double? _desiredQuantizationStep;
        double? _currentQuantizationStep;

        /// <summary>
        /// Null unless this instance is a DoubleField. The double-only rules below test for null
        /// before using it.
        /// </summary>
        private DoubleField DoubleField => this as DoubleField;

        /// <summary>
        /// A cached label template. It is reset to null whenever anything that affects formatting
        /// or the slider range changes, and rebuilt lazily.
        /// </summary>
        private string _longestStringForLabel;

        /// <summary>
        /// Gets a value indicating whether this instance is using a slider to represent
        /// the underlying data.
        /// 
        /// When this is true then the consumers of this object should call <see cref="ConvertToSlider"/>
        /// and set the configuration properties for the slider before using it. 
        /// </summary>
        public bool UsingSlider { get; private set; }

        /// <summary>
        /// The minimum value of the slider, if <see cref="UsingSlider"/> is true.
        /// The value returned here is always the appropriate value for the UI
        /// (i.e percentages are value * 100)
        /// </summary>
        public double MinimumSliderValue
        {
            get => _currentMinimumValue;
            set
            {
                // The unadjusted input is stored first, so a later NumberFormat or IsSigned change
                // can rerun the adjustments from the original value.
                _desiredMinimumValue = value;

                var adjustedValue = _desiredMinimumValue;
                // The order matters. Rounding comes before percentage scaling, and the range
                // limits are applied last, to the scaled UI value. For example, a percentage
                // minimum of 0.255 becomes 25.5.
                adjustedValue = EnsureIntegerIfRequired(adjustedValue);
                adjustedValue = ConvertForNumberFormat(adjustedValue);
                adjustedValue = RestrictForDoubleField(adjustedValue, true);

                // The label cache is cleared only when the adjusted value actually changed.
                if (SetProperty(ref _currentMinimumValue, adjustedValue))
                {
                    _longestStringForLabel = null;
                }
            }
        }

        /// <summary>
        /// The maximum value of the slider, if <see cref="UsingSlider"/> is true.
        /// The value returned here is always the appropriate value for the UI
        /// (i.e percentages are value * 100)
        /// </summary>
        public double MaximumSliderValue
        {
            get => _currentMaximumValue;
            set
            {
                _desiredMaximumValue = value;

                var adjustedValue = _desiredMaximumValue;
                adjustedValue = EnsureIntegerIfRequired(adjustedValue);
                adjustedValue = ConvertForNumberFormat(adjustedValue);
                adjustedValue = RestrictForDoubleField(adjustedValue, false);

                if (SetProperty(ref _currentMaximumValue, adjustedValue))
                {
                    _longestStringForLabel = null;
                }
            }
        }

        /// <summary>
        /// The quantization step of the slider, if <see cref="UsingSlider"/> is true.
        /// The value returned here is always the appropriate value for the UI
        /// (i.e percentages are value * 100)
        /// </summary>
        public double? SliderQuantizationStep
        {
            get => _currentQuantizationStep;
            set
            {
                _desiredQuantizationStep = value;

                // Only a non-null step is scaled for percentages. A null step is passed on to
                // CalculateQuantizationStep, which turns it into 1 for integer fields.
                var adjustedStep = _desiredQuantizationStep;
                if (adjustedStep != null)
                {
                    adjustedStep = ConvertForNumberFormat(adjustedStep.Value);
                }

                adjustedStep = CalculateQuantizationStep(adjustedStep);

                if (SetProperty(ref _currentQuantizationStep, adjustedStep))
                {
                    _longestStringForLabel = null;
                }
            }
        }

        /// <summary>
        /// Specifies the edit modes that are available for the slider's label.
        /// </summary>
        public SliderLabelEditModes SliderLabelEditMode { get; set; }

        /// <summary>
        /// Gets the value of the slider.
        /// </summary>
        public double SliderValue => Convert.ToDouble(Value);

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        protected SliderCapableEntryField()
        {
            // The field listens to its own property changes so the derived slider values follow
            // format changes.
            PropertyChanged += OnPropertyChanged;
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // A percentage format changes the scaling of the min, max and step, so all three
                // are rebuilt from their desired values.
                case "NumberFormat":
                    RecalculateMinAndMax();
                    RecalculateQuantizationStep();
                    _longestStringForLabel = null;
                    break;

                // Decimal places only change the lower bound of the step, not the min or max.
                case "DecimalPlaces":
                    RecalculateQuantizationStep();
                    _longestStringForLabel = null;
                    break;

                // Turning off signing clamps negative min and max values to 0 for DoubleFields.
                case "IsSigned":
                    RecalculateMinAndMax();
                    _longestStringForLabel = null;
                    break;

                case "StringFormat":
                    _longestStringForLabel = null;
                    break;
            }
        }

        /// <summary>
        /// Recalculates the max and min values.
        /// </summary>
        private void RecalculateMinAndMax()
        {
            // Reassigning through the setters reruns the whole adjustment chain on the stored
            // desired values.
            MinimumSliderValue = _desiredMinimumValue;
            MaximumSliderValue = _desiredMaximumValue;
        }

        /// <summary>
        /// Recalculates the quantization step.
        /// </summary>
        private void RecalculateQuantizationStep()
        {
            SliderQuantizationStep = _desiredQuantizationStep;
        }

        /// <summary>
        /// Converts this Field into a SliderField.
        /// </summary>
        /// <param name="minimumValue">The minimum allowable value of the value.</param>
        /// <param name="maximumValue">The maximum allowable value of the value.</param>
        /// <param name="quantizationStep">The size of the segments.</param>
        public void ConvertToSlider(double minimumValue, double maximumValue, double? quantizationStep = null)
        {
            // UsingSlider and FieldType are set before the range is assigned, so consumers see the
            // field as a slider before its limits change.
            UsingSlider = true;
            FieldType = "SliderField";
            MinimumSliderValue = minimumValue;
            MaximumSliderValue = maximumValue;
            SliderQuantizationStep = quantizationStep;
        }

        /// <summary>
        /// Quantizes the specified value according to the current settings of <see cref="MinimumSliderValue"/> and <see cref="SliderQuantizationStep"/>.
        /// </summary>
        /// <param name="value">The value to quantize.</param>
        /// <returns>Always the same value if <see cref="SliderQuantizationStep"/> is null; otherwise, the quantized value.</returns>
        public double Quantize(double value)
        {
            if (SliderQuantizationStep == null)
            {
                return value;
            }

            // Snaps to the nearest multiple of the step counted from the minimum, with midpoints
            // rounding away from zero. With min 0 and step 5, an input of 12.5 becomes 15 and 12
            // becomes 10. The result is not clamped to the max.
            return (Math.Round((value - MinimumSliderValue) / SliderQuantizationStep.Value, MidpointRounding.AwayFromZero) * SliderQuantizationStep.Value) + MinimumSliderValue;
        }

        private double? CalculateQuantizationStep(double? stepValue)
        {
            // Rules:
            // IntFields and LongFields always get step values of at least 1
            // Fixed format DoubleFields get step values of at least power(10, -DecimalPlaces)

            if (this is IntField || this is LongField)
            {
                // For integer fields a missing step, or one below 1, becomes 1. A step of 2.5
                // rounds to 3 and a step of 0.4 becomes 1.
                if (stepValue.HasValue)
                {
                    stepValue = EnsureIntegerIfRequired(stepValue.Value);
                }

                if (!stepValue.HasValue || stepValue < 1.0)
                {
                    stepValue = 1;
                }

                return stepValue;
            }

            // For a fixed-format double field the step is at least one unit of the last decimal
            // place. With 2 decimal places the smallest step is 0.01.
            if (stepValue.HasValue && DoubleField != null && DoubleField.NumberFormat == NumberFormat.Unformatted && DoubleField.DecimalPlaces.HasValue)
            {
                if (DoubleField.DecimalPlaces.Value >= 0)
                {
                    var otherValue = Math.Pow(10.0, -DoubleField.DecimalPlaces.Value);
                    if (stepValue < otherValue)
                    {
                        return otherValue;
                    }
                }
            }

            // For other fields, a zero or negative step is treated as no quantization.
            if (stepValue != null && stepValue.Value > 0.0)
            {
                return stepValue;
            }

            return null;
        }

        private double ConvertForNumberFormat(double value)
        {
            if (DoubleField?.NumberFormat == NumberFormat.Percentage)
            {
                value *= 100.0;
            }

            return value;
        }

        private double EnsureIntegerIfRequired(double input)
        {
            // Round to the nearest integer
            return this is IntField || this is LongField ? Math.Round(input, MidpointRounding.AwayFromZero) : input;
        }

        private double RestrictForDoubleField(double value, bool isMinimum)
        {
            // min/max shouldn't really exceed the range which can be represented by a double
            // but it's hard to put in accurate restrictions here since it depends on decimal places.
            // Just make sure we don't go to infinity.

            if (DoubleField != null)
            {
                // For an unsigned double field, a negative limit is raised to 0.
                if (!DoubleField.IsSigned && value < 0.0)
                {
                    // Don't allow negative values
                    return 0.0;
                }

                // The limits are capped at plus or minus 1e30 so that they, and the arithmetic
                // done with them, never reach infinity.
                var limitValue = 1e30;

                if (isMinimum && value < -limitValue)
                {
                    return -limitValue;
                }
                else if (!isMinimum && value > limitValue)
                {
                    return limitValue;
                }
            }

            return value;
        }

        public string FormatSliderValue(double value)
        {
            return FormatValue(ConvertSliderValueForField(value));
        }

        public object ConvertSliderValueForField(double value)
        {
            switch (this)
            {
                case IntField _:
                    // Out-of-range slider values saturate at the type's limits instead of
                    // overflowing the cast. In range, the cast truncates toward zero, so 2.9
                    // becomes 2 and -2.9 becomes -2.
                    if (value >= int.MaxValue)
                    {
                        return int.MaxValue;
                    }
                    else if (value <= int.MinValue)
                    {
                        return int.MinValue;
                    }
                    else
                    {
                        return (int)value;
                    }

                case LongField _:
                    if (value >= long.MaxValue)
                    {
                        return long.MaxValue;
                    }
                    else if (value <= long.MinValue)
                    {
                        return long.MinValue;
                    }
                    else
                    {
                        return (long)value;
                    }

                // Any other field type keeps the double value unchanged.
                default:
                    return value;
            }
        }

        /// <summary>
        /// Gets the longest string that can be used for the label to prevent jumpiness in the UI.
        /// </summary>
        public string LongestStringForLabel
        {
            get
            {
                if (_longestStringForLabel == null)
                {
                    // Check all four values to find the longest string
                    _longestStringForLabel = FormatSliderValue(MinimumSliderValue);
                    var s = FormatSliderValue(MaximumSliderValue);
                    if (s.Length > _longestStringForLabel.Length)
                    {
                        _longestStringForLabel = s;
                    }

                    if (SliderQuantizationStep != null)
                    {
                        s = FormatSliderValue(MinimumSliderValue + SliderQuantizationStep.Value);
                        if (s.Length > _longestStringForLabel.Length)
                        {
                            _longestStringForLabel = s;
                        }

                        s = FormatSliderValue(MaximumSliderValue - SliderQuantizationStep.Value);
                        if (s.Length > _longestStringForLabel.Length)
                        {
                            _longestStringForLabel = s;
                        }
                    }

                    // Replace all numbers with the widest character "8"
                    _longestStringForLabel = Regex.Replace(_longestStringForLabel, "\\d", "8", RegexOptions.None, TimeSpan.FromSeconds(10));
                }

                return _longestStringForLabel;
            }
        }

        /// <summary>
        /// Specifies the edit modes.
        /// </summary>
        public enum SliderLabelEditModes
        {
            /// <summary>
            /// Indicates that the slider cannot be edited.
            /// </summary>
            Strict = 0,

            /// <summary>
            /// Indicates that the slider can be edited while the slider does not have focus.
            /// </summary>
            Lenient = 1,
        }
    }
}
