/*
 * Lays out a SummaryPanel with optional leading, trailing, header and footer views around it.
 * Setting one of the four view properties swaps that child in the ViewGroup. OnMeasure stacks the
 * header, panel and footer heights, narrowing the panel by the side views' widths, then measures
 * the side views against that stacked height. OnLayout pins the side views to the left and right
 * edges at full height, spans the header and footer across the width between them, and gives the
 * panel the middle. The static helpers build plain TextView labels for use as header or footer
 * views.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using WelriVio.UI.Summaries;
using System;

namespace WelriVio.UI.Controls
{
	/// <summary>
	/// Like a <see cref="SummaryPanel"/> but it can contain leading, trailing, header, or footer controls.
	/// </summary>
	public class SummaryPanelContainer : ViewGroup
	{
		#region Fields

		/// <summary>
		/// Created and added as a child in the constructor; no member replaces it, so it is always
		/// present for measure and layout.
		/// </summary>
		private SummaryPanel _summaryPanel;
		private View _leadingView;
		private View _trailingView;
		private View _headerView;
		private View _footerView;

		#endregion // Fields


		#region Public Properties

		public SummaryPanel SummaryPanel
		{
			get { return _summaryPanel; }
		}

		public View LeadingView
		{
			get { return _leadingView; }
			set
			{
				// Assigning the current view again does nothing. Otherwise the old child is
				// removed before the new one is added, so at most one leading view is a child, and
				// assigning null just clears the slot.
				if (_leadingView != value)
				{
					if (_leadingView != null)
						RemoveView(_leadingView);
					_leadingView = value;
					if (_leadingView != null)
					{
						AddView(_leadingView);
					}
					Invalidate();
				}
			}
		}


		public View TrailingView
		{
			get { return _trailingView; }
			set
			{
				// Same swap rule as LeadingView: remove the old child, add the new one, and null
				// clears the slot.
				if (_trailingView != value)
				{
					if (_trailingView != null)
						RemoveView(_trailingView);
					_trailingView = value;
					if (_trailingView != null)
					{
						AddView(_trailingView);
					}
					Invalidate();
				}
			}
		}


		public View HeaderView
		{
			get { return _headerView; }
			set
			{
				if (_headerView != value)
				{
					if (_headerView != null)
						RemoveView(_headerView);
					_headerView = value;
					if (_headerView != null)
					{
						AddView(_headerView);
					}
					Invalidate();
				}
			}
		}


		public View FooterView
		{
			get { return _footerView; }
			set
			{
				if (_footerView != value)
				{
					if (_footerView != null)
						RemoveView(_footerView);
					_footerView = value;
					if (_footerView != null)
					{
						AddView(_footerView);
					}
					Invalidate();
				}
			}
		}


		#endregion // Public Properties

		#region Constructors

		/// <summary>
		/// Perform the object initialization for this view class.
		/// </summary>
		/// <param name="context"></param>
		public SummaryPanelContainer(Context context)
			: base(context)
		{
			// The panel is built with the container's context and added before any optional view.
			_summaryPanel = new SummaryPanel(context);
			AddView(_summaryPanel);

			Invalidate();
		}

		#endregion // Constructors


		#region Protected Methods

		/// <summary>
		/// Perform layout for this panel.
		/// </summary>
		/// <param name="changed"></param>
		/// <param name="l"></param>
		/// <param name="t"></param>
		/// <param name="r"></param>
		/// <param name="b"></param>
		protected override void OnLayout(bool changed, int l, int t, int r, int b)
		{
			// Side views are placed first; their measured widths then decide where the header,
			// footer and panel start and end.
			if (_leadingView != null)
			{
				SetLeadingOrTrailingFrame(_leadingView, false);
			}

			if (_trailingView != null)
			{
				SetLeadingOrTrailingFrame(_trailingView, true);
			}

			// Example: MeasuredWidth 400, leading 50, trailing 30 gives availableWidth 320,
			// startingX 50 and endingX 370.
			int availableWidth = MeasuredWidth;
			if (_leadingView != null)
				availableWidth -= _leadingView.MeasuredWidth;
			if (_trailingView != null)
				availableWidth -= _trailingView.MeasuredWidth;
			int startingX = (_leadingView != null) ? _leadingView.MeasuredWidth : 0;
			int endingX = (_trailingView != null) ? (MeasuredWidth - _trailingView.MeasuredWidth) : MeasuredWidth;

			int headerHeight = 0;
			int footerHeight = 0;
			if (_headerView != null)
			{
				headerHeight = _headerView.MeasuredHeight;
				SetHeaderOrFooterFrame(_headerView, startingX, availableWidth, false);
			}

			if (_footerView != null)
			{
				footerHeight = _footerView.MeasuredHeight;
				SetHeaderOrFooterFrame(_footerView, startingX, availableWidth, true);
			}

			int panelWidth = MeasuredWidth;
			panelWidth = (_leadingView != null) ? panelWidth - _leadingView.MeasuredWidth : panelWidth;
			panelWidth = (_trailingView != null) ? panelWidth - _trailingView.MeasuredWidth : panelWidth;
			// The panel is measured again with the width left between the side views, using its
			// current measured height, before it is given its frame.
			_summaryPanel.Measure(View.MeasureSpec.MakeMeasureSpec(panelWidth, MeasureSpecMode.Unspecified), View.MeasureSpec.MakeMeasureSpec(_summaryPanel.MeasuredHeight, MeasureSpecMode.Unspecified));
			// The panel fills the space below the header and above the footer. Example: height
			// 200, header 40, footer 20 gives top 40 and bottom 180.
			_summaryPanel.Layout(startingX, headerHeight, endingX, (MeasuredHeight - footerHeight));
		}

		private void SetLeadingOrTrailingFrame(View view, bool trailing)
		{
			int viewHeight = view.MeasuredHeight;
			int availableHeight = MeasuredHeight;
			availableHeight = (_headerView != null) ? (availableHeight - _headerView.MeasuredHeight) : availableHeight;
			availableHeight = (_footerView != null) ? (availableHeight - _footerView.MeasuredHeight) : availableHeight;
			int offsetY = (viewHeight < availableHeight) ? (availableHeight - viewHeight) / 2 : 0;
			int offsetX = 0;
			int viewWidth = view.MeasuredWidth;
			if (trailing)
			{
				offsetX = MeasuredWidth - viewWidth;
			}

			// Side views always span the full container height; a leading view sits at x 0 to its
			// width, and a trailing view ends at the right edge.
			view.Layout(offsetX, 0, trailing ? MeasuredWidth : viewWidth, MeasuredHeight);
		}

		private void SetHeaderOrFooterFrame(View view, int startingX, int availableWidth, bool footer)
		{
			int offsetY = 0;
			int viewHeight = view.MeasuredHeight;
			if (footer)
			{
				offsetY = MeasuredHeight - viewHeight;
			}

			// The header runs from y 0 to its own height, and the footer is bottom-aligned, ending
			// at MeasuredHeight.
			view.Layout(startingX, offsetY, startingX + availableWidth, footer ? MeasuredHeight : viewHeight);
		}

		/// <summary>
		/// Measure this control and its children.
		/// </summary>
		/// <param name="widthMeasureSpec"></param>
		/// <param name="heightMeasureSpec"></param>
		protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			// sizeVertical sums header, panel and footer heights, and stateVertical merges their
			// measured states for the final resolve.
			int sizeVertical = 0;
			int stateVertical = 0;
			int measuredWidth = MeasureSpec.GetSize(widthMeasureSpec);

			if (_headerView != null)
			{
				_headerView.Measure(View.MeasureSpec.MakeMeasureSpec(measuredWidth, MeasureSpecMode.Unspecified),
					View.MeasureSpec.MakeMeasureSpec(MeasureSpec.GetSize(heightMeasureSpec), MeasureSpecMode.Unspecified));

				sizeVertical += _headerView.MeasuredHeight;
				stateVertical = CombineMeasuredStates(stateVertical, _headerView.MeasuredState);
			}

			if (_summaryPanel != null)
			{
				// The side views are measured later in this method, so these widths come from
				// their previous measure pass.
				int panelWidth = (_leadingView != null) ? measuredWidth - _leadingView.MeasuredWidth : measuredWidth;
				panelWidth = (_trailingView != null) ? panelWidth - _trailingView.MeasuredWidth : panelWidth;
				_summaryPanel.Measure(View.MeasureSpec.MakeMeasureSpec(panelWidth, MeasureSpecMode.Exactly),
					View.MeasureSpec.MakeMeasureSpec(MeasureSpec.GetSize(heightMeasureSpec), MeasureSpecMode.Unspecified));

				sizeVertical += _summaryPanel.MeasuredHeight;
				stateVertical = CombineMeasuredStates(stateVertical, _summaryPanel.MeasuredState);
			}

			if (_footerView != null)
			{
				_footerView.Measure(View.MeasureSpec.MakeMeasureSpec(measuredWidth, MeasureSpecMode.Unspecified),
					View.MeasureSpec.MakeMeasureSpec(MeasureSpec.GetSize(heightMeasureSpec), MeasureSpecMode.Unspecified));

				sizeVertical += _footerView.MeasuredHeight;
				stateVertical = CombineMeasuredStates(stateVertical, _footerView.MeasuredState);
			}

			int leadingHeight = 0;
			if (_leadingView != null)
			{
				// The leading view is given exactly the stacked height, so it matches the combined
				// header, panel and footer height.
				_leadingView.Measure(View.MeasureSpec.MakeMeasureSpec(_leadingView.MeasuredWidth, MeasureSpecMode.Unspecified),
					View.MeasureSpec.MakeMeasureSpec((sizeVertical), MeasureSpecMode.Exactly));
				leadingHeight = _leadingView.MeasuredHeight;
				// A side view taller than the stacked content raises the container's height to fit
				// it.
				sizeVertical = Math.Max(sizeVertical, leadingHeight);
			}

			int trailingHeight = 0;
			if (_trailingView != null)
			{
				_trailingView.Measure(View.MeasureSpec.MakeMeasureSpec(_trailingView.MeasuredWidth, MeasureSpecMode.Unspecified),
					View.MeasureSpec.MakeMeasureSpec(heightMeasureSpec, MeasureSpecMode.Unspecified));
				trailingHeight = _trailingView.MeasuredHeight;
				sizeVertical = Math.Max(sizeVertical, trailingHeight);
			}

			int width = ResolveSizeAndState(widthMeasureSpec, widthMeasureSpec, stateVertical);
			// The merged child state is shifted into the height-state bits before it is resolved
			// against the parent's height spec.
			sizeVertical = ResolveSizeAndState(sizeVertical, heightMeasureSpec, (stateVertical << MeasuredHeightStateShift));

			SetMeasuredDimension(width, sizeVertical);
		}

		#endregion // Support Methods


		#region Public Methods

		public void PrepareSummaryPanelForHeader()
		{
			// Only the top padding changes, to the panel's ItemPadding; the other three sides keep
			// their current values.
			this.SummaryPanel.SetPadding(this.SummaryPanel.PaddingLeft, this.SummaryPanel.ItemPadding, this.SummaryPanel.PaddingRight, this.SummaryPanel.PaddingBottom);
		}

		public void PrepareSummaryPanelForFooter()
		{
			// Only the bottom padding changes, to ItemPadding; use this when a footer view sits
			// below the panel.
			this.SummaryPanel.SetPadding(this.SummaryPanel.PaddingLeft, this.SummaryPanel.PaddingTop, this.SummaryPanel.PaddingRight, this.SummaryPanel.ItemPadding);
		}

		/// <summary>
		/// Header and footer labels are built the same way: a new TextView whose text is the given
		/// title.
		/// </summary>
		public static TextView CreateHeaderLabel(string title, Context context)
		{
			return CreateLabel(title, true, context);
		}

		public static TextView CreateFooterLabel(string title, Context context)
		{
			return CreateLabel(title, false, context);
		}

		private static TextView CreateLabel(string title, bool isHeader, Context context)
		{
			return new TextView(context)
			{
				Text = title
			};
		}

		#endregion // Public Methods
	}
}
