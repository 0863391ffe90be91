/*
 * Shows one summary value as a text view, optionally with a caption to its left or above it.
 * Assigning SummaryDefItem wires the view up: a PathObserver is created on the item's binding path
 * with DataContext as its source, and the item's property changes refresh the caption, the line
 * limit and the font weight. The shown text is the observer's value, or the whole DataContext when
 * there is no path, passed through the item's converter. Measure and layout split the given space
 * between caption and text according to the caption location.
 */
using System;
using System.ComponentModel;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Views;
using Android.Widget;
using WelriVio.UI.Controls;
using WelriVio.UI.Observables;

namespace WelriVio.UI.Summaries
{
	internal class SummaryPanelItem : ViewGroup
	{
		/// <summary>
		/// Horizontal gap in pixels between a left caption and the text; measure and layout both
		/// add it to the caption width.
		/// </summary>
		private const int LabelPadding = 10;

		private SummaryDefItem _summaryDefItem;
        private object _dataContext;
        private bool _boldFirstRow;
        /// <summary>
        /// Watches BindingPath on the data context; it is null when the item has no binding path,
        /// in which case the context itself is shown.
        /// </summary>
        private PathObserver _pathObserver;

		private TextView _label;
		/// <summary>
		/// Created in the constructor, whereas _label exists only while a caption is shown.
		/// </summary>
		private TextView _text;

		public SummaryDefItem SummaryDefItem
		{
			get { return _summaryDefItem; }
			set
			{
				if (_summaryDefItem != value)
				{
					var oldValue = _summaryDefItem;
					_summaryDefItem = value;

					OnSummaryDefItemChanged(oldValue, _summaryDefItem);
				}
			}
		}

        public object DataContext
        {
            get { return _dataContext; }
            set
            {
                if (_dataContext != value)
                {
                    object oldValue = _dataContext;
                    _dataContext = value;

                    OnDataContextChanged(oldValue, _dataContext);
                }
            }
        }

		public bool BoldFirstRow
		{
			get { return _boldFirstRow; }
			set
			{
				if (_boldFirstRow != value)
				{
					_boldFirstRow = value;
					UpdateFontWeight();
				}
			}
		}

		public SummaryPanelItem(Context context) : base(context)
		{
			// Uses the base theme and the panel text style attribute so the value picks up the
			// panel's text appearance.
			_text = new TextView(new ContextThemeWrapper(context, Resource.Style.Theme_Weltador_Base), null, Resource.Attribute.summaryPanelTextStyle);
			AddView(_text);
		}

		private void OnSummaryDefItemChanged(SummaryDefItem oldValue, SummaryDefItem newValue)
		{
			// The old observer is detached and disposed first, so a value change on the old path
			// cannot overwrite the new item's text.
			if (_pathObserver != null)
			{
				_pathObserver.ValueChanged -= PathObserver_ValueChanged;
				_pathObserver.Dispose();
				_pathObserver = null;
			}

			if (oldValue != null)
				oldValue.PropertyChanged -= SummaryDefItem_PropertyChanged;

			if (newValue != null)
			{
				if (!string.IsNullOrEmpty(newValue.BindingPath))
				{
					_pathObserver = new PathObserver(newValue.BindingPath);
					_pathObserver.ValueChanged += PathObserver_ValueChanged;
					// Set after the handler is attached, so any value change raised by setting the
					// source reaches UpdateValue.
					_pathObserver.Source = DataContext;
				}

				newValue.PropertyChanged += SummaryDefItem_PropertyChanged;
			}

			// Without an observer nothing else triggers a refresh, so the text is set here; this
			// also blanks the text when the item becomes null.
			if (_pathObserver == null)
				UpdateValue();

			UpdateLabel();
			UpdateMaxLines();
			UpdateFontWeight();
		}

		private void SummaryDefItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
            // Row affects bold, LabelLocation affects the caption and MaxLines affects truncation;
            // other property changes are ignored.
            if (e.PropertyName == nameof(SummaryDefItem.Row))
            {
                UpdateFontWeight();
            }
			else if (e.PropertyName == nameof(SummaryDefItem.LabelLocation))
			{
				UpdateLabel();
			}
			else if (e.PropertyName == nameof(SummaryDefItem.MaxLines))
			{
				UpdateMaxLines();
			}
		}

		private void PathObserver_ValueChanged(object sender, ValueChangedEventArgs e)
		{
			UpdateValue();
		}

		private void UpdateLabel()
		{
			// No item, or LabelLocation.None, removes and disposes the caption view, which
			// OnMeasure and OnLayout treat as having no caption.
			if (_summaryDefItem == null || _summaryDefItem.LabelLocation == LabelLocation.None)
			{
				if (_label != null)
				{
                    RemoveView(_label);
					_label.Dispose();
					_label = null;
				}

				return;
			}

			if (_label == null)
			{
				_label = new TextView(new ContextThemeWrapper(Context, Resource.Style.Theme_Weltador_Base), null, Resource.Attribute.summaryPanelLabelStyle);
				AddView(_label);
			}

			var text = _summaryDefItem.Label;

			// Assigns only when the caption actually differs.
			if (text != _label.Text)
				_label.Text = text;
		}

		private void UpdateValue()
		{
			object value = null;

			if (_summaryDefItem != null)
			{
				// With no binding path, the whole context object is the value.
				value = _pathObserver == null ? DataContext : _pathObserver.Value;

				if (_summaryDefItem != null && _summaryDefItem.Converter != null)
					value = _summaryDefItem.Converter.Convert(value, typeof(string), _summaryDefItem.ConverterParameter, null);
			}

			// A null value, including a null converter result, shows as an empty string.
			var text = value == null ? string.Empty : value.ToString();

			if (text != _text.Text)
				_text.Text = text;
		}

		private void UpdateMaxLines()
		{
			if (_summaryDefItem != null)
			{
				// Zero or negative means no limit and no ellipsis; for example, MaxLines 2 clips
				// the text to two lines and ends the second with an ellipsis.
				if (_summaryDefItem.MaxLines <= 0)
				{
					_text.SetMaxLines(int.MaxValue);
					_text.Ellipsize = null;
				}
				else
				{
					_text.SetMaxLines(_summaryDefItem.MaxLines);
					_text.Ellipsize = TextUtils.TruncateAt.End;
				}
			}
		}

		private void UpdateFontWeight()
		{
			if (_summaryDefItem != null)
			{
				// Bold only in row 0 and only while BoldFirstRow is set; re-run when Row changes.
				_text.Typeface = BoldFirstRow && _summaryDefItem.Row == 0 ?
					  Typeface.DefaultBold
					: Typeface.Default;
			}
		}

		internal void SetTextColor(Color color)
		{
			_text.SetTextColor(color);
		}

		private void OnDataContextChanged(object oldValue, object newValue)
		{
			// With an observer, the new source produces the value through
			// PathObserver_ValueChanged.
			if (_pathObserver == null)
				UpdateValue();
			else
				_pathObserver.Source = newValue;
		}

		protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			// _label is non-null only when the location is not None, per UpdateLabel.
			if (_label != null && _summaryDefItem.LabelLocation != LabelLocation.None)
			{
				int measuredWidth = 0;
				int measuredHeight = 0;

				if (_summaryDefItem.LabelLocation == LabelLocation.Left)
				{
					unchecked
					{
                        // The label is limited to the parent's sizes; an unspecified height stays unspecified.
                        _label.Measure(MeasureSpec.MakeMeasureSpec(MeasureSpec.GetSize(widthMeasureSpec), MeasureSpecMode.AtMost), MeasureSpec.MakeMeasureSpec(MeasureSpec.GetSize(heightMeasureSpec), MeasureSpec.GetMode(heightMeasureSpec) == MeasureSpecMode.Unspecified ? MeasureSpecMode.Unspecified : MeasureSpecMode.AtMost));
                    }
                    // Text width is what the caption leaves minus LabelPadding, floored at 0; for
                    // example, 200 wide with a 60 px caption leaves 200 - 60 - 10 = 130.
                    int availableWidth = Math.Max(0, MeasureSpec.GetSize(widthMeasureSpec) - _label.MeasuredWidth - LabelPadding);

					_text.Measure(MeasureSpec.MakeMeasureSpec(availableWidth, MeasureSpecMode.AtMost), heightMeasureSpec);
					measuredWidth = _label.MeasuredWidth + LabelPadding + _text.MeasuredWidth;
					measuredHeight = Math.Max(_label.MeasuredHeight, _text.MeasuredHeight);
				}
				else
				{
					_label.Measure(MeasureSpec.MakeMeasureSpec(widthMeasureSpec, MeasureSpecMode.AtMost), MeasureSpec.MakeMeasureSpec(LayoutParams.WrapContent, MeasureSpecMode.Unspecified));
					// Caption above: the text gets the remaining height and keeps the parent's
					// height mode.
					int availableHeight = Math.Max(0, MeasureSpec.GetSize(heightMeasureSpec) - _label.MeasuredHeight);

					_text.Measure(widthMeasureSpec, MeasureSpec.MakeMeasureSpec(availableHeight, MeasureSpec.GetMode(heightMeasureSpec)));
					measuredWidth = Math.Max(_label.MeasuredWidth, _text.MeasuredWidth);
					measuredHeight = _label.MeasuredHeight + _text.MeasuredHeight;
				}

				SetMeasuredDimension(measuredWidth, measuredHeight);
			}
			else
			{
				// Without a caption, the text takes the parent's specs directly and its size
				// becomes this view's size.
				_text.Measure(widthMeasureSpec, heightMeasureSpec);
				SetMeasuredDimension(_text.MeasuredWidth, _text.MeasuredHeight);
			}
		}

		protected override void OnLayout(bool changed, int l, int t, int r, int b)
		{
			int labelWidth = 0;
			int labelHeight = 0;

			if (_label != null)
			{
				switch (_summaryDefItem.LabelLocation)
				{
					case LabelLocation.Left:
						labelWidth = _label.MeasuredWidth;
						// The caption occupies the left edge over the full height; the text then
						// starts LabelPadding to its right.
						_label.Layout(0, labelHeight, labelWidth, Height);
						labelWidth += LabelPadding;
						break;

					case LabelLocation.Top:
						labelHeight = _label.MeasuredHeight;
						// The caption spans the full width at the top; the text starts below it.
						_label.Layout(labelWidth, 0, Width, labelHeight);
						break;

					default:
						// Any other location collapses the caption to an empty rectangle.
						_label.Layout(0, 0, 0, 0);
						break;
				}
			}

			// Coordinates are local to this view, so the text runs from the caption offset to the
			// right and bottom edges.
			_text.Layout(labelWidth, labelHeight, Width, Height);
		}

		protected override void Dispose(bool disposing)
		{
			// Unsubscribes from the item so that a definition item which lives longer does not
			// keep calling into a disposed view.
			if (_summaryDefItem != null)
			{
				_summaryDefItem.PropertyChanged -= SummaryDefItem_PropertyChanged;
				_summaryDefItem = null;
			}

			if (_pathObserver != null)
			{
				_pathObserver.Dispose();
				_pathObserver = null;
			}

			_dataContext = null;

			base.Dispose(disposing);
		}
	}
}
