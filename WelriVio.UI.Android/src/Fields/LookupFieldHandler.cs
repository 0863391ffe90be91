/*
 * Shows a lookup field as a one-line label when the field has no value, or as a summary panel
 * bound to the value, and swaps the two inside one ContentView. The label shows the field's
 * BackingValue text or a hint, and when the field is editable it carries a magnifier icon and an
 * outlined background. Tapping the label or panel, or giving the label focus, runs the field's
 * command when the field is a CommandField and not read-only. Changes to the read-only flag,
 * required flag, backing value and summary definition each refresh the matching part.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using WelriVio.Localization;
using WelriVio.UI.Controls;
using WelriVio.UI.Helpers;
using WelriVio.UI.Summaries;
using System;
namespace WelriVio.UI.Fields
{
    internal sealed class LookupFieldHandler : FieldTypeHandler
    {
 
        private readonly TextView _label;
        private readonly FrameLayout _labelContainer;
        private readonly SummaryPanel _summaryPanel;
        private readonly Context _context;
        private ContentView _actualView;

        public LookupFieldHandler(Context context, Field field)
            : base(context, field)
        {
            _context = context;

            // The label's style is chosen once, from the read-only flag at construction; later
            // read-only changes adjust background, icon and padding but not this style.
            _label = new TextView(context, null, !field.ActualIsReadOnly ? Resource.Attribute.fieldLookupTextViewStyle : Resource.Attribute.editTextStyle);
            _labelContainer = new FrameLayout(context)
            {
                LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent)
            };
            _label.FocusableInTouchMode = false;
            _labelContainer.AddView(_label);

            _summaryPanel = new SummaryPanel(context, null, Resource.Attribute.fieldLookupSummaryPanelStyle);
            _actualView = new ContentView(context);
            _actualView.SetAutomationIdentifier(AutomationIdentifiers.Field(field));
            SetContentView(_actualView);

            UpdateFieldBackground();
            UpdateFieldPadding();

            // BoldFirstRow is set to false so the panel's first row is not drawn in bold.
            _summaryPanel.BoldFirstRow = false;
            IsClickable = true;
            IsNavigable = !field.ActualIsReadOnly;

            UpdateSummaryDef();
            OnFieldValueChanged();
        }


        private void UpdateFieldBackground()
        {
            if (Field.ActualIsReadOnly)
            {
                _label?.SetCompoundDrawablesRelativeWithIntrinsicBounds(null, null, null, null);
                _label?.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(_label.Context, Android.Resource.Color.Transparent)));
                _summaryPanel?.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(_summaryPanel.Context, Android.Resource.Color.Transparent)));
            }
            else
            {
                // The magnifier is placed as the end drawable only if it loads; otherwise the
                // label keeps the outlined background without an icon.
                if (ImageHelper.TryGetDrawable(out Drawable drawable, _context, Resource.Drawable.ic_magnify_grey))
                {
                    _label?.SetCompoundDrawablesRelativeWithIntrinsicBounds(null, null, drawable, null);
                }
                _label?.SetBackgroundDrawable(ContextCompat.GetDrawable(_label.Context, Resource.Drawable.material_outline_edit_text_selector));

                if (_summaryPanel != null)
                {
                    // The panel's padding is set only in editable mode; a read-only panel keeps
                    // whatever padding it already has.
                    SetSummaryPanelPadding();
                }
            }
        }
        private void UpdateFieldPadding()
        {
            if (_label == null)
            {
                return;
            }
            // Read-only uses tight padding (4 dp top on the container, 4 dp sides on the label);
            // editable uses 4 dp sides and top on the container and 12 dp all round on the label.
            if (Field.IsReadOnly)
            {
                _labelContainer.SetPaddingDp(0, 4, 0, 0);
                _label.SetPaddingDp(4, 0, 4, 0);
            }
            else
            {
                _labelContainer.SetPaddingDp(4, 4, 4, 0);
                _label.SetPaddingDp(12);
            }
        }

        private void SetSummaryPanelPadding()
        {
            int[] attributes = new int[] {
                Android.Resource.Attribute.PaddingLeft,
                Android.Resource.Attribute.PaddingTop,
                Android.Resource.Attribute.PaddingRight,
                Android.Resource.Attribute.PaddingBottom
            };
            // Reads the four paddings from the fieldLookupSummaryPanelStyle theme attribute,
            // falling back to the SummaryPanel style. A missing entry becomes 0 px, and the
            // TypedArray is recycled once the values are read.
            Android.Content.Res.TypedArray styledAttributes = _context.ObtainStyledAttributes(null, attributes, Resource.Attribute.fieldLookupSummaryPanelStyle, Resource.Style.SummaryPanel);
            int paddingLeft = styledAttributes.GetDimensionPixelOffset(0, 0);  // left index is 0
            int paddingTop = styledAttributes.GetDimensionPixelOffset(1, 0);  // index is PaddingTop index = 1
            int paddingRight = styledAttributes.GetDimensionPixelOffset(2, 0);  // index is PaddingRight index = 2
            int paddingBottom = styledAttributes.GetDimensionPixelOffset(3, 0);  // index is PaddingBottom index = 3
            _summaryPanel.SetPadding(paddingLeft, paddingTop, paddingRight, paddingBottom);
            styledAttributes.Recycle();
        }

        public override void OnFieldPropertyChanged(string propertyName)
        {
            base.OnFieldPropertyChanged(propertyName);
            switch (propertyName)
            {
                case nameof(Field.ActualIsReadOnly):

                    UpdateFieldBackground();
                    UpdateFieldPadding();
                    IsNavigable = !Field.ActualIsReadOnly;
                    UpdateLabel();
                    break;

                case nameof(Field.ActualIsRequired):

                    UpdateLabel();
                    break;

                // A backing value change is handled like a value change, so both the label text
                // and the shown view are refreshed.
                case nameof(LookupField.BackingValue):

                    OnFieldValueChanged();
                    break;

                case nameof(LookupField.SummaryDef):

                    UpdateSummaryDef();
                    break;
            }
        }

        public override void OnFieldValueChanged()
        {
            base.OnFieldValueChanged();

            UpdateLabel();

            _summaryPanel.DataContext = Field.Value;

            // A null value shows the label container and a non-null value shows the summary panel;
            // the panel's DataContext is updated either way.
            if (Field.Value == null)
            {
                _actualView.SetContentView(_labelContainer);
            }
            else
            {
                _actualView.SetContentView(_summaryPanel);
            }

            // Background and padding are reapplied after the swap so the view now shown matches
            // the read-only state.
            UpdateFieldBackground();
            UpdateFieldPadding();
        }

        private void UpdateLabel()
        {
            object value = null;
            // Only a LookupField supplies a backing value; any other field type always takes the
            // empty-hint path.
            if (Field is LookupField lookupField)
            {
                value = lookupField.BackingValue;
            }

            _label.SetHintTextColor(PlaceholderTextColor);

            // A null or empty-string value shows a hint. An editable required field gets Required,
            // a read-only field gets None, and any other case gets no hint.
            if (value == null || object.Equals(value, string.Empty))
            {
                if (!Field.ActualIsReadOnly && Field.ActualIsRequired)
                {
                    _label.Hint = Strings.Required;
                }
                else if (Field.ActualIsReadOnly)
                {
                    _label.Hint = Strings.None;
                }
                else
                {
                    _label.Hint = null;
                }

                _label.Text = string.Empty;
            }
            else
            {
                _label.Hint = null;
                // A present value clears the hint and shows its ToString.
                _label.Text = value.ToString();
            }
        }

        private void UpdateSummaryDef()
        {
            if (Field is LookupField lookupField)
            {
                _summaryPanel.SummaryDef = lookupField.SummaryDef;
            }
            else
            {
                // Fields that are not a LookupField give the panel no summary definition.
                _summaryPanel.SummaryDef = null;
            }
        }

        protected override void OnAttachEvents()
        {
            base.OnAttachEvents();

            _label.Click += OnClickView;
            // Focusing the label has the same effect as clicking it.
            _label.FocusChange += OnFocusChange;
            _summaryPanel.Click += OnClickView;
        }

        protected override void OnDetachEvents()
        {
            base.OnDetachEvents();

            _label.Click -= OnClickView;
            _label.FocusChange -= OnFocusChange;
            // The panel's Click is unsubscribed only while its Java handle is non-zero.
            if (_summaryPanel.Handle != IntPtr.Zero)
            {
                _summaryPanel.Click -= OnClickView;
            }
        }

        private void OnFocusChange(object sender, View.FocusChangeEventArgs e)
        {
            View v = (View)sender;
            if (v.HasFocus)
            {
                OnClick();
            }
        }

        private void OnClickView(object sender, EventArgs eventArgs)
        {
            OnClick();
        }

        /// <summary>
        /// The base click runs even for read-only fields; only the command step is skipped for
        /// them.
        /// </summary>
        public override void OnClick()
        {
            base.OnClick();

            if (Field.ActualIsReadOnly)
            {
                return;
            }

            if (Field is CommandField commandField)
            {
                // The command runs only when it exists and CanExecute(null) is true, and focus is
                // cleared before it executes.
                if (commandField.Command != null && commandField.Command.CanExecute(null))
                {
                    ClearFocus();
                    commandField.Command.Execute(null);
                }
            }
        }
    }
}
