/*
 * An editable numeric label attached to a slider-capable entry field. It shows the field's
 * formatted slider value, and when it gains focus it switches to editing and checks every change
 * the user types. InitializeValueLabel picks an entry handler and keyboard input type from the
 * field's concrete type. Focus changes and the keyboard's Done key route to StartEdit and
 * TextField_EndEdit, which attach and detach the text listeners and show or hide the soft
 * keyboard. Each edit is parsed by TryParseText, and text that fails, or in strict mode falls
 * outside the slider range, is put back to the last accepted text through ResetText.
 */
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using System;
using System.Globalization;
using System.Linq;
using WelriVio.UI.Helpers;

namespace WelriVio.UI.Fields
{
    /// <summary>
    /// A clone of the SliderValueLabel that will handle the entry of non integer values
    /// </summary>
    internal class SliderFieldValueLabel : AppCompatEditText
    {
        /// <summary>
        /// Raised at the start of TextField_EndEdit, before the text listeners are detached and
        /// focus is cleared.
        /// </summary>
        public event EventHandler EditEnded;

        private SliderCapableEntryField _field;
        /// <summary>
        /// Stays null for fields that are not IntField, LongField or DoubleField, in which case
        /// StartEdit keeps the text already shown.
        /// </summary>
        private EntryFieldHandler _entryFieldHandler;

        /// <summary>
        /// Last text that passed validation; it becomes the text again whenever a new edit is
        /// rejected.
        /// </summary>
        private string _lastValue;
        /// <summary>
        /// True only while ResetText assigns text, so TextField_AfterValueChanged ignores that
        /// programmatic change.
        /// </summary>
        private bool _resettingText;
        /// <summary>
        /// Computed on the first read of RequiredSize and raised whenever wider text is measured;
        /// it is never lowered.
        /// </summary>
        private int? _minWidth = null;
        /// <summary>
        /// Set by StyleAccordingToPosition; it is separate from IsShowingBelow, which is what the
        /// Value setter reads.
        /// </summary>
        private bool _showingUnderneathSlider = false;

        /// <summary>
        /// Whether or not the control is showing underneath the slider bar
        /// </summary>
        public bool IsShowingBelow { get; set; }

        /// <summary>
        /// Whether or not the control has started editing
        /// </summary>
        public bool IsEditing { get; set; }

        /// <summary>
        /// Sets the new value of the label, formatting it as it requires
        /// </summary>
        /// <returns>The current value according to the label</returns>
        public double Value
        {
            get
            {
                // When the text cannot be turned into a value, the getter falls back to the
                // field's SliderValue.
                TryParseText(out var existingValue);

                if(existingValue.HasValue)
                    return existingValue.Value;

                return _field.SliderValue;
            }

            set
            {
                // While focused, the user's typed text is left untouched and only the gravity is
                // updated.
                if (!IsFocused)
                    Text = _field.FormatSliderValue(value);

                Gravity = IsShowingBelow ? GravityFlags.Left : GravityFlags.Center;
            }
        }

        /// <summary>
        /// Gets the size to legibly fit the text being shown in the field
        /// </summary>
        public Size RequiredSize
        {
            get 
            {
                if(!_minWidth.HasValue)
                {
                    // We want to use our longest representable string, so temporarily force it to that
                    // just to calculate our needed size
                    String oldText = Text;
                    // The text is swapped to the field's longest string only long enough to
                    // measure it, then restored.
                    Text = _field.LongestStringForLabel;
                    Rect measuredTextSize = new Rect();
                    Paint.GetTextBounds(Text, 0, Text.Length, measuredTextSize);
                    // Width is the text bounds plus 20dp of room; for example 100px of text at a
                    // 2x density gives 140px.
                    _minWidth = measuredTextSize.Width() + (int)DisplayHelper.ConvertDpToPixel(20, Context);
                    Text = oldText;
                }

                Rect textSize = new Rect();
                Paint.GetTextBounds(Text, 0, Text.Length, textSize);
                Size size = new Size(textSize.Width() + (int)DisplayHelper.ConvertDpToPixel(20, Context), MeasuredHeight);
                // With a minimum of 140 and current text needing 130, the width is raised to 140;
                // text needing 160 is returned as 160 and becomes the new minimum.
                if (size.Width < _minWidth.Value)
                {
                    size.Width = _minWidth.Value;
                }
                else if(size.Width > _minWidth.Value)
                {
                    _minWidth = size.Width;
                }
                return size;
            }
        }

        /// <summary>
        /// Parses the current text
        /// </summary>
        /// <param name="value">The value parsed from the text</param>
        /// <returns>Whether or not the string could be successfully parsed, if so the value is in the value parameter</returns>
        private bool TryParseText(out double? value)
        {
            // The parser is chosen by concrete field type: DoubleField applies its decimal places
            // and sign setting, while int and long accept negatives only when the slider minimum
            // is below zero.
            DoubleField doubleField = _field as DoubleField;
            if (doubleField != null)
            {
                return DoubleField.TryParseInput(Text, doubleField.DecimalPlaces, doubleField.IsSigned, out value);
            }
            else if(_field is IntField)
            {
                bool wasSuccessful = IntHandler.TryParseText(Text, _field.MinimumSliderValue < 0, out int? convertedValue);
                // Converts the nullable result to a nullable double while keeping null as null.
                value = convertedValue == null ? null : (double?)convertedValue;
                return wasSuccessful;
            }
            else if (_field is LongField)
            {
                bool wasSuccessful = LongHandler.TryParseText(Text, _field.MinimumSliderValue < 0, out long? convertedValue);
                value = convertedValue == null ? null : (double?)convertedValue;
                return wasSuccessful;
            }
            else
            {
                bool wasSuccessful = double.TryParse(Text, out double newValue);
                value = newValue;
                return wasSuccessful;
            }
        }

        public SliderFieldValueLabel(Context context, SliderCapableEntryField field) : base(context)
        {
            InitializeValueLabel(context, field);
        }

        public SliderFieldValueLabel(Context context, SliderCapableEntryField field, IAttributeSet attrs) : base(context, attrs)
        {
            InitializeValueLabel(context, field);
        }

        public SliderFieldValueLabel(Context context, SliderCapableEntryField field, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            InitializeValueLabel(context, field);
        }

        protected override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();
            // Removes the listeners attached in InitializeValueLabel and StartEdit once the view
            // leaves the window.
            EditorAction -= HandleEditorAction;
            FocusChange -= Focus_Changed;
            TextChanged -= TextField_ValueChanged;
        }

        private void InitializeValueLabel(Context context, SliderCapableEntryField field)
        {
            _field = field;

            // Every field gets a signed numeric keyboard; only DoubleField also adds the decimal
            // flag.
            InputTypes inputTypes = InputTypes.ClassNumber | InputTypes.NumberFlagSigned; //A numeric field that allows negatives

            if(_field is IntField)
            {
                _entryFieldHandler = new IntHandler(context, _field);
            }
            else if(_field is LongField)
            {
                _entryFieldHandler = new LongHandler(context, _field);
            }
            
            if(_field is DoubleField)
            {
                _entryFieldHandler = new DoubleFieldHandler(context, _field);
                inputTypes |= InputTypes.NumberFlagDecimal;
            }

            // 18sp text with 5dp horizontal and 2dp vertical padding, converted to pixels for the
            // current display.
            SetTextSize(ComplexUnitType.Sp, 18);
            int padding = (int)DisplayHelper.ConvertDpToPixel(5, Context);
            int verticalPadding = (int)DisplayHelper.ConvertDpToPixel(2, Context);
            SetPadding(padding, verticalPadding, padding, verticalPadding);

            SetRawInputType(inputTypes);
            // The Done action key raises EditorAction with ImeAction.Done, which
            // HandleEditorAction turns into the end of the edit.
            ImeOptions = ImeAction.Done;
            EditorAction += HandleEditorAction;
            FocusChange += Focus_Changed;
        }

        private void Focus_Changed(object sender, FocusChangeEventArgs e)
        {
            // Gaining focus while enabled starts an edit, and losing focus ends it.
            if (Enabled && IsFocused)
            {
                StartEdit();
            }
            else if(!HasFocus)
            {
                TextField_EndEdit();
            }
        }

        private void HandleEditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            if (e.ActionId == ImeAction.Done)
            {
                TextField_EndEdit();
            }
        }

        /// <summary>
        /// As setting <see cref="TextView.Text"/> automatically moves the selection index this wraps it to make sure it always stays at the end
        /// (As well as ensuring that some events are not triggered)
        /// </summary>
        /// <param name="value"></param>
        private void ResetText(string value)
        {
            // The flag is set around the assignment so the validation handler skips it, and the
            // cursor is then moved to the end of the text.
            _resettingText = true;
            Text = value;
            SetSelection(Text.Length);
            _resettingText = false;
        }

        #region Theme Style
        /// <summary>
        /// Below the slider the text is black, or gray when disabled, and left aligned. Over the
        /// slider it is white and centered, with a gray background when disabled. A focused label
        /// always switches to black text on the edit background.
        /// </summary>
        public void StyleAccordingToPosition(bool showUnderneath)
        {
            _showingUnderneathSlider = showUnderneath;

            if (_showingUnderneathSlider)
            {
                SetTextColor(this.Enabled ? Color.Black : Color.Gray);
                Gravity = GravityFlags.Left;
            }
            else
            {
                SetTextColor(Color.White);
                Gravity = GravityFlags.Center;
                if(!this.Enabled)
                    SetBackgroundColor(new Color(ContextCompat.GetColor(Context, Resource.Color.WeltadorGrayMediumDark)));
            }

            if (IsFocused)
            {
                SetTextColor(Color.Black);
                SetBackgroundResource(Resource.Drawable.slider_edittext_background);
            }
        }
        #endregion

        #region Editing
        protected void StartEdit()
        {
            if (_entryFieldHandler != null)
            {
                // The handler's editing text replaces the display text before _lastValue is
                // captured, so the first rejected edit goes back to it.
                Text = _entryFieldHandler.GetTextForTextField(true);
            }

            _lastValue = Text;
            // These listeners are attached only for the length of an edit and are detached in
            // TextField_EndEdit.
            AfterTextChanged += TextField_AfterValueChanged;
            TextChanged += TextField_ValueChanged;
            RequestFocus();
            RequestFocusFromTouch();
            ((InputMethodManager)Context.GetSystemService(Context.InputMethodService)).ShowSoftInput(this, ShowFlags.Implicit);
        }

        private void TextField_ValueChanged(object sender, EventArgs e)
        {
            // IsEditing follows focus on each text change, and validation in
            // TextField_AfterValueChanged runs only while it is true.
            if (HasFocus)
            {
                IsEditing = true;
            }
            else
            {
                IsEditing = false;
            }
        }

        private void TextField_AfterValueChanged(object sender, EventArgs e)
        {
            // Skips programmatic resets and any change made before the user starts typing.
            if (!IsEditing || _resettingText) return;

            if (!TryParseText(out var newValue))
            {
                DoubleField doubleField = _field as DoubleField;

                if (doubleField != null)
                {
                    NumberFormatInfo numberFormat = CultureInfo.CurrentCulture.NumberFormat;

                    // A lone decimal separator, such as "." under en-US, is kept as the start of a
                    // number when decimals are allowed (DecimalPlaces null or above zero).
                    if ((doubleField.DecimalPlaces == null || doubleField.DecimalPlaces.Value > 0) && Text == numberFormat.NumberDecimalSeparator)
                    {
                        _lastValue = Text;
                        return;
                    }
                }

                // For example, with last text "12", typing "12a" fails to parse and the text goes
                // back to "12" with the cursor at the end.
                ResetText(_lastValue);
                return;
            }

            // If this is the slider itself controlling the  label, we check to make sure that it
            // doesn't go beyond the slider
            if (_field.SliderLabelEditMode == SliderCapableEntryField.SliderLabelEditModes.Strict && newValue.HasValue)
            {
                // In strict mode, with a slider range of 0 to 100, typing "150" brings back the
                // previous text; other modes accept it.
                if (newValue.Value < _field.MinimumSliderValue || newValue.Value > _field.MaximumSliderValue)
                {
                    ResetText(_lastValue);
                    return;
                }
            }

            // The accepted text becomes the new point that rejected edits return to.
            _lastValue = Text;
        }

        private void TextField_EndEdit()
        {
            // Subscribers are notified while the edited text is still in place and before the
            // listeners are removed.
            EditEnded?.Invoke(this, EventArgs.Empty);

            AfterTextChanged -= TextField_AfterValueChanged;
            TextChanged -= TextField_ValueChanged;
            ((InputMethodManager)Context.GetSystemService(Context.InputMethodService)).HideSoftInputFromWindow(WindowToken, 0);
            ClearFocus();
        }

        internal void EndEditing()
        {
            // Only clears focus; the focus-change handler then does the work of ending the edit.
            if(IsFocused)
            {
                ClearFocus();
            }
        }
        #endregion
    }

    /// <summary>
    /// Data about what value the slider was changed to
    /// </summary>
    class SliderValueChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The current value of the slider
        /// </summary>
        public double NewValue { get; set; }

        public SliderValueChangedEventArgs(double newValue) : base()
        {
            this.NewValue = newValue;
        }
    }

    /// <summary>
    /// Mutable width and height pair in pixels, returned by RequiredSize so the width can be raised
    /// to the minimum.
    /// </summary>
    internal class Size
    {

        public Size(int width, int height)
        {
            this.Height = height;
            this.Width = width;
        }

        public int Height { get; set; }
        public int Width { get; set; }

    }
}
