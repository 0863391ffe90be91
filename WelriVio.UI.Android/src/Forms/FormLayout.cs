/*
 * Lays out the visible fields of a Form as FieldControl children, choosing between two strategies
 * on each measure and layout pass. When any field has a nonzero Row or Column, controls go into a
 * grid of rows built by UpdateForm, and each row splits the width evenly. Otherwise the nested
 * Arranger flows the controls in form order. The Form setter subscribes to the form's layout and
 * focus events, and UpdateForm keeps the _controls map and the row lists in step with the form's
 * fields. DisposeWeakEvents and Dispose both detach from the form.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidX.Core.View;
using WelriVio.UI.Fields;
using WelriVio.UI.Helpers;
using WelriVio.Utility;

namespace WelriVio.UI.Forms
{
    /// <summary>
    /// Specialized layout for mobile forms. Calculates layout for child control using its FieldArranger.
    /// </summary>
    public class FormLayout : ViewGroup
    {
        #region Consts

        /// <summary>
        /// Horizontal and Vertical spacing between fields.
        /// </summary>
        private const int FieldPadding = 8;

        #endregion Consts

        #region Fields

        /// <summary>
        /// The current form; it is set only through the Form property, which also moves the event
        /// subscriptions, and is cleared by DisposeWeakEvents and Dispose.
        /// </summary>
        private WelriVio.UI.Forms.Form _form;

        /// <summary>
        /// Holds one control per visible field of the current form, keyed by the field; UpdateForm
        /// adds and removes entries, and Dispose sets it to null.
        /// </summary>
        private Dictionary<Field, FieldControl> _controls = new Dictionary<Field, FieldControl>();

        /// <summary>
        /// Rows for grid mode, rebuilt by UpdateForm; each inner list is one row in left-to-right
        /// order and holds at least one control.
        /// </summary>
        private List<List<FieldControl>> _orderedControls;

        /// <summary>
        /// Arranges the controls when no field has a set Row or Column.
        /// </summary>
        private readonly Arranger _arranger;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Form
        /// </summary>
        public WelriVio.UI.Forms.Form Form
        {
            get { return _form; }
            set
            {
                // Assigning the same form again does nothing, so no duplicate subscriptions are
                // made.
                if (_form != value)
                {
                    // Unsubscribes from the previous form before switching, so its events no
                    // longer reach this layout.
                    if (_form != null)
                    {
                        WeakEventManager.RemoveHandler<Form, EventArgs>(_form, "LayoutChanged", Form_LayoutChanged);
                        WeakEventManager.RemoveHandler<Form, Form.FieldFocusRequestEventArgs>(_form, "FieldFocusRequested", Form_FieldFocusRequested);
                    }
                    _form = value;
                    if (_form != null)
                    {
                        WeakEventManager.AddHandler<Form, Form.FieldFocusRequestEventArgs>(_form, "FieldFocusRequested", Form_FieldFocusRequested);
                        WeakEventManager.AddHandler<Form, EventArgs>(_form, "LayoutChanged", Form_LayoutChanged);
                    }
                    // Also runs for a null form, which removes and disposes every existing
                    // control.
                    UpdateForm();
                }
            }
        }
        #endregion Properties
        #region Constructors

        /// <summary>
        /// All three constructors create the Arranger, which converts its preferred column width to
        /// pixels for this context.
        /// </summary>
        public FormLayout(Context context)
            : base(context)
        {
            _arranger = new Arranger(context);
        }

        public FormLayout(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            _arranger = new Arranger(context);
        }

        public FormLayout(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
            _arranger = new Arranger(context);
        }

        #endregion Constructors

        #region Event Handlers

        private void Form_FieldFocusRequested(object sender, Form.FieldFocusRequestEventArgs e)
        {
            // Only fields that have a control can take focus, so requests for hidden fields or for
            // fields not in this form are ignored.
            if (_controls != null && e.FieldToFocusOn != null)
            {
                FieldControl c;
                if (_controls.TryGetValue(e.FieldToFocusOn, out c))
                {
                    c.RequestFocus();
                }
            }
        }

        private void Form_LayoutChanged(object sender, EventArgs e)
        {
            // Any layout change on the form re-syncs the controls and rebuilds the rows.
            UpdateForm();
        }

        #endregion Event Handlers

        #region Public Methods

        /// <summary>
        /// Updates the form views on screen.
        /// </summary>
        private void UpdateForm()
        {
            // With no form, every control is detached from its field, removed from the view and
            // disposed.
            if (_form == null)
            {
                foreach (var c in _controls.Values)
                {
                    c.Field = null;
                    RemoveView(c);
                    c.Dispose();
                }
                _controls.Clear();
                _orderedControls.Clear();
                return;
            }
            foreach (var x in _form.Fields)
            {
                // Controls are created only for visible fields not already shown; existing entries
                // are kept, so a field keeps the same control across updates.
                if (x.IsVisible && !_controls.ContainsKey(x))
                {
                    // create a new control
                    FieldControl control = new FieldControl(Context);
                    control.Field = x;
                    _controls[x] = control;
                    AddView(control);
                }
            }
            // Takes a snapshot with ToArray before removing, since a Dictionary cannot be changed
            // while it is being enumerated; this drops controls whose field became hidden or left
            // the form.
            foreach (var kvp in _controls.Where(x => !x.Key.IsVisible || !_form.Fields.Contains(x.Key)).ToArray())
            {
                // dispose old controls
                _controls.Remove(kvp.Key);
                // The control's Field is cleared before the control is removed and disposed, as in
                // the null-form case.
                kvp.Value.Field = null;
                RemoveView(kvp.Value);
                kvp.Value.Dispose();
            }

            // rebuild ordered list of controls
            List<List<FieldControl>> orderedControls = new List<List<FieldControl>>();
            // Controls with Row >= 0 are grouped by row, and the rows are sorted ascending. Within
            // a row, controls with a negative Column come first (false sorts before true), then
            // the rest by Column. Example: columns 2, -1, 0 in one row give the order -1, 0, 2.
            foreach (var g in _controls.Values.Where(x => x.Field.Row >= 0).GroupBy(x => x.Field.Row).OrderBy(x => x.Key))
            {
                var list = new List<FieldControl>();
                foreach (var x in g.OrderBy(x => x.Field.Column >= 0).ThenBy(x => x.Field.Column))
                {
                    list.Add(x);
                }
                orderedControls.Add(list);
            }
            // Each control with a negative Row gets a row of its own, after all numbered rows, in
            // the order _controls enumerates them.
            foreach (var x in _controls.Values.Where(x => x.Field.Row < 0))
            {
                orderedControls.Add(new List<FieldControl>() { x});
            }
            _orderedControls = orderedControls;
            Invalidate();
        }

        #endregion Public Methods

        #region Layout

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // Grid mode is used when any control's field has a nonzero Row or Column; when every
            // field sits at row 0, column 0 the Arranger path runs. Example: a single field at Row
            // 1 switches the whole form to grid mode.
            if (_controls.Values.Any(x => x.Field != null && (x.Field.Row != 0 || x.Field.Column != 0)))
            {// we've got some controls at particular position

                int totalHeight = 0;
                int childState = 0;

                int availableWidth = MeasureSpec.GetSize(widthMeasureSpec);
                if (_orderedControls != null)
                {
                    foreach (var list in _orderedControls)
                    {
                        int rowHeight = 0;
                        // Each row splits the width into equal columns after subtracting the
                        // padding between them. Example: a width of 300 with 3 controls gives (300
                        // - 2*8)/3 = 94. list.Count is never zero because each row holds at least
                        // one control.
                        int columnWidth = (availableWidth - (list.Count - 1) * FieldPadding) / list.Count;
                        foreach (var x in list)
                        {
                            // Children are measured at no more than the column width, using the
                            // parent's height spec; the row takes the height of its tallest child.
                            x.Measure(MeasureSpec.MakeMeasureSpec(columnWidth, MeasureSpecMode.AtMost), heightMeasureSpec);

                            if (x.MeasuredHeight > rowHeight)
                            {
                                rowHeight = x.MeasuredHeight;
                            }
                            childState = CombineMeasuredStates(childState, x.MeasuredState);
                        }
                        // Padding is added after every row, including the last.
                        totalHeight += rowHeight + FieldPadding;
                    }

                }

                int resolvedWidth = ResolveSizeAndState(widthMeasureSpec, widthMeasureSpec, childState);
                // Shifting childState by 16 puts the height bits where ResolveSizeAndState expects
                // the height state (Android's MEASURED_HEIGHT_STATE_SHIFT).
                totalHeight = ResolveSizeAndState(totalHeight, heightMeasureSpec, childState << 16);
                SetMeasuredDimension(resolvedWidth, totalHeight);
            }
            else if (this.Form != null)
            {
                // Tells the arranger to mirror its placement when the view is laid out
                // right-to-left.
                _arranger.RightToLeft = ViewCompat.GetLayoutDirection(this) == ViewCompat.LayoutDirectionRtl;
                // Children follow Form.Fields order; fields without a control, such as hidden
                // ones, map to null and are dropped.
                _arranger.Children = this.Form.Fields.Select(x =>
                {
                    FieldControl field = null;
                    _controls.TryGetValue(x, out field);
                    return field;
                }).Where(x => x != null).ToArray();
                _arranger.VerticalPadding = FieldPadding;
                _arranger.HorizontalPadding = FieldPadding;

                int availableWidth = MeasureSpec.GetSize(widthMeasureSpec);
                // Only the measured height is used; the width is resolved from the spec.
                _arranger.Measure(availableWidth, out int measuredWidth, out int measuredHeight);

                int childState = 0;
                int resolvedWidth = ResolveSizeAndState(widthMeasureSpec, widthMeasureSpec, childState);
                int totalHeight = ResolveSizeAndState(measuredHeight, heightMeasureSpec, childState << 16);
                SetMeasuredDimension(resolvedWidth, totalHeight);
            }
            else
            {
                // With no form, the view takes the width from its spec and a height of zero,
                // unless the height spec forces a size.
                SetMeasuredDimension(ResolveSizeAndState(widthMeasureSpec, widthMeasureSpec, 0), ResolveSizeAndState(0, heightMeasureSpec, 0));
            }
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            // Same test as in OnMeasure, so layout uses the same strategy as measuring.
            if (_controls.Values.Any(x => x.Field != null && (x.Field.Row != 0 || x.Field.Column != 0)))
            {// we an use some other technique for controls with properly set position.

                int left = PaddingLeft;
                int top = PaddingTop;
                // Column widths are computed again from the measured width minus the horizontal
                // padding.
                int clientWidth = MeasuredWidth - PaddingRight - left;
                int clientY = top;
                if (_orderedControls != null)
                {
                    foreach (var list in _orderedControls)
                    {
                        int columnWidth = (clientWidth - (list.Count - 1) * FieldPadding) / list.Count;
                        // Clamps to zero when the padding between many columns exceeds the client
                        // width, since an exact spec cannot be negative.
                        if (columnWidth < 0)
                            columnWidth = 0;

                        // The row height is the tallest child height recorded during OnMeasure.
                        int rowHeight = 0;
                        foreach (var x in list)
                        {
                            if (x.MeasuredHeight > rowHeight)
                            {
                                rowHeight = x.MeasuredHeight;
                            }
                        }

                        for (int i = 0; i < list.Count; i++)
                        {
                            var child = list[i];
                            // Re-measuring with exact specs makes every child in the row fill its
                            // column and the full row height.
                            child.Measure(MeasureSpec.MakeMeasureSpec(columnWidth, MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec(rowHeight, MeasureSpecMode.Exactly));

                            // Example: with columnWidth 94 and i = 2, childX is left + 188 + 16.
                            int childX = left + i * columnWidth + i * FieldPadding;
                            child.Layout(childX, clientY, childX + columnWidth, clientY + rowHeight);
                        }
                        // Rows stack downward, separated by FieldPadding.
                        clientY += rowHeight + FieldPadding;
                    }

                }
            }
            else if (this.Form != null)
            {
                // The arranger places each child through PositionItem, using the width of the
                // layout bounds.
                int width = r - l;
                _arranger.Arrange(width);
            }
        }
        #endregion Layout

        /// <summary>
        /// Disposes weak event handlers in this control.
        /// Used by dialog controls that final parent of this control is different than its direct parent at Detach stage.
        /// </summary>
        public void DisposeWeakEvents()
        {
            // Unlike setting Form to null, this leaves the child controls in place and does not
            // call UpdateForm.
            if (_form != null)
            {
                WeakEventManager.RemoveHandler<Form, EventArgs>(_form, "LayoutChanged", Form_LayoutChanged);
                WeakEventManager.RemoveHandler<Form, Form.FieldFocusRequestEventArgs>(_form, "FieldFocusRequested", Form_FieldFocusRequested);
                _form = null; // stop listening to changes to current form
            }
        }

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            // Event handlers are removed whether or not disposing is true.
            if (_form != null)
            {
                WeakEventManager.RemoveHandler<Form, EventArgs>(_form, "LayoutChanged", Form_LayoutChanged);
                WeakEventManager.RemoveHandler<Form, Form.FieldFocusRequestEventArgs>(_form, "FieldFocusRequested", Form_FieldFocusRequested);
                _form = null; // stop listening to changes to current form
            }
            if (disposing)
            {
                if (_controls != null)
                {
                    foreach (var x in _controls.Values)
                    {
                        // Children are disposed here but not removed from the view group.
                        x.Dispose(); // manually dispose all the child controls
                    }
                    _controls = null;
                    _orderedControls = null;
                }
            }

            base.Dispose(disposing);
        }

        #endregion Dispose

        #region Arranger class

        sealed class Arranger : FieldArranger<FieldControl>
        {
            public Arranger(Context context)
            {
                // Converts the base PreferedColumnWidth, read as dp, into pixels for this display.
                PreferedColumnWidth = (int)DisplayHelper.ConvertDpToPixel(PreferedColumnWidth, context);
            }
            protected override Controls.SizeHint GetItemSizeHint(FieldControl item)
            {
                // The size hint comes from the control's field.
                return item.Field.SizeHint;
            }

            protected override ItemSize MeasureItem(FieldControl item, int availableWidth)
            {
                // A height spec of 0 is UNSPECIFIED with size 0, so the item chooses its own
                // height within the width limit.
                item.Measure(MeasureSpec.MakeMeasureSpec(availableWidth, MeasureSpecMode.AtMost), 0);
                return new ItemSize(item.MeasuredWidth, item.MeasuredHeight);
            }

            protected override void PositionItem(FieldControl item, int x, int y, int width, int height)
            {
                // Exact specs force the item into the slot the arranger assigned before it is
                // placed.
                item.Measure(MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec(height, MeasureSpecMode.Exactly));
                item.Layout(x, y, x + width, y + height);
            }
        }

        #endregion Arranger class
    }
}
