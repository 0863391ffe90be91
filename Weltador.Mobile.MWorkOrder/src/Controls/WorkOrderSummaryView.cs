/*
 * Fills the leading and trailing views of a summary panel from one work order summary. Each update
 * reuses the panel's view when it already has the expected type and creates one otherwise. It then
 * sets colours and status icons and invalidates the panel. The leading view is a small ViewGroup
 * that places an optional top icon and an optional bottom icon at fixed offsets. Those icons are
 * tinted with its foreground colour, and its sizes are converted from dp once per process.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Support.Graphics.Drawable;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Widget;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using WelriVio.UI;
using WelriVio.UI.Controls;
using WelriVio.Utility;
using View = Android.Views.View;

namespace Weltador.Mobile.MWorkOrder.Controls
{
    public static class WorkOrderSummaryView
    {
        public static void UpdateLeadingView(SummaryPanelContainer summaryPanel, ExecutionInstanceSummary item, UmaColor transitionColor, Context context)
        {
	        // A leading view of any other type, or none, is replaced by a new
	        // WorkOrderLeadingView. An existing one is updated in place.
	        var workOrderLeadingView = summaryPanel.LeadingView as WorkOrderLeadingView;
	        if (workOrderLeadingView == null)
	        {
		        workOrderLeadingView = new WorkOrderLeadingView(context);
		        summaryPanel.LeadingView = workOrderLeadingView;
	        }

	        workOrderLeadingView.SetBackgroundColor(transitionColor.ToUIColor());
			// This is set before the icons because the image setters read ForegroundColor when
			// they tint. Changing it alone does not retint icons already shown.
			workOrderLeadingView.ForegroundColor = transitionColor.ToForegroundColor().ToUIColor();

	        // Task steps take precedence over the to-plan state, so at most one top icon is shown.
	        // With neither flag the top icon is removed.
	        if (item.HasTaskSteps)
	        {
		        workOrderLeadingView.TopImage = VectorDrawableCompat.Create(context.Resources, Resource.Drawable.stepbystep_circle_icon, context.Theme);
	        }
	        else if (item.IsToPlan)
	        {
		        VectorDrawableCompat toPlanTopImage = VectorDrawableCompat.Create(workOrderLeadingView.Context.Resources, Resource.Drawable.time_circle_icon, workOrderLeadingView.Context.Theme);
		        workOrderLeadingView.TopImage = toPlanTopImage;
	        }
	        else
	        {
		        workOrderLeadingView.TopImage = null;
	        }

	        // The bottom slot is independent of the top one. An on-hold work order with task steps
	        // therefore shows both icons.
	        if (item.IsOnHold)
	        {
		        workOrderLeadingView.BottomImage = VectorDrawableCompat.Create(context.Resources, Resource.Drawable.pause_circle_icon, context.Theme);
	        }
	        else
	        {
		        workOrderLeadingView.BottomImage = null;
		    }

			summaryPanel.Invalidate();
		}

		public static void UpdateTrailingView(SummaryPanelContainer summaryPanel, ExecutionInstanceSummary item, Context context)
		{
			var urgencyImageView = summaryPanel.TrailingView as ImageView;
			if (urgencyImageView == null)
			{
				urgencyImageView = new ImageView(context);
				summaryPanel.TrailingView = urgencyImageView;
			}

			// Only the High and Low priority categories get an icon. A null priority or any other
			// category clears the image.
			if( item.Priority != null && item.Priority.PriorityCategory == Weltador.Mobile.MWorkOrder.Data.Enumerations.PriorityCategory.High)
			{
				urgencyImageView.SetImageDrawable(VectorDrawableCompat.Create(context.Resources, Resource.Drawable.urgent_circle_icon, context.Theme));
				urgencyImageView.SetColorFilter(new Color(ContextCompat.GetColor(context, Resource.Color.DarkOrange)));
			}
			else if (item.Priority != null && item.Priority.PriorityCategory == Weltador.Mobile.MWorkOrder.Data.Enumerations.PriorityCategory.Low)
			{
				urgencyImageView.SetImageDrawable(VectorDrawableCompat.Create(context.Resources, Resource.Drawable.not_urgent_circle_icon, context.Theme));
				urgencyImageView.SetColorFilter(new Color(ContextCompat.GetColor(context, Resource.Color.DarkRed)));
			}
			else
			{
				urgencyImageView.SetImageBitmap(null);
			}

			summaryPanel.Invalidate();
		}

		/// <summary>
		/// Positions its two child icons by hand in OnLayout: one measured from the top edge, one
		/// from the bottom edge.
		/// </summary>
		private class WorkOrderLeadingView : Android.Views.ViewGroup
		{
			private const int LeadingWidthDp = 28;
			private const int LeadingIconSizeDp = 24;
			private const int LeadingPaddingDp = 2;

			/// <summary>
			/// Static pixel sizes shared by all instances. They are computed from the density of
			/// the first context that constructs one and are never recomputed.
			/// </summary>
			private static int _leadingWidth;
			private static int _leadingIconSize;
			private static int _leadingPadding;
			private static bool _dimensionsCalculated;

			private ImageView _topImageView;
			private ImageView _bottomImageView;
			private readonly Context _context;
			private Drawable _topImage;
			private Drawable _bottomImage;

			/// <summary>
			/// Assigning the same drawable instance does nothing. Null removes and drops the child
			/// ImageView. A drawable creates the child on first use, shows it, and tints it with
			/// SrcIn so the icon's shape is filled with ForegroundColor.
			/// </summary>
			public Drawable TopImage
			{
				get { return _topImage; }
				set
				{
					if (_topImage == value)
						return;

					_topImage = value;
					if (_topImage == null)
					{
						if (_topImageView != null)
						{
							RemoveView(_topImageView);
							_topImageView = null;
						}
					}
					else
					{
						if (_topImageView == null)
						{
							_topImageView = new ImageView(_context);
							AddView(_topImageView);
						}
						_topImageView.SetImageDrawable(_topImage);

                        _topImageView.SetColorFilter(ForegroundColor, PorterDuff.Mode.SrcIn);

						Invalidate();
					}
				}
			}

			public Drawable BottomImage
			{
				get { return _bottomImage; }
				set
				{
					if (_bottomImage == value)
						return;

					_bottomImage = value;
					if (_bottomImage == null)
					{
						if (_bottomImageView != null)
						{
							RemoveView(_bottomImageView);
							_bottomImageView = null;
						}
					}
					else
					{
						if (_bottomImageView == null)
						{
							_bottomImageView = new ImageView(_context);
							AddView(_bottomImageView);
						}
						_bottomImageView.SetImageDrawable(_bottomImage);

						_bottomImageView.SetColorFilter(ForegroundColor, PorterDuff.Mode.SrcIn);

						Invalidate();
					}
				}
			}
			public Color ForegroundColor { get; set; } = Color.White;

			public WorkOrderLeadingView(Context context)
				: base(context)
			{
				if (!_dimensionsCalculated)
					CalculateDimensions(context);

				_context = context;
			}

			/// <summary>
			/// Example: at density 2.0 the width is 56 px, the icon 48 px and the padding 4 px. The
			/// casts truncate, so at density 2.625 the width 73.5 becomes 73 and the padding 5.25
			/// becomes 5.
			/// </summary>
			private static void CalculateDimensions(Context context)
			{
				float density = context.Resources.DisplayMetrics.Density;
				_leadingWidth = (int)(LeadingWidthDp * density);
				_leadingIconSize = (int)(LeadingIconSizeDp * density);
				_leadingPadding = (int)(LeadingPaddingDp * density);
				_dimensionsCalculated = true;
			}

			/// <summary>
			/// At density 2.0 with a height of 200 px, the top icon spans (4,8)-(52,56). The bottom
			/// icon spans (4,144)-(52,192), ending two paddings above the measured height.
			/// </summary>
			protected override void OnLayout(bool changed, int l, int t, int r, int b)
			{
				SetClipToPadding(false);
				_topImageView?.Layout(_leadingPadding, _leadingPadding*2, _leadingPadding + _leadingIconSize,
					(_leadingPadding*2 + _leadingIconSize));
				_bottomImageView?.Layout(_leadingPadding, (MeasuredHeight - _leadingPadding*2 - _leadingIconSize),
					_leadingPadding + _leadingIconSize, (MeasuredHeight - _leadingPadding*2));
			}

			protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
			{
				// The width is always the fixed leading width. The height is the larger of the
				// spec size and room for both icons plus six paddings (4*6+48*2=120 px at density
				// 2.0), so the icons never overlap. The spec mode is not consulted.
				int measuredHeight = System.Math.Max(_leadingPadding * 3 * 2 + _leadingIconSize * 2, MeasureSpec.GetSize(heightMeasureSpec));
				SetMeasuredDimension(_leadingWidth, measuredHeight);
			}
		}
	}
}
