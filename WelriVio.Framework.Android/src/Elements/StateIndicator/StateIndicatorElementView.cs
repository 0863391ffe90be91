/*
 * Shows the element's selected state as a coloured label above a thin horizontal progress bar.
 * When a state is selected, its emphasis colour tints both the label and the bar, and its
 * completion value sets the progress. When no state is selected, the label is empty and the bar is
 * gray at zero. While the view is attached, property changes on the state indicator re-run the
 * update, and it also runs once on each attach. The indicator object is read when the view
 * attaches and again when it detaches, to add and remove the handler.
 */
using System;
using System.ComponentModel;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using WelriVio.UI.Helpers;
using WelriVio.UI.Observables;
using WelriVio.Utility;
using AndroidColor = Android.Graphics.Color;
using R = WelriVio.Framework.Resource;

namespace WelriVio.Framework.UI.Elements.StateIndicator
{
    public class StateIndicatorElementView : LinearLayout
    {
        private StateIndicatorElement _element;
        private ProgressBar _progress;
        private TextView _label;

        public StateIndicatorElementView(Context context, StateIndicatorElement element)
            : base(context)
        {
            // A null element fails here, before any views are built, because Initialize and the
            // attach code dereference it.
            _element = element ?? throw new ArgumentNullException(nameof(element));
            _element = element;

            // Initialize reads the Context property, which the base constructor has already set.
            Initialize();
        }

        private void Initialize()
        {
            Orientation = Android.Widget.Orientation.Vertical;

            LayoutParams layoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent, 0);
            LayoutParameters = layoutParameters;

            var style = new ContextThemeWrapper(Context, R.Style.Theme_Weltador_Base);
            _label = new TextView(style, null, R.Attribute.weltadorFormHeaderStyle);

            layoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent, 0)
            {
                Weight = 1f
            };
            // Left and right margins of 6 dp, no top margin and 2 dp below the label, before the
            // bar.
            layoutParameters.SetMargins(
                (int)DisplayHelper.ConvertDpToPixel(6, Context),
                (int)DisplayHelper.ConvertDpToPixel(0, Context),
                (int)DisplayHelper.ConvertDpToPixel(6, Context),
                (int)DisplayHelper.ConvertDpToPixel(2, Context));
            _label.LayoutParameters = layoutParameters;
            AddView(_label);

            // The horizontal style draws a determinate bar instead of a spinner, so Progress can
            // be shown.
            _progress = new ProgressBar(Context, null, Android.Resource.Attribute.ProgressBarStyleHorizontal);
            // The bar's height is 4 dp converted to pixels; the width fills the row.
            _progress.LayoutParameters = new LayoutParams(
                LayoutParams.MatchParent, Convert.ToInt32(DisplayHelper.ConvertDpToPixel(4, Context)));
            AddView(_progress);
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            // With no indicator there is nothing to subscribe to, but the text is still cleared to
            // its empty state.
            if (_element.StateIndicator != null)
            {
                _element.StateIndicator.PropertyChanged += StateIndicator_PropertyChanged;
            }
            UpdateText();
        }

        protected override void OnDetachedFromWindow()
        {
            if (_element.StateIndicator != null)
            {
                _element.StateIndicator.PropertyChanged -= StateIndicator_PropertyChanged;
            }
        }

        private void StateIndicator_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateText();
        }

        /// <summary>
        /// Sets the label text, the tint and the progress from the selected state, or resets them
        /// all when no state is selected.
        /// </summary>
        private void UpdateText()
        {
            if (_element.StateIndicator?.SelectedState != null)
            {
                var color = _element.StateIndicator.SelectedState.EmphasisColor.Value;

                _label.Text = _element.StateIndicator.SelectedState.Name;
                _label.SetTextColor(color.ToUIColor());
                // SrcIn replaces the drawable's colour while keeping its shape, so the bar takes
                // the state's colour.
                _progress.ProgressDrawable.SetColorFilter(color.ToUIColor(), PorterDuff.Mode.SrcIn);
                // If Completed is fractional, Convert.ToInt32 rounds it instead of truncating:
                // 42.6 becomes 43.
                _progress.Progress = Convert.ToInt32(_element.StateIndicator.SelectedState.Completed);
            }
            else
            {
                _label.Text = string.Empty;
                // Without a selected state, the bar turns light gray and the progress is reset to
                // zero.
                _progress.ProgressDrawable.SetColorFilter(AndroidColor.LightGray, PorterDuff.Mode.SrcIn);
                _progress.Progress = 0;
            }
        }
    }
}
